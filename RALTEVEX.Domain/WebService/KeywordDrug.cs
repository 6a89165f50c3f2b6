namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 药品搜索
    /// </summary>
    [DataContract]
    public class KeywordDrug
    {
        /// <summary>
        /// 关键字
        /// </summary>
        [DataMember]
        public string key { get; set; }

        /// <summary>
        /// 药品集
        /// </summary>
        [DataMember]
        public List<DBDrugInfo> drugs { get; set; }
    }
}
