/*
 * Holds the COM port number and baud rate for a serial link, both 0 until SetConnectOption copies
 * them from ParamConnCom. ConnectSerial turns port 3 into "COM3" and treats a BaudRate of 0 as no
 * rate given.
 */
using System;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// Serial接続情報
    /// </summary>
    public class SerialConnectInfo
    {
        public SerialConnectInfo()
        {
            this.ComPortNo = 0;
            this.BaudRate = 0;
        }

        public uint ComPortNo { get; private set; }

        public uint BaudRate { get; private set; }

        public void SetConnectOption(ConnOptParser.ParamConnCom comParam)
        {
            // ポートNo
            this.ComPortNo = Convert.ToUInt32(comParam.PortNo);

            // ボーレート
            this.BaudRate = Convert.ToUInt32(comParam.BaudRate);
        }
    }
}
