/*
 * A paged list of return-visit plans, with one RvPlanControl per plan. Refresh and the search
 * button reset to page 1 and call Query, which sends the picked date and the current page to
 * GetRVPlan. The response comes back through ShowPlans, which rebuilds the list and the page label
 * from the returned total.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.RvPlan
{
    /// <summary>
    /// RvPlanListControl.xaml 的交互逻辑
    /// 回访计划列表(GetRVPlan)，每个计划一个RvPlanControl；未选日期时查询全部计划
    /// </summary>
    public partial class RvPlanListControl : UserControl
    {
        private int page = 1;
        private int rows = 10;
        private int total = 0;

        public RvPlanListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 从第一页重新获取
        /// </summary>
        public void Refresh()
        {
            page = 1;
            Query();
        }

        private void Query()
        {
            getRVPlanReq req = new getRVPlanReq();
            req.account = DoctorDmn.Instance.account;
            // A picked date is sent in yyyy-MM-dd form, and no date sends an empty string.
            req.planDate = dpPlan.SelectedDate == null ? "" : dpPlan.SelectedDate.Value.ToString("yyyy-MM-dd");
            req.page = page;
            req.rows = rows;
            Business.GetInstance().GetRVPlan(req, this);
        }

        public void ShowPlans(getRVPlanRspList plans)
        {
            ListArea.Children.Clear();
            // A null response leaves the list empty and keeps the previous total and page label.
            if (plans == null || plans.list == null)
            {
                return;
            }
            total = plans.total;
            foreach (getRVPlanRsp plan in plans.list)
            {
                ListArea.Children.Add(new RvPlanControl(plan));
            }
            // The page count rounds up: a total of 25 with 10 rows gives 3 pages, so the label
            // shows "1/3". A total of 0 still shows "1/1".
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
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
            // For example, with a total of 25, page 2 covers 20, so Next moves to page 3. On page
            // 3, 30 is not below 25, so Next stops.
            if (page * rows < total)
            {
                page++;
                Query();
            }
        }
    }
}
