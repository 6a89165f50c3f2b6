namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 合作药品
    /// </summary>
    [DataContract]
    public class DrugPartner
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
        public long storeId { get; set; }

        /// <summary>
        /// 连锁ID
        /// </summary>
        [DataMember]
        public long chainId { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [DataMember]
        public long commodityId { get; set; }

        /// <summary>
        /// 药号
        /// </summary>
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string url { get; set; }

        /// <summary>
        /// 药名
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// 典型症状
        /// </summary>
        [DataMember]
        public string symptoms { get; set; }

        /// <summary>
        /// 适用人群
        /// </summary>
        [DataMember]
        public string suitableCrowd { get; set; }

        /// <summary>
        /// 基础功效
        /// </summary>
        [DataMember]
        public string functions { get; set; }

        /// <summary>
        /// 进价
        /// </summary>
        [DataMember]
        public double purchasePrice { get; set; }

        /// <summary>
        /// 药品图片
        /// </summary>
        [DataMember]
        public string picPath { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [DataMember]
        public int number { get; set; }
    }
}
