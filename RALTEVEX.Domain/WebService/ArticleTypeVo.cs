/*
 * Data contract that pairs a numeric id with a channelName string.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class ArticleTypeVo
    {

        /// <summary>
        /// id is 0 when the payload omits it.
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 栏目名称
        /// </summary>
        [DataMember]
        public String channelName { get; set; }

    }
}
