using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 病历信息
    /// </summary>
    [DataContract]
   public class CaseRecord
    {
        /// <summary>
        /// Record id, kept apart from busiId, which links the record to a consultation.
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 就诊id
        /// </summary>
        [DataMember]
        public long busiId { get; set; }
        /// <summary>
        /// 体温
        /// </summary>
        [DataMember]
        public double temperature { get; set; }

        /// <summary>
        /// 心率
        /// </summary>
        [DataMember]
        public int heartRate { get; set; }

        /// <summary>
        /// 体重
        /// </summary>
        [DataMember]
        public double weight { get; set; }
        /// <summary>
        /// 收缩压
        /// </summary>
        [DataMember]
        public int ssy { get; set;}

        /// <summary>
        /// 舒张压
        /// </summary>
        [DataMember]
        public int szy { get; set; }

        /// <summary>
        /// 主诉
        /// </summary>
        [DataMember]
        public String zhusu { get; set; }

        /// <summary>
        /// 现病史
        /// </summary>
        [DataMember]
        public String xms { get; set; }
        /// <summary>
        /// 诊断
        /// </summary>
        [DataMember]
        public String diagnose { get; set; }
      
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public String comment { get; set; }

    }
}
