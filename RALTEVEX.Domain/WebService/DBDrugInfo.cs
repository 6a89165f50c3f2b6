using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// Drug record as returned by the server; price and otc arrive as strings here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DBDrugInfo
    {
        /// <summary>
        /// These three public fields have no DataMember, so they are excluded from data contract
        /// serialization.
        /// </summary>
        public int value;
        public int num;
        public int currentpage;

        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 连锁称id
        /// </summary>
        [DataMember]
        public long chainSellId { get; set; }

        /// <summary>
        /// Store-level sell id, paired with the chain-level chainSellId.
        /// </summary>
        [DataMember]
        public long storeSellId { get; set; }

      
       
        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public String showName { get; set; }

        /// <summary>
        /// 通用名
        /// </summary>
        [DataMember]
        public String commonName { get; set; }
       
        /// <summary>
        /// 厂家名称
        /// </summary>
        [DataMember]
        public String companyName { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        [DataMember]
        public String price { get; set; }

        /// <summary>
        /// Picture address as sent by the server, separate from the local picpath field.
        /// </summary>
        [DataMember]
        public String pictureUrl { get; set; }

        /// <summary>
        /// /规格
        /// </summary>
        [DataMember]
        public String spec { get; set; }

        /// <summary>
        /// 否处方 1/0
        /// </summary>
        [DataMember]
        public String otc { get; set; }
        /// <summary>
        /// Plain field without DataMember, so it is excluded from data contract serialization; it
        /// starts as an empty string, not null.
        /// </summary>
        public String picpath = "";


        /// <summary>
        /// 互联推荐药品
        /// </summary>
        [DataMember]
        public int rcmdDrug { get; set; }

        /// <summary>
        /// 管控类型
        /// </summary>
        [DataMember]
        public int controllpinType { get; set; }

        /// <summary>
        /// 剂型
        /// </summary>
        [DataMember]
        public String dosage { get; set; }

        /// <summary>
        /// 批准文号
        /// </summary>
        [DataMember]
        public String apprNumber { get; set; }


        /// <summary>
        /// 是否本地药品(0:否 1:是)
        /// </summary>
        [DataMember]
        public int isLocalDrug { get; set; }

        /// <summary>
        /// 特殊使用方法
        /// </summary>
        [DataMember]
        public String presUsage { get; set; }

        /// <summary>
        /// 注意事项
        /// </summary>
        [DataMember]
        public String presMatters { get; set; }

        /// <summary>
        /// 药品类型(0:西药,1:中成药,2:中药饮片,3:保健品,4:医疗器械)
        /// </summary>
        [DataMember]
        public int drugType { get; set; }

        /// <summary>
        /// 热销(0:否，1:是)
        /// </summary>
        [DataMember]
        public int isHighSale { get; set; }


        /// <summary>
        /// 成分列表
        /// </summary>
        [DataMember]
        public String compositionList { get; set; }

        /// <summary>
        /// 药品提示
        /// </summary>
        [DataMember]
        public String drugTips { get; set; }

        /// <summary>
        /// 是否中药,用于查询列表显示中药标志
        /// </summary>
        [DataMember]
        public bool isChineseHerb { get; set; }


        /// <summary>
        /// Shallow copy: the strings are shared, but since strings are immutable, changing a
        /// clone's field never affects the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
