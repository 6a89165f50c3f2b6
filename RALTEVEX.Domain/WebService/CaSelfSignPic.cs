namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// 医师签返回结果
    /// </summary>
    [Serializable]
    [DataContract]
    public class CaSelfSignPic 
    {
        /// <summary>
        /// 返回信息
        /// </summary>
        [DataMember]
        public string message { get; set; }


        /// <summary>
        /// 返回状态
        /// </summary>
        [DataMember]
        public string status { get; set; }

        /// <summary>
        /// 驱动返回字符串
        /// </summary>
        [DataMember]
        public string data { get; set; }
    }
}
