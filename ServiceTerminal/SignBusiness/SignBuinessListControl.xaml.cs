/*
 * A paged list of businesses offered for signing, one SignBusinessControl each, with a button to
 * apply for the checked ones. Query requests the current page and ShowBusinesses rebuilds the
 * list. Apply collects the checked busiIds from the current page only, disables itself and calls
 * WebApplyForSign. Its answer arrives through ShowResult, which re-enables the button and, on
 * success, reloads the same page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.SignBusiness
{
    /// <summary>
    /// SignBuinessListControl.xaml 的交互逻辑
    /// 可申请签约的业务(WebGetSignBusinessList)；勾选后申请签约(WebApplyForSign)，结果回调ShowResult
    /// </summary>
    public partial class SignBuinessListControl : UserControl
    {
        private int page = 1;
        private int rows = 10;
        private int total = 0;

        public SignBuinessListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This runs on every Loaded, with no once-only flag, so the list is fetched again from
        /// page 1 whenever the control is shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            page = 1;
            Query();
        }

        private void Query()
        {
            Business.GetInstance().WebGetSignBusinessList("", page, rows, this);
        }

        public void ShowBusinesses(HistoryBusinessList list)
        {
            ListArea.Children.Clear();
            if (list == null || list.result == null)
            {
                return;
            }
            total = list.num;
            foreach (HistoryBusiness busi in list.result)
            {
                ListArea.Children.Add(new SignBusinessControl(busi));
            }
            // Same rounding as the other lists: a total of 11 with 10 rows shows "1/2".
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        public void ShowResult(bool result, Exception error)
        {
            // The button is re-enabled before either outcome is handled, so a failure does not
            // leave it disabled.
            BtnApply.IsEnabled = true;
            if (!result)
            {
                // Uses the exception's message when one is given, and a generic failure text
                // otherwise.
                Controler.GetInstance().ShowError(error == null ? "申请签约失败" : error.Message, 1.5);
                return;
            }
            Controler.GetInstance().ShowNotice("申请签约成功", 1.5);
            Query();
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            List<long> busiIds = new List<long>();
            foreach (UIElement element in ListArea.Children)
            {
                SignBusinessControl control = element as SignBusinessControl;
                if (control != null && control.IsChecked)
                {
                    busiIds.Add(control.Business.busiId);
                }
            }
            // If nothing is checked, no request is sent and the button stays enabled.
            if (busiIds.Count == 0)
            {
                Controler.GetInstance().ShowNotice("请选择需要签约的业务", 1.5);
                return;
            }
            BtnApply.IsEnabled = false;
            Business.GetInstance().WebApplyForSign(busiIds, this);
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
            // Next moves only while page*rows is below total; for example, page 1 with a total of
            // 10 stays put because 10 is not below 10.
            if (page * rows < total)
            {
                page++;
                Query();
            }
        }
    }
}
