namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 药品列表
    /// </summary>
    [DataContract]
    public class DrugPartnerList
    {
        /// <summary>
        /// 合作药品
        /// </summary>
        [DataMember]
        public List<DrugPartner> result { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        [DataMember]
        public int num { get; set; }
    }
}
