/*
 * Exposes the base station's model as a readable value. GetValue converts the result of
 * BaseStation.GetModel() to its string form, and option strings are ignored.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public class BaseStationModelAccesser : AbstractAccesser
    {
        public override void SetOptionString(string optionString)
        {
        }

        public override object GetValue()
        {
            return BaseStation.GetModel().ToString();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
