namespace RALTEVEX.CommonUI.Enum
{
    /// <summary>
    /// 结束业务时上报的业务状态(EndBusiness的参数), 数值与PharEndTalkType相同
    /// </summary>
    public enum ApplicationStatus : int
    {
        /// <summary>
        /// 正常结束
        /// </summary>
        End = 0,
        /// <summary>
        /// 异常结束
        /// </summary>
        Exception = 1,
    }

    /// <summary>
    /// 结束视频对讲的原因(StopTalk的参数)
    /// </summary>
    public enum StopTalkReason : int
    {
        /// <summary>
        /// 硬件(摄像头/SDK)无响应, 对讲启动失败或窗口重置
        /// </summary>
        HARDWARENOTRESPONSE = 4,
    }
}
