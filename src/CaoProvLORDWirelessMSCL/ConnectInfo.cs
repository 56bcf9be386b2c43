/*
 * Turns a provider option string into connection settings. ParseConnectOption requires a non-empty
 * "Conn" entry, lets ConnOptParser build the typed parameters, and copies them into EthConnectInfo
 * or SerialConnectInfo according to the type; BasestationFeature reads ConnType to choose the
 * transport.
 */
using System;
using System.Runtime.InteropServices;
using ConnOptParser;
using ORiN2.CAO.Provider.Utility;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// 接続パラメータ
    /// </summary>
    public class ConnectInfo
    {
        private const string PARAM_CONN = "Conn";

        /// <summary>
        /// 接続オプション不正エラー
        /// </summary>
        private const int ErrorInvalidConnectOption = unchecked((int)0x80110001);

        /// <summary>
        /// Defaults to COM with empty sub-settings, i.e. port 0 and baud rate 0, until
        /// ParseConnectOption runs.
        /// </summary>
        public ConnectInfo()
        {
            this.ConnType = ConnType.COM;
            this.EthConnectInfo = new EthConnectInfo();
            this.SerialConnectInfo = new SerialConnectInfo();
        }

        public ConnType ConnType { get; private set; }

        public EthConnectInfo EthConnectInfo { get; private set; }

        public SerialConnectInfo SerialConnectInfo { get; private set; }

        /// <summary>
        /// A missing or empty "Conn" entry raises ErrorInvalidConnectOption before anything is
        /// changed.
        /// </summary>
        public void ParseConnectOption(string optionString)
        {
            // オプションを分解
            OptionStringParser optionParser = new OptionStringParser(optionString);
            // 存在確認
            if (!optionParser.ContainsKey(PARAM_CONN) || string.IsNullOrEmpty(optionParser[PARAM_CONN]))
            {
                // optionStringがNULL
                Marshal.ThrowExceptionForHR(ErrorInvalidConnectOption);
                return;
            }

            // 接続パラメータを取得
            ParamConn connParam = ConnOptParser.ConnOptParser.GetConnectOption(optionParser);

            // 指定されたConnTypeにより、接続パラメータを登録
            // Connection生成
            this.ConnType = connParam.Type;
            // Only TCP and COM are accepted; ETH, UDP and any other type raise
            // ErrorInvalidConnectOption after ConnType has already been updated.
            switch (connParam.Type)
            {
                // TCP/IP設定
                case ConnType.TCP:
                    this.EthConnectInfo.SetConnectOption((ParamConnEth)connParam);
                    break;

                // COM設定
                case ConnType.COM:
                    this.SerialConnectInfo.SetConnectOption((ParamConnCom)connParam);
                    break;

                // その他
                default:
                    Marshal.ThrowExceptionForHR(ErrorInvalidConnectOption);
                    break;
            }
        }
    }
}
