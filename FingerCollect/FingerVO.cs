using System.Runtime.Serialization;

namespace FingerCollect
{
    /// <summary>
    /// Serialized by member name; renaming a property changes the wire name unless DataMember Name
    /// is set.
    /// </summary>
    [DataContract]
    public class FingerVO
    {
        /// <summary>
        /// token编号
        /// </summary>
        [DataMember]
        public string tokenId { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        [DataMember]
        public string account { get; set; }
        /// <summary>
        /// 0-左手，1-右手
        /// </summary>
        [DataMember]
        public int finger { get; set; }
        /// <summary>
        /// 指静脉编码
        /// </summary>
        [DataMember]
        public string fingerNo { get; set; }

        /// <summary>
        /// 指静脉编码图片
        /// </summary>
        [DataMember]
        public string fingerPic { get; set; }
    }
}
