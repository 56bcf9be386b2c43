/*
 * This read-only accessor returns the wireless node's firmware version from GetFirmwareVersion
 * unchanged. Options are ignored, and PutValue throws NotImplementedException.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeFirmwareVersionAccesser : AbstractAccesser
    {
        public WirelessNodeFirmwareVersionAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return WirelessNode.GetFirmwareVersion();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
