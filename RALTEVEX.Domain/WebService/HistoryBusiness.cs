namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 历史业务
    /// </summary>
    [DataContract]
    public class HistoryBusiness
    {
        /// <summary>
        /// #编号
        /// </summary>
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// #业务编号
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// #咨询人姓名
        /// </summary>
        [DataMember]
        public string userName { get; set; }

        /// <summary>
        /// #开始时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }

        /// <summary>
        /// #结束时间
        /// </summary>
        [DataMember]
        public string endTime { get; set; }

        /// <summary>
        /// #用药症状
        /// </summary>
        [DataMember]
        public string syptmFlag { get; set; }

        /// <summary>
        /// #症状描述
        /// </summary>
        [DataMember]
        public string symptom { get; set; }

        /// <summary>
        /// #效果评价
        /// </summary>
        [DataMember]
        public int grade { get; set; }

        /// <summary>
        /// #效果评价
        /// </summary>
        [DataMember]
        public string evaluation { get; set; }

        /// <summary>
        /// #药师回复
        /// </summary>
        [DataMember]
        public string pharmReply { get; set; }

        /// <summary>
        /// #药师建议
        /// </summary>
        [DataMember]
        public string pharmAdvice { get; set; }

        /// <summary>
        /// 药师指导
        /// </summary>
        [DataMember]
        public string guoms { get; set; }

        /// <summary>
        /// #备注
        /// </summary>
        [DataMember]
        public string remark { get; set; }

        /// <summary>
        /// #手机
        /// </summary>
        [DataMember]
        public string phoneNum { get; set; }

        /// <summary>
        /// #会员级别
        /// </summary>
        [DataMember]
        public int userType { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// #互动录音
        /// </summary>
        [DataMember]
        public string record { get; set; }

        /// <summary>
        /// #年龄
        /// </summary>
        [DataMember]
        public string custAge { get; set; }

        /// <summary>
        /// #年龄余数月份
        /// </summary>
        [DataMember]
        public int monthAge { get; set; }

        /// <summary>
        /// #体重
        /// </summary>
        [DataMember]
        public double weight { get; set; }

        /// <summary>
        /// #咨询人姓名
        /// </summary>
        [DataMember]
        public string custName { get; set; }

        /// <summary>
        /// #性别
        /// </summary>
        [DataMember]
        public string custSex { get; set; }

        /// <summary>
        /// #职称
        /// </summary>
        [DataMember]
        public int degree { get; set; }

        /// <summary>
        /// #appKey
        /// </summary>
        [DataMember]
        public string appKey { get; set; }

        /// <summary>
        /// This is a data member, so its name must match the server field exactly. Renaming the
        /// property breaks the mapping. It is kept as a string and not parsed here.
        /// </summary>
        [DataMember]
        public string flegId { get; set; }

        /// <summary>
        /// This value arrives with each history record and is only stored as given. This class does
        /// not check or refresh it.
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 医院名称
        /// </summary>
        [DataMember]
        public string hospitalName { get; set; }

        /// <summary>
        /// 医院编号
        /// </summary>
        [DataMember]
        public long hospitalId { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [DataMember]
        public string avatar { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember]
        public string fullname { get; set; }

        /// <summary>
        /// 科室
        /// </summary>
        [DataMember]
        public string dpmtName { get; set; }

        /// <summary>
        /// 职称
        /// </summary>
        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 服务类型
        /// </summary>
        [DataMember]
        public int busiType { get; set; }

        /// <summary>
        /// 是否挽救过的服务
        /// 0:不是,1:是
        /// </summary>
        [DataMember]
        public string endTag { get; set; }

        /// <summary>
        /// #会诊券ID
        /// </summary>
        [DataMember]
        public long ticketId { get; set; }

        /// <summary>
        /// #咨询人电话
        /// </summary>
        [DataMember]
        public string custPhone { get; set; }

        /// <summary>
        /// 是否为本人
        /// </summary>
        [DataMember]
        public int isOwner { get; set; }

        /// <summary>
        /// 会诊图片
        /// </summary>
        [DataMember]
        public List<string> list { get; set; }

        /// <summary>
        /// 用药建议
        /// </summary>
        [DataMember]
        public List<BusinessDrug> rcmds { get; set; }

        /// <summary>
        /// 处方单状态
        /// 0：已提交处方单，待审核
        /// 1：处方单已被审核
        /// 2：处方单审核不通过，废弃
        /// </summary>
        [DataMember]
        public int presStatus { get; set; }

        /// <summary>
        /// 职位类型
        /// </summary>
        [DataMember]
        public int jobType { get; set; }

        /// <summary>
        /// 审核结果
        /// </summary>
        [DataMember]
        public PresAudit audit { get; set; }

        /// <summary>
        /// 双签状态
        /// </summary>
        [DataMember]
        public int signStatus { get; set; }

        /// <summary>
        /// 优惠券ID
        /// </summary>
        [DataMember]
        public string couponId { get; set; }

        /// <summary>
        /// 优惠券码
        /// </summary>
        [DataMember]
        public string couponCode { get; set; }

        /// <summary>
        /// 关闭会诊服务，是否退款,1,扣款,2否不退款不扣款
        /// </summary>
        [DataMember]
        public int deductType { get; set; }

        /// <summary>
        /// 是否有效服务
        /// 0无效 1有效
        /// </summary>
        [DataMember]
        public bool validType { get; set; }

        /// <summary>
        /// 扣费金额 > 0 扣除
        /// </summary>
        [DataMember]
        public double deductMoney { get; set; }

        /// <summary>
        /// 扣费原因
        /// </summary>
        [DataMember]
        public string deductReason { get; set; }

        /// <summary>
        /// 申诉内容
        /// </summary>
        [DataMember]
        public string appealContent { get; set; }

        /// <summary>
        /// 申诉时间
        /// </summary>
        [DataMember]
        public string appealTime { get; set; }
    }
}
