namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// 医保检查返回参数
    /// </summary>
    [Serializable]
    [DataContract]
    public class checkInsuranceItem
    {
        /// <summary>
        /// 检查类型 1药品提示（建议）；2药品超量；3药品超药典剂量；4检查检验；5临床提示（建议）
        /// </summary>
        [DataMember]
        public int itemType { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public string item { get; set; }

        /// <summary>
        /// 检查内容
        /// </summary>
        [DataMember]
        public int checkItem { get; set; }

        /// <summary>
        /// 检查结果
        /// </summary>
        [DataMember]
        public int checkResult { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string desc { get; set; }
    }
}
