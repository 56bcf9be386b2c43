/*
 * This read-only accessor returns the node model converted to a string with ToString. Options are
 * ignored, and PutValue throws NotImplementedException.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeModelAccesser : AbstractAccesser
    {
        public WirelessNodeModelAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return WirelessNode.GetModel().ToString();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
