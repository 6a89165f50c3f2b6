/*
 * A paged user list that serves two menus, chosen by the int in Tag. In contract mode it lists the
 * signed users of the selected contract package as UserItem rows; otherwise it lists the doctor's
 * fans as MyFansControl rows. Refresh shows the package combo only in contract mode and, if no
 * packages are loaded yet, fetches them first. ShowContracts then selects the first package, and
 * the resulting SelectionChanged runs the first Query. Query clears the list and requests one
 * page, and ShowSignUsers or ShowMyFans rebuild the rows and the page label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain.Auxiliary;
using RALTEVEX.Domain.WebService;
using WorkStation.UI.User;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// SignUserListControl.xaml 的交互逻辑
    /// Tag为MainMenuType.MyFan时显示我的粉丝(WebGetMyFans)，为MainMenuType.Contract时按签约服务包显示签约用户(WebGetSignUserInfo)
    /// </summary>
    public partial class SignUserListControl : UserControl
    {
        private int page = 1;
        private int rows = 10;
        private int total = 0;

        public SignUserListControl()
        {
            InitializeComponent();
        }

        private bool IsContract
        {
            // The owner must set Tag before calling Refresh; a missing or non-int Tag falls into
            // fans mode.
            get { return Tag is int && (int)Tag == (int)MainMenuType.Contract; }
        }

        /// <summary>
        /// 从第一页重新获取
        /// </summary>
        public void Refresh()
        {
            page = 1;
            cbContract.Visibility = IsContract ? Visibility.Visible : Visibility.Collapsed;
            if (IsContract && cbContract.Items.Count == 0)
            {
                // 先取签约服务包，选中后再取用户
                Business.GetInstance().WebGetContracts(this);
                // Returns without querying. If no packages come back, nothing is selected and no
                // user request is made.
                return;
            }
            Query();
        }

        private void Query()
        {
            // The list is cleared before the request, so it stays empty while the request is
            // pending.
            ListArea.Children.Clear();
            if (IsContract)
            {
                ContractVo contract = cbContract.SelectedItem as ContractVo;
                // With no package selected, an empty code is sent.
                Business.GetInstance().WebGetSignUserInfo(page, rows, 0, contract == null ? "" : contract.contractCode, this);
            }
            else
            {
                Business.GetInstance().WebGetMyFans(page, rows, this);
            }
        }

        public void ShowContracts(List<ContractVo> contracts)
        {
            cbContract.Items.Clear();
            if (contracts == null)
            {
                return;
            }
            foreach (ContractVo contract in contracts)
            {
                cbContract.Items.Add(contract);
            }
            if (cbContract.Items.Count > 0)
            {
                // Selecting the first package fires cbContract_SelectionChanged, which starts the
                // first user query.
                cbContract.SelectedIndex = 0;
            }
        }

        public void ShowSignUsers(PhoneUserList users)
        {
            ListArea.Children.Clear();
            if (users == null || users.result == null)
            {
                return;
            }
            total = users.num;
            foreach (PhoneUser user in users.result)
            {
                ListArea.Children.Add(new UserItem(user));
            }
            ShowPage();
        }

        public void ShowMyFans(MyFansList fans)
        {
            ListArea.Children.Clear();
            if (fans == null || fans.result == null)
            {
                return;
            }
            total = fans.num;
            foreach (MyFans fan in fans.result)
            {
                ListArea.Children.Add(new MyFansControl(fan));
            }
            ShowPage();
        }

        private void ShowPage()
        {
            // Rounds up: a total of 21 with 10 rows shows 3 pages, and 0 users still show one
            // page.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void cbContract_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any package change restarts at page 1.
            page = 1;
            Query();
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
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
            if (page * rows < total)
            {
                page++;
                Query();
            }
        }
    }
}
