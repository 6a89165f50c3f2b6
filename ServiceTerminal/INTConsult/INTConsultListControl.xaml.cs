/*
 * Pages through the doctor's consultation sessions, either ongoing (GetUnreadMessages) or ended
 * (GetEndedMessages). GetConsults and GetEndConsults set the mode and reset to page 1, and Query
 * reuses that mode for refresh and paging. ShowConsults replaces the list with one
 * INTConsultControl per session and updates the page label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTConsultListControl.xaml 的交互逻辑
    /// 图文咨询列表：咨询中(GetConsults)或已结束(GetEndConsults)，每个会话一个INTConsultControl
    /// </summary>
    public partial class INTConsultListControl : UserControl
    {
        /// <summary>
        /// Mode read by Query: true requests ended sessions, false ongoing ones.
        /// </summary>
        private bool ended = false;
        private int page = 1;
        /// <summary>
        /// Ten sessions per page; total is the server's count, which bounds Next.
        /// </summary>
        private int rows = 10;
        private int total = 0;

        public INTConsultListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取咨询中的会话
        /// </summary>
        public void GetConsults()
        {
            ended = false;
            page = 1;
            Business.GetInstance().GetUnreadMessages(DoctorDmn.Instance.account, 0, page, rows, this);
        }

        /// <summary>
        /// 获取已结束的会话
        /// </summary>
        public void GetEndConsults()
        {
            ended = true;
            page = 1;
            Business.GetInstance().GetEndedMessages(DoctorDmn.Instance.account, 0, page, rows, this);
        }

        public void ShowConsults(INTSessionList sessions)
        {
            // Old controls are removed even when the result is null, leaving an empty list with a
            // stale total and label.
            ListArea.Children.Clear();
            if (sessions == null || sessions.list == null)
            {
                return;
            }
            total = sessions.total;
            foreach (INTSession session in sessions.list)
            {
                ListArea.Children.Add(new INTConsultControl(session));
            }
            // Ceiling division: total 25 with rows 10 gives (25 + 9) / 10 = 3 pages.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void Query()
        {
            if (ended)
            {
                Business.GetInstance().GetEndedMessages(DoctorDmn.Instance.account, 0, page, rows, this);
            }
            else
            {
                Business.GetInstance().GetUnreadMessages(DoctorDmn.Instance.account, 0, page, rows, this);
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
            // Page 3 with rows 10 and total 25 gives 30, which is not < 25, so paging stops there.
            if (page * rows < total)
            {
                page++;
                Query();
            }
        }
    }
}
