/*
 * Data contract pairing a list of MyFans entries with an integer num.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class MyFansList
    {
        [DataMember]
        public List<MyFans> result { set; get; }

        [DataMember]
        public int num { set; get; }
    }
}
