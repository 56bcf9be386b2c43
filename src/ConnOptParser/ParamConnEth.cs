/*
 * Connection parameters for ETH-type links. They default to destination loopback:30040 and source
 * IPAddress.None:30040, and ToString renders them back as "Conn=" option text.
 */
using System;
using System.Net;

namespace ConnOptParser
{
    public class ParamConnEth : ParamConn
    {
        public ParamConnEth()
            : base()
        {
            Type = ConnType.ETH;
            DestIP = IPAddress.Loopback;
            DestPort = 30040;
            SrcIP = IPAddress.None;
            SrcPort = 30040;
        }

        public IPAddress DestIP { get; set; }
        public Int32 DestPort { get; set; }
        public IPAddress SrcIP { get; set; }
        public Int32 SrcPort { get; set; }

        public override string ToString()
        {
            // Ethernetであれば送受信IPとポートを持つ
            if (this.Type == ConnType.ETH || this.Type == ConnType.TCP)
            {
                return "Conn=" + this.Type.ToString() + ":" + (this.DestIP == null ? "null" : this.DestIP.ToString()) + ":" + this.DestPort + ":"
                    + (this.SrcIP == null ? "null" : this.SrcIP.ToString()) + ":" + this.SrcPort;
            }

            // それ以外は受信IPとポート
            else
            {
                return "Conn=" + this.Type.ToString() + ":" + (this.DestIP == null ? "null" : this.DestIP.ToString()) + ":" + this.DestPort;
            }
        }
    }
}
