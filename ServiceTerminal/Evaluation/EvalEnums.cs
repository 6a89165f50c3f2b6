namespace WorkStation.UI.Evaluation
{
    /// <summary>
    /// 对讲类业务的类型，这几类业务提交反馈时不推送网络异常消息
    /// </summary>
    public enum BusiTypeEnum : int
    {
        /// <summary>
        /// 主诊对讲
        /// </summary>
        Main_Chat = 11,
        /// <summary>
        /// 个人对讲
        /// </summary>
        Person_Chat = 12,
        /// <summary>
        /// 全科主诊对讲
        /// </summary>
        Overall_Main_Chat = 13,
    }

    /// <summary>
    /// 推送给用户的消息类型(WebPushUserMessage的type：2订单呼叫 3预约呼叫)
    /// </summary>
    public enum UserMessageTypeEnum : int
    {
        /// <summary>
        /// 网络异常反馈
        /// </summary>
        NETERROR_FEEBACK = 4,
    }
}
