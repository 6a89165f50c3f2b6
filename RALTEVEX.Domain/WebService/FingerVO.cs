namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 指静脉服务返回结果
    /// </summary>
    [DataContract]
    public class FingerVO
    {
        /// <summary>
        /// 签名token
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 医师账号
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 手指
        /// </summary>
        [DataMember]
        public int finger { get; set; }

        /// <summary>
        /// 设备号
        /// </summary>
        [DataMember]
        public string fingerNo { get; set; }
    }
}
