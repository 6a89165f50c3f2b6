namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 保健计划信息
    /// </summary>
    public class JSHealthPlan
    {
        /// <summary>
        /// 签名TOKEN
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 计划执行开始日期
        /// </summary>
        [DataMember]
        public string startDate { get; set; }

        /// <summary>
        /// 计划执行结束日期
        /// </summary>
        [DataMember]
        public string endDate { get; set; }

        /// <summary>
        /// 计划执行天数
        /// </summary>
        [DataMember]
        public int execDays { get; set; }

        /// <summary>
        /// 计划名称
        /// </summary>
        [DataMember]
        public string planName { get; set; }

        /// <summary>
        /// 计划摘要
        /// </summary>
        [DataMember]
        public string planBrief { get; set; }

    }
}
