namespace RALTEVEX.Domain.WebService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// 处方单详细
    /// </summary>
    [DataContract]
    public class CaseDetail
    {
        /// <summary>
        /// 处方单ID
        /// </summary>
        [DataMember]
        public long trtmtId { set; get; }

        /// <summary>
        /// 处方单日期
        /// </summary>
        [DataMember]
        public string trtmtTime { set; get; }

        /// <summary>
        /// 医院
        /// </summary>
        [DataMember]
        public string hospital { set; get; }

        /// <summary>
        /// 科室
        /// </summary>
        [DataMember]
        public string dept { set; get; }

        /// <summary>
        /// 医生
        /// </summary>
        [DataMember]
        public string doctorName { set; get; }

        /// <summary>
        /// 症状
        /// </summary>
        [DataMember]
        public string symptom { set; get; }

        /// <summary>
        /// 诊断
        /// </summary>
        [DataMember]
        public string diagnose { set; get; }

        /// <summary>
        /// 药品
        /// </summary>
        [DataMember]
        public List<string> list { set; get; }
    }
}
