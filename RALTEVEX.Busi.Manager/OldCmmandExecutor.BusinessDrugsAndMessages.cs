/*
 * Handles commands for the partial executor class. One handler turns the drug list in a command
 * into recommendation records, uploads them through the appm web service in a request shape chosen
 * by business mode, and may then end the pharmacist task. Another walks a list of phone users,
 * reuses or creates a revisit consultation for each, sends an article and/or text, and returns the
 * users that failed. A third closes the UDP connection for a refresh. Helpers map integer result
 * codes to messages, and a native SDK callback releases an AutoResetEvent and updates the channel
 * join flags on a worker task. Shared state lives in the singleton domain objects (BusinessDmn,
 * PatientDmn, StatusInfoDmn, DoctorDmn, StoreDmn) and in service fields that are set when the
 * executor is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using Newtonsoft.Json;
using RALTEVEX.Trade.OldWebService;
#pragma warning disable CS8632

namespace RALTEVEX.Busi.Manager
{
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// 上传当前业务处方和药物信息
        /// </summary>
        public bool HandleUploadBusinessDrugs(OldCommand cmd, ref Object response)
        {
            // Every exception propagates to the caller, including the parameter and upload
            // failures thrown below. Only a failed patient check becomes a false return.
            try
            {
                // cmd.data must be an object array of at least five items in fixed order: busiId
                // (long), storeId (long), storeName (string), List<DrugInfo>, and an int
                // prescription type. The unboxing casts throw InvalidCastException if a boxed type
                // differs, for example a boxed int where a long is expected.
                object[] cmdData = (object[])cmd.data;
                if (cmdData.Length < 5)
                {
                    throw new Exception("命令参数异常");
                }
                // Both log lines record the busiId held by BusinessDmn, not the value read from
                // cmdData[0] below.
                PelveNo.Instance.WriteLog($"HandleUploadBusinessDrugs busiId：{BusinessDmn.Instance.busiId}。");
                Common.Tools.CommandLog.GetLog().WriteLog($"HandleUploadBusinessDrugs busiId：{BusinessDmn.Instance.busiId}。");
                int nres = -1;
                long busiId = (long)cmdData[0];
                long storeId = (long)cmdData[1];
                string storeName = (string)cmdData[2];
                List<DrugInfo> drugInfos = (List<DrugInfo>)cmdData[3];
                int tempPreType = (int)cmdData[4];
                // Patient fields are read once from PatientDmn and reused by the check and by
                // every request branch. guoms and symptomFlag become null when inquiryDmnData is
                // null, because of the ?. operator.
                string custName = PatientDmn.Instance.CustName;
                string custSex = PatientDmn.Instance.Sex;
                string guoms = PatientDmn.Instance.inquiryDmnData?.AllergicHistory;
                int custAgeMonth = PatientDmn.Instance.AgeObj.AgeMonth;
                string symptomFlag = PatientDmn.Instance.inquiryDmnData?.TentativeDiagnosisString;
                try
                {
                    PelveNo.Instance.WriteLog($"HandleUploadRecommandResult  开始检查处方要素");
                    // The patient is checked before any drug is converted or uploaded. Any
                    // exception from the check is logged and turned into a false return, so
                    // nothing is uploaded and no pharmacist task is ended.
                    PatientDmn.Instance.CheckPatientIntegrity(
                        custName,
                        custSex,
                        guoms,
                        custAgeMonth,
                        symptomFlag
                        );
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog($"HandleUploadRecommandResult  error={ex.Message}");
                    return false;
                }

                // Both lists are filled in step, so each DrugInfo yields one DrugDetail and one
                // DTP_DrugDetail at the same index.
                List<DrugDetail> drugDetails = new List<DrugDetail>();
                List<DTP_DrugDetail> dtp_DrugDetails = new List<DTP_DrugDetail>();
                // A null drugInfos throws here and the exception reaches the caller. An empty list
                // skips the upload and goes to the else branch at the bottom.
                foreach (var drugInfo in drugInfos)
                {
                    DrugDetail drugDetail = new DrugDetail();
                    drugDetail.drugId = drugInfo.drugid;
                    drugDetail.chainSellId = drugInfo.chainsellid;
                    drugDetail.storeSellId = drugInfo.storesellid;
                    drugDetail.drugNum = drugInfo.value;
                    drugDetail.dosage = drugInfo.dosage;
                    drugDetail.spec = drugInfo.spec;
                    drugDetail.drugUnit = drugInfo.unit;
                    drugDetail.batch = drugInfo.batch;
                    drugDetails.Add(drugDetail);
                    //延用一代药的结构 带批次号的传二代药信息
                    DTP_DrugDetail dtp_drugDetail = new DTP_DrugDetail();
                    // Copyto is called with the already filled drugDetail first, so the DTP-only
                    // assignments below are applied after whatever it sets.
                    drugDetail.Copyto<DTP_DrugDetail>(ref dtp_drugDetail);
                    dtp_drugDetail.apprNumber = drugInfo.apprcode;
                    dtp_drugDetail.drugName = drugInfo.commonName;
                    dtp_drugDetail.drugCompay = drugInfo.companyName;
                    dtp_drugDetail.drugPic = drugInfo.picpath;
                    dtp_drugDetail.price = drugInfo.price;
                    dtp_DrugDetails.Add(dtp_drugDetail);
                }
                // The request is built only when there is at least one drug.
                if (drugDetails.Count > 0)
                {
                    // The mode checks run in order: offline, then Wx, then B-mode app, then the
                    // default. If more than one predicate could be true, the first match decides
                    // the request shape and the service method.
                    if (BusinessDmn.Instance.IsOfflineBusiness())
                    {
                        UploadRecommandParam param = new UploadRecommandParam();
                        param.busiId = busiId;
                        param.storeId = storeId;
                        param.storeName = storeName;
                        param.remark = PatientDmn.Instance.inquiryDmnData.Remark;
                        param.guoms = guoms;
                        param.presType = BusinessDmn.Instance.presType;
                        param.custName = custName;
                        param.custSex = custSex;
                        param.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
                        // -1 is treated as an unknown month age and sent as 0. For example,
                        // custAgeMonth -1 gives monthAge 0, and 26 stays 26. Weight gets the same
                        // -1 to 0 mapping on the next line.
                        param.monthAge = (custAgeMonth == -1) ? 0 : custAgeMonth;
                        param.weight = (PatientDmn.Instance.Weight == -1) ? 0 : PatientDmn.Instance.Weight;
                        param.syptmFlag = symptomFlag;
                        param.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
                        param.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
                        param.drugQueryType = StoreDmn.Instance.DrugQueryType;
                        param.drugs = drugDetails;
                        nres = appm.PcUploadRecommandInfoSafe(param);
                    }
                    else if (BusinessDmn.Instance.IsWxBusiness())
                    {
                        // The quick-question path sends the full parameter set like the offline
                        // branch, but with presType fixed to 4 instead of BusinessDmn.presType.
                        if (BusinessDmn.Instance.IsWxQuickPres())//6	快捷问（业务类型bsType==9）
                        {
                            Common.Tools.CommandLog.GetLog().WriteLog("HandleUploadBusinessDrugs busiData.busiType == 9 && docking_type == B00130006 call appm.PcUploadRecommandInfoSafe");
                            UploadRecommandParam param = new UploadRecommandParam();
                            param.busiId = busiId;
                            param.storeId = storeId;
                            param.storeName = storeName;
                            param.remark = PatientDmn.Instance.inquiryDmnData.Remark;
                            param.guoms = guoms;
                            param.presType = 4;
                            param.custName = custName;
                            param.custSex = custSex;
                            param.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
                            param.monthAge = (custAgeMonth == -1) ? 0 : custAgeMonth;
                            param.weight = (PatientDmn.Instance.Weight == -1) ? 0 : PatientDmn.Instance.Weight;
                            param.syptmFlag = symptomFlag;
                            param.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
                            param.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
                            param.drugQueryType = StoreDmn.Instance.DrugQueryType;
                            param.drugs = drugDetails;
                            nres = appm.PcUploadRecommandInfoSafe(param);
                        }
                        else
                        {
                            Common.Tools.CommandLog.GetLog().WriteLog("HandleUploadBusinessDrugs busiData.busiType == 9 call appm.UploadRecommandInfoNew");
                            // Other Wx businesses use UploadRecommandInfoNew with a reduced
                            // parameter set: no remark, presType, symptom, syptmFlag or isOwner.
                            UploadRecommandParam param = new UploadRecommandParam();
                            param.busiId = busiId;
                            param.storeId = storeId;
                            param.storeName = storeName;
                            param.custName = custName;
                            param.custSex = custSex;
                            param.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
                            param.monthAge = (custAgeMonth == -1) ? 0 : custAgeMonth;
                            param.weight = (PatientDmn.Instance.Weight == -1) ? 0 : PatientDmn.Instance.Weight;
                            param.guoms = guoms;
                            param.drugQueryType = StoreDmn.Instance.DrugQueryType;
                            param.drugs = drugDetails;
                            nres = appm.UploadRecommandInfoNew(param);
                        }
                    }
                    else if (BusinessDmn.Instance.IsBModeAppBusiness())
                    {
                        UploadRecommandParam param = new UploadRecommandParam();
                        param.busiId = busiId;
                        param.storeId = storeId;
                        param.storeName = storeName;
                        param.remark = PatientDmn.Instance.inquiryDmnData.Remark;
                        param.guoms = guoms;
                        param.presType = BusinessDmn.Instance.presType;
                        param.custName = custName;
                        param.custSex = custSex;
                        param.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
                        param.monthAge = (custAgeMonth == -1) ? 0 : custAgeMonth;
                        param.weight = (PatientDmn.Instance.Weight == -1) ? 0 : PatientDmn.Instance.Weight;
                        param.syptmFlag = symptomFlag;
                        param.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
                        param.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
                        param.drugQueryType = StoreDmn.Instance.DrugQueryType;
                        param.drugs = drugDetails;
                        nres = appm.PcUploadRecommandInfoSafe(param);
                    }
                    else
                    {
                        // The default path sends only the business, store, drugs and query type
                        // through UploadRecommandInfo.
                        UploadRecommandParam param = new UploadRecommandParam();
                        param.busiId = busiId;
                        param.storeId = storeId;
                        param.storeName = storeName;
                        param.drugs = drugDetails;
                        param.drugQueryType = StoreDmn.Instance.DrugQueryType;
                        nres = appm.UploadRecommandInfo(param);
                    }

                    // Any nonzero result from whichever branch ran becomes an exception. The
                    // pharmacist task is then not ended, and the caller sees the failure.
                    if (nres != 0)
                    {
                        throw new Exception("提交推荐记录失败");
                    }
                    Common.Tools.CommandLog.GetLog().WriteLog($"HandleUploadBusinessDrugs tatusInfoDmn.Instance.isWaitToEnd：{StatusInfoDmn.Instance.isWaitToEnd} ， BusinessInfoDmn.Instance.busiType：{BusinessDmn.Instance.busiType}");
                    // The task is ended here only after a successful upload, only while
                    // isWaitToEnd is set, and only for a Wx quick prescription.
                    if (StatusInfoDmn.Instance.isWaitToEnd && BusinessDmn.Instance.IsWxQuickPres())
                    {
                        // nType keeps 0 when wxParam is null or its busiType is neither 0 nor 1.
                        // PharmacistEndTask is still called in those cases, with 0.
                        int nType = 0;
                        if ((WxExtendParam<object>)BusinessDmn.Instance.wxParam != null)
                        {
                            // busiType 0 maps to 9. busiType 1 maps to 81 for a Western
                            // prescription and 80 otherwise. For example, busiType 1 with
                            // IsWesternPrescription false gives nType 80.
                            if (((WxExtendParam<object>)BusinessDmn.Instance.wxParam).busiType == 0)
                            {
                                nType = 9; //快捷问方式
                            }
                            else if (((WxExtendParam<object>)BusinessDmn.Instance.wxParam).busiType == 1)
                            {
                                nType = BusinessDmn.Instance.IsWesternPrescription ? 81 : 80;
                            }
                            else
                            {
                                Common.Tools.CommandLog.GetLog().WriteLog($"BusinessDmn.Instance.wxParam.busiType=={((WxExtendParam<object>)BusinessDmn.Instance.wxParam).busiType}");
                            }
                        }
                        else
                        {
                            Common.Tools.CommandLog.GetLog().WriteLog($"BusinessDmn.Instance.wxParam==null");
                        }

                        BusinessModule.ConsultSDK.PharmacistEndTask(nType);
                        Common.Tools.CommandLog.GetLog().WriteLog($"ConsultSDK.PharmacistEndTask({nType});");
                    }
                }
                else
                {
                    Common.Tools.CommandLog.GetLog().WriteLog($"HandleUploadBusinessDrugs tatusInfoDmn.Instance.isWaitToEnd：{StatusInfoDmn.Instance.isWaitToEnd} ， BusinessInfoDmn.Instance.busiType：{BusinessDmn.Instance.busiType}");
                    // With no drugs, nothing is uploaded, but any Wx business waiting to end (not
                    // only quick prescriptions) is ended with type 0.
                    if (StatusInfoDmn.Instance.isWaitToEnd && BusinessDmn.Instance.IsWxBusiness())
                    {
                        BusinessModule.ConsultSDK.PharmacistEndTask(0);
                        Common.Tools.CommandLog.GetLog().WriteLog("ConsultSDK.PharmacistEndTask(0);");
                    }
                }
                // true is returned after an upload succeeded, or when the list was empty.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps sex codes: null gives "0", "W" gives "2", and "M" gives "1". Any other value passes
        /// through unchanged, so "1" stays "1" and "F" stays "F".
        /// </summary>
        private string ConvertSex(string sex)
        {
            if (sex == null) return "0";
            if (sex == "W") return "2";
            if (sex == "M") return "1";
            return sex;
        }

        /// <summary>
        /// Each service field is fetched through GetInstance when the executor is constructed, so
        /// every handler in this partial class shares the same service objects. TrainingService is
        /// the only one created with new for each executor.
        /// </summary>
        protected BusinessModule.WebService.APPMWebService appm = BusinessModule.WebService.APPMWebService.GetInstance();
        protected BusinessModule.WebService.ApsService aps = BusinessModule.WebService.ApsService.GetInstance();
        protected BusinessModule.WebService.RemoteDBService dbService = BusinessModule.WebService.RemoteDBService.GetInstance();
        protected BusinessModule.WebService.INTConsultWebService intService = BusinessModule.WebService.INTConsultWebService.GetInstance();
        protected BusinessModule.WebService.DYService dyService = BusinessModule.WebService.DYService.GetInstance();
        protected BusinessModule.WebService.DrugSynergyService drugSynergyService = BusinessModule.WebService.DrugSynergyService.GetInstance();
        protected BusinessModule.WebService.TrainingService trainingService = new BusinessModule.WebService.TrainingService();
        protected BusinessModule.WebService.DisapatcherDataService disapatcherDataService = BusinessModule.WebService.DisapatcherDataService.GetInstance();
        protected BusinessModule.WebService.ThirdPartyService thirdPartyService = BusinessModule.WebService.ThirdPartyService.GetInstance();
        private string videoFile = "";
        private string audioFile = "";
        /// <summary>
        /// The OSS server configuration is read once at construction, not on each use.
        /// </summary>
        private Common.Tools.OssFileServerConfig ossFileConfig = Common.Tools.ConfigHelper.GetOssServerConfig();

        /// <summary>
        /// RecordMethod is read from AVConfig.xml as an int when the executor is constructed, so
        /// later edits to the file do not reach an existing executor.
        /// </summary>
        private int recordMethod = Common.Tools.ConfigHelper.GetXmlConfigInt("AVConfig.xml", "RecordMethod");

        /// <summary>
        /// Creates a revisit consultation for a user, taking the doctor fields from DoctorDmn. The
        /// original business id is fixed to 0 and its type to 4. The returned int comes from
        /// ReVisit's ref argument. HandleSendGroupMessage treats -1 as failure and any other value
        /// as the new revisit id.
        /// </summary>
        private int StartRV(PhoneUser user)
        {
            try
            {
                RALTEVEX.Domain.WebService.Doctor doctor = DoctorDmn.Instance.ConvertToDoctor();
                BusinessModule.WebService.INTConsultWebService.ReVisitParam reVisitParam = new BusinessModule.WebService.INTConsultWebService.ReVisitParam();
                reVisitParam.account = doctor.account;
                reVisitParam.docName = doctor.fullName;
                reVisitParam.dpmtName = doctor.dpmtName;
                reVisitParam.title = doctor.title;
                reVisitParam.hospitalId = doctor.hospitalId;
                reVisitParam.hospitalName = doctor.cnName;
                reVisitParam.orignalBusiId = 0;
                reVisitParam.orignalBusiType = 4;
                // The user's sex code is converted with ConvertSex, so null becomes "0" and "W"
                // and "M" become "2" and "1".
                reVisitParam.patientSex = ConvertSex(user.sex);
                reVisitParam.question = "";
                reVisitParam.userId = user.userid;
                reVisitParam.appKey = user.appKey;
                reVisitParam.flegId = user.flegId;
                reVisitParam.userTokenId = user.tokenId;
                reVisitParam.docIcon = doctor.avatar;
                reVisitParam.icon = user.avatar;
                // nres starts at -1, so the method returns -1 unless ReVisit assigns it.
                int nres = -1;
                intService.ReVisit(reVisitParam, ref nres);
                return nres;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //发送群消息
        public bool HandleSendGroupMessage(OldCommand cmd, ref Object response)
        {
            // cmd.data must hold at least three items: the user list, an ArticleVo that may be
            // null, and a text message that may be null or empty. Failures are returned through
            // response, not through the return value.
            try
            {
                object[] cmdData = (object[])cmd.data;
                if (cmdData.Length < 3)
                {
                    throw new Exception("命令参数异常");
                }
                List<PhoneUser> users = (List<PhoneUser>)cmdData[0];
                ArticleVo articleVo = (ArticleVo)cmdData[1];
                string textMsg = (string)cmdData[2];
                // Failures are recorded as "userName(phoneNum)". Every failing path continues to
                // the next user right after adding its entry, so a user appears at most once.
                List<string> failUsers = new List<string>();
                foreach (PhoneUser user in users)
                {
                    try
                    {
                        // Users whose status is not 1 are skipped silently and are not counted as
                        // failures.
                        if (user.status != 1) //未聊天用户
                        {
                            continue;
                        }
                        object objOut = null;
                        int revisitId = -1;
                        // The user id is converted to long and looked up together with the doctor
                        // account. A nonzero result skips the user without recording a failure,
                        // because that case has no else branch.
                        int nRes = intService.HasRVFromSignUSer(DoctorDmn.Instance.account, System.Convert.ToInt64(user.userid), ref objOut);
                        if (nRes == 0)
                        {
                            BusinessModule.WebService.INTConsultWebService.HasReVisitRsp hasReVisitRsp = objOut as BusinessModule.WebService.INTConsultWebService.HasReVisitRsp;
                            // A null response or an id of 0 means there is no revisit to reuse, so
                            // one is created. A -1 from StartRV counts as a failure.
                            if (hasReVisitRsp == null || hasReVisitRsp.id == 0)
                            {
                                revisitId = StartRV(user);
                                if (revisitId == -1)
                                {
                                    failUsers.Add($"{user.userName}({user.phoneNum})");
                                    Common.Tools.BusinessLog.GetLog().WriteLog($"{user.userName}({user.phoneNum})发送群消息失败,创建业务失败。");
                                    continue;
                                }

                            }
                            else
                            {
                                revisitId = hasReVisitRsp.id;
                            }
                            BusinessModule.WebService.INTConsultWebService.INTQuestion questionOut = null;
                            intService.GetConsultQuestion(DoctorDmn.Instance.account, revisitId, ref questionOut);
                            // A missing question on this first lookup skips the user silently.
                            // After a revisit has been recreated, the same case is recorded as a
                            // failure.
                            if (questionOut == null)
                            {
                                continue;
                            }
                            // A question whose status is not 0 cannot be reused. A fresh revisit
                            // is created and its question fetched, so questionOut and revisitId
                            // both refer to the new business before sending.
                            if (questionOut.status != 0)
                            {
                                //废弃的业务重新创建一个
                                revisitId = StartRV(user);
                                if (revisitId == -1)
                                {
                                    failUsers.Add($"{user.userName}({user.phoneNum})");
                                    Common.Tools.BusinessLog.GetLog().WriteLog($"{user.userName}({user.phoneNum})发送群消息失败,创建业务失败。");
                                    continue;
                                }
                                intService.GetConsultQuestion(DoctorDmn.Instance.account, revisitId, ref questionOut);
                                if(questionOut == null)
                                {
                                    failUsers.Add($"{user.userName}({user.phoneNum})");
                                    Common.Tools.BusinessLog.GetLog().WriteLog($"{user.userName}({user.phoneNum})发送群消息失败,获取问题失败。");
                                    continue;
                                }
                            }
                            // The article goes out as one message with title and URL joined by a
                            // newline; for example, title "A" and url "u" give "A\nu". If it
                            // fails, the text message is not attempted for that user.
                            if (articleVo != null)
                            {
                                // The token, app key and fleg id come from the fetched question,
                                // not from the PhoneUser object.
                                if(intService.SendINTMessage(revisitId, 1, DoctorDmn.Instance.account, articleVo.title + "\n" + articleVo.url, questionOut.tokenId, questionOut.appKey, questionOut.flegId) != 0)
                                {
                                    //先发文章就发一个
                                    failUsers.Add($"{user.userName}({user.phoneNum})");
                                    Common.Tools.BusinessLog.GetLog().WriteLog($"{user.userName}({user.phoneNum})发送文章失败,调用发送接口失败。");
                                    continue;
                                }
                                
                            }
                            // Text is sent only when non-empty. It is sent after the article, so a
                            // user can receive both.
                            if (textMsg != null && textMsg.Length > 0)
                            {
                                if(intService.SendINTMessage(revisitId, 1, DoctorDmn.Instance.account, textMsg, questionOut.tokenId, questionOut.appKey, questionOut.flegId) != 0)
                                {
                                    failUsers.Add($"{user.userName}({user.phoneNum})");
                                    Common.Tools.BusinessLog.GetLog().WriteLog($"{user.userName}({user.phoneNum})发送文字消息失败,调用发送接口失败。");
                                    continue;
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        failUsers.Add($"{user.userName}({user.phoneNum})");
                        Common.Tools.BusinessLog.GetLog().WriteLog($"{user.userName}({user.phoneNum})发送群消息失败,{e.ToString()}");
                        continue;
                    }
                }
                // response is set even when the list is empty. An empty list means every user with
                // status 1 either got their messages or was skipped silently.
                response = failUsers;
                return true;
            }
            catch (Exception ex)
            {
                // Only errors outside the per-user loop reach here, such as a short or wrongly
                // typed cmd.data. They are wrapped with the full exception text.
                throw new Exception($"发送群消息失败,{ex.ToString()}");
            }
        }

        /// <summary>
        /// 挂机刷新UDP
        /// </summary>
        private bool HandleRefreshUDP(OldCommand cmd, ref Object response)
        {
            // The UDP connection is closed first. isRefreshingUdp is set only if that call
            // returns, so a throw leaves the flag unchanged.
            try
            {
                BusinessModule.ConsultSDK.PharmacistCloseUdpConnectionImmediate();
                StatusInfoDmn.Instance.isRefreshingUdp = true;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps only 0, -42 and -43. Every other code, for example -1, gives an empty string. Here
        /// -42 means the business has ended, while GetWebServiceErr gives -42 a different meaning,
        /// so the helper must match the service that produced the code.
        /// </summary>
        private string GetIntServiceErr(int nres)
        {
            string nResMsg = "";
            switch (nres)
            {
                case 0:
                    nResMsg = "操作成功";
                    break;
                case -42:
                    nResMsg = "业务已结束";
                    break;
                case -43:
                    nResMsg = "发送已超过两分钟";
                    break;
                default:
                    break;
            }
            return nResMsg;
        }

        /// <summary>
        /// Maps the known web service codes to messages. An unknown code gets a prefixed default
        /// text that a non-empty errorMessage can replace.
        /// </summary>
        private string GetWebServiceErr(int nres, string errorMessage = "")
        {
            string nResMsg = "";

            switch (nres)
            {
                case 0:
                    nResMsg = "操作成功";
                    break;
                case -1:
                    nResMsg = "出现一般错误";
                    break;
                case -2:
                    nResMsg = "用户名或密码错误";
                    break;
                case -3:
                    nResMsg = "参数错误";
                    break;
                case -4:
                    nResMsg = "重复登录";
                    break;
                case -5:
                    nResMsg = "没有结果";
                    break;
                case -6:
                    nResMsg = "登录异常";
                    break;
                case -7:
                    nResMsg = "药剂师医生不存在";
                    break;
                case -8:
                    nResMsg = "业务不存在";
                    break;
                case -9:
                    nResMsg = "没有查到信息";
                    break;
                case -10:
                    nResMsg = "访问hds医院表相关服务接口失败";
                    break;
                case -11:
                    nResMsg = "电话号码已经存在，不能新建用户";
                    break;
                case -12:
                    nResMsg = "用户不存在";
                    break;
                case -13:
                    nResMsg = "用户所使用的卷无效";
                    break;
                case -16:
                    nResMsg = "用户不支持账号密码登录";
                    break;
                case -17:
                    nResMsg = "用户不支持指纹登录";
                    break;
                case -999:
                    nResMsg = "系统异常";
                    break;
                case -29:
                    nResMsg = "处方已经审核";
                    break;
                case -31:
                    nResMsg = "新密码不能与原密码相同";
                    break;
                case -34:
                    nResMsg = "该用户已被禁用";
                    break;
                case -36:
                    nResMsg = "每周加班时间不能低于2小时";
                    break;
                case -37:
                    nResMsg = "每小时工位数不能超过设置工位数";
                    break;
                case -38:
                    nResMsg = "报班与正常上班/短班冲突";
                    break;
                case -39:
                    nResMsg = "应提前24小时取消报班";
                    break;
                case -40:
                    nResMsg = "一个月最多只有3次修改排班的机会";
                    break;
                case -41:
                    nResMsg = "只能在星期五报班";
                    break;
                case -42:
                    nResMsg = "无报班权限,请联系管理员";
                    break;
                case -44:
                    nResMsg = "当前客户端版本过低";
                    break;
                case -45:
                    nResMsg = "优惠券已失效";
                    break;
                case -46:
                    nResMsg = "优惠券使用次数不足";
                    break;
                case -47:
                    nResMsg = "业务已绑定该手机号";
                    break;
                case -49:
                    nResMsg = "该账号不是连锁药剂师";
                    break;
                // Unknown codes carry the prefix plus the number; for example, -100 gives the
                // prefix followed by "-100". The check below relies on this prefix.
                default:
                    nResMsg = "未知错误:" + nres.ToString();
                    break;
            }

            string preErr = "未知错误:";
            try
            {
                // errorMessage replaces only the default text, because the known messages do not
                // contain the prefix. For example, nres -100 with errorMessage "x" returns "x",
                // while nres -3 with "x" keeps the -3 message.
                if (!string.IsNullOrEmpty(errorMessage) && nResMsg.Contains(preErr))
                {
                    nResMsg = errorMessage;
                }
            }
            catch
            {
                nResMsg = preErr;
            }



            return nResMsg;
        }

        /// <summary>
        /// Starts unsignaled. Each Set releases one waiting thread, and the event then resets
        /// automatically.
        /// </summary>
        private AutoResetEvent agChannelEvent = new AutoResetEvent(false);
        /// <summary>
        /// The SDK callback logs the code on the calling thread and handles everything else on a
        /// new Task, so the SDK thread returns at once. userdata and datalen are not read.
        /// </summary>
        private void OnAgoraSdkCallback(int code, IntPtr userdata, int datalen)
        {
            Common.Tools.CommandLog.GetLog().WriteLog($"OnAgoraSdkCallback code={code}");
            // new Task(...).Start() queues the work on the default scheduler. The empty catch
            // discards any exception from the handlers.
            new Task(() =>
            {
                try
                {
                    // Casting an int code that matches no enum member does not throw. Such a code
                    // reaches the default case and is ignored.
                    switch ((BusinessModule.AgoraNotice)code)
                    {
                        case BusinessModule.AgoraNotice.EID_JOINCHANNEL_SUCCESS:
                            // The event is set before the cancel check, so a waiter is released
                            // whether the join is kept or dropped.
                            agChannelEvent.Set();
                            // If the join was cancelled while still pending, the channel is left
                            // and both join flags are cleared. Otherwise RequestTalk is posted,
                            // isAgJoining is cleared and isAgJoininged is set.
                            if (BusinessDmn.Instance.isAgCancelJoin)
                            {
                                Common.Tools.CommandLog.GetLog().WriteLog("AgoraSdk.JoinChannel success, but AgCancelJoin LeaveChannel");
                                BusinessModule.AgoraSdk.LeaveChannel();
                                BusinessDmn.Instance.isAgJoining = false;
                                BusinessDmn.Instance.isAgJoininged = false;
                            }
                            else
                            {
                                CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, true);
                                Common.Tools.CommandLog.GetLog().WriteLog("OnAgoraSdkCallback CommandPoster.Instance.PostCommand(CbCommandType.RequestTalk, true)");
                                BusinessDmn.Instance.isAgJoining = false;
                                BusinessDmn.Instance.isAgJoininged = true;
                            }
                            break;
                        // The remaining notices are only logged and change no state.
                        case BusinessModule.AgoraNotice.EID_FIRST_REMOTE_VIDEO_DECODED:
                            Common.Tools.CommandLog.GetLog().WriteLog("AgoraSdk EID_FIRST_REMOTE_VIDEO_DECODED event");
                            break;
                        case BusinessModule.AgoraNotice.EID_LEAVE_CHANNEL:
                            Common.Tools.CommandLog.GetLog().WriteLog("AgoraSdk EID_LEAVE_CHANNEL event");
                            break;
                        case BusinessModule.AgoraNotice.EID_USER_OFFLINE:
                            Common.Tools.CommandLog.GetLog().WriteLog("AgoraSdk EID_USER_OFFLINE event");
                            break;
                        case BusinessModule.AgoraNotice.EID_CONNECTION_LOST:
                            Common.Tools.CommandLog.GetLog().WriteLog("AgoraSdk EID_CONNECTION_LOST event");
                            break;
                        case BusinessModule.AgoraNotice.EID_ERROR:
                            Common.Tools.CommandLog.GetLog().WriteLog("AgoraSdk EID_ERROR event");
                            break;
                        default:
                            break;
                    }
                }
                catch { }
            }).Start();
        }
    }
}
