/*
 * Keeps one shared token from a remote token service. GetInstance creates the single instance
 * under a lock and fetches a token on first use, then again when the token is empty or the stored
 * timestamp is ten minutes old or more; RefreshToken forces a fetch once an instance exists.
 * GetToken loads the address, secret and app id from WxTokenConfig.xml when they are empty, stamps
 * a new timestamp and signs the request with an MD5 hex digest that includes the secret. Fetch
 * failures are logged rather than thrown, so callers keep whatever token was held before.
 */
using Common.Tools;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Security.Cryptography;
using System.Text;

namespace BusinessModule.WebService
{
    public class WxTokenSevice
    {
        private string tokenUrl = "";
        private string secret = "";
        private string appId = "";
        private string token = "";

        public string AppId
        {
            get { return appId; }
            set { appId = value; }
        }
        public string Token
        {
            get { return token; }
            set { token = value; }
        }
       
       
        private static HttpWebService web = new HttpWebService();
        private static WxTokenSevice instance = null;
        private static object instanceLock = new object();
        /// <summary>
        /// Static and in FILETIME units; it both ages the token and goes into the sign, so the
        /// query and the sign always carry the same value.
        /// </summary>
        private static long timestamp = 0;

        /// <summary>
        /// md5加密
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        /// <summary>
        /// 转换格式时用到
        /// </summary>
        private static char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };


        public WxTokenSevice() { }


        /// <summary>
        /// 强制刷新token
        /// </summary>
        public static void RefreshToken()
        {
            // Does nothing until GetInstance has created the instance.
            instance?.GetToken();
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static WxTokenSevice GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new WxTokenSevice();
                    instance.GetToken();
                }
                else
                {
                    //避免多台工作站因为相近时间的获取token失败,导致重新获取无用的token
                    if (string.IsNullOrEmpty(instance.Token) || (DateTime.Now - DateTime.FromFileTime(timestamp)).TotalSeconds >= 10 * 60) //无token或超时时重新获取token
                    {
                        instance.GetToken();
                    }
                }

                return instance;
            }
        }



        /// <summary>
        /// 字节数组转十六进制字符串
        /// </summary>
        private static string BytesToString(byte[] bytes)
        {
            // Each byte yields two characters, high nibble first, so 0x3A becomes "3a" and a
            // 16-byte MD5 hash becomes 32 characters.
            char[] chars = new char[bytes.Length * 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                chars[2 * i] = hexDigits[bytes[i] >> 4 & 15];
                chars[2 * i + 1] = hexDigits[bytes[i] & 15];
            }

            return new string(chars);
        }

        /// <summary>
        /// 生成sign
        /// </summary>
        private string GenerateSign()
        {
            // The secret only enters this hash; the URL carries appid, flag, timestamp and the
            // resulting sign.
            var str = string.Format("appid={0}&flag={1}&secret={2}&timestamp={3}", appId, "workstaion", secret, timestamp);
            var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            return BytesToString(bytes);
        }


        /// <summary>
        /// 获取token
        /// </summary>
        private void GetToken()
        {
            try
            {
                if (string.IsNullOrEmpty(tokenUrl))
                {
                    tokenUrl = ConfigHelper.GetXmlConfig("WxTokenConfig.xml", "TokenUrl");
                }

                if (string.IsNullOrEmpty(secret))
                {
                    secret = ConfigHelper.GetXmlConfig("WxTokenConfig.xml", "Secret");
                }

                if (string.IsNullOrEmpty(appId))
                {
                    appId = ConfigHelper.GetXmlConfig("WxTokenConfig.xml", "AppId");
                }

                // Set before the request, so a failed fetch still restarts the ten-minute window
                // while the old token stays in place.
                timestamp = DateTime.Now.ToFileTime();

                var respData = new CSResult<TokenVo>();

                web.GetHttpData(tokenUrl + string.Format("getInsideToken?appid={0}&flag={1}&timestamp={2}&sign={3}", appId, "workstaion",
                                    timestamp, GenerateSign()), ref respData, 15000);

                // A missing returnCode also counts as failure through the null-conditional check.
                if (respData.returnCode?.value != "success")
                {
                    throw new Exception("获取token失败");
                }

                if (string.IsNullOrEmpty(respData.data.token))
                {
                    throw new Exception("获取token为空");
                }

                // The token is replaced only after both checks pass.
                token = respData.data.token;
            }
            catch (Exception ex)
            {
                // Swallowed after logging, so GetInstance still returns the instance with its
                // earlier token.
                BusinessLog.GetLog().WriteLog(ex.ToString());
            }
          

        }
    }
}
