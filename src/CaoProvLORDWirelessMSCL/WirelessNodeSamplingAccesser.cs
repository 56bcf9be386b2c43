/*
 * This accessor reads and writes the node's sampling rate. PutValue accepts any value whose
 * ToString parses as a uint, such as 32 or "32", and passes it to SetSamplingRate. Anything else,
 * such as -1 or "fast", raises an invalid-argument CAO error.
 */
using System.Runtime.InteropServices;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeSamplingAccesser : AbstractAccesser
    {        
        public WirelessNodeSamplingAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return WirelessNode.GetSamplingRate();
        }

        public override void PutValue(object data)
        {
            uint k;
            if(uint.TryParse(data.ToString(), out k))
            {
                WirelessNode.SetSamplingRate(k);
                return;
            }
            Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorInvalidArgument);
        }
    }
}
