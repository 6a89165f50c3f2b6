using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 掌医置用结果
    /// </summary>
    [DataContract]
    public class PCStartBusiResult
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 取药码
        /// </summary>
        [DataMember]
        public string code { get; set; }
    }

}
