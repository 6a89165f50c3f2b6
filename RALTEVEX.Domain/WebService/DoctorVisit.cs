namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 医师出诊记录
    /// </summary>
    [DataContract]
    public class DoctorVisit
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 订约合同
        /// </summary>
        [DataMember]
        public string contract { get; set; }

        /// <summary>
        /// 合同ID
        /// </summary>
        [DataMember]
        public long contractId { get; set; }

        /// <summary>
        /// 合同名称
        /// </summary>
        [DataMember]
        public string contractName { get; set; }

        /// <summary>
        /// 签约ID
        /// </summary>
        [DataMember]
        public long signId { get; set; }

        /// <summary>
        /// 店铺ID
        /// </summary>
        [DataMember]
        public long apotId { get; set; }

        /// <summary>
        /// 用户名字
        /// </summary>
        [DataMember]
        public string userName { get; set; }

        /// <summary>
        /// 用户电话
        /// </summary>
        [DataMember]
        public string userPhone { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string address { get; set; }

        /// <summary>
        /// 检查项
        /// </summary>
        [DataMember]
        public string checkItems { get; set; }

        /// <summary>
        /// 医师嘱托
        /// </summary>
        [DataMember]
        public string docAdvice { get; set; }

        /// <summary>
        /// 出诊时间
        /// </summary>
        [DataMember]
        public string apotTime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public int status { get; set; }

        /// <summary>
        /// 服务内容
        /// </summary>
        [DataMember]
        public string content { get; set; }

        /// <summary>
        /// 药师回复
        /// </summary>
        [DataMember]
        public string pharmReply { get; set; }

        /// <summary>
        /// In a [DataContract] class the wire name defaults to the property name, so this member is
        /// sent and read as "remotion". Renaming the property changes the wire name unless a Name
        /// is given on DataMember. The same applies to every member here: the remote side must use
        /// identical names and matching types, or the value is silently left at its default when
        /// read.
        /// </summary>
        [DataMember]
        public string remotion { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        [DataMember]
        public string cancelReason { get; set; }

        /// <summary>
        /// 服务内容
        /// </summary>
        [DataMember]
        public string serviceContent { get; set; }

        /// <summary>
        /// 服务评分
        /// </summary>
        [DataMember]
        public int grade { get; set; }
    }
}
