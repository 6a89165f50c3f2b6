/*
 * Shows a read-only preview of a prescription, in one of two modes chosen by which constructor
 * built the window. In the live mode, the patient and doctor headers come from the PatientDmn and
 * DoctorDmn singletons, and the drugs come from the list passed in. In the history mode,
 * Window_Loaded passes the business id, the business code and the window itself to
 * GetPcHistoryBusinessDetail. ShowBusiness, which is public, then fills the same labels from a
 * HistoryBusiness. When an audit was supplied, ShowBusiness ends by adding a coloured audit line.
 * Each drug is shown as a PreviewDrugItem stacked in DrugInfoPanel.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// PresPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PresPreviewWindow : Window
    {
        /// <summary>
        /// Cached singleton, used by ShowAudit for the status text; other calls fetch the instance
        /// again.
        /// </summary>
        Business business = Business.GetInstance();
        List<DrugInfo> drugs;
        /// <summary>
        /// -1 marks the live mode: only the history constructor overwrites it, and Window_Loaded
        /// branches on this value.
        /// </summary>
        long busiId = -1;
        string busiCode = "";
        /// <summary>
        /// Optional; when null, ShowBusiness never reveals the audit line.
        /// </summary>
        PresAudit audit;
        /// <summary>
        /// Live-mode constructor: busiId stays -1, so Window_Loaded renders these drugs with the
        /// current patient's data.
        /// </summary>
        public PresPreviewWindow(List<DrugInfo> drugs)
        {
            InitializeComponent();
            this.drugs = drugs;
        }
        /// <summary>
        /// History-mode constructor: drugs stays null, and the content is loaded by id and code
        /// when the window loads.
        /// </summary>
        public PresPreviewWindow(long busiId, string busiCode, PresAudit audit = null)
        {
            InitializeComponent();
            this.busiId = busiId;
            this.busiCode = busiCode;
            this.audit = audit;
        }


        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the borderless window be dragged by any point; DragMove runs only while the left
        /// button is down, and any exception it raises is ignored.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any value other than -1 takes the history path below.
                if (busiId == -1)
                {
                    this.CustomerDate.Text = "日期  " + string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                    this.Department.Text = "科别  " + DoctorDmn.Instance.dpmtName;
                    this.CustomerName.Text = "姓名  " + PatientDmn.Instance.CustName;
                    this.CustomerSex.Text = "性别  " + PatientDmn.Instance.GetDisplaySex("");
                    this.CustomerAge.Text = "年龄  " + PatientDmn.Instance.AgeObj.DisplayAge;
                    // The null-conditional makes a missing inquiryDmnData yield just the label,
                    // since concatenating null adds nothing.
                    this.Guoms.Text = "过敏史  " + PatientDmn.Instance.inquiryDmnData?.AllergicHistory;
                    // The stored diagnosis string is parsed into a list and formatted back, so the
                    // display matches the history path, which formats the same way.
                    this.CustomerSym.Text = "初步诊断  " + DiagnosisHelper.GetDiagnosisesStringFromList(
                        DiagnosisHelper.GetDiagnosisesFromString(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString));
                    this.DoctorName.Text = "医师  " + DoctorDmn.Instance.fullName;
                    this.Remark.Text = "备注  " + PatientDmn.Instance.inquiryDmnData.Remark;
                    this.DrugInfoPanel.Children.Clear();
                    foreach (DrugInfo drugInfo in this.drugs)
                    {
                        PreviewDrugItem item = new PreviewDrugItem(drugInfo);
                        // The item is 20 narrower than the panel to leave room for the 10 left and
                        // 10 right margins: a 400-wide panel gives a 380-wide item, and 380 + 10 +
                        // 10 = 400. ActualWidth is read here because the panel has been laid out
                        // by the time Loaded fires.
                        item.Width = this.DrugInfoPanel.ActualWidth - 20;
                        item.Margin = new Thickness(10, 5, 10, 0);
                        this.DrugInfoPanel.Children.Add(item);
                    }
                }
                else
                {
                    // The window itself is passed along; this method only starts the lookup and
                    // fills no labels itself.
                    Business.GetInstance().GetPcHistoryBusinessDetail(busiId, busiCode, this);
                }

            }
            catch (Exception ex)
            {
                // Any failure while filling the live preview is logged, and the labels set before
                // it keep their values.
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Fills every header from a stored business, then the drugs, then the audit line if one
        /// was supplied; an exception stops the sequence silently, leaving the remaining fields as
        /// the XAML defines them.
        /// </summary>
        public void ShowBusiness(HistoryBusiness busi)
        {
            try
            {
                // Keeps the first ten characters, the date part of a timestamp such as "yyyy-MM-dd
                // HH:mm"; a null or shorter value leaves the date label unchanged.
                if (busi.startTime != null && busi.startTime.Length >= 10)
                {
                    this.CustomerDate.Text = "日期  " + busi.startTime.Substring(0, 10);
                }
                this.Department.Text = "科别  " + busi.dpmtName;
                this.CustomerName.Text = "姓名  " + busi.custName;
                // Only "1" (male) and "2" (female) are mapped; any other code leaves the sex label
                // unchanged.
                if (busi.custSex == "1")
                {
                    this.CustomerSex.Text = "性别  男";
                }
                else if (busi.custSex == "2")
                {

                    this.CustomerSex.Text = "性别  女";
                }
                this.CustomerAge.Text = "年龄  " + busi.custAge;
                this.Guoms.Text = "过敏史  " + busi.guoms;
                this.CustomerSym.Text = "初步诊断  " + DiagnosisHelper.GetDiagnosisesStringFromList(
                    DiagnosisHelper.GetDiagnosisesFromString(busi.syptmFlag));
                this.DoctorName.Text = "医师  " + busi.fullname;
                this.Remark.Text = "备注  " + busi.remark;

                ShowDrugs(busi.rcmds);
                if (audit != null)
                {
                    ShowAudit();
                }
            }
            catch
            {
            }
        }

        public void ShowDrugs(List<BusinessDrug> drugs)
        {
            try
            {
                // Clearing first means a repeated call replaces the list instead of appending to
                // it; a null list throws inside the try and leaves the panel empty.
                this.DrugInfoPanel.Children.Clear();
                foreach (BusinessDrug drugInfo in drugs)
                {
                    PreviewDrugItem item = new PreviewDrugItem(drugInfo);
                    item.Width = this.DrugInfoPanel.ActualWidth - 20;
                    item.Margin = new Thickness(10, 5, 10, 0);
                    this.DrugInfoPanel.Children.Add(item);
                }
            }
            catch
            {
            }
        }

        public void ShowAudit()
        {
            try
            {
                lbAudit.Visibility = Visibility.Visible;
                // The colour and the status wording both come from audit.status, so they always
                // agree.
                lbAudit.Foreground = Business.GetInstance().GetPresStatusColor(audit.status);
                string str = GetAuditTypeStr();
                // Produces "status：bear（pharmacist type）" with full-width punctuation, for example
                // "Passed：Zhang（third-party pharmacist）".
                tbAudit.Text = String.Format("{0}：{1}（{2}）", business.GetPresStatus(audit.status), audit.bear, str);
            }
            catch
            {
            }
        }

        private string GetAuditTypeStr()
        {
            string str;
            // auditType 0 is refined by jobType, 3 gives the third-party pharmacist label, and
            // every other value falls back to the in-store pharmacist label.
            if (audit.auditType == 0)
            {
                str = GetDoctorType(audit.jobType);
            }
            else if (audit.auditType == 3)
            {
                // 第三方药师
                str = "第三方药师";
            }
            else
            {
                // 驻店药师
                str = "驻店药师";
            }
            return str;
        }

        /// <summary>
        /// Only jobType 0 maps to the micro-consultation pharmacist; every other value is treated
        /// as a chain or pharmacy pharmacist.
        /// </summary>
        private string GetDoctorType(int jobType)
        {
            string str = "";
            if (jobType == 0)
            {
                // 微问诊
                str = "微问诊药师";
            }
            else
            {
                // 连锁/药店
                str = "连锁/药店药师";
            }
            return str;
        }

    }
}
