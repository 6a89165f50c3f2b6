/*
 * Posts text messages and an end-of-business notice to the textMsgCallBack path under a base URL,
 * as a ZenvobexParam holding account, business id, type and content. The base URL is static and
 * shared. When empty, it is loaded from the server configuration on the first send, and both
 * methods throw if it is still empty. A non-zero or missing result code becomes an exception
 * carrying the service's message if it has one, otherwise the code.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Web;

namespace BusinessModule.WebService
{
    public class ZenvobexService
    {
        private static HttpWebService web = new HttpWebService();
        /// <summary>
        /// Empty means not loaded yet. Once a non-empty value is stored it is kept and not read
        /// from configuration again.
        /// </summary>
        public static string sBaseUrl = "";//讯飞消息发送服务地址

        private static ZenvobexService instance = null;
        /// <summary>
        /// Creates one shared instance on demand. The HTTP client and base URL are static, so every
        /// instance sends to the same address.
        /// </summary>
        public static ZenvobexService GetInstance()
        {
            if (instance == null) {
                instance = new ZenvobexService();
            }
            return instance;
        }

        /// <summary>
        /// 发送讯飞消息
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="msgType"></param>
        /// <param name="account"></param>
        /// <param name="content"></param>
        /// <returns>0：成功，其它：失败错误码</returns>
        public int SendMessage(long busiId,int msgType, string account, string content)
        {
            if (string.IsNullOrEmpty(sBaseUrl))
            {
                sBaseUrl = RALTEVEX.Domain.systemDmn.Instance.ServerConfig.zenvobex_service_url;//从配置文件获取
            }
            if (string.IsNullOrEmpty(sBaseUrl))
            {
                throw new Exception("发送讯飞消息失败，服务器地址为空！");
            }

            string requestUrl = string.Format("{0}textMsgCallBack", sBaseUrl);

            ZenvobexParam param = new ZenvobexParam();
            param.msgType = msgType;
            param.businessId = busiId;
            param.content = content;
            param.account = account;
            ZenvobexResult result = null;
            //发送消息
            web.PostHttpData<ZenvobexParam, ZenvobexResult>(requestUrl, param, ref result, 15000);

            // If result stays null, result?.resultCode is null, which is not equal to 0. A null
            // response therefore also throws, and with no msg the error-code text shows an empty
            // code.
            if (result?.resultCode != 0)
            {
                if (!string.IsNullOrEmpty(result?.msg))
                {
                    throw new Exception(string.Format("发送讯飞消息失败，错误信息：{0}。", result?.msg));
                }
                else
                {
                    throw new Exception(string.Format("发送讯飞消息失败，错误码：{0}。", result?.resultCode));
                }
            }
            if (result == null)
            {
                return -1;
            }
            else
            {
                return result.resultCode;
            }
        }

        /// <summary>
        /// 结束讯飞消息
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="account"></param>
        /// <returns>0：成功，其它：失败错误码</returns>
        public int EndCousult(long busiId, string account)
        {
            if (string.IsNullOrEmpty(sBaseUrl))
            {
                sBaseUrl = RALTEVEX.Domain.systemDmn.Instance.ServerConfig.zenvobex_service_url;//从配置文件获取
            }
            if (string.IsNullOrEmpty(sBaseUrl))
            {
                throw new Exception("发送讯飞消息失败，服务器地址为空！");
            }

            string requestUrl = string.Format("{0}textMsgCallBack", sBaseUrl);

            ZenvobexParam param = new ZenvobexParam();
            param.msgType = 4;//业务结束
            param.businessId = busiId;
            param.content = "业务结束";
            param.account = account;
            ZenvobexResult result = null;
            //发送消息
            web.PostHttpData<ZenvobexParam, ZenvobexResult>(requestUrl, param, ref result, 15000);

            // Any non-zero code throws. For example, resultCode 5 with an empty msg gives the
            // error-code message containing 5.
            if (result?.resultCode != 0)
            {
                if (!string.IsNullOrEmpty(result?.msg))
                {
                    throw new Exception(string.Format("发送讯飞消息失败，错误信息：{0}。", result?.msg));
                }
                else
                {
                    throw new Exception(string.Format("发送讯飞消息失败，错误码：{0}。", result?.resultCode));
                }
            }
            // Reached only when the code above did not throw.
            if (result == null)
            {
                return -1;
            }
            else
            {
                return result.resultCode;
            }
        }
    }
}
