/*
 * Data contract, also marked Serializable, that maps a drugId to its cateId1 category and an
 * isChineseHerb flag.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [Serializable]
    [DataContract]
    public class DBDrugChineseHerbInfo
    {
        /// <summary>
        /// 药品id
        /// </summary>
        [DataMember]
        public long drugId { get; set; }

        /// <summary>
        /// 分类1(1:中药饮片 2:中成药)
        /// </summary>
        [DataMember]
        public long cateId1 { get; set; }

        /// <summary>
        /// isChineseHerb is carried as its own member and is not derived from cateId1 here.
        /// </summary>
        [DataMember]
        public bool isChineseHerb { get; set; }
    }
}
