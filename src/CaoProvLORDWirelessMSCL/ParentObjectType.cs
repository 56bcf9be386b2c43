namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// 親オブジェクト種別
    /// </summary>
    public enum ParentObjectType
    {
        /// <summary>
        /// コントローラ（Controller）
        /// </summary>
        Controller,

        /// <summary>
        /// タスク（Task）
        /// </summary>
        Task,

        /// <summary>
        /// ロボット（Robot）
        /// </summary>
        Robot,

        /// <summary>
        /// 拡張オブジェクト（Extension）
        /// </summary>
        Extension,

        /// <summary>
        /// ファイル（File）
        /// </summary>
        File,
    }
}
