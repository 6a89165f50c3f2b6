/*
 * Data contract that pairs a remark text with an integer useTimes count.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class RemarkCach
    {

        [DataMember]
        public string remark { get; set; }

        [DataMember]
        public int useTimes { get; set; }
    }
}
