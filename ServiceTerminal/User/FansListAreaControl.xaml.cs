/*
 * Lists the return visits of one fan and offers actions on them. InitParam stores the user and
 * fan, and the first Loaded event builds a one-entry navigation bar and a two-item popup menu.
 * Records arrive through GetRvId, which appends one detail item per record. The popup either opens
 * a plan-time dialog or starts a new revisit chat. That chat's end callback, StartRVEvent, clears
 * the list and requests the records again. InitParam should run before the popup or records are
 * used, because those paths read the stored user and fan.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using WorkStation.UI;
using WorkStation.UI.Menu;
using WorkStation.UI.Chat;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TimerTask;
using static BusinessModule.WebService.INTConsultWebService;
using BusinessModule;
using WorkStation.UI.DrugSearch;

namespace WorkStation.UI.User
{
    /// <summary>
    /// FansListAreaControl.xaml 的交互逻辑
    /// </summary>
    public partial class FansListAreaControl : UserControl
    {
        /// <summary>
        /// Built once in InitPopMenus; sbAdd_MouseUp does nothing while it is still null.
        /// </summary>
        private WorkStation.UI.Menu.PopupMenu popMenu;

        private int currentType = 0;
        /// <summary>
        /// Guards Init so the menus are built on the first Loaded event only. WPF raises Loaded
        /// again when the control re-enters the visual tree.
        /// </summary>
        private bool bInit = false;

        /// <summary>
        /// Width of each navigation item, and also the step the underline moves per menu id in
        /// OnMenuSelected.
        /// </summary>
        private double itemWith = 80;
        /// <summary>
        /// Starts at 1 and rises by one each time Scroll_ScrollChanged sees a new bottom.
        /// </summary>
        private int page = 1;
        private int rows = 10;
        private List<NaviMenuItem> menuItems = new List<NaviMenuItem>();

        private Business business = Business.GetInstance();

        //rv phoneUser
        private PhoneUser phoneUser;
        private MyFans myFans;

        /// <summary>
        /// Largest vertical offset at which a bottom was already counted.
        /// </summary>
        private double oldoffset = 0;
        public HealthChatControl healthChatControl = new HealthChatControl();
        public FansListAreaControl()
        {
            InitializeComponent();
        }

        public void InitParam(PhoneUser phoneUser ,MyFans myFans) 
        {
            this.phoneUser = phoneUser;
            this.myFans = myFans;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bInit)
            {
                Init();
            }
        }

        private void Init()
        {
            try
            {
                InitNaviMenus();
                InitPopMenus();

                bInit = true;
            }
            catch (Exception)
            {

            }
        }

        //从webservice获取回访id
        public void GetRvId(List<UserRvResult> list) 
        {
            // Item width is taken from ListArea's current ActualWidth; items added before
            // layout keep their automatic width.
            foreach (UserRvResult rst in list)
            {
                // Each item gets the stored phoneUser, so InitParam must have run before records
                // are passed in.
                FansDetailItem item = new FansDetailItem(rst,phoneUser);
                if (this.ListArea.ActualWidth - 30 > 0)
                {
                    item.Width = this.ListArea.ActualWidth - 30;
                }
                item.Margin = new Thickness(10, 10, 10, 0);
                ListArea.Children.Add(item);
            }
        }


        private void InitNaviMenus()
        {
            try
            {
                // Menu id 0 is also its position; OnMenuSelected multiplies the id by itemWith to
                // place the underline.
                NaviMenuItem rv = new NaviMenuItem(0, "回访");
                SwitchBar.Children.Add(rv);
                menuItems.Add(rv);
                // Selected before the handler is attached below, so this initial selection never
                // reaches OnMenuSelected.
                rv.IsSelected = true;

                foreach (var item in menuItems)
                {
                    item.Width = itemWith;
                    item.ItemSelectedEvent += new EventHandler<MenuItemSelectArgs>(OnMenuSelected);
                }
            }
            catch
            {

            }
        }

        private void InitPopMenus()
        {
            try
            {
                popMenu = new PopupMenu(1);
                // Ids 0 and 1 are the cases switched on in OnPopMenuSelected.
                popMenu.AddMenuItem(0, "回访计划", false);
                popMenu.AddMenuItem(1, "新建回访" , false);
                popMenu.ItemSelectedEvent += new EventHandler<MenuItemSelectArgs>(OnPopMenuSelected);
            }
            catch
            {

            }
        }

        //回访结束事件
        public void StartRVEvent(object sender, EventArgs args) 
        {
            if (args == null)
            {
                return;
            }

            bool hasInfoWin = false;
            // Searches upward for a hosting FansInfoControl; without one the list is left as it
            // is. On a match, parent keeps pointing at that ancestor and becomes the receiver of
            // the new records.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                if (parent is FansInfoControl)
                {
                    hasInfoWin = true;
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (!hasInfoWin)
            {
                return;
            }
            // Cleared before the new request, so the reloaded records do not sit beside the old
            // items that GetRvId added.
            ListArea.Children.Clear();
            this.business.GetUserRevise(DoctorDmn.Instance.account , this.myFans.userId , parent);
        }
        public void OnPopMenuSelected(object sender, MenuItemSelectArgs args)
        {
            try
            {
                // Both popup actions need a fan; without one a notice shows for 1.5 seconds and
                // nothing else happens.
                if (this.myFans == null) 
                {
                    Controler.GetInstance().ShowNotice("此操作无效", 1.5);
                    return;
                }
                
                switch (args.type)
                {
                    case 0://回访计划
                        // Ids are taken from the first 8 bytes of a new Guid; they are random and
                        // may be negative.
                        long remindId = BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
                        // phoneUser.userid must parse as a long; a failure is swallowed by the
                        // catch below.
                        RvPlanTimeWin timeWin = new RvPlanTimeWin( Convert.ToInt64( phoneUser.userid ) , remindId, (int)ReturnVisitSource.Manual , 0 , 0  );
                        timeWin.ShowDialog();

                        break;
                    case 1: //新建回访
                        long uid = BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
                        // The new id is written onto the shared phoneUser before the chat loads,
                        // and StartRVEvent is passed so the list reloads when that chat ends.
                        phoneUser.revisitId = uid;
                        Controler.GetInstance().LoadINTChatControl(0, phoneUser, null, null, 3, -1, null, StartRVEvent);
                        break;
                }
                
            }
            catch
            {

            }
        }
        /// <summary>
        /// Takes the menu id from a sender that is a NaviMenuItem. With a null sender it uses a
        /// boxed int in args. With both null it falls back to id 0.
        /// </summary>
        public void OnMenuSelected(object sender, object args)
        {
            try
            {
                int type = 0;
                if (sender != null)
                {
                    // A sender that is not a NaviMenuItem makes this throw, and the empty catch
                    // swallows it.
                    type = (sender as NaviMenuItem).MenuId;
                }
                else if (args != null)
                {
                    // A non-int args throws InvalidCastException here, and the catch below ends
                    // the call.
                    type = (int)args;
                }

                ThicknessAnimation animation = new ThicknessAnimation();
                // Starting from the current margin lets a quick second selection move on from
                // wherever the underline is mid-animation.
                animation.From = MenuItemDockLine.Margin;
                // The underline moves to menu index × item width. For example, menu 1 with width
                // 80 gives a left margin of 80.
                animation.To = new Thickness(type * itemWith, 0, 0, 0);
                animation.Duration = new Duration(TimeSpan.FromSeconds(0.15));
                MenuItemDockLine.BeginAnimation(Canvas.MarginProperty, animation);

                foreach (var item in menuItems)
                {
                    // Only the first other selected item is cleared, so at most one item loses its
                    // selection per call.
                    if (item.IsSelected == true && item.MenuId != type)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }
                
            }
            catch
            {

            }

        }

        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Page grows only when the view first reaches a new, lower bottom. Scrolling back up
            // and down again to the same offset does not count.
            if (scrollViewer.VerticalOffset > oldoffset)
            {
                // Only an exact match with ScrollableHeight counts as reaching the bottom.
                if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // Raising the mark stops later events at this same bottom from bumping page
                    // again.
                    oldoffset = scrollViewer.VerticalOffset;
                    page += 1;
                }
            }

        }


        private void sbAdd_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (popMenu != null)
                {
                    // A control that is not inside a window gets null here; reading Left then
                    // throws and the catch swallows it.
                    Window win = Window.GetWindow(this);
                    // Places the popup 90 px in from the right edge and 70 px below the top of the
                    // window.
                    popMenu.Left = win.Left + win.Width - 90;
                    popMenu.Top = win.Top + 70;
                    popMenu.Topmost = true;
                    popMenu.Show();
                }
            }
            catch
            {

            }
        }

        private void sbAdd_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                SolidColorBrush backBrush = new SolidColorBrush();
                // Fades from a translucent light grey (alpha 100 of 255) to light blue in 0.1
                // seconds on a fresh brush. MouseLeave runs the same fade in reverse.
                ColorAnimation colorAni = new ColorAnimation(Color.FromArgb(100, 247, 247, 247), Colors.LightBlue, new Duration(TimeSpan.FromSeconds(0.1)));
                backBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAni);
                sbAdd.Background = backBrush;
            }
            catch
            {

            }
        }

        private void sbAdd_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                SolidColorBrush backBrush = new SolidColorBrush();
                ColorAnimation colorAni = new ColorAnimation(Colors.LightBlue, Color.FromArgb(100, 247, 247, 247), new Duration(TimeSpan.FromSeconds(0.1)));
                backBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAni);
                sbAdd.Background = backBrush;
            }
            catch
            {

            }
        }
    }
}
