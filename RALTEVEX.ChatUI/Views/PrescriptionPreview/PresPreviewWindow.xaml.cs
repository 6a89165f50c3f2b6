/*
 * Shows a read-only prescription preview in one of two modes chosen by busiId. In local mode,
 * Window_Loaded fills the header from the DoctorDmn and PatientDmn singletons and adds one
 * PreviewDrugItem per drug. In the other mode it hands busiId, busiCode and the window itself to
 * Business.GetPcHistoryBusinessDetail. Any exception during loading is written to the UI log, and
 * the window can be dragged with the left mouse button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using RALTEVEX.Domain.WebService;
using RALTEVEX.ChatUI.Models;
using Common.Tools;

namespace RALTEVEX.ChatUI.Views.PrescriptionPreview
{
    /// <summary>
    /// PresPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PresPreviewWindow : Window
    {
        private List<DrugItem> drugs;
        /// <summary>
        /// -1 marks the local drug-list mode, which is why the first constructor leaves it
        /// unchanged. The second constructor needs a real id, because -1 there would take the local
        /// path with no drug list.
        /// </summary>
        private long busiId = -1;
        private string busiCode = "";
        private RALTEVEX.Domain.WebService.PresAudit audit;
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        private PatientDmn patientInfo = PatientDmn.Instance;
        public PresPreviewWindow(List<DrugItem> drugs)
        {
            InitializeComponent();
            this.drugs = drugs;
        }

        public PresPreviewWindow(long busiId, string busiCode, RALTEVEX.Domain.WebService.PresAudit audit = null)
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
                    // DragMove throws if the left button is no longer down when it runs, and the
                    // empty catch swallows that.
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
                if (this.busiId == -1)
                {
                    this.CustomerDate.Text = "日期  " + DateTime.Now.ToString("yyyy-MM-dd");
                    // The department and doctor lines are set only when a doctor account is
                    // present.
                    if (!string.IsNullOrEmpty(DoctorDmn.Instance.account))
                    {
                        this.Department.Text = "科别  " + DoctorDmn.Instance.dpmtName;
                        this.DoctorName.Text = "医师  " + DoctorDmn.Instance.fullName;
                    }
                    if (this.patientInfo != null)
                    {
                        this.CustomerName.Text = "姓名  " + this.patientInfo.CustName;
                        String sex;
                        // Only the code "2" reads as female; every other value, including null or
                        // empty, shows as male.
                        if (this.patientInfo.Sex == "2")
                        {
                            sex = "女";
                        }
                        else
                        {
                            sex = "男";
                        }
                        this.CustomerSex.Text = "性别  " + sex;
                        // An empty Age leaves just the label; otherwise the prebuilt DisplayAge
                        // text is shown.
                        this.CustomerAge.Text = string.IsNullOrEmpty(this.patientInfo.AgeObj.Age) ? "年龄  " : "年龄  " + this.patientInfo.AgeObj.DisplayAge;
                        this.Guoms.Text = "过敏史  " + this.patientInfo.inquiryDmnData.AllergicHistory;
                        StringBuilder sb = new StringBuilder();
                        foreach (TentativeDiagnosis item in this.patientInfo.inquiryDmnData.TentativeDiagnosisList)
                        {
                            sb.Append(item.DiagnosisName);
                            if (!string.IsNullOrEmpty(item.DiagnosisRemart))
                            {
                                sb.Append("(");
                                sb.Append(item.DiagnosisRemart);
                                sb.Append(")");
                            }
                            // Each diagnosis ends with a comma, so "Cold" with remark "mild"
                            // followed by "Fever" builds "Cold(mild),Fever," before the trim
                            // below.
                            sb.Append(",");
                        }
                        if (sb.Length > 0)
                        {
                            // Drops the trailing comma. The length check keeps an empty diagnosis
                            // list from calling Remove at index -1.
                            sb.Remove(sb.Length - 1, 1);
                        }
                        this.CustomerSym.Text = "初步诊断  " + sb.ToString();
                        this.Remark.Text = "备注  " + this.patientInfo.inquiryDmnData.Remark;
                    }

                    foreach (DrugItem drugItem in drugs)
                    {
                        PreviewDrugItem item = new PreviewDrugItem(drugItem);
                        // Subtracting 20 matches the 10-unit left and right margins, so a 600-wide
                        // panel gives 580-wide items. ActualWidth is read here in Loaded, after
                        // layout has measured the panel.
                        item.Width = this.DrugInfoPanel.ActualWidth - 20;
                        item.Margin = new Thickness(10, 5, 10, 0);
                        this.DrugInfoPanel.Children.Add(item);
                    }
                }
                else
                {
                    BusinessModule.Business.GetInstance().GetPcHistoryBusinessDetail(busiId, busiCode, this);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
            
        }
    }
}
