/*
 * Calls a remote drug-check service over HTTP and defines the request and reply shapes it
 * exchanges. One shared RecipeCheckService reads the base URL from server config and holds an
 * HttpWebService. RecipeCheck, GetDrugUsage and DrugUsageElem follow the same path: build the
 * endpoint URL, sign the JSON of the parameter into a "sign" header, POST it, throw on a missing
 * reply or a non-empty error, then hand the reply back through the ref argument. Only RecipeCheck
 * also writes a process-wide flag on systemDmn. Server config must already be loaded when the
 * first instance is built, because the constructor reads it.
 */
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RALTEVEX.Trade.OldWebService
{
    /// <summary>
    ///  智能问诊药品推荐接口封装类
    /// </summary>
    public class RecipeCheckService
    {
        /// <summary>
        /// Shared by every call on this instance; all three endpoint methods post through it.
        /// </summary>
        private HttpWebService http;

        /// <summary>
        /// HMAC key for GetSignStr; each request's sign header is derived from it, so it must match
        /// the key the service uses to check signatures.
        /// </summary>
        private const string ftKey = "<recipe-check-sign-key>";

        /// <summary>
        /// Guards lazy creation so that concurrent first calls to GetInstance build only one shared
        /// instance.
        /// </summary>
        private static object instanceLock = new object();
        private static RecipeCheckService instance = null;

        /// <summary>
        /// Returns the same instance on every call once created. The constructor is public, so code
        /// that calls new gets a separate instance with its own HttpWebService.
        /// </summary>
        public static RecipeCheckService GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new RecipeCheckService();
                }
                return instance;
            }
        }

        /// <summary>
        /// Joined with strVer and an endpoint name by plain concatenation, so baseUrl needs its own
        /// trailing slash: a configured value ending in "/" gives "{baseUrl}v1/recipeCheck".
        /// </summary>
        private string baseUrl = "";
        private string strVer = "v1/";

        public RecipeCheckService()
        {
            // Read once here, so a config change after construction does not reach the shared
            // instance.
            baseUrl = systemDmn.Instance.ServerConfig.recipe_check_url;
            http = new HttpWebService();
        }

        /// <summary>
        /// 药品推荐
        /// </summary>
        public void RecipeCheck(RecipeCheckParam param, ref List<RecipeCheckInfo> checks)
        {
            // Delegates to the overload below and keeps only the list. If that call throws, the
            // exception propagates and checks is left unchanged.
            RecipeCheckResult checkResult = new RecipeCheckResult();
            RecipeCheck(param, ref checkResult);
            // checkResult is non-null after a successful call, but data can still be null when the
            // reply has no list, so callers get null rather than an empty list.
            checks = checkResult?.data;
        }

        private string GetSignStr<T>(T t1)
        {
            // Serializes with JsonHelper and strips NUL characters before signing, then returns
            // the HMAC-MD5 of that text. Adding, renaming or reordering serialized members of a
            // parameter type therefore changes the signature.
            string t1str = Common.Tools.JsonHelper.ObjectToString(t1).Replace("\0",""),
                sign = SecurityHelper.HMacMD5(t1str, ftKey);
            return sign;
        }

        /// <summary>
        /// 药品推荐
        /// </summary>
        public void RecipeCheck(RecipeCheckParam param, ref RecipeCheckResult checkResult)
        {
            string url = string.Format("{0}{1}recipeCheck", baseUrl, strVer);
            RecipeCheckResult result = new RecipeCheckResult();
            Dictionary<string, string> header = new Dictionary<string, string>();
            // The signature covers the whole parameter object as JsonHelper serializes it.
            header.Add("sign", GetSignStr(param));
            http.PostHttpData<RecipeCheckParam, RecipeCheckResult>(url, param, header, ref result, 15000);

            // A null reply and a reply carrying an error message both become exceptions. An empty
            // error string counts as success, and the server's message is used as the exception
            // text.
            if (result == null)
            {
                throw new Exception("请求接口结果异常");
            }
            else if (!string.IsNullOrEmpty(result.error))
            {
                throw new Exception(result.error);
            }
            // Only reached on success, so the global flag reflects the latest successful check. It
            // is true only when noPush is exactly 1; any other value, such as 0 or 2, clears it.
            systemDmn.Instance.IsOpenDisablePushDrug = (result?.noPush == 1);

            // Assigned last, so when either check above throws, the caller's variable keeps its
            // earlier value.
            checkResult = result;
        }

        /// <summary>
        /// 药品用法用量查询
        /// </summary>
        public void GetDrugUsage(GetDrugUsageParam param, ref RecipeCheckServiceResult<List<DrugContainUsage>> checkResult)
        {
            string url = string.Format("{0}{1}drugUsage", baseUrl, strVer);
            RecipeCheckServiceResult<List<DrugContainUsage>> result = new RecipeCheckServiceResult<List<DrugContainUsage>>();
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("sign", GetSignStr(param));
            // Same sign, post and error handling as RecipeCheck, but without touching the global
            // flag.
            http.PostHttpData<GetDrugUsageParam, RecipeCheckServiceResult<List<DrugContainUsage>>>(url, param, header, ref result, 15000);

            if (result == null)
            {
                throw new Exception("请求接口结果异常");
            }
            else if (!string.IsNullOrEmpty(result.error))
            {
                throw new Exception(result.error);
            }

            // data holds whatever list the service returned and may be null; nothing here checks
            // for that.
            checkResult = result;
        }

        /// <summary>
        /// 药品原料信息查询
        /// </summary>
        public void DrugUsageElem(List<DrugUsageElemParam> param, ref RecipeCheckServiceResult<List<DrugUsageElemData>> checkResult)
        {
            string url = string.Format("{0}{1}drugUsageElem", baseUrl, strVer);
            RecipeCheckServiceResult<List<DrugUsageElemData>> result
                = new RecipeCheckServiceResult<List<DrugUsageElemData>>();
            Dictionary<string, string> header = new Dictionary<string, string>();
            // The body here is a list, so the signature covers the JSON of the whole list, not
            // each item on its own.
            header.Add("sign", GetSignStr(param));
            http.PostHttpData<List<DrugUsageElemParam>, RecipeCheckServiceResult<List<DrugUsageElemData>>>(url, param, header, ref result, 15000);

            if (result == null)
            {
                throw new Exception("请求接口结果异常");
            }
            else if (!string.IsNullOrEmpty(result.error))
            {
                throw new Exception(result.error);
            }

            // As in the other methods, assignment happens only after both error checks pass.
            checkResult = result;
        }
    }

    /// <summary>
    ///  药品信息
    /// </summary>
    public class RecipeDrug
    {
        /// <summary>
        ///  药品名称，必填
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        ///  药品电商主数据ID，必填
        /// </summary>
        [DataMember]
        public int drugID { get; set; }

        /// <summary>
        ///  规格
        /// </summary>
        [DataMember]
        public string specs { get; set; }

        /// <summary>
        ///  剂量
        /// </summary>
        [DataMember]
        public string dosage { get; set; }  // 空格分割： 1袋 1粒 0.1g
        /// <summary>
        ///  用药途径
        /// </summary>
        [DataMember]
        public string usage { get; set; }      // 口服 静滴

        /// <summary>
        ///  用药频次
        /// </summary>
        [DataMember]
        public string frequency { get; set; } // 一日4次 一次2次
        /// <summary>
        ///  购买数量
        /// </summary>
        [DataMember]
        public int num { get; set; } // 1
    }

    /// <summary>
    ///  智能问诊药品推荐请求参数封装类
    /// </summary>
    public class RecipeCheckParam
    {
        /// <summary>
        ///  患者性别，必填  枚举：1 男性  2 女性  暂未获取到患者性别
        /// </summary>
        [DataMember]
        public int gender { get; set; } // 2

        /// <summary>
        ///  患者出生日期，单位：天，必填 
        /// </summary>
        [DataMember]
        public int age { get; set; } // 8000
        /// <summary>
        ///  初步诊断，必填
        /// </summary>
        [DataMember]
        public List<string> diagnosis { get; set; } // 药材

        /// <summary>
        ///  药品名称（与drugIds成对传可兼容后台现有数据，暂时为了兼容之前的数据）
        /// </summary>
        [DataMember]
        public List<string> drugNames { get; set; } // 阿莫西林

        /// <summary>
        ///  电商系统药药品ID  （与drugNames成对传可兼容后台现有数据，暂时为了兼容之前的数据）
        /// </summary>
        [DataMember]
        public List<int> drugIds { get; set; } // 1214232

        /// <summary>
        ///  药品具体信息  注意：和药品名称和ID的传参方式是二选一的，两者不要同时出现
        /// </summary>
        [DataMember]
        public List<RecipeDrug> drugs { get; set; } // 药品具体信息

        /// <summary>
        ///  肝功能，枚举：0 正常  1 异常
        /// </summary>
        [DataMember]
        public string liver { get; set; }

        /// <summary>
        ///  肾功能，枚举：0 正常  1 异常
        /// </summary>
        [DataMember]
        public string renal { get; set; }

        /// <summary>
        ///  药物过敏，枚举：no 无  有则显示过敏药物（不实现）
        /// </summary>
        [DataMember]
        public string allergy { get; set; }

        /// <summary>
        /// 怀孕，枚举：no 无 0 before第一次给药3个月内 1 after第一次给药后1-3个月内  2 during给药期间 3 after用药后3个月
        /// </summary>
        [DataMember]
        public string pregnant { get; set; }//怀孕

        /// <summary>
        ///  家族病史描述  未获取到
        /// </summary>
        [DataMember]
        public string familyMedicalHistory { get; set; } // 无

        /// <summary>
        ///  过敏药物描述  未获取到
        /// </summary>
        [DataMember]
        public string otherMedicalHistory { get; set; } // 无

        /// <summary>
        ///  是否精神科疾病  暂未获取到
        /// </summary>
        [DataMember]
        public bool isPsychiatrist { get; set; } // true|false

        /// <summary>
        ///  暂时不用关注
        /// </summary>
        [DataMember]
        public int platform { get; set; } // 1 app 2 web
    }

    /// <summary>
    ///  药品推荐返回结果信息
    /// </summary>
    public class RecipeCheckResult
    {
        /// <summary>
        ///  接口错误信息，若没有错误返回的就是null
        /// </summary>
        [DataMember]
        public string error { get; set; }

        /// <summary>
        /// Read by RecipeCheck to set systemDmn.Instance.IsOpenDisablePushDrug; only the value 1
        /// turns that flag on.
        /// </summary>
        [DataMember]
        public int noPush { get; set; }

        /// <summary>
        ///  推荐信息
        /// </summary>
        [DataMember]
        public List<RecipeCheckInfo> data { get; set; }
    }

    /// <summary>
    ///  药品推荐返回结果信息
    /// </summary>
    public class RecipeCheckInfo
    {
        /// <summary>
        ///  错误项
        /// </summary>
        [DataMember]
        public string item { get; set; }

        /// <summary>
        ///  错误描述
        /// </summary>
        [DataMember]
        public string msg { get; set; }

        /// <summary>
        ///  未知
        /// </summary>
        [DataMember]
        public int msgType { get; set; }

        /// <summary>
        /// 项目和描述拼接后返回
        /// </summary>
        public string tips
        {
            // Joins item and msg with a full-width colon and ends with a full-width period, e.g.
            // item "剂量" and msg "超量" give "剂量：超量。". A null part interpolates as empty text, so
            // both null gives "：。".
            get { return $"{item}：{msg}。"; }
        }
    }

    /// <summary>
    ///  药品用法用量请求参数
    /// </summary>
    public class GetDrugUsageParam
    {
        /// <summary>
        /// 必填。药品名，仅ban=0SKU药品名支持接此接口，传给我们的参数名称必须包含剂型。
        /// 如：250mg×14粒，必须写成：阿莫西林胶囊(250mg×14粒)，不能写成：阿莫西林胶囊，药物数据库无法解析此参数。
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        /// 选填。药品规格，仅ban=0SKU可传，尽量不要传目前干扰项有点多。
        /// </summary>
        [DataMember]
        public string drugSpec { get; set; }
    }

    /// <summary>
    /// 药品推荐服务返回结果信息
    /// </summary>
    public class RecipeCheckServiceResult<T>
    {
        /// <summary>
        ///  接口错误信息，若没有错误返回的就是null
        /// </summary>
        [DataMember]
        public string error { get; set; }

        /// <summary>
        ///  返回结果
        /// </summary>
        [DataMember]
        public T data { get; set; }
    }

    /// <summary>
    ///  药品信息
    /// </summary>
    public class DrugContainUsage
    {
        /// <summary>
        ///  药品名称
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        ///  规格
        /// </summary>
        [DataMember]
        public string drugSpec { get; set; }

        /// <summary>
        ///  用法用量
        /// </summary>
        [DataMember]
        public string drugUsage { get; set; }
    }

    /// <summary>
    /// 药品原料信息信息请求参数
    /// </summary>
    public class DrugUsageElemParam
    {
        /// <summary>
        /// 必填。药品名，仅ban=0SKU药品名支持接此接口，传给我们的参数名称必须包含剂型。
        /// 如：250mg×14粒，必须写成：阿莫西林胶囊(250mg×14粒)，不能写成：阿莫西林胶囊，药物数据库无法解析此参数。
        /// </summary>
        [DataMember]
        public string drugName { get; set; }

        /// <summary>
        /// 选填。药品规格，仅ban=0SKU可传，尽量不要传目前干扰项有点多。
        /// </summary>
        [DataMember]
        public string drugSpec { get; set; } // 25度等原药分子（液体）
        /// <summary>
        /// 选填，商品名
        /// </summary>
        [DataMember]
        public string tradeName { get; set; }
        /// <summary>
        /// 选填 药品全名
        /// </summary>
        [DataMember]
        public string fullName { get; set; } // 药品全名：2%.3%.5%硫酸软骨素滴眼液
    }
}
