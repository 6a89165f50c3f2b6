/*
 * Carries the token ID and the account name that a request for an account's finger vein data
 * sends; both properties are marked as data members.
 */
using System.Runtime.Serialization;

namespace FingerCollect
{
    /// <summary>
    /// 获取指静脉
    /// </summary>
    public class GetFingerParam
    {
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [DataMember]
        public string account { get; set; }
    }
}
