/*
 * Loads one patient case for a business id, shows it in the medicalRecord form, saves edits back
 * and opens a prescription preview. SetBusiId stores busiId and isPushDrug, asks for the case with
 * "GetCaseInfoByBusiId", and its callback passes the result to ShowCaseInfo, which fills the form
 * and keeps caseId and caseRecord. BtnSave_Click validates the form, copies the edits into the
 * kept caseRecord, builds a CaseInfo through GetCaseInfo and sends both with "SaveCaseRecord". The
 * prescription click reads busiId and isPushDrug as they are at click time, so it only does
 * something after SetBusiId has set a positive id. Clear resets every field so the next patient
 * starts blank.
 */
using RALTEVEX.ChatUI.Views.PrescriptionPreview;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Interop;
using Common.Tools;
using System.Windows.Threading;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// BusinessElectronicMedicalRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BusinessElectronicMedicalRecordWindow : Window
    {
        /// <summary>
        /// The click handler is attached once here and reads the fields when it runs, so each later
        /// SetBusiId call changes what it does without registering it again.
        /// </summary>
        public BusinessElectronicMedicalRecordWindow()
        {
            InitializeComponent();

            medicalRecord.MedicalRecordClick += (sender, e) =>
            {
                // With no recommended drugs there is no prescription, so the notice is sent and
                // the preview is never requested.
                if (!isPushDrug)
                {
                    Messenger.Default.Send<String>("没有推荐药品,未能形成有效处方！", "ShowNotice");
                    return;
                }
                // After Clear, busiId is 0, so the click does nothing and shows no message until
                // SetBusiId sets a new id.
                if (busiId > 0)
                {
                    SimpleRequest request = new SimpleRequest();
                    request.data = busiId;
                    BusinessWrapper.AsyncExecute("GetPresUrl", request, (rsp, result, error) =>
                    {
                        if (result)
                        {
                            // The cast with as gives null when data is not a string, and the empty
                            // check below then skips the preview without any message.
                            string url = (rsp as SimpleRespone).data as string;
                            if (!string.IsNullOrEmpty(url))
                            {
                                // A closed window cannot be shown again, so a new one is created
                                // once the old one has been closed and is no longer loaded.
                                if (presWindow == null || !presWindow.IsLoaded)
                                {
                                    presWindow = new HtmlPresPreviewWindow();
                                    presWindow.Owner = this;
                                }
                                presWindow.Show();
                                presWindow.ShowPresInfo(url);
                                // Show alone may leave the preview behind other windows; the
                                // native call brings it to the front.
                                WindowsApi.SetForegroundWindow(new WindowInteropHelper(presWindow).Handle);
                            }
                        }
                        else
                        {
                            Messenger.Default.Send<String>("获取处方地址失败", "ShowError");
                        }
                    });
                }
            };
        }

        /// <summary>
        /// A value of 0 means no business is set; it is the value after Clear.
        /// </summary>
        private long busiId = 0;
        /// <summary>
        /// One preview window is reused across clicks until it has been closed.
        /// </summary>
        private HtmlPresPreviewWindow presWindow;
        /// <summary>
        /// The record from the last load is kept so that saving sends it back with the form's
        /// values written into it.
        /// </summary>
        private CaseRecord caseRecord;
        /// <summary>
        /// Stays 0 until a load returns caseInfo, and is sent as the id of the CaseInfo built on
        /// save.
        /// </summary>
        private long caseId = 0;
        /// <summary>
        /// Defaults to true, so the preview is allowed unless a caller passes false.
        /// </summary>
        private bool isPushDrug = true;
        /// <summary>
        /// Hides the window while the case loads and shows it only after the request succeeds, so
        /// stale data from the last patient is never visible.
        /// </summary>
        public void SetBusiId(long busiId,bool isPushDrug = true)
        {
            this.Hide();
            this.busiId = busiId;

            this.isPushDrug = isPushDrug;
            SimpleRequest request = new SimpleRequest();
            // The id is sent as the request parameter "busiId"; the prescription request sends it
            // as data instead.
            request.paras.Add("busiId", busiId);
            BusinessWrapper.AsyncExecute("GetCaseInfoByBusiId", request, (rsp, result, error) =>
            {
                if (result)
                {
                    // The window is shown before the content is checked, so an empty result shows
                    // it briefly before ShowCaseInfo hides it again.
                    this.Show();
                    // If data is not a CaseBaseInfo, the cast gives null, and ShowCaseInfo treats
                    // that as no case.
                    CaseBaseInfo baseInfo = (rsp as SimpleRespone).data as CaseBaseInfo;
                    ShowCaseInfo(baseInfo);
                }
                else
                {
                    Messenger.Default.Send<String>(error.Message, "ShowError");
                }
            });
        }

        private void ShowCaseInfo(CaseBaseInfo baseInfo)
        {
            // Runs synchronously on the UI thread because the request callback may arrive on
            // another thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Either part of the record is enough to show the window; with neither the window
                // hides again.
                if (baseInfo == null || (baseInfo.caseInfo == null && baseInfo.caseRecord == null))
                {
                    Messenger.Default.Send<String>("没有获取到用户病历信息", "ShowNotice");
                    this.Hide();
                    return;
                }
                if (baseInfo.caseInfo != null)
                {
                    // The id is kept so that GetCaseInfo saves to the same case.
                    this.caseId = baseInfo.caseInfo.id;
                    this.medicalRecord.CustName = baseInfo.caseInfo.name;
                    this.medicalRecord.Sex = baseInfo.caseInfo.gender;
                    // A positive displayAge is shown in years. Otherwise age is shown in months,
                    // which matches GetCaseInfo sending age back as a month count.
                    if (baseInfo.caseInfo.displayAge > 0)
                    {
                        // For example, displayAge 3 shows 3 with the year unit; with displayAge 0
                        // and age 8 the else branch shows 8 with the month unit.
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
                if (baseInfo.caseRecord != null)
                {
                    // The loaded record is stored here; BtnSave_Click writes the edited form
                    // values back into it and sends it.
                    this.caseRecord = baseInfo.caseRecord;
                    this.medicalRecord.BodyTemperature = baseInfo.caseRecord.temperature;
                    // The form holds the heart rate as text, so it is turned into a string here
                    // and parsed back with Convert.ToInt32 on save.
                    this.medicalRecord.HeatRate = baseInfo.caseRecord.heartRate.ToString();
                    this.medicalRecord.Weight = baseInfo.caseRecord.weight;
                    this.medicalRecord.SystolicPressure = baseInfo.caseRecord.ssy;
                    this.medicalRecord.DiastolicPressure = baseInfo.caseRecord.szy;
                    this.medicalRecord.MainSuit = baseInfo.caseRecord.zhusu;
                    this.medicalRecord.CurrentMedicalHistory = baseInfo.caseRecord.xms;
                    this.medicalRecord.Remark = baseInfo.caseRecord.comment;
                    this.medicalRecord.Diagnose = baseInfo.caseRecord.diagnose;
                }
            }));
        }

        private CaseInfo GetCaseInfo()
        {
            CaseInfo info = new CaseInfo();
            info.id = caseId;
            info.name = this.medicalRecord.CustName;
            info.gender = this.medicalRecord.Sex;
            // Age is always saved as a month count, whichever unit is shown; for example 2 years
            // is sent as 24.
            info.age = this.medicalRecord.GetAgeMonth();
            info.identity = this.medicalRecord.IdNumber;
            info.nation = this.medicalRecord.Nation;
            info.address = this.medicalRecord.Address;
            info.bloodType = this.medicalRecord.BloodType;
            info.phone = this.medicalRecord.Phone;
            info.career = this.medicalRecord.Profession;
            info.marriage = this.medicalRecord.MaritalStatus;
            info.ywgm = this.medicalRecord.Allergy;
            info.jwbs = this.medicalRecord.PasyMedicalHistory;
            info.jzs = this.medicalRecord.FamilyMedicalHistory;
            return info;
        }

        /// <summary>
        /// Resets the form to blank values and hides the preview so the next patient does not see
        /// the previous one's data.
        /// </summary>
        private void Clear()
        {
            // With busiId reset to 0, the prescription click does nothing until SetBusiId runs
            // again.
            busiId = 0;
            caseId = 0;
            // With no record kept, a save before the next load sends caseRecord as null.
            caseRecord = null;
            this.medicalRecord.CustName = "";
            this.medicalRecord.Sex = 0;
            this.medicalRecord.Age = 0;
            this.medicalRecord.AgeUnit = "";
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
            // The reset value is "0", not empty, so the Convert.ToInt32 call in BtnSave_Click can
            // still parse it.
            this.medicalRecord.HeatRate = "0";
            this.medicalRecord.Weight = 0;
            this.medicalRecord.SystolicPressure = 0;
            this.medicalRecord.DiastolicPressure = 0;
            this.medicalRecord.MainSuit = "";
            this.medicalRecord.CurrentMedicalHistory = "";
            this.medicalRecord.Remark = "";
            this.medicalRecord.Diagnose = "";
            if (this.presWindow!=null)
            {
                this.presWindow.Hide();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The form control gets its OnHide call before the fields are blanked and the window
            // hidden; nothing is saved on this path.
            this.medicalRecord.OnHide();
            Clear();
            this.Hide();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            string checkErrorInfo = "";
            // CheckInput fills checkErrorInfo through ref, and that text goes in front of the
            // notice so the user sees which input failed.
            if (!this.medicalRecord.CheckInput(ref checkErrorInfo))
            {
                Messenger.Default.Send<string>(string.Format("{0}请输入正确的患者病历信息，再保存！", checkErrorInfo), "ShowNotice");
                return;
            }
            SimpleRequest request = new SimpleRequest();
            // The loaded caseRecord is sent back with the form's edits.
            if (caseRecord != null)
            {
                caseRecord.temperature = this.medicalRecord.BodyTemperature;
                caseRecord.heartRate = Convert.ToInt32(this.medicalRecord.HeatRate);
                caseRecord.weight = this.medicalRecord.Weight;
                caseRecord.ssy = this.medicalRecord.SystolicPressure;
                caseRecord.szy = this.medicalRecord.DiastolicPressure;
                caseRecord.zhusu = this.medicalRecord.MainSuit;
                caseRecord.xms = this.medicalRecord.CurrentMedicalHistory;
                caseRecord.comment = this.medicalRecord.Remark;
                caseRecord.diagnose = this.medicalRecord.Diagnose;
            }
            // Both parts go in one request, so the record and the patient details are saved
            // together.
            request.paras.Add("caseRecord", caseRecord);
            request.paras.Add("caseInfo", GetCaseInfo());
            BusinessWrapper.AsyncExecute("SaveCaseRecord", request, (rsp, result, error) =>
            {
                if (result)
                {
                    // The form is cleared and hidden only on success; on failure it stays open
                    // with the edits, so the user can try again.
                    Clear();
                    this.Hide();
                }
                else
                {
                    // The null-conditional gives a null message when no error object is passed.
                    Messenger.Default.Send<string>(error?.Message, "ShowError");
                }
            });
        }
    }
}
