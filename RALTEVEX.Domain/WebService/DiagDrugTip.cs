namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 初始化中药诊断与药品annotion关联
    /// </summary>
    public class DiagDrugTip
    {
        /// <summary>
        /// 初始化中药诊断名
        /// </summary>
        [DataMember]
        public string initName { get; set; }

        /// <summary>
        /// 单味药品名
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        /// 诊断与药品annotion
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
