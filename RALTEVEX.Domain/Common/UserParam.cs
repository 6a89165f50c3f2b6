/*
 * Data contract for a login request. It carries the account and device details as strings, a
 * ticketId, an origin type and id, and a B-mode flag with its extension payload.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// originType and ticketId are numbers and isBMode is a Boolean, so when omitted they arrive as
    /// 0 or false, never null.
    /// </summary>
    [DataContract]
    public class UserParam
    {
        //手机号登录，默认为手机号
        [DataMember]
        public string account { get; set; }

        //机型 pc、ios、android
        [DataMember]
        public string deviceType { get; set; }

        //机器版本
        [DataMember]
        public string osVersion { get; set; }

        //应用ID
        [DataMember]
        public string appId { get; set; }

        //版本
        [DataMember]
        public string version { get; set; }

        //渠道
        [DataMember]
        public string channel { get; set; }

        //设备ID
        [DataMember]
        public string deviceId { get; set; }

        //tokenID
        [DataMember]
        public string tokenId { get; set; }
         
        //登录来源，固定为 1
        [DataMember]
        public int originType { get; set; }

        //登录者的登录账号
        [DataMember]
        public string originId { get; set; }

        //取票码
        [DataMember]
        public long ticketId { get; set; }

        //互联网医院b模式登录码
        [DataMember]
        public Boolean isBMode { get; set; }


        //主流后台使用，pc/平板拓展字段
        [DataMember]
        public WxExtendParam<object> bModeParam { get; set; }
      


    }
}
