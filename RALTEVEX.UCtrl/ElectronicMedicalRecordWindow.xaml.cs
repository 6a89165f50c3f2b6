/*
 * Shows and edits a patient's medical record through the embedded medicalRecord control. The form
 * is filled from a server lookup by identity number or phone, and blank fields are then filled
 * from the shared PatientInfoDmn singleton. Saving validates the input and builds CaseInfo and
 * CaseRecord from the form. During a running business those values are written back into
 * PatientInfoDmn; while waiting to end, a save request is sent instead. The caseId field carries
 * the record id from loading (ShowCaseInfo, CopyFromInstance) to saving (GetCaseInfo), and Clear
 * resets it to 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using Common.Tools;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// ElectronicMedicalRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ElectronicMedicalRecordWindow : Window
    {
        // 病历案例编号
        private long caseId;

        public ElectronicMedicalRecordWindow()
        {
            this.InitializeComponent();

            // On the "FinallyEnd" message the form is wiped and the window hidden;
            // Dispatcher.Invoke runs this on the window's UI thread, which WPF requires for
            // touching controls.
            Messenger.Default.Register<ResultEventArgs>(this, "FinallyEnd", (e) =>
                {
                    this.Dispatcher.Invoke(() =>
                        {
                            this.Clear();
                            // Hide is called only when the window is shown, so a hidden window
                            // just gets cleared.
                            if (this.IsVisible)
                            {
                                this.Hide();
                            }
                        });
                });

            // 病历里的身份证号回车事件
            this.medicalRecord.MedicalRecordInputID += (sender, e) =>
            {
                // The lookup runs only while no case is loaded in the shared state (caseInfoId <=
                // 0); once a case is loaded, pressing Enter in the ID box does nothing here.
                if (PatientInfoDmn.Instance.caseInfoId <= 0)
                {
                    var e1 = e as MyRoutedEventArgs;
                    if (e1 != null)
                    {
                        // The payload must be a string dictionary holding both the "identity" and
                        // "phone" keys.
                        var myObj = e1.myObj as Dictionary<string, string>;
                        var idNumber = myObj["identity"];
                        var phone = myObj["phone"];

                        PelveNo.Instance.WriteLog(string.Format("电子病历，身份证号:{0},手机号：{1},MedicalRecordInputID准备调用 SetIdNumber!", idNumber, phone));
                        // One non-empty value is enough; SetIdNumber then checks its format.
                        if (!string.IsNullOrEmpty(idNumber) || !string.IsNullOrEmpty(phone))
                        {
                            this.SetIdNumber(idNumber, phone);
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("电子病历，caseInfoId:{0},MedicalRecordInputID事件对象为空!", PatientInfoDmn.Instance.caseInfoId));
                    }
                }
            };
        }

        /// <summary>
        /// 设置身份证号
        /// </summary>
        public void SetIdNumber(string idNumber, string phoneNo)
        {
            // With a case already loaded, no lookup is made and only blank form fields are filled
            // from the shared state.
            if (PatientInfoDmn.Instance.caseInfoId > 0)
            {
                this.CopyFromInstance();
                return;
            }

            // A request is sent when either the ID number passes the card check or the phone
            // passes the phone check; an invalid ID with a valid phone still sends, carrying both
            // values.
            if ((!string.IsNullOrEmpty(idNumber) && RALTEVEX.Utility.IDCardNoCheckImp.CheckIDCardNo(idNumber))
                    || (!string.IsNullOrEmpty(phoneNo) && RALTEVEX.Utility.IDCardNoCheckImp.CheckPhoneNo(phoneNo)))
            {
                SimpleRequest request = new SimpleRequest();
                string identity = null;
                // identity stays null when no ID was given, so the request carries a null entry
                // rather than an empty string.
                if (!string.IsNullOrEmpty(idNumber))
                    identity = idNumber.ToUpper();
                request.paras.Add("identity", identity);
                request.paras.Add("phone", phoneNo);

                // The call is asynchronous: its callback runs after the CopyFromInstance call at
                // the end of this method has already filled the form. ShowCaseInfo then overwrites
                // those fields with server data.
                BusinessWrapper.AsyncExecute("GetCaseInfoByIdentityOrPhone", request, (rsp, result, error) =>
                    {
                        if (result)
                        {
                            var data = (rsp as SimpleRespone).data as CaseInfo;
                            // A successful reply without a CaseInfo leaves the form as
                            // CopyFromInstance filled it.
                            if (data != null)
                            {
                                CaseBaseInfo baseInfo = new CaseBaseInfo();
                                baseInfo.caseInfo = data;
                                this.ShowCaseInfo(baseInfo);
                            }
                        }
                        else
                        {
                            Messenger.Default.Send<string>(string.Format("获取用户病历信息失败，{0}。", (error == null ? null : error.Message)), "ShowError");

                            // 关闭窗口
                            this.Hide();
                        }
                    });
            }

            // This runs right away whether or not a lookup was started, so shared-state values
            // show before any server reply.
            this.CopyFromInstance();
        }

        /// <summary>
        /// Resets every form field to empty or zero and caseId to 0. These are the blank values
        /// CopyFromInstance tests for, so after Clear it will refill every field from the shared
        /// state.
        /// </summary>
        public void Clear()
        {
            this.medicalRecord.CustName = "";
            this.medicalRecord.Sex = 0;
            this.medicalRecord.Age = 0D;
            this.medicalRecord.AgeUnit = null;
            this.medicalRecord.IdNumber = "";
            this.medicalRecord.Nation = "";
            this.medicalRecord.Address = "";
            this.medicalRecord.BloodType = "";
            this.medicalRecord.Phone = "";
            this.medicalRecord.Profession = "";
            this.medicalRecord.MaritalStatus = "";
            this.medicalRecord.Allergy = "";
            this.medicalRecord.PasyMedicalHistory = "";
            this.medicalRecord.FamilyMedicalHistory = "";
            this.medicalRecord.BodyTemperature = 0;
            // HeatRate is text, and "0" is the value CopyFromInstance treats as unset.
            this.medicalRecord.HeatRate = "0";
            this.medicalRecord.Weight = 0;
            this.medicalRecord.SystolicPressure = 0;
            this.medicalRecord.DiastolicPressure = 0;
            this.medicalRecord.MainSuit = "";
            this.medicalRecord.CurrentMedicalHistory = "";
            this.medicalRecord.Remark = "";
            this.medicalRecord.Diagnose = "";

            this.caseId = 0;
        }

        /// <summary>
        /// 显示患者信息
        /// </summary>
        private void ShowCaseInfo(CaseBaseInfo baseInfo)
        {
            // The body runs on the UI thread because this is called from the asynchronous lookup
            // callback.
            this.Dispatcher.Invoke(() =>
                {
                    // A reply with neither part reports a notice and hides the window without
                    // touching the form.
                    if (baseInfo == null || (baseInfo.caseInfo == null && baseInfo.caseRecord == null))
                    {
                        Messenger.Default.Send<string>("没有获取到用户病历信息", "ShowNotice");

                        this.Hide();
                        return;
                    }

                    if (baseInfo.caseInfo != null)
                    {
                        this.caseId = baseInfo.caseInfo.id;
                        this.medicalRecord.CustName = baseInfo.caseInfo.name;
                        this.medicalRecord.Sex = baseInfo.caseInfo.gender;

                        // 有岁数就显示岁 否则月龄
                        if (baseInfo.caseInfo.displayAge > 0)
                        {
                            // Example: displayAge 3 shows 3 with unit 岁; displayAge 0 with age 8
                            // shows 8 with unit 月, so age is read as a month count here.
                            this.medicalRecord.Age = baseInfo.caseInfo.displayAge;
                            this.medicalRecord.AgeUnit = "岁";
                        }
                        else
                        {
                            this.medicalRecord.Age = baseInfo.caseInfo.age;
                            this.medicalRecord.AgeUnit = "月";
                        }

                        this.medicalRecord.IdNumber = baseInfo.caseInfo.identity;
                        this.medicalRecord.Nation = baseInfo.caseInfo.nation;
                        this.medicalRecord.Address = baseInfo.caseInfo.address;
                        this.medicalRecord.BloodType = baseInfo.caseInfo.bloodType;
                        this.medicalRecord.Phone = baseInfo.caseInfo.phone;
                        this.medicalRecord.Profession = baseInfo.caseInfo.career;
                        this.medicalRecord.MaritalStatus = baseInfo.caseInfo.marriage;
                        this.medicalRecord.Allergy = baseInfo.caseInfo.ywgm;
                        this.medicalRecord.PasyMedicalHistory = baseInfo.caseInfo.jwbs;
                        this.medicalRecord.FamilyMedicalHistory = baseInfo.caseInfo.jzs;
                    }

                    // Vital signs and history are filled only when a scan record is present; a
                    // lookup that returns only CaseInfo leaves them as they were.
                    if (baseInfo.caseRecord != null)
                    {
                        this.medicalRecord.BodyTemperature = baseInfo.caseRecord.temperature;
                        this.medicalRecord.HeatRate = baseInfo.caseRecord.heartRate.ToString();
                        this.medicalRecord.Weight = baseInfo.caseRecord.weight;
                        this.medicalRecord.SystolicPressure = baseInfo.caseRecord.ssy;
                        this.medicalRecord.DiastolicPressure = baseInfo.caseRecord.szy;
                        this.medicalRecord.MainSuit = baseInfo.caseRecord.zhusu;
                        this.medicalRecord.CurrentMedicalHistory = baseInfo.caseRecord.xms;
                        this.medicalRecord.Remark = baseInfo.caseRecord.comment;
                        this.medicalRecord.Diagnose = baseInfo.caseRecord.diagnose;
                    }
                });
        }

        /// <summary>
        /// Fills only form fields that are still blank or zero from PatientInfoDmn, so values
        /// already loaded or typed are kept. caseId is always taken from the shared state, even
        /// when that is 0.
        /// </summary>
        public void CopyFromInstance()
        {
            this.caseId = PatientInfoDmn.Instance.caseInfoId;

            if (string.IsNullOrEmpty(this.medicalRecord.CustName))
            {
                this.medicalRecord.CustName = PatientInfoDmn.Instance.UserName;
            }

            // Sex 0 counts as unset, and the shared text is used only when it is numeric.
            if (this.medicalRecord.Sex == 0 && ConvertHelper.IsNumberic(PatientInfoDmn.Instance.Sex))
            {
                this.medicalRecord.Sex = Convert.ToInt32(PatientInfoDmn.Instance.Sex);
            }
            if (this.medicalRecord.Age <= 0 && !string.IsNullOrEmpty(PatientInfoDmn.Instance.Age))
            {
                double age = 0;
                // A non-numeric Age leaves age at 0, which still gets written to the form.
                double.TryParse(PatientInfoDmn.Instance.Age, out age);
                this.medicalRecord.Age = age;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.AgeUnit))
            {
                this.medicalRecord.AgeUnit = PatientInfoDmn.Instance.AgeUnit;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.IdNumber))
            {
                this.medicalRecord.IdNumber = PatientInfoDmn.Instance.IdNumber;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.Address))
            {
                this.medicalRecord.Address = PatientInfoDmn.Instance.UserAddress;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.Phone))
            {
                this.medicalRecord.Phone = PatientInfoDmn.Instance.Phone;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.BloodType))
            {
                this.medicalRecord.BloodType = PatientInfoDmn.Instance.BloodType;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.Nation))
            {
                this.medicalRecord.Nation = PatientInfoDmn.Instance.Nation;
            }

            if (string.IsNullOrEmpty(this.medicalRecord.Profession))
            {
                this.medicalRecord.Profession = PatientInfoDmn.Instance.Profession;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.MaritalStatus))
            {
                this.medicalRecord.MaritalStatus = PatientInfoDmn.Instance.MaritalStatus;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.Allergy))
            {
                this.medicalRecord.Allergy = PatientInfoDmn.Instance.AllergicHistory;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.PasyMedicalHistory))
            {
                this.medicalRecord.PasyMedicalHistory = PatientInfoDmn.Instance.PasyMedicalHistory;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.FamilyMedicalHistory))
            {
                this.medicalRecord.FamilyMedicalHistory = PatientInfoDmn.Instance.FamilyMedicalHistory;
            }

            if (this.medicalRecord.BodyTemperature == 0 && ConvertHelper.IsNumberic(PatientInfoDmn.Instance.BodyTemperature))
            {
                this.medicalRecord.BodyTemperature = Convert.ToDouble(PatientInfoDmn.Instance.BodyTemperature);
            }
            // A heart rate that is blank or "0" counts as unset, matching what Clear writes.
            if (string.IsNullOrEmpty(this.medicalRecord.HeatRate) || this.medicalRecord.HeatRate == "0")
            {
                this.medicalRecord.HeatRate = PatientInfoDmn.Instance.HeatRate;
            }
            if (this.medicalRecord.Weight == 0)
            {
                this.medicalRecord.Weight = PatientInfoDmn.Instance.Weight;
            }
            // Blood pressures of 0 count as unset; shared values are converted only when numeric,
            // so text that is not a number leaves them at 0.
            if (this.medicalRecord.SystolicPressure == 0 && ConvertHelper.IsNumberic(PatientInfoDmn.Instance.SystolicPressure))
            {
                this.medicalRecord.SystolicPressure = Convert.ToInt32(PatientInfoDmn.Instance.SystolicPressure);
            }
            if (this.medicalRecord.DiastolicPressure == 0 && ConvertHelper.IsNumberic(PatientInfoDmn.Instance.DiastolicPressure))
            {
                this.medicalRecord.DiastolicPressure = Convert.ToInt32(PatientInfoDmn.Instance.DiastolicPressure);
            }
            if (string.IsNullOrEmpty(this.medicalRecord.MainSuit))
            {
                this.medicalRecord.MainSuit = PatientInfoDmn.Instance.MainSuit;
            }


            if (string.IsNullOrEmpty(this.medicalRecord.CurrentMedicalHistory))
            {
                this.medicalRecord.CurrentMedicalHistory = PatientInfoDmn.Instance.CurrentMedicalHistory;
            }
            if (string.IsNullOrEmpty(this.medicalRecord.Remark))
            {
                this.medicalRecord.Remark = PatientInfoDmn.Instance.Remark;
            }
        }

        /// <summary>
        /// Writes the saved form back into PatientInfoDmn; the patient part and the scan part are
        /// each written only when present, and nothing is written when both are null.
        /// </summary>
        private void CopyToInstance(CaseBaseInfo baseInfo)
        {
            if (baseInfo.caseInfo == null && baseInfo.caseRecord == null)
            {
                return;
            }

            if (baseInfo.caseInfo != null)
            {
                // caseInfoId comes from this window's caseId, which is 0 when no record was
                // loaded.
                PatientInfoDmn.Instance.caseInfoId = this.caseId;
                PatientInfoDmn.Instance.IdNumber = this.medicalRecord.IdNumber;
                PelveNo.Instance.WriteLog(string.Format("caseRecord set PatientInfoDmn UserName:{0}", baseInfo.caseInfo.name));
                PatientInfoDmn.Instance.UserName = baseInfo.caseInfo.name;
                PatientInfoDmn.Instance.Sex = baseInfo.caseInfo.gender.ToString();
                // Age and unit come from the form rather than from caseInfo.age, which GetCaseInfo
                // stores as a month count; this keeps the unit shown to the user.
                PatientInfoDmn.Instance.Age = this.medicalRecord.Age.ToString();
                PatientInfoDmn.Instance.AgeUnit = this.medicalRecord.AgeUnit;
                PatientInfoDmn.Instance.IdNumber = baseInfo.caseInfo.identity;
                PatientInfoDmn.Instance.Nation = baseInfo.caseInfo.nation;
                PatientInfoDmn.Instance.UserAddress = baseInfo.caseInfo.address;
                PatientInfoDmn.Instance.BloodType = baseInfo.caseInfo.bloodType;
                PatientInfoDmn.Instance.Phone = baseInfo.caseInfo.phone;
                PatientInfoDmn.Instance.Profession = baseInfo.caseInfo.career;
                PatientInfoDmn.Instance.MaritalStatus = baseInfo.caseInfo.marriage;
                // A missing or whitespace-only allergy entry is stored as the fixed text "否认".
                PatientInfoDmn.Instance.AllergicHistory = (string.IsNullOrEmpty(baseInfo.caseInfo.ywgm?.Trim()) ? "否认" : baseInfo.caseInfo.ywgm);
                PatientInfoDmn.Instance.PasyMedicalHistory = baseInfo.caseInfo.jwbs;
                PatientInfoDmn.Instance.FamilyMedicalHistory = baseInfo.caseInfo.jzs;
            }

            if (baseInfo.caseRecord != null)
            {
                // Numbers are stored as text, the form that CopyFromInstance later parses back.
                PatientInfoDmn.Instance.BodyTemperature = baseInfo.caseRecord.temperature.ToString();
                PatientInfoDmn.Instance.HeatRate = baseInfo.caseRecord.heartRate.ToString();
                PatientInfoDmn.Instance.Weight = baseInfo.caseRecord.weight;
                PatientInfoDmn.Instance.SystolicPressure = baseInfo.caseRecord.ssy.ToString();
                PatientInfoDmn.Instance.DiastolicPressure = baseInfo.caseRecord.szy.ToString();
                PatientInfoDmn.Instance.MainSuit = baseInfo.caseRecord.zhusu;
                PatientInfoDmn.Instance.CurrentMedicalHistory = baseInfo.caseRecord.xms;
                PatientInfoDmn.Instance.Remark = baseInfo.caseRecord.comment;
            }
        }

        /// <summary>
        /// Both buttons let the control react to hiding, then hide the window rather than close it,
        /// so the same instance can be shown again.
        /// </summary>
        private void Close_click(object sender, RoutedEventArgs e)
        {
            this.medicalRecord.OnHide();
            this.Hide();
        }

        private void Cancle_Click(object sender, RoutedEventArgs e)
        {
            this.medicalRecord.OnHide();
            this.Hide();
        }

        private void medicalRecord_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 构造病历
        /// </summary>
        private CaseInfo GetCaseInfo()
        {
            // age is sent as a month count from GetAgeMonth, while the form shows age with its own
            // unit. id is caseId, which is 0 when no record was loaded.
            return new CaseInfo()
            {
                id = this.caseId,
                name = this.medicalRecord.CustName,
                gender = this.medicalRecord.Sex,
                age = this.medicalRecord.GetAgeMonth(),
                identity = this.medicalRecord.IdNumber,
                nation = this.medicalRecord.Nation,
                address = this.medicalRecord.Address,
                bloodType = this.medicalRecord.BloodType,
                phone = this.medicalRecord.Phone,
                career = this.medicalRecord.Profession,
                marriage = this.medicalRecord.MaritalStatus,
                ywgm = this.medicalRecord.Allergy,
                jwbs = this.medicalRecord.PasyMedicalHistory,
                jzs = this.medicalRecord.FamilyMedicalHistory,

            };
        }

        /// <summary>
        /// 构造扫查记录
        /// </summary>
        private CaseRecord GetCaseRecord()
        {
            // The record id is always 0 and busiId ties it to the current business. HeatRate text
            // must parse as an integer here, or Convert.ToInt32 throws.
            return new CaseRecord()
            {
                id = 0,
                busiId = BusinessDmn.Instance.busiId,
                temperature = this.medicalRecord.BodyTemperature,
                heartRate = Convert.ToInt32(this.medicalRecord.HeatRate),
                weight = this.medicalRecord.Weight,
                ssy = this.medicalRecord.SystolicPressure,
                szy = this.medicalRecord.DiastolicPressure,
                zhusu = this.medicalRecord.MainSuit,
                xms = this.medicalRecord.CurrentMedicalHistory,
                comment = this.medicalRecord.Remark,
            };
        }

        /// <summary>
        /// 保存病历信息
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            //验证病历信息
            var checkResult = "";  //必输项名称
            // When validation fails, nothing is built or saved and the window stays open for
            // correction.
            if (!this.medicalRecord.CheckInput(ref checkResult))
            {
                Messenger.Default.Send<string>(string.Format("{0}请输入正确的患者病历信息，再保存！", checkResult), "ShowNotice");
                return;
            }

            var baseInfo = new CaseBaseInfo();
            baseInfo.caseInfo = this.GetCaseInfo();
            baseInfo.caseRecord = this.GetCaseRecord();

            // During a running business the record is not uploaded; it is kept in the shared state
            // and marked as saved.
            if (StatusInfoDmn.Instance.IsInBusiness) //正在检测中 不上传
            {
                this.CopyToInstance(baseInfo);

                // 关闭窗口
                this.Hide();

                //标识为已保存 用于打印报告时，判断是否上传病历信息
                PatientInfoDmn.Instance.IsSaveCase = true;

                // Tells other listeners that age and weight in the shared state may have changed.
                Messenger.Default.Send<object>(null, "OnGetAgeAndWeightByCode");
            }
            else if (StatusInfoDmn.Instance.isWaitToEnd)
            {
                // This request is built from PatientDmn.Instance.ToCaseInfo(), not from the
                // baseInfo just taken from the form. If ToCaseInfo returns null, both entries are
                // sent as null.
                SimpleRequest request = new SimpleRequest();
                var caseInfo = PatientDmn.Instance.ToCaseInfo();
                request.paras.Add("caseRecord", caseInfo?.caseRecord);
                request.paras.Add("caseInfo", caseInfo?.caseInfo);

                BusinessWrapper.AsyncExecute("SaveCaseRecord", request, (rsp, result, error) =>
                {
                    if (result)
                    {
                        // 关闭窗口
                        this.Hide();
                    }
                    else
                    {
                        // On failure, the error message is shown, or a general one when error is null.
                        Messenger.Default.Send<string>(error?.Message ?? "保存病历信息失败", "ShowError");
                    }
                });
            }
            else
            {
                // Outside both states the record cannot be saved and the window stays open.
                Messenger.Default.Send<string>("不在业务中无法保存病历信息", "ShowError");
            }
       }

    }
}
