/*
 * A tab in the main window's top navigation bar that owns one page element and reports clicks to
 * its subscribers. Clicking the tab sets IsSelected to true, which recolours it and raises
 * ItemSelectedEvent with the tab's menuId and page. The close button raises ItemCloseEvent with
 * the tab and its page and leaves the actual closing to the handler. HighLight recolours only an
 * unselected tab, and the next IsSelected assignment replaces that colour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// NavigationItem.xaml 的交互逻辑
    /// 主窗口顶部导航栏的页签，持有其对应的页面控件
    /// </summary>
    public partial class NavigationItem : UserControl
    {
        public event EventHandler<NavigationItemSelectArgs> ItemSelectedEvent;
        public event EventHandler<NavigationItemCloseArgs> ItemCloseEvent;

        /// <summary>
        /// 页签ID
        /// </summary>
        public int menuId = -1;

        /// <summary>
        /// 页签对应的页面
        /// </summary>
        public UIElement ControlObject { get; private set; }

        private bool isSelected = false;
        /// <summary>
        /// 设为true时触发ItemSelectedEvent(由主窗口切换页面)；设为false只改变颜色
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                // Selected tabs get the lighter blue and unselected tabs the darker one, so any
                // HighLight colour is replaced here.
                ItemGrid.Background = value ? new SolidColorBrush(Color.FromRgb(0x32, 0x7f, 0xcf)) : new SolidColorBrush(Color.FromRgb(0x27, 0x6a, 0xb0));
                // The event carries the tab's menuId and page, so the subscriber can switch pages
                // without looking the tab up.
                if (value && ItemSelectedEvent != null)
                {
                    NavigationItemSelectArgs args = new NavigationItemSelectArgs();
                    args.id = menuId;
                    args.controlObject = ControlObject;
                    ItemSelectedEvent(this, args);
                }
            }
        }

        public NavigationItem(int menuId, string name, string icon, UIElement controlObject)
        {
            InitializeComponent();
            this.menuId = menuId;
            this.ControlObject = controlObject;
            ItemName.Text = name;
            ItemName.ToolTip = name;
            try
            {
                ItemIcon.Source = new BitmapImage(new Uri("pack://application:,,," + icon));
            }
            catch
            {
            }
        }

        /// <summary>
        /// 未选中的页签有新消息时高亮提示
        /// </summary>
        public void HighLight()
        {
            if (!isSelected)
            {
                ItemGrid.Background = new SolidColorBrush(Color.FromRgb(0xff, 0x55, 0x34));
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Setting IsSelected to true on a tab that is already selected would raise
            // ItemSelectedEvent again, so this guard keeps repeated clicks on the current tab from
            // doing that.
            if (!IsSelected)
            {
                IsSelected = true;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing. The tab only asks to be closed, passing
            // itself as sender and force false, and whether it is removed is up to the handler.
            if (ItemCloseEvent != null)
            {
                NavigationItemCloseArgs args = new NavigationItemCloseArgs();
                args.sender = this;
                args.controlObject = ControlObject;
                args.force = false;
                ItemCloseEvent(this, args);
            }
        }
    }
}
