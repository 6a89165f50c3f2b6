namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// 图文咨询状态(0咨询中 1已结束)
    /// </summary>
    public enum INTConsultStatus : int
    {
        /// <summary>
        /// 咨询中
        /// </summary>
        Consulting = 0,
        /// <summary>
        /// 已结束
        /// </summary>
        ConsultEnd = 1,
    }
}
