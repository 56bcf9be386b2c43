/*
 * Exposes the base station network's bandwidth use as a readable value. GetValue returns the
 * result of BaseStation.GetNetworkCapacity(), and option strings are ignored.
 */
namespace CaoProvLORDWirelessMSCL
{
    public class NetworkCapacityAccesser : AbstractAccesser
    {
        public override void SetOptionString(string optionString)
        {
        }

        public override object GetValue()
        {
            return BaseStation.GetNetworkCapacity();
        }

        public override void PutValue(object data)
        {
            throw new System.NotImplementedException();
        }
    }
}
