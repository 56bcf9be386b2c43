/*
 * Each accessor gives uniform access to one provider variable. A caller creates it and hands it
 * the base-station or wireless-node feature through the matching Initialize overload. The caller
 * may then pass the variable's option string and calls GetValue or PutValue. Initialize must come
 * before GetValue, because the concrete classes read BaseStation or WirelessNode directly without
 * a null check. The three base-station classes here ignore options, read their value from
 * BaseStation and throw on PutValue.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    public abstract class AbstractAccesser
    {
        /// <summary>
        /// Set only by Initialize. The accessors shown read just one of the two properties, so the
        /// other one stays null.
        /// </summary>
        protected BasestationFeature BaseStation { get; private set; }
        protected WirelessNodeFeature WirelessNode { get; private set; }

        public AbstractAccesser() { }
        public void Initialize(BasestationFeature baseStation)
        {
            this.BaseStation = baseStation;
        }
        public void Initialize(WirelessNodeFeature wirelessNode)
        {
            this.WirelessNode = wirelessNode;
        }

        public abstract void SetOptionString(string optionString);

        public abstract object GetValue();

        public abstract void PutValue(object data);
    }

    public class BaseStationCommProtocolAccesser : AbstractAccesser
    {
        public BaseStationCommProtocolAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            // The result is cast to byte before boxing, so the returned object is a byte whatever
            // type GetCommProtocol returns.
            return (byte)this.BaseStation.GetCommProtocol();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }

    public class BaseStationSerialNoAccesser : AbstractAccesser
    {
        public BaseStationSerialNoAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return this.BaseStation.GetSerialNo();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }

    public class BaseStationCloudNameAccesser : AbstractAccesser
    {
        public BaseStationCloudNameAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return BaseStation.GetCloudName();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }

}
