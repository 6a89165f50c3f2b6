/*
 * Data contract holding a list of DrugPartner entries alongside a store id and a chain id.
 */
using System.Collections.Generic;
using RALTEVEX.Domain.WebService;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class PartnerRecommandCach
    {
        /// <summary>
        /// partners starts as null, so callers must check it before iterating.
        /// </summary>
        [DataMember]
        public List<DrugPartner> partners { get; set; }

        /// <summary>
        /// 药店ID
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 连锁ID
        /// </summary>
        [DataMember]
        public long chainId { get; set; }
    }
}
