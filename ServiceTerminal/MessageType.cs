namespace WorkStation.UI
{
    /// <summary>
    /// Kind of message shown to the user. Members are stored by position, so reordering them
    /// changes their numeric values.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 提示
        /// </summary>
        Notice,
        /// <summary>
        /// 警告
        /// </summary>
        Warning,
        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// 退出
        /// </summary>
        exit,
        /// <summary>
        /// 暂离
        /// </summary>
        Leave,
        /// <summary>
        /// 收款提示
        /// </summary>
        ConfirmPay
    }
}
