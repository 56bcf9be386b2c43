/*
 * This accessor serves a COLLECTDATA variable bound to one channel of the wireless node.
 * SetOptionString reads ChannelNo and registers that channel on the node, and GetValue then reads
 * the channel's data. The finalizer removes the channel when the accessor is collected. Initialize
 * with the node must come before SetOptionString.
 */
using System;
using ORiN2.CAO.Provider.Utility;
using System.Runtime.InteropServices;
using mscl;

namespace CaoProvLORDWirelessMSCL
{
    public class ChannelDataAccesser : AbstractAccesser
    {
        #region オプション文定数
        private const string PARAM_CHANNELNO = "ChannelNo";
        #endregion
        private byte channelNo;
        
        public ChannelDataAccesser()
        {}

        /// <summary>
        /// Removal is tied to garbage collection, so the channel stays registered until this
        /// accessor is finalized.
        /// </summary>
        ~ChannelDataAccesser()
        {
            WirelessNode.DeleteChannel(this.channelNo);
        }

        /// <summary>
        /// A missing ChannelNo raises appointed-parameter-not-found. A non-numeric value, or one
        /// outside 0 to 255, raises invalid-variable-option. A channel that is already registered
        /// on this node raises channel-already-exists.
        /// </summary>
        public override void SetOptionString(string optionString)
        {
            OptionStringParser parser = new OptionStringParser(optionString);
            byte channelNo = 0;
            if (parser.ContainsKey(PARAM_CHANNELNO))
            {
                if (byte.TryParse(parser[PARAM_CHANNELNO], out channelNo))
                {
                    this.channelNo = channelNo;
                }
                else
                {
                    Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorInvalidVariableOption);
                }
            }
            else
            {
                Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorAppointedParameterNotFound);
            }
            if (!WirelessNode.TryAddChannel(channelNo))
            {
                Marshal.ThrowExceptionForHR((int)EnumCaoError.CaoErrorChannelAlreadyExists);

            }
        }

        public override object GetValue()
        {
            return WirelessNode.GetChannelData(this.channelNo);
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
        
    }
}
