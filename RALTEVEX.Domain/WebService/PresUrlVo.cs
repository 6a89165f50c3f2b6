/*
 * Data contract that pairs a string code with a presUrl string; both stay null when absent.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
   public class PresUrlVo
    {
        [DataMember]
        public string code { get; set; }

        [DataMember]
        public string presUrl { get; set; }

    }
}
