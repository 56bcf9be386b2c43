/*
 * Holds the HRESULT codes this provider reports, grouped by prefix into WRKSP, CTR, EXT and VRL
 * families, each family in its own numeric block. They are plain int constants, so callers pass
 * them to Marshal.ThrowExceptionForHR to raise them as COM exceptions, as WirelessNodeFeature does
 * with HRES_VRL_EXT_SAMPLING_RANGEOVER.
 */
using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    public class Errors
    {
        /// <summary>
        /// Each literal is larger than int.MaxValue when read as a uint. The unchecked cast keeps
        /// its bit pattern as a negative int; without it, converting the constant would be a
        /// compile error.
        /// </summary>
        public const int HRES_WRKSP_CONN_OPTION = unchecked((int)0x80110001);
        public const int HRES_WRKSP_TIMEOUT_OPTION_NOT = unchecked((int)0x80110002);
        public const int HRES_WRKSP_CYCLE_OPTION_NOT = unchecked((int)0x80110003);
        public const int HRES_WRKSP_CYCLE_OPTION_OVER = unchecked((int)0x80110003);
        public const int HRES_WRKSP_BROADCAST_OPTION = unchecked((int)0x80110004);
        public const int HRES_WRKSP_NOTCONNECT = unchecked((int)0x80110005);
        public const int HRES_WRKSP_BASESTATION_EXISTS = unchecked((int)0x80110006);

        public const int HRES_CTR_SYNC_NOTSTART = unchecked((int)0x80111001);
        public const int HRES_CTR_SYNC_NETWORK_OVER = unchecked((int)0x80111002);
        public const int HRES_CTR_NOT_COMMAND = unchecked((int)0x80111003);
        public const int HRES_CTR_NOT_VARIABLENAME = unchecked((int)0x80111011);
        public const int HRES_CTR_ADDRESSNO_OPTION_NOT = unchecked((int)0x80111021);
        public const int HRES_CTR_ADDRESSNO_OPTION_OVER = unchecked((int)0x80111022);
        public const int HRES_CTR_ADDRESSNO_OPTION_EXISTS = unchecked((int)0x80111023);
        public const int HRES_CTR_SAMPLING_OPTION_OVER = unchecked((int)0x80111024);

        public const int HRES_EXT_SETTOIDLE_COMMUNICATION = unchecked((int)0x80112001);
        public const int HRES_EXT_SETTOIDLE_CONNECTION = unchecked((int)0x80112002);
        public const int HRES_EXT_PING_CONNECTION = unchecked((int)0x80112003);
        public const int HRES_EXT_NOT_COMMAND = unchecked((int)0x80112004);
        public const int HRES_EXT_NOT_VARIABLENAME = unchecked((int)0x80112011);
        public const int HRES_EXT_CHANNELNO_OPTION_NOT = unchecked((int)0x80112012);
        public const int HRES_EXT_CHANNELNO_OPTION_OVER = unchecked((int)0x80112013);
        public const int HRES_EXT_CHANNELNO_OPTION_EXISTS = unchecked((int)0x80112014);

        /// <summary>
        /// Raised by WirelessNodeFeature.SetSamplingRate when the requested value is not a defined
        /// WirelessSampleRate member.
        /// </summary>
        public const int HRES_VRL_EXT_SAMPLING_RANGEOVER = unchecked((int)0x80113001);
    }
}
