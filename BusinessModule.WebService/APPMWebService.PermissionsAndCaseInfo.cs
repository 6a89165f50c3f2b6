/*
 * Wraps pharmacist-side remote service calls as synchronous methods that share the instance fields
 * sBaseUrl, tokenId and web. Each method logs the call, builds the address from the AppmUrl entry
 * of NetConfig.xml plus an endpoint path, and puts the current tokenId in a request object. It
 * then posts the request through web and, in most methods, copies the reply payload into a ref or
 * out argument before returning the reply code as an int. Methods that test the code compare it
 * with "0", except four that post through PostHttpData, expect "success" and map it to 0. Seven
 * methods read AppmUrl only when sBaseUrl is empty, so they reuse whatever value an earlier call
 * left there.
 */
using System;
using System.Collections.Generic;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using RALTEVEX.Log;

namespace BusinessModule.WebService
{
    public partial class APPMWebService
    {
        /// <summary>
        /// 获取药师权限列表
        /// </summary>
        /// <param name="account"></param>
        /// <param name="permissionList"></param>
        /// <returns></returns>
        public int GetDoctorPermissionList(string account, ref List<int> permissionList)
        {
            // Posts the account with the session token to the permission endpoint and passes the
            // reply's result list back through permissionList. The returned int is the reply code,
            // not a count of permissions.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getDoctorPermissionList");
                // Rereads AppmUrl on every call and stores it in the shared sBaseUrl field, which
                // the methods that only read the file when sBaseUrl is empty then pick up as is.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // The endpoint name is appended with no separator added, so the configured base
                // has to end with whatever separator the service path needs.
                string url = sBaseUrl + "phar!getDoctorPermissionList";
                GetDoctorPermissionParam param = new GetDoctorPermissionParam();
                param.tokenId = tokenId;
                param.account = account;

                Result<List<int>> result = null;
                // PostHttpData2 fills result by reference. If it comes back still null, the next
                // line raises NullReferenceException, and the catch below passes that on.
                web.PostHttpData2(url, param, ref result);
                // This endpoint's payload is read from result, while GetPresUrl and several later
                // methods read resultObject instead.
                permissionList = result.result;
                // Convert.ToInt32 on the code string: "0" gives 0, a null code also gives 0, and a
                // non-numeric code such as "ok" raises FormatException.
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                // Passes the same exception object on to the caller. Nothing is logged or wrapped
                // here, unlike the case-record methods that add a message prefix.
                throw ex;
            }
        }
        /// <summary>
        /// 获取专业版模式二维码URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public int GetAliPlatformUrl(ref string url)
        {
            // Token-only request: the TokenIdParam carries nothing but the session token, and the
            // address comes back as a string in result.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetAliPlatformUrl");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getAliPlatformUrl";
                TokenIdParam param = new TokenIdParam();
                param.tokenId = tokenId;

                Result<string> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                // url is overwritten whatever the code says, so the caller has to check the
                // returned code before trusting the string.
                url = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取专业版模式二维码URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public int GetCyvariaPlatformUrl(ref string url)
        {
            // Differs from GetAliPlatformUrl only in the endpoint path and the log text. The
            // request and reply handling are the same.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetCyvariaPlatformUrl");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getCyvariaPlatformUrl";
                TokenIdParam param = new TokenIdParam();
                param.tokenId = tokenId;

                Result<string> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                url = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取系统公告url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public int GetServiceNoticeUrl(ref string url)
        {
            // Another token-only request. The notice address comes back as a string in result and
            // is copied out before the code is returned.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetServiceNoticeUrl");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getServiceNoticeUrl";
                TokenIdParam param = new TokenIdParam();
                param.tokenId = tokenId;

                Result<string> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                url = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取诊断信息提示
        /// </summary>
        /// <param name="initDiags"></param>
        /// <param name="diagTips"></param>
        /// <returns></returns>
        public int GetInitDiagTips(List<string> initDiags, ref List<DiagTip> diagTips)
        {
            // Sends the initial diagnosis names as initNames and returns the matching tips from
            // result. The caller's list reference goes into the request unchanged, so a null or
            // empty list reaches the post as is.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetInitDiagTips");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getInitDiagTips";
                DiagTipsParam param = new DiagTipsParam();
                param.tokenId = tokenId;
                param.initNames = initDiags;

                Result<List<DiagTip>> result = null;
                web.PostHttpData2(url, param, ref result);
                diagTips = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取组合诊断及用药信息提示
        /// </summary>
        /// <param name="initDiags"></param>
        /// <param name="drugNames"></param>
        /// <param name="diagTips"></param>
        /// <returns></returns>
        public int GetInitDiagAndDrugTips(List<string> initDiags, List<string> drugNames, ref List<DiagDrugTip> diagTips)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetInitDiagAndDrugTips");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getInitDiagAndDrugTips";
                // Uses the same initNames field as GetInitDiagTips and adds drugNames. Both lists
                // are placed in one request, and the reply is a list of DiagDrugTip rather than
                // DiagTip.
                DiagDrugTipsParam param = new DiagDrugTipsParam();
                param.tokenId = tokenId;
                param.initNames = initDiags;
                param.drugNames = drugNames;

                Result<List<DiagDrugTip>> result = null;
                web.PostHttpData2(url, param, ref result);
                diagTips = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取处方url
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="presUrl"></param>
        /// <returns></returns>
        public int GetPresUrl(long busiId, ref PresUrlVo presUrl)
        {
            // The call goes to getBusiCodeAndPresUrl for one busiId, and the PresUrlVo is taken
            // from resultObject rather than result.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPresUrl");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getBusiCodeAndPresUrl";
                PresUrlParam param = new PresUrlParam();
                param.tokenId = tokenId;
                param.busiId = busiId;

                Result<PresUrlVo> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                presUrl = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取交易签名状态
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public int GetBusiSignStatus(long busiId, ref BusiSignVo sign)
        {
            // Looks up one transaction's signing status by busiId. The BusiSignVo is read from
            // resultObject and the code is returned unchecked.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetBusiSignStatus");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getBusiSignStatus";
                BusiSignStatusParam param = new BusiSignStatusParam();
                param.tokenId = tokenId;
                param.busiId = busiId;

                Result<BusiSignVo> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                sign = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取四地医保药品
        /// </summary>
        /// <param name="drugs"></param>
        /// <returns></returns>
        public int GetSdybMedicareDrugs(List<SdybMedicareDrug> drugs, ref List<SdybMedicareDrug> sdybMedicareDrugs)
        {
            // Sends the caller's drug list and receives a list of the same element type back in
            // resultObject.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetSdybMedicareDrugs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getSdybMedicareDrugs";
                GetSdybMedicareDrugsParam param = new GetSdybMedicareDrugsParam();
                param.drugList = drugs;
                param.tokenId = tokenId;

                Result<List<SdybMedicareDrug>> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                // Assigned before the code check, so a failing reply still overwrites
                // sdybMedicareDrugs with whatever resultObject held, possibly null.
                sdybMedicareDrugs = result.resultObject;
                if (result.resultCode != "0")
                {
                    // A non-zero code is only logged together with the reply message. No exception
                    // is raised and the code is still returned to the caller.
                    CommandLog.GetLog().WriteLog("Call Appm GetSdybMedicareDrugs Faild cause: " + result.msg);
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取四地医保患者诊断信息
        /// </summary>
        /// <param name="idCardNo"></param>
        /// <param name="sdybDiseases"></param>
        /// <returns></returns>
        public int GetSdybPatientDisease(string idCardNo, ref List<SdybDisease> sdybDiseases)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetSdybPatientDisease");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getSdybPatientDisease";
                SdybDiseaseParam param = new SdybDiseaseParam();
                param.tokenId = tokenId;
                // The identity number travels in the request's grbh field. The value is sent
                // without trimming or case change.
                param.grbh = idCardNo;

                Result<List<SdybDisease>> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                sdybDiseases = result.resultObject;
                // As in GetSdybMedicareDrugs, the output has already been assigned, and a failing
                // code is only logged with its message.
                if (result.resultCode != "0")
                {
                    CommandLog.GetLog().WriteLog("Call Appm GetSdybPatientDisease Faild cause: " + result.msg);
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取服务配置（客户端自动更新，更新地址，阿里下载中心地址）
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public int GetServerConfigs(out ServerConfigVo config)
        {
            // config is an out argument, so it is assigned on every path that returns. When an
            // exception escapes, the caller never gets to read it.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetServiceUrl");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getServiceUrl";
                // NoneParam carries only the token. The endpoint reached is getServiceUrl, which
                // is also the name used in the log line.
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;
                Result<ServerConfigVo> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                config = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// 获取病历信息
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="caseInfo"></param>
        /// <returns></returns>
        public int GetCaseInfoByBusiId(long busiId, ref CaseBaseInfo caseInfo)
        {
            // Posts with PostHttpData rather than PostHttpData2, and this reply reports success as
            // the string "success" instead of "0".
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetCaseRecordByBusiId");
                // Reads AppmUrl only when sBaseUrl is null or empty, so a value left by any other
                // method in this class is reused without rereading the file.
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!getCaseRecordByBusiId";
                PharCaseParam param = new PharCaseParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                Result<CaseBaseInfo> result = null;
                web.PostHttpData(url, param, ref result);
                // A failing code with a message becomes an exception. With an empty message it
                // falls through: for resultCode "1001" and msg "" the method returns 1001 with
                // caseInfo set from resultObject.
                if (result.resultCode != "success" && !string.IsNullOrEmpty(result.msg))
                {
                    throw new Exception(result.msg);
                }
                caseInfo = result.resultObject;
                // "success" gives 0. Any other code must be numeric: a non-numeric string raises
                // FormatException, and a null string gives 0. Here that exception is caught below
                // and wrapped with the Chinese prefix.
                return result.resultCode == "success" ? 0 : Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                // Every exception from the block, including the one raised for a reply message, is
                // wrapped here. A reply message "x" reaches the caller as "病历信息失败，x", with the
                // original kept as InnerException.
                throw new Exception("病历信息失败，" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取就诊信息（根据身份证获取）
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="caseInfo"></param>
        /// <returns></returns>
        public int GetCaseInfoByIdentity(string identity, ref CaseInfo caseInfo)
        {
            // Looks up visit information by identity number, using the same address reuse, reply
            // test and wrapping as GetCaseInfoByBusiId.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetCaseInfoByIdentity");
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!getCaseInfoByIdentity";
                PharCaseParam param = new PharCaseParam();
                param.tokenId = tokenId;
                // identity must not be null: ToUpper on null raises NullReferenceException, which
                // the catch wraps with the prefix. Upper-casing turns a value such as "12ab" into
                // "12AB" before sending.
                param.identity = identity.ToUpper();
                Result<CaseInfo> result = null;
                web.PostHttpData(url, param, ref result);
                if (result.resultCode != "success" && !string.IsNullOrEmpty(result.msg))
                {
                    throw new Exception(result.msg);
                }
                caseInfo = result.resultObject;
                // "success" gives 0. Any other code goes through Convert.ToInt32, and a failure
                // there is wrapped by the catch like every other error.
                return result.resultCode == "success" ? 0 : Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("病历信息失败，" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取就诊信息（根据身份证号或手机号）
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="phone"></param>
        /// <param name="caseInfo"></param>
        /// <returns></returns>
        public int GetCaseInfoByIdentityOrPhone(string identity, string phone, ref CaseInfo caseInfo)
        {
            // Either identity or phone may be given. The request leaves an empty identity unset
            // and passes on whatever phone value arrives.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getCaseInfoByIdentityOrPhone");
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!getCaseInfoByIdentityOrPhone";
                PharCaseParam param = new PharCaseParam();
                param.tokenId = tokenId;
                // Unlike GetCaseInfoByIdentity, a null or empty identity is allowed and left
                // unset. A non-empty one is trimmed and upper-cased, so " 12ab " is sent as "12AB"
                // and an all-blank value becomes an empty string.
                if (!string.IsNullOrEmpty(identity))
                {
                    param.identity = identity.Trim().ToUpper();
                }
                // The null-conditional keeps a null phone as null instead of throwing. Otherwise
                // only the surrounding spaces are removed.
                param.phone = phone?.Trim();
                Result<CaseInfo> result = null;
                web.PostHttpData(url, param, ref result);
                if (result.resultCode != "success" && !string.IsNullOrEmpty(result.msg))
                {
                    throw new Exception(result.msg);
                }
                caseInfo = result.resultObject;
                return result.resultCode == "success" ? 0 : Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("病历信息失败，" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 保存病历信息
        /// </summary>
        /// <param name="caseRecord"></param>
        /// <param name="caseInfo"></param>
        /// <returns></returns>
        public int SaveCaseRecordAndInfo(CaseRecord caseRecord, CaseInfo caseInfo)
        {
            // Sends the record and the info together in one PharCaseParam. The reply is typed as
            // CaseInfo, but only its code and message are used.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm SaveCaseRecordAndInfo");
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!saveCaseRecordAndInfo";
                PharCaseParam param = new PharCaseParam();
                param.tokenId = tokenId;
                param.caseRecord = caseRecord;
                param.caseInfo = caseInfo;
                Result<CaseInfo> result = null;
                web.PostHttpData(url, param, ref result);
                if (result.resultCode != "success" && !string.IsNullOrEmpty(result.msg))
                {
                    throw new Exception(result.msg);
                }
                return result.resultCode == "success" ? 0 : Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                // Same wrapping pattern as the lookups, but with a save-specific prefix. The reply
                // message or error text follows the prefix, and the original exception is kept as
                // InnerException.
                throw new Exception("保存病历信息失败，" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取精神三大疾病
        /// </summary>
        /// <param name="mentalInfo"></param>
        /// <returns></returns>
        public int GetMentalInfo(ref MentalInfo mentalInfo)
        {
            // Token-only request to getMentalDisease. mentalInfo is assigned before the code
            // check, and a non-zero code is only logged.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetMentalInfos");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getMentalDisease";
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;

                Result<MentalInfo> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                mentalInfo = result.resultObject;
                if (result.resultCode != "0")
                {
                    CommandLog.GetLog().WriteLog("Call Appm GetMentalInfos Faild cause: " + result.msg);
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 保存反馈信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int SaveBusiServiceType(SaveBusiServiceTypeParam param)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm SaveBusiServiceType");
                // Writes the session token into the caller's own parameter object, so after the
                // call the caller's param carries the current tokenId.
                param.tokenId = tokenId;
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!saveBusiServiceType";
                Result<object> result = null;
                web.PostHttpData2(url, param, ref result);
                if (result.resultCode != "0")
                {
                    CommandLog.GetLog().WriteLog("Call Appm SaveBusiServiceType Faild cause: " + result.msg);
                }
                // A non-zero code is returned normally. Only exceptions, such as a null reply or a
                // non-numeric code, get the 保存反馈信息失败 prefix.
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("保存反馈信息失败:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 通过手机号获取电子处方病历记录
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int GetCaseRecordByPhone(PhoneParam param, ref List<CaseRecordItem> caseRecords)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetCaseRecordByPhone");
                // The caller-supplied PhoneParam itself is used as the request, with its tokenId
                // overwritten by the current session token.
                param.tokenId = tokenId;
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!getCaseRecordByPhone";
                Result<List<CaseRecordItem>> result = null;
                web.PostHttpData2(url, param, ref result);
                if (result.resultCode != "0")
                {
                    CommandLog.GetLog().WriteLog("Call Appm GetCaseRecordByPhone Faild cause: " + result.msg);
                }
                // Assigned after the log check, so a failing reply still replaces caseRecords,
                // possibly with null.
                caseRecords = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("获取电子处方病历记录失败:" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 通过手机号或身份证获取电子处方病历记录
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int GetCaseRecordByIdentityOrPhone(PhoneParam param, ref List<CaseRecordItem> caseRecords)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetCaseRecordByPhone");
                // Same flow as GetCaseRecordByPhone, including the change to the caller's tokenId,
                // but posting to getCaseRecordByIdentityOrPhone.
                param.tokenId = tokenId;
                if (string.IsNullOrEmpty(sBaseUrl))
                {
                    sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                }
                string url = sBaseUrl + "phar!getCaseRecordByIdentityOrPhone";
                Result<List<CaseRecordItem>> result = null;
                web.PostHttpData2(url, param, ref result);
                if (result.resultCode != "0")
                {
                    CommandLog.GetLog().WriteLog("Call Appm GetCaseRecordByPhone Faild cause: " + result.msg);
                }
                caseRecords = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("获取电子处方病历记录失败:" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取当月开方量与处方配额
        /// </summary>
        /// <param name="presInfo"></param>
        /// <returns></returns>
        public int GetCurrentMonthPresCount(ref CurrentMonthPresInfo presInfo)
        {
            // Asks for the current month's prescription count and quota. The request reuses
            // GetDoctorPermissionParam to carry the account.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getAuditPresCount");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getAuditPresCount";
                GetDoctorPermissionParam param = new GetDoctorPermissionParam();
                param.tokenId = tokenId;
                // The account comes from DoctorDmn.Instance. If Instance is null, the
                // null-conditional sends a null account instead of throwing.
                param.account = DoctorDmn.Instance?.account;

                Result<CurrentMonthPresInfo> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                presInfo = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取煎药方式
        /// </summary>
        /// <returns></returns>
        public int GetChineseDecoctType(ref List<string> decoctTypeList)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetChineseDecoctType");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // The decoction type names come from the decoctType list inside resultObject, not
                // from the reply's top level.
                string url = sBaseUrl + "drug!getDecoctType";
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;

                Result<decoctTypeInfo> result = null;
                web.PostHttpData2(url, param, ref result);
                // When resultObject is null, decoctTypeList is left untouched, so the caller keeps
                // whatever list it passed in and must rely on the returned code.
                if (result.resultObject != null)
                {
                    decoctTypeList = result.resultObject.decoctType;
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取药品数据参数配置
        /// </summary>
        /// <returns></returns>
        public int GetRemoteDrugConfigs(ref DrugConfig remoteConfig)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetRemoteDrugConfigs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Posts to the same drug!getDecoctType endpoint as GetChineseDecoctType, but reads
                // the reply as a DrugConfig.
                string url = sBaseUrl + "drug!getDecoctType";
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;

                Result<DrugConfig> result = null;
                web.PostHttpData2(url, param, ref result);
                // remoteConfig is replaced only when a payload comes back. Otherwise the caller's
                // object stays as it was.
                if (result.resultObject != null)
                {
                    remoteConfig = result.resultObject;
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取天猫处方药配额规则
        /// </summary>
        /// <returns></returns>
        public int GetTmallPresLimit(TmallPresCheckParam param, ref List<HtmlRiskInfo> risks)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getAuditPresCount");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getTmallPresLimit";
                // Stamps the session token into the caller-built TmallPresCheckParam, so the
                // caller's object is changed by the call.
                param.tokenId = tokenId;

                Result<List<HtmlRiskInfo>> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                // A non-zero code with a non-blank message becomes an exception, which the catch
                // rethrows with no prefix. A message of only spaces does not throw, and the
                // numeric code is returned instead.
                if (result.resultCode != "0" && !string.IsNullOrWhiteSpace(result.msg))
                {
                    throw new Exception(result.msg);
                }
                // risks is replaced only when a payload arrived. An empty reply leaves the
                // caller's list in place.
                if (result.resultObject != null)
                {
                    risks = result.resultObject;
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取天猫处方药配额规则
        /// </summary>
        /// <returns></returns>
        public int GetTmallPresLimitNew(TmallPresCheckParam param, ref List<HtmlCheckInfo> items)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getAuditPresCount");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Same request and error rules as GetTmallPresLimit. Only the endpoint and the
                // element type HtmlCheckInfo differ.
                string serviceUrl = sBaseUrl + "phar!getTmallPresLimitNew";
                param.tokenId = tokenId;

                Result<List<HtmlCheckInfo>> result = null;
                web.PostHttpData2(serviceUrl, param, ref result);
                if (result.resultCode != "0" && !string.IsNullOrWhiteSpace(result.msg))
                {
                    throw new Exception(result.msg);
                }
                if (result.resultObject != null)
                {
                    items = result.resultObject;
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取药品销售限制提示(海淀)
        /// </summary>
        /// <param name="zoneId"></param>
        /// <param name="strAslkTips"></param>
        /// <returns></returns>
        public int GetAslkTips(int zoneId, ref string strAslkTips)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getAuditPresCount");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getAslkTips";
                // zoneId and the token travel in a DiseaseClassifyReq, and the tip text comes back
                // in the tips field of a DiseaseClassifyRsp.
                DiseaseClassifyReq tmp = new DiseaseClassifyReq();
                tmp.tokenId = tokenId;
                tmp.zoneId = zoneId;

                Result<DiseaseClassifyRsp> result = null;
                web.PostHttpData2(serviceUrl, tmp, ref result);
                // Unlike the other optional outputs here, strAslkTips is cleared to null when no
                // payload comes back, so no stale text from an earlier call survives.
                if (result.resultObject != null)
                {
                    strAslkTips = result.resultObject.tips;
                }
                else
                {
                    strAslkTips = null;
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads one transaction's audit status. The two-argument Result type lets status be copied
        /// straight from result, and only the reply code goes through Convert.ToInt32.
        /// </summary>
        public int GetBusiAuditStatus(long busiId, ref int status)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm getAuditPresCount");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string serviceUrl = sBaseUrl + "phar!getBusiAuditStatus";
                AuditStatusParam tmp = new AuditStatusParam();
                tmp.tokenId = tokenId;
                tmp.busiId = busiId;

                Result<object, int> result = null;
                web.PostHttpData2(serviceUrl, tmp, ref result);
                status = result.result;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                // Rethrows unchanged like the other non-case-record lookups, so a null reply
                // surfaces to the caller as NullReferenceException.
                throw ex;
            }
        }
    }
}
