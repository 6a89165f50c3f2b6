using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// Data contract for a pushed message with its id, business id, send time text, content and
    /// type.
    /// </summary>
    [DataContract]
    public class PushMessage
    {
        [DataMember]
        public Int64 id { get; set; }
        [DataMember]
        public Int64 busiId { get; set; }
        [DataMember]
        public string sendTime { get; set; }
        [DataMember]
        public string content { get; set; }
        [DataMember]
        public int type { get; set; }
        /// <summary>
        /// pushtitle, pushcontent and account have no [DataMember], so data-contract serializers
        /// skip them. They start as "".
        /// </summary>
        public string pushtitle = "";
        public string pushcontent = "";
        public string account = "";
    }
}
