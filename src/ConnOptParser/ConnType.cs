namespace ConnOptParser
{
    /// <summary>
    /// 接続種別
    /// </summary>
    public enum ConnType
    {
        /// <summary>
        /// 非同期シリアル通信
        /// </summary>
        COM = 0,

        /// <summary>
        /// Ideally Deterministic EtherNet (Ethernetとも呼ぶ)
        /// </summary>
        ETH = 1,

        /// <summary>
        /// TCP/IP通信です。
        /// Windows Socketsを使用しTCP/IPで通信を行います。
        /// </summary>
        TCP = 2,

        /// <summary>
        /// Values are explicit, so existing numbers keep their meaning; leave them unchanged when
        /// adding types.
        /// </summary>
        UDP = 3,
    }
}
