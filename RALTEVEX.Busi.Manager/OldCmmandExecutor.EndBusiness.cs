/*
 * Ends the current consultation business when an end command arrives. After an initialization
 * check, it records end status 3 and posts it through CommandPoster. If a business is running or
 * assigned, it ends the pharmacist task in the consult SDK with a status code chosen by business
 * kind, then leaves or cancels the Agora channel or closes the UDP connection. When the business
 * was actually in progress, it also uploads patient, symptom and end records through appm, may
 * save a case, and updates the persisted remark usage list; if that upload stage throws, it writes
 * fallback JSON files instead. cmd.data and the wait flags then decide whether
 * CommandWorker.FinallyEnd runs now or later, and a finally block resets the per-business state on
 * the BusinessDmn and StatusInfoDmn singletons.
 */
using BusinessModule.WebService;
using Common;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;

namespace RALTEVEX.Busi.Manager
{
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// Returns true when the command is handled; any exception is rethrown to the caller.
        /// cmd.data is unboxed with (int) in several places, so it must hold a boxed int on every
        /// path that reaches those casts. It also goes back to the caller through response.
        /// </summary>
        public bool HandleEndBusiness(OldCommand cmd, ref object response)
        {
            try
            {
                // Throwing here still runs the finally block, so response and the per-business
                // fields are reset even when initialization has not happened.
                if (StatusInfoDmn.Instance.isInit == false)
                {
                    throw new Exception("尚未初始化");
                }

                {
                    string msg = "Set BusinessInfoDmn.Instance.endStatus = 3";

                    PelveNo.Instance.WriteLog(msg, PelveNoTypeEnum.businessLog);
                }

                // endStatus is set to 3 and posted before any branch runs, so listeners get the
                // status even if a later step throws.
                BusinessDmn.Instance.endStatus = 3;

                CommandPoster.Instance.PostCommand(CbCommandType.EndBusinessStatus, 3);

                // Only a running or assigned business goes through the full ending path. Anything
                // else falls to the branches keyed on cmd.data further down. isAssign is cleared
                // first, so a repeated command for a business that was only assigned does not
                // re-enter this path.
                if (StatusInfoDmn.Instance.IsInBusiness || StatusInfoDmn.Instance.isAssign)
                {
                    StatusInfoDmn.Instance.isAssign = false;

                    if (BusinessDmn.Instance.isTaiji)
                    {
                        // When taijiIsNormal is true the SDK always gets 3 and cmd.data is
                        // ignored; otherwise cmd.data is passed through.
                        BusinessModule.ConsultSDK.PharmacistEndTask(BusinessDmn.Instance.taijiIsNormal ? 3 : (int)cmd.data);
                    }
                    else if (BusinessDmn.Instance.IsWxBusiness() || BusinessDmn.Instance.IsBModeAppBusiness())
                    {
                        // The status code depends on wxParam.busiType only when drugs were posted.
                        // A null wxParam makes both ?. comparisons false, so cmd.data is used.
                        // Example: busiType 1 with a western prescription gives 81, and busiType 1
                        // without one gives 80.
                        if (BusinessDmn.Instance.postedDrugs != null && BusinessDmn.Instance.postedDrugs.Length > 0)
                        {
                            int endStatus;
                            if (BusinessDmn.Instance.wxParam?.busiType == 0)
                            {
                                endStatus = 9;
                            }
                            else if (BusinessDmn.Instance.wxParam?.busiType == 1)
                            {
                                if (BusinessDmn.Instance.IsWesternPrescription)
                                {
                                    endStatus = 81;
                                }
                                else
                                {
                                    endStatus = 80;
                                }
                            }
                            else
                            {
                                endStatus = (int)cmd.data;
                            }

                            BusinessModule.ConsultSDK.PharmacistEndTask(endStatus);

                            CommandLog.GetLog().WriteLog(string.Format("ConsultSDK.PharmacistEndTask({0}) BusinessInfoDmn.Instance.postedDrugs.Length：{1}。",
                                endStatus, BusinessDmn.Instance.postedDrugs.Length));
                        }
                        else
                        {
                            // postedDrugs?.Length formats as an empty value when postedDrugs is
                            // null, so this log line does not throw in that case.
                            CommandLog.GetLog().WriteLog(string.Format("ConsultSDK.PharmacistEndTask({0})。BusinessInfoDmn.Instance.postedDrugs.Length：{1}", (int)cmd.data, BusinessDmn.Instance.postedDrugs?.Length));
                            BusinessModule.ConsultSDK.PharmacistEndTask((int)cmd.data);
                        }
                    }
                    else
                    {
                        BusinessModule.ConsultSDK.PharmacistEndTask((int)cmd.data);
                    }

                    // Agora cleanup applies to Wx businesses and to Zenvobex businesses whose
                    // zenvobexChatType is 1. All other businesses close the UDP connection below,
                    // except Wx prescriptions and mode C businesses, which do neither.
                    if (BusinessDmn.Instance.IsWxBusiness()
                        || (BusinessDmn.Instance.IsZenvobexBusiness() && BusinessDmn.Instance.zenvobexChatType == 1))
                    {
                        if (BusinessDmn.Instance.isAgJoininged)
                        {
                            // Exceptions from LeaveChannel are swallowed so the ending continues.
                            // If it throws, isAgJoininged stays true here, but the finally block
                            // clears it anyway.
                            try
                            {
                                BusinessModule.AgoraSdk.LeaveChannel();
                                BusinessDmn.Instance.isAgJoininged = false;
                                CommandLog.GetLog().WriteLog(" isAgJoininged = false");
                                CommandLog.GetLog().WriteLog("AgoraSdk.LeaveChannel");
                            }
                            catch { }
                        }
                        else if (BusinessDmn.Instance.isAgJoining)
                        {
                            // A join that is still in progress is not left; only isAgCancelJoin is
                            // set. The finally block clears isAgJoining and isAgJoininged but
                            // leaves isAgCancelJoin as set.
                            BusinessDmn.Instance.isAgCancelJoin = true;
                            CommandLog.GetLog().WriteLog("isAgCancelJoin = true");
                        }
                    }
                    else if ((!BusinessDmn.Instance.IsWxPres())
                        && (!BusinessDmn.Instance.IsModeCBusiness()))
                    {
                        BusinessModule.ConsultSDK.PharmacistCloseUdpConnection();
                    }


                    // -1 is the value sent when the user is not a doctor. Every end call below
                    // passes it through as the hospital-diagnose argument.
                    int intHospitalDiagnose = -1;
                    if (DoctorDmn.Instance.IsDoctor)
                    {
                        intHospitalDiagnose = PatientDmn.Instance.inquiryDmnData.IntHospitalDiagnose;
                    }

                    // Uploads happen only for a business that was actually in progress; a business
                    // that was only assigned skips them. isWaitToEnd becomes true here and is read
                    // again by the finishing branches further down.
                    if (StatusInfoDmn.Instance.IsInBusiness)
                    {
                        StatusInfoDmn.Instance.IsInBusiness = false;

                        StatusInfoDmn.Instance.isWaitToEnd = true;

                        BusinessDmn.Instance.busiEndTime = DateTime.Now;

                        // If anything in this block throws, control jumps to the catch that writes
                        // local fallback files. The case saving, remark statistics and Heart(2)
                        // call later in the block are then skipped.
                        try
                        {
                            // The business kinds are tested in order and the first match wins. The
                            // symptom upload is skipped when both the tentative diagnosis and the
                            // main complaint are empty, but the end call is always made.
                            if (BusinessDmn.Instance.IsAppBusiness())
                            {
                                if (!string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)
                                    || !string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.MainSuit))
                                {
                                    appm.UploadBusiSympton(BusinessDmn.Instance.busiId, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString, PatientDmn.Instance.inquiryDmnData.MainSuit);
                                }
                                appm.EndBusiness(BusinessDmn.Instance.busiId, UserDmn.Instance.PhoneSpecialData.Longitude, UserDmn.Instance.PhoneSpecialData.Latitude, PatientDmn.Instance.Address, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString,
                                    PatientDmn.Instance.inquiryDmnData.MainSuit,
                                    BusinessDmn.Instance.wxParam?.consultType, BusinessDmn.Instance.wxParam?.custInfo?.custID, intHospitalDiagnose);
                            }
                            else if (BusinessDmn.Instance.IsWxBusiness())
                            {
                                if (BusinessDmn.Instance.IsWxQuickPres())
                                {
                                    // A weight of -1 is sent as 0. The trailing 0 and 1 arguments
                                    // are fixed for this branch, while the offline branch computes
                                    // the first of them from IsGZTBusiness.
                                    appm.UploadPcBusiUserInfoSafe(BusinessDmn.Instance.busiId,
                                        PatientDmn.Instance.CustName, PatientDmn.Instance.Sex,
                                        PatientDmn.Instance.AgeObj.DisplayAge, PatientDmn.Instance.AgeObj.AgeMonth,
                                        PatientDmn.Instance.Weight == -1 ? 0 : PatientDmn.Instance.Weight,
                                        PatientDmn.Instance.Phone, PatientDmn.Instance.inquiryDmnData.IsOwner, 0, 1);
                                    if (!string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)
                                        || !string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.MainSuit))
                                    {
                                        appm.UploadPcBusiSymptonSafe(BusinessDmn.Instance.busiId, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString, PatientDmn.Instance.inquiryDmnData.MainSuit, PatientDmn.Instance.inquiryDmnData.Remark);
                                    }
                                    appm.PcEndBusinessSafe(BusinessDmn.Instance.busiId, 0, BusinessDmn.Instance.wxParam?.custInfo?.custID, "", intHospitalDiagnose);
                                }
                                else if (BusinessDmn.Instance.IsModeCBusiness())
                                {
                                    // Mode C businesses upload nothing here. Instead, cmd.data is
                                    // broadcast under the "ModeCBusinessEnd" token for whichever
                                    // handler is registered for it.
                                    Messenger.Default.Send((int)cmd.data, "ModeCBusinessEnd");
                                }
                                else if (!BusinessDmn.Instance.IsBravoLorBusiness())
                                {
                                    // BravoLor businesses fall through with no upload at all;
                                    // every other Wx business uploads symptoms when present and
                                    // then calls EndBusiness.
                                    if (!string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)
                                        || !string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.MainSuit))
                                    {
                                        appm.UploadBusiSympton(BusinessDmn.Instance.busiId, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString, PatientDmn.Instance.inquiryDmnData.MainSuit);
                                    }
                                    appm.EndBusiness(BusinessDmn.Instance.busiId, UserDmn.Instance.PhoneSpecialData.Longitude, UserDmn.Instance.PhoneSpecialData.Latitude, PatientDmn.Instance.Address, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString,
                                        PatientDmn.Instance.inquiryDmnData.MainSuit,
                                        BusinessDmn.Instance.wxParam?.consultType, BusinessDmn.Instance.wxParam?.custInfo?.custID, intHospitalDiagnose);
                                }
                            }
                            else if (BusinessDmn.Instance.IsOfflineBusiness())
                            {
                                // BindBusiByPhone runs before any upload. User info is sent only
                                // when CustName is non-empty, with an age-month or weight of -1
                                // sent as 0.
                                BindBusiByPhone();

                                if (!string.IsNullOrEmpty(PatientDmn.Instance.CustName))
                                {
                                    appm.UploadPcBusiUserInfoSafe(BusinessDmn.Instance.busiId,
                                            PatientDmn.Instance.CustName, PatientDmn.Instance.Sex,
                                            PatientDmn.Instance.AgeObj.DisplayAge, PatientDmn.Instance.AgeObj.AgeMonth == -1 ? 0 : PatientDmn.Instance.AgeObj.AgeMonth,
                                            PatientDmn.Instance.Weight == -1 ? 0 : PatientDmn.Instance.Weight,
                                            PatientDmn.Instance.Phone, PatientDmn.Instance.inquiryDmnData.IsOwner,
                                            BusinessDmn.Instance.IsGZTBusiness() ? 1 : 0, 1);
                                }
                                if (!string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)
                                        || !string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.MainSuit))
                                {
                                    appm.UploadPcBusiSymptonSafe(BusinessDmn.Instance.busiId, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString, PatientDmn.Instance.inquiryDmnData.MainSuit, PatientDmn.Instance.inquiryDmnData.Remark);
                                }

                                // This log line records the card type, the card numbers and the
                                // card picture URL before the end call that sends one of them.
                                CommandLog.GetLog().WriteLog($"cardType :{PatientDmn.Instance?.cardType}, SSCardNo:{PatientDmn.Instance?.SSCardNo},IDCardNo:{PatientDmn.Instance?.IDCardNo},cardPicUrl:{UserDmn.Instance.PCSpecialData.cardPicUrl}");


                                // The card number sent depends on cardType: SSCardNo when cardType
                                // is 1, IDCardNo for any other value.
                                appm.PcEndBusinessSafe(BusinessDmn.Instance.busiId, BusinessDmn.Instance.IsGZTBusiness() ? 1 : 0, PatientDmn.Instance.cardType == 1 ? PatientDmn.Instance?.SSCardNo : PatientDmn.Instance?.IDCardNo, UserDmn.Instance.PCSpecialData.cardPicUrl, intHospitalDiagnose);
                            }
                            else if (BusinessDmn.Instance.IsWxPres())
                            {
                                // These four prescription kinds end through PcEndBusinessSafe with
                                // empty card data and upload an evaluation of "无". The label
                                // changes only for C-mode prescriptions.
                                if (BusinessDmn.Instance.IsWxPaperPres()
                                    || BusinessDmn.Instance.IsWxQuickPres()
                                    || BusinessDmn.Instance.IsWxCModePres()
                                    || BusinessDmn.Instance.IsPCPaperNoVideoPres())
                                {
                                    var busiTypeStr = "处方审核";
                                    if (BusinessDmn.Instance.IsWxCModePres())
                                    {
                                        busiTypeStr = "C模式处方审核";
                                    }
                                    appm.PcEndBusinessSafe(BusinessDmn.Instance.busiId, 0, "", "", intHospitalDiagnose);
                                    appm.PcUploadBusiEvaluation(BusinessDmn.Instance.busiId, busiTypeStr, "无");
                                }
                                else if (!BusinessDmn.Instance.IsGalvaRexPres())
                                {
                                    // The remaining Wx prescriptions, except GalvaRex ones, end
                                    // through EndBusiness with no location, address or diagnosis
                                    // text. GalvaRex prescriptions get no end call in this block.
                                    var busiTypeStr = "线上处方审核";
                                    appm.EndBusiness(BusinessDmn.Instance.busiId, null, null, null, "", "", 0, "", intHospitalDiagnose);
                                    appm.UploadBusiEvaluation(BusinessDmn.Instance.busiId, busiTypeStr, "无", "");
                                }
                            }
                            else if (BusinessDmn.Instance.IsBModeAppBusiness())
                            {
                                // Same upload sequence as the Wx quick-prescription branch: user
                                // info with a weight of -1 sent as 0, symptoms when present, then
                                // PcEndBusinessSafe with the customer id from wxParam.
                                appm.UploadPcBusiUserInfoSafe(BusinessDmn.Instance.busiId,
                                    PatientDmn.Instance.CustName, PatientDmn.Instance.Sex,
                                    PatientDmn.Instance.AgeObj.DisplayAge, PatientDmn.Instance.AgeObj.AgeMonth,
                                    PatientDmn.Instance.Weight == -1 ? 0 : PatientDmn.Instance.Weight,
                                    PatientDmn.Instance.Phone, PatientDmn.Instance.inquiryDmnData.IsOwner, 0, 1);
                                if (!string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString)
                                    || !string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.MainSuit))
                                {
                                    appm.UploadPcBusiSymptonSafe(BusinessDmn.Instance.busiId, PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString, PatientDmn.Instance.inquiryDmnData.MainSuit, PatientDmn.Instance.inquiryDmnData.Remark);
                                }
                                appm.PcEndBusinessSafe(BusinessDmn.Instance.busiId, 0, BusinessDmn.Instance.wxParam?.custInfo?.custID, "", intHospitalDiagnose);
                            }


                            // && binds tighter than ||, so a case is considered when either a
                            // non-empty valid ID number or a non-empty valid phone is present.
                            // Example: an invalid ID with a valid phone still passes.
                            if (!string.IsNullOrEmpty(PatientInfoDmn.Instance.IdNumber)
                                && IDCardNoCheckImp.CheckIDCardNo(PatientInfoDmn.Instance.IdNumber)
                                || !string.IsNullOrEmpty(PatientInfoDmn.Instance.Phone)
                                && IDCardNoCheckImp.CheckPhoneNo(PatientInfoDmn.Instance.Phone))
                            {

                                // IsSaveCase saves unconditionally. Quick prescriptions save with
                                // a log entry. Every other business saves only when
                                // PatientDmn.IDCardNo is non-empty; this is a different object
                                // from the PatientInfoDmn checked above.
                                if (PatientInfoDmn.Instance.IsSaveCase)
                                {
                                    SaveCaseInfo();
                                }
                                else if (BusinessDmn.Instance.IsWxQuickPres() ||
                                    BusinessDmn.Instance.IsQuickPres())
                                {
                                    var log = string.Format("快速处方直接保存电子病历," +
                                        "phone：{0};IdNumber:{1}",
                                        PatientInfoDmn.Instance.Phone,
                                        PatientInfoDmn.Instance.IdNumber);
                                    PelveNo.Instance.WriteLog(log, PelveNoTypeEnum.businessLog);

                                    SaveCaseInfo();
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(PatientDmn.Instance.IDCardNo))
                                    {
                                        var log = string.Format("保存电子病历," +
                                            "phone：{0};IdNumber:{1}",
                                            PatientInfoDmn.Instance.Phone,
                                            PatientInfoDmn.Instance.IdNumber);
                                        PelveNo.Instance.WriteLog(log, PelveNoTypeEnum.businessLog);

                                        SaveCaseInfo();
                                    }
                                }
                            }

                            // The remark statistics have their own try, so a failure here is
                            // logged and does not trigger the fallback-file catch of the outer
                            // block.
                            try
                            {
                                //常用备注统计

                                if (!String.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData?.Remark))
                                    if (PatientDmn.Instance.inquiryDmnData?.Remark != "暂无")
                                        if (PatientDmn.Instance.inquiryDmnData?.Remark != "暂")
                                            if (PatientDmn.Instance.inquiryDmnData?.Remark != "无")
                                            {
                                                bool found = false;
                                                // Only the first entry whose text equals the trimmed
                                                // remark is counted. The placeholder checks above
                                                // compare the untrimmed remark, so text such as " 无"
                                                // with a leading space passes them.
                                                foreach (var remcahc in systemDmn.Instance.remarks)
                                                {
                                                    if (remcahc.remark == PatientDmn.Instance.inquiryDmnData.Remark.Trim())
                                                    {
                                                        found = true;
                                                        remcahc.useTimes++;
                                                        break;
                                                    }
                                                }
                                                if (found == false)
                                                {
                                                    // A new remark goes just before the first entry
                                                    // whose useTimes is 1, which keeps higher counts
                                                    // ahead of it; if there is no such entry it is
                                                    // appended. Example: counts [5,3,1,1] puts the new
                                                    // entry at index 2, giving [5,3,1,1,1].
                                                    var hasOneIndex = -1;

                                                    for (int i = 0; i < systemDmn.Instance.remarks.Count; i++)
                                                    {
                                                        if (systemDmn.Instance.remarks[i].useTimes == 1)
                                                        {
                                                            hasOneIndex = i;
                                                            break;
                                                        }
                                                    }

                                                    if (hasOneIndex == -1)
                                                    {
                                                        systemDmn.Instance.remarks.Add(new RemarkCach()
                                                        {
                                                            remark = PatientDmn.Instance.inquiryDmnData.Remark.Trim(),
                                                            useTimes = 1
                                                        });
                                                    }
                                                    else
                                                    {
                                                        systemDmn.Instance.remarks.Insert(hasOneIndex, new RemarkCach()
                                                        {
                                                            remark = PatientDmn.Instance.inquiryDmnData.Remark.Trim(),
                                                            useTimes = 1
                                                        });

                                                    }
                                                }
                                                else
                                                {
                                                    // The list is re-sorted by useTimes descending only
                                                    // after an existing entry was incremented. List.Sort
                                                    // is not stable, so entries with equal counts may
                                                    // change order.
                                                    systemDmn.Instance.remarks.Sort((d1, d2) =>
                                                    {
                                                        return d2.useTimes - d1.useTimes;
                                                    });
                                                }

                                                // The file sits under the application base
                                                // directory. The whole list is rewritten each time,
                                                // and the old file is deleted first.
                                                string spath = AppDomain.CurrentDomain.BaseDirectory + "remarks.json";
                                                if (File.Exists(spath))
                                                    File.Delete(spath);
                                                JsonHelper.SaveObjectToFile(spath, systemDmn.Instance.remarks);
                                            }
                            }
                            catch (Exception exp)
                            {
                                BusinessLog.GetLog().WriteLog(exp.ToString());
                            }

                            // A paused or pause-pending pharmacist sends Heart(2) here; any
                            // failure of that call is ignored.
                            if (StatusInfoDmn.Instance.isPharWaitPause
                                || StatusInfoDmn.Instance.isPharPause)
                            {
                                try
                                {
                                    appm.Heart(2);
                                }
                                catch { }
                            }
                        }
                        catch
                        {
                            try
                            {
                                // Fallback for busiType 1, and for busiType 9 unless docking_type
                                // equals "B00130006". The end-call arguments are saved as a
                                // positional string list, so their order matters: longitude,
                                // latitude, address, diagnosis, main complaint, consultType,
                                // docking_type, custID, hospital diagnose.
                                if (BusinessDmn.Instance.busiType == 1
                                    || (BusinessDmn.Instance.busiType == 9 && BusinessDmn.Instance.wxParam?.docking_type != "B00130006"))
                                {
                                    List<string> ls = new List<string>();
                                    ls.Add(UserDmn.Instance.PhoneSpecialData.Longitude);
                                    ls.Add(UserDmn.Instance.PhoneSpecialData.Latitude);
                                    ls.Add(PatientDmn.Instance.Address);
                                    ls.Add(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString);
                                    ls.Add(PatientDmn.Instance.inquiryDmnData.MainSuit);
                                    if (BusinessDmn.Instance.wxParam != null)
                                    {

                                        ls.Add(BusinessDmn.Instance.wxParam.consultType.ToString());
                                    }
                                    else
                                    {
                                        // Without wxParam, consultType is stored as "0" and
                                        // docking_type as an empty string, so the list keeps the
                                        // same length and positions.
                                        ls.Add("0");
                                    }
                                    if (BusinessDmn.Instance.wxParam != null)
                                    {

                                        // If wxParam exists but docking_type is null, ToString
                                        // throws here. The empty catch at the end of this fallback
                                        // then swallows it, and no file is written.
                                        ls.Add(BusinessDmn.Instance.wxParam.docking_type.ToString());
                                    }
                                    else
                                    {
                                        ls.Add("");
                                    }
                                    if (BusinessDmn.Instance.wxParam?.custInfo != null)
                                    {

                                        ls.Add(BusinessDmn.Instance.wxParam.custInfo.custID.ToString());
                                    }
                                    else
                                    {
                                        ls.Add("");
                                    }
                                    ls.Add(PatientDmn.Instance.inquiryDmnData.IntHospitalDiagnose.ToString());

                                    // "TempBusi\\" is a relative path, so it resolves against the
                                    // current working directory, not the base directory used for
                                    // remarks.json.
                                    if (!Directory.Exists("TempBusi\\"))
                                    {
                                        Directory.CreateDirectory("TempBusi\\");
                                    }

                                    JsonHelper.SaveObjectToFile("TempBusi\\" + BusinessDmn.Instance.busiId.ToString() + ".json", ls);
                                }
                                else if (BusinessDmn.Instance.IsPcBusiness())
                                {
                                    try
                                    {
                                        List<string> ls = new List<string>();
                                        // For PC businesses, only the phone is kept, and only when
                                        // GetIsPhoneNeedCheck is true for this business and
                                        // secondary type and the phone is non-empty. A file is
                                        // written only when the list ends up non-empty.
                                        if (ConsultWndFactory.Instance.GetIsPhoneNeedCheck(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString()))
                                        {
                                            if (!string.IsNullOrEmpty(PatientDmn.Instance.Phone))
                                            {
                                                ls.Add(PatientDmn.Instance.Phone);
                                            }
                                        }
                                        if (ls?.Count > 0)
                                        {
                                            if (!Directory.Exists("TempBusiPhone\\"))
                                            {
                                                Directory.CreateDirectory("TempBusiPhone\\");
                                            }

                                            JsonHelper.SaveObjectToFile("TempBusiPhone\\" + BusinessDmn.Instance.busiId.ToString() + ".json", ls);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            catch { }
                        }

                    }
                    // Sent with a null payload whenever a running or assigned business ends,
                    // whatever branch was taken above.
                    Messenger.Default.Send<object>(null, "StopLocationChecker");
                    // cmd.data 1, 2 or 3, picture-only businesses and mode C businesses finish at
                    // once, so isWaitToEnd is cleared. Any other value leaves isWaitToEnd as set
                    // above and does not call FinallyEnd; a later command with cmd.data 1 then
                    // takes the branch further down, uploads, and finishes.
                    if ((int)cmd.data == 1 || (int)cmd.data == 2 || (int)cmd.data == 3 || BusinessDmn.Instance.onlyPicture || BusinessDmn.Instance.IsModeCBusiness())
                    {
                        StatusInfoDmn.Instance.isWaitToEnd = false;
                        if (BusinessDmn.Instance.onlyPicture)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(BusinessDmn.Instance.recordFile))
                                {
                                    // The record file is renamed to carry the business type and id
                                    // as a prefix. Example: "C:\rec\a.wav" with busiType 2 and
                                    // busiId 15 becomes "C:\rec\2_15_a.wav". Without a backslash
                                    // the index is -1, and the prefix goes in front of the whole
                                    // path.
                                    var befStata = BusinessDmn.Instance.recordFile.LastIndexOf('\\');
                                    var newFile = BusinessDmn.Instance.recordFile.Substring(0, befStata + 1) +
                                        BusinessDmn.Instance.busiType.ToString() + "_" +
                                        BusinessDmn.Instance.busiId.ToString() + "_" +
                                        BusinessDmn.Instance.recordFile.Substring(befStata + 1, BusinessDmn.Instance.recordFile.Length - befStata - 1);
                                    File.Move(BusinessDmn.Instance.recordFile, newFile);
                                }
                            }
                            catch (Exception exp)
                            {
                                BusinessLog.GetLog().WriteLog($"录音文件:{BusinessDmn.Instance.recordFile}," +
                                    $"审方结束后录音文件重命名失败，{exp.Message}");
                            }
                        }
                        else if ((int)cmd.data != 3)
                        {
                            CommandWorker.Instance.UploadRecordFile();
                        }

                        CommandWorker.Instance.FinallyEnd();
                    }
                    else
                    {
                        try
                        {
                            // When finishing is deferred, Heart(1) is sent unless the pharmacist
                            // is paused or waiting to pause, and the record file is still
                            // uploaded. Errors in either call are ignored.
                            if (!StatusInfoDmn.Instance.isPharWaitPause
                                && !StatusInfoDmn.Instance.isPharPause)
                            {
                                appm.Heart(1);
                            }

                            CommandWorker.Instance.UploadRecordFile();
                        }
                        catch { }
                    }

                }
                else if ((int)cmd.data == 1)
                {
                    CommandWorker.Instance.UploadRecordFile();
                    if (StatusInfoDmn.Instance.isWaitToEnd)
                    {
                        CommandWorker.Instance.FinallyEnd();
                    }
                }
                else
                {
                    if (!StatusInfoDmn.Instance.isWaitToEnd)
                    {
                        CommandWorker.Instance.FinallyEnd();
                    }
                }
                // onlyPicture is read here before the finally block clears it, so the regulator
                // log still sees this business's value.
                if (BusinessDmn.Instance.onlyPicture)
                {
                    RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"审核处方业务已结束，业务id：{BusinessDmn.Instance.busiId} 。");
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception propagates after the finally block has reset state and set
                // response.
                throw ex;
            }
            finally
            {
                // response gets cmd.data on every exit, including the uninitialized case and
                // rethrown exceptions.
                response = cmd.data;
                BusinessDmn.Instance.code = "";
                CommandLog.GetLog().WriteLog($"HandleEndBusiness set BusinessInfoDmn.Instance.originBusiId = 0");
                BusinessDmn.Instance.originBusiId = 0;
                BusinessDmn.Instance.videoPayId = 0;
                BusinessDmn.Instance.videoApptId = 0;
                // textPayId is reset to -1, while the other id fields above go back to 0.
                BusinessDmn.Instance.textPayId = -1;
                BusinessDmn.Instance.onlyPicture = false;
                BusinessDmn.Instance.dyUserId = "";

                // The UDP flags and talk times are cleared for the next business, and the talk
                // times are set to DateTime.MinValue.
                StatusInfoDmn.Instance.isUdpReady = false;
                StatusInfoDmn.Instance.isRefreshingUdp = false;
                StatusInfoDmn.Instance.talkEndTime = DateTime.MinValue;
                StatusInfoDmn.Instance.talkStartTime = DateTime.MinValue;

                // Both Agora flags are cleared whatever happened above, including when
                // LeaveChannel failed or a join was still in progress.
                BusinessDmn.Instance.isAgJoininged = false;
                BusinessDmn.Instance.isAgJoining = false;

                BusinessDmn.Instance.presUrl = "";
            }
        }

    }
}
