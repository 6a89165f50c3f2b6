namespace TimerTask
{
    /// <summary>
    /// 回访来源(添加回访计划时的originBusiType)
    /// </summary>
    public enum ReturnVisitSource : int
    {
        /// <summary>
        /// 视频咨询
        /// </summary>
        VideoConsult = 1,
        /// <summary>
        /// 图文咨询
        /// </summary>
        INTConsult = 2,
        /// <summary>
        /// 手动添加
        /// </summary>
        Manual = 3,
    }
}
