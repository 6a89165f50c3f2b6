/*
 * Lists the doctor's unanalyzed reports page by page. Query sends the doctor account, current page
 * and page size with the control itself to Business.WebGetUnAnalyzedReports, and ShowReports fills
 * the list from a result and stores the total count that limits the Next button. A double-click
 * passes the selected report to Controler.LoadDYReportWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.DYReport
{
    /// <summary>
    /// ReportListControl.xaml 的交互逻辑
    /// 未解读的健康报告(WebGetUnAnalyzedReports)，双击打开报告窗口
    /// </summary>
    public partial class ReportListControl : UserControl
    {
        /// <summary>
        /// 1-based page number; rows is the page size and total the server's item count, used for
        /// the page label and the Next limit.
        /// </summary>
        private int page = 1;
        private int rows = 20;
        private int total = 0;

        public ReportListControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            page = 1;
            Query();
        }

        private void Query()
        {
            Business.GetInstance().WebGetUnAnalyzedReports(DoctorDmn.Instance.account, page, rows, this);
        }

        public void ShowReports(DYReportList reports)
        {
            ReportList.Items.Clear();
            // On a null result the list is left empty, while total and the page label keep their
            // previous values.
            if (reports == null || reports.result == null)
            {
                return;
            }
            total = reports.num;
            foreach (RALTEVEX.Domain.WebService.DYReport report in reports.result)
            {
                ReportList.Items.Add(report);
            }
            // Ceiling division: total 45 with rows 20 gives (45 + 19) / 20 = 3 pages; total 0
            // still shows 1 page.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void ReportList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RALTEVEX.Domain.WebService.DYReport report = ReportList.SelectedItem as RALTEVEX.Domain.WebService.DYReport;
            if (report != null)
            {
                Controler.GetInstance().LoadDYReportWindow(report);
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            page = 1;
            Query();
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (page > 1)
            {
                page--;
                Query();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next is allowed while items lie past this page: page 2, rows 20, total 45 gives 40 <
            // 45, so page 3 is requested.
            if (page * rows < total)
            {
                page++;
                Query();
            }
        }
    }
}
