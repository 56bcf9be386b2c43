/*
 * Exposes a wireless node's diagnostic information as a readable value. GetValue returns the
 * result of WirelessNode.GetDiagnosticInfo(), and option strings are ignored.
 */
namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeDiagnosticInfoAccesser : AbstractAccesser
    {
        public override void SetOptionString(string optionString)
        {
        }

        public override object GetValue()
        {
            return WirelessNode.GetDiagnosticInfo();
        }

        public override void PutValue(object data)
        {
            throw new System.NotImplementedException();
        }
    }
}
