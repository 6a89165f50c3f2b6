namespace Model.Delivery
{
    /// <summary>
    /// APP发起业务的来源类型(UserParam.originType)，originId按类型取测量、治疗、检查编号
    /// </summary>
    public enum StartType : int
    {
        /// <summary>
        /// 测量
        /// </summary>
        Measure = 3,
        /// <summary>
        /// 治疗
        /// </summary>
        Treat = 4,
        /// <summary>
        /// 查看检查
        /// </summary>
        ViewCheck = 7,
        /// <summary>
        /// 外部订单
        /// </summary>
        ExtOrder = 10,
    }

    /// <summary>
    /// 心跳上报的药师状态，值同OldWorkStatus.READYTOASSIGN
    /// </summary>
    public enum Result_PharStatus : int
    {
        /// <summary>
        /// 接受派药中(待分配)
        /// </summary>
        WaitAppointment = 0,
    }

    /// <summary>
    /// web接口调用结果
    /// </summary>
    public enum Result : int
    {
        /// <summary>
        /// 成功
        /// </summary>
        Suc = 0,
    }
}
