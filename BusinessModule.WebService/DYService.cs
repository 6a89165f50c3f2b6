using System.Runtime.Serialization;

namespace BusinessModule.WebService
{
    /// <summary>
    /// 电子处方返回签名
    /// </summary>
    [DataContract]
    public class DYSign
    {
        /// <summary>
        /// 返回签名
        /// </summary>
        [DataMember]
        public string sign { get; set; }
    }
    /// <summary>
    /// 电子处方返回结果
    /// </summary>
    [DataContract]
    public class DYResult<T>
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        [DataMember]
        public string msg { get; set; }
        /// <summary>
        /// Status code of the response. Its values are not defined here.
        /// </summary>
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// Payload of the response, such as DYSign or DYToken.
        /// </summary>
        [DataMember]
        public T result { get; set; }
    }
    /// <summary>
    /// 电子处方Token
    /// </summary>
    [DataContract]
    public class DYToken
    {
        /// <summary>
        /// Token
        /// </summary>
        [DataMember]
        public string token { get; set; }
    }
}
