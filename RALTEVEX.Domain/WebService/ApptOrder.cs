namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 预约单
    /// </summary>
    [DataContract]
    public class ApptOrder
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 预约ID
        /// </summary>
        [DataMember]
        public long apptId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// 小票ID
        /// </summary>
        [DataMember]
        public long ticketId { get; set; }

        /// <summary>
        /// 医生账号
        /// </summary>
        [DataMember]
        public string docAcct { get; set; }

        /// <summary>
        /// 排班ID
        /// </summary>
        [DataMember]
        public long scheduledId { get; set; }

        /// <summary>
        /// 预约开始时间
        /// </summary>
        [DataMember]
        public int scheduledHour { get; set; }

        /// <summary>
        /// 号序
        /// </summary>
        [DataMember]
        public int queueNo { get; set; }

        /// <summary>
        /// 预约状态
        /// </summary>
        [DataMember]
        public int apptStatus { get; set; }

        /// <summary>
        /// 预约时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        [DataMember]
        public string userAvatar { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [DataMember]
        public string userName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public string sex { get; set; }

        /// <summary>
        /// 年龄
        /// </summary>
        [DataMember]
        public string age { get; set; }

        /// <summary>
        /// 已通知次数
        /// </summary>
        [DataMember]
        public int callNum { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public double orderPrice { get; set; }

        /// <summary>
        /// 预约开始时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }

        /// <summary>
        /// 预约结束时间
        /// </summary>
        [DataMember]
        public string endTime { get; set; }

        /// <summary>
        /// 下单时间
        /// </summary>
        [DataMember]
        public string orderTime { get; set; }

        /// <summary>
        /// 支付状态
        /// </summary>
        [DataMember]
        public int payStatus { get; set; }

        /// <summary>
        /// 来源类型 0：自建方  1：饮片下单  2：其他
        /// </summary>
        [DataMember]
        public int sourceType { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// 病历来源
        /// </summary>
        [DataMember]
        public string sourceName { get; set; }
    }

    /// <summary>
    /// 预约单列表
    /// </summary>
    [DataContract]
    public class ApptOrderList
    {
        /// <summary>
        /// 预约单列表
        /// </summary>
        [DataMember]
        public List<ApptOrder> result { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int num { get; set; }
    }
}
