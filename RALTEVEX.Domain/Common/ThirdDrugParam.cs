/*
 * Data contract for a request carrying an appKey, store ids as strings, WxDrug objects under the
 * drugIds name, and numeric chain and store ids.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class ThirdDrugParam
    {
        //渠道appKey
        [DataMember]
        public string appKey { get; set; }

        //药店列表
        [DataMember]
        public List<string> storeIds { get; set; }

        //药品对象列表
        [DataMember]
        public List<WxDrug> drugIds { get; set; }

        //连锁ID
        [DataMember]
        public long chainId { get; set;  }

        //药店ID
        [DataMember]
        public long storeId { get; set;  }
    }
}
