namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 我的测量的详情
    /// </summary>
    [DataContract]
    public class MeasureDetail
    {
        /// <summary>
        /// 测量ID
        /// </summary>
        [DataMember]
        public long measureId { set; get; }

        /// <summary>
        /// 测量时间
        /// </summary>
        [DataMember]
        public string measureTime { set; get; }

        /// <summary>
        /// 低压
        /// </summary>
        [DataMember]
        public string lbp { set; get; }

        /// <summary>
        /// 高压
        /// </summary>
        [DataMember]
        public string hbp { set; get; }

        /// <summary>
        /// 脉搏
        /// </summary>
        [DataMember]
        public string pr { set; get; }

        /// <summary>
        /// 体重
        /// </summary>
        [DataMember]
        public double weight { set; get; }

        /// <summary>
        /// 身高
        /// </summary>
        [DataMember]
        public double height { set; get; }

        /// <summary>
        /// 血糖
        /// </summary>
        [DataMember]
        public double blood { set; get; }

        /// <summary>
        /// 血糖数据类型
        /// 餐前、随机、餐后
        /// </summary>
        [DataMember]
        public string bloodType { set; get; }

        /// <summary>
        /// 血糖测量单位
        /// </summary>
        [DataMember]
        public string unitType { set; get; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        public double longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        public double latitude { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string addr { set; get; }

        /// <summary>
        /// 测量年龄
        /// </summary>
        [DataMember]
        public string measureAge { set; get; }

        /// <summary>
        /// 药师指导
        /// </summary>
        [DataMember]
        public string pharmAdvice { set; get; }

        /// <summary>
        /// 科室
        /// </summary>
        [DataMember]
        public string dpmtName { set; get; }

        /// <summary>
        /// 账户名
        /// </summary>
        [DataMember]
        public string account { set; get; }

        /// <summary>
        /// 咨询师姓名
        /// </summary>
        [DataMember]
        public string fullName { set; get; }

        /// <summary>
        /// 职称
        /// </summary>
        [DataMember]
        public string title { set; get; }

        /// <summary>
        /// 头像
        /// </summary>
        [DataMember]
        public string avatar { set; get; }

        /// <summary>
        /// 体征数据类型
        /// 1:血压，2:脉搏，3:体重，4:身高，5:血糖
        /// </summary>
        [DataMember]
        public int type { set; get; }

        /// <summary>
        /// 平衡度
        /// </summary>
        [DataMember]
        public double ansBal { set; get; }
    }
}
