namespace RALTEVEX.Domain
{
    /// <summary>
    /// 会话(视频/业务)结束的原因
    /// </summary>
    public enum SessionEndType : int
    {
        /// <summary>
        /// 正常结束
        /// </summary>
        EnumNormal = 0,
        /// <summary>
        /// 连接关闭
        /// </summary>
        EnumConnClosed = 1,
        /// <summary>
        /// 业务已被删除, 结束时不再上传推荐结果
        /// </summary>
        EnumDeleted = 2,
    }
}
