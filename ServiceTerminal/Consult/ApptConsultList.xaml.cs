/*
 * A paged list of appointment orders. GetAppts passes page, rows and this control to the business
 * layer, and the reply comes back through ShowAppts, which rebuilds the items and the page label.
 * Load and Refresh return to page 1. Prev and Next move one page, bounded by the total from the
 * last reply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// ApptConsultList.xaml 的交互逻辑
    /// 预约咨询订单(WebGetAppointments)，每个订单一个ApptConsultItem
    /// </summary>
    public partial class ApptConsultList : UserControl
    {
        private int page = 1;
        private int rows = 10;
        private int total = 0;

        public ApptConsultList()
        {
            InitializeComponent();
            title.Content = "视频咨询 - 预约咨询订单";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            page = 1;
            GetAppts();
        }

        private void GetAppts()
        {
            // 查询截止到当前时间之后的预约(全部类型、全部来源)
            Business.GetInstance().WebGetAppointments(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "", 0, page, rows, this);
        }

        public void ShowAppts(ApptOrderList list, bool result, Exception error)
        {
            // On failure the old items and page label stay; only an error message is shown.
            if (!result)
            {
                Controler.GetInstance().ShowError(error == null ? "获取预约订单失败" : error.Message, 1.5);
                return;
            }
            ListArea.Children.Clear();
            // A null list clears the items but keeps the previous total and page label.
            if (list == null || list.result == null)
            {
                return;
            }
            total = list.num;
            foreach (ApptOrder appt in list.result)
            {
                ListArea.Children.Add(new ApptConsultItem(appt));
            }
            // The page count is a ceiling division with a minimum of 1. Total 25 with 10 rows
            // gives (25+9)/10 = 3, shown as 1/3 on page 1; total 0 shows 1/1.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            page = 1;
            GetAppts();
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (page > 1)
            {
                // page changes before the reply arrives, and the label shows it only once
                // ShowAppts runs.
                page--;
                GetAppts();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Moving on is allowed only while records remain past this page; on page 3 with total
            // 25, 30 < 25 is false, so Next stops.
            if (page * rows < total)
            {
                page++;
                GetAppts();
            }
        }
    }
}
