namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 多源报告
    /// </summary>
    [DataContract]
    public class DYReport
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 报告ID
        /// </summary>
        [DataMember]
        public long reportId { get; set; }

        /// <summary>
        /// 科室IDS
        /// </summary>
        [DataMember]
        public string deptIds { get; set; }

        /// <summary>
        /// 预约ID
        /// </summary>
        [DataMember]
        public long appId { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        [DataMember]
        public string tel { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long dUserId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember]
        public string userName { get; set; }

        /// <summary>
        /// 性别 1：男  2： 女
        /// </summary>
        [DataMember]
        public string userSex { get; set; }

        /// <summary>
        /// 年龄
        /// </summary>
        [DataMember]
        public int userAge { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        [DataMember]
        public string docAcct { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        [DataMember]
        public string finishTime { get; set; }

        /// <summary>
        /// 是否完成
        /// </summary>
        [DataMember]
        public int isFinish { get; set; }
    }
}
