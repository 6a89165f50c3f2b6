namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 当前月处方信息
    /// </summary>
    [DataContract]
    public class CurrentMonthPresInfo
    {
        /// <summary>
        /// delta处方未审核数
        /// </summary>
        [DataMember]
        public long quickPresNotAuditCount { get; set; }

        /// <summary>
        /// delta处方审核通过数
        /// </summary>
        [DataMember]
        public long quickPresAuditYesCount { get; set; }

        /// <summary>
        /// delta处方审核未过数
        /// </summary>
        [DataMember]
        public long quickPresAuditNoCount { get; set; }

        /// <summary>
        /// beta处方未审核数
        /// </summary>
        [DataMember]
        public long normalPresNotAuditCount { get; set; }

        /// <summary>
        /// beta处方去往药师工作台审核的处方数
        /// </summary>
        [DataMember]
        public long normalPresAuditNoCount { get; set; }

        /// <summary>
        /// beta处方不去往药师工作台审核的处方数
        /// </summary>
        [DataMember]
        public long normalPresAuditYesCount { get; set; }
    }
}
