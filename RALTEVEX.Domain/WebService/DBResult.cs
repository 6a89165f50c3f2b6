/*
 * Generic response envelope with msg and resultCode strings and a payload of type T that can
 * arrive in either result or resultObject.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
    public class DBResult<T>
    {
        [DataMember]
        public String msg { get; set; }

        [DataMember]
        public String resultCode { get; set; }

        /// <summary>
        /// Both payload members have type T; an absent one stays default(T), which is null for
        /// reference types.
        /// </summary>
        [DataMember]
        public T result { get; set; }

        /// <summary>
        /// 操作反回结果
        /// </summary>
        [DataMember]
        public T resultObject { get; set; }

    }
}
