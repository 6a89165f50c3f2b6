/*
 * Drives the video consultation screen. It tracks the doctor's online or pause status, the
 * patient's details, the drugs the doctor picks for a prescription, and the payment confirmation
 * when a business ends. Nearly all input arrives as MVVM Light Messenger messages registered in
 * the constructor. Output leaves as Messenger sends or as BusinessWrapper requests named by
 * string. Most state lives in shared singletons such as BusinessDmn, PatientInfoDmn, DrugInfoDmn
 * and PresInfoChecker. A task moves from "NewTask" (reset) to "ReceiveTask" (snapshot payment
 * data, load history), then through drug selection and "PrepareRecommandDurgsOver" (push drugs),
 * and finally to "PrepareEndTaskOver" and EndBusiness.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Common.Tools;
using BusinessModule;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using RALTEVEX.ChatUI.Views;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Utility;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Tools;
using RALTEVEX.Log;
using RALTEVEX.IocFactory;
using RALTEVEX.Trade.OldWebService;

using RALTEVEX.ChatUI.Models;
using RALTEVEX.Domain.Command;

using RALTEVEX.Domain.Common;
using CommonServiceLocator;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class VideoConsultViewModel : ViewModelBase
    {
        private VideoViewModel _videoView;
        private ShowBussinessViewModel _showBussinessView;

        /// <summary>
        /// Resolved from the service locator on first read and cached. The shared VideoViewModel is
        /// fetched only when a member such as NewTaskInitData, PayMoneyDeal or EndBusiness first
        /// reads ConsultTime or VideoErrorInfo.
        /// </summary>
        private VideoViewModel videoView
        {
            get{
                if(_videoView == null)
                {
                    _videoView = ServiceLocator.Current.GetInstance<VideoViewModel>();
                }
                return _videoView;
            }
        }
        /// <summary>
        /// Resolved lazily from the service locator and cached in the same way as videoView.
        /// </summary>
        private ShowBussinessViewModel showBussinessView
        {
            get{
                if (_showBussinessView == null)
                {
                    _showBussinessView = ServiceLocator.Current.GetInstance<ShowBussinessViewModel>();
                }
                return _showBussinessView;
            }
        }

        private BusinessModule.Business business;

        /// <summary>
        /// Snapshot of payment values copied from BusinessDmn and UserDmn by the "ReceiveTask"
        /// handler. PayMoneyDeal works from these copies instead of the live singletons. The -1, 0
        /// and empty defaults mean nothing was captured, so PayMoneyDeal only prompts when a pay
        /// id, appointment id, user appointment, or coupon id with code is present.
        /// </summary>
        private long tempBusiId = -1;
        private int tempBusiType = -1;
        private string tempBusiCode = "";
        private long tempPayId = 0;
        private int tempSourceType = 0;
        private long tempApptId = 0;
        private string tempCouponCode = "";
        private long tempCouponId = 0;
        private string tempUserId = "";
        /// <summary>
        /// Cleared by EndBusiness when the video failed to start, which makes SavePatientInfo skip
        /// its uploads. NewTaskInitData sets it back to true for every task.
        /// </summary>
        private bool needSave = true;
        /// <summary>
        /// True while a third-party stock query from the "DrugNumberChanged" handler is
        /// outstanding. OnRecommandDrug refuses to push drugs until the reply clears it.
        /// </summary>
        private bool fetchingStock = false;
        private RALTEVEX.Domain.WebService.ApptOrder tempUserAppt = null;

        /// <summary>
        /// Set once a push succeeds with at least one drug. OnEndTask reads it to decide whether to
        /// warn that nothing was recommended yet.
        /// </summary>
        private bool HasPushDrug = false;

        private DoctorStatusItem selectedDoctroStatus;
        private List<DoctorStatusItem> doctorStatusList;
        private double audioSpeed;
        private double videoSpeed;
        private int waitNum;
        /// <summary>
        /// Set in the "ReceiveTask" handler when the user is banned or their coupon or voucher is
        /// rejected. bandReason keeps the server text. EndBusiness uses both for end flag 2 and
        /// then resets isBand.
        /// </summary>
        private bool isBand = false;
        private string bandReason = "";
        private double totalPrice;

        /// <summary>
        /// Backed by BusinessDmn so every reader sees the same prescription type. The setter also
        /// passes 1 (western) or 3 (otherwise) to Business.SetPresType. It then rewrites the unit
        /// of every selected drug to DrugUnit[0] or DrugUnit[6], so DrugUnit needs at least seven
        /// entries.
        /// </summary>
        public bool IsWesternPrescription
        {
            get
            {
                return BusinessDmn.Instance.IsWesternPrescription;
            }
            set
            {
                BusinessDmn.Instance.IsWesternPrescription = value;
                this.RaisePropertyChanged(() => this.IsWesternPrescription);

                if (BusinessDmn.Instance.IsWesternPrescription)
                {
                    BusinessModule.Business.GetInstance().SetPresType(1);
                }
                else
                {
                    BusinessModule.Business.GetInstance().SetPresType(3);
                }
                foreach (var drug in this.SelectedDrugs)
                {
                    drug.Unit = BusinessDmn.Instance.IsWesternPrescription ? this.DrugUnit[0] : this.DrugUnit[6];
                }
            }
        }

        /// <summary>
        /// Reads and replaces the PatientInfoDmn singleton directly, so a new value is seen by
        /// every user of that singleton.
        /// </summary>
        public PatientInfoDmn PatientInfo
        {
            get
            {
                return PatientInfoDmn.Instance;
            }
            set
            {
                PatientInfoDmn.Instance = value;
                this.RaisePropertyChanged(() => this.PatientInfo);
            }
        }
        /// <summary>
        /// Clamps the requested volume to 0..100 and keeps mute in step: 0 or below mutes, anything
        /// above unmutes. For example, 150 stores 100 and unmutes, and -5 stores 0 and mutes. The
        /// getter truncates the master volume to a whole number before returning it.
        /// </summary>
        public double SoundSize
        {
            get
            {
                return (int)SystemVolumeCtrl.MasterVolume;
            }
            set
            {
                if (value <= 0)
                {
                    SystemVolumeCtrl.MasterVolume = 0;
                    IsSoundEnabled = false;
                }
                else if (value >= 100)
                {
                    SystemVolumeCtrl.MasterVolume = 100;
                    IsSoundEnabled = true;
                }
                else
                {
                    SystemVolumeCtrl.MasterVolume = value;
                    IsSoundEnabled = true;
                }
                this.RaisePropertyChanged(() => this.SoundSize);
                this.RaisePropertyChanged(() => this.IsSoundEnabled);
            }
        }
        /// <summary>
        /// Inverse of the system mute flag. Both false and null mute the output, and true unmutes
        /// it.
        /// </summary>
        public bool? IsSoundEnabled
        {
            get
            {
                return !SystemVolumeCtrl.IsMute;
            }
            set
            {
                if (value == false || value == null)
                {
                    SystemVolumeCtrl.IsMute = true;
                }
                else if (value == true)
                {
                    SystemVolumeCtrl.IsMute = false;
                }
                else
                {
                    return;
                }
                this.RaisePropertyChanged(() => this.IsSoundEnabled);
            }
        }

        /// <summary>
        /// Re-sends the recommendation without some drugs. With the default empty name it sends an
        /// empty list through "RecommandDrug", which withdraws everything pushed so far.
        /// </summary>
        private void WithdrawDrug(string drugName = "")
        {
            SimpleRequest rqst = new SimpleRequest();
            rqst.data = null;

            if (drugName == "")
            {
                rqst.data = new List<DrugInfo>();
                BusinessWrapper.AsyncSerialExecute("RecommandDrug", rqst);
                return;
            }

            // Builds the full list from the current selection and keeps only drugs whose
            // commonName differs from drugName. Each kept drug is cloned and the remainder is
            // re-sent. SelectedDrugs itself is not changed here.
            List<DrugInfo> oldDrugInfos = GetOldDrugList(SelectedDrugs.ToList(), true);
            List<DrugInfo> newDrugInfos = new List<DrugInfo>();
            foreach (var drug in oldDrugInfos)
            {
                if (drug.commonName != drugName)
                {
                    newDrugInfos.Add((DrugInfo)drug.Clone());
                }
            }
            rqst.data = newDrugInfos;
            BusinessWrapper.AsyncSerialExecute("RecommandDrug", rqst);
        }

        /// <summary>
        /// Runs only when a disease classification id is set. A non-blank tips string from
        /// "GetAslkTips" is shown through "ShowDoctZoneTips", and failed requests are ignored.
        /// </summary>
        private void GetDoctorZoneTips()
        {
            if (BusinessDmn.Instance.diseaseClassifyId > 0)
            {
                SimpleRequest req = new SimpleRequest();
                req.paras.Add("zoneId", BusinessDmn.Instance.diseaseClassifyId);
                BusinessWrapper.AsyncExecute("GetAslkTips", req, (rsp, result, error1) =>
                {
                    if (result)
                    {
                        string tips = (rsp as SimpleRespone).data as string;
                        if (!string.IsNullOrWhiteSpace(tips))
                        {
                            Messenger.Default.Send(tips, "ShowDoctZoneTips");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Handles "OnDurgsWithdraw". A DiagDrugTip (drug not allowed for a diagnosis) withdraws
        /// only that drug. A DiagTip (diagnosis forbids pushing drugs), a DiagSexTip (diagnosis
        /// does not fit the sex) or a RecipeCheckInfo (risk check failed) withdraws all of them.
        /// For any other object nothing is withdrawn, but the empty message is still sent.
        /// </summary>
        private void OnDrugsWithdraw(object obj)
        {
            string message = "";
            if(obj is DiagDrugTip)
            {
                DiagDrugTip drugTip = obj as DiagDrugTip;
                message = string.Format("由于药品\"{0}\" 不能用于诊断\"{1}\"，该药品已自动撤回。", drugTip.drugName, drugTip.initName);
                this.WithdrawDrug(drugTip.drugName);
            }
            else if (obj is DiagTip)
            {
                DiagTip diagTip = obj as DiagTip;
                message = string.Format("由于您选择了禁止推药的诊断\"{0}\"，先前已推荐的所有药品已自动撤回。", diagTip.initName);
                this.WithdrawDrug();
            }
            else if (obj is DiagSexTip)
            {
                DiagSexTip sexTip = obj as DiagSexTip;
                message = string.Format("由于您选择了的诊断\"{0}\"与性别\"{1}\"不符合，先前已推荐的所有药品已自动撤回。", sexTip.diagInitName, sexTip.SexName);
                this.WithdrawDrug();
            }
            else if(obj is RALTEVEX.Trade.OldWebService.RecipeCheckInfo)
            {
                RALTEVEX.Trade.OldWebService.RecipeCheckInfo item = obj as RALTEVEX.Trade.OldWebService.RecipeCheckInfo;
                message = string.Format("由于\"{0}\"，处方风险检测不通过，先前已推荐的所有药品已自动撤回。", item?.msg);
                this.WithdrawDrug();
            }

            // The same text goes to the interaction error area and to the error prompt window.
            Messenger.Default.Send<string>("推荐药品被撤回：" + message, "ShowInteractionError");
            ConfirmationErrPromptWindow.Instance.SetPromptText("推荐药品被撤回", message);
        }

        /// <summary>
        /// Loads the earlier business named by originBusiId and originBusiCode. It copies that
        /// business's patient fields, diagnoses and drugs into the current task. The insurance
        /// check runs on the historical diagnoses and drugs before they are applied. Anything
        /// thrown inside the callback is caught and ignored.
        /// </summary>
        private void SetBusinessDataToUIByID()
        {
            var request = new SimpleRequest();
            request.paras["busiId"] = BusinessDmn.Instance.originBusiId;
            request.paras["code"] = BusinessDmn.Instance.originBusiCode;
            BusinessWrapper.AsyncExecute("GetPcHistoryBusinessDetail", request, (rsp, result, exception) =>
            {
                try
                {
                    if (result)
                    {
                        var busi = (rsp as SimpleRespone)?.data as HistoryBusiness;
                        if (busi != null)
                        {
                            SetPatientByOriginId(busi);
                            List<RALTEVEX.Domain.WebService.Diagnosis> diags = DiagnosisHelper.GetDiagnosisesFromString(busi.syptmFlag);
                            List<BusinessDrug> drugs = busi.rcmds;
                            List<string> errInfos = MedicalInsuranceHelper.CheckInsuranceDiagsAndDrugs(diags, drugs);
                            SetDiagAndDrugByOriginId(diags, drugs);
                            // CheckInsuranceDiagsAndDrugs may return null; errors are sent only
                            // when a list comes back.
                            if (errInfos != null)
                            {
                                MedicalInsuranceHelper.SendErrInfo(errInfos);
                            }
                        }
                        // Sent whenever the request succeeds, even when no history record was
                        // returned, so listeners can refresh age and weight.
                        Messenger.Default.Send<object>(null, "OnGetAgeAndWeightByCode");
                    }
                }
                catch
                {

                }
            });
        }
        /// <summary>
        /// Adds each historical diagnosis to PatientInfoDmn as a TentativeDiagnosis. It then asks
        /// the server which historical drugs still exist at the current store (StoreDmn.ID).
        /// </summary>
        private static void SetDiagAndDrugByOriginId(List<RALTEVEX.Domain.WebService.Diagnosis> diags, List<BusinessDrug> drugList)
        {
            foreach (var diag in diags)
            {
                TentativeDiagnosis nItem = new TentativeDiagnosis();
                nItem.DiagnosisID = diag.id;
                nItem.DiagnosisName = diag.name;
                nItem.DiagnosisRemart = diag.remark;
                PatientInfoDmn.Instance.AddList(nItem);
            }

            if (drugList != null && drugList.Count > 0)
            {
                SimpleRequest rqst = new SimpleRequest();
                rqst.paras["storeId"] = StoreDmn.Instance.ID;
                rqst.paras["drugs"] = drugList;
                BusinessWrapper.AsyncExecute("WebCheckIsDrugsExist", rqst, (rsp, result, exception) =>
                 {
                     var drugs = (rsp as SimpleRespone)?.data as List<BusinessDrug>;
                     if (drugs != null && drugs.Count > 0)
                     {
                         var drugItems = new List<DrugItem>();
                         // Only drugs the server returned are kept, but each one is mapped from
                         // the historical entry with the same drugId. For example, if history
                         // holds drugs 5, 7 and 9 and the server returns 5 and 9, two DrugItems
                         // are built from history entries 5 and 9.
                         foreach (var drug in drugs)
                         {
                             var item = drugList.Find(p => p.drugId == drug.drugId);
                             if (item != null)
                             {
                                 var drugItem = new DrugItem();
                                 MapHelper.MapBusinessDrugToDrugItem(item, drugItem);
                                 drugItems.Add(drugItem);
                             }
                         }
                         // "DtpDrugAdd" is posted on the UI thread. This class's own registration
                         // routes it to OnDrugSelectedAtFrontEnd, which adds the drugs to the
                         // selection.
                         DispatcherHelper.CheckBeginInvokeOnUI(() =>
                         {
                             if (drugItems.Count > 0)
                             {
                                 Messenger.Default.Send(drugItems, "DtpDrugAdd");
                             }
                         });
                         // Records the restored drugs as an information item labelled with the
                         // business type name. The list is added to under BusinessDataMng's write
                         // lock.
                         var businessType = BusinessDmn.Instance.BusinessTypeString;
                         var dtpItem = new InformationDtpItem(drugItems, $"用户{businessType}业务", true, "");
                         dtpItem.BusinessTypeName = businessType;
                         BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                         {
                             BusinessDmn.Instance.InformationItems.Add(dtpItem);
                         });
                     }
                 });
            }
        }

        /// <summary>
        /// Copies the history record's patient fields into PatientInfoDmn. Name, symptom and
        /// allergy history are overwritten only when the record has a value. Sex is set only when
        /// none is known yet (empty or "0"). Weight, phone, owner flag and remark are always
        /// overwritten.
        /// </summary>
        private static void SetPatientByOriginId(HistoryBusiness busi)
        {
            if (!string.IsNullOrEmpty(busi.custName))
            {
                PelveNo.Instance.WriteLog($"SetPatientByOriginId UserName:{busi?.custName}");
                PatientInfoDmn.Instance.UserName = busi.custName;
            }

            if (string.IsNullOrEmpty(PatientInfoDmn.Instance.Sex) || PatientInfoDmn.Instance.Sex == "0")
            {
                // Two sex codes are translated to "1" and "2"; any other non-empty code is stored
                // as it is.
                if (busi.custSex == "S00030001")
                {
                    PatientInfoDmn.Instance.Sex = "1";
                }
                else if (busi.custSex == "S00030002")
                {
                    PatientInfoDmn.Instance.Sex = "2";
                }
                else if (!string.IsNullOrEmpty(busi.custSex))
                {
                    PatientInfoDmn.Instance.Sex = busi.custSex;
                }
            }

            // A month age that divides by 12 is shown in years, otherwise in months. For example,
            // 24 gives Age "2" with unit 岁 (years), and 18 gives "18" with unit 月 (months). Zero
            // or a negative value leaves age and unit untouched.
            int monthAge = busi.monthAge;
            if (monthAge > 0)
            {
                PatientInfoDmn.Instance.Age = monthAge % 12 == 0 ? (monthAge / 12).ToString() : monthAge.ToString();
                if (monthAge % 12 == 0)
                {
                    PatientInfoDmn.Instance.AgeUnit = "岁";
                }
                else
                {
                    PatientInfoDmn.Instance.AgeUnit = "月";
                }
            }
            PatientInfoDmn.Instance.Weight = busi.weight;

            // Falls back to phoneNum when custPhone is empty.
            PatientInfoDmn.Instance.Phone = (string.IsNullOrEmpty(busi.custPhone)) ? busi.phoneNum : busi.custPhone;

            PatientInfoDmn.Instance.IsOwner = busi.isOwner;

            if (!string.IsNullOrEmpty(busi.symptom))
            {
                PatientInfoDmn.Instance.MainSuit = busi.symptom;
            }
            if (!string.IsNullOrEmpty(busi.guoms))
            {
                PatientInfoDmn.Instance.AllergicHistory = busi.guoms;
            }
            // Wx, Wx prescription and App businesses take the remark from pharmAdvice; every other
            // business type uses remark.
            if (BusinessDmn.Instance.IsWxBusiness() || BusinessDmn.Instance.IsWxPres() || BusinessDmn.Instance.IsAppBusiness())
            {
                PatientInfoDmn.Instance.Remark = busi.pharmAdvice;
            }
            else
            {
                PatientInfoDmn.Instance.Remark = busi.remark;
            }
        }

        /// <summary>
        /// Resets per-task state on the UI thread when "NewTask" arrives. SelectedDrugs is cleared
        /// before IsWesternPrescription is set, so the unit loop in that setter has nothing to
        /// rewrite, but SetPresType(1) is still applied. The doctor status shown follows Business:
        /// pause (0) while pausing or paused, online (1) otherwise.
        /// </summary>
        private void NewTaskInitData()
        {
            // Re-arms the one-time upload guard used by PrepareRecommandDurgsOver for the new
            // task.
            isWebUPloadBusinessDrugs = false;

            HasPushDrug = false;
            SelectedDrugs.Clear();

            IsWesternPrescription = true;

            isBand = false;
            fetchingStock = false;
            if (BusinessModule.Business.GetInstance().IsWaitPause() || BusinessModule.Business.GetInstance().IsPause())
            {
                this.SelectedDoctroStatus = this.DoctorStatussList.Find(d => d.Status == 0);
            }
            else
            {
                this.SelectedDoctroStatus = this.DoctorStatussList.Find(d => d.Status == 1);
            }
            // Whether the patient's phone must be validated depends on the business type and
            // secondary type pair.
            PatientInfoDmn.Instance.IsPhoneNeedValidation = ConsultWndFactory.Instance.GetIsPhoneNeedCheck(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString());
            videoView.ConsultTime = 0;

            needSave = true;

            // Price and insurance flag are reset here. Insurance also changes the background given
            // to drugs in AddDrugToSelected.
            TotalPrice = 0;
            IsMInsuranceBusi = BusinessDmn.Instance.IsMInsuranceBusiness;
            // Drops conflicts found for the previous task so OnRecommandDrug does not ask about
            // them again.
            drugConflicts?.Clear();

            Messenger.Default.Send<object>(null, "SetPrescriptionInit");
            PelveNo.Instance.WriteLog("NewTaskInitData HideVideoPrompt");
            Messenger.Default.Send<object>(null, "HideVideoPrompt");
        }

        /// <summary>
        /// Mirrors a resume done elsewhere by selecting the online (status 1) entry. Exceptions are
        /// swallowed.
        /// </summary>
        private void ResumeEvent(object obj)
        {
            try
            {
                var temp = this.DoctorStatussList.Find(d => d.Status == 1);
                this.SelectedDoctroStatus = temp;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Mirrors a pause done elsewhere by selecting the pause (status 0) entry. Exceptions are
        /// swallowed.
        /// </summary>
        private void PauseEvent(object obj)
        {
            try
            {
                var temp = this.DoctorStatussList.Find(d => d.Status == 0);
                this.SelectedDoctroStatus = temp;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reacts to the business ending, either through the "EndBusiness" message or directly from
        /// ExecEndTaskCmd with the EndTask response. It does nothing unless this view handles the
        /// business. The push-drug timer is stopped at once, and the rest is queued on the UI
        /// thread because it opens dialogs and changes bound properties. eventArgs.data must be a
        /// boxed int end flag.
        /// </summary>
        private void EndBusiness(ResultEventArgs eventArgs)
        {
            if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
            {
                return;
            }
            ClosePushDrugButtonEnableTimer();
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                try
                {
                    if (eventArgs?.error != null)
                    {
                        PelveNo.Instance.WriteLog("EndBusiness.error.message=\n" + eventArgs.error.Message);
                    }
                    IsChooseDrugChecked = false;
                    IsSearchDrugChecked = false;
                    int flag = (int)eventArgs.data;

                    string errorMsg = "";
                    // PayMoneyDeal may open modal charge dialogs, so the end message below appears
                    // only after the doctor answers them.
                    PayMoneyDeal();
                    // Flag 0 means the user ended the business and 1 means the doctor did. Flag 2
                    // shows a network-failure prompt, or, when isBand is set, the ban or coupon
                    // reason captured at ReceiveTask (a default text if that reason is empty). Any
                    // other value gives a generic message.
                    if (flag == 0)
                    {
                        errorMsg = "用户结束了业务";
                    }
                    else if (flag == 1)
                    {
                        errorMsg = "您结束了业务";
                    }
                    else if (flag == 2)
                    {
                        if (false == isBand)
                        {
                            errorMsg = "网络异常，当前业务已结束！";
                            ConfirmationErrPromptWindow.Instance.SetPromptText(errorMsg, "若接到新业务，您可以稍后补录异常反馈。");
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(bandReason))
                            {
                                errorMsg = "用户被禁用";
                            }
                            else
                            {
                                errorMsg = bandReason;
                            }
                            ConfirmationErrPromptWindow.Instance.SetPromptText(errorMsg, "");
                        }
                    }
                    else
                    {
                        errorMsg = "业务结束了";
                    }
                    // Reset so a later network failure is not reported as a ban.
                    isBand = false;

                    Messenger.Default.Send(errorMsg, "ShowSysMessage");
                    
                    // For these four video start-up failures, an evaluation tagged 闪断 is uploaded
                    // with the error text. Saving the consultation is then turned off, and
                    // busiEndTime is moved 270 seconds into the past.
                    if (videoView.VideoErrorInfo == "没有摄像头" ||
                       videoView.VideoErrorInfo == "调用SDK启动对讲接口失败" ||
                       videoView.VideoErrorInfo == "调用SDK启动视频失败" ||
                       videoView.VideoErrorInfo == "调用SDK启动音频失败"
                       )
                    {
                        business.UploadBusiEvaluation(tempBusiId, tempBusiType, "闪断", "", videoView.VideoErrorInfo,null);
                        needSave = false;  // 不保存问诊信息。
                        BusinessDmn.Instance.busiEndTime = DateTime.Now.AddSeconds(-270);
                    }
                }
                catch
                {

                }

            });
            // Runs immediately, before the UI work queued above.
            PatientInfoDmn.Instance.IsQuickPrescription = false;
        }

        /// <summary>
        /// Asks the doctor whether to charge the user, then confirms the payment on the server from
        /// the values snapshotted at ReceiveTask.
        /// </summary>
        private void PayMoneyDeal()
        {
            // When isTaiji is set, the doctor is asked first and the answer is stored in
            // taijiIsNormal. This is independent of the charge decision below.
            if (BusinessDmn.Instance.isTaiji)
            {
                bool bPay = ShowConfirmWnd();
                BusinessDmn.Instance.taijiIsNormal = bPay;
            }
            PelveNo.Instance.WriteLog($"PayMoneyDeal videoPayId={tempPayId},ConsultTime={videoView.ConsultTime},couponId={tempCouponId},couponCode={tempCouponCode},busiType={tempBusiType}");
            // Prompts only when something chargeable was captured: a pay id, an appointment id, a
            // user appointment, or a coupon id together with its code.
            if (tempPayId != 0 || tempApptId != 0 || tempUserAppt != null || (tempCouponId != 0 && !string.IsNullOrEmpty(tempCouponCode)))
            {
                // When ConsultTime is below 60, the doctor is not asked and the captured values
                // stay in place.
                if (videoView.ConsultTime >= 60)
                {
                    bool flag = ShowConfirmWnd();
                    if (flag)
                    {
                        // The first matching source wins. A user appointment confirms with its
                        // ticket, appointment, source type and code. A coupon is marked used
                        // through UpdateWxCoupon with the user id parsed to long (0 if it does not
                        // parse). busiType 9 confirms the pay id with appointment 0 and source
                        // type 1. Anything else confirms pay id and appointment with the captured
                        // source type. flag is true in this branch, so the pay argument is always
                        // 1.
                        if (tempUserAppt != null)
                        {
                            business.WebConfirmPay(tempBusiId, tempUserAppt.ticketId, tempUserAppt.apptId, flag ? 1 : 0, tempUserAppt.sourceType, tempUserAppt.code);
                        }
                        else if (tempCouponId != 0 && !string.IsNullOrEmpty(tempCouponCode))
                        {
                            long uId = 0;
                            long.TryParse(this.tempUserId, out uId);
                            business.UpdateWxCoupon(this.tempBusiId, Convert.ToInt64(uId), this.tempCouponId, this.tempCouponCode);
                        }
                        else if (tempBusiType == 9)
                        {
                            business.WebConfirmPay(tempBusiId, tempPayId, 0, flag ? 1 : 0, 1, tempBusiCode);
                        }
                        else
                        {
                            business.WebConfirmPay(tempBusiId, tempPayId, tempApptId, flag ? 1 : 0, tempSourceType, tempBusiCode);
                        }
                    }
                    // Cleared whether or not the doctor agreed. A second call in the same task,
                    // such as the one from EndBusiness after ExecEndTaskCmd has run, then finds
                    // nothing to charge.
                    tempUserAppt = null;
                    tempCouponId = 0;
                    tempCouponCode = "";
                    tempPayId = 0;
                    tempApptId = 0;
                    tempSourceType = 0;
                    tempUserId = "";
                }
            }
        }
        /// <summary>
        /// Sends a "WebConfirmPay" request with bPay encoded as 1 or 0. It then reports 扣费成功
        /// (charge succeeded) or the failure message through "ShowSysMessage".
        /// </summary>
        private void CallWebConfirmPay(long busiId, long ticketId, long apptId, bool bPay, int sourceType, string code)
        {
            SimpleRequest req = new SimpleRequest();
            req.paras.Add("busiId", busiId);
            req.paras.Add("ticketId", ticketId);
            req.paras.Add("apptId", apptId);
            req.paras.Add("bPay", bPay ? 1 : 0);
            req.paras.Add("sourceType", sourceType);
            req.paras.Add("code", code);
            BusinessWrapper.AsyncExecute("WebConfirmPay", req, (rsp, result, error) =>
            {
                if (result)
                {
                    Messenger.Default.Send("扣费成功！", "ShowSysMessage");
                }
                else
                {
                    Messenger.Default.Send("扣费失败！错误：" + error.Message, "ShowSysMessage");
                }
            });
        }
        /// <summary>
        /// Shows two modal confirmations in a row. Charging is agreed only when both return true,
        /// and the second is skipped when the first is declined or closed.
        /// </summary>
        private bool ShowConfirmWnd()
        {
            PelveNo.Instance.WriteLog("弹出确认扣费对话框!");
            var confirmWnd1 = ViewIocFactory.GetInstance("PayConfirmWindow2", true) as Window;
            bool bPay = confirmWnd1.ShowDialog() == true ? true : false;
            if (bPay)
            {
                var confirmWnd2 = ViewIocFactory.GetInstance("PayConfirmWindow3", true) as Window;
                bPay = confirmWnd2.ShowDialog() == true ? true : false;
            }
            PelveNo.Instance.WriteLog(string.Format("医生确认是否扣费:{0}!", bPay));
            return bPay;
        }
        /// <summary>
        /// Modal, always-on-top pause notice. Only an explicit true result counts as agreement, so
        /// closing the window counts as cancel.
        /// </summary>
        private bool ShowPauseNotice()
        {
            Window noticeWnd = ViewIocFactory.GetInstance("PauseNoticeWindow", true) as Window;
            noticeWnd.Topmost = true;
            bool bResult = false;
            bool? ret = noticeWnd.ShowDialog();
            if (ret == true)
            {
                bResult = true;
            }
            else
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Waiting-queue length from the "WaitNum" message. A payload that is not a boxed int is
        /// ignored and the old value is kept.
        /// </summary>
        private void SetWaitNum(object data)
        {
            try
            {
                WaitNum = (int)data;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Expects a double array with the audio bitrate at index 0 and the video bitrate at index
        /// 1.
        /// </summary>
        private void SetAVBitrats(object data)
        {
            double[] avBit = (double[])data;
            AudioSpeed = avBit[0];
            VideoSpeed = avBit[1];
        }

        /// <summary>
        /// Falls back to the online (status 1) entry while nothing has been chosen. OnDisconnect
        /// sets it to doctorOfflineStatus, which is not part of DoctorStatussList.
        /// </summary>
        public DoctorStatusItem SelectedDoctroStatus
        {
            get
            {
                if (selectedDoctroStatus == null)
                {
                    selectedDoctroStatus = DoctorStatussList.Find(d => d.Status == 1);
                }
                return selectedDoctroStatus;
            }
            set
            {
                selectedDoctroStatus = value;
                this.RaisePropertyChanged(() => this.SelectedDoctroStatus);
            }
        }
        /// <summary>
        /// Kept outside DoctorStatussList so offline (status 2) can be displayed but never offered
        /// for selection.
        /// </summary>
        private DoctorStatusItem doctorOfflineStatus = new DoctorStatusItem { ImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/16px/offline.png", Str = "离线", Status = 2 };
        /// <summary>
        /// Built on first read with two entries: online (status 1) and pause (status 0). Code
        /// throughout this class finds entries by Status, so those values must stay as they are.
        /// </summary>
        public List<DoctorStatusItem> DoctorStatussList
        {
            get
            {
                if (doctorStatusList == null)
                {
                    doctorStatusList = new List<DoctorStatusItem>();
                    doctorStatusList.Add(new DoctorStatusItem { ImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/16px/online.png", Str = "在线", Status = 1 });
                    doctorStatusList.Add(new DoctorStatusItem { ImgUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/16px/busy.png", Str = "暂停", Status = 0 });
                }
                return doctorStatusList;
            }
            set
            {
                doctorStatusList = value;
                this.RaisePropertyChanged(() => this.DoctorStatussList);
            }
        }
        public double AudioSpeed
        {
            get
            {
                return audioSpeed;
            }
            set
            {
                audioSpeed = value;
                this.RaisePropertyChanged(() => this.AudioSpeed);
            }
        }
        public double VideoSpeed
        {
            get
            {
                return videoSpeed;
            }
            set
            {
                videoSpeed = value;
                this.RaisePropertyChanged(() => this.VideoSpeed);
            }
        }
        public int WaitNum
        {
            get
            {
                return waitNum;
            }
            set
            {
                waitNum = value;
                this.RaisePropertyChanged(() => this.WaitNum);
            }
        }

        /// <summary>
        /// Loaded once in the constructor as DosageConfig.xml's NewDosage == "1". When false,
        /// CallGetCategorysCmd returns at once and no automatic dosage lookups happen.
        /// </summary>
        public bool bNewDosage { get; set; }
        /// <summary>
        /// True only when new dosage is on and the business's third drug type lacks the DTP bit.
        /// These are the same conditions under which CallGetCategorysCmd queries dosages.
        /// </summary>
        public bool IsApsEnable
        {
            get
            {
                bool bEnable = false;
                if (this.bNewDosage)
                {
                    if (!IsDtp())
                    {
                        bEnable = true;
                    }
                }
                return bEnable;
            }
        }

        public RelayCommand EndTaskCommand { get; private set; }
        public RelayCommand LoadCommand { get; private set; }
        public RelayCommand UnLoadCommand { get; private set; }
        public RelayCommand DrugRecommandCommand { get; private set; }

        /// <summary>
        /// Joins the list with commas for the stock log line. For example, ["a","b"] gives "a,b",
        /// and null gives an empty string.
        /// </summary>
        private string arrayToString(List<string> array)
        {
            string str = "";
            if (array != null)
            {
                foreach (string items in array)
                {
                    str += items;
                    if (items != array.Last())
                    {
                        str += ",";
                    }
                }
            }
            return str;
        }
        
        /// <summary>
        /// Sets the default online status, creates the commands, reads the dosage flag and
        /// subscribes to every message this view model reacts to.
        /// </summary>
        public VideoConsultViewModel()
        {

            selectedDoctroStatus = DoctorStatussList.Find(d => d.Status == 1);
            // Command
            EndTaskCommand = new RelayCommand(OnEndTask);
            LoadCommand = new RelayCommand(OnLoad);
            UnLoadCommand = new RelayCommand(OnUnLoad);
            DrugRecommandCommand = new RelayCommand(OnRecommandDrug);
            // Read from configuration once; changing DosageConfig.xml later has no effect on an
            // existing instance.
            bNewDosage = ConfigHelper.GetXmlConfig("DosageConfig.xml", "NewDosage") == "1";

            business = Business.GetInstance();

            // The bool carried by "PrepareEndTaskOver" becomes isSave in ExecEndTaskCmd. The bool
            // carried by "PrepareRecommandDurgsOver" decides whether PrepareRecommandDurgsOver
            // pushes drugs at all.
            Messenger.Default.Register<bool>(this, "PrepareEndTaskOver", ExecEndTaskCmd);
            Messenger.Default.Register<bool>(this, "PrepareRecommandDurgsOver", PrepareRecommandDurgsOver);
            Messenger.Default.Register<ResultEventArgs>(this, "EndBusiness", EndBusiness);

            Messenger.Default.Register<object>(this, "AVBitrats", SetAVBitrats);
            Messenger.Default.Register<object>(this, "WaitNum", SetWaitNum);

            Messenger.Default.Register<DrugItem>(this, "DrugChecked", OnDrugSelected);
            Messenger.Default.Register<DrugItem>(this, "DrugUnchecked", OnDrugUnselected);
            // DTP additions and cooperating-drug additions both go through
            // OnDrugSelectedAtFrontEnd, which also receives the drugs restored by
            // SetDiagAndDrugByOriginId.
            Messenger.Default.Register<List<DrugItem>>(this, "DtpDrugAdd", OnDrugSelectedAtFrontEnd);
            Messenger.Default.Register<List<DrugItem>>(this, "CooperateDrugsAdd", OnDrugSelectedAtFrontEnd);
            Messenger.Default.Register<DrugItem>(this, "SelectedDrugAdd", OnDrugAdd);
            Messenger.Default.Register<DrugItem>(this, "SelectedDrugMinu", OnDrugMinu);
            Messenger.Default.Register<string>(this, "SelectedDrugClear", OnDrugClear);
            // Checks third-party stock whenever a DrugItem's quantity changes. The check is
            // skipped when the drug has no chain or store selling id, and in DTP business. It also
            // runs only for a Wx business with a non-empty store array, or a PC business whose
            // chain needs a third-party check. The object[] registration for the same token
            // further down is told apart by message type.
            Messenger.Default.Register<DrugItem>(this, "DrugNumberChanged", (DrugItem drugItem) =>
            {
                if (drugItem.chainSelld <= 0 && drugItem.storeSelld <= 0)
                {
                    UserLog.GetLog().WriteLog($"{drugItem.Name} 药品没有在售id，无需获取第三方库存");
                    return;
                }
                if (BusinessDmn.Instance.IsDtpBusiness())
                {
                    UserLog.GetLog().WriteLog($"{drugItem.Name} DTP业务无需获取第三方库存");
                    return;
                }
                if ((BusinessDmn.Instance.IsWxBusiness() && BusinessDmn.Instance.wxParam?.storeArray != null && BusinessDmn.Instance.wxParam.storeArray.Count > 0) ||
                    (BusinessDmn.Instance.IsPcBusiness() && BusinessModule.WebService.ThirdPartyService.GetInstance().IsNeedCheckThird(StoreDmn.Instance.chainID)))
                {
                    // Runs on a separate task, so building the request and logging stay off the
                    // caller's thread.
                    new Task(() =>
                    {
                        try
                        {
                            // 检查有无第三方库存
                            List<WxDrug> wxDrugs = new List<WxDrug>();
                            SimpleRequest req = new SimpleRequest();
                            string str = "";
                            // Wx parameters take priority over the store settings. The selling id
                            // sent is the chain one when saleFlag is 0 and the store one
                            // otherwise, with the quantity truncated to int.
                            if (BusinessDmn.Instance.wxParam != null)//小程序业务
                            {
                                var wxParam = BusinessDmn.Instance.wxParam;
                                wxDrugs.Add(new WxDrug { onsellId = wxParam.saleFlag == 0 ? drugItem.chainSelld : drugItem.storeSelld, count = (int)drugItem.Number });
                                req.paras.Add("chainId", wxParam.chainId);
                                req.paras.Add("drugs", wxDrugs);
                                req.paras.Add("storeArray", wxParam.storeArray);
                                req.paras.Add("appKey", wxParam.source);
                                req.paras.Add("storeId", wxParam.storeId);

                                str = "小程序业务";
                            }
                            else if (StoreDmn.Instance.ID >= 0)//蓝九天业务
                            {
                                wxDrugs.Add(new WxDrug { onsellId = StoreDmn.Instance.saleFlag == 0 ? drugItem.chainSelld : drugItem.storeSelld, count = (int)drugItem.Number });
                                req.paras.Add("chainId", StoreDmn.Instance.chainID);
                                req.paras.Add("drugs", wxDrugs);
                                req.paras.Add("storeArray", new List<string>());
                                req.paras.Add("appKey", "");
                                try
                                {
                                    req.paras.Add("storeId", StoreDmn.Instance.ID);
                                }
                                catch
                                {
                                    req.paras.Add("storeId", -1);
                                }

                                str = "蓝九天业务";
                            }
                            else
                            {
                                UserLog.GetLog().WriteLog($"{drugItem.Name} 数据异常，不能获取第三方库存");
                                return;
                            }
                            // Logging is wrapped on its own so a formatting failure falls back to
                            // a short log line instead of aborting the query.
                            try
                            {
                                UserLog.GetLog().WriteLog($"{str}，{drugItem.Name} 获取第三方库存开始，drugs：{wxDrugs[0].onsellId}，chainId：{req.paras["chainId"]}，storeId：{req.paras["storeId"]}，storeArray：{arrayToString(req.paras["storeArray"] as List<string>)}，appKey：{req.paras["appKey"]}");
                            }
                            catch
                            {
                                UserLog.GetLog().WriteLog($"{drugItem.Name} 获取第三方库存开始");
                            }
                            // Held true until the reply arrives, so OnRecommandDrug cannot push
                            // meanwhile. The reply clears it on success and failure alike.
                            fetchingStock = true;
                            BusinessWrapper.AsyncExecute("WebGetDrugStockForThird", req, (rsp, result, error) =>
                            {
                                fetchingStock = false;
                                UserLog.GetLog().WriteLog($"{drugItem.Name} 获取第三方库存结束，返回结果：{result}。错误说明：{error?.ToString()}。");
                                if (result)
                                {
                                    var wxDgs = (rsp as SimpleRespone)?.data as List<WxDrug>;
                                    WxDrug wxDrg = null;
                                    int saleFlag = -1;
                                    if (BusinessDmn.Instance.wxParam != null)//小程序业务
                                    {
                                        saleFlag = BusinessDmn.Instance.wxParam.saleFlag;
                                    }
                                    else if (StoreDmn.Instance.ID >= 0)//蓝九天业务
                                    {
                                        saleFlag = StoreDmn.Instance.saleFlag;
                                    }
                                    // The reply is matched on the same kind of selling id that was
                                    // sent. Status 0 means in stock; anything else marks the drug
                                    // out of stock and warns the doctor. If the drug is missing
                                    // from the reply, HasStock keeps its old value.
                                    if (saleFlag == 0)
                                    {
                                        wxDrg = wxDgs?.Find(ds => ds.onsellId == drugItem.chainSelld);
                                    }
                                    else
                                    {
                                        wxDrg = wxDgs?.Find(ds => ds.onsellId == drugItem.storeSelld);
                                    }
                                    if (wxDrg != null)
                                    {
                                        drugItem.HasStock = wxDrg.status == 0 ? true : false;
                                        if (!drugItem.HasStock)
                                        {
                                            UserLog.GetLog().WriteLog($"{drugItem.Name} 没有足够库存");
                                            Messenger.Default.Send<string>($"药品\"{drugItem.Name}\"没有足够库存。", "ShowInteractionError");
                                        }
                                    }
                                }
                            });
                        }
                        catch
                        {

                        }
                    }).Start();
                }
            });
            // Closes leftover prompt windows from the previous task, then resets this view model's
            // state on the UI thread.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ConfirmationErrPromptWindow.Instance.End(true);
                    RegionTipsNoticeWindow.Instance.End();
                    BusiTypeTipsWindow.Instance.End();
                    ConfirmModuleWindow.End();
                    NewTaskInitData();

                });
            });
            // Runs when a task is received, unless another view handles it. It starts the
            // 10-second push-drug delay, fetches zone tips and picks up the ban flag from UserDmn.
            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", (error) =>
            {
                if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
                {
                    return;
                }
                StartPushDrugButtonEnableTimer();
                GetDoctorZoneTips();
                isBand = UserDmn.Instance.IsBand;
                // Some failures while receiving the task are treated as a ban: user disabled,
                // invalid voucher, coupon expired, or coupon uses exhausted. The exception message
                // is kept as bandReason for EndBusiness.
                if (error.data is Exception)
                {
                    Exception ex = error.data as Exception;
                    if (ex != null)
                    {
                        if (ex.Message.Contains("用户已被禁用") || ex.Message.Contains("用户所使用的卷无效") ||
                         ex.Message.Contains("优惠券已失效") || ex.Message.Contains("优惠券使用次数不足"))
                        {
                            isBand = true;
                            bandReason = ex.Message;
                        }
                    }
                }

                // Snapshot taken now for PayMoneyDeal, which runs when the business ends.
                tempPayId = BusinessDmn.Instance.videoPayId;
                tempBusiId = business.GetBusinessId();
                tempBusiCode = BusinessDmn.Instance.code;
                tempBusiType = BusinessDmn.Instance.busiType;
                tempCouponId = BusinessDmn.Instance.couponId;
                tempCouponCode = BusinessDmn.Instance.couponCode;
                tempUserId = UserDmn.Instance.ID;

                ConsultWndFactory.Instance.GetThirdDrugType(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString());
                // A positive originBusiId means this task continues an earlier business, whose
                // patient data, diagnoses and drugs are loaded into the form.
                if (BusinessDmn.Instance.originBusiId > 0)
                {
                    try
                    {
                        SetBusinessDataToUIByID();
                    }
                    catch { }
                }

                // Offline businesses poll every 200 ms on a background task until StoreDmn.ID is
                // non-negative, then request the store's extra info. The loop keeps running until
                // that id appears.
                if (BusinessDmn.Instance.IsOfflineBusiness())
                {
                    new Task(() =>
                    {
                        while (StoreDmn.Instance.ID < 0)
                        {
                            Thread.Sleep(200);
                        }
                        SimpleRequest storeReq = new SimpleRequest();
                        try
                        {
                            storeReq.data = StoreDmn.Instance.ID;
                        }
                        catch
                        {

                        }
                        BusinessWrapper.AsyncExecute("WebGetStoreExtraInfo", storeReq, null);
                    }).Start();
                }
                else if ((BusinessDmn.Instance.IsWxBusiness() && BusinessDmn.Instance.IsWxQuickPres()) || BusinessDmn.Instance.IsBModeAppBusiness())
                {
                    new Task(() =>
                    {
                        SimpleRequest storeReq = new SimpleRequest();
                        storeReq.data = BusinessDmn.Instance.wxParam?.storeId;
                        BusinessWrapper.AsyncExecute("WebGetStoreExtraInfo", storeReq, null);
                    }).Start();
                }
                if (BusinessDmn.Instance.IsMInsuranceBusiness)
                {
                    PatientInfoDmn.Instance.IsUseTDTable = false;
                }

                // For ShanDong SB businesses with a known ID card number, the patient's chronic
                // diseases are fetched. Any results set IsSignMI_NCD and replace MIDiagnosisList,
                // with each entry's jbbm and jbmc copied into DiagnosisID and DiagnosisName. An
                // empty result clears both. Errors are logged or swallowed.
                if (BusinessDmn.Instance.IsShanDongSBBusiness() && !string.IsNullOrEmpty(PatientDmn.Instance.IDCardNo))
                {
                    SimpleRequest simpleReq = new SimpleRequest();
                    simpleReq.paras.Add("idCardNo", PatientDmn.Instance.IDCardNo);
                    BusinessWrapper.AsyncExecute("WebGetPatientDiseases", simpleReq, (rsp, result, exception) =>
                     {
                         try
                         {
                             if (result)
                             {
                                 var diseases = (rsp as SimpleRespone).data as List<SdybDisease>;
                                 if (diseases?.Count > 0)
                                 {
                                     PatientInfoDmn.Instance.IsSignMI_NCD = true;
                                     var diags = new List<MedicalInsuranceDiagnosis>();
                                     foreach (var disease in diseases)
                                     {
                                         MedicalInsuranceDiagnosis diag = new MedicalInsuranceDiagnosis()
                                         {
                                             DiagnosisID = disease.jbbm,
                                             DiagnosisName = disease.jbmc
                                         };
                                         diags.Add(diag);
                                     }
                                     PatientInfoDmn.Instance.MIDiagnosisList = new System.Collections.ObjectModel.ObservableCollection<MedicalInsuranceDiagnosis>(diags);
                                 }
                                 else
                                 {
                                     PatientInfoDmn.Instance.IsSignMI_NCD = false;
                                     PatientInfoDmn.Instance.MIDiagnosisList?.Clear();
                                     PelveNo.Instance.WriteLog("没有获取到用户慢病诊断数据");
                                 }
                             }
                             else
                             {
                                 PelveNo.Instance.WriteLog(exception);
                             }
                         }
                         catch
                         {
                         }
                     });
                }
                // Sent last, so listeners refresh age and weight after the task data above has
                // been set.
                Messenger.Default.Send<object>(null, "OnGetAgeAndWeightByCode");
            });

            Messenger.Default.Register<int>(this, "DoctorStatusSelect", OnDoctorStatusSelected);
            Messenger.Default.Register<object>(this, "Disconnect", OnDisconnect);
            Messenger.Default.Register<object>(this, "Reconnect", OnReconnect);
            // Hiding the drug panel turns off both choose and search modes, which also hides the
            // find panel.
            Messenger.Default.Register<string>(this, "DrugHidden", s =>
            {
                IsChooseDrugChecked = false;
                IsSearchDrugChecked = false;
            });

            Messenger.Default.Register<int>(this, "AgeDataChangeEvnet", AgeDataChangeEvnet);
            Messenger.Default.Register<double>(this, "WeightDataChangeEvnet", WeightDataChangeEvnet);

            // Fetches a dosage when the doctor switches a drug's dosage mode. Mode 2, or a mode
            // the doctor has already edited (IsChange), is only recorded as the old mode. Mode 0
            // needs an age and mode 1 needs a weight; without them an error is shown and the mode
            // reverts to OldModeIndex. Non-Wx businesses also need a customer name and revert
            // silently without one.
            Messenger.Default.Register<DrugItem>(this, "DrugDosageModeSelected", (drug) =>
            {
                if (drug.ModeIndex == 2)
                {
                    drug.OldModeIndex = drug.ModeIndex;
                    return;
                }
                if (drug.DrugDosageMode[drug.ModeIndex].IsChange == true)
                {
                    drug.OldModeIndex = drug.ModeIndex;
                    return;
                }
                PelveNo.Instance.WriteLog($"DrugDosageModeSelected CallGetCategorysCmd drug.ModeIndex={drug.ModeIndex}");
                if (drug.ModeIndex == 0 && PatientDmn.Instance.AgeObj.AgeMonth <= 0)
                {
                    Messenger.Default.Send("请输入年龄", "ShowError");
                    drug.ModeIndex = drug.OldModeIndex;
                    return;
                }
                if (drug.ModeIndex == 1 && PatientInfoDmn.Instance.Weight <= 0)
                {
                    Messenger.Default.Send("请输入体重", "ShowError");
                    drug.ModeIndex = drug.OldModeIndex;
                    return;
                }
                if (!BusinessDmn.Instance.IsWxBusiness() && string.IsNullOrEmpty(PatientDmn.Instance.CustName))
                {
                    drug.ModeIndex = drug.OldModeIndex;
                    return;
                }
                // An age or weight of 0 is sent as -1. OldModeIndex is updated only when the reply
                // carries a usage; see CallGetCategorysCmd.
                this.CallGetCategorysCmd(drug.Id, drug.ModeIndex, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth, (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight, BusinessDmn.Instance.ftId, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID, drug.chainSelld, drug.storeSelld);
            });
            Messenger.Default.Register<object>(this, "HandleResume", ResumeEvent);
            Messenger.Default.Register<object>(this, "HandlePause", PauseEvent);
            Messenger.Default.Register<object[]>(this, "DrugNumberChanged", OnDrugNumberChange);

            // Gives the diagnosis list to PresInfoChecker. If the checker then reports a sex and
            // diagnosis mismatch text, that text is shown.
            Messenger.Default.Register<List<TentativeDiagnosis>>(this, "TentativeDiagnosisListChanged", (diags) =>
            {
                PresInfoChecker.Instance.Diags = diags;
                if (!string.IsNullOrEmpty(PresInfoChecker.Instance.DiagSexTips))
                {
                    Messenger.Default.Send(PresInfoChecker.Instance.DiagSexTips, "ShowSexOrDiagnosisError");
                }
            });
            Messenger.Default.Register<object>(this, "OnDurgsWithdraw", OnDrugsWithdraw);
            // Region-banned drug names are only stored in PresInfoChecker here; the checks
            // themselves happen there.
            Messenger.Default.Register<List<string>>(this, "OnRegionBanDrugs", (regionBanDrugs) =>
            {
                PresInfoChecker.Instance.RegionBanDrugs = regionBanDrugs;
            });

        }
        /// <summary>
        /// Recomputed from GetTotalPrice after every add, remove or quantity change, and set to 0
        /// by OnDrugClear and NewTaskInitData.
        /// </summary>
        public double TotalPrice
        {
            get
            {
                return totalPrice;
            }
            set
            {
                Set(() => this.TotalPrice, ref totalPrice, value);
            }
        }

        private string searchDrugText;
        /// <summary>
        /// Backed by the shared DrugInfoDmn collection; every drug operation in this class reads
        /// and changes that one collection.
        /// </summary>
        public ObservableCollection<DrugItem> SelectedDrugs
        {
            get
            {
                return DrugInfoDmn.Instance.SelectedDrugs;
            }
            set
            {
                DrugInfoDmn.Instance.SelectedDrugs = value;
                this.RaisePropertyChanged(() => this.SelectedDrugs);
            }
        }

        private bool isMInsuranceBusi;
        public bool IsMInsuranceBusi
        {
            get
            {
                return isMInsuranceBusi;
            }
            set
            {
                isMInsuranceBusi = value;
                this.RaisePropertyChanged(() => this.IsMInsuranceBusi);
            }
        }
        /// <summary>
        /// Unit names from the western drug usage config. Index 0 is used for western prescriptions
        /// and index 6 for the other type.
        /// </summary>
        public List<string> DrugUnit
        {
            get
            {
                return systemDmn.Instance.WesternDrugUsageCfg.TradDosageUnit;
            }
        }
        public List<string> DrugProcessingModes
        {
            get
            {
                return systemDmn.Instance.DrugConfig.decoctType;
            }
            set
            {
                systemDmn.Instance.DrugConfig.decoctType = value;
            }
        }

        /// <summary>
        /// Latest conflict list stored by ShowDrugConflicts. A non-empty list makes OnRecommandDrug
        /// ask for confirmation before pushing.
        /// </summary>
        private List<BusinessModule.WebService.DrugConflict> drugConflicts;

        public string SearchDrugText
        {
            get
            {
                return searchDrugText;
            }
            set
            {
                this.Set(() => this.SearchDrugText, ref searchDrugText, value);
            }
        }
        /// <summary>
        /// Starts true, but OnLoad and EndBusiness set it to false.
        /// </summary>
        private bool isChooseDrugChecked = true;
        /// <summary>
        /// 选择药品
        /// </summary>
        public bool IsChooseDrugChecked
        {
            get
            {
                return isChooseDrugChecked;
            }
            set
            {
                // Choose and search modes are exclusive: turning choose on turns search off.
                // Afterwards the find panel is shown if either mode is on and hidden when both are
                // off.
                Set(() => this.IsChooseDrugChecked, ref isChooseDrugChecked, value);
                if (value == true)
                {
                    IsSearchDrugChecked = false;
                }
                Messenger.Default.Send<bool>(value, "IsChooseDrugChecked");
                if (isChooseDrugChecked == false && isSearchDrugChecked == false)
                {
                    Messenger.Default.Send<bool>(false, "IsFindDrugVisible");
                }
                else
                {
                    Messenger.Default.Send<bool>(true, "IsFindDrugVisible");
                }
            }
        }

        private bool isSearchDrugChecked;
        /// <summary>
        /// 药品查找
        /// </summary>
        public bool IsSearchDrugChecked
        {
            get
            {
                return isSearchDrugChecked;
            }
            set
            {
                // Search can be turned on only when SearchDrugText is non-empty; then the text is
                // sent, choose mode is turned off and true is stored. With empty text an error is
                // shown and false is stored.
                if (value)
                {
                    if (!string.IsNullOrEmpty(SearchDrugText))
                    {
                        Messenger.Default.Send<string>(SearchDrugText, "SearchDrugChecked");
                        IsChooseDrugChecked = false;
                        Set(() => this.IsSearchDrugChecked, ref isSearchDrugChecked, value);
                    }
                    else
                    {
                        Messenger.Default.Send<string>("请先输入药品名再查找药品", "ShowError");
                        Set(() => this.IsSearchDrugChecked, ref isSearchDrugChecked, false);
                    }
                }
                else
                {
                    Set(() => this.IsSearchDrugChecked, ref isSearchDrugChecked, value);
                }
                Messenger.Default.Send<bool>(value, "IsSearchDrugChecked");
                // Panel visibility is computed from the stored fields, so a rejected search with
                // choose off hides the panel.
                if (isChooseDrugChecked == false && isSearchDrugChecked == false)
                {
                    Messenger.Default.Send<bool>(false, "IsFindDrugVisible");
                }
                else
                {
                    Messenger.Default.Send<bool>(true, "IsFindDrugVisible");
                }
            }
        }
        /// <summary>
        /// False for the first 10 seconds of each received task, controlled by the timer below.
        /// </summary>
        private bool canPushDrug;
        public bool CanPushDrug
        {
            get
            {
                return canPushDrug;
            }
            set
            {
                Set(() => this.CanPushDrug, ref canPushDrug, value);
            }
        }
        private System.Threading.Timer pushDrugButtonEnableTimer;
        /// <summary>
        /// Disables pushing and arms a one-shot timer: due time 10 * 1000 ms, period
        /// Timeout.Infinite, so the callback fires once. Any earlier timer is disposed first so an
        /// old countdown cannot re-enable pushing early.
        /// </summary>
        private void StartPushDrugButtonEnableTimer()
        {
            if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
            {
                return;
            }
            this.CanPushDrug = false;
            ClosePushDrugButtonEnableTimer();

            PelveNo.Instance.WriteLog($"VideoConsultViewModel StartPushDrugButtonEnableTimer");

            pushDrugButtonEnableTimer = new System.Threading.Timer(PushDrugButtonEnableTimerCallBack, null, 10 * 1000, Timeout.Infinite);
        }
        /// <summary>
        /// Called once on a thread-pool thread when the delay ends, and re-enables pushing.
        /// </summary>
        private void PushDrugButtonEnableTimerCallBack(object sender)
        {
            PelveNo.Instance.WriteLog($"VideoConsultViewModel PushDrugButtonEnableTimerCallBack");
            this.CanPushDrug = true;
        }
        /// <summary>
        /// Disposing stops a pending callback. With no timer created yet the null-conditional call
        /// does nothing.
        /// </summary>
        private void ClosePushDrugButtonEnableTimer()
        {
            PelveNo.Instance.WriteLog($"VideoConsultViewModel ClosePushDrugButtonEnableTimer");
            pushDrugButtonEnableTimer?.Dispose();
        }
        /// <summary>
        /// Picks the drug notice line for a diagnosis. Each line of drugTips is expected to look
        /// like "[diag|text]". For example, drugTips "[cold|take warm]\n[cough|avoid]" with diag
        /// "cough" returns "avoid". With no diag or no matching line, the first line is returned
        /// whole. Empty tips or any exception give "".
        /// </summary>
        private string GetDrugDiagNotice(string drugTips, string diag)
        {
            try
            {
                if (string.IsNullOrEmpty(drugTips))
                {
                    return "";
                }

                var arr = drugTips.Split('\n');
                if (string.IsNullOrEmpty(diag))
                {
                    if (arr != null && arr.Length > 0)
                    {
                        return arr[0];
                    }
                    return "";
                }
                foreach (var item in arr)
                {
                    string[] diags = null;
                    // Lines of two characters or fewer are skipped. Longer lines lose their first
                    // and last character before splitting on '|', and only a split into exactly
                    // two parts can match.
                    if (item.Length > 2)
                    {
                        diags = item.Substring(1, item.Length - 2).Split('|');
                    }
                    if (item != null && diags != null && diags.Length == 2 && diags[0] == diag)
                    {
                        return diags[1];
                    }
                }
                if (arr != null && arr.Length > 0)
                {
                    return arr[0];
                }
                return "";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the part before ':' of the first '|'-separated entry. For example, "A:1|B:2"
        /// gives "A", and null or empty gives "".
        /// </summary>
        public string GetFirstDiag(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            string[] diags = str.Split('|');
            if (diags == null)
            {
                return "";
            }
            foreach (var item in diags)
            {
                return item.Split(':')[0];
            }
            return "";
        }
        /// <summary>
        /// Requests the dosage for one selected drug and writes it back into that DrugItem. It does
        /// nothing when new dosage is off, for DTP, or when the drug (found by id and both selling
        /// ids) is not selected. On a reply with a usage, ModeIndex and OldModeIndex both become
        /// type and Dosage is replaced. An empty usage or a failed request reverts ModeIndex to
        /// OldModeIndex.
        /// </summary>
        private void CallGetCategorysCmd(long drugId, int type, int age, int weight, string ftId, long diagId, long chainSelld, long storeSelld)
        {
            if (!this.bNewDosage)
            {
                return;
            }
            if (IsDtp())
            {
                return;
            }

            DrugItem drug = GetDurgItem(drugId, chainSelld, storeSelld);
            if (drug == null)
            {
                return;
            }
            SimpleRequest rqst = new SimpleRequest();
            rqst.paras.Add("drugId", drugId);
            rqst.paras.Add("type", type);
            rqst.paras.Add("age", age);
            rqst.paras.Add("weight", weight);
            rqst.paras.Add("ftId", ftId);
            rqst.paras.Add("diagId", diagId);
            BusinessWrapper.AsyncExecute("GetDrugDosage", rqst, (rsp, result, error) =>
            {
                SimpleRespone response = rsp as SimpleRespone;
                if (result)
                {
                    BusinessModule.WebService.DrugDosage drugUsage = response.data as BusinessModule.WebService.DrugDosage;
                    if (drugUsage == null || string.IsNullOrEmpty(drugUsage.presUsage))
                    {
                        drug.ModeIndex = drug.OldModeIndex;
                        return;
                    }
                    drug.OldModeIndex = type;
                    drug.ModeIndex = type;
                    drug.Dosage = drugUsage.presUsage;
                }
                else
                {
                    drug.ModeIndex = drug.OldModeIndex;
                }
            });
        }

        /// <summary>
        /// A selected drug is identified by Id, chainSelld and storeSelld together, the same key
        /// AddDrugToSelected uses to spot duplicates. Returns null when none match.
        /// </summary>
        private DrugItem GetDurgItem(long drugId, long chainSelld, long storeSelld)
        {
            foreach (DrugItem drug in SelectedDrugs)
            {
                if (drug.Id == drugId && drug.chainSelld == chainSelld && drug.storeSelld == storeSelld)
                {
                    return drug;
                }
            }
            return null;
        }
        /// <summary>
        /// Passes the new month age to PresInfoChecker and re-fetches age-based dosages. This
        /// covers drugs in mode 0 whose age dosage is unedited, and drugs in mode 2 whose modes 0
        /// and 2 are both unedited. Both request type 0, so a successful reply moves a mode-2 drug
        /// to mode 0.
        /// </summary>
        private void AgeDataChangeEvnet(int age)
        {
            PresInfoChecker.Instance.AgeMonth = PatientDmn.Instance.AgeObj.AgeMonth;
            foreach (DrugItem drug in SelectedDrugs)
            {
                if (drug.ModeIndex == 0 && drug.DrugDosageMode[0].IsChange == false)
                {
                    PelveNo.Instance.WriteLog($"AgeDataChangeEvnet CallGetCategorysCmd,age={age.ToString()}");
                    this.CallGetCategorysCmd(drug.Id, 0, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth, (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight, BusinessDmn.Instance.ftId, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID, drug.chainSelld, drug.storeSelld);
                }
                else if (drug.ModeIndex == 2 && drug.DrugDosageMode[0].IsChange == false && drug.DrugDosageMode[2].IsChange == false)
                {
                    PelveNo.Instance.WriteLog($"AgeDataChangeEvnet CallGetCategorysCmd,age={age.ToString()}");
                    this.CallGetCategorysCmd(drug.Id, 0, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth, (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight, BusinessDmn.Instance.ftId, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID, drug.chainSelld, drug.storeSelld);
                }
            }
        }
        /// <summary>
        /// Re-fetches dosages only for drugs in weight mode (1) whose weight dosage the doctor has
        /// not edited.
        /// </summary>
        private void WeightDataChangeEvnet(double weight)
        {
            foreach (DrugItem drug in SelectedDrugs)
            {
                if (drug.ModeIndex == 1 && drug.DrugDosageMode[drug.ModeIndex].IsChange == false)
                {
                    PelveNo.Instance.WriteLog($"WeightDataChangeEvnet CallGetCategorysCmd, weight={weight.ToString()}");
                    this.CallGetCategorysCmd(drug.Id, drug.ModeIndex, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth, (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight, BusinessDmn.Instance.ftId, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID, drug.chainSelld, drug.storeSelld);
                }
            }
        }

        /// <summary>
        /// The DTP bit is bit 0 of the third drug type for the current business types. For example,
        /// 3 or 1 means DTP, while 2 or 0 does not. Lookup exceptions are logged and count as not
        /// DTP.
        /// </summary>
        private bool IsDtp()
        {
            bool bDtp = false;
            try
            {
                int thirdDrugType = ConsultWndFactory.Instance.GetThirdDrugType(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString());
                if ((thirdDrugType & 1) == 1)
                {
                    bDtp = true;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"VideoConsultViewModel CallGetCategorysCmd,e.Message={ex?.Message}");
            }
            return bDtp;
        }

        /// <summary>
        /// Builds a refusal text naming every selected drug marked out of stock. For example, drugs
        /// A and B give 药品"A","B"没有库存，不能推荐药品 ("drugs A, B have no stock and cannot be
        /// recommended"). With all drugs in stock the result is "".
        /// </summary>
        private string GetDrugStockString()
        {
            string drugNames = "";
            foreach (var drug in SelectedDrugs)
            {
                try
                {
                    if (!drug.HasStock)
                    {
                        if (!string.IsNullOrEmpty(drugNames))
                        {
                            drugNames += ",";
                        }
                        drugNames += $"\"{drug.Name}\"";
                    }
                }
                catch
                {

                }
            }
            if (!string.IsNullOrEmpty(drugNames))
            {
                drugNames += "没有库存，不能推荐药品";
            }
            if (!string.IsNullOrEmpty(drugNames))
            {
                return "药品" + drugNames;
            }
            return drugNames;
        }

        /// <summary>
        /// Validates the selection before pushing, stopping at the first failing check. Checks run
        /// in this order: wrong drug type for the prescription, a pending stock query, out-of-stock
        /// drugs, count limits, a Chinese prescription by a non-Chinese-medicine doctor, missing
        /// dosages, prescription risk tips, and conflict confirmation. Exceptions are shown as a
        /// notice and logged.
        /// </summary>
        public void OnRecommandDrug()
        {
            try
            {
                // A drug is wrong for the prescription when its IsChineseHerb equals
                // IsWesternPrescription, meaning a herb in a western prescription or a non-herb in
                // a Chinese one.
                List<string> cannotPushDrugNames = GetCannotPushedDrugNames();
                if (IsHaveDrugsCannotPush(cannotPushDrugNames))
                {
                    ShowChooseWrongDrugs(cannotPushDrugNames);
                    return;
                }

                if (fetchingStock)
                {
                    Messenger.Default.Send<string>("库存查询中，请稍后", "ShowNotice");
                    return;
                }
                string drugStockStr = GetDrugStockString();
                if (!string.IsNullOrEmpty(drugStockStr))
                {
                    Messenger.Default.Send<string>(drugStockStr, "ShowNotice");
                    return;
                }

                // A western prescription allows at most 5 drugs and a Chinese prescription at most
                // 30.
                if (IsWesternPrescription && SelectedDrugs.Count > 5)
                {
                    Messenger.Default.Send<string>("西药处方不能推荐超过5种药品，请检查推药列表或处方类型", "ShowNotice");
                    return;
                }

                if (!IsWesternPrescription && SelectedDrugs.Count > 30)
                {
                    Messenger.Default.Send<string>("中药处方最多选择30种药品", "ShowNotice");
                    return;
                }

                if (!IsWesternPrescription && !DoctorDmn.Instance.IsChineseMedicine)
                {
                    Messenger.Default.Send<string>("非中医或中西医科室医生不能推荐中药处方，请重新选择处方类型", "ShowNotice");
                    return;
                }
                // ShanDong SB businesses and third-party audited prescriptions need dosages
                // whatever the prescription type; other businesses check dosages only for western
                // prescriptions.
                if (BusinessDmn.Instance.IsShanDongSBBusiness() || BusinessDmn.Instance.IsThirdAuditPres)
                {
                    if (!CheckDrugDosage())
                    {
                        return;
                    }
                }
                else
                {
                    if (IsWesternPrescription)
                    {
                        if (!CheckDrugDosage())
                        {
                            return;
                        }
                    }
                }

                if (PrescriptionRiskTipsWindow.CanPush() == false)
                {
                    return;
                }
                // Any conflict found by DrugConflictDetection needs an explicit confirm;
                // cancelling aborts the push.
                if (drugConflicts?.Count > 0)
                {
                    bool bPush = ConfirmModuleWindow.DoModule("所选药品存在合用提醒，确定要推送吗？", null, ImageType.doubt, "确定", "取消");
                    if (bPush == false)
                    {
                        return;
                    }
                }
                // Every check has passed; drugs are actually sent later in
                // PrepareRecommandDurgsOver.
                Messenger.Default.Send<bool>(true, "PrepareRecommandDurgs");
            }
            catch (Exception e)
            {
                Messenger.Default.Send<string>(e.Message, "ShowNotice");
                PelveNo.Instance.WriteLog("VideoConsultViewModel.cs OnRecommandDrug", e);
            }
        }
        /// <summary>
        /// Dosage is required only for a doctor (DoctorDmn.IsDoctor) in one of the listed business
        /// kinds, which includes busiType 3.
        /// </summary>
        public bool IsNeedCheckDrugDosage
        {
            get
            {
                if ((BusinessDmn.Instance.IsPcBusiness() ||
                       BusinessDmn.Instance.IsAndroidPcBusiness() ||
                       BusinessDmn.Instance.busiType == 3 ||
                       BusinessDmn.Instance.IsWxBusiness() ||
                       BusinessDmn.Instance.IsShanDongSBBusiness() ||
                       BusinessDmn.Instance.IsThirdAuditPres ||
                       BusinessDmn.Instance.IsBModeAppBusiness()) &&
                       DoctorDmn.Instance.IsDoctor)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Maps the selection with isChangeDosage true and stops at the first drug whose dosage is
        /// null or empty, showing a notice. When no check is needed, or the list is empty, it
        /// returns true.
        /// </summary>
        public bool CheckDrugDosage()
        {
            if (IsNeedCheckDrugDosage)
            {
                var tmpDrugs = GetOldDrugList(SelectedDrugs, true);
                for (int i = 0; i < tmpDrugs.Count; i++)
                {
                    if (string.IsNullOrEmpty(tmpDrugs[i]?.dosage))
                    {
                        Messenger.Default.Send<string>("用法用量不能为空", "ShowNotice");
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Handles the status picker: 0 asks to pause and 1 asks to resume. Choosing the entry
        /// already selected does nothing.
        /// </summary>
        public void OnDoctorStatusSelected(int status)
        {
            DoctorStatusItem temp = DoctorStatussList.Find(d => d.Status == status);
            if (temp == SelectedDoctroStatus)
            {
                return;
            }
            // Pausing is skipped while Business already reports pausing or paused, and needs the
            // doctor's confirmation in ShowPauseNotice.
            if (temp.Status == 0)
            {
                UILog.GetLog().WriteLog("咨询界面用户选择暂离");
                if (BusinessModule.Business.GetInstance().IsWaitPause() || BusinessModule.Business.GetInstance().IsPause())
                {
                    UILog.GetLog().WriteLog("当前已处于暂离状态，不执行任何操作");
                    return;
                }
                UILog.GetLog().WriteLog("提示用户是否暂离");
                if (!ShowPauseNotice())
                {
                    UILog.GetLog().WriteLog("用户选择“取消”，终止操作");
                    return;
                }
                // The picker shows pause before the request completes and is set again in the
                // success callback; the failure path only reports the error.
                SelectedDoctroStatus = temp;
                UILog.GetLog().WriteLog("用户选择“确定”，开始执行暂离操作");
                BusinessWrapper.AsyncSerialExecute("Pause", null, (rsp, result, error) =>
                {
                    if (!result)
                    {
                        UILog.GetLog().WriteLog("暂离操作执行失败", error?.Message);
                        Messenger.Default.Send<string>(error?.Message, "ShowError");
                        PelveNo.Instance.WriteLog(error?.ToString(), PelveNoTypeEnum.None);
                        return;
                    }
                    UILog.GetLog().WriteLog("暂离操作执行成功");
                    SelectedDoctroStatus = temp;
                });
            }
            else if (temp.Status == 1)
            {
                UILog.GetLog().WriteLog("咨询界面用户选择空闲");
                // Resume is sent only while Business reports pausing or paused; otherwise choosing
                // online changes nothing.
                if (BusinessModule.Business.GetInstance().IsWaitPause() || BusinessModule.Business.GetInstance().IsPause())
                {
                    UILog.GetLog().WriteLog("执行暂停恢复操作");
                    BusinessWrapper.AsyncSerialExecute("Resume", null, (rsp, result, error) =>
                    {
                        if (!result)
                        {
                            UILog.GetLog().WriteLog("暂停恢复失败", error?.Message);
                            Messenger.Default.Send<string>(error?.Message, "ShowError");
                            PelveNo.Instance.WriteLog(error?.ToString(), PelveNoTypeEnum.None);
                        }
                        else
                        {
                            UILog.GetLog().WriteLog("暂停恢复成功");
                            SelectedDoctroStatus = temp;
                        }
                        // After the resume reply, successful or not, a "Back" request follows when
                        // Business reports leave.
                        if (BusinessModule.Business.GetInstance().IsLeave())
                        {
                            UILog.GetLog().WriteLog("当前处于离开状态，执行恢复在线操作");
                            BusinessWrapper.AsyncSerialExecute("Back", null, (rsp1, result1, error1) =>
                            {
                                if (!result1)
                                {
                                    UILog.GetLog().WriteLog("恢复在线操作失败", error1?.Message);
                                    Messenger.Default.Send<string>(error1?.Message, "ShowError");
                                    PelveNo.Instance.WriteLog(error1?.ToString(), PelveNoTypeEnum.None);
                                    return;
                                }
                                UILog.GetLog().WriteLog("暂停在线成功");
                            });
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Pushes the selected drugs on a thread-pool task after patient info has been saved. When
        /// isCheck is false, only the save happens and the push is skipped with a log line.
        /// MyException messages are shown to the doctor; other exceptions are only logged.
        /// </summary>
        private void PrepareRecommandDurgsOver(bool isCheck)
        {
            Task.Factory.StartNew(state =>
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow PrepareRecommandDurgsOver begin");
                try
                {
                    SavePatientInfo(needSave);
                    if ((bool)state)
                    {
                        List<DrugInfo> drugInfos = GetOldDrugList(SelectedDrugs.ToList(), true);
                        long busiId = BusinessDmn.Instance.busiId;
                        // Businesses with busiType 3 save patient info but push nothing here.
                        if (BusinessDmn.Instance.busiType != 3)
                        {
                            CommandLog.GetLog().WriteLog($"PrepareRecommandDurgsOver business.IsInBusiness:{business.IsInBusiness()}, business.IsWaitToEnd:{business.IsWaitToEnd()}");
                            // While the business is live, drugs go through "RecommandDrug". On
                            // success a clone of each selected drug is sent to "ShowPushDrug", so
                            // later edits do not change what is displayed; an empty selection
                            // sends null and clears HasPushDrug.
                            if (business.IsInBusiness()) // 业务中，直接调用Recommand接口
                            {
                                SimpleRequest req = new SimpleRequest();
                                req.data = drugInfos;
                                BusinessWrapper.AsyncSerialExecute("RecommandDrug", req, (rsp, result, error) =>
                                {
                                    if (result)
                                    {
                                        Messenger.Default.Send<string>("推药成功", "ShowNotice");
                                        if (SelectedDrugs?.Count > 0)
                                        {
                                            HasPushDrug = true;
                                            List<DrugItem> arr = new List<DrugItem>();
                                            foreach (var item in SelectedDrugs)
                                            {
                                                DrugItem temp = item.Clone() as DrugItem;
                                                arr.Add(temp);
                                            }
                                            Messenger.Default.Send(arr, "ShowPushDrug");
                                        }
                                        else
                                        {
                                            HasPushDrug = false;
                                            Messenger.Default.Send((List<DrugItem>)null, "ShowPushDrug");
                                        }
                                    }
                                    else
                                    {
                                        Messenger.Default.Send<string>(error.Message, "ShowError");
                                        PelveNo.Instance.WriteLog(error.ToString(), PelveNoTypeEnum.None);
                                    }
                                });
                            }
                            else if (business.IsWaitToEnd()) // 客户已经下线，相当于离线推药，需要调用webUpload,防止重复写入
                            {
                                // Once the user has left, drugs are uploaded through
                                // "WebUPloadBusinessDrugs" at most once per task. A failure clears
                                // the guard so the doctor can retry, and NewTaskInitData clears it
                                // for the next task.
                                if (!isWebUPloadBusinessDrugs)
                                {
                                    isWebUPloadBusinessDrugs = true;
                                    SimpleRequest param = new SimpleRequest();
                                    param.paras.Add("busiId", busiId);
                                    param.paras.Add("storeId", StoreDmn.Instance.ID);
                                    param.paras.Add("storeName", StoreDmn.Instance.storeName);
                                    param.paras.Add("drugs", drugInfos);
                                    param.paras.Add("busiType", BusinessDmn.Instance.busiType);
                                    BusinessWrapper.AsyncSerialExecute("WebUPloadBusinessDrugs", param, (rsp, result, error) =>
                                    {
                                        if (result)
                                        {
                                            if (drugInfos != null && drugInfos.Count > 0)
                                            {
                                                HasPushDrug = true;
                                            }
                                            else
                                            {
                                                HasPushDrug = false;
                                            }
                                            Messenger.Default.Send<string>("推荐药品成功", "ShowNotice");

                                        }
                                        else
                                        {
                                            isWebUPloadBusinessDrugs = false;
                                            Messenger.Default.Send<string>(error.Message, "ShowNotice");
                                        }
                                    });
                                }
                            }
                            else
                            {
                                Messenger.Default.Send<string>("不在业务中,不能推荐药品", "ShowNotice");
                            }
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog($"VideoConsultWindow PrepareRecommandDurgsOver state={state}");
                    }
                }
                catch (MyException e)
                {
                    PelveNo.Instance.WriteLog("VideoConsultWindow PrepareRecommandDurgsOver ", e);
                    Messenger.Default.Send<string>(e.Message, "ShowError");
                }
                catch(Exception e)
                {
                    PelveNo.Instance.WriteLog("VideoConsultWindow PrepareRecommandDurgsOver ", e);
                }
                PelveNo.Instance.WriteLog("VideoConsultWindow PrepareRecommandDurgsOver end");
            }, isCheck);
        }
        /// <summary>
        /// Guard for the one-time upload after the user has left; see PrepareRecommandDurgsOver.
        /// </summary>
        private bool isWebUPloadBusinessDrugs = false;

        /// <summary>
        /// Ends the business after "PrepareEndTaskOver". PayMoneyDeal runs first, synchronously on
        /// the UI thread, because it may open modal dialogs. The rest runs on a thread-pool task.
        /// isSave is passed as the task state but the save decision uses needSave.
        /// </summary>
        private void ExecEndTaskCmd(bool isSave)
        {
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                PayMoneyDeal();
            });
            Task.Factory.StartNew(flag =>
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow PrepareEndTaskOver begin");
                // In a live business, patient info is saved and endStatus is set to 0. "EndTalk",
                // "UploadRecommandResult" and "EndTask" are then queued in that order through the
                // serial executor.
                if (business.IsInBusiness())
                {
                    SavePatientInfo(needSave);
                    PelveNo.Instance.WriteLog($"ExecEndTaskCmd Set BusinessInfoDmn.Instance.endStatus = 0");
                    BusinessDmn.Instance.endStatus = 0;
                    SimpleRequest param = new SimpleRequest();
                    SimpleRequest param2 = new SimpleRequest();
                    // Both requests carry data 1. The "UploadRecommandResult" reply clears the
                    // selection through this class's own "SelectedDrugClear" handler.
                    param2.data = 1;
                    SimpleRequest param3 = new SimpleRequest();
                    param3.data = 1;
                    BusinessWrapper.AsyncSerialExecute("EndTalk", param, (rsp1, result1, error1) =>
                    {
                        PelveNo.Instance.WriteLog("VideoConsultWindow Messenger.Send EndTalk");
                        Messenger.Default.Send<ResultEventArgs>(null, "EndTalkComplete");
                    });
                    BusinessWrapper.AsyncSerialExecute("UploadRecommandResult", param2, (rsp2, result2, error2) =>
                    {
                        PelveNo.Instance.WriteLog("VideoConsultWindow UploadRecommandResult end");
                        Messenger.Default.Send<string>("", "SelectedDrugClear");
                    });
                    BusinessWrapper.AsyncSerialExecute("EndTask", param3, (rsp3, result3, error3) =>
                    {
                        // The "EndTask" response data is handed to EndBusiness as the end flag. No
                        // response means EndBusiness is not called from here.
                        var response = rsp3 as SimpleRespone;
                        if (response != null)
                        {
                            ResultEventArgs tmp = new ResultEventArgs();
                            tmp.data = response.data;
                            EndBusiness(tmp);
                        }
                        PelveNo.Instance.WriteLog("VideoConsultWindow PrepareEndTaskOver EndTask end");
                    });
                }
                else if (!business.IsAssign() && business.IsWaitToEnd())
                {
                    SavePatientInfo(needSave);
                    BusinessDmn.Instance.busiEndTime = DateTime.Now.AddSeconds(-300);
                }
                // Every endStatus except 5 and 6 reloads the video prompt. endStatus was set to 0
                // above in the live-business case.
                if (BusinessDmn.Instance.endStatus != 5 && BusinessDmn.Instance.endStatus != 6)
                {
                    PelveNo.Instance.WriteLog("ExecEndTaskCmd send LoadVideoPrompt");
                    Messenger.Default.Send(0, "LoadVideoPrompt");
                }
                PelveNo.Instance.WriteLog("VideoConsultWindow PrepareEndTaskOver end");
            }, isSave);
        }

        /// <summary>
        /// Synchronously uploads symptom, advice and user info. It returns early when flag is false
        /// and the Business singleton exists. Wx quick prescriptions and non-Wx businesses use the
        /// PC user-info upload, and other Wx businesses use the plain one.
        /// </summary>
        private void SavePatientInfo(bool flag)
        {
            BusinessModule.Business business = BusinessModule.Business.GetInstance();
            if (!flag && business != null)
            {
                return;
            }

            BusinessWrapper.SyncExecute("WebUploadBusiSympton");
            BusinessWrapper.SyncExecute("WebUploadBusiAdvice");
            if (BusinessDmn.Instance.IsWxBusiness())
            {
                if (BusinessDmn.Instance.IsWxQuickPres())
                {
                    BusinessWrapper.SyncExecute("WebUploadPcUserInfo");
                }
                else
                {
                    BusinessWrapper.SyncExecute("WebUploadUserInfo");
                }
            }
            else
            {
                BusinessWrapper.SyncExecute("WebUploadPcUserInfo");
            }

            PelveNo.Instance.WriteLog("VideoConsultWindow SavePatientInfo end");
        }

        /// <summary>
        /// Starts with choose and search modes off, which hides the find panel, then asks for the
        /// prescription info to be sent in real time.
        /// </summary>
        public void OnLoad()
        {
            IsChooseDrugChecked = false;
            IsSearchDrugChecked = false;

            Messenger.Default.Send<object>(null, "RealTimeSendPresInfo");
        }
        /// <summary>
        /// Ends the talk when the view unloads and announces "EndTalkComplete" after the serial
        /// executor replies.
        /// </summary>
        public void OnUnLoad()
        {
            SimpleRequest param = new SimpleRequest();
            BusinessWrapper.AsyncSerialExecute("EndTalk", param, (rsp1, result1, error1) => {
                PelveNo.Instance.WriteLog("VideoConsultWindow OnUnLoad EndTalk");
                Messenger.Default.Send<ResultEventArgs>(null, "EndTalkComplete");
            });
            PelveNo.Instance.WriteLog("VideoConsultWindow OnUnLoad end");
        }
        /// <summary>
        /// Closes open prompt windows, then starts ending the task. In a live business where drugs
        /// are selected but none were pushed, the doctor must confirm first; declining leaves the
        /// task running. Otherwise the confirm window is hidden and "PrepareEndTask" is sent with
        /// needSave.
        /// </summary>
        public void OnEndTask()
        {
            ConfirmationErrPromptWindow.Instance.End(true);
            RegionTipsNoticeWindow.Instance.End();
            BusiTypeTipsWindow.Instance.End();
            if (HasPushDrug == false && business != null && business.IsInBusiness())//还没有推药，弹出提示框
            {
                if (SelectedDrugs?.Count > 0)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ConfirmationPromptWindow enterVideoWnd = new ConfirmationPromptWindow();
                        bool? enterResult = enterVideoWnd.ShowDialogByText("还没有推荐药品，确定要退出吗？");
                        if (true == enterResult)
                        {
                            Messenger.Default.Send<bool>(needSave, "PrepareEndTask");
                        }
                    });
                    return;
                }
            }
            Messenger.Default.Send<bool>(true, "ConfirmWindowHide");
            Messenger.Default.Send<bool>(needSave, "PrepareEndTask");
        }

        #region ===============药品信息===============
        /// <summary>
        /// Expects [text, DrugItem]. Empty text means 1, and text that does not parse becomes 0
        /// because int.TryParse resets its output. For example, "3" sets Number to 3 and recomputes
        /// the price, while an unchanged number does nothing.
        /// </summary>
        public void OnDrugNumberChange(object[] values)
        {
            if (values != null && values.Count() >= 2)
            {
                string value = values[0] as string;
                DrugItem drug = values[1] as DrugItem;
                if (drug != null)
                {
                    int number = 1;
                    if (!string.IsNullOrEmpty(value))
                    {
                        int.TryParse(value, out number);
                    }

                    if (!number.Equals(drug.Number))
                    {
                        drug.Number = number;
                        TotalPrice = GetTotalPrice();
                    }
                }
            }
        }
        /// <summary>
        /// Adds a drug the doctor ticked. It is refused (and unticked) in DTP business, named
        /// through PCBusiTypeDic entry 9, and refused when no tentative diagnosis exists. The first
        /// drug picked sets the prescription type: a herb makes it Chinese, anything else western.
        /// The quantity is reset to 1.
        /// </summary>
        public void OnDrugSelected(DrugItem selectedDrug)
        {
            if (selectedDrug == null)
            {
                return;
            }
            try
            {
                if (BusinessDmn.Instance.IsDtpBusiness())
                {
                    selectedDrug.IsSelected = false;
                    Messenger.Default.Send<string>(string.Format("{0}业务不能推荐该药品!", RALTEVEX.Domain.Command.PCBusiTypeDic.Instance[9]), "ShowError");
                    return;
                }
                if (!(PatientInfoDmn.Instance.TentativeDiagnosisList?.Count > 0))
                {
                    selectedDrug.IsSelected = false;
                    Messenger.Default.Send<string>("请先选择初步诊断再推荐药品", "ShowError");
                    return;
                }

                if (IsNoDrugSelected())
                {
                    IsWesternPrescription = !selectedDrug.IsChineseHerb;
                }
                selectedDrug.Number = 1;
                AddDrugToSelected(selectedDrug);
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("VideoConsultViewModel.cs OnDrugSelected exception.Message=" + exception.ToString());
            }
        }

        /// <summary>
        /// A null collection counts as empty.
        /// </summary>
        private bool IsNoDrugSelected()
        {
            if (SelectedDrugs == null || SelectedDrugs.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds drugs chosen outside the picker. In DTP business they are added directly. Otherwise
        /// their ids, cast to int, are sent to "GetBaseDrugByIds" so each drug's herb flag can be
        /// filled in before adding.
        /// </summary>
        public void OnDrugSelectedAtFrontEnd(List<DrugItem> drugs)
        {
            try
            {
                if (drugs == null || drugs.Count == 0)
                {
                    return;
                }
                if (BusinessDmn.Instance.IsDtpBusiness())
                {
                    AddDrugsToSelectList(drugs);
                }
                else
                {
                    List<int> drugIds = drugs.Select(d => (int)d.Id).ToList();
                    SimpleRequest command = new SimpleRequest();
                    command.paras.Add("drugIdList", drugIds);
                    BusinessWrapper.AsyncExecute("GetBaseDrugByIds", command, (rsp, result, error) =>
                    {
                        OnGetBaseDrugByIds(rsp, result, error, drugs);
                    });
                }
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("VideoConsultViewModel.cs OnDrugSelectedAtFrontEnd ", exception);
            }
        }

        /// <summary>
        /// A failed lookup is logged and reported; a reply with no data adds nothing.
        /// </summary>
        private void OnGetBaseDrugByIds(ICommandRespone rsp, bool result, Exception error, List<DrugItem> drugs)
        {
            if (result)
            {
                SimpleRespone response = rsp as SimpleRespone;
                if (response?.data == null)
                {
                    return;
                }
                List<DBDrugChineseHerbInfo> drugList = response.data as List<DBDrugChineseHerbInfo>;
                OnGetBaseDrugs(drugs, drugList);
            }
            else
            {
                PelveNo.Instance.WriteLog(error);
                Messenger.Default.Send<string>("获取药品信息失败", "ShowError");
            }
        }
        /// <summary>
        /// Copies isChineseHerb onto each drug whose Id matches a returned entry. Drugs with no
        /// match keep their existing flag. The prescription type is then chosen and the drugs are
        /// added.
        /// </summary>
        private void OnGetBaseDrugs(List<DrugItem> drugs, List<DBDrugChineseHerbInfo> drugList)
        {
            if (drugs == null || drugs.Count == 0)
            {
                return;
            }
            if (drugList == null || drugList.Count == 0)
            {
                return;
            }

            foreach (DrugItem drugItem in drugs)
            {
                foreach (DBDrugChineseHerbInfo info in drugList)
                {
                    if (drugItem.Id == info.drugId)
                    {
                        drugItem.IsChineseHerb = info.isChineseHerb;
                    }
                }
            }
            SetPrescriptionTypeByDrugs(drugs);
            AddDrugsToSelectList(drugs);
        }

        /// <summary>
        /// Sets the prescription type only when nothing is selected yet. A single western drug in
        /// the batch makes it western. For example, one herb plus one western drug gives a western
        /// prescription, and herbs only give a Chinese one.
        /// </summary>
        public void SetPrescriptionTypeByDrugs(List<DrugItem> drugs)
        {
            if (!IsNoDrugSelected())
            {
                return;
            }
            if (IsHaveDrugUnderThisDrugType(drugs, (int)DrugChineseCateEnum.DRUG_WEST))
            {
                IsWesternPrescription = true;
            }
            else if (IsHaveDrugUnderThisDrugType(drugs, (int)DrugChineseCateEnum.DRUG_CHINESE_HERB))
            {
                IsWesternPrescription = false;
            }
        }

        /// <summary>
        /// Marks each non-null drug as selected and adds it through AddDrugToSelected, which may
        /// still reject duplicates.
        /// </summary>
        public void AddDrugsToSelectList(IEnumerable<DrugItem> drugs)
        {
            foreach (DrugItem drug in drugs)
            {
                if (drug != null)
                {
                    drug.IsSelected = true;
                    AddDrugToSelected(drug);
                }
            }
        }

        /// <summary>
        /// Adds one drug and refreshes everything derived from the selection. The order is
        /// diagnosis tip, limit and unit, duplicate checks, insert, PresInfoChecker, total price,
        /// dosage lookup, then conflict detection. Exceptions are logged and stop the remaining
        /// steps.
        /// </summary>
        public void AddDrugToSelected(DrugItem drug)
        {
            try
            {
                CommandLog.GetLog().WriteLog("AddDrugToSelected started");
                drug.tip = GetDrugDiagNotice(drug?.notice, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisString);

                // A limit of 0 or less means unlimited and is stored as 9999, the cap OnDrugAdd
                // enforces.
                drug.limit = drug.limit <= 0 ? 9999 : drug.limit;
                CommandLog.GetLog().WriteLog("AddDrugToSelected GetDrugDiagNotice Finished");

                if (!BusinessDmn.Instance.IsPcBusiness() || !BusinessDmn.Instance.IsWxBusiness())
                {
                    drug.Unit = this.IsWesternPrescription ? this.DrugUnit[0] : this.DrugUnit[6];
                }
                CommandLog.GetLog().WriteLog("AddDrugToSelected Step2 Finished");

                // The same id and selling ids means it is already selected and returns silently. A
                // different drug with the same Name is refused and unticked, so each name appears
                // once.
                foreach (DrugItem item in SelectedDrugs)
                {
                    if (drug.Id == item.Id && drug.chainSelld == item.chainSelld && drug.storeSelld == item.storeSelld)
                    {
                        return;
                    }
                    if (drug.Name == item.Name)
                    {
                        drug.IsSelected = false;
                        Messenger.Default.Send<string>("该药品通用名称已存在，不可重复选择", "ShowNotice");
                        return;
                    }
                }
                if (IsMInsuranceBusi)
                {
                    drug.DrugBackground = "#f4faff";
                }
                SelectedDrugs.Add(drug);
                CommandLog.GetLog().WriteLog("AddDrugToSelected AddTo SelectedDrugs Finished");

                PresInfoChecker.Instance.Drugs = SelectedDrugs?.ToList();

                CommandLog.GetLog().WriteLog("AddDrugToSelected AddTo PresInfoChecker.Instance.Drugs  Finished");

                double tempPrice = GetTotalPrice();
                TotalPrice = tempPrice;
                CommandLog.GetLog().WriteLog("AddDrugToSelected Calc TotalPrice  Finished");

                // The automatic dosage lookup starts in age mode (type 0), except for DTP or drugs
                // flagged IsTerminalDosage.
                if (this.bNewDosage && !IsDtp() && !drug.IsTerminalDosage)
                {
                    PelveNo.Instance.WriteLog($"AddDrugToSelected CallGetCategorysCmd");
                    this.CallGetCategorysCmd(drug.Id, 0, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth, (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight, BusinessDmn.Instance.ftId, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID, drug.chainSelld, drug.storeSelld);
                }
                CommandLog.GetLog().WriteLog("AddDrugToSelected CallGetCategorysCmd  Finished");

                // Conflicts are checked on the whole selection, mapped with isChangeDosage false.
                DrugConflictDetection(GetOldDrugList(SelectedDrugs, false));

                CommandLog.GetLog().WriteLog("AddDrugToSelected DrugConflictDetection  Finished");
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("VideoConsultViewModel.cs AddDrugToSelected exception.Message=" + exception.Message);
            }
        }
        /// <summary>
        /// Removes the first selected drug with the same id and selling ids. It then refreshes
        /// PresInfoChecker, the conflict check and the total. The loop stops right after the
        /// removal, before the collection is enumerated again.
        /// </summary>
        public void OnDrugUnselected(DrugItem selectedDrug)
        {
            if (selectedDrug == null)
            {
                return;
            }
            try
            {
                foreach (DrugItem drug in SelectedDrugs)
                {
                    if (drug.Id == selectedDrug.Id && drug.chainSelld == selectedDrug.chainSelld && drug.storeSelld == selectedDrug.storeSelld)
                    {
                        SelectedDrugs.Remove(drug);

                        PresInfoChecker.Instance.Drugs = SelectedDrugs?.ToList();
                        var oldDrugInfos = GetOldDrugList(SelectedDrugs, true);
                        DrugConflictDetection(oldDrugInfos);

                        TotalPrice = GetTotalPrice();
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                PelveNo.Instance.WriteLog("VideoConsultViewModel.cs OnDrugUnselected exception.Message=" + exception.Message);
            }
        }
        /// <summary>
        /// Raises the quantity by one up to drug.limit. At the limit the quantity is pinned to the
        /// limit and a notice is shown. For example, with limit 3 and Number 3 the value stays at
        /// 3.
        /// </summary>
        public void OnDrugAdd(DrugItem drug)
        {
            if (drug == null)
            {
                return;
            }

            if (drug.Number >= drug.limit)
            {
                drug.Number = drug.limit;
                Messenger.Default.Send<string>($"此药品限推数量为{drug.limit}，不能选择更多了。", "ShowNotice");
                return;
            }

            drug.Number += 1;
            TotalPrice = GetTotalPrice();
        }
        /// <summary>
        /// Lowers the quantity by one. At 1 it unticks the drug and sends "DrugUnchecked" instead,
        /// which this class routes to OnDrugUnselected to remove it.
        /// </summary>
        public void OnDrugMinu(DrugItem drug)
        {
            if (drug.Number > 1)
            {
                drug.Number -= 1;
                TotalPrice = GetTotalPrice();
            }
            else
            {
                drug.IsSelected = false;
                Messenger.Default.Send<DrugItem>(drug, "DrugUnchecked");
            }
        }
        /// <summary>
        /// Empties the selection and everything derived from it, including the stored conflicts and
        /// the total price.
        /// </summary>
        public void OnDrugClear(string str)
        {
            SelectedDrugs?.Clear();
            PresInfoChecker.Instance.Drugs = SelectedDrugs?.ToList();
            drugConflicts?.Clear();
            TotalPrice = 0;
        }
        /// <summary>
        /// 获得旧药品类
        /// </summary>
        /// <param name="drugItems"></param>
        /// <returns></returns>
        private List<DrugInfo> GetOldDrugList(IEnumerable<DrugItem> drugItems, bool isChangeDosage = true)
        {
            // Maps each DrugItem into a new DrugInfo; isChangeDosage is passed on to the mapper. A
            // null input gives an empty list.
            List<DrugInfo> retList = new List<DrugInfo>();
            if (drugItems != null)
            {
                foreach (var item in drugItems)
                {
                    DrugInfo drugInfo = new DrugInfo();
                    MapHelper.MapDrugItemToDrugInfo(item, drugInfo, isChangeDosage);
                    retList.Add(drugInfo);
                }
            }
            return retList;
        }
        #endregion

        /// <summary>
        /// True when the list has at least one name; null or empty means every drug can be pushed.
        /// </summary>
        private bool IsHaveDrugsCannotPush(List<string> cannotPushDrugNames)
        {
            if (cannotPushDrugNames == null || cannotPushDrugNames.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when nothing is selected; otherwise returns the names of drugs whose type
        /// does not fit the current prescription type.
        /// </summary>
        private List<string> GetCannotPushedDrugNames()
        {
            if (SelectedDrugs == null || SelectedDrugs.Count == 0)
            {
                return null;
            }

            return SelectedDrugs.Where(d => d.IsChineseHerb == IsWesternPrescription).Select(d => d.Name).ToList();
        }

        /// <summary>
        /// Builds a text such as 西药处方不能推送的药品： A, B ("drugs that cannot be pushed in a western
        /// prescription: A, B"), starting with 中药 for a Chinese prescription. The text is sent both
        /// as an interaction error and as a notice.
        /// </summary>
        private void ShowChooseWrongDrugs(List<string> drugNames)
        {
            StringBuilder builder = new StringBuilder();
            if (IsWesternPrescription)
            {
                builder.Append("西药");
            }
            else
            {
                builder.Append("中药");
            }
            builder.Append("处方不能推送的药品： ");
            int lastIndex = drugNames.Count - 1;
            for (int i = 0; i < drugNames.Count; i++)
            {
                builder.Append(drugNames[i]);
                if (i != lastIndex)
                {
                    builder.Append(", ");
                }
            }
            Messenger.Default.Send<string>(builder.ToString(), "ShowInteractionError");
            Messenger.Default.Send<string>(builder.ToString(), "ShowNotice");
        }
        //检查是否存在此类药品，此类为需要检测的药品类型，必须经过转换后的药品类型
        private bool IsHaveDrugUnderThisDrugType(List<DrugItem> drugs, int targetDrugType)
        {
            // A drug's type is DRUG_CHINESE_HERB when IsChineseHerb is set and DRUG_WEST
            // otherwise; the result is true as soon as one drug has the target type.
            if (drugs == null || drugs.Count == 0)
            {
                return false;
            }

            foreach (DrugItem drug in drugs)
            {
                int drugType = -1;
                if (drug.IsChineseHerb)
                {
                    drugType = (int)DrugChineseCateEnum.DRUG_CHINESE_HERB;
                }
                else
                {
                    drugType = (int)DrugChineseCateEnum.DRUG_WEST;
                }
                if (drugType == targetDrugType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the offline status and sets the waiting count to 0.
        /// </summary>
        public void OnDisconnect(object obj)
        {
            SelectedDoctroStatus = doctorOfflineStatus;
            PelveNo.Instance.WriteLog("OnDisconnect SetWaitNum=0");
            SetWaitNum(0);
        }
        /// <summary>
        /// Restores pause or online from Business's current state.
        /// </summary>
        public void OnReconnect(object obj)
        {
            if (BusinessModule.Business.GetInstance().IsWaitPause() || BusinessModule.Business.GetInstance().IsPause())
            {
                SelectedDoctroStatus = DoctorStatussList.Find(d => d.Status == 0);
            }
            else
            {
                SelectedDoctroStatus = DoctorStatussList.Find(d => d.Status == 1);
            }
        }
        /// <summary>
        /// Only drugs with a composition list take part. At least two are needed to query
        /// "WebGetDrugConflicts"; with fewer, the stored conflicts and every drug's Conflict flag
        /// are cleared. A failed request is only logged and leaves earlier results in place.
        /// </summary>
        private void DrugConflictDetection(List<DrugInfo> drugInfos)
        {
            var drugs = GetDrugs(drugInfos);
            if (drugs?.Count > 1)
            {
                SimpleRequest request = new SimpleRequest();
                request.data = drugs;
                try
                {
                    BusinessWrapper.AsyncExecute("WebGetDrugConflicts", request, (rsp, result, error) =>
                    {
                        if (result)
                        {
                            SimpleRespone response = rsp as SimpleRespone;
                            ShowDrugConflicts(response.data as List<BusinessModule.WebService.DrugConflict>);
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("VideoConsultViewModel.cs DrugConflictDetection failure");
                        }
                    });
                }
                catch (Exception e)
                {
                    PelveNo.Instance.WriteLog("VideoConsultViewModel.cs DrugConflictDetection", e);
                }
            }
            else
            {
                ShowDrugConflicts(null);
            }
        }

        /// <summary>
        /// Drugs with an empty compositionList are left out, since conflicts are found by
        /// composition.
        /// </summary>
        private List<BusinessModule.WebService.Drug> GetDrugs(List<DrugInfo> infos)
        {
            List<BusinessModule.WebService.Drug> retList = new List<BusinessModule.WebService.Drug>();
            foreach (var item in infos)
            {
                BusinessModule.WebService.Drug drug = new BusinessModule.WebService.Drug();
                drug.drugId = item.drugid;
                drug.compositionList = item.compositionList;
                if (!string.IsNullOrEmpty(drug.compositionList))
                {
                    retList.Add(drug);
                }
            }
            return retList;
        }

        /// <summary>
        /// Stores the conflicts, then flags each selected drug whose compositions include the
        /// conflict's compositionId or any composition in conflictArrays. Drug names are joined
        /// into one note per conflict, each ending with 合用提醒 ("combination warning") and the
        /// reaction, with conflicts separated by newlines. A null or empty list only clears the
        /// flags.
        /// </summary>
        private void ShowDrugConflicts(List<BusinessModule.WebService.DrugConflict> drugConfilicts)
        {
            this.drugConflicts = drugConfilicts;
            string totalNote = "";
            foreach (DrugItem drugItem in SelectedDrugs)
            {
                drugItem.Conflict = false;
            }
            if (drugConfilicts != null && drugConfilicts.Count != 0)
            {
                foreach (BusinessModule.WebService.DrugConflict askDrug in drugConfilicts)
                {
                    foreach (DrugItem drugItem in SelectedDrugs)
                    {
                        List<long> tmpCompositionList = GetCompositions(drugItem?.compositionList);
                        if (tmpCompositionList != null && tmpCompositionList.Contains(askDrug.compositionId))
                        {
                            drugItem.Conflict = true;
                            totalNote += drugItem.Name + ",";
                        }
                        else
                        {
                            var compositions = BusinessDmn.Instance.GetCompositions(askDrug.conflictArrays);
                            foreach (var id in compositions)
                            {
                                if (tmpCompositionList != null && tmpCompositionList.Contains(id))
                                {
                                    drugItem.Conflict = true;
                                    totalNote += drugItem.Name + ",";
                                }
                            }
                        }
                    }

                    if (totalNote.Length > 0)
                    {
                        totalNote = totalNote.Substring(0, totalNote.Length - 1);
                    }
                    totalNote = totalNote + "合用提醒，" + askDrug.reaction + "。";
                    if (askDrug != drugConfilicts.Last())
                    {
                        totalNote += "\n";
                    }

                }
                Messenger.Default.Send(totalNote, "ShowDrugConflictError");
            }
        }

        /// <summary>
        /// Parses a comma-separated id list, skipping entries that are not numbers. For example,
        /// "12,x,34" gives [12, 34]. A null string makes Split throw, which is caught and gives
        /// null.
        /// </summary>
        public List<long> GetCompositions(string sComp)
        {
            try
            {
                List<long> IDList = new List<long>();
                var idlis = sComp.Split(',');
                foreach (var item in idlis)
                {
                    try
                    {
                        long tmp = Convert.ToInt64(item);
                        IDList.Add(tmp);
                    }
                    catch
                    {

                    }
                }
                return IDList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sums Price times Number over the selected drugs, skipping nulls. For example, 2 × 12.5
        /// plus 1 × 3 gives 28.
        /// </summary>
        public double GetTotalPrice()
        {
            var tempP = 0.0;
            foreach (var item in SelectedDrugs)
            {
                if (item != null)
                {
                    var tp = item.Price * item.Number;
                    tempP += tp;
                }
            }

            return tempP;
        }
    }
}
