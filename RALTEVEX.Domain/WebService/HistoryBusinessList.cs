namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 历史业务列表
    /// </summary>
    [DataContract]
    public class HistoryBusinessList
    {
        /// <summary>
        /// 总个数
        /// </summary>
        [DataMember]
        public int num { get; set; }

        /// <summary>
        /// 结果集
        /// </summary>
        [DataMember]
        public List<HistoryBusiness> result { get; set; }

        /// <summary>
        /// 页面数
        /// </summary>
        [DataMember]
        public int page { set; get; }

        /// <summary>
        /// 每页个数
        /// </summary>
        [DataMember]
        public int rows { set; get; }
    }
}
