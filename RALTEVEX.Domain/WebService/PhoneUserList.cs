/*
 * Data contract pairing a list of PhoneUser entries with an integer num.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class PhoneUserList
    {
        [DataMember]
        public List<PhoneUser> result { set; get; }

        [DataMember]
        public int num { set; get; }
    }
}
