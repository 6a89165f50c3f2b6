namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 线上问诊发起互动的参数
    /// </summary>
    [Serializable]
    [DataContract]
    public class CaseRecordItem
    {
        /// <summary>
        /// 患者月龄（如果是成人，则为60）
        /// </summary>
        [DataMember]
        public int monthAge { get; set; }

        /// <summary>
        /// 诊断ID（如果是线上问诊带过来的，主动问诊开单的时候为0
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        [DataMember]
        public List<string> drugs{ get; set; }

        /// <summary>
        /// 患者年龄(线上带过来年龄)
        /// </summary>
        [DataMember]
        public string custAge { get; set; }

        /// <summary>
        /// 症状标识
        /// </summary>
        [DataMember]
        public string syptmFlag { get; set; }

        /// <summary>
        /// 患者性别（线上问诊带过来）
        /// </summary>
        [DataMember]
        public int custSex { get; set; }

        /// <summary>
        /// 患者体重(线上问诊带过来）
        /// </summary>
        [DataMember]
        public double weight { get; set; }

        /// <summary>
        /// 诊断开始时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }

        /// <summary>
        /// 患者姓名(线上问诊带过来)
        /// </summary>
        [DataMember]
        public string custName { get; set; }

        /// <summary>
        /// 问诊单唯一编码（线上问诊带过来）
        /// </summary>
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// 图片encapsulation到这里
        /// </summary>
        [DataMember]
        public List<String> pics { get; set; }
    }
}
