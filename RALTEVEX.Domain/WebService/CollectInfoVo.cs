namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Public fields, not properties, carry DataMember here. The serializer still maps them, so
    /// renaming a field changes the wire name.
    /// </summary>
    [DataContract]
    public class CollectInfoVo
    {
        /// <summary>
        /// 所有药师
        /// </summary>
        [DataMember]
        public long grade;

        /// <summary>
        /// 发起会诊的药师
        /// </summary>
        [DataMember]
        public long busiCount;

        /// <summary>
        /// 接收到会诊的药师
        /// </summary>
        [DataMember]
        public long focusCount;

        /// <summary>
        /// 总时长
        /// </summary>
        [DataMember]
        public double totalTime;

        /// <summary>
        /// 平均时长
        /// </summary>
        [DataMember]
        public double aveTime;

        /// <summary>
        /// 咨询记录
        /// </summary>
        [DataMember]
        public long consultCount;

        /// <summary>
        /// 会诊记录
        /// </summary>
        [DataMember]
        public long auditCount;
    }
}
