/*
 * Data contract that bundles one CaseRecord with one CaseInfo; either one may be null.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class CaseBaseInfo
    {

        [DataMember]
        public CaseRecord caseRecord { get; set; }

        [DataMember]
        public CaseInfo caseInfo { get; set; }

    }
}
