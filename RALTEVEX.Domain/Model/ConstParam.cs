namespace RALTEVEX.Domain.Model
{
    /// <summary>
    /// 业务中使用的常量
    /// </summary>
    public class ConstParam
    {
        /// <summary>
        /// 药师结束视频的原因, 数值与SessionEndType相同
        /// </summary>
        public enum PharEndTalkType : int
        {
            /// <summary>
            /// 正常结束
            /// </summary>
            normal = 0,
            /// <summary>
            /// 异常(连接关闭)
            /// </summary>
            error = 1,
            /// <summary>
            /// 药师转接: 只结束视频, 业务继续
            /// </summary>
            pharTransfer = 2,
        }
    }
}
