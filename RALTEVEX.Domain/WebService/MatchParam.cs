/*
 * Data contract for a keyword search with an int limit on the number of matches; no bound is
 * checked.
 */
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class MatchParam
    {
        //搜索内容
        [DataMember]
        public string keyword { get; set; }

        //回显最大数量
        [DataMember]
        public int limit { get; set; }
    }
}
