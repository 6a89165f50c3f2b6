namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 程序版本
    /// </summary>
    [DataContract]
    public class Version
    {

        /// <summary>
        /// 更新具体的版本
        /// </summary>
        [DataMember]
        public string version { set; get; }

        /// <summary>
        /// 兼容版本
        /// </summary>
        [DataMember]
        public string compatibleVersion { set; get; }

        /// <summary>
        /// 更新文件
        /// </summary>
        [DataMember]
        public string fileUrl { set; get; }

        /// <summary>
        /// 变化日志
        /// </summary>
        [DataMember]
        public string changeLog { set; get; }
    }
}
