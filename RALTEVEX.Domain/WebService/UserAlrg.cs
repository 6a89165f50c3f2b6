using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 用户用药安全
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserAlrg
    {
        /// <summary>
        /// id
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// user
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// 药品通用名
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 类型 1 药物过敏 2 疾病
        /// </summary>
        [DataMember]
        public int type { get; set; }
    }
}
