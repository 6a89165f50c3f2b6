namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 排班信息
    /// </summary>
    [DataContract]
    public class Schedule
    {
        /// <summary>
        /// 排班ID
        /// </summary>
        [DataMember]
        public long scheduleId { get; set; }

        /// <summary>
        /// 医师帐号
        /// </summary>
        [DataMember]
        public string docAcct { get; set; }

        /// <summary>
        /// 排班时间 yyyy-MM-dd
        /// </summary>
        [DataMember]
        public string scheduleTime { get; set; }

        /// <summary>
        /// 状态 0-关闭 1-开启 2-已满
        /// </summary>
        [DataMember]
        public string scheduleStatus { get; set; }

        /// <summary>
        /// 9点时段人数
        /// </summary>
        [DataMember]
        public int hour9 { get; set; }

        /// <summary>
        /// 10点时段人数
        /// </summary>
        [DataMember]
        public int hour10 { get; set; }

        /// <summary>
        /// 11点时段人数
        /// </summary>
        [DataMember]
        public int hour11 { get; set; }

        /// <summary>
        /// 12点时段人数
        /// </summary>
        [DataMember]
        public int hour12 { get; set; }

        /// <summary>
        /// 13点时段人数
        /// </summary>
        [DataMember]
        public int hour13 { get; set; }

        /// <summary>
        /// 14点时段人数
        /// </summary>
        [DataMember]
        public int hour14 { get; set; }

        /// <summary>
        /// 15点时段人数
        /// </summary>
        [DataMember]
        public int hour15 { get; set; }

        /// <summary>
        /// 16点时段人数
        /// </summary>
        [DataMember]
        public int hour16 { get; set; }

        /// <summary>
        /// 17点时段人数
        /// </summary>
        [DataMember]
        public int hour17 { get; set; }

        /// <summary>
        /// 18点时段人数
        /// </summary>
        [DataMember]
        public int hour18 { get; set; }

        /// <summary>
        /// 19点时段人数
        /// </summary>
        [DataMember]
        public int hour19 { get; set; }

        /// <summary>
        /// 20点时段人数
        /// </summary>
        [DataMember]
        public int hour20 { get; set; }

        /// <summary>
        /// 21点时段人数
        /// </summary>
        [DataMember]
        public int hour21 { get; set; }

        /// <summary>
        /// 22点时段人数
        /// </summary>
        [DataMember]
        public int hour22 { get; set; }
    }
}
