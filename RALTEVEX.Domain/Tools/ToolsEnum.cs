namespace RALTEVEX.Tools
{
    /// <summary>
    /// 本地接口的错误码
    /// </summary>
    public enum ErrorCode : int
    {
        /// <summary>
        /// 系统未初始化
        /// </summary>
        ERROR_SYSTEM = -1,
    }

    /// <summary>
    /// 药店类型
    /// </summary>
    public enum StoreType : int
    {
        /// <summary>
        /// 虚拟药店
        /// </summary>
        VIRTUAL = 0,
        /// <summary>
        /// 实体药店
        /// </summary>
        WHOLE = 1,
    }

    /// <summary>
    /// 在售标志(0为在售，1为停售)
    /// </summary>
    public enum SaleType : int
    {
        SALE = 0,
    }

    /// <summary>
    /// 图文咨询消息类型(1文字 2图片 3药品 4超时 5评价 7语音 8撤回)
    /// </summary>
    public enum MessageType : int
    {
        /// <summary>
        /// 回复评价
        /// </summary>
        reply = 6,
        /// <summary>
        /// 撤回
        /// </summary>
        REVOKE = 8,
    }
}
