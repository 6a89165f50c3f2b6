namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 问诊中医处置/检查/药品选择之后，弹出保存提示框
    /// </summary>
    [Serializable]
    [DataContract]
    public class MentalInfo
    {
        /// <summary>
        /// 初始化诊断
        /// </summary>
        [DataMember]
        public List<long> initDiagId { get; set; }

        /// <summary>
        /// 药品
        /// </summary>
        [DataMember]
        public List<long> drugId { get; set; }

        /// <summary>
        /// 检查
        /// </summary>
        [DataMember]
        public List<long> dpmtId { get; set; }
    }
}
