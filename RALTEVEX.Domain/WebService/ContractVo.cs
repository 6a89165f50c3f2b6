namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    /// <summary>
    /// 合同类型
    /// </summary>
    [DataContract]
    public class ContractVo
    {
        /// <summary>
        /// 合同编码
        /// </summary>
        [DataMember]
        public string contractCode { get; set; }

        /// <summary>
        /// 合同名称
        /// </summary>
        [DataMember]
        public string contractName { get; set; }

        /// <summary>
        /// 合同人数
        /// </summary>
        [DataMember]
        public int number { get; set; }
    }
}
