/*
 * Data contract with a heart integer, a time string and a wait integer; no units or format are
 * fixed here.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
   public class HeartData
    {
        [DataMember]
        public int heart { get; set; }

        [DataMember]
        public string time { get; set; }

        [DataMember]
        public int wait { get; set; }
    }
}
