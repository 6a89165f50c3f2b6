/*
 * A paged list of today's real-time consultation orders. GetOrders requests today's whole-day
 * range for the current page and passes this control, so the reply reaches ShowRealOreders. That
 * method rebuilds the items and the page label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// RealConsultList.xaml 的交互逻辑
    /// 今天的实时咨询订单(WebGetRealConsults)，每个订单一个ApptConsultItem
    /// </summary>
    public partial class RealConsultList : UserControl
    {
        private int page = 1;
        private int rows = 10;
        private int total = 0;

        public RealConsultList()
        {
            InitializeComponent();
            title.Content = "视频咨询 - 实时咨询订单";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            page = 1;
            GetOrders();
        }

        private void GetOrders()
        {
            // The date range is recomputed on each call, so a refresh after midnight asks for the
            // new day.
            Business.GetInstance().WebGetRealConsults(DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00", DateTime.Today.ToString("yyyy-MM-dd") + " 23:59:59", "", page, rows, this);
        }

        public void ShowRealOreders(ApptOrderList list)
        {
            // Items are cleared before the null check. An empty reply therefore leaves an empty
            // list with the old total and page label.
            ListArea.Children.Clear();
            if (list == null || list.result == null)
            {
                return;
            }
            total = list.num;
            foreach (ApptOrder order in list.result)
            {
                ListArea.Children.Add(new ApptConsultItem(order));
            }
            // The page count is a ceiling division with a minimum of 1: total 0 shows 1/1, and
            // total 21 with 10 rows shows 1/3.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            page = 1;
            GetOrders();
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (page > 1)
            {
                page--;
                GetOrders();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next is bounded by the total from the last reply, and Prev stops at page 1.
            if (page * rows < total)
            {
                page++;
                GetOrders();
            }
        }
    }
}
