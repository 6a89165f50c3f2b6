/*
 * Request and reply shapes marked as data contracts: ZenvobexParam carries a message type,
 * business id, content and account, and ZenvobexResult returns a result code with a message.
 */
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Common.Tools;

namespace BusinessModule.WebService
{
    [DataContract]
    public class ZenvobexParam
    {
        [DataMember]
        public int msgType { get; set; }

        [DataMember]
        public long businessId { get; set; }

        [DataMember]
        public string content { get; set; }

        [DataMember]
        public string account { get; set; }
    }

    [DataContract]
    public class ZenvobexResult
    {
        [DataMember]
        public int resultCode { get; set; }

        [DataMember]
        public string msg { get; set; }
    }
}
