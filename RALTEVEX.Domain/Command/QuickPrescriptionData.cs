using System;
using System.Runtime.Serialization;
namespace RALTEVEX.Domain.Command 
{
    #region 快速开方上报数据实体
    /// <summary>
    /// 快速开方上报数据实体
    /// </summary>
    [DataContract]
    public class QuickPrescriptionData
    {
        /// <summary>
        /// 是否使用快速开方
        /// </summary>
        [DataMember]
        public Int32 isUsed { get; set; }
        /// <summary>
        /// 肝功能
        /// </summary>
        [DataMember]
        public Int32 liver { get; set; }
        /// <summary>
        /// 肾功能
        /// </summary>
        [DataMember]
        public Int32 kidney { get; set; }
        /// <summary>
        /// 药物不良反应
        /// </summary>
        [DataMember]
        public Int32 ADRs { get; set; }
        /// <summary>
        /// 病史
        /// </summary>
        [DataMember]
        public Int32 history { get; set; }
        /// <summary>
        /// 过敏反应
        /// </summary>
        [DataMember]
        public Int32 allergy { get; set; }
        /// <summary>
        /// 是否妊娠期
        /// </summary>
        [DataMember]
        public Int32 pregnant { get; set; }

        /// <summary>
        /// 药物过敏文本信息	
        /// </summary>
        [DataMember]
        public String allergyTxt { get; set; }
        /// <summary>
        /// 病史文本信息
        /// </summary>
        [DataMember]
        public String historyTxt { get; set; }
        /// <summary>
        /// 药物不良反应文本信息
        /// </summary>
        [DataMember]
        public String ADRsTxt { get; set; }
    }
    #endregion
}
