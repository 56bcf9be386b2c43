/*
 * Converts CAO connection options into a ParamConnEth or a ParamConnCom. GetConnectOption reads
 * the Conn, Server, COM and Port keys as transport strings and hands each one to ParseConnOption,
 * which tries the Ethernet pattern, then the serial pattern, and reports through a bit flag which
 * fields it set. Every key's bits are OR-ed into paramFlag, and any overlap raises
 * HRES_OVERLOADING_OPTION, so each field can be given only once. MyIP, MyPort and UDP then adjust
 * the Ethernet result. Syntax errors throw ArgumentException, numbers too large for int throw
 * OverflowException, and a missing target raises HRES_NONE_OPTION.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using ORiN2.CAO.Provider.Utility;

namespace ConnOptParser
{
    /// <summary>
    /// CAO標準プロバイダ 接続オプションパーサー.
    /// <p>[指定形式]</p>
    /// <p>Ethernetソケット部:
    /// eth|tcp|udp:宛先IPアドレス[:宛先ポート
    /// [:送信元IPアドレス[:送信元ポート]]]</p>
    /// <p>シリアルポート:
    /// com:COMポート番号[:ボーレート[:パリティ:データビット:ストップビット[:フロー制御]]]</p>
    /// <p>TCP/UDP指定部:
    /// TCP|UDP</p>
    /// <p>[指定例]</p>
    /// 宛先IPアドレス:192.168.255.1<br/>
    /// 宛先ポート:10002<br/>
    /// 送信元IPアドレス:192.168.255.2<br/>
    /// 送信元ポート:50000<br/>
    /// <p>eth:192.168.255.1:10002:192.168.255.2:50000</p>
    /// <p>com:COM1:9600:N:8:1</p>
    /// <p>tcp</p>
    /// </summary>
    public static class ConnOptParser
    {
        private const string LSTR_ETH = "eth";
        private const string LSTR_TCP = "tcp";
        private const string LSTR_UDP = "udp";
        private const string LSTR_COM = "com";

        /// <summary>
        /// NONEオプション.
        /// </summary>
        private static readonly int HRES_NONE_OPTION = unchecked((int)0x80000907);
        /// <summary>
        /// 過重オプション.
        /// </summary>
        private static readonly int HRES_OVERLOADING_OPTION = unchecked((int)0x80000906);

        #region RegEx
        private static readonly string STR_REGEX_IP = @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})";
        private static readonly string STR_REGEX_NUM = @"\d+";
        /// <summary>
        /// An integer, or a decimal without a leading zero, used for stop bits such as 1, 1.5 or 2.
        /// </summary>
        private static readonly string STR_REGEX_FLOAT = @"([1-9]\d*|0)(\.\d+)?";

        private static readonly string STR_REGEX_ETH = string.Format(
            @" ^(?<Type>{0}|{1}|{2}) : (?<DstAddr>{3})
                      (:(?<DstPort>{4})
                      (:(?<SrcAddr>{3})
                      (:(?<SrcPort>{4}))?)?)?$",
            LSTR_ETH, LSTR_TCP, LSTR_UDP, STR_REGEX_IP, STR_REGEX_NUM);
        /// <summary>
        /// Port takes digits only, as in com:1:9600:N:8:1. Parity, data bits and stop bits appear
        /// together or not at all, and flow control is allowed only after them. So com:1:9600:N
        /// fails both patterns and ends in ArgumentException.
        /// </summary>
        private static readonly string STR_REGEX_COM = string.Format(
            @" ^com : (?<Port>{0})
                      (:(?<BaudRate>{0})
                      (:(?<Parity>n|o|e|m|s) :(?<DataBits>[4-8]) :(?<StopBits>{1})
                      (:(?<Flow>[0-3]))?)?)?$",
            STR_REGEX_NUM, STR_REGEX_FLOAT);
        #endregion

        #region Option
        /// <summary>
        /// Option keys looked up in the OptionStringParser.
        /// </summary>
        private static string OPTION_KEY_CONN = "Conn";
        private static string OPTION_KEY_COM = "COM";
        private static string OPTION_KEY_SERVER = "Server";
        private static string OPTION_KEY_PORT = "Port";
        private static string OPTION_KEY_MYIP = "MyIP";
        private static string OPTION_KEY_MYPORT = "MyPort";
        private static string OPTION_KEY_UDP = "UDP";
        #endregion

        private static readonly Regex REGEX_ETH = new Regex(
            STR_REGEX_ETH,
            RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        private static readonly Regex REGEX_COM = new Regex(
            STR_REGEX_COM,
            RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

        #region Param Flag
        /// <summary>
        /// Each parsed field owns one bit: PARAM_TYPE marks an explicitly given connection type,
        /// the low byte holds serial fields and the second byte holds Ethernet fields. Each
        /// transport's parse claims the whole mask of the other transport, so options for both
        /// transports collide.
        /// </summary>
        private static uint PARAM_TYPE = 0x80000000;
        private static readonly uint PARAM_COM_MASK = 0x000000ff;
        private static readonly uint PARAM_COM_COMPORT = 0x00000001;
        private static readonly uint PARAM_COM_BAUDRATE = 0x00000002;
        private static readonly uint PARAM_COM_PARITY = 0x00000004;
        private static readonly uint PARAM_COM_DATABIT = 0x00000008;
        private static readonly uint PARAM_COM_STOPBIT = 0x00000010;
        private static readonly uint PARAM_COM_FLOW = 0x00000020;
        private static readonly uint PARAM_ETH_MASK = 0x0000ff00;
        private static readonly uint PARAM_ETH_DESTIP = 0x00000100;
        private static readonly uint PARAM_ETH_DESTPORT = 0x00000200;
        private static readonly uint PARAM_ETH_SRCIP = 0x00000400;
        private static readonly uint PARAM_ETH_SRCPORT = 0x00000800;
        #endregion

        /// <summary>
        /// 指定された接続オプション解析結果を接続用パラメータに設定
        /// <p>指定可能外引数は、ArgumentException 例外をスローする</p>
        /// <p>指定可能値オーバーは、OverflowException 例外をスローする</p>
        /// <p>※指定可能値ですが不正値の場合は、正しいかどうか判定不能のため、プロバイダ側で判定する。</p>
        /// </summary>
        /// <param name="parser">解析された接続オプションが格納された、オプションパーサー</param>
        /// <param name="defParam">接続パラメータのデフォルト値、指定しなければ上書きしない</param>
        /// <returns>指定された接続オプション内容を反映したパラメータ</returns>
        public static ParamConn GetConnectOption(OptionStringParser parser, ParamConn defParam = null)
        {
            if (parser == null) { throw new ArgumentException(); }

            // Collects the bits of every key processed so far.
            uint paramFlag = 0x00000000;        // パラメータチェック

            ParamConn param = null;       // オプションセットしたパラメータオブジェクト
            uint flag;                          // そのキーのパラメータで初期化された情報

            if (parser.ContainsKey(OPTION_KEY_CONN))
            {
                flag = 0x00000000;
                param = ParseConnOption(parser.GetOption(OPTION_KEY_CONN), ref flag, defParam);
                // paramFlag is still zero at this point, so the overlap check starts to matter
                // from Server onward.
                if ((paramFlag & flag) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                paramFlag |= flag;
            }
            if (parser.ContainsKey(OPTION_KEY_SERVER))
            {
                flag = 0x00000000;
                // Server holds only the address part, so it is prefixed with eth: and parsed as an
                // Ethernet option.
                string conn = string.Format("{0}:{1}", LSTR_ETH, parser.GetOption(OPTION_KEY_SERVER));
                param = ParseConnOption(conn, ref flag, defParam);
                if ((paramFlag & flag) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                paramFlag |= flag;
            }
            if (parser.ContainsKey(OPTION_KEY_COM))
            {
                flag = 0x00000000;
                // COM holds only the port part, so it is prefixed with com: and parsed as a serial
                // option.
                string conn = string.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_COM));
                param = ParseConnOption(conn, ref flag, defParam);
                if ((paramFlag & flag) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                paramFlag |= flag;
            }
            // A successful Ethernet parse sets PARAM_ETH_DESTIP plus the whole serial mask, and a
            // serial parse sets PARAM_COM_COMPORT plus the whole Ethernet mask. Either way, both
            // bits are present once any transport key has been parsed.
            uint paramFlag0 = PARAM_COM_COMPORT | PARAM_ETH_DESTIP;  // ポートとサーバー/IPアドレスは排他でどちらかでなければならないパラメータ
            if (parser.ContainsKey(OPTION_KEY_PORT))
            {
                // When no transport key has been parsed yet, Port alone becomes the serial port
                // number; for example, Port=3 is parsed as com:3.
                if ((paramFlag & paramFlag0) != paramFlag0)
                {
                    flag = 0x00000000;
                    string conn = string.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_PORT));
                    param = ParseConnOption(conn, ref flag, defParam);
                    if ((paramFlag & flag) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                    paramFlag |= flag;
                }
                else
                {
                    if ((paramFlag & PARAM_ETH_DESTPORT) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                    ParamConnEth paramEth = param as ParamConnEth;
                    if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                    string strPort = parser.GetOption(OPTION_KEY_PORT);
                    if (string.IsNullOrEmpty(strPort)) { throw new ArgumentException(); }
                    int port;
                    // Any int.TryParse failure here, including values beyond int range, throws
                    // ArgumentException, unlike the digit fields in ParseConnOption.
                    if (!int.TryParse(strPort, out port)) { throw new ArgumentException(); }
                    if (port < 0) { throw new OverflowException(); }
                    paramEth.DestPort = port;
                    param = paramEth;
                    paramFlag |= PARAM_ETH_DESTPORT;
                }
            }
            // Raises HRES_NONE_OPTION when none of Conn, Server, COM or Port supplied a target.
            if ((paramFlag & paramFlag0) != paramFlag0) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }  // 必須指定は省かれてしまった

            if (parser.ContainsKey(OPTION_KEY_MYIP))
            {
                // After a serial parse this bit is already claimed by the Ethernet mask, so MyIP
                // with a COM connection raises HRES_OVERLOADING_OPTION. It also collides with a
                // source address given in Conn.
                if ((paramFlag & PARAM_ETH_SRCIP) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth paramEth = param as ParamConnEth;
                if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string strIp = parser.GetOption(OPTION_KEY_MYIP);
                IPAddress ip;
                if (!IPAddress.TryParse(strIp, out ip)) { throw new ArgumentException(); }
                paramEth.SrcIP = ip;
                param = paramEth;
                paramFlag |= PARAM_ETH_SRCIP;
            }
            if (parser.ContainsKey(OPTION_KEY_MYPORT))
            {
                // Follows the same rules as MyIP: it collides with a source port from Conn and
                // with any serial parse.
                if ((paramFlag & PARAM_ETH_SRCPORT) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth paramEth = param as ParamConnEth;
                if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string strPort = parser.GetOption(OPTION_KEY_MYPORT);
                int port;
                if (!int.TryParse(strPort, out port)) { throw new ArgumentException(); }
                if (port < 0) { throw new OverflowException(); }
                paramEth.SrcPort = port;
                param = paramEth;
                paramFlag |= PARAM_ETH_SRCPORT;
            }

            if (parser.ContainsKey(OPTION_KEY_UDP))
            {
                if ((paramFlag & PARAM_TYPE) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth paramEth = param as ParamConnEth;
                if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string strUdp = parser.GetOption(OPTION_KEY_UDP);
                bool udp;
                if (!bool.TryParse(strUdp, out udp)) { throw new ArgumentException(); }
                paramEth.Type = udp ? ConnType.UDP : ConnType.TCP;
                param = paramEth;
                paramFlag |= PARAM_TYPE;
            }

            // param is not null here, because the check above requires a parsed transport.
            return param;
        }

        /// <summary>
        /// 指定の接続オプション解析結果を接続用パラメータに設定
        /// <p>指定可能外引数は、ArgumentException 例外をスローする</p>
        /// <p>指定可能値オーバーは、OverflowException 例外をスローする</p>
        /// <p>※指定可能値ですが不正値の場合は、正しいかどうか判定不能のため、プロバイダ側で判定する。</p>
        /// </summary>
        /// <param name="bstrSource">接続オプション文字列</param>
        /// <param name="defParam">接続パラメータのデフォルト値、指定しなければ上書きしない</param>
        /// <returns>指定の接続オプション内容を反映したパラメータ</returns>
        public static ParamConn GetConnectOption(string bstrSource, ParamConn defParam = null)
        {
            // Parses the raw option string, writes the DevID option's value to the console, then
            // passes the parser to the other overload.
            OptionStringParser parser = new OptionStringParser(bstrSource);
            Console.Write(parser["DevID"].ToString());
            return GetConnectOption(parser, defParam);
        }

        #region 内部関数
        /// <summary>
        /// 指定の接続オプション解析結果を接続用パラメータに設定
        /// <p>指定可能外の値の場合は、ArgumentException 例外をスロー</p>
        /// <p>指定可能値オーバーは、OverflowException 例外をスロー</p>
        /// <p>※指定可能値ですが不正値の場合は、正しいかどうか判定不能のため、プロバイダ側で判定</p>
        /// </summary>
        /// <param name="strOpt">接続オプション文字列</param>
        /// <param name="flag">取得されたパラメータ情報</param>
        /// <param name="defParam">接続パラメータのデフォルト値</param>
        private static ParamConn ParseConnOption(string strOpt, ref uint flag, ParamConn defParam = null)
        {
            // The input is trimmed first, so leading and trailing whitespace is accepted.
            if (string.IsNullOrEmpty(strOpt)) { throw new ArgumentException(); }
            string strOption = strOpt.Trim();

            /*============================================ Eth/TCP/UDP 接続パース */
            Match m = REGEX_ETH.Match(strOption);
            if (m.Success)
            {
                // An Ethernet result claims every serial bit in advance, so any later serial key
                // collides with it.
                flag = flag | PARAM_COM_MASK;
                ParamConnEth pife;
                if (defParam == null)
                {
                    pife = new ParamConnEth();
                }
                else
                {
                    // Starts from defParam.Clone() when the defaults are Ethernet parameters. If
                    // defParam is another type, the as cast yields null and a new ParamConnEth is
                    // used instead.
                    pife = defParam.Clone() as ParamConnEth;
                }
                if (pife == null) { pife = new ParamConnEth(); }

                // IgnoreCase lets ETH or Tcp match, so the type is lowercased before the switch.
                // Only tcp and udp set PARAM_TYPE; plain eth leaves the type open for the UDP key.
                string strType = m.Groups["Type"].Value.ToLower();
                switch (strType)
                {
                    case LSTR_ETH: pife.Type = ConnType.ETH; break;
                    case LSTR_TCP: pife.Type = ConnType.TCP; flag |= PARAM_TYPE; break;
                    case LSTR_UDP: pife.Type = ConnType.UDP; flag |= PARAM_TYPE; break;
                    default: throw new ArgumentException();
                }
                string strDestIP = m.Groups["DstAddr"].Value;
                IPAddress destIP;
                if (!IPAddress.TryParse(strDestIP, out destIP)) { throw new ArgumentException(); }
                pife.DestIP = destIP;
                flag |= PARAM_ETH_DESTIP;

                string strDestPort = m.Groups["DstPort"].Value;
                if (!string.IsNullOrEmpty(strDestPort))
                {
                    int iDestPort;
                    // The pattern admits only digits here, so a failed parse means the number is
                    // beyond int range; that is why this throws OverflowException rather than
                    // ArgumentException.
                    if (!int.TryParse(strDestPort, out iDestPort))
                    {
                        throw new OverflowException();
                    }
                    pife.DestPort = iDestPort;
                    flag |= PARAM_ETH_DESTPORT;
                }

                string strSrcIP = m.Groups["SrcAddr"].Value;
                if (!string.IsNullOrEmpty(strSrcIP))
                {
                    IPAddress srcIP;
                    if (!IPAddress.TryParse(strSrcIP, out srcIP)) { throw new ArgumentException(); }
                    pife.SrcIP = srcIP;
                    flag |= PARAM_ETH_SRCIP;
                }

                string strSrcPort = m.Groups["SrcPort"].Value;
                if (!string.IsNullOrEmpty(strSrcPort))
                {
                    int iSrcPort;
                    if (!int.TryParse(strSrcPort, out iSrcPort))
                    {
                        throw new OverflowException();
                    }
                    pife.SrcPort = iSrcPort;
                    flag |= PARAM_ETH_SRCPORT;
                }
                return pife;    // 成功したら
            }
            /*============================================ COM ポート接続パース */
            m = REGEX_COM.Match(strOption);
            if (m.Success)
            {
                // A serial result claims all Ethernet bits and the type bit, so it cannot be
                // combined with Server, MyIP, MyPort, UDP or an Ethernet Conn.
                flag = flag | PARAM_ETH_MASK;
                flag = flag | PARAM_TYPE;       // COM設定

                ParamConnCom pic;
                if (defParam == null)
                {
                    pic = new ParamConnCom();
                }
                else
                {
                    // As on the Ethernet path, a defParam that is not a ParamConnCom makes the
                    // cast yield null, and a new ParamConnCom is used instead.
                    pic = defParam.Clone() as ParamConnCom;
                }
                if (pic == null) { pic = new ParamConnCom(); }
                pic.Type = ConnType.COM;

                string strPort = m.Groups["Port"].Value;
                if (string.IsNullOrEmpty(strPort)) { throw new ArgumentException(); }   // ポート指定だけ強制
                int port;
                if (!int.TryParse(strPort, out port)) { throw new ArgumentException(); }
                pic.PortNo = port;
                flag = flag | PARAM_COM_COMPORT;

                string strBaudRate = m.Groups["BaudRate"].Value;
                if (!string.IsNullOrEmpty(strBaudRate))
                {
                    int baudRate;
                    if (!int.TryParse(strBaudRate, out baudRate))
                    {
                        throw new OverflowException();
                    }
                    pic.BaudRate = baudRate;
                    flag = flag | PARAM_COM_BAUDRATE;
                }

                string strParity = m.Groups["Parity"].Value;
                if (!string.IsNullOrEmpty(strParity))
                {
                    switch (strParity.ToLower())
                    {
                        case "n": pic.Parity = Parity.None; break;
                        case "o": pic.Parity = Parity.Odd; break;
                        case "e": pic.Parity = Parity.Even; break;
                        case "m": pic.Parity = Parity.Mark; break;
                        case "s": pic.Parity = Parity.Space; break;
                        default: throw new ArgumentException();
                    }
                    flag = flag | PARAM_COM_PARITY;
                }

                string strDataBits = m.Groups["DataBits"].Value;
                if (!string.IsNullOrEmpty(strDataBits))
                {
                    int dataBits;
                    if (!int.TryParse(strDataBits, out dataBits))
                    {
                        throw new OverflowException();
                    }
                    pic.DataBits = dataBits;
                    flag = flag | PARAM_COM_DATABIT;
                }

                string strStopBits = m.Groups["StopBits"].Value;
                if (!string.IsNullOrEmpty(strStopBits))
                {
                    double stopBits;
                    // Parsing with the invariant culture keeps 1.5 readable whatever the machine's
                    // decimal separator is.
                    if (!double.TryParse(strStopBits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out stopBits))    // out double にしたのはDotNetのバグ低位回避
                    {
                        throw new OverflowException();
                    }
                    // Only 1, 1.5 and 2 map to StopBits values; a value that matches the pattern,
                    // such as 0 or 3, throws ArgumentException.
                    if (stopBits == 1.0) { pic.StopBits = StopBits.One; }
                    else if (stopBits == 1.5) { pic.StopBits = StopBits.OnePointFive; }
                    else if (stopBits == 2.0) { pic.StopBits = StopBits.Two; }
                    else { throw new ArgumentException(); }
                    flag = flag | PARAM_COM_STOPBIT;
                }

                string strFlow = m.Groups["Flow"].Value;
                if (!string.IsNullOrEmpty(strFlow))
                {
                    int flow;
                    if (!int.TryParse(strFlow, out flow))
                    {
                        throw new OverflowException();
                    }
                    // The pattern limits flow to 0 through 3, which covers the Handshake values
                    // None, XOnXOff, RequestToSend and RequestToSendXOnXOff.
                    pic.Flow = (Handshake)flow;
                    flag = flag | PARAM_COM_FLOW;
                }
                return pic;    // 成功したら
            }

            // Input matching neither pattern, such as tcp without an address, ends here.
            throw new ArgumentException();  // 不明は接続オプション
        }
        #endregion
    }
}
