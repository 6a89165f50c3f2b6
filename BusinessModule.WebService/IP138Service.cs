/*
 * Asks a configured HTTP endpoint for this machine's public IP and its network details, and copies
 * the answer into an IPInfo passed by reference. The base URL and token come from IP138Config.xml
 * when the shared instance is created. Any failure reaches the caller as one Exception that wraps
 * the inner message.
 */
using System;
using System.Runtime.Serialization;
using Common.Tools;

namespace BusinessModule.WebService
{
    public class IP138Service
    {
        private HttpWebService web = new HttpWebService();
        /// <summary>
        /// Read once, in the field initializers of the single instance that GetInstance caches, so
        /// later edits to IP138Config.xml are not picked up.
        /// </summary>
        private string baseUrl = ConfigHelper.GetXmlConfig("IP138Config.xml", "ServerAddr");
        private string token = ConfigHelper.GetXmlConfig("IP138Config.xml", "Token");
        private static IP138Service instance = null;

        public static IP138Service GetInstance()
        {
            if (instance == null)
            {
                instance = new IP138Service();
            }
            return instance;
        }

        /// <summary>
        /// Response envelope: ret must equal "ok" for success, msg carries the error text, ip is
        /// the address, data is the payload.
        /// </summary>
        [DataContract]
        public class IPResult<T>
        {
            [DataMember]
            public string ret { get; set; }
            [DataMember]
            public string msg { get; set; }
            [DataMember]
            public string ip { get; set; }
            [DataMember]
            public T data { get; set; }
        }

        public class IPInfo
        {
            public string netip = "";
            public string netaddr = "";
            public string netname = "";
        }

        /// <summary>
        /// Fields of info are overwritten only when the response has enough elements. For data
        /// ["A","B","C","D"], netaddr becomes "ABC" and netname "D". For a two-element array, both
        /// keep their earlier values.
        /// </summary>
        public void GetIpInfo(ref IPInfo info)
        {
            try
            {
                string serverUrl = string.Format("{0}/query/?token={1}", baseUrl, token);
                var netResult = new IPResult<string[]>();

                // A false return is treated the same as an error reply and raises an exception.
                bool rc = web.GetHttpData(serverUrl, ref netResult, 15000);
                if (!rc)
                {
                    throw new Exception("调用接口失败");
                }
                if (netResult.ret != "ok")
                {
                    throw new Exception(netResult.msg);
                }

                info.netip = netResult.ip;
                if (netResult.data.Length >= 3)
                {
                    info.netaddr = netResult.data[0] + netResult.data[1] + netResult.data[2];
                }
                if (netResult.data.Length >= 4)
                {
                    info.netname = netResult.data[3];
                }
            }
            catch (Exception ex)
            {
                // Transport failures and server error messages both end up here under one fixed
                // prefix.
                throw new Exception("获取本机外网网络信息失败:" + ex.Message);
            }
        }
    }
}
