/*
 * Data contract for one drug, holding catalog details, prices, flags and query counters in a
 * single object. It also implements ICloneable. Clone makes a shallow copy and then gives the copy
 * its own compositionArray, so the copy shares no mutable state with the source. The members
 * compositionArray and oldDosage exist only in memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// Carries both [DataContract] and [Serializable]; under the data-contract serializer only the
    /// [DataMember] properties are written.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DrugInfo : ICloneable
    {
        /// <summary>
        /// 药品ID
        /// </summary>
         [DataMember]
        public long drugid { get; set; }

         //成份列表
         [DataMember]
         public String compositionList { get; set; }

        /// <summary>
        /// 连锁售价ID
        /// </summary>
        [DataMember]
        public long chainsellid { get; set; }

        /// <summary>
        /// storesellid sits beside chainsellid; both are longs and arrive as 0 when the payload
        /// omits them.
        /// </summary>
        [DataMember]
        public long storesellid { get; set; }    

        /// <summary>
        /// 药品名
        /// </summary>
        [DataMember]
        public String showName { get; set; }

        /// <summary>
        /// 通用名
        /// </summary>
        [DataMember]
        public String commonName { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        [DataMember]
        public double price { get; set; }



        [DataMember]
        public String picpath { get; set; }


        /// <summary>
        /// /规格
        /// </summary>
        [DataMember]
        public String spec { get; set; }

        /// <summary>
         /// 厂家名称
        /// </summary>
        [DataMember]
        public String companyName { get; set; }        

        /// <summary>
        /// /否处方 1/0
        /// </summary>
        [DataMember]
        public int otc { get; set; }

        /// <summary>
        /// 互联推荐药品
        /// </summary>
        [DataMember]
        public int rcmd { get; set; }

        /// <summary>
        /// 管控类型
        /// </summary>
        [DataMember]
        public int controllpinType { get; set; }

        /// <summary>
        /// 药品类型(0:西药,1:中成药,2:中药饮片,3:保健品,4:医疗器械)
        /// </summary>
        [DataMember]
        public int drugType { get; set; }

        //查询返回的总数量
        [DataMember]
        public int num { get; set; }

        //查询页数
        [DataMember]
        public int currentpage { get; set; }

        //查询加入条件的数量
        [DataMember]
        public int value { get; set; }

        /// <summary>
        /// 剂型
        /// </summary>
        [DataMember]
        public String dosage { get; set; }

        /// <summary>
        /// 批准文号
        /// </summary>
        [DataMember]
        public String apprcode { get; set; }


        /// <summary>
        /// /是否本地药品(0:否 1:是)
        /// </summary>
        [DataMember]
        public int isLocalDrug { get; set; }

        /// <summary>
        /// 规格单位
        /// </summary>
        [DataMember]
        public String unit { get; set; }

        /// <summary>
        /// 药店库存数量
        /// </summary>
        [DataMember]
        public int storeType { get; set; }

        /// <summary>
        /// 药店历史销量(0:无 1:有)
        /// </summary>
        [DataMember]
        public int payType { get; set; }

        /// <summary>
        /// 否处方 1/0
        /// </summary>
        [DataMember]
        public int isAdvance { get; set; }

        /// <summary>
        /// 药品限购数量
        /// </summary>
        [DataMember]
        public int limit { get; set; }


        [DataMember]
        public String notice { get; set; }

        //drugBatch
        [DataMember]
        public String batch { get; set; }

        //是否中药,用于查询列表显示中药标志
        [DataMember]
        public bool isChineseHerb { get; set; }
        
        /// <summary>
        /// compositionArray and oldDosage have no [DataMember], so serialization drops them. A
        /// deserialized DrugInfo has both set to null, and Clone copies that null as it is.
        /// </summary>
        public List<long> compositionArray { get; set; }
        public String oldDosage { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies every field: numbers and bools by value, and strings by
            // reference, which does no harm because strings are immutable.
            DrugInfo clonedObj = (DrugInfo)this.MemberwiseClone();
            // Without this step both objects would share one List<long>. With a source list of [1,
            // 2], calling clone.compositionArray.Add(3) would then change the source too; after
            // this step the source stays [1, 2].
            if (compositionArray != null)
            {
                clonedObj.compositionArray = new List<long>(compositionArray);
            }
            // ICloneable types the result as object, so callers cast it back to DrugInfo.
            return clonedObj;
        }
    }
}
