namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 收益汇总信息
    /// </summary>
    [DataContract]
    public class IncomeSumaryInfo
    {
        /// <summary>
        /// 总收益
        /// </summary>
        [DataMember]
        public double totalIncome { get; set; }

        /// <summary>
        /// 业务量
        /// </summary>
        [DataMember]
        public long busiCount { get; set; }

        /// <summary>
        /// 处方量
        /// </summary>
        [DataMember]
        public long presCount { get; set; }

        /// <summary>
        /// 无效处方
        /// </summary>
        [DataMember]
        public long invalidPresCount { get; set; }

        /// <summary>
        /// 扣delta分数次数
        /// </summary>
        [DataMember]
        public long deductCount { get; set; }

        /// <summary>
        /// 扣delta总金额
        /// </summary>
        [DataMember]
        public double deductMoney { get; set; }

        /// <summary>
        /// 今日处方量
        /// </summary>
        [DataMember]
        public long todayPresCount { get; set; }
    }
}
