using System;

namespace RALTEVEX.Busi.Manager.Exceptions
{
    /// <summary>
    /// 升级配置信息丢失等导致程序不能启动的升级异常
    /// </summary>
    public class ProgramUpdateFailureException : Exception
    {
        /// <summary>
        /// Carries only a message; no inner exception is kept.
        /// </summary>
        public ProgramUpdateFailureException(string message) : base(message)
        {
        }
    }
}
