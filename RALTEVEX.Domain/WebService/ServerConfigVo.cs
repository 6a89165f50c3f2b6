/*
 * Data contract holding service and display addresses as strings, with one property per endpoint.
 * No DataMember sets Name, so the serializer uses each property name as its wire name. Renaming a
 * property therefore stops it from being read from existing payloads.
 */
using System;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.WebService
{
    [DataContract]
   public  class ServerConfigVo
    {
        /// <summary>
        /// 外卖普通订单送药中台地址
        /// </summary>
        [DataMember]
        public String cyvaria_platform_url { get; set; }

        /// <summary>
        /// 外卖普通订单送药中台地址
        /// </summary>
        [DataMember]
        public String ali_platform_url { get; set; }

        /// <summary>
        /// A key missing from the payload leaves its property null, so callers should check each
        /// address before use.
        /// </summary>
        [DataMember]
        public String velvibex_platform_url { get; set; }

        /// <summary>
        /// PA系统款处方展示地址
        /// </summary>
        [DataMember]
        public String pingan_web_pres_url { get; set; }

        /// <summary>
        /// 美团系统处方展示地址
        /// </summary>
        [DataMember]
        public String cyvaria_web_pres_url { get; set; }


        /// <summary>
        /// 服务公告地址
        /// </summary>
        [DataMember]
        public String service_notice_url { get; set; }

        /// <summary>
        /// 饿了么订单平台线上地址
        /// </summary>
        [DataMember]
        public String eleme_service_url { get; set; }

        /// <summary>
        /// 饿了么线上环境中台地址
        /// </summary>
        [DataMember]
        public String eleme_platform_url { get; set; }

        /// <summary>
        /// 讯飞平台地址
        /// </summary>
        [DataMember]
        public String zenvobex_service_url { get; set; }


        /// <summary>
        /// 处方审核地址
        /// </summary>
        [DataMember]
        public String recipe_check_url { get; set; }

        /// <summary>
        /// Like the other addresses, this is a raw string; nothing here checks that it is a
        /// well-formed URL.
        /// </summary>
        [DataMember]
        public String yaofang_wang_url { get; set; }


        /// <summary>
        /// 临床路径地址
        /// </summary>
        [DataMember]
        public String clinical_pathway_url { get; set; }
                
    }
}
