namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// プロバイダが返すエラーのHRESULT値（Errors.csの値に対応）
    /// </summary>
    public enum EnumCaoError
    {
        /// <summary>
        /// AddressNoオプションの指定なし
        /// </summary>
        CaoErrorRequiredParameterNotFound = Errors.HRES_CTR_ADDRESSNO_OPTION_NOT,

        /// <summary>
        /// AddressNoオプションが数値でない
        /// </summary>
        CaoErrorInvalidParameter = Errors.HRES_CTR_ADDRESSNO_OPTION_OVER,

        /// <summary>
        /// 無線子機が追加済み
        /// </summary>
        CaoErrorDeviceAlreadyExists = Errors.HRES_CTR_ADDRESSNO_OPTION_EXISTS,

        /// <summary>
        /// Samplingオプションが不正
        /// </summary>
        CaoErrorInvalidSamplingRate = Errors.HRES_CTR_SAMPLING_OPTION_OVER,

        /// <summary>
        /// 無線子機のコマンド名が不正
        /// </summary>
        CaoErrorInvalidCommand = Errors.HRES_EXT_NOT_COMMAND,

        /// <summary>
        /// 無線子機の変数名が不正
        /// </summary>
        CaoErrorVariableNotFound = Errors.HRES_EXT_NOT_VARIABLENAME,

        /// <summary>
        /// ChannelNoオプションの指定なし
        /// </summary>
        CaoErrorAppointedParameterNotFound = Errors.HRES_EXT_CHANNELNO_OPTION_NOT,

        /// <summary>
        /// ChannelNoオプションが数値でない
        /// </summary>
        CaoErrorInvalidVariableOption = Errors.HRES_EXT_CHANNELNO_OPTION_OVER,

        /// <summary>
        /// ChannelNoが使用済み
        /// </summary>
        CaoErrorChannelAlreadyExists = Errors.HRES_EXT_CHANNELNO_OPTION_EXISTS,

        /// <summary>
        /// 引数が不正（E_INVALIDARG）
        /// </summary>
        CaoErrorInvalidArgument = unchecked((int)0x80070057),
    }
}
