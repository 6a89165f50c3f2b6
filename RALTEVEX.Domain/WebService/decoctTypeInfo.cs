namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 中药服用方式
    /// </summary>
    [Serializable]
    [DataContract]
    public class decoctTypeInfo
    {

        /// <summary>
        /// 中药服用方式名
        /// </summary>
        [DataMember]
        public List<string> decoctType { get; set; }
    }
}
