/*
 * Data contract that combines a store's id, type, pay type, name, address and coordinates with a
 * user's sex, age, weight, symptom and allergy text. It also carries a busiId and a list of
 * JSDrugInfo entries. Longitude, latitude and weight are doubles. Age stays a string, and its unit
 * is given separately in ageUnit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    [DataContract]
    public class JSRecommendDrug
    {
        [DataMember]
        public Int64 storeId { get; set; }
        [DataMember]
        public int storeType { get; set; }
        [DataMember]
        public int payType { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public double longitude { get; set; }

        [DataMember]
        public double latitude { get; set; }

        [DataMember]
        public string address { get; set; }

        [DataMember]
        public int type { get; set; }

        [DataMember]
        public int status { get; set; }

        [DataMember]
        public string userName { get; set; }

        [DataMember]
        public string sex { get; set; }

        [DataMember]
        public string age { get; set; }

        [DataMember]
        public string ageUnit { get; set; }

        [DataMember]
        public double weight { get; set; }
        [DataMember]
        public string sympton { get; set; }

        [DataMember]
        public string allergicHistory { get; set; }

        [DataMember]
        public Int64 busiId { get; set; }

        [DataMember]
        public List<Domain.Common.JSDrugInfo> drugInfos { get; set; }
    }
}
