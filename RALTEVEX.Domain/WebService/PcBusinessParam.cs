/*
 * Query parameters for the store side, authorized by the store administrator token in tokenId, and
 * serialized under their property names. Unlike the string fields, tags starts as an empty list,
 * so it serializes as an empty array rather than null when no tag is added.
 */
using System.Collections.Generic;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 业务查询参数对象
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class PcBusinessParam
    {
        /// <summary>
        /// 门店管理员token
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tokenId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string storeId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pharname { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long hospitalId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int type { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ticketId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int source { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tag { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<string> tags { get; set; } = new List<string>();
    }
}
