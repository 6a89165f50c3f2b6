namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public enum ClientType : int
    {
        /// <summary>
        /// 终端程序
        /// </summary>
        Terminal = 0,
        /// <summary>
        /// 手机
        /// </summary>
        Mobile = 1,
    }
}
