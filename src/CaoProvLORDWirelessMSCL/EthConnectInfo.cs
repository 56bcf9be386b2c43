/*
 * Holds the destination address and port for a TCP/IP link, copied from the parser's ParamConnEth
 * and read by BasestationFeature to open the connection and to build its lock key.
 */
using System;
using System.Net;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// Ethernet接続情報
    /// </summary>
    public class EthConnectInfo
    {
        public IPAddress DestIP { get; private set; }
        public ushort DestPort { get; private set; }

        public EthConnectInfo()
        {
            this.DestIP = new IPAddress(0xffffffff);
            this.DestPort = 0;
        }

        /// <summary>
        /// 接続パラメータ反映処理
        /// </summary>
        /// <param name="tcpParam"></param>
        public void SetConnectOption(ConnOptParser.ParamConnEth tcpParam)
        {
            this.DestIP = tcpParam.DestIP;
            // Convert.ToUInt16 throws OverflowException for ports outside 0 to 65535.
            this.DestPort = Convert.ToUInt16(tcpParam.DestPort);
        }
    }
}
