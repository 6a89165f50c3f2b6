namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 文章类型
    /// </summary>
    [DataContract]
    public class ArticleVo
    {
        /// <summary>
        /// 创建日期
        /// </summary>
        [DataMember]
        public string createTime { get; set; }

        /// <summary>
        /// 渠道名称
        /// </summary>
        [DataMember]
        public string channelName { get; set; }

        /// <summary>
        /// 文章标题
        /// </summary>
        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 文章网址
        /// </summary>
        [DataMember]
        public string url { get; set; }
    }
}
