namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 多源报告列表
    /// </summary>
    [DataContract]
    public class DYReportList
    {
        /// <summary>
        /// 多源报告
        /// </summary>
        [DataMember]
        public List<DYReport> result { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        [DataMember]
        public int num { get; set; }

    }
}
