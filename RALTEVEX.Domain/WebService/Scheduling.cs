namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 医生排班信息
    /// </summary>
    [DataContract]
    public class SchedulingListParam
    {
        /// <summary>
        /// token令牌
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public string endTime { get; set; }
    }

    /// <summary>
    /// 医生排班信息
    /// </summary>
    [DataContract]
    public class Scheduling
    {
        /// <summary>
        /// 排班时间
        /// </summary>
        [DataMember]
        public string schedulingdate { get; set; }

        /// <summary>
        /// 排班ID
        /// </summary>
        [DataMember]
        public int schedulingid { get; set; }

        /// <summary>
        /// 上班开始时间
        /// </summary>
        [DataMember]
        public string starttime { get; set; }

        /// <summary>
        /// 上班结束时间
        /// </summary>
        [DataMember]
        public string endtime { get; set; }

        /// <summary>
        /// 排班类型 0扩展 1正常 2休息
        /// </summary>
        [DataMember]
        public int type { get; set; }

        /// <summary>
        /// 是否调班 1调班
        /// </summary>
        [DataMember]
        public int isexchange { get; set; }

        /// <summary>
        /// 排班日期
        /// </summary>
        [DataMember]
        public string changeschedulingdate { get; set; }

        /// <summary>
        /// 调班上班时间
        /// </summary>
        [DataMember]
        public string changeschedustarttime { get; set; }

        /// <summary>
        /// 调班下班时间
        /// </summary>
        [DataMember]
        public string changescheduendtime { get; set; }

        /// <summary>
        /// 调班午休开始时间
        /// </summary>
        [DataMember]
        public string lunchStartTime { get; set; }

        /// <summary>
        /// 调班午休结束时间
        /// </summary>
        [DataMember]
        public string lunchEndTime { get; set; }

        /// <summary>
        /// 调班晚休开始时间
        /// </summary>
        [DataMember]
        public string supperStartTime { get; set; }

        /// <summary>
        /// 调班晚休结束时间
        /// </summary>
        [DataMember]
        public string supperEndTime { get; set; }

        /// <summary>
        /// 调班休息开始时间
        /// </summary>
        [DataMember]
        public string restStartTime { get; set; }

        /// <summary>
        /// 调班休息结束时间
        /// </summary>
        [DataMember]
        public string restEndTime { get; set; }
    }

    /// <summary>
    /// 加班
    /// </summary>
    [DataContract]
    public class OverTime
    {
        /// <summary>
        /// 加班时间
        /// </summary>
        [DataMember]
        public string overtimedate { get; set; }

        /// <summary>
        /// 加班时长
        /// </summary>
        [DataMember]
        public int overtime { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public int id { get; set; }
    }
}
