/*
 * Hosts a patient's document view behind a two-button switch bar whose second button starts
 * hidden. On its first load the control builds the bar and hides the second button, which also
 * selects the first. Selecting the first button puts a UserInfoControl for the stored patient into
 * SwitchPage. The second button only changes which button is selected. SetUserInfo stores the
 * patient and forwards it to healthManagement.
 */
using BusinessModule;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WorkStation.UI.INTConsult;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserDocumentControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserDocumentControl : UserControl
    {
        /// <summary>
        /// Buttons in MenuId order, index 0 for user info and 1 for recommended drugs; ShowDrugList
        /// indexes into this list directly, so InitMenuItem must have filled it first.
        /// </summary>
        List<ButtonListControl> menuItems = new List<ButtonListControl>();
        double itemWith;
        /// <summary>
        /// Kept so showUserInfoControl can reuse an instance that is still loaded instead of
        /// rebuilding it.
        /// </summary>
        UserInfoControl userInfoControl;
        INTDrugList intDrugList;
        RALTEVEX.Domain.WebService.PhoneUser phoneUser;
        private Controler controler = Controler.GetInstance();
        /// <summary>
        /// Set after the first Loaded event so that later Loaded events do not rebuild the menu.
        /// </summary>
        bool bInit = false;  // 标志是否完成初始化

        public UserDocumentControl(bool showDialog = false)
        {
            InitializeComponent();
            // The dialog flag is passed straight to the embedded healthManagement control.
            healthManagement.showDialog = showDialog;
        }

        /// <summary>
        /// 初始化菜单
        /// </summary>
        public void InitMenuItem()
        {
            // The bar is built only while SwitchButton is empty, so a second call adds nothing and
            // subscribes nothing again.
            if (SwitchButton.Children.Count == 0)
            {
                ButtonListControl item0 = new ButtonListControl(0, "用户信息");
                SwitchButton.Children.Add(item0);
                menuItems.Add(item0);
                item0.ItemSelectedEvent += OnMenuSelected;
                item0.IsSelected = true;
                item0 = new ButtonListControl(1, "推荐药品");
                item0.ItemSelectedEvent += OnMenuSelected;
                SwitchButton.Children.Add(item0);
                menuItems.Add(item0);

                // Both buttons get half of the bar's width at load time, so the first keeps only
                // half even while the second is collapsed.
                itemWith = SwitchButton.ActualWidth / (double)menuItems.Count;
                foreach (ButtonListControl item in menuItems)
                {
                    item.Width = itemWith;
                }
                // The drugs button starts hidden, which also keeps the first button selected.
                ShowDrugList(false);
            }
        }

        /// <summary>
        /// Showing the drugs button leaves the selection alone; hiding it moves the selection back
        /// to item 0 so that a hidden button is not left selected.
        /// </summary>
        public void ShowDrugList(bool flag)
        {
            if (flag)
            {
                menuItems[1].Visibility = Visibility.Visible;
            }
            else
            {
                menuItems[1].Visibility = Visibility.Collapsed;
                menuItems[0].IsSelected = true;
            }
        }

        /// <summary>
        /// 设置用户信息
        /// </summary>
        /// <param name="user"></param>
        public void SetUserInfo(RALTEVEX.Domain.WebService.PhoneUser user)
        {
            // A null user is ignored, and the previous patient stays both here and in
            // healthManagement.
            if (user != null)
            {
                phoneUser = user;
                //重新设置user
                healthManagement.SetUserInfo(user);
            }
        }

        /// <summary>
        /// 左侧菜单按钮选择状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnMenuSelected(object sender, object args)
        {
            try
            {
                ButtonListControl item = sender as ButtonListControl;
                int menuID = item.MenuId;
                switch (menuID)
                {
                    case 0:
                        showUserInfoControl(phoneUser);
                        break;
                    // The drugs button has no page here, so selecting it only updates the
                    // selection state below.
                    case 1:
                        break;
                    default:
                        break;
                }
                // Clears the selection on the first other selected button and stops there.
                foreach (ButtonListControl btn in menuItems)
                {
                    if (btn.IsSelected)
                    {
                        if (btn.MenuId != item.MenuId)
                        {
                            btn.IsSelected = false;
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 加载用户详情控件
        /// </summary>
        /// <param name="phoneUser"></param>
        public void showUserInfoControl(RALTEVEX.Domain.WebService.PhoneUser phoneUser)
        {
            // A new UserInfoControl is built only when none exists or the old one has been
            // unloaded; while one is still loaded it is kept, even if a different patient has been
            // passed in since.
            if (userInfoControl == null || !userInfoControl.IsLoaded)
            {
                userInfoControl = new UserInfoControl();
                userInfoControl.Width = SwitchPage.ActualWidth;
                userInfoControl.Height = SwitchPage.ActualHeight;
                userInfoControl.ShowUserInfo(phoneUser, null, false);
                // Whatever SwitchPage showed is replaced by the new control, which is sized to the
                // page's current dimensions.
                SwitchPage.Children.Clear();
                SwitchPage.Children.Add(userInfoControl);
            }
        }

        /// <summary>
        /// UserControl加载时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Guards the one-time menu setup against repeated Loaded events.
            if (!bInit)
            {
                InitMenuItem();
                bInit = true;
            }
        }
    }
}
