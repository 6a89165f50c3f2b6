/*
 * Wraps a set of remote HTTP endpoints covering tasks, electronic prescription audits and images,
 * doctor statistics, nearby hospitals, user lookup, home-visit records, contracts, articles,
 * payment confirmation, user push messages and drug queries. Each method logs the call and rereads
 * the base URL from the AppmUrl entry of NetConfig.xml into the shared sBaseUrl field. It then
 * appends an endpoint path, builds a parameter object stamped with the shared tokenId, posts it
 * through the shared web helper and returns the reply's resultCode as an int. Reply payloads reach
 * the caller through ref or out parameters, and the drug queries also set drugType on each drug
 * returned. Failures are rethrown as new exceptions that keep the original as the inner exception,
 * except in GetPresTemplates.
 */
using RALTEVEX.Domain;
using System;
using System.Collections.Generic;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Domain.Business;
using Common.Tools;
using RALTEVEX.Log;

namespace BusinessModule.WebService
{
    public partial class APPMWebService
    {
        /// <summary>
        /// Stamps the current tokenId onto the caller's own task object, so the caller sees that
        /// change after the call, then posts the object to the saveUserTask endpoint. Only
        /// resultCode is read from the reply; any resultObject is ignored.
        /// </summary>
        public int UploadTaskInfo(JSTaskInfo taskInfo)
        {
            // The try covers the config read, the post and the conversion, so a failure in any of
            // them surfaces as the single wrapped exception below.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadTaskInfo");
                // The base URL is read again on every call and written into the shared sBaseUrl
                // field, so each method here leaves that field holding the most recently read
                // value.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!saveUserTask.ft";
                // tokenId is the instance's value at the moment of the call; the request goes out
                // with whatever it holds then.
                taskInfo.tokenId = tokenId;
                // PostHttpData fills this through its ref argument. If it is still null
                // afterwards, reading resultCode throws a NullReferenceException, and the catch
                // wraps that like any other failure.
                Result<object> resultM = null;
                web.PostHttpData<JSTaskInfo, Result<object>>(url, taskInfo, ref resultM, 15000);
                // If resultCode is null, Convert.ToInt32 returns 0 rather than throwing; a
                // non-numeric value throws and is wrapped by the catch.
                return Convert.ToInt32(resultM.resultCode);
            }
            catch (Exception e)
            {
                // The new message puts a fixed Chinese description in front of the original
                // message, and the original exception stays available as InnerException.
                throw new Exception("调用上传任务接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Sends one audit decision: auditId and busiId identify the record, status is forwarded as
        /// given, and reason travels in the bear field of ElectPresParam. The authPicUrl field
        /// stays at its default.
        /// </summary>
        public int AuthElecPres(long auditId, long busiId, int status, string reason)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm AuthElecPres");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!saveElecRecipe.ft";
                ElectPresParam param = new ElectPresParam()
                {
                    tokenId = tokenId,
                    auditId = auditId,
                    busiId = busiId,
                    status = status,
                    bear = reason,
                };
                Result<object> result = null;
                web.PostHttpData<ElectPresParam, Result<object>>(url, param, ref result, 15000);
                // Only the status code comes back; the server's msg is not surfaced, so callers
                // must interpret the returned int themselves.
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用审核电子处方接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// 审核安全问题电子处方
        /// </summary>
        public int AuthElecPresSafe(long auditId, long busiId, int status, string reason)
        {
            // Same inputs and parameter object as AuthElecPres; the request differs only in the
            // endpoint it is posted to.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm AuthElecPres");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // This endpoint path has no .ft suffix, unlike most of the paths in this file.
                string url = sBaseUrl + "phar!saveElecRecipeSafe";
                ElectPresParam param = new ElectPresParam()
                {
                    tokenId = tokenId,
                    auditId = auditId,
                    busiId = busiId,
                    status = status,
                    bear = reason,
                };
                Result<object> result = null;
                web.PostHttpData<ElectPresParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用审核电子处方接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Sends an image URL for the record busiId. The URL is first echoed to the console.
        /// auditId, status and bear are left at their defaults in the parameter object.
        /// </summary>
        public int UploadElecPres(long busiId, string authPicUrl)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadElecPres");
                Console.WriteLine(authPicUrl);
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!uploadElectPresPic.ft";
                ElectPresParam param = new ElectPresParam()
                {
                    tokenId = tokenId,
                    authPicUrl = authPicUrl,
                    busiId = busiId,
                };
                Result<object> result = null;
                web.PostHttpData<ElectPresParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用上传电子处方图片接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Same request shape as UploadElecPres, posted to the online image endpoint and without
        /// the console echo.
        /// </summary>
        public int UploadOnlineElecPres(long busiId, string authPicUrl)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadOnlineElecPres");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!uploadOnlineElectPresPic.ft";
                ElectPresParam param = new ElectPresParam()
                {
                    tokenId = tokenId,
                    authPicUrl = authPicUrl,
                    busiId = busiId,
                };
                Result<object> result = null;
                web.PostHttpData<ElectPresParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用上传电子处方图片接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// OnlineElectPresParam uses different field names from ElectPresParam: busiId goes into
        /// mBusiId, the account and name into auditAccount and auditName, and the reason into a
        /// field called result. No auditId is sent.
        /// </summary>
        public int AuthOnlineElecPres(long busiId, int status, string reason, string doctacc, string doctname)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm AuthOnlineElecPres");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!saveOnlineElecRecipe";
                OnlineElectPresParam param = new OnlineElectPresParam
                {
                    tokenId = tokenId,
                    mBusiId = busiId,
                    auditAccount = doctacc,
                    auditName = doctname,
                    status = status,
                    result = reason
                };
                // This local result is the reply holder and is unrelated to the result field set
                // in the initializer above.
                Result<object> result = null;
                web.PostHttpData<OnlineElectPresParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用线上审核电子处方接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// The request carries only tokenId. info is assigned only when the post and the read of
        /// resultObject succeed; on the exception path the method leaves without returning a value.
        /// </summary>
        public int DoctorCollectInfo(out CollectInfoVo info)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm DoctorCollectInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getDoctorCollectInfo.ft";
                NoneParam param = new NoneParam()
                {
                  tokenId = tokenId
                };
                PelveNo.Instance.WriteLog("DoctorCollectInfo");
                Result<CollectInfoVo> result = null;
                web.PostHttpData<NoneParam, Result<CollectInfoVo>>(url, param, ref result, 15000);
                // resultObject is handed over as it arrived, so info can be null if the reply
                // carried no object, while the return value still reports the code.
                info = result.resultObject; 
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取医生统计信息接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// The coordinates go out exactly as passed, with no range check. The reply list replaces
        /// the caller's reference rather than being added to the list passed in, so other
        /// references to the old list see no change.
        /// </summary>
        public int GetNearHos(double longitude, double latitude, ref List<INTNearHos> nearHos)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetNearHos");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getNeerByHospital.ft";
                NearHosParam param = new NearHosParam()
                {
                    tokenId = tokenId,
                    longitude = longitude,
                    latitude = latitude
                };
                Result<List<INTNearHos>> result = null;
                web.PostHttpData<NearHosParam, Result<List<INTNearHos>>>(url, param, ref result, 15000);
                // If the call throws before this line, nearHos keeps the value the caller passed
                // in.
                nearHos = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询附近医院接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Looks up one user by userId. userInfo is replaced by the reply object and keeps its
        /// previous value if anything throws before the assignment.
        /// </summary>
        public int GetSignUserInfoById(long userId, ref PhoneUser userInfo)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetSignUserInfoById");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getUserInfoByUserId.ft";
                PhoneUserParam param = new PhoneUserParam()
                {
                    userId = userId,
                    tokenId = tokenId,
                };
                Result<PhoneUser> result = null;
                web.PostHttpData<PhoneUserParam, Result<PhoneUser>>(url, param, ref result, 15000);
                userInfo = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询附近医院接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Requests one page of visit records. page and rows are forwarded unchanged; for example
        /// page 2 with rows 10 is sent as exactly those values, so the page numbering is whatever
        /// the server applies.
        /// </summary>
        public int GetUserDoctorVisitInfos(long userId, long signId, String account, int page, int rows, ref DoctorVisitList docVisits)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetUserDoctorVisitInfos");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getDoctorVisitingInfoList.ft";
                UserDocVisitListParam param = new UserDocVisitListParam()
                {
                    tokenId = tokenId,
                    userId = userId,
                    signId = signId,
                    account = account,
                    page = page,
                    rows = rows
                };
                Result<DoctorVisitList> result = null;
                web.PostHttpData<UserDocVisitListParam, Result<DoctorVisitList>>(url, param, ref result, 15000);
                // The whole DoctorVisitList object replaces docVisits, so any paging information
                // it carries comes from the server.
                docVisits = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取上门服务接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Creates a visit record from eight fields copied out of visit plus the separate userId.
        /// visit.status and visit.cancelReason are not sent, unlike in EditDoctorVisitInfo.
        /// </summary>
        public int AddDoctorVisitInfo(long userId, DoctorVisit visit)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm AddDoctorVisitInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!addDoctorVisiting.ft";
                AddDocVisitParam param = new AddDocVisitParam()
                {
                    userId = userId,
                    tokenId = tokenId,
                    address = visit.address,
                    apotTime = visit.apotTime,
                    checkItems = visit.checkItems,
                    contractId = visit.contractId,
                    remotion = visit.remotion,
                    signId = visit.signId,
                    userName = visit.userName,
                    userPhone = visit.userPhone,
                };
                Result<object> result = null;
                web.PostHttpData<AddDocVisitParam, Result<object>>(url, param, ref result, 15000);
                // Here a non-zero resultCode is treated as an error and the server's msg becomes
                // the exception message. For example, a resultCode of 2 with msg "X" throws, and
                // the catch rewraps it so the caller sees message "X". A normal return is
                // therefore always 0.
                if (Convert.ToInt32(result.resultCode) != 0)
                {
                    throw new Exception(result.msg);
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                // The rewrap adds no descriptive prefix, so a server msg reaches the caller word
                // for word, with the first exception kept as InnerException.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Sends a full update of the visit identified by adoptId, which goes into the id field.
        /// Status and cancelReason are included as well. A non-zero resultCode is returned to the
        /// caller rather than thrown.
        /// </summary>
        public int EditDoctorVisitInfo(long userId, long adoptId, DoctorVisit visit)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm EditDoctorVisitInfo");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!modifyDoctorVisiting.ft";
                // Every field in this object is taken from visit, except id, tokenId and userId.
                // Fields the caller left unset on visit therefore go out at their defaults.
                EditDocVisitParam param = new EditDocVisitParam()
                {
                    id = adoptId,
                    tokenId = tokenId,
                    checkItems = visit.checkItems,
                    apotTime = visit.apotTime,
                    remotion = visit.remotion,
                    status = visit.status,
                    userName = visit.userName,
                    userPhone = visit.userPhone,
                    cancelReason = visit.cancelReason,
                    address = visit.address,
                    contractId = visit.contractId,
                    userId = userId,
                    signId = visit.signId
                };
                Result<object> result = null;
                web.PostHttpData<EditDocVisitParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                // As in AddDoctorVisitInfo, the message is passed through with no prefix.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Attaches the advice text to the visit identified by adoptId, which is sent in the id
        /// field; only the status code comes back.
        /// </summary>
        public int AddDoctorVisitAdvice(long adoptId, string advice)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm AddDoctorVisitAdvice");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!addDoctorVisitingAdvice.ft";
                AddDocVisitAdviceParam param = new AddDocVisitAdviceParam()
                {
                    tokenId = tokenId,
                    id = adoptId,
                    docAdvice = advice
                };
                Result<object> result = null;
                web.PostHttpData<AddDocVisitAdviceParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }
        }
        
        /// <summary>
        /// Sends pharmReply as the reply to the evaluation attached to visit record id.
        /// </summary>
        public int DocVisitReplyEval(long id, string pharmReply)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm DocVisitReplyEval");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!doctorsReplyUserCommentForVisit.ft";
                DocVisitReplyEvalParam param = new DocVisitReplyEvalParam()
                {
                    tokenId = tokenId,
                    id = id,
                    pharmReply = pharmReply,
                };
                Result<object> result = null;
                web.PostHttpData<DocVisitReplyEvalParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("上门服务评价失败，" + e.Message, e);
            }
        }
        
        /// <summary>
        /// The request carries only tokenId, and the ContractVo list from the reply replaces the
        /// caller's list reference.
        /// </summary>
        public int GetContracts(ref List<ContractVo> contracts)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetContracts");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getContracts.ft";
                NoneParam param = new NoneParam()
                {
                    tokenId = tokenId,
                };
                Result<List<ContractVo>> result = null;
                web.PostHttpData<NoneParam, Result<List<ContractVo>>>(url, param, ref result, 15000);
                contracts = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("获取套餐列表失败，" + e.Message, e);
            }
        }
        
        /// <summary>
        /// The ref parameter named contracts receives the ArticleTypeVo list returned by the
        /// getTitleArticles endpoint.
        /// </summary>
        public int GetArticleTypes(ref List<ArticleTypeVo> contracts)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetArticleTypes");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getTitleArticles.ft";
                NoneParam param = new NoneParam()
                {
                    tokenId = tokenId,
                };
                Result<List<ArticleTypeVo>> result = null;
                web.PostHttpData<NoneParam, Result<List<ArticleTypeVo>>>(url, param, ref result, 15000);
                contracts = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("获取文章分类失败，" + e.Message, e);
            }
        }
        
        /// <summary>
        /// searchText is sent in the context field together with channelId, page and rows. The
        /// ArticleVo list from the reply replaces the caller's list.
        /// </summary>
        public int GetArticles(long channelId, string searchText, int page, int rows, ref List<ArticleVo> contracts)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetArticles");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getArticles.ft";
                ArticleParam param = new ArticleParam()
                {
                    tokenId = tokenId,
                    context = searchText,
                    channelId = channelId,
                    page = page,
                    rows = rows,
                };
                Result<List<ArticleVo>> result = null;
                web.PostHttpData<ArticleParam, Result<List<ArticleVo>>>(url, param, ref result, 15000);
                contracts = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("获取文章分类失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Posts a confirmation for the given business, ticket and appointment ids. conf and
        /// sourceType are forwarded as given, and only resultCode comes back.
        /// </summary>
        public int ConfirmPay(long busiId, long ticketId, long apptId, int conf, int sourceType)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm ConfirmPay");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!confirmPay.ft";
                ConfirmPayParam param = new ConfirmPayParam()
                {
                    tokenId = tokenId,
                    busiId = busiId,
                    ticketId = ticketId,
                    apptId = apptId,
                    conf = conf,
                    sourceType = sourceType
                };
                Result<object> result = null;
                web.PostHttpData<ConfirmPayParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("确认支付失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// 确认支付-验证安全问题处方
        /// </summary>
        public int ConfirmPaySafe(long busiId, long ticketId, long apptId, int conf, int sourceType,string code)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm ConfirmPay");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // Uses the same ConfirmPayParam as ConfirmPay plus the extra code field, and posts
                // to a path without the .ft suffix.
                string url = sBaseUrl + "phar!confirmPaySafe";
                ConfirmPayParam param = new ConfirmPayParam()
                {
                    tokenId = tokenId,
                    busiId = busiId,
                    ticketId = ticketId,
                    apptId = apptId,
                    conf = conf,
                    sourceType = sourceType,
                    code=code
                };
                Result<object> result = null;
                web.PostHttpData<ConfirmPayParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("确认支付失败，" + e.Message, e);
            }
        }
        
        /// <summary>
        /// type defaults to 1 when the caller omits it. phoneNum travels in the phone field,
        /// alongside the user, ticket and appointment ids.
        /// </summary>
        public int PushUserMessage(string phoneNum, long userId, long ticketId, long apptId, int type = 1)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm PushUserMessage");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!pushUserMessgae.ft";
                PushUserMessageParam param = new PushUserMessageParam()
                {
                    tokenId = tokenId,
                    phone = phoneNum,
                    userId = userId,
                    ticketId = ticketId,
                    apptId = apptId,
                    type = type
                };
                Result<object> result = null;
                web.PostHttpData<PushUserMessageParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("推送用户消息失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Sends the caller's drug list with the store id and the DrugQueryType read from the
        /// StoreDmn singleton at call time. existDrugs is the list the server returns and is not
        /// computed locally from drugs.
        /// </summary>
        public int CheckIsDrugsExist(long storeId, List<BusinessDrug> drugs, ref List<BusinessDrug> existDrugs)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm CheckIsDrugsExist");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "drug!validateDrugExist.ft";
                CheckDrugParam param = new CheckDrugParam()
                {
                    tokenId = tokenId,
                    storeId = storeId,
                    drugQueryType = StoreDmn.Instance.DrugQueryType,
                    drugs = drugs
                };
                Result<List<BusinessDrug>> result = null;
                web.PostHttpData<CheckDrugParam, Result<List<BusinessDrug>>>(url, param, ref result, 15000);
                existDrugs = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用查询药品是否存在接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Here storeId is a string, and the keywords travel as drugNames. This post goes through
        /// PostHttpData2 rather than PostHttpData.
        /// </summary>
        public int GetKeyWordDrugs(string storeId, List<string> keywords, ref List<KeywordDrug> drugs)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetKeyWordDrugs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "drug!getKeyWordDrug.ft";
                KeywordDrugParam param = new KeywordDrugParam()
                {
                    tokenId = tokenId,
                    storeId = storeId,
                    drugNames = keywords
                };
                Result<List<KeywordDrug>> result = null;
                web.PostHttpData2<KeywordDrugParam, Result<List<KeywordDrug>>>(url, param, ref result, 15000);
                drugs = result.resultObject;

                // Each returned KeywordDrug carries its own inner drugs list, and the loop marks
                // those inner drugs in place. A null or empty reply list and a null inner list are
                // skipped.
                if (drugs != null && drugs.Count != 0)
                {
                    foreach (var item in drugs)
                    {
                        if (item.drugs != null)
                        {
                            foreach (var item1 in item.drugs)
                            {
                                // Control takes priority over recommendation. controllpinType 1
                                // with rcmdDrug 1 gives drugType 1, controllpinType 0 with
                                // rcmdDrug 1 gives 2, and when neither is 1 drugType keeps the
                                // value it arrived with.
                                if (item1.controllpinType == 1)
                                {
                                    item1.drugType = 1;  // 管控药品
                                }
                                else if (item1.rcmdDrug == 1)
                                {
                                    item1.drugType = 2;  // 推荐药品
                                }
                            }
                        }
                    }
                }

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用根据关键字获取药品接口失败，" + e.Message, e);
            }
        }

        /// <summary>
        /// Fetches a single drug for the keywords and applies the same drugType rule as
        /// GetKeyWordDrugs. A null drug is passed back unchanged along with the resultCode.
        /// </summary>
        public int GetFirstKeyWordDrugs(string storeId, List<string> keywords, ref DBDrugInfo drug)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetKeyWordDrugs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "drug!getFirstKeyWordDrug.ft";
                KeywordDrugParam param = new KeywordDrugParam()
                {
                    tokenId = tokenId,
                    storeId = storeId,
                    drugNames = keywords
                };
                Result<DBDrugInfo> result = null;
                web.PostHttpData2<KeywordDrugParam, Result<DBDrugInfo>>(url, param, ref result, 15000);
                drug = result.resultObject;

                if (drug != null)
                {
                    if (drug.controllpinType == 1)
                    {
                        drug.drugType = 1;  // 管控药品
                    }
                    else if (drug.rcmdDrug == 1)
                    {
                        drug.drugType = 2;  // 推荐药品
                    }
                }

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取快速处方默认药品接口失败，" + e.Message, e);
            }
        }
        
        /// <summary>
        /// Requests drugs linked to initId for the store, again sending StoreDmn's DrugQueryType.
        /// Unlike in the keyword loop, each null entry in the reply list is skipped on its own.
        /// </summary>
        public int GetCooperateDrugs(long storeId, long initId, ref List<DBDrugInfo> drugs)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetKeyWordDrugs");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "drug!getCoRcmdDrugs.ft";
                CoDrugParam param = new CoDrugParam()
                {
                    tokenId = tokenId,
                    storeId = storeId,
                    initId = initId,
                    drugQueryType = StoreDmn.Instance.DrugQueryType,
                };
                Result<List<DBDrugInfo>> result = null;
                web.PostHttpData2<CoDrugParam, Result<List<DBDrugInfo>>>(url, param, ref result, 15000);
                drugs = result.resultObject;

                if (drugs != null)
                {
                    foreach (var item in drugs)
                    {
                        if (item != null)
                        {
                            // Same priority as elsewhere: controllpinType 1 wins and sets drugType
                            // 1, otherwise rcmdDrug 1 sets 2, and any other drug keeps its
                            // incoming drugType.
                            if (item.controllpinType == 1)
                            {
                                item.drugType = 1;  // 管控药品
                            }
                            else if (item.rcmdDrug == 1)
                            {
                                item.drugType = 2;  // 推荐药品
                            }
                        }
                    }
                }

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取联合药品接口失败，" + e.Message, e);
            }
        }
        
        /// <summary>
        /// Reuses KeywordDrugParam with only tokenId and initId set, so storeId and drugNames go
        /// out at their defaults. The template list replaces pres.
        /// </summary>
        public int GetPresTemplates(long initId, ref List<PresTemplateVo> pres)
        {
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetPresTemplates");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getQuickPresTemplate.ft";
                KeywordDrugParam param = new KeywordDrugParam()
                {
                    tokenId = tokenId,
                    initId = initId
                };
                Result<List<PresTemplateVo>> result = null;
                web.PostHttpData2<KeywordDrugParam, Result<List<PresTemplateVo>>>(url, param, ref result, 15000);
                pres = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                // Unlike the other methods, the caught exception is rethrown itself, with no
                // descriptive prefix or wrapping.
                throw e;
            }
        }
    }
}
