/*
 * This read-only accessor returns the node's communication protocol boxed as a byte. It needs
 * Initialize with a wireless node, ignores options and throws on write.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeCommProtocolAccesser : AbstractAccesser
    {
        public WirelessNodeCommProtocolAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return (byte)base.WirelessNode.GetCommProtocol();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
