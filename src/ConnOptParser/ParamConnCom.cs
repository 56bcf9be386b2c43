/*
 * Holds serial-port connection settings for a COM link and renders them as a colon-separated
 * "Conn=" option string, with parity and stop bits reduced to short codes.
 */
using System;
using System.IO.Ports;

namespace ConnOptParser
{
    /**
     * 連結パラメータのような文字列を解析し、
     * 各オプションを取得するためのクラスです。
     * 
     * この例はCOMのみの実装です。
     */
    public class ParamConnCom : ParamConn {

        /// <summary>
        /// Defaults are port 0, baud 0, odd parity, 8 data bits, one stop bit and no handshake.
        /// These are placeholders that callers are expected to overwrite before use.
        /// </summary>
        public ParamConnCom()
        {
            Type = ConnType.COM;
            PortNo = 0;
            BaudRate = 0;
            Parity = Parity.Odd;
            DataBits = 8;
            StopBits = StopBits.One;
            Flow = Handshake.None;



        }

        public int PortNo { get; set; }

        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Flow { get; set; }

        /// <summary>
        /// Parity maps to O, E, M or S, with N for anything else. Stop bits map to 1, 1.5 or 2,
        /// with 0 for anything else. Flow is written as its Handshake integer. With the constructor
        /// defaults, the output is "Conn=COM:0:0:O:8:1:0".
        /// </summary>
        public override string ToString()
        {
            string prt;
            switch (Parity)
            {
                case Parity.Odd:
                    prt = "O";
                    break;
                case Parity.Even:
                    prt = "E";
                    break;
                case Parity.Mark:
                    prt = "M";
                    break;
                case Parity.Space:
                    prt = "S";
                    break;
                default://	No parity bit is sent, and parity errors are not detected.
                    prt = "N";
                    break;
            }
            string stp;
            switch (StopBits)
            {
                case StopBits.One:
                    stp = "1";
                    break;
                case StopBits.OnePointFive:
                    stp = "1.5";
                    break;

                case StopBits.Two:
                    stp = "2";
                    break;

                default:	//	No stop bits are used. This value is not supported by the StopBits property.
                    stp = "0";
                    break;
            }
            //Conn=COM:3:115200:N:8:1:0
            return string.Format("Conn={0}:{1}:{2}:{3}:{4}:{5}:{6}",
            Type,
            PortNo,
            BaudRate,
            prt,
            DataBits,
            stp,
            (int)Flow);
        }
    }
}
