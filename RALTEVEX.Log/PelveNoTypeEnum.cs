namespace RALTEVEX.Log
{
    /// <summary>
    /// Each member name except None becomes the log file name prefix.
    /// </summary>
    public enum PelveNoTypeEnum
    {
        None = 0,
        /// <summary>
        /// 业务日志
        /// </summary>
        businessLog = 1,
        /// <summary>
        /// 交易日志
        /// </summary>
        tradeLog = 2,
        /// <summary>
        /// 健康宝日志
        /// </summary>
        selnoTo = 3,
        /// <summary>
        /// 美团健康宝日志
        /// </summary>
        cyvaRiaHealth = 4

    }
}
