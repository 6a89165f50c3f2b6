/*
 * Data contract with a single int type member, which is 0 when the sender omits it.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class ElmExtendParam
    {
       //type 为1开方回诊，2用药指导
        [DataMember]
        public int type { get; set; }
    }
}
