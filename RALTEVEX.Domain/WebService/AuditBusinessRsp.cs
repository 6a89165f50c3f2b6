namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 待审处方返回 
    /// </summary>
    [DataContract]
    public class AuditBusinessRsp
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 店铺ID
        /// </summary>
        [DataMember]
        public string storeId { get; set; }

        /// <summary>
        /// 处方签URL
        /// </summary>
        [DataMember]
        public string presUrl { get; set; }

        /// <summary>
        /// 处方签编号
        /// </summary>
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// 店铺
        /// </summary>
        [DataMember]
        public string storeName { get; set; }
    }
}
