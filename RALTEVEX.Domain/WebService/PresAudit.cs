namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 处方单审核结果
    /// </summary>
    [DataContract]
    public class PresAudit
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { set; get; }

        /// <summary>
        /// 审核时间
        /// </summary>
        [DataMember]
        public string auditTime { set; get; }

        /// <summary>
        /// 状态
        /// 1处方单已被开具（F态）,
        /// 2处方单已被取走（A,G,B,C,E,H）,
        /// 3处方单未开具（x态）
        /// </summary>
        [DataMember]
        public int status { set; get; }

        /// <summary>
        /// 职位类型
        /// </summary>
        public int jobType;

        /// <summary>
        /// 审核姓名
        /// </summary>
        [DataMember]
        public string bear { set; get; }

        /// <summary>
        /// 审核人编号
        /// </summary>
        [DataMember]
        public long auditId { set; get; }

        /// <summary>
        /// 审核类型
        /// 1:药师审核,2:健康顾问审核
        /// </summary>
        [DataMember]
        public int auditType { set; get; }
    }
}
