using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// 获取文章列表
    /// </summary>
    [DataContract]
    public class ArticleParam
    {
        /// <summary>
        /// 验证ID
        /// </summary>
        [DataMember]
        public string tokenId { set; get; }

        /// <summary>
        /// 频道ID
        /// </summary>
        [DataMember]
        public long channelId { set; get; }

        /// <summary>
        /// 关键词
        /// </summary>
        [DataMember]
        public string context { set; get; }

        /// <summary>
        /// 页码
        /// </summary>
        [DataMember]
        public int page { set; get; }

        /// <summary>
        /// 每页几条数据
        /// </summary>
        [DataMember]
        public int rows { set; get; }
    }
}
