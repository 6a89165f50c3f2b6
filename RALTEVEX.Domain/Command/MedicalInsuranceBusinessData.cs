using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 医保 ctx传到DCS的数据实体{"id":"","storeId":"","chainId":""}
    /// </summary>
    [DataContract]
    public class MedicalInsuranceBusinessData
    {
        /// <summary>
        /// 患者affair id
        /// </summary>
        [DataMember]
        public string id { get; set; }

        /// <summary>
        /// 患者门店id
        /// </summary>
        [DataMember]
        public string storeId { get; set; }

        /// <summary>
        /// 终端程序使用的连锁id
        /// </summary>
        [DataMember]
        public string chainId { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public string flowId { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// 医保卡号
        /// </summary>
        [DataMember]
        public string ybId { get; set; }
    }
}
