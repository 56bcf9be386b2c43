/*
 * Exposes the base station's firmware version as a readable value. GetValue returns whatever
 * BaseStation.GetFirmwareVersion() yields, and option strings are ignored.
 */
namespace CaoProvLORDWirelessMSCL
{
    public class BaseStationFirmwareVersionAccesser : AbstractAccesser
    {
        public override void SetOptionString(string optionString)
        {
        }

        public override object GetValue()
        {
            return BaseStation.GetFirmwareVersion();
        }

        public override void PutValue(object data)
        {
            throw new System.NotImplementedException();
        }
    }
}
