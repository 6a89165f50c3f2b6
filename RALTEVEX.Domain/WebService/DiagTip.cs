namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 初始化中药诊断annotion
    /// </summary>
    public class DiagTip
    {
        /// <summary>
        /// 初始化中药诊断名
        /// </summary>
        [DataMember]
        public string initName { get; set; }

        /// <summary>
        /// 初始化中药诊断annotation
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
