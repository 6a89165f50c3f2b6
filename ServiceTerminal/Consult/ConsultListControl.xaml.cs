/*
 * A paged history list in two modes, chosen at construction. Type 0 shows consultation records and
 * also asks for an income summary. Any other type shows prescription-audit records with the
 * summary hidden. Search builds a whole-day date range from the pickers and requests the current
 * page; ShowHistorys then rebuilds the items and the page label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// ConsultListControl.xaml 的交互逻辑
    /// type 0: 咨询记录(WebGetHistoryBusiness)；type 1: 处方审核记录(WebGetAuditPreses)
    /// 结果由Controler.OperateResultCall交给ShowHistorys
    /// </summary>
    public partial class ConsultListControl : UserControl
    {
        private int type = 0;
        private int page = 1;
        private int rows = 10;
        private int total = 0;

        public ConsultListControl(int type)
        {
            InitializeComponent();
            this.type = type;
            title.Content = type == 0 ? "视频咨询 - 电子病历" : "视频咨询 - 处方审核";
            // The default range starts seven days back and ends today.
            dpStart.SelectedDate = DateTime.Today.AddDays(-7);
            dpEnd.SelectedDate = DateTime.Today;
            if (type != 0)
            {
                consultSummary.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            page = 1;
            Search();
        }

        private void Search()
        {
            // A cleared picker falls back to today. The times 00:00:00 and 23:59:59 make both end
            // days fully included.
            string start = (dpStart.SelectedDate ?? DateTime.Today).ToString("yyyy-MM-dd") + " 00:00:00";
            string end = (dpEnd.SelectedDate ?? DateTime.Today).ToString("yyyy-MM-dd") + " 23:59:59";
            if (type == 0)
            {
                Business.GetInstance().GetHistoryBusinesses(start, end, -1, -1, -1, -1, page, rows);
                // Type 0 sends two requests. Only the income request passes this control for its
                // reply.
                Business.GetInstance().WebDocotorIncomeInfo(start, end, this);
            }
            else
            {
                Business.GetInstance().WebGetAuditPreses(start, end, page, rows);
            }
        }

        public void ShowHistorys(HistoryBusinessList list, bool bAudit)
        {
            ListArea.Children.Clear();
            if (list == null || list.result == null)
            {
                return;
            }
            total = list.num;
            foreach (HistoryBusiness busi in list.result)
            {
                // Each item gets the record's own busiType and the bAudit flag supplied by the
                // caller.
                ListArea.Children.Add(new ConsultControl(busi, busi.busiType, bAudit));
            }
            // Ceiling division with a minimum of 1: 11 records at 10 rows give 2 pages, and 0
            // records show 1/1.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        /// <summary>
        /// 显示收益汇总(首页显示金额时)
        /// </summary>
        public void ShowSummaryInfo()
        {
            // This also shows the summary on an audit list, overriding the hiding done in the
            // constructor.
            consultSummary.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏收益汇总(首页隐藏金额时)
        /// </summary>
        public void HideSummaryInfo()
        {
            consultSummary.Visibility = Visibility.Collapsed;
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            page = 1;
            Search();
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (page > 1)
            {
                page--;
                Search();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // page * rows < total means records remain; on page 1 with 10 rows and total 10, Next
            // does nothing.
            if (page * rows < total)
            {
                page++;
                Search();
            }
        }
    }
}
