/*
 * Three service clients call remote HTTP endpoints and hand the replies back through ref or out
 * parameters. One gets dosage advice for a drug, one checks a list of drugs for conflicts, and one
 * gets a doctor token and a user report using signed requests. Each class is a lazily created
 * singleton that holds its own HttpWebService. Each builds its URL from a base address in an XML
 * config file and passes 15000 as the timeout. GetUserReport reads its token from
 * DoctorDmn.Instance.dytoken, so a token must already be stored there before it is called.
 */
#region using
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System;
using System.Text;
#endregion

namespace BusinessModule.WebService
{
    public class ApsService
    {
        private HttpWebService web = new HttpWebService();
        
        /// <summary>
        /// If this is empty on a call, it is filled from NetConfig.xml and kept, so later calls
        /// skip the config read; a value assigned by callers beforehand takes its place.
        /// </summary>
        public string sBaseUrl = "";

        private static ApsService instance;

        /// <summary>
        /// The instance is created on the first call and reused afterwards, so sBaseUrl and the web
        /// client carry over between callers.
        /// </summary>
        public static ApsService GetInstance()
        {
            if (instance == null)
            {
                instance = new ApsService();
            }
            return instance;
        }

        /// <summary>
        /// 获取智能打印用法用量
        /// </summary>
        /// <param name="drugId">药品serialNo/id</param>
        /// <param name="type">1、单复方；2、中药类</param>
        /// <param name="age">年龄(年)</param>
        /// <param name="weight">体重(公斤)</param>
        /// <param name="ftId">诊所id</param>
        /// <param name="dosage">用法用量</param>
        /// <returns>Success/Failed</returns>
        public string GetDrugDosage(long drugId, int type, int age, int weight, string ftId, long diagId, ref DrugDosage dosage)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetDrugDosage");
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "ApsUrl");
                }
                // The endpoint name is appended with no separator, so the configured base must
                // already end with one, e.g. a base ending in "/" gives ".../getDrugDosage".
                string sUrlStr = sBaseUrl + "getDrugDosage";

                GetDosageParam param = new GetDosageParam();
                param.drugId = drugId;
                param.type = type;
                param.age = age;
                param.weight = weight;
                param.ftId = ftId;
                // The diagnosis id goes to the service in the initId field.
                param.initId = diagId;

                Result<DrugDosage> result = null;
                web.PostHttpData<GetDosageParam, Result<DrugDosage>>(sUrlStr, param, ref result, 15000);

                // This throws only when the code is not "success" and a message is present; a
                // failure with an empty msg falls through and returns that failure code, with
                // dosage set from result.result.
                if (result.resultCode != "success" && !string.IsNullOrEmpty(result.msg))
                {
                    throw new Exception(result.msg);
                }
                dosage = result.result;
                return result.resultCode;
            }
            catch (Exception ex1)
            {
                // Every error, including the one thrown above, is wrapped with a prefixed message,
                // and the cause is kept as the inner exception.
                throw new Exception("获取用法用量失败，" + ex1.Message, ex1);
            }
        }

    }
    public class DrugSynergyService
    {
        private HttpWebService web = new HttpWebService();
        public string sBaseUrl = "";

        private static DrugSynergyService instance;

        public static DrugSynergyService GetInstance()
        {
            if (instance == null)
            {
                instance = new DrugSynergyService();
            }
            return instance;
        }

        /// <summary>
        /// 检查药品配伍冲突
        /// </summary>
        public int CheckSynergy(System.Collections.Generic.List<Drug> drugArrays, out System.Collections.Generic.List<DrugConflict> confilcts)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call RemoteDBService GetAllDrugCategory");
                // Unlike ApsService, the base URL is reread from SynergyConfig.xml on every call,
                // replacing any value set on sBaseUrl.
                sBaseUrl = ConfigHelper.GetXmlConfig("SynergyConfig.xml", "SynergyUrl");
                string sUrlStr = sBaseUrl + "checkSynergy";

                DrugComposition param = new DrugComposition();
                param.drugArrays = drugArrays;

                DSSResult<System.Collections.Generic.List<DrugConflict>> result = null;
                web.PostHttpData2<DrugComposition, DSSResult<System.Collections.Generic.List<DrugConflict>>>(sUrlStr, param, ref result, 15000);
                confilcts = result.result;
                // resultCode is parsed to an int, so a non-numeric code throws here and is
                // rethrown to the caller.
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex1)
            {
                throw ex1;
            }
        }
    }

    public class DYService
    {
        private HttpWebService web = new HttpWebService();
        /// <summary>
        /// These config values are read once, when GetInstance first constructs the object, and are
        /// not reloaded later.
        /// </summary>
        private string baseUrl = ConfigHelper.GetXmlConfig("DYConfig.xml", "ServerAddr");
        private string channelId = ConfigHelper.GetXmlConfig("DYConfig.xml", "ChannelID");
        private string channelSecret = ConfigHelper.GetXmlConfig("DYConfig.xml", "ChannelSecret");

        private static DYService instance;

        public static DYService GetInstance()
        {
            if (instance == null)
            {
                instance = new DYService();
            }
            return instance;
        }

        #region 公共方法
        /// <summary>
        /// URLEncoder.encode()编码等价
        /// </summary>
        public string UrlEncode(string str)
        {
            // Each character is encoded on its own. If HttpUtility turns it into several
            // characters, the upper-cased form is used, e.g. "/" gives "%2f", which becomes "%2F".
            // Otherwise the original character is kept, so a space, encoded as the single "+",
            // stays a space.
            StringBuilder sb = new StringBuilder();
            string input = str;
            for (int i = 0; i < input.Length; ++i)
            {
                char c = input[i];
                if (System.Web.HttpUtility.UrlEncode(c.ToString()).Length > 1)
                {
                    sb.Append(System.Web.HttpUtility.UrlEncode(c.ToString()).ToUpper());
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 生成sign
        /// </summary>
        public string CreateSign(string url)
        {
            // The signature is the MD5 of the encoded string in lowercase hex;
            // HashPasswordForStoringInConfigFile returns uppercase hex, hence ToLower.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(UrlEncode(url), "MD5").ToLower();
        }
        #endregion
        
        public int GetDoctorToken(string doctorId, ref string token)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call DYService GetDoctorToken");
                // The signed text is the method, path and parameters written as name=value with no
                // separators, followed by the secret. The parameters must appear in the same order
                // as in the query string built on the next line.
                string sign = CreateSign(string.Format("GET/open/p/doctor/channel_id={0}doctor_id={1}{2}", channelId, doctorId, channelSecret));
                string sHttpStr = baseUrl + string.Format("/open/p/doctor/?channel_id={0}&doctor_id={1}", channelId, doctorId);

                DYResult<DYToken> result = null;
                // The signature travels separately from the URL, handed to GetHttpData2 rather
                // than added to the query.
                web.GetHttpData2<DYResult<DYToken>>(sHttpStr, sign, ref result, 15000);
                token = result.result.token;
                return result.status;
            }
            catch (Exception e)
            {
                throw new Exception("调用获取动吖医生token接口失败，" + e.Message, e);
            }
        }

        public void GetUserReport(DYReport report, ref string content)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call DYService GetUserReport");
                // The stored token is used both in the signed text and in the query, and the user
                // id is part of the path.
                string sign = CreateSign(string.Format("GET/open/p/doctor/report/user/{0}/app_id={1}report_id={2}token={3}{4}", report.dUserId, report.appId, report.reportId, DoctorDmn.Instance.dytoken, channelSecret));
                string sHttpStr = baseUrl + string.Format("/open/p/doctor/report/user/{0}/?app_id={1}&report_id={2}&token={3}", report.dUserId, report.appId, report.reportId, DoctorDmn.Instance.dytoken);

                string result = null;
                // The response body is returned as a raw string, with no wrapper object parsed.
                web.GetHttpData3(sHttpStr, sign, ref result, 15000);
                content = result;
            }
            catch (Exception e)
            {
                throw new Exception("调用获取动吖医生token接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// 从应用包名获取AppId
        /// </summary>
        public int GetAppId(string appName)
        {
            // Two package names map to 101 and two others to 102; any other name, including null,
            // returns 0.
            int appId = 0;
            if (appName == "com.uwellnesshk.dongya" || appName == "net.HanyouApp.DongYa")
            {
                appId = 101;
            }
            else if (appName == "com.huanyi.app" || appName == "com.rocedar.JKLF")
            {
                appId = 102;
            }
            return appId;
        }
    }
}
