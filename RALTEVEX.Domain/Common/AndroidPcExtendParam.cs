/*
 * Data contract with three serialized members: a numeric ticketId and the ftId and deviceId
 * strings. An omitted ticketId arrives as 0 and an omitted string as null.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class AndroidPcExtendParam
    {
        /// <summary>
        /// 取票id
        /// </summary>
        [DataMember]
        public long ticketId { get; set; }

        /// <summary>
        /// 排队订单ftid
        /// </summary>
        [DataMember]
        public string ftId { get; set; }

        /// <summary>
        /// 设备号
        /// </summary>
        [DataMember]
        public string deviceId { get; set; }
    }
}
