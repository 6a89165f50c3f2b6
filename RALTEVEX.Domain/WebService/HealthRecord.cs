namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 健康记录
    /// </summary>
    [DataContract]
    public class HealthRecord
    {
        /// <summary>
        /// Kept as a plain string and only stored. If the payload omits it, it stays null, and list
        /// likewise stays null rather than empty.
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 测量ID
        /// </summary>
        [DataMember]
        public long trackId { get; set; }

        /// <summary>
        /// 子类型
        /// </summary>
        [DataMember]
        public string dataType { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        [DataMember]
        public string content { get; set; }

        /// <summary>
        /// 会诊ID
        /// </summary>
        [DataMember]
        public long dataId { get; set; }

        /// <summary>
        /// 会诊编号
        /// </summary>
        [DataMember]
        public long dataCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 会诊图片
        /// </summary>
        [DataMember]
        public List<string> list { get; set; }
    }
}
