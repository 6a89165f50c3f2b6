namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 年龄限制药品
    /// </summary>
    [DataContract]
    public class AgeCondition
    {
        /// <summary>
        /// 行政编码
        /// </summary>
        [DataMember]
        public string regionId { get; set; }

        /// <summary>
        /// 行政名称
        /// </summary>
        [DataMember]
        public string regionName { get; set; }

        /// <summary>
        /// 行政级别
        /// </summary>
        [DataMember]
        public string regionLevel { get; set; }

        /// <summary>
        /// 年龄上限
        /// </summary>
        [DataMember]
        public int ageMax { get; set; }

        /// <summary>
        /// 年龄下限
        /// </summary>
        [DataMember]
        public int ageMin { get; set; }

        /// <summary>
        /// 可否推送 0可以 1不行
        /// </summary>
        [DataMember]
        public int canPushDrug { get; set; }
    }
}
