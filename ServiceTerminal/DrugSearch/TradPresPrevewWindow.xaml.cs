/*
 * Shows a preview of a traditional Chinese medicine prescription, with the same two modes as
 * PresPreviewWindow. The live mode, reached when busiId is still -1, reads the current patient and
 * doctor singletons and the drugs passed in. The history mode hands the business id, the business
 * code and the window to GetPcHistoryBusinessDetail, after which the public ShowBusiness fills the
 * labels from a HistoryBusiness. Drugs appear as TradPreviewDrugItem tiles in DrugInfoPanel. The
 * diagnosis is shown as the raw string, and the audit line tells apart only auditType 0 from every
 * other value.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// TradPresPrevewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TradPresPrevewWindow : Window
    {
        Business business = Business.GetInstance();
        List<DrugInfo> drugs;
        /// <summary>
        /// -1 selects the live mode in Window_Loaded; only the history constructor replaces it.
        /// </summary>
        long busiId = -1;
        string busiCode = "";
        PresAudit audit;
        public TradPresPrevewWindow(List<DrugInfo> drugs)
        {
            InitializeComponent();
            this.drugs = drugs;
        }
        public TradPresPrevewWindow(long busiId, string busiCode, PresAudit audit = null)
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
                // Any busiId other than -1 takes the history path instead.
                if (busiId == -1)
                {
                    this.CustomerDate.Text = "日期  " + string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                    this.Department.Text = "科别  " + DoctorDmn.Instance.dpmtName;
                    this.CustomerName.Text = "姓名  " + PatientDmn.Instance.CustName;
                    this.CustomerSex.Text = "性别  " + PatientDmn.Instance.GetDisplaySex("");
                    this.CustomerAge.Text = "年龄  " + PatientDmn.Instance.AgeObj.DisplayAge;
                    // A null inquiryDmnData leaves just the allergy label here, because of the
                    // null-conditional.
                    this.Guoms.Text = "过敏史  " + PatientDmn.Instance.inquiryDmnData?.AllergicHistory;
                    // The diagnosis string is shown unparsed, unlike the reformatted version in
                    // PresPreviewWindow.
                    this.CustomerSym.Text = "初步诊断  " + PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString;
                    this.DoctorName.Text = "医师  " + DoctorDmn.Instance.fullName;
                    this.Remark.Text = "备注  " + PatientDmn.Instance.inquiryDmnData.Remark;
                    foreach (DrugInfo drugInfo in this.drugs)
                    {
                        TradPreviewDrugItem item = new TradPreviewDrugItem(drugInfo);
                        // A uniform margin of 5 is used and no width is set, so the panel's own
                        // layout sizes each tile.
                        item.Margin = new Thickness(5);
                        this.DrugInfoPanel.Children.Add(item);
                    }
                }
                else
                {
                    // The window is passed so the detail can be shown in it; nothing is rendered
                    // here directly.
                    Business.GetInstance().GetPcHistoryBusinessDetail(busiId, busiCode, this);
                }

            }
            catch (Exception ex)
            {
                // Exceptions in either mode are logged, and the labels already set keep their
                // values.
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void ShowBusiness(HistoryBusiness busi)
        {
            try
            {
                // Shows only the first ten characters of startTime; a null value or one shorter
                // than ten leaves the date label unchanged.
                if (busi.startTime != null && busi.startTime.Length >= 10)
                {
                    this.CustomerDate.Text = "日期  " + busi.startTime.Substring(0, 10);
                }
                this.Department.Text = "科别  " + busi.dpmtName;
                this.CustomerName.Text = "姓名  " + busi.custName;
                // Sex codes "1" and "2" map to male and female; any other code leaves the label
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
                this.CustomerSym.Text = "初步诊断  " + busi.syptmFlag;
                this.DoctorName.Text = "医师  " + busi.fullname;
                this.Remark.Text = "备注  " + busi.remark;

                // The drugs are rendered before the audit line; an exception at any step silently
                // skips what follows.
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
                // Clearing lets a second call replace the tiles instead of adding to them.
                this.DrugInfoPanel.Children.Clear();
                foreach (BusinessDrug drugInfo in drugs)
                {
                    TradPreviewDrugItem item = new TradPreviewDrugItem(drugInfo);
                    item.Margin = new Thickness(5);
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
                lbAudit.Foreground = Business.GetInstance().GetPresStatusColor(audit.status);

                // The format is "status：bear（type）"; auditType 0 uses the jobType mapping, and
                // every other value, including 3, shows the in-store pharmacist label.
                tbAudit.Text = String.Format("{0}：{1}（{2}）", business.GetPresStatus(audit.status), audit.bear, 
                    audit.auditType == 0 ? GetDoctorType(audit.jobType) : "驻店药师");
            }
            catch
            {
            }
        }
        /// <summary>
        /// jobType 0 gives the micro-consultation pharmacist; any other value gives the chain or
        /// pharmacy pharmacist.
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
