/*
 * Displays one menu entry and reports a click as an ItemSelectedEvent that carries its id. A click
 * sets IsSelected to true, and the setter shows the check mark for type 0 and raises the event.
 * Type 1 items reset the flag at once, so they never stay checked and fire on every click. The
 * label text is copied from menuName when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Menu
{
    /// <summary>
    /// PopupMenuItem.xaml 的交互逻辑
    /// </summary>
    public partial class PopupMenuItem : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;
        public int menuType;

        /// <summary>
        /// 菜单ID
        /// </summary>
        public int menuId = -1;
        public string menuName = "";//菜单名称

        /// <summary>
        /// 构造函数
        /// </summary>
        public PopupMenuItem(int menuId, string menuName, int type = 0, bool isChecked = false)
        {
            InitializeComponent();
            this.menuId = menuId;
            this.menuName = menuName;
            menuType = type;
            // No handler is attached yet at this point, so an initial true only shows the check
            // mark.
            IsSelected = isChecked;
        }

        /// <summary>
        /// 菜单id
        /// </summary>
        public int MenuId
        {
            get { return this.menuId; }
        }

        private bool isSelected = false;
        /// <summary>
        /// 是否选中此项
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value == false)
                {
                    // Hidden rather than Collapsed keeps the check mark's space in the layout.
                    CheckPic.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (menuType == 0)
                    {
                        CheckPic.Visibility = Visibility.Visible;
                    }
                    // The event fires before the field changes, so handlers read the previous
                    // IsSelected value; setting true twice fires twice, since only the click
                    // handler checks the current state.
                    if (ItemSelectedEvent != null)
                    {
                        MenuItemSelectArgs args = new MenuItemSelectArgs();
                        args.type = menuId;
                        ItemSelectedEvent(this, args);
                    }
                }
                this.isSelected = value;
            }
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                (sender as StackPanel).Background = Brushes.LightBlue;
            }
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                (sender as StackPanel).Background = null;
            }
        }


        /// <summary>
        /// 点击事件
        /// </summary>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // An already selected type 0 item raises nothing when clicked again, so the popup
            // stays open.
            if (IsSelected == false)
            {
                IsSelected = true;
            }

            //功能菜单 则直接回调
            if (menuType == 1)
            {
                IsSelected = false;//复位选中状态
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MenuName.Content = menuName;
        }
    }
}
