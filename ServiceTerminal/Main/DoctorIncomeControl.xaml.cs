/*
 * Shows a doctor's prescription counts for the current month and lets the user hide or reveal
 * them. A query through Business starts on first load or on an image click, and only for
 * cooperating doctors. ShowIncomeInfo then either fills the three count labels and the refresh
 * time from the CurrentMonthPresInfo result or shows the error. The isHandling and isInit flags
 * are shared across these handlers to block overlapping queries and to stop Loaded from querying
 * again. The show/hide toggle flips the shared isShowMoney flag and swaps the count labels with
 * their masks.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// DoctorIncomeControl.xaml 的交互逻辑
    /// </summary>
    public partial class DoctorIncomeControl : UserControl
    {
        /// <summary>
        /// Raised when the mouse enters or leaves the tip image; the calls are null-conditional, so
        /// having no subscriber is harmless.
        /// </summary>
        public Action ShowTipEvent;
        public Action HideTipEvent;

        /// <summary>
        /// Set when a query starts and cleared only in ShowIncomeInfo, so clicks made while a
        /// request is outstanding are ignored.
        /// </summary>
        bool isHandling = false;
        /// <summary>
        /// Becomes true on the first ShowIncomeInfo call, whether it succeeded or failed, after
        /// which Loaded stops starting queries.
        /// </summary>
        bool isInit = false;

        public DoctorIncomeControl()
        {
            InitializeComponent();
        }

        private void Image_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isHandling == false)
            {
                isHandling = true;

                //只有合作医生才能查询
                if (DoctorDmn.Instance?.IsCooperateDoctor() ?? false)
                {
                    Business.GetInstance().WebGetCMonthPresCount(this);
                }
            }
        }

        public void ShowIncomeInfo(bool result, Exception error, CurrentMonthPresInfo info)
        {
            try
            {
                // Cleared before anything else, so a new query can start whatever the outcome of
                // this one.
                isHandling = false;
                if (isInit == false)
                {
                    isInit = true;
                }
                if (result == true)
                {
                    // Each count adds audited and not-yet-audited prescriptions; for example,
                    // normal 3+2 and quick 1+4 show 5, 5 and a sum of 10.
                    this.lbOrdinaryCount.Content = (info.normalPresAuditYesCount + info.normalPresNotAuditCount).ToString();
                    this.lbQuickCount.Content = (info.quickPresAuditYesCount + info.quickPresNotAuditCount).ToString();
                    this.lbSumCount.Content = (info.normalPresAuditYesCount + info.normalPresNotAuditCount + info.quickPresAuditYesCount + info.quickPresNotAuditCount).ToString();
                    // Local time to the minute, marking when the counts were last updated.
                    this.lbRefreshTime.Content = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                }
                else
                {
                    // Any exception in this block, including one from a null error or info, is
                    // caught below and logged instead of propagated.
                    Controler.GetInstance().ShowError(error.Message, 1.5);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit == false)
            {
                // Reuses the click handler with a null event argument, which that handler never
                // reads; Loaded can fire again when the control is re-added, and isInit prevents
                // repeat queries.
                Image_PreviewMouseUp(this, null);
            }
        }

        private void SpValidCount_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void SpTodayCount_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void SpDeductCount_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void ImgIncomeTip_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowTipEvent?.Invoke();
        }

        private void ImgIncomeTip_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            HideTipEvent?.Invoke();
        }

        private void ShowHideGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The flag lives in shared business status, so the choice applies beyond this control;
            // masks are shown in place of the hidden labels.
            if (Business.GetInstance().statusdata.isShowMoney == true)
            {
                //隐藏金额

                Business.GetInstance().statusdata.isShowMoney = false;

                this.lbOrdinaryCount.Visibility = Visibility.Hidden;
                this.lbQuickCount.Visibility = Visibility.Hidden;
                this.lbSumCount.Visibility = Visibility.Hidden;

                this.lbValidCountMask.Visibility = Visibility.Visible;
                this.lbTodayCountMask.Visibility = Visibility.Visible;
                this.lbDeductCountMask.Visibility = Visibility.Visible;

                this.HideIcon.Visibility = Visibility.Visible;
                this.ShowIcon.Visibility = Visibility.Hidden;

                this.ShowHideGrid.ToolTip = "显示金额";

                // Keeps the consult list's summary in step with this toggle; it is skipped when no
                // consult list exists.
                Controler.GetInstance().ConsultListControl?.HideSummaryInfo();
            }
            else
            {
                //显示金额

                Business.GetInstance().statusdata.isShowMoney = true;

                this.lbOrdinaryCount.Visibility = Visibility.Visible;
                this.lbQuickCount.Visibility = Visibility.Visible;
                this.lbSumCount.Visibility = Visibility.Visible;

                this.lbValidCountMask.Visibility = Visibility.Hidden;
                this.lbTodayCountMask.Visibility = Visibility.Hidden;
                this.lbDeductCountMask.Visibility = Visibility.Hidden;

                this.HideIcon.Visibility = Visibility.Hidden;
                this.ShowIcon.Visibility = Visibility.Visible;

                this.ShowHideGrid.ToolTip = "隐藏金额";

                Controler.GetInstance().ConsultListControl?.ShowSummaryInfo();
            }
        }
    }
}
