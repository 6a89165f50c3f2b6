/*
 * Data contract for a drug query. It combines store, chain and category filters, search text and
 * integer flags with page and rows paging values. Nothing here checks that page or rows are
 * positive.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class DrugParam
    {
        [DataMember]
        public int type { get; set; }

        [DataMember]
        public int click { get; set; }

        [DataMember]
        public long storeId { get; set; }

        [DataMember]
        public long chainId { get; set; }

        [DataMember]
        public long cateGoryId { get; set; }

        [DataMember]
        public string text { get; set; }

        [DataMember]
        public bool groupByNameAndSpec { get; set; }

        [DataMember]
        public int page { get; set; }

        [DataMember]
        public int rows { get; set; }
    }
}
