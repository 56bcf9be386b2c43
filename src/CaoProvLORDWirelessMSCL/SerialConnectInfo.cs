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
            this.ComPortNo = uint.Parse(comParam.PortNo.ToString());

            // ボーレート
            this.BaudRate = uint.Parse(comParam.BaudRate.ToString());
        }
    }
}
