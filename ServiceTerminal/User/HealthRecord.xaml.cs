/*
 * Shows a patient's profile and a paged, type-filtered list of health records on two tabs chosen
 * from a two-item navigation bar. UserControl_Loaded builds the bar and fills the profile view
 * once SetUserInfo has supplied a patient. Choosing the second tab, or calling GetHealthRecords,
 * clears the list and asks Business for the first 10 records, passing this control along.
 * ShowHealthInfo renders each batch it is given, replacing the list on page 1 and appending after
 * that. Scrolling to the bottom requests the next page. The fields page, oldoffset, checkTime and
 * currentType hold the paging state that these paths reset or advance together.
 */
using BusinessModule;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WorkStation.UI.Chat;

namespace WorkStation.UI.User
{
    /// <summary>
    /// HealthRecord.xaml 的交互逻辑
    /// </summary>
    public partial class HealthRecord : UserControl
    {
        /// <summary>
        /// Navigation items in the order InitMenuItems adds them; OnMenuSelected walks this list to
        /// deselect the previously selected item.
        /// </summary>
        List<NaviMenuItem> menuItems = new List<NaviMenuItem>();
        /// <summary>
        /// Patient whose records are loaded; null until SetUserInfo runs, and GetHealthRecords and
        /// the scroll handler need it set before they read its userid.
        /// </summary>
        RALTEVEX.Domain.WebService.PhoneUser phoneUser;
        /// <summary>
        /// 1-based page of the latest request; a value of 1 also makes ShowHealthInfo replace the
        /// list instead of appending to it.
        /// </summary>
        int page = 1;
        /// <summary>
        /// Vertical offset at which the last next-page request fired; a new request needs the
        /// viewer scrolled past it, so sitting at the same bottom does not ask for another page
        /// until new items make the content taller.
        /// </summary>
        double oldoffset = 0.0f;
        /// <summary>
        /// Width of one menu slot, the control width divided by the item count; the dock line's
        /// left margin is MenuId times this value. Example: 600 wide with two items gives 300, so
        /// item 1 moves the line to margin 300.
        /// </summary>
        double itemWith;
        /// <summary>
        /// Time the current list is anchored to; it is reset whenever a new list starts, so later
        /// pages query against the same moment.
        /// </summary>
        DateTime checkTime = DateTime.Now;
        /// <summary>
        /// Record type filter sent with every request; the empty string asks for all types.
        /// </summary>
        String currentType = "";
        /// <summary>
        /// Created on first use by StartTimer and reused after that.
        /// </summary>
        DispatcherTimer timer;

        public HealthRecord()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// 获取数据，首次加载或选择日期
        /// </summary>
        public void GetHealthRecords()
        {
            // If phoneUser is still null, reading its userid throws, and the empty catch leaves
            // the list cleared with no request sent.
            try
            {
                // Starts a fresh list by clearing the shown items, re-anchoring at the current
                // time and counting pages from 1 again.
                HealthArea.Children.Clear();
                checkTime = DateTime.Now;
                oldoffset = 0;
                page = 1;
                // First page of up to 10 records, with the current type filter.
                Business.GetInstance().GetHealthRecords(Convert.ToInt64(phoneUser.userid), checkTime.ToString("yyyy-MM-dd HH:mm:ss"), currentType, 10, 1, this);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Reset()
        {
            // Reloads from page 1 and keeps the current type filter.
            GetHealthRecords();
        }

        /// <summary>
        /// 获取健康记录回调
        /// </summary>
        /// <param name="healths"></param>
        public void ShowHealthInfo(List<RALTEVEX.Domain.WebService.HealthRecord> healths)
        {
            try
            {
                // The spinner is hidden for every batch, including an empty one.
                loadRing.IsActive = false;

                if (healths != null && healths.Count > 0)
                {
                    // Page 1 replaces whatever is shown, while later pages add below the existing
                    // items.
                    if (page == 1)
                    {
                        HealthArea.Children.Clear();
                    }
                    foreach (RALTEVEX.Domain.WebService.HealthRecord record in healths)
                    {
                        HealthRecordItem item = new HealthRecordItem(record);
                        item.HorizontalAlignment = HorizontalAlignment.Stretch;
                        // Each item takes the panel's width at the moment it is added.
                        item.Width = HealthArea.ActualWidth;
                        HealthArea.Children.Add(item);
                    }
                }
                else
                {
                    // A null or empty batch shows a notice and leaves the list unchanged; this
                    // also happens when a later page comes back empty at the end of the records.
                    Controler.GetInstance().ShowNotice("未加载到数据！", 1.5);
                }
            }
            catch { }
        }

        /// <summary>
        /// 设置用户信息
        /// </summary>
        /// <param name="userInfo"></param>
        public void SetUserInfo(RALTEVEX.Domain.WebService.PhoneUser userInfo)
        {
            phoneUser = userInfo;
            // The patient is always stored, but it is pushed into userDetail only if the control
            // is already loaded; otherwise UserControl_Loaded does this.
            if (this.IsLoaded)
            {
                userDetail.SetUserInfo(phoneUser);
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
                // The spinner is switched on here, and StartTimer makes sure it is switched off by
                // a timer tick even if no reply arrives.
                loadRing.IsActive = true;
                StartTimer();
                NaviMenuItem item = sender as NaviMenuItem;
                // Slides the dock line from its current margin to the slot under the chosen item
                // over 0.2 seconds.
                ThicknessAnimation animation = new ThicknessAnimation(MenuItemDockLine.Margin, new Thickness(item.MenuId * itemWith, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.2)));
                MenuItemDockLine.BeginAnimation(Separator.MarginProperty, animation);
                int menuID = item.MenuId;
                switch (menuID)
                {
                    // The profile tab sends no request, so the spinner goes off at once.
                    case 0:
                        loadRing.IsActive = false;
                        UserScroll.Visibility = Visibility.Visible;
                        HealthScroll.Visibility = Visibility.Collapsed;
                        //获取详细资料。由于在首页加载，不需要再重新获取
                        if (phoneUser != null)
                        {
                            userDetail.SetUserInfo(phoneUser);
                        }
                        break;
                    case 1:
                        UserScroll.Visibility = Visibility.Collapsed;
                        HealthScroll.Visibility = Visibility.Visible;
                        // Does the same reset as GetHealthRecords, and also scrolls back to the
                        // top so the scroll handler's offsets start from 0.
                        HealthArea.Children.Clear();
                        checkTime = DateTime.Now;
                        oldoffset = 0;
                        HealthScroll.ScrollToTop();
                        page = 1;
                        // MenuItemSelectArgs arrives when a popup entry was picked; otherwise the
                        // previous filter stays. Example: type 7 sets currentType to "7" and
                        // relabels the tab; type 0 sets it to "" and gives the default label.
                        if (args is MenuItemSelectArgs)
                        {
                            MenuItemSelectArgs gs = args as MenuItemSelectArgs;
                            currentType = gs.type == 0 ? "" : gs.type.ToString().Trim();
                            item.ItemName.Text = ShowItemName((int)gs.type);
                        }

                        // Without a patient no request is made, so the spinner is switched off
                        // here.
                        if (phoneUser != null)
                        {
                            Business.GetInstance().GetHealthRecords(Convert.ToInt64(phoneUser.userid), checkTime.ToString("yyyy-MM-dd HH:mm:ss"), currentType, 10, 1, this);
                        }
                        else
                        {
                            loadRing.IsActive = false;
                        }
                        break;
                    default:
                        break;
                }
                // Deselects the first other item that is still selected and stops; with two items
                // there is only one other.
                foreach (NaviMenuItem btn in menuItems)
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
        /// Gives the second tab's label for a filter type; the numbers match the popup ids in
        /// InitMenuItems, and any other value, including 0, falls to the tab's initial name.
        /// </summary>
        string ShowItemName(int type)
        {
            switch (type)
            {
                case 1:
                    return "咨询(平台医生)";
                case 2:
                    return "咨询(私人医生)";
                case 3:
                    return "FT-Health";
                case 4:
                    return "就医记录";
                case 5:
                    return "回访";
                case 6:
                    return "咨询(平台药师)";
                case 7:
                    return "体检";
                case 8:
                    return "图文咨询";
                case 9:
                    return "有附件";
                case 10:
                    return "测量记录";
                case 11:
                    return "电子处方";
                default:
                    return "健康轨迹";
            }
        }

        /// <summary>
        /// Builds the 15-second timer once and starts it only if it is stopped, so repeated calls
        /// while it runs do not restart the interval.
        /// </summary>
        void StartTimer()
        {
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(15);
                timer.Tick += Timer_Tick;
            }
            if (!timer.IsEnabled)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// The first tick that finds the spinner on turns it off, and a tick that finds it off
        /// stops the timer; the timer therefore runs until one full interval passes with nothing
        /// loading.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            if (loadRing.IsActive)
            {
                loadRing.IsActive = false;
            }
            else
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// 添加菜单栏
        /// </summary>
        private void InitMenuItems()
        {
            // The guard keeps a second Loaded event from adding duplicate items or subscribing
            // OnMenuSelected twice.
            if (SwitchBar.Children.Count == 0)
            {
                NaviMenuItem item = new NaviMenuItem(0, "详细资料");
                SwitchBar.Children.Add(item);
                menuItems.Add(item);
                item.IsSelected = true;

                // The popup offers type ids 0 to 11 except 5, although ShowItemName also maps 5.
                item = new NaviMenuItem(1, "健康轨迹");
                SwitchBar.Children.Add(item);
                //添加下拉菜单
                item.AddPopupMenuItem(0, "全部", true);
                item.AddPopupMenuItem(1, "咨询(平台医生)", false);
                item.AddPopupMenuItem(2, "咨询(私人医生)", false);
                item.AddPopupMenuItem(3, "FT-Health", false);
                item.AddPopupMenuItem(4, "就医记录", false);
                item.AddPopupMenuItem(6, "咨询(平台药师)", false);
                item.AddPopupMenuItem(7, "体检", false);
                item.AddPopupMenuItem(8, "图文咨询", false);
                item.AddPopupMenuItem(9, "有附件", false);
                item.AddPopupMenuItem(10, "测量记录", false);
                item.AddPopupMenuItem(11, "电子处方", false);
                menuItems.Add(item);
                
                // Sizes use ActualWidth at load time and are not recomputed if the control is
                // resized later.
                itemWith = this.ActualWidth / (double)menuItems.Count;
                MenuItemDockLine.Width = itemWith;
                foreach (NaviMenuItem dockItem in menuItems)
                {
                    dockItem.Width = itemWith;
                    dockItem.ItemSelectedEvent += OnMenuSelected;
                }
            }
        }

        /// <summary>
        /// UserControl加载时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            InitMenuItems();
            if (phoneUser != null)
            {
                userDetail.SetUserInfo(phoneUser);
            }
        }

        /// <summary>
        /// ScrollView滑动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scoll = (ScrollViewer)sender;
            // A request fires only at the very bottom and lower than the last trigger. Example:
            // page 1 gives ScrollableHeight 800, so reaching 800 asks for page 2; once that page
            // is appended and the height becomes 1600, reaching 1600 asks for page 3.
            if (scoll.VerticalOffset > oldoffset && scoll.VerticalOffset == scoll.ScrollableHeight)
            {
                oldoffset = scoll.VerticalOffset;
                page++;
                // Later pages are anchored at the end of checkTime's day (23:59:59), not at the
                // exact time used for page 1.
                Business.GetInstance().GetHealthRecords(Convert.ToInt64(phoneUser.userid), checkTime.ToString("yyyy-MM-dd") + " 23:59:59", currentType, 10, page, this);
            }
        }

        private void userDetail_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
