/*
 * Wraps the pharmacist client's calls to a remote service. Each call is one HTTP post, covering
 * schedules, appointment and consult lists, drug and store data, account actions, signing, income
 * queries and audit tasks. Every method follows the same path: write a log line, assign the shared
 * sBaseUrl field from the AppmUrl entry in NetConfig.xml, append an endpoint path, and fill a
 * request object, usually stamped with the shared tokenId. It then posts that object through the
 * shared web helper with a timeout value of 15000, copies the reply's payload into a ref argument,
 * and returns the reply's resultCode as an int. The returned int is the status callers must check,
 * because the ref argument carries whatever payload the reply held. Any exception raised on the
 * way is caught and thrown again, so failures reach the caller as exceptions rather than as codes.
 */
using System;
using System.Collections.Generic;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using RALTEVEX.Domain;

namespace BusinessModule.WebService
{
    public partial class APPMWebService
    {
        /// <summary>
        /// 获取排班信息
        /// </summary>
        /// <param name="checkDate">查看日期</param>
        /// <returns></returns>
        public int GetScheduleList(string checkDate, ref List<RALTEVEX.Domain.WebService.Schedule> schedules)
        {
            // The date string goes out unchanged as scheduleTime, with no parsing or format check,
            // so the server alone decides how to read it. On return, schedules is replaced by
            // whatever resultObject holds, including null, even when the status code is nonzero.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetScheduleList");
                // sBaseUrl is a field shared by every call in the class and is overwritten here on
                // each call. The endpoint is joined by plain string concatenation, so the
                // configured AppmUrl must already end with whatever separator the endpoint path
                // needs. Otherwise "phar!getScheduleList.ft" is glued onto the last segment of the
                // base.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getScheduleList.ft";
                GetScheduleParam param = new GetScheduleParam();
                param.tokenId = tokenId;
                param.scheduleTime = checkDate;
                Result<List<Schedule>> response = null;
                // The reply is deserialized into response through the ref argument. If the helper
                // leaves it null, reading resultObject on the next line raises a
                // NullReferenceException, which the catch passes on.
                web.PostHttpData2<GetScheduleParam, Result<List<Schedule>>>(url, param, ref response, 15000);
                schedules = response.resultObject;
                // Convert.ToInt32 turns the code into the return value. "0" gives 0 and "-1" gives
                // -1, a null code gives 0, and a non-numeric code throws FormatException. A reply
                // that omits resultCode therefore returns the same value as code "0".
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                // Rethrowing means this method never returns a code for a failure of its own.
                // Network, deserialization and conversion errors all arrive at the caller as
                // exceptions.
                throw ex;
            }
        }

        /// <summary>
        /// 新增或更新排班
        /// </summary>
        /// <param name="account">医生code</param>
        /// <param name="schedules">排班信息</param>
        /// <returns></returns>
        public int AddOrUpdateSchedule(string account, List<RALTEVEX.Domain.WebService.Schedule> schedules)
        {
            // Sends the doctor account as docAcct together with the whole schedules list in one
            // request, so one status code covers the entire batch. The list is passed as given; an
            // empty or null list is not filtered here.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm AddOrUpdateSchedule");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!addOrUpdateSche.ft";

                AddScheduleParam param = new AddScheduleParam();
                param.tokenId = tokenId;
                param.docAcct = account;
                param.schedules = schedules;
                Result<object> response = null;
                // The reply payload is typed as object and never read. Only resultCode matters to
                // this method.
                web.PostHttpData2<AddScheduleParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取预约列表
        /// </summary>
        /// <param name="endtime">截至时间</param>
        /// <param name="types">预约类型 “10”或"10,20"</param>
        /// <param name="page">当前分页</param>
        /// <param name="rows">每页条数</param>
        /// <param name="apptlist">预约及问诊截图记录</param>
        /// <returns></returns>
        public int GetAppointmentList(string endtime, string types, int sourceType, int page, int rows, ref ApptOrderList apptlist)
        {
            // types is a comma-separated string passed unchanged, for example "10" or "10,20".
            // This request fills endTime and sourceType but leaves startTime at its default on
            // GetApptListParam. GetRealConsultList below uses the same request type and does the
            // opposite.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetAppointmentList");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getApptConsultList.ft";
                GetApptListParam param = new GetApptListParam();
                param.tokenId = tokenId;
                param.types = types;
                param.endTime = endtime;
                param.sourceType = sourceType;
                // page and rows go to the server unchecked, so zero or negative values are sent as
                // they are and the server decides how to page.
                param.page = page;
                param.rows = rows;
                Result<ApptOrderList> response = null;
                web.PostHttpData2<GetApptListParam, Result<ApptOrderList>>(url, param, ref response, 15000);
                // apptlist is replaced by the reply's payload, which holds both appointment and
                // consult screenshot records according to the parameter description.
                apptlist = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取问诊截图
        /// </summary>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <param name="types"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="apptlist"></param>
        /// <returns></returns>
        public int GetRealConsultList(string starttime, string endtime, string types, int page, int rows, ref ApptOrderList apptlist)
        {
            // Shares GetApptListParam with GetAppointmentList but sets startTime and leaves
            // sourceType unset. The two endpoints therefore receive the same field layout with
            // different fields filled. The time strings are sent unparsed.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetRealConsultList");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getRealConsultList.ft";
                GetApptListParam param = new GetApptListParam();
                param.tokenId = tokenId;
                param.types = types;
                param.startTime = starttime;
                param.endTime = endtime;
                param.page = page;
                param.rows = rows;
                Result<ApptOrderList> response = null;
                web.PostHttpData2<GetApptListParam, Result<ApptOrderList>>(url, param, ref response, 15000);
                // The result is written into apptlist even on a nonzero code, so callers should
                // test the return value before trusting the list.
                apptlist = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询药师指纹
        /// </summary>
        /// <param name="account"></param>
        /// <param name="fingers"></param>
        /// <returns></returns>
        public int GetPharFingers(string account, ref List<FingerVO> fingers)
        {
            // Asks for the fingerprint records stored under the given account and hands them back
            // through fingers.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetPharFingers");
                sBaseUrl = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getPharFingerprintInfo.ft";
                GetFingerParam param = new GetFingerParam();
                param.tokenId = tokenId;
                param.account = account;
                Result<List<FingerVO>> response = null;
                // Unlike every other call in this class, this one posts through web.PostHttpData
                // rather than PostHttpData2. It passes the same arguments and the same 15000
                // timeout value.
                web.PostHttpData<GetFingerParam, Result<List<FingerVO>>>(url, param, ref response, 15000);
                fingers = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取推荐药品
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="partnerlist"></param>
        /// <returns></returns>
        public int GetDrugPartners(string keyword, int page, int rows, ref DrugPartnerList partnerlist)
        {
            // Searches recommended drugs by keyword with paging. keyword, page and rows are sent
            // unchecked, so an empty keyword reaches the server unchanged.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetDrugPartners");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!queryDrugPartner.ft";
                GetDrugPartnerParam param = new GetDrugPartnerParam();
                param.tokenId = tokenId;
                param.keyword = keyword;
                param.page = page;
                param.rows = rows;
                Result<DrugPartnerList> response = null;
                web.PostHttpData2<GetDrugPartnerParam, Result<DrugPartnerList>>(url, param, ref response, 15000);
                // partnerlist is replaced by the reply payload, which may be null when the server
                // returns no list.
                partnerlist = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 推荐药品
        /// </summary>
        /// <returns></returns>
        public int AddDrugPartners(long busiId, long storeId, long chainId, List<DrugPartner> matchs)
        {
            // Attaches the matched drug list to one business, identified by busiId, storeId and
            // chainId, in a single request. The method parameter matchs maps onto the request
            // field matches.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm AddDrugPartners");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!addDrugPartner.ft";
                AddDrugPartnerParam param = new AddDrugPartnerParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.storeId = storeId;
                param.chainId = chainId;
                param.matches = matchs;
                Result<object> response = null;
                web.PostHttpData2<AddDrugPartnerParam, Result<object>>(url, param, ref response, 15000);
                // The reply payload is ignored; success or failure is read only from the returned
                // code.
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="account"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public int UpdatePassword(string account, string oldPassword, string newPassword)
        {
            // The request identifies the user by account alone, and this method sets no tokenId,
            // unlike most calls here. Both passwords go into the request object exactly as passed;
            // this method applies no hashing or encoding to them.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm UpdatePassword");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!updatePassword.ft";
                UpdatePassParam param = new UpdatePassParam();
                param.account = account;
                param.oldPassword = oldPassword;
                param.newPassword = newPassword;
                Result<object> response = null;
                web.PostHttpData2<UpdatePassParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取待分析报告
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int GetUnAnalyzedReports(string account, int page, int rows, ref DYReportList reportlist)
        {
            // Fetches a page of reports still waiting for analysis for the given account. The
            // account goes into the request alongside the session token.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetUnAnalyzedReports");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getNotAnalyzesReport.ft";
                GetDYReportParam param = new GetDYReportParam();
                param.tokenId = tokenId;
                param.account = account;
                param.page = page;
                param.rows = rows;
                Result<DYReportList> response = null;
                web.PostHttpData2<GetDYReportParam, Result<DYReportList>>(url, param, ref response, 15000);
                // reportlist receives the reply payload whatever the code. A nonzero return with a
                // stale or null list is possible, so check the code first.
                reportlist = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取联合用药报告提醒
        /// </summary>
        /// <param name="types"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="signBusilist"></param>
        /// <returns></returns>
        public int GetBusiSignList(string types, int page, int rows, ref HistoryBusinessList signBusilist)
        {
            // types is again a string passed unchanged to the server. page and rows control paging
            // with no local range check.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetBusiSignList");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getBusiSignList.ft";
                SignBusiParam param = new SignBusiParam();
                param.tokenId = tokenId;
                param.types = types;
                param.page = page;
                param.rows = rows;
                Result<HistoryBusinessList> response = null;
                web.PostHttpData2<SignBusiParam, Result<HistoryBusinessList>>(url, param, ref response, 15000);
                signBusilist = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 申请签名
        /// </summary>
        /// <param name="busiIds"></param>
        /// <returns></returns>
        public int ApplyForSign(List<long> busiIds)
        {
            // All busiIds are submitted for signing in one request, so the single returned code
            // covers the whole list. An empty list is still sent.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm ApplyForSign");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!submitBusiSign.ft";
                ApplyForSignParam param = new ApplyForSignParam();
                param.tokenId = tokenId;
                param.busiIds = busiIds;
                Result<object> response = null;
                web.PostHttpData2<ApplyForSignParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 检查特殊年龄段
        /// </summary>
        /// <param name="storeId"></param>
        /// <returns></returns>
        public int GetAgeCondition(long storeId, ref AgeCondition ageConditon)
        {
            // Asks the server for the age condition that applies to one store. The answer comes
            // back in ageConditon, which is replaced even when the call reports an error.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetAgeCondition");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!checkAgeCondition.ft";
                GetAgeConditionParam param = new GetAgeConditionParam();
                param.tokenId = tokenId;
                param.storeId = storeId;
                Result<AgeCondition> response = null;
                web.PostHttpData2<GetAgeConditionParam, Result<AgeCondition>>(url, param, ref response, 15000);
                ageConditon = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存黑名单
        /// </summary>
        /// <param name="userFlag">01手机号，02身份证号，03姓名 以逗号分隔</param>
        /// <returns></returns>
        public int SaveBlackList(string userFlag)
        {
            // userFlag is sent as regFlag and, per the parameter note, holds comma-separated flag
            // codes, for example "01,02". Log entries from this call carry the text "Call Appm
            // UpdatePassword", so search the log by that text rather than the method name.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm UpdatePassword");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!saveBlackList.ft";
                SaveBlackListParam param = new SaveBlackListParam();
                param.tokenId = tokenId;
                param.regFlag = userFlag;
                Result<object> response = null;
                web.PostHttpData2<SaveBlackListParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取受限药品列表
        /// </summary>
        /// <param name="restrictedDrugs"></param>
        /// <returns></returns>
        public int GetDrugLimitNumber(ref List<RestrictedDrug> restrictedDrugs)
        {
            // The log text here is "Call Appm queryRestrictedDrugList" rather than the method
            // name.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm queryRestrictedDrugList");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // This endpoint sits under "drug!" rather than "phar!" and has no ".ft" suffix.
                // The path must be kept as written when the base URL or naming changes.
                string url = sBaseUrl + "drug!queryRestrictedDrugList";
                // NoneParam carries only the session token; the restricted list is chosen by the
                // server from that token alone.
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;
                Result<List<RestrictedDrug>> response = null;
                web.PostHttpData2<NoneParam, Result<List<RestrictedDrug>>>(url, param, ref response, 15000);
                restrictedDrugs = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 上传药师操作日志
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int SavePcBusiLog(PcBusiLogParam param)
        {
            // The caller builds the whole log request; this method only stamps tokenId onto it.
            // The caller's own object is therefore modified, and a null param throws at that
            // assignment before any request is sent.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm SavePcBusiLog");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // As with several endpoints below, the path has no ".ft" suffix.
                string url = sBaseUrl + "phar!savePcBusiLog";
                param.tokenId = tokenId;
                Result<object> response = null;
                web.PostHttpData2<PcBusiLogParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 新增第三方业务
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="orderId"></param>
        /// <param name="chainId"></param>
        /// <param name="storeId"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public int AddThirdBusiness(long busiId, string orderId, long chainId, long storeId, string source)
        {
            // Registers a business from an outside source by sending the local busiId together
            // with the outside orderId, the chain and store ids, and a source string. All values
            // pass through unchecked.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm AddThirdBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!addThirdBusiness";
                ThirdBusinessParam param = new ThirdBusinessParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.orderId = orderId;
                param.chainId = chainId;
                param.storeId = storeId;
                param.source = source;

                Result<object> response = null;
                web.PostHttpData2<ThirdBusinessParam, Result<object>>(url, param, ref response, 15000);
                // Only the status code is returned; any payload in the reply is ignored.
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新优惠券状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int UpdateWxCoupon(WxCouponParam param)
        {
            // Works like SavePcBusiLog: the caller's coupon object gets tokenId written into it
            // and is then posted as is, so a null param fails before the request.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm UpdateWxCoupon");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!updateWxCoupon";
                param.tokenId = tokenId;

                Result<object> response = null;
                web.PostHttpData2<WxCouponParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 绑定咨询单
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="flowId"></param>
        /// <returns></returns>
        public int BindSBBusi(long busiId, string flowId)
        {
            // Logs busiId and flowId before the call and, unlike most methods here, logs the raw
            // resultCode and msg after it. The reply is therefore visible in the log even if the
            // later conversion to int throws.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("Call Appm BindSBBusi busiId:{0}, flowId:{1}", busiId, flowId));
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!bindSdybBusi";
                SBBusiParam param = new SBBusiParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.flowId = flowId;

                Result<object> response = null;
                web.PostHttpData2<SBBusiParam, Result<object>>(url, param, ref response, 15000);
                // If the helper left response null, this log line throws before the return, and
                // the catch passes the NullReferenceException on.
                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("Call Appm BindSBBusi response.resultCode:{0}, response.msg:{1}", response.resultCode, response.msg));
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取预计收入
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="incomeInfo"></param>
        /// <returns></returns>
        public int GetCurrentMonthExpectedIncome(string startTime, string endTime, ref IncomeSumaryInfo incomeInfo)
        {
            // The two time arguments map onto startDate and endDate in the request. The pharmacist
            // account is not a parameter; it is read from the DoctorDmn singleton.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetCurrentMonthExpectedIncome");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getCurrentMonthExpectedIncome.ft";
                IncomeParam param = new IncomeParam();
                param.tokenId = tokenId;
                param.startDate = startTime;
                param.endDate = endTime;
                // The null-conditional access means that with no DoctorDmn instance pharAcct is
                // sent as null rather than throwing. The request still goes out in that case.
                param.pharAcct = RALTEVEX.Domain.DoctorDmn.Instance?.account;
                Result<IncomeSumaryInfo> response = null;
                web.PostHttpData2<IncomeParam, Result<IncomeSumaryInfo>>(url, param, ref response, 15000);
                // incomeInfo is replaced by the reply payload, which can be null when the call
                // fails on the server side.
                incomeInfo = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过补贴类型查询服务流水列表
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="presType"></param>
        /// <param name="busies"></param>
        /// <returns></returns>
        public int GetPCHistoryBusinessListByPresType(string startTime, string endTime, int page, int rows, int presType, ref HistoryBusinessList busies)
        {
            // Lists service records filtered by presType. The account comes from DoctorDmn as in
            // GetCurrentMonthExpectedIncome, and deductType on the shared HistoryBusiParam is left
            // unset. Log entries from this call read "Call Appm GetCurrentMonthExpectedIncome".
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetCurrentMonthExpectedIncome");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getPCHistoryBusinessListByPresType.ft";
                HistoryBusiParam param = new HistoryBusiParam();
                param.tokenId = tokenId;
                param.pharAcct = RALTEVEX.Domain.DoctorDmn.Instance?.account;
                param.startTime = startTime;
                param.endTime = endTime;
                param.presType = presType;
                param.page = page;
                param.rows = rows;
                Result<HistoryBusinessList> response = null;
                web.PostHttpData2<HistoryBusiParam, Result<HistoryBusinessList>>(url, param, ref response, 15000);
                // busies is overwritten with whatever page the server returned, so a nonzero code
                // can come with a null list.
                busies = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same request shape and account lookup as GetPCHistoryBusinessListByPresType, but it sets
        /// deductType and leaves presType unset, and it posts to its own endpoint. It also logs
        /// under the "GetCurrentMonthExpectedIncome" text.
        /// </summary>
        public int GetPCHistoryBusinessListByDeductType(string startTime, string endTime, int page, int rows, int deductType, ref HistoryBusinessList busies)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetCurrentMonthExpectedIncome");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getPCHistoryBusinessListByDeductType.ft";
                HistoryBusiParam param = new HistoryBusiParam();
                param.tokenId = tokenId;
                param.pharAcct = RALTEVEX.Domain.DoctorDmn.Instance?.account;
                param.startTime = startTime;
                param.endTime = endTime;
                param.deductType = deductType;
                param.page = page;
                param.rows = rows;
                Result<HistoryBusinessList> response = null;
                web.PostHttpData2<HistoryBusiParam, Result<HistoryBusinessList>>(url, param, ref response, 15000);
                busies = response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取门店设置
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="configs"></param>
        /// <returns></returns>
        public int GetStoreConfig(long storeId, ref List<StoreConfigRsp> configs)
        {
            // Reads the settings list for one store. Unlike the other calls, it accepts the list
            // from either of two fields in the reply.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetStoreConfig");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getStoreConfig.ft";
                StoreConfigParam param = new StoreConfigParam();
                param.tokenId = tokenId;
                param.storeId = storeId;
                Result<List<StoreConfigRsp>> response = null;
                web.PostHttpData2<StoreConfigParam, Result<List<StoreConfigRsp>>>(url, param, ref response, 15000);
                // Prefers resultObject and falls back to result when resultObject is null. For
                // example, a reply with resultObject null and result holding three entries yields
                // those three entries. When both are null, configs ends up null.
                configs = response.resultObject == null ? response.result : response.resultObject;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存申诉
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="content"></param>
        /// <param name="pharAcct"></param>
        /// <param name="pharName"></param>
        /// <returns></returns>
        public int SavePresAppeal(long busiId, string content, string pharAcct, string pharName)
        {
            // The pharmacist account and name are taken from the arguments, not from DoctorDmn,
            // and are sent as pharmAccount and pharmName. Log entries from this call read "Call
            // Appm UpdateWxCoupon".
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm UpdateWxCoupon");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!savePresAppeal";
                SaveAppealParam param = new SaveAppealParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.content = content;
                param.pharmAccount = pharAcct;
                param.pharmName = pharName;

                Result<object> response = null;
                web.PostHttpData2<SaveAppealParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 绑定服务单
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="strPhone"></param>
        /// <returns></returns>
        public int BindBusinessByPhone(long busiId, string strPhone)
        {
            // Binds one business to a phone number. The phone string is sent unchanged, with no
            // format check here.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm BindBusinessByPhone");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!bindBusinessByPhone";
                BusiPhoneReq param = new BusiPhoneReq();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.phone = strPhone;

                Result<object> response = null;
                web.PostHttpData2<BusiPhoneReq, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends only the phone number as mobile, with no tokenId, and returns the link through
        /// url. url is written only when resultCode is exactly "0"; on any other code it keeps the
        /// caller's value. On "0", the as-cast gives null if result is not a string, so a success
        /// code can still leave url null.
        /// </summary>
        public int GetYouYunOpenUrl(string strPhone,ref string url)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetYouYunOpenUrl");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string turl = sBaseUrl + "phar!getYouYunOpenUrl";
                AiKangReportReq param = new AiKangReportReq();
                param.mobile = strPhone;

                Result<object> response = null;
                web.PostHttpData2<AiKangReportReq, Result<object>>(turl, param, ref response, 15000);
                if (response.resultCode == "0")
                {
                    url = response.result as string;
                }
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 分配审方任务
        /// </summary>
        /// <returns></returns>
        public int AllocateAuditBusiness(ref long busiId, ref string storeId, ref string presUrl, ref string code, ref string storeName)
        {
            // Asks the server to hand out the next audit task. No input besides the token is sent,
            // and the five ref arguments carry back the task's fields.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm allocateAuditBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string turl = sBaseUrl + "phar!allocateAuditBusiness";
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;
                Result<AuditBusinessRsp> response = null;
                web.PostHttpData2<NoneParam, Result<AuditBusinessRsp>>(turl, param, ref response, 15000);
                // The five outputs are assigned together and only when the code is "0" and a
                // payload exists. A reply of code "0" with a null resultObject returns 0 yet
                // leaves all five ref values exactly as the caller passed them. Callers should
                // therefore initialise them and treat an unchanged busiId as no task.
                if (response.resultCode == "0" && response.resultObject != null)
                {
                    busiId = response.resultObject.busiId;
                    storeId = response.resultObject.storeId;
                    presUrl = response.resultObject.presUrl;
                    code = response.resultObject.code;
                    storeName = response.resultObject.storeName;
                }
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 结束审方任务
        /// </summary>
        /// <param name="busiId"></param>
        /// <returns></returns>
        public int ExpendAuditBusiness(long busiId)
        {
            // Ends one audit task by id, such as the busiId that AllocateAuditBusiness handed
            // back. Only the status code is returned.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm ExpendAuditBusiness");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!expendAuditBusiness";
                PcEndBusinessParam param = new PcEndBusinessParam();
                param.tokenId = tokenId;
                param.busiId = busiId;

                Result<object> response = null;
                web.PostHttpData2<PcEndBusinessParam, Result<object>>(url, param, ref response, 15000);
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the server's time as a raw string through serverTime, taken from result rather
        /// than resultObject. Nothing here parses it; a reply without result sets serverTime to
        /// null.
        /// </summary>
        public int GetServerTime(ref string serverTime)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetServerTime");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getServerTime";
                NoneParam param = new NoneParam();
                param.tokenId = tokenId;
                Result<string> response = null;
                web.PostHttpData2<NoneParam, Result<string>>(url, param, ref response, 15000);
                serverTime = response.result;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches the tip text for one store's region and, like GetServerTime, reads it from
        /// result. strTips is overwritten even on a nonzero code, and null when the reply has no
        /// text.
        /// </summary>
        public int GetRegionTips(long storeId,ref string strTips)
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("Call Appm GetRegionTips");
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                string url = sBaseUrl + "phar!getRegionTips";
                GetRegionTipParam param = new GetRegionTipParam();
                param.tokenId = tokenId;
                param.storeId = storeId;
                Result<string> response = null;
                web.PostHttpData2<GetRegionTipParam, Result<string>>(url, param, ref response, 15000);
                strTips = response.result;
                return Convert.ToInt32(response.resultCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
