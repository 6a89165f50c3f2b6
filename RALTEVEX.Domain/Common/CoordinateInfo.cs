/*
 * Data contract that pairs a longitude and latitude, both doubles, with an address string and a
 * storeId. Nothing here checks that the coordinates are in range.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class CoordinateInfo
    {
        [DataMember]
        public Double longitude { get; set; }

        [DataMember]
        public Double latitude { get; set; }

        [DataMember]
        public String address { get; set; }

        [DataMember]
        public long storeId { get; set; }


         

        
    }
}
