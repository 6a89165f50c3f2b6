namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// Only None is numbered explicitly; the rest follow as 1 through 4 in the order written, so
    /// reordering the members changes their values.
    /// </summary>
    public enum enumHitoryOprateType : int
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// 扣费状态
        /// </summary>
        扣费状态 ,
        /// <summary>
        /// 处方状态
        /// </summary>
        处方状态 ,
        /// <summary>
        /// 业务渠道
        /// </summary>
        业务渠道 ,
        /// <summary>
        /// 业务时间
        /// </summary>
        业务时间 
    }
}
