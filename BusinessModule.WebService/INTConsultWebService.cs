/*
 * Wraps the internet-consultation HTTP API in a lazily created singleton. Each public method reads
 * the base URL from NetConfig.xml, appends a fixed endpoint name, fills one of the request
 * entities nested below, and posts it through one shared HttpWebService, passing 15000 as the last
 * argument every time. Each response is deserialized into Result<T>. Its string resultCode is
 * converted to int and returned. Where a method takes a ref parameter, resultObject is handed back
 * through it. Any exception inside a call, including a missing response object, is rethrown as a
 * new Exception whose message names the endpoint and whose InnerException holds the cause.
 */
using Common.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BusinessModule.WebService
{
    //互联网咨询接口封装
    public class INTConsultWebService
    {
        /// <summary>
        /// Stays null until the first GetInstance call creates the instance, and is never reset
        /// afterwards.
        /// </summary>
        private static INTConsultWebService instance = null;
        /// <summary>
        /// A single HttpWebService shared by every request made through this instance, whichever
        /// endpoint it targets.
        /// </summary>
        private HttpWebService web = new HttpWebService();
        /// <summary>
        /// Overwritten at the start of every method with the configured base URL. Endpoint names
        /// are joined to it by plain string concatenation, so the configured value must already end
        /// with whatever separator the server paths need.
        /// </summary>
        public string sBaseUrl = "";

        [DataMember]
        public List<long> rvId;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call,
        /// so all callers share one HttpWebService and one sBaseUrl.
        /// </summary>
        public static INTConsultWebService GetInstance()
        {
            if (instance == null)
            {
                instance = new INTConsultWebService();
            }
            return instance;
        }

        //获取未读会话列表
        public int GetUnreadMessages(string account, int type, int page, int rows, ref INTSessionList unreadMsges)
        {
            // Posts to getDocUnreadMsg and copies resultObject into unreadMsges. The int returned
            // is the server's resultCode: Convert.ToInt32 turns a null code into 0, and a
            // non-numeric code throws FormatException, which the catch wraps.
            try
            {
                // The base URL is fetched through ConfigHelper before every request rather than
                // once per instance, so each call uses whatever value ConfigHelper returns at that
                // moment.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getDocUnreadMsg";
                UnreadMsgParam param = new UnreadMsgParam();
                param.account = account;
                param.page = page;
                param.rows = rows;
                // -1 means no filter, and param.type stays null. Any other value is sent as its
                // decimal text, e.g. type 3 becomes "3", because the request field is a string.
                if (type != -1)
                {
                    param.type = type.ToString();
                }
                Result<INTSessionList> result = null;
                // PostHttpData fills result by reference. If result is still null afterwards, the
                // next line throws NullReferenceException, and the catch turns it into the wrapped
                // exception.
                web.PostHttpData<UnreadMsgParam, Result<INTSessionList>>(url, param, ref result, 15000);
                // unreadMsges is assigned only after a response object exists; when an exception
                // is thrown first, the caller's variable keeps the value it had before the call.
                unreadMsges = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                // Wrapping replaces the specific exception type with System.Exception, so a caller
                // that needs to tell a FormatException from a NullReferenceException must look at
                // InnerException.
                throw new Exception("调用获取未读会话接口失败", e);
            }
        }

        //获取已结束会话列表
        public int GetEndMessages(string account, int type, int page, int rows, ref INTSessionList endedMsges)
        {
            // Builds the same UnreadMsgParam as GetUnreadMessages, with the same -1 rule for type,
            // but posts it to getEndDocUnreadMsg and hands the page back through endedMsges.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getEndDocUnreadMsg";
                UnreadMsgParam param = new UnreadMsgParam();
                param.account = account;
                param.page = page;
                param.rows = rows;
                if (type != -1)
                {
                    param.type = type.ToString();
                }
                Result<INTSessionList> result = null;
                web.PostHttpData<UnreadMsgParam, Result<INTSessionList>>(url, param, ref result, 15000);
                endedMsges = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取未读会话接口失败", e);
            }
        }

        //获取图文咨询详情
        public int GetConsultQuestion(string account, long busiId, ref INTQuestion unreadMsges)
        {
            // busiId travels as the id field of QuestionParam. The consultation detail is returned
            // through the ref parameter named unreadMsges.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getTextConsultQuestion";
                QuestionParam param = new QuestionParam();
                param.account = account;
                param.id = busiId;
                Result<INTQuestion> result = null;
                // The response type is Result<INTQuestion>, so the question fields, images and
                // token values arrive already deserialized into one object.
                web.PostHttpData<QuestionParam, Result<INTQuestion>>(url, param, ref result, 15000);
                unreadMsges = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询详情接口失败", e);
            }
        }

        //获取图文咨询历史消息
        public int GetConsultHistorys(string account, long busiId, string msgId, int rows, ref List<INTMessage> hisMsges)
        {
            // Sends account, busiId as id, msgId and rows to getTxtConHisRec. None of them is
            // checked here, so an empty msgId or a rows of 0 is sent exactly as given.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getTxtConHisRec";
                HistoryParam param = new HistoryParam();
                param.account = account;
                param.id = busiId;
                param.msgId = msgId;
                param.rows = rows;
                Result<List<INTMessage>> result = null;
                web.PostHttpData<HistoryParam, Result<List<INTMessage>>>(url, param, ref result, 15000);
                // hisMsges receives the server's list as deserialized, which may be null if the
                // response carried no resultObject.
                hisMsges = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询历史消息接口失败", e);
            }
        }

        //关注获取用户回访信息
        public int GetUserRevise(string account, long userId, ref List<UserRvResult> rvResult)
        {
            // Sends account and userId to getUserRevise and returns the visit records as
            // UserRvResult items through rvResult.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getUserRevise";
                UserRvParam param = new UserRvParam();
                param.account = account;
                param.userId = userId;
                Result<List<UserRvResult>> result = null;
                web.PostHttpData<UserRvParam, Result<List<UserRvResult>>>(url, param, ref result, 15000);
                rvResult = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取关注用户回访接口失败", e);
            }
        }

        //图文咨询发送消息
        public int SendINTMessage(long busiId, int type, string account, string content, string tokenId, string appKey,
            string flegId, int timeLong = 0)
        {
            // timeLong defaults to 0 when the caller omits it. All eight arguments are copied into
            // SendMessageParam while its id stays at 0, and the response body is discarded: only
            // resultCode comes back.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "sendDocMessage";
                SendMessageParam param = new SendMessageParam();
                param.account = account;
                param.timeLong = timeLong;
                param.busiId = busiId;
                param.content = content;
                param.type = type;
                param.tokenId = tokenId;
                param.appKey = appKey;
                param.flegId = flegId;
                Result<object> result = null;
                web.PostHttpData<SendMessageParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询发送消息接口失败", e);
            }
        }

        //图文咨询删除消息
        public int DeleteINTMessage(long id, long busiId, string account, string tokenId, string appKey, string flegId)
        {
            // Reuses SendMessageParam for deletion. id names the message to remove, content stays
            // null, timeLong is forced to 0 and type is fixed at 8, whatever the caller's context.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "deleteDocMsg";
                SendMessageParam param = new SendMessageParam();
                param.id = id;
                param.account = account;
                param.timeLong = 0;
                param.busiId = busiId;
                param.type = 8;
                param.tokenId = tokenId;
                param.appKey = appKey;
                param.flegId = flegId;
                Result<object> result = null;
                // As in SendINTMessage, the response is read as Result<object> and nothing but
                // resultCode is used.
                web.PostHttpData<SendMessageParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询发送消息接口失败", e);
            }
        }

        /// <summary>
        /// busiId is sent as id, together with account and the same tokenId, appKey and flegId
        /// triple that the send and delete calls take. Only resultCode is returned.
        /// </summary>
        public int EndINTConsult(long busiId, string account, string tokenId, string appKey, string flegId)
        {
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "endConsult ";
                EndConsultParam param = new EndConsultParam();
                param.tokenId = tokenId;
                param.appKey = appKey;
                param.flegId = flegId;
                param.account = account;
                param.id = busiId;
                Result<object> result = null;
                web.PostHttpData<EndConsultParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询结束接口失败", e);
            }
        }

        //图文咨询回复评价
        public int ReplyEvaluation(long busiId, string replyContent, string account, string tokenId, string appKey, string flegId)
        {
            // replyContent is sent in the reEva field and busiId as id, alongside account and the
            // token triple.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "updateReEva";
                ReplyParam param = new ReplyParam();
                param.id = busiId;
                param.tokenId = tokenId;
                param.appKey = appKey;
                param.flegId = flegId;
                param.reEva = replyContent;
                param.account = account;
                Result<object> result = null;
                web.PostHttpData<ReplyParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取图文咨询回复评价接口失败", e);
            }
        }

        //发起回访
        public int ReVisit(ReVisitParam param, ref int busiId)
        {
            // The caller builds the whole ReVisitParam, and it is posted unchanged to
            // commitConsultQuestion. The response's resultObject is unboxed straight to int. That
            // succeeds only when the deserializer stored a boxed int there; a null or any other
            // boxed type throws, the exception is wrapped, and busiId keeps its previous value.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "commitConsultQuestion";
                Result<object> result = null;
                web.PostHttpData<ReVisitParam, Result<object>>(url, param, ref result, 15000);
                busiId = (int)result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用回访接口失败", e);
            }
        }

        //检测是否有回访
        public int HasReVisit(long id, int type, ref object rtv)
        {
            // Posts id and type to hasReturnVisit. rtv receives the HasReVisitRsp typed only as
            // object, so callers must cast it back, and it is null when the response carried none.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "hasReturnVisit";
                HasReVisitParam param = new HasReVisitParam();
                param.id = id;
                param.type = type;
                Result<HasReVisitRsp> result = null;
                web.PostHttpData<HasReVisitParam, Result<HasReVisitRsp>>(url, param, ref result, 15000);
                rtv = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用是否含有回访接口失败", e);
            }
        }

        //获取回访业务ID
        public int GetReVisitId(string account, long userId, int orignalBusiType, ref object rtv)
        {
            // The account argument is sent as docAccount, next to userId and orignalBusiType.
            // Because the response is read as Result<object>, the runtime type of rtv depends
            // entirely on what the deserializer produced.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getVisitId";
                GetReVisitIdReq param = new GetReVisitIdReq();
                param.docAccount = account;
                param.orignalBusiType = orignalBusiType;
                param.userId = userId;
                Result<object> result = null;
                web.PostHttpData<GetReVisitIdReq, Result<object>>(url, param, ref result, 15000);
                rtv = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取回访ID接口失败", e);
            }
        }

        //检测是否有回访(签约用户)
        public int HasRVFromSignUSer(string account, long busiId, ref object rtv)
        {
            // The busiId argument is written into the request's userId field. The response is read
            // into the same HasReVisitRsp shape that HasReVisit uses and is returned untyped
            // through rtv.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getMyDoctorBusiId";
                HasRVSignUserReq param = new HasRVSignUserReq();
                param.account = account;
                param.userId = busiId;
                Result<HasReVisitRsp> result = null;
                web.PostHttpData<HasRVSignUserReq, Result<HasReVisitRsp>>(url, param, ref result, 15000);
                rtv = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用是否含有回访接口(签约用户)失败", e);
            }
        }

        //上传诊断信息
        public int UploadDiagnose(long busiId, string account, string content)
        {
            // Sends busiId, account and the diagnosis text to uploadDiagnose. Only resultCode is
            // returned.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "uploadDiagnose";
                UploadDiagnoseParam param = new UploadDiagnoseParam();
                param.busiId = busiId;
                param.account = account;
                param.content = content;
                Result<object> result = null;
                web.PostHttpData<UploadDiagnoseParam, Result<object>>(url, param, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用上传诊断信息接口失败", e);
            }
        }

        //添加医生回访计划
        public int AddRVPlan(AddRVPlanReq req)
        {
            // req is posted to addVisitPlan exactly as the caller built it; no field is filled,
            // defaulted or checked here.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "addVisitPlan";
                Result<object> result = null;
                web.PostHttpData<AddRVPlanReq, Result<object>>(url, req, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用添加回访计划接口失败", e);
            }
        }

        //查询医生回访计划
        public int GetRVPlan(getRVPlanReq req, ref getRVPlanRspList list)
        {
            // Posts the caller's paging request to getVisitPlan and returns total plus one page of
            // plans through list.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getVisitPlan";
                Result<getRVPlanRspList> result = null;
                web.PostHttpData<getRVPlanReq, Result<getRVPlanRspList>>(url, req, ref result, 15000);
                list = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用查询回访计划接口失败", e);
            }
        }

        //获取DocConsult推药信息
        public int GetConsultDrugs(long busiId, ref List<RcmdDrugsList> list)
        {
            // Sends busiId as CommonReq.Id to getConsultRcmdDrug and turns the response into
            // RcmdDrugsList objects. This is the only method that post-processes resultObject
            // instead of passing it straight through.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getConsultRcmdDrug";
                CommonReq param = new CommonReq();
                param.Id = busiId;
                // Here resultObject is a list of strings, and each string is itself a JSON
                // document that must be parsed separately.
                Result<List<string>> result = null;
                web.PostHttpData<CommonReq, Result<List<string>>>(url, param, ref result, 15000);
                // When resultObject is null, the ref list is not touched, so the caller sees
                // whatever it passed in.
                if (result.resultObject != null)
                {
                    // A new list replaces the caller's list, so earlier contents are dropped even
                    // if every entry then fails to produce an object.
                    list = new List<RcmdDrugsList>();
                    foreach (string info in result.resultObject)
                    {
                        RcmdDrugsList drugInfo = null;
                        // Entries for which drugInfo remains null are skipped. For example, three
                        // strings where one yields null give a list of two, kept in response
                        // order.
                        JsonHelper.ReadObjectFromStringUtf8<RcmdDrugsList>(info, ref drugInfo);
                        if (drugInfo != null)
                        {
                            list.Add(drugInfo);
                        }
                    }
                }
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取DocConsult推药信息接口失败", e);
            }
        }


        //获取所有日常用语
        public int GetDailyMessages(string account, ref List<DailyMessageVo> list)
        {
            // Sends only the account and returns that account's daily messages through list, which
            // may be null if the response had no resultObject.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "getDailyMessages";
                DailyMessageParam param = new DailyMessageParam();
                param.account = account;
                Result<List<DailyMessageVo>> result = null;
                web.PostHttpData<DailyMessageParam, Result<List<DailyMessageVo>>>(url, param, ref result, 15000);
                list = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用获取日常用语接口失败", e);
            }
        }

        //添加日常用语
        public int AddDailyMessage(DailyMessageVo message)
        {
            // The DailyMessageVo itself is the request body, so id, account, tag and briefWord are
            // sent exactly as the caller set them.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "addDailyMessage";
                Result<object> result = null;
                web.PostHttpData<DailyMessageVo, Result<object>>(url, message, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用添加日常用语接口失败", e);
            }
        }

        //修改日常用语
        public int EditDailyMessage(DailyMessageVo message)
        {
            // Posts the same DailyMessageVo shape to modifyDailyMessage, so the caller must fill
            // the id of the entry being changed along with the new tag and briefWord.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "modifyDailyMessage";
                Result<object> result = null;
                web.PostHttpData<DailyMessageVo, Result<object>>(url, message, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用修改日常用语接口失败", e);
            }
        }

        //删除日常用语
        public int DeleteDailyMessage(DailyMessageVo dailyMessage)
        {
            // Posts the whole DailyMessageVo to deleteDailyMessage, not just its id. Only
            // resultCode is returned.
            try
            {
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "INTConsultUrl");
                string url = sBaseUrl + "deleteDailyMessage";
                Result<object> result = null;
                web.PostHttpData<DailyMessageVo, Result<object>>(url, dailyMessage, ref result, 15000);
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception e)
            {
                throw new Exception("调用修改日常用语接口失败", e);
            }
        }

        #region 请求参数实体

        /// <summary>
        /// Shared by the unread and ended session lists. type is a string that stays null when the
        /// caller passes -1.
        /// </summary>
        [DataContract]
        public class UnreadMsgParam
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public int page { get; set; }
            [DataMember]
            public int rows { get; set; }
            [DataMember]
            public string type { get; set; }
        }

        /// <summary>
        /// Used by GetConsultQuestion; id carries the consultation's busiId.
        /// </summary>
        [DataContract]
        public class QuestionParam
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long id { get; set; }
        }

        /// <summary>
        /// Used by GetConsultHistorys. id carries busiId, and msgId and rows are copied from the
        /// arguments unchanged.
        /// </summary>
        [DataContract]
        public class HistoryParam
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long id { get; set; }
            [DataMember]
            public string msgId { get; set; }
            [DataMember]
            public int rows { get; set; }
        }

        /// <summary>
        /// Serves both SendINTMessage and DeleteINTMessage. Only the delete call sets id, and only
        /// the send call sets content.
        /// </summary>
        [DataContract]
        public class SendMessageParam
        {
            [DataMember]
            public long id { get; set; }
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long busiId { get; set; }
            [DataMember]
            public string content { get; set; }
            [DataMember]
            public int timeLong { get; set; }
            [DataMember]
            public int type { get; set; }
            [DataMember]
            public string tokenId { get; set; }
            [DataMember]
            public string appKey { get; set; }
            [DataMember]
            public string flegId { get; set; }
        }

        /// <summary>
        /// Used by EndINTConsult; id carries the consultation's busiId.
        /// </summary>
        [DataContract]
        public class EndConsultParam
        {
            [DataMember]
            public string tokenId { get; set; }
            [DataMember]
            public string appKey { get; set; }
            [DataMember]
            public string flegId { get; set; }
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long id { get; set; }
        }

        /// <summary>
        /// Used by ReplyEvaluation. reEva carries the reply text and id carries busiId.
        /// </summary>
        [DataContract]
        public class ReplyParam
        {
            [DataMember]
            public long id { get; set; }
            [DataMember]
            public string reEva { get; set; }
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public string tokenId { get; set; }
            [DataMember]
            public string appKey { get; set; }
            [DataMember]
            public string flegId { get; set; }
        }

        /// <summary>
        /// Built entirely by the caller of ReVisit. Unlike most request entities here, userId is a
        /// string and the token field is named userTokenId.
        /// </summary>
        [DataContract]
        public class ReVisitParam
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public string docName { get; set; } //医生姓名
            [DataMember]
            public string hospitalName { get; set; } //医院名称
            /// <summary>
            /// Here hospitalId is an int, while INTQuestion.hospitalId is a string, so copying it
            /// from a question detail needs a conversion.
            /// </summary>
            [DataMember]
            public int hospitalId { get; set; }
            [DataMember]
            public string question { get; set; } //消息内容
            [DataMember]
            public long orignalBusiId { get; set; } //关联的图文或电话业务ID
            [DataMember]
            public string userId { get; set; } //受访用户
            [DataMember]
            public string patientSex { get; set; } //性别
            [DataMember]
            public int orignalBusiType { get; set; } //关联的图文或电话业务类型
            [DataMember]
            public string title { get; set; } //回访主题
            [DataMember]
            public string dpmtName { get; set; } //科室名称
            [DataMember]
            public string userTokenId { get; set; }//用户平台通讯凭证
            [DataMember]
            public string appKey { get; set; }//用户平台appKey
            [DataMember]
            public string flegId { get; set; }//用户平台用户标识
            [DataMember]
            public string docIcon { get; set; }//医生头像
            [DataMember]
            public string icon { get; set; }//用户头像
            [DataMember]
            public string patientName { get; set; }//患者姓名
            [DataMember]
            public string patientAge { get; set; }//年龄
        }

        /// <summary>
        /// Used by HasReVisit, which copies both id and type from its arguments.
        /// </summary>
        [DataContract]
        public class HasReVisitParam
        {
            [DataMember]
            public long id { get; set; }
            [DataMember]
            public int type { get; set; }
        }

        /// <summary>
        /// Used by GetReVisitId; docAccount receives the method's account argument.
        /// </summary>
        [DataContract]
        public class GetReVisitIdReq
        {
            [DataMember]
            public long userId { get; set; }
            [DataMember]
            public string docAccount { get; set; }
            [DataMember]
            public int orignalBusiType { get; set; }
        }

        /// <summary>
        /// Used by HasRVFromSignUSer, where userId is filled from that method's busiId argument.
        /// </summary>
        [DataContract]
        public class HasRVSignUserReq
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long userId { get; set; }
        }

        /// <summary>
        /// Used by UploadDiagnose, which fills all three members from its arguments.
        /// </summary>
        [DataContract]
        public class UploadDiagnoseParam
        {
            [DataMember]
            public long busiId { get; set; }
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public string content { get; set; }
        }

        /// <summary>
        /// Posted unchanged by AddRVPlan. planDate is plain text, so its format is whatever the
        /// server accepts; nothing here parses it.
        /// </summary>
        [DataContract]
        public class AddRVPlanReq
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long userId { get; set; }
            [DataMember]
            public string planDate { get; set; }
            [DataMember]
            public long originBusiId { get; set; }
            [DataMember]
            public int originType { get; set; }
            [DataMember]
            public int type { get; set; }
            [DataMember]
            public int id { get; set; }
        }

        /// <summary>
        /// Posted unchanged by GetRVPlan. page and rows select which slice of the plans comes back.
        /// </summary>
        [DataContract]
        public class getRVPlanReq
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public string planDate { get; set; }
            [DataMember]
            public int rows { get; set; }
            [DataMember]
            public int page { get; set; }
        }

        /// <summary>
        /// Used by GetUserRevise to send account and userId.
        /// </summary>
        [DataContract]
        public class UserRvParam
        {
            [DataMember]
            public string account { get; set; }
            [DataMember]
            public long userId { get; set; }
        }

        /// <summary>
        /// Used by GetDailyMessages; account is its only member.
        /// </summary>
        [DataContract]
        public class DailyMessageParam
        {
            [DataMember]
            public string account { get; set; }
        }

        //公共请求
        [DataContract]
        public class CommonReq
        {
            /// <summary>
            /// Id is capitalized, unlike the members of the other entities, so it is serialized
            /// under the name Id.
            /// </summary>
            [DataMember]
            public long Id { get; set; }
        }

        #endregion 请求参数实体

        #region 响应参数实体

        //返回值对象
        [DataContract]
        public class Result<T>
        {
            /// <summary>
            /// No method in this class returns msg; callers only see resultCode and, where offered,
            /// resultObject.
            /// </summary>
            [DataMember]
            public string msg { get; set; }

            /// <summary>
            /// Kept as a string and converted with Convert.ToInt32 by every method, so a null code
            /// yields 0 and a non-numeric one throws.
            /// </summary>
            [DataMember]
            public string resultCode { get; set; }

            /// <summary>
            /// Typed per call: a concrete entity where the method hands data back, and object where
            /// the body is ignored or returned untyped.
            /// </summary>
            [DataMember]
            public T resultObject { get; set; }
        }

        /// <summary>
        /// Returned by both session-list calls. It uses public fields instead of properties, and
        /// DataMember serializes both the same way.
        /// </summary>
        [DataContract]
        public class INTSessionList
        {
            [DataMember]
            public int total;

            /// <summary>
            /// Holds one page of sessions, sized by the rows value of the request, while total is a
            /// separate count.
            /// </summary>
            [DataMember]
            public List<INTSession> list;
        }

        /// <summary>
        /// One consultation session in the unread or ended list; busiId is the value the detail,
        /// history, send and end calls take.
        /// </summary>
        [DataContract]
        public class INTSession
        {
            [DataMember]
            public long busiId { get; set; }

            [DataMember]
            public string userId { get; set; }

            [DataMember]
            public string lastContent { get; set; }

            [DataMember]
            public string lastTime { get; set; }

            [DataMember]
            public string title { get; set; }

            /// <summary>
            /// Part of the session row as deserialized; the client does not compute or update it.
            /// </summary>
            [DataMember]
            public int unreadCount { get; set; }

            [DataMember]
            public int status { get; set; }

            [DataMember]
            public int orignalBusiType { get; set; }

            [DataMember]
            public long orignalBusiId { get; set; }

            [DataMember]
            public int isReply { get; set; }
        }

        /// <summary>
        /// Returned by GetConsultQuestion. It carries tokenId, appKey and flegId, the same names as
        /// the arguments of SendINTMessage, DeleteINTMessage, EndINTConsult and ReplyEvaluation.
        /// </summary>
        [DataContract]
        public class INTQuestion
        {
            [DataMember]
            public long id { get; set; }

            [DataMember]
            public string patientName { get; set; }

            [DataMember]
            public string patientSex { get; set; }

            [DataMember]
            public string patientAge { get; set; }

            [DataMember]
            public string diseaseName { get; set; }

            [DataMember]
            public string question { get; set; }

            [DataMember]
            public string createDate { get; set; }

            [DataMember]
            public string hospitalName { get; set; }

            /// <summary>
            /// A string here, unlike the int hospitalId in ReVisitParam.
            /// </summary>
            [DataMember]
            public string hospitalId { get; set; }

            [DataMember]
            public string evaluation { get; set; }

            [DataMember]
            public string tokenId { get; set; }

            [DataMember]
            public string appKey { get; set; }

            [DataMember]
            public string custAddr { get; set; }

            [DataMember]
            public double longitude { get; set; }

            [DataMember]
            public double latitude { get; set; }

            [DataMember]
            public string flegId { get; set; }

            [DataMember]
            public int status { get; set; }

            [DataMember]
            public string diagnose { get; set; }

            /// <summary>
            /// The image entries of the consultation as returned by the server; null when the
            /// response has none.
            /// </summary>
            [DataMember]
            public List<string> imgs { get; set; }
        }

        /// <summary>
        /// Item type of the list returned by GetConsultHistorys.
        /// </summary>
        [DataContract]
        public class INTMessage
        {
            [DataMember]
            public long id { get; set; }

            [DataMember]
            public string account { get; set; }

            [DataMember]
            public string content { get; set; }

            [DataMember]
            public int type { get; set; }

            [DataMember]
            public int sendType { get; set; }

            [DataMember]
            public string sendTime { get; set; }

            /// <summary>
            /// An int flag as sent by the server; this class passes it through without interpreting
            /// it.
            /// </summary>
            [DataMember]
            public int isDeleted { get; set; }
        }

        /// <summary>
        /// Uses public fields. HasReVisit and HasRVFromSignUSer both return it, typed as object.
        /// </summary>
        [DataContract]
        public class HasReVisitRsp
        {
            [DataMember]
            public int id;

            [DataMember]
            public int status;
        }

        /// <summary>
        /// One visit plan in the page returned by GetRVPlan.
        /// </summary>
        [DataContract]
        public class getRVPlanRsp
        {
            [DataMember]
            public long originBusiId { get; set; }
            [DataMember]
            public int originType { get; set; }
            [DataMember]
            public long userId { get; set; }
            [DataMember]
            public string createTime { get; set; }
            [DataMember]
            public string planTime { get; set; }
            [DataMember]
            public int id { get; set; }
        }
        /// <summary>
        /// Returned by GetRVPlan: total alongside one page of plans in list.
        /// </summary>
        [DataContract]
        public class getRVPlanRspList
        {
            [DataMember]
            public int total { get; set; }
            [DataMember]
            public List<getRVPlanRsp> list { get; set; }
        }

        /// <summary>
        /// Item type of the list returned by GetUserRevise.
        /// </summary>
        [DataContract]
        public class UserRvResult
        {
            ///备注 
            [DataMember]
            public long id { get; set; }
            /// 源业务类型(201表示图文咨询，203表示电话咨询） 
            [DataMember]
            public int orignalBusiType { get; set; }
            /// 源业务ID，如图文咨询模块对应的咨询ID 
            [DataMember]
            public long orignalBusiId { get; set; }
            /// 用户回访状态（1.未完成 2.已完成） 
            [DataMember]
            public int status { get; set; }
        }

        /// <summary>
        /// 消息推药接口返回实体
        /// </summary>
        [DataContract]
        public class RcmdDrug
        {
            /// <summary>
            /// 药品通用名称
            /// </summary>
            [DataMember]
            public string cnName { get; set; }
            /// <summary>
            /// 商品id
            /// </summary>
            [DataMember]
            public int id { get; set; }
            /// <summary>
            /// 是否OTC  0-otc  1-处方药 
            /// </summary>
            [DataMember]
            public int otc { get; set; }
        }

        /// <summary>
        /// Never received directly from the response: GetConsultDrugs parses each one from a JSON
        /// string in resultObject.
        /// </summary>
        [DataContract]
        public class RcmdDrugsList
        {
            /// <summary>
            /// 药品列表
            /// </summary>
            [DataMember]
            public List<RcmdDrug> drugInfos { get; set; }
            /// <summary>
            /// 药店ID
            /// </summary>
            [DataMember]
            public int storeId { get; set; }
        }

        /// <summary>
        /// Used both as the request body for the add, modify and delete daily-message calls and as
        /// the item type of GetDailyMessages.
        /// </summary>
        [DataContract]
        public class DailyMessageVo
        {
            /// <summary>
            /// ID
            /// </summary>
            [DataMember]
            public long id { get; set; }

            /// <summary>
            /// 账户
            /// </summary>
            [DataMember]
            public string account { get; set; }

            /// <summary>
            /// 标签
            /// </summary>
            [DataMember]
            public string tag { get; set; }

            /// <summary>
            /// 话术
            /// </summary>
            [DataMember]
            public string briefWord { get; set; }
        }

        ///PC端日志实体
        public class PcLogVo
        {
            //// <summary>
            ///用户ID（非登陆必传 USERID|0）
            /// </summary>
            [DataMember]
            public string UserId { get; set; }

            /// <summary>
            /// 用户类型 （0.非登录用户 1.登录用户必传）
            /// </summary>
            [DataMember]
            public int UserType { get; set; }
            /// <summary>
            /// 请求类型（0.语音接口 1.图文接口）
            /// </summary>
            [DataMember]
            public int RequestType { get; set; }
            /// <summary>
            /// 请求排队（0.请求接口回应模块 1.其他请求接口:首页、会话列表、他人主页、搜搜医生页面等、医学白板、二维码生成（间隔不低于1秒））
            /// </summary>
            [DataMember]
            public int RequestQueued { set; get; }
            /// <summary>
            /// 会话结束类型 1.过期异常结束 2.主动关闭
            /// </summary>
            [DataMember]
            public int EndType { set; get; }
            /// <summary>
            /// 请求医生ID (0.非登录用户类型下发起空指针问诊，没有请求医生ID)
            /// </summary>
            [DataMember]
            public string RequestDoctorId { get; set; }
            /// <summary>
            /// 医生ID
            /// </summary>
            [DataMember]
            public string DoctorId { get; set; }
            /// <summary>
            /// 用户登陆的时间  （既通知人工分配给他的时间）
            /// </summary>
            [DataMember]
            public long LoginTime { get; set; }
            /// <summary>
            /// 用户结束的时间  （过期结束不撤销会话 或 用户发起撤销 算结束）
            /// </summary>
            [DataMember]
            public long EndTime { get; set; }
            /// <summary>
            /// 用户匹配到医生的时间  （用户分配成功或者 生成CT甚至调用chatcoin_sid 的时间）
            /// </summary>
            [DataMember]
            public long MatchTime { get; set; }
            /// <summary>
            /// 用户回呼客户端的时间 （医生发来消息的时间）
            /// </summary>
            [DataMember]
            public long RecvTime { get; set; }
            /// <summary>
            /// 业务ID
            /// </summary>
            [DataMember]
            public string BusiId { get; set; }
        }

        #endregion 响应参数实体
    }
}
