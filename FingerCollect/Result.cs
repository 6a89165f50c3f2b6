using System.Runtime.Serialization;

namespace FingerCollect
{
    /// <summary>
    /// 请求接口处理响应结果
    /// </summary>
    [DataContract]
    public class Result<T>
    {
        /// <summary>
        /// 请求出错信息
        /// </summary>
        [DataMember]
        public string msg { get; set; }
        /// <summary>
        /// 请求返回码。0-成功 1-失败
        /// </summary>
        [DataMember]
        public string resultCode { get; set; }
        /// <summary>
        /// The attribute still applies to result even though the doc comment sits between them.
        /// resultCode is a string, so success is compared with "0".
        /// </summary>
        [DataMember]
        /// <summary>
        /// 请求返回结果
        /// </summary>
        public T result { get; set; }
        /// <summary>
        /// 请求返回结果
        /// </summary>
        [DataMember]
        public T resultObject { get; set; }
    }



}
