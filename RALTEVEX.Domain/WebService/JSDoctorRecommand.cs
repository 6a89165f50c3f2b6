namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 医师推荐文章
    /// </summary>
    public class JSDoctorRecommand
    {
        /// <summary>
        /// 签名TOKEN
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long userId { get; set; }

        /// <summary>
        /// 标题名称
        /// </summary>
        [DataMember]
        public string titleName { get; set; }

        /// <summary>
        /// 标题图片地址
        /// </summary>
        [DataMember]
        public string titlePicUrl { get; set; }

        /// <summary>
        /// 内容摘要
        /// </summary>
        [DataMember]
        public string brief { get; set; }

        /// <summary>
        /// 文章地址
        /// </summary>
        [DataMember]
        public string articleUrl { get; set; }

        /// <summary>
        /// 文章标签
        /// </summary>
        [DataMember]
        public string articleTag { get; set; }

        /// <summary>
        /// This class has no [DataContract], so DataContractSerializer ignores these [DataMember]
        /// marks and serializes every public property, this one included.
        /// </summary>
        [DataMember]
        public int rows { get; set; }

        [DataMember]
        public int page { get; set; }

    }
}
