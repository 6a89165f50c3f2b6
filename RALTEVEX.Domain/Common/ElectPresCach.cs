using System;
using System.Runtime.Serialization;


namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// Cached electronic prescription file for one business id; busiType is 1 or 2 as noted.
    /// </summary>
    [DataContract]
    public class ElectPresCach
    {
        /// <summary>
        /// busiId
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 业务类型
        ///     1 开药回诊
        ///     2 用药指导
        /// </summary>
        [DataMember]
        public int busiType { get; set; }

        /// <summary>
        /// 电子处方文件路径
        /// </summary>
        [DataMember]
        public String fileUrl{ get; set; }
    }
}
