namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 任务信息
    /// </summary>
    public class JSTaskInfo
    {
        /// <summary>
        /// 签名TOKEN
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 保健计划ID
        /// </summary>
        [DataMember]
        public long healthPlanId { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        [DataMember]
        public string taskName { get; set; }

        /// <summary>
        /// 任务摘要
        /// </summary>
        [DataMember]
        public string taskBrief { get; set; }

        /// <summary>
        /// 执行时间 1早 2中 3晚
        /// </summary>
        [DataMember]
        public int execClock { get; set; }
    }
}
