/*
 * This read-only accessor returns WirelessNode.GetEntry() as the variable value; options are
 * ignored and PutValue throws.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class EntryAccesser : AbstractAccesser
    {
        public EntryAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return WirelessNode.GetEntry();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
