/*
 * Data contract for a category row in which every member, ids and dates included, is a string.
 * Callers must parse cateId, supId and the dates themselves.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class DBDrugCategoryInfo
    {
        /// <summary>
        /// Unlike the long cateid in DrugCategoryInfo, this id is text; "12" must be parsed before
        /// it can be used as the number 12.
        /// </summary>
        [DataMember]
        public String cateId { get; set; }

        [DataMember]
        public String cnName { get; set; }

        [DataMember]
        public String createDate { get; set; }

        [DataMember]
        public String enName { get; set; }

        [DataMember]
        public String modifyDate { get; set; }

        [DataMember]
        public String otherName { get; set; }

        [DataMember]
        public String position { get; set; }

        [DataMember]
        public String supId { get; set; }

       

        


    }
}
