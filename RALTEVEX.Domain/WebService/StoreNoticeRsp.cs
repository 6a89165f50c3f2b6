namespace RALTEVEX.Domain.WebService
{
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// 门店通知文件返回 
    /// </summary>
    [Serializable]
    [DataContract]
    public class StoreNoticeRsp
    {
        /// <summary>
        /// 门店Id
        /// </summary>
        [DataMember]
        public long storeId { get; set; }


        /// <summary>
        /// 通知
        /// </summary>
        [DataMember]
        public string notice { get; set; }

        /// <summary>
        /// 通知文件
        /// </summary>
        [DataMember]
        public string file { get; set; }

    }
}
