/*
 * Data contract that groups one store's id, name, type and payment mode with a list of
 * JSSimpleDrugInfo items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// drugInfos has no initializer, so it stays null until it is set or read from a payload that
    /// includes it.
    /// </summary>
    [DataContract]
    public class JSSimpleRecommendDrug
    {
  
        //药店ID
        [DataMember]
        public long storeId { get; set; }
        
        //店名
        [DataMember]
        public String storeName { get; set; }

        //药店类型，0为自营，1为加盟
        [DataMember]
        public int storeType { get; set; }

       // 支持支付方式，0为支持所有支付，1为仅支持现场支付
        [DataMember]
        public int payType { get; set; }

        //药品详情
        [DataMember]
        public List<JSSimpleDrugInfo> drugInfos { get; set; }
    }
}
