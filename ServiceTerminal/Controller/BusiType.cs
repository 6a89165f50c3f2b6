namespace Controller
{
    /// <summary>
    /// 视频咨询业务类型(BusinessDmn.busiType)，药品推荐时按此判断处方药能否选择
    /// </summary>
    public enum BusiType : int
    {
        /// <summary>
        /// OTC咨询
        /// </summary>
        OTC咨询 = 1,
        /// <summary>
        /// 处方及补方
        /// </summary>
        处方及补方 = 2,
        /// <summary>
        /// 科外处方及别家处方
        /// </summary>
        科外处方及别家处方 = 3,
        /// <summary>
        /// 膏方制剂
        /// </summary>
        膏方制剂 = 7,
        /// <summary>
        /// 颗粒剂及浓缩丸
        /// </summary>
        颗粒剂及浓缩丸 = 8,
        /// <summary>
        /// 饮片切制, 与PCBusiType中的9相同
        /// </summary>
        饮片切制 = 9,
    }
}
