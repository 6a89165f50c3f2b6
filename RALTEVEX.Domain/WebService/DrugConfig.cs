namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 药品配置
    /// </summary>
    [Serializable]
    [DataContract]
    public class DrugConfig
    {
        /// <summary>
        /// 中药服用方式名
        /// </summary>
        [DataMember]
        public List<string> decoctType { get; set; }

        /// <summary>
        /// 中药服用剂量
        /// </summary>
        [DataMember]
        public List<string> sdyb_dosage_drugunits { get; set; }
    }
}
