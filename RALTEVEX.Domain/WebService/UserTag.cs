/*
 * Data contract for a user tag, made of a string id and a name.
 */
namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 用户标签
    /// </summary>
    [DataContract]
    public class UserTag
    {
        [DataMember]
        public string id { set; get; }

        [DataMember]
        public string name { get; set; }
    }
}
