namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 初始化中药诊断和性别annotion关联
    /// </summary>
    public class DiagSexTip
    {
        /// <summary>
        /// 初始化中药诊断名
        /// </summary>
        [DataMember]
        public string diagInitName { get; set; }

        /// <summary>
        /// 性别名
        /// </summary>
        [DataMember]
        public string SexName { get; set; }

        /// <summary>
        /// 初始化中药诊断和性别annotion
        /// </summary>
        [DataMember]
        public string tips { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public int type { get; set; }
    }
}
