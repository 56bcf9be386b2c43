/*
 * This read-only accessor returns the wireless node's serial number from GetSerialNo. Options are
 * ignored, and PutValue throws NotImplementedException.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeSerialNoAccesser : AbstractAccesser
    {
        public WirelessNodeSerialNoAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return this.WirelessNode.GetSerialNo();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
