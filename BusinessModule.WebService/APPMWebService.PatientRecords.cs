/*
 * Calls one APPM service endpoint per method and returns the service's result code as an int. Each
 * method logs the call, reads the base URL from NetConfig.xml under the key AppmUrl into the
 * shared field sBaseUrl, and appends a fixed endpoint path. It then fills a request object,
 * usually with the shared tokenId, and posts it through the shared web helper with a timeout
 * argument of 15000. The response is deserialized into a Result<T>; query methods also hand back
 * its resultObject through a ref or out parameter. Any failure is rethrown as a new Exception with
 * a message prefix and the caught exception as its inner exception.
 */
using System;
using System.Collections.Generic;
using Common.Tools;
using RALTEVEX.Domain.WebService;

namespace BusinessModule.WebService
{
    /// <summary>
    /// App管理
    /// </summary>
    public partial class APPMWebService
    {
        /// <summary>
        /// 上传药师建议
        /// </summary>
        public int UploadPcBusiAdvice(long busiId, String pharmAdvice)
        {
            // Posts busiId and the advice text to updatePcBusiAdvice.ft and returns only the
            // service's result code. The catch below wraps every failure, so callers see a single
            // exception type whatever went wrong inside.
            try
            {
                // The call is logged through the shared CommandLog instance before any network
                // work, so a call that later fails still leaves a trace.
                CommandLog.GetLog().WriteLog("Call Appm UploadPcBusiAdvice");

                // The base URL is read again on every call and stored in an instance field that
                // every method here shares, so the last read wins. The endpoint path is appended
                // with no separator, so the configured value must already end with one.
                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                // The exclamation mark is literal text in the path. The methods in this class
                // differ mainly in this path and in the request type they fill.
                String requestUrl = sBaseUrl + "phar!updatePcBusiAdvice.ft";

                BusiAdviceParam param = new BusiAdviceParam();
                // tokenId is an instance field that every method reads. Whatever value it holds at
                // call time is sent as-is, so it has to be set before calling.
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.pharmAdvice = pharmAdvice;

                Result<object> result = null;
                // result starts as null and is filled through ref by PostHttpData, with 15000
                // passed as the timeout argument. If the helper leaves result null, the next line
                // throws NullReferenceException, which the catch wraps like any other failure.
                web.PostHttpData(requestUrl, param, ref result, 15000);

                // A null resultCode converts to 0. A non-numeric string throws FormatException,
                // which the catch also wraps.
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                // The new exception keeps ex as its InnerException, so the first stack trace
                // survives beneath the prefixed message.
                throw new Exception("调用上传业务建议接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传药师建议
        /// </summary>
        public int UploadPcBusiAdviceSafe(long busiId, String pharmAdvice)
        {
            // Builds the same request as UploadPcBusiAdvice but posts it to
            // updatePcBusiAdviceSafe. That path is used exactly as written, without the .ft suffix
            // the other endpoint carries.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadPcBusiAdvice");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updatePcBusiAdviceSafe";

                BusiAdviceParam param = new BusiAdviceParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.pharmAdvice = pharmAdvice;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务建议接口失败，" + ex.Message, ex);
            }
        }

        public int UploadBusiSympton(long busiId, String syptmFlag, String symptom)
        {
            // Sends the symptom flag and symptom text for one business record to
            // updateBusiSymptom.ft. Both strings are forwarded without any check.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadBusiSympton");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updateBusiSymptom.ft";

                BusiSymptonParam param = new BusiSymptonParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.syptmFlag = syptmFlag;
                param.symptom = symptom;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("上传业务症状失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 更新业务用户信息
        /// </summary>
        public int UploadBusiUserInfo(long busiId, String custName, String custSex, String custAge, int monthAge, double custWeight)
        {
            // Updates the customer profile for busiId through updateBusiUserInfo.ft. Only the
            // basic profile fields of PcBusiUserParam are filled here; phone, isOwner, type and
            // limitPass stay unset, unlike in UploadPcBusiUserInfo, which uses the same request
            // type.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadBusiUserInfo");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updateBusiUserInfo.ft";

                PcBusiUserParam param = new PcBusiUserParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.custName = custName;
                param.custSex = custSex;
                // custAge is a string and monthAge is a separate int, so an age text and a month
                // count travel together in one request.
                param.custAge = custAge;
                param.monthAge = monthAge;
                // The caller's custWeight is sent under the property name weight.
                param.weight = custWeight;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务症状接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传PC客户端更新的业务用户数据
        /// </summary>
        public int UploadPcBusiUserInfo(long busiId, String custName, String custSex, String custAge, int monthAge, double custWeight, String userPhone,int isOwner,int type,int limitPass)
        {
            // Works like UploadBusiUserInfo but posts to updatePCBusiUserInfo.ft and also fills
            // phone, isOwner, type and limitPass.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadPcBusiUserInfo");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updatePCBusiUserInfo.ft";

                PcBusiUserParam param = new PcBusiUserParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.custName = custName;
                param.custSex = custSex;
                param.custAge = custAge;
                param.monthAge = monthAge;
                param.weight = custWeight;
                // userPhone is sent as phone. isOwner, type and limitPass are plain ints passed
                // through without any range check.
                param.phone = userPhone;
                param.isOwner = isOwner;
                param.type = type;
                param.limitPass = limitPass;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务症状接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传PC客户端不允许通过的情况
        /// </summary>
        public int UploadPcBusiUserInfoSafe(long busiId, String custName, String custSex, String custAge, int monthAge, double custWeight, String userPhone, int isOwner, int type, int limitPass)
        {
            // Builds a request identical to UploadPcBusiUserInfo but posts it to
            // updatePCBusiUserInfoSafe, again without a .ft suffix.
            try
            {
                // Unlike the other log lines, this one formats the isOwner value into the message,
                // so the flag can be read from the log.
                CommandLog.GetLog().WriteLog(string.Format("Call Appm UploadPcBusiUserInfoSafe isOwner:{0}", isOwner));

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updatePCBusiUserInfoSafe";

                PcBusiUserParam param = new PcBusiUserParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.custName = custName;
                param.custSex = custSex;
                param.custAge = custAge;
                param.monthAge = monthAge;
                param.weight = custWeight;
                param.phone = userPhone;
                param.isOwner = isOwner;
                param.type = type;
                param.limitPass = limitPass;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务症状接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传PC客户端选择的症状部位
        /// </summary>
        public int UploadPcBusiSympton(long busiId, String syptmFlag, String symptom)
        {
            // Sends the same request as UploadBusiSympton but to the PC endpoint
            // updatePcBusiSymptom.ft. remark is left unset.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadPcBusiSympton");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updatePcBusiSymptom.ft";

                BusiSymptonParam param = new BusiSymptonParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.syptmFlag = syptmFlag;
                param.symptom = symptom;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务症状接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传PC客户端选择的症状部位
        /// </summary>
        public int UploadPcBusiSymptonSafe(long busiId, String syptmFlag, String symptom, String remark)
        {
            // Adds a remark to the UploadPcBusiSympton request and posts it to
            // updatePcBusiSymptomSafe, which has no .ft suffix.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadPcBusiSympton");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updatePcBusiSymptomSafe";

                BusiSymptonParam param = new BusiSymptonParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.syptmFlag = syptmFlag;
                param.symptom = symptom;
                // remark is the only field this variant adds to BusiSymptonParam compared with the
                // other symptom uploads.
                param.remark = remark;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务症状接口失败，" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 上传聊天质量评估信息
        /// </summary>
        public int UploadAvDebugInfo(long busiId, long pharRecordRecv, long pharRecordSend,long pharVideoRecv, long pharVideoSend, int pharBusiDuration)
        {
            // Reports audio and video counters for one business to addConsultLog.ft. The four long
            // values come in received and sent pairs for recording and for video, and
            // pharBusiDuration is an int. None of them are validated or converted.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadAvDebugInfo");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!addConsultLog.ft";

                AVDebugParam param = new AVDebugParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.pharRecordRecv = pharRecordRecv;
                param.pharRecordSend = pharRecordSend;
                param.pharVideoRecv = pharVideoRecv;
                param.pharVideoSend = pharVideoSend;
                param.pharBusiDuration = pharBusiDuration;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传业务评价接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取版本更新信息
        /// </summary>
        public int GetLatestVersion(string programType, ref RALTEVEX.Domain.WebService.Version version)
        {
            // Queries the newest client version for a program type and returns it through the ref
            // parameter. No tokenId is set on this request.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetLatestVersion");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getClientVersion.ft";

                VersionParam param = new VersionParam();
                // programType arrives as a string and is parsed here. A null value gives 0, and a
                // non-numeric value throws FormatException before any request is sent; the catch
                // wraps that exception.
                param.type = Convert.ToInt32(programType);

                Result<RALTEVEX.Domain.WebService.Version> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                // version is overwritten only after a response arrives. If anything throws
                // earlier, the caller's ref value stays as it was.
                version = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取升级版本信息接口失败，" + ex.Message, ex);
            }

        }

        /// <summary>
        /// 更新图片审核
        /// </summary>
        public int UpdatePcAutilPicStatus(long picId, int status, String reason, String modifyPic, string pharmAccount = null)
        {
            // Sets the approval status of one picture, identified by picId, at
            // updatePcAutilPicStatus.ft, together with a reason and the path of the modified
            // picture.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UpdatePcAutilPicStatus");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updatePcAutilPicStatus.ft";

                ValidPicParam param = new ValidPicParam();
                param.tokenId = tokenId;
                param.picId = picId;
                param.status = status;
                param.reason = reason;
                // The modifyPic argument is sent as modifyPicPath. picPath is not set by this
                // method.
                param.modifyPicPath = modifyPic;
                // pharmAccount is optional with a default of null and is forwarded whether or not
                // the caller supplies it.
                param.pharmAccount = pharmAccount;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用pc图片审核接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 图片审核后 保存临时表
        /// </summary>
        public int SavePcAuthPics(long busiId, int status, String reason, String originPic, String modifyPic)
        {
            // Records a picture approval result against a business rather than a single picture.
            // It sets busiId instead of picId and sends both the originPic and modifyPic paths to
            // savePcAuthPics, which has no .ft suffix.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm SavePcAuthPics");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!savePcAuthPics";

                ValidPicParam param = new ValidPicParam();
                param.tokenId = tokenId;
                param.busiId = busiId;
                param.status = status;
                param.reason = reason;
                // originPic maps to picPath and modifyPic maps to modifyPicPath, in the same
                // ValidPicParam type that UpdatePcAutilPicStatus uses.
                param.picPath = originPic;
                param.modifyPicPath = modifyPic;

                Result<object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用pc图片审核接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取用户健康档案
        /// </summary>
        public int GetUserHealthRecord(long userId, String time, String type, int rows, int page, ref List<HealthRecord> health)
        {
            // Pages through measurement records for one user at searchRecentMeasureRecord.ft.
            // time, type, rows and page are all forwarded as given, with no checks.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetUserHealthRecord");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!searchRecentMeasureRecord.ft";

                HealthParam param = new HealthParam();
                param.tokenId = tokenId;
                // The userId parameter is sent under the property name appUserId.
                param.appUserId = userId;
                param.type = type;
                param.time = time;
                param.rows = rows;
                param.page = page;

                Result<List<HealthRecord>> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                // health is replaced outright by the list the service returned; nothing is merged
                // into the caller's existing list.
                health = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取用户健康档案接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取测量详情信息
        /// </summary>
        public int GetMesureDetail(long measureId, ref MeasureDetail measure)
        {
            // Fetches one measurement by measureId from getMeasureDetail.ft and returns it through
            // measure.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetMesureDetail");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getMeasureDetail.ft";

                MeasureParam param = new MeasureParam();
                param.tokenId = tokenId;
                param.measureId = measureId;

                Result<MeasureDetail> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                measure = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取测量详情接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取手动测量详情信息
        /// </summary>
        public int GetManualMesureDetail(long measureId, ref MeasureDetail measure)
        {
            // Uses the same MeasureParam and MeasureDetail types as GetMesureDetail but queries
            // getHandMeasure.ft, so automatic and manual records come back in one shape.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetManualMesureDetail");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getHandMeasure.ft";

                MeasureParam param = new MeasureParam();
                param.tokenId = tokenId;
                param.measureId = measureId;

                Result<MeasureDetail> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                measure = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取测量详情接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取就医详情信息
        /// </summary>
        public int GetCaseDetail(long trtmtId, ref CaseDetail measure)
        {
            // Fetches a treatment case by trtmtId from getCaseDetail.ft. The ref parameter is
            // named measure but receives a CaseDetail.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetCaseDetail");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getCaseDetail.ft";

                CaseParam param = new CaseParam();
                param.tokenId = tokenId;
                param.trtmtId = trtmtId;

                Result<CaseDetail> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                measure = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取就医详情接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取咨询详情信息
        /// </summary>
        public int GetConsultDetail(long busiId, ref HistoryBusiness measure)
        {
            // Fetches one consultation by busiId from getConsultRecordDetail.ft and returns it as
            // a HistoryBusiness.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetConsultDetail");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getConsultRecordDetail.ft";

                ConsultRecordParam param = new ConsultRecordParam();
                param.tokenId = tokenId;
                param.busiId = busiId;

                Result<HistoryBusiness> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                measure = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取测量详情接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 更新标签
        /// </summary>
        public int UpdateTagInfo(long userId, String tagInfo)
        {
            // Sends one tagInfo string for a user to updateTagInfo.ft, unchanged.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UpdateTagInfo");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!updateTagInfo.ft";

                UserTagParam param = new UserTagParam();
                param.tokenId = tokenId;
                param.userId = userId;
                param.tagInfo = tagInfo;

                Result<Object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用更新用户标签接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传备注接口
        /// </summary>
        public int UpdateUserRemark(String account, long userId, String remark, int isOpen)
        {
            // Adds a remark for a user at addUserRemarks.ft, sending the account, the remark text
            // and the isOpen int flag along with the token.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UpdateUserRemark");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!addUserRemarks.ft";

                UserRemarkParam param = new UserRemarkParam();
                param.tokenId = tokenId;
                param.account = account;
                param.userId = userId;
                param.remark = remark;
                param.isOpen = isOpen;

                Result<Object> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("上传备注接口失败，" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取备注接口
        /// </summary>
        public int GetUserRemark(long userId,string account,ref List<UserRemarkVo> list)
        {
            // Reads remarks for a user and account from getUserRemark.ft. It uses the same
            // UserRemarkParam as UpdateUserRemark but leaves remark and isOpen unset, and the
            // returned list replaces the caller's list.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetUserRemark");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getUserRemark.ft";

                UserRemarkParam param = new UserRemarkParam();
                param.userId = userId;
                param.account = account;
                param.tokenId = tokenId;
                Result<List<UserRemarkVo>> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                list = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("获取备注接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取用户标签
        /// </summary>
        public int GetUserFlags(out List<UserTag> userFlags)
        {
            // Fetches the tag list from getUserFlagList.ft. Only tokenId is set on the NoneParam
            // request, so no filter value is sent.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetUserFlags");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getUserFlagList.ft";

                NoneParam param = new NoneParam();
                param.tokenId = tokenId;

                Result<List<UserTag>> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                // The out parameter is assigned on every normal return. On any failure the method
                // throws instead, so callers never receive a half-filled value.
                userFlags = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取用户标签接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取诊断信息
        /// </summary>
        public int GetDiagnosises(String updateTime,out List<Diagnosis> diagnosis)
        {
            // Fetches diagnoses from getDiagList.ft and returns them through the out parameter.
            // updateTime is passed as a string with no format check.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetDiagnosises");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getDiagList.ft";

                DiagnosisParam param = new DiagnosisParam();
                param.tokenId = tokenId;
                param.updateTime = updateTime;

                Result<List<Diagnosis>> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                diagnosis = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取诊断信息接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取用户健康评估记录
        /// </summary>
        public int GetUserHealthAssess(long userId, int page, int rows, out List<JSHealthAssess> healthAssess)
        {
            // Pages through health assessments for one user at searchUserHealth.ft, forwarding
            // page and rows without any check.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetUserHealthAssess");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!searchUserHealth.ft";

                HealthAssessParam param = new HealthAssessParam();
                param.tokenId = tokenId;
                param.userId = userId;
                param.page = page;
                param.rows = rows;

                Result<List<JSHealthAssess>> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                healthAssess = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取用户健康评估接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传用户健康评估信息
        /// </summary>
        public int UploadUserHealthAssess(JSHealthAssess healthAssess)
        {
            // Posts the caller's own JSHealthAssess object as the request body to addUserHealth.ft
            // after writing tokenId into it, so the caller sees the changed token afterwards. A
            // null argument fails at that assignment and the catch wraps the error.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadUserHealthAssess");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!addUserHealth.ft";

                healthAssess.tokenId = tokenId;
                Result<object> result = null;
                web.PostHttpData(requestUrl, healthAssess, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传健康评估接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取医生建议
        /// </summary>
        public int GetDoctorRecommands(long userId, int page, int rows, out List<JSDoctorRecommand> healthAssess)
        {
            // JSDoctorRecommand serves as the request, carrying userId, page, rows and the token,
            // and also as the element type of the list returned from getUserDoctorRcmd.ft. The out
            // parameter is named healthAssess but holds recommendations.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm GetDoctorRecommands");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!getUserDoctorRcmd.ft";

                JSDoctorRecommand param = new JSDoctorRecommand();
                param.tokenId = tokenId;
                param.userId = userId;
                param.page = page;
                param.rows = rows;

                Result<List<JSDoctorRecommand>> result = null;
                web.PostHttpData(requestUrl, param, ref result, 15000);

                healthAssess = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用获取用户健康评估接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传医生推荐
        /// </summary>
        public int UploadDoctorRecommand(JSDoctorRecommand doctorRecommand)
        {
            // Like UploadUserHealthAssess, it writes tokenId into the caller's object and posts
            // that same object, here to saveDoctorRcmd.ft.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadDoctorRecommand");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!saveDoctorRcmd.ft";

                doctorRecommand.tokenId = tokenId;
                Result<object> result = null;
                web.PostHttpData(requestUrl, doctorRecommand, ref result, 15000);

                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传医生推荐接口失败，" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 上传健康计划
        /// </summary>
        public int UploadHealthPlan(JSHealthPlan healthPlan, out long planId)
        {
            // Saves a health plan at saveUserPlan.ft by posting the caller's object after writing
            // tokenId into it. The response object is read as a long and handed back through
            // planId.
            try
            {
                CommandLog.GetLog().WriteLog("Call Appm UploadHealthPlan");

                sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl");
                String requestUrl = sBaseUrl + "phar!saveUserPlan.ft";

                healthPlan.tokenId = tokenId;
                Result<long> result = null;
                web.PostHttpData(requestUrl, healthPlan, ref result, 15000);

                // planId is taken from resultObject before the code is converted, so it is
                // assigned even when resultCode reports a failure. Check the returned code before
                // relying on it.
                planId = result.resultObject;
                return Convert.ToInt32(result.resultCode);
            }
            catch (Exception ex)
            {
                throw new Exception("调用上传健康计划接口失败，" + ex.Message, ex);
            }
        }
    }
}
