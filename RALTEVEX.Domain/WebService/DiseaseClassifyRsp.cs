namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// 疾病分类返回 
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiseaseClassifyRsp
    {
        /// <summary>
        /// 专题ID
        /// </summary>
        [DataMember]
        public int zoneId { get; set; }


        /// <summary>
        /// 专题名称
        /// </summary>
        [DataMember]
        public string tips { get; set; }

    }
}
