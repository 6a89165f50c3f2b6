namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 写给硬件监测狗的心跳状态(heartdata.json)
    /// </summary>
    public enum MonitorType : int
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 异常
        /// </summary>
        Abormal = 1,
        /// <summary>
        /// 暂停接诊
        /// </summary>
        Stop = 2,
    }
}
