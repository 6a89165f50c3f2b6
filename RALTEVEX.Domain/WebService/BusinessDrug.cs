namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 药品搜索
    /// </summary>
    [DataContract]
    public class BusinessDrug
    {
        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public long drugId { get; set; }

        /// <summary>
        /// 连锁ID
        /// </summary>
        [DataMember]
        public long chainSellId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        [DataMember]
        public long storeSellId { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public string drugName { set; get; }

        /// <summary>
        /// 企业名称
        /// </summary>
        [DataMember]
        public string companyName { set; get; }

        /// <summary>
        /// 剂型
        /// </summary>
        [DataMember]
        public string dosage { set; get; }

        /// <summary>
        /// OTC标识
        /// </summary>
        [DataMember]
        public int otc { set; get; }

        /// <summary>
        /// 规格
        /// </summary>
        [DataMember]
        public string spec { set; get; }

        /// <summary>
        /// 经营价
        /// </summary>
        [DataMember]
        public string price { set; get; }

        /// <summary>
        /// 药品图片
        /// </summary>
        [DataMember]
        public string picPath { set; get; }

        /// <summary>
        /// 药品数量
        /// </summary>
        [DataMember]
        public int drugNum { set; get; }

        /// <summary>
        /// 药品单位
        /// </summary>
        [DataMember]
        public string drugUnit { set; get; }

        /// <summary>
        /// 药品分类
        /// </summary>
        [DataMember]
        public int drugType { set; get; }

        /// <summary>
        /// 可否预约
        /// </summary>
        [DataMember]
        public int isAdvance { set; get; }

        /// <summary>
        /// 药品组成
        /// </summary>
        [DataMember]
        public string compositionList { set; get; }

        /// <summary>
        /// 药品提示
        /// </summary>
        [DataMember]
        public string drugTips { set; get; }

        /// <summary>
        /// 是否为中药饮片
        /// 0不是 1是
        /// </summary>
        [DataMember]
        public bool isChineseHerb { set; get; }
    }
}
