/*
 * Data contract whose only member is a list of int drug ids.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class GetDrugChineseHerbReq
    {
        [DataMember]
        public List<int> drugIds { get; set; }
    }
}
