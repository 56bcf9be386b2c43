/*
 * Read-only accesser whose value is the result of WirelessNode.GetLastStatus(); it ignores options
 * and throws NotImplementedException on writes.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeLastStatusAccesser : AbstractAccesser
    {
        public WirelessNodeLastStatusAccesser() { }
        public override void SetOptionString(string optionString) { }
        public override object GetValue()
        {
            return WirelessNode.GetLastStatus();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
