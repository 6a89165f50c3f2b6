/*
 * Shows a list of PopupMenuItem controls in a window and passes whichever one the user picks on to
 * subscribers of ItemSelectedEvent. AddMenuItem builds each item with the menu's type and
 * subscribes MenuItemSelected to it. When an item reports a selection, the window passes the event
 * on, clears one other selected item and hides itself. Losing focus also hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WorkStation.UI.Menu
{
    /// <summary>
    /// PopupMenu.xaml 的交互逻辑
    /// </summary>
    public partial class PopupMenu : Window
    {
        private List<PopupMenuItem> menuItems = new List<PopupMenuItem>();
        private int menuType;

        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="menuType">种类 0.单选 1.功能菜单(仅回调)</param>
        public PopupMenu(int menuType = 0)
        {
            InitializeComponent();
            this.menuType = menuType;
        }

        /// <summary>
        /// 添加菜单项
        /// </summary>
        public void AddMenuItem(int menuId, string menuName, bool bSelected = false)
        {
            // A separator goes in before every item except the first, so n items get n-1
            // separators.
            if (menuItems.Count != 0)
            {
                //添加中间分隔栏
                Separator noMessageSeparator = new Separator();
                noMessageSeparator.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));
                noMessageSeparator.BorderThickness = new Thickness(1);
                noMessageSeparator.Margin = new Thickness(0);
                this.MenusArea.Children.Add(noMessageSeparator);
            }

            PopupMenuItem menuItem = new PopupMenuItem(menuId, menuName, menuType, bSelected);
            this.MenusArea.Children.Add(menuItem);
            // Subscribing after construction means an item created with bSelected true raises
            // nothing here, so the window is not hidden while it is being filled.
            menuItem.ItemSelectedEvent += MenuItemSelected;
            this.menuItems.Add(menuItem);
        }

        public void MenuItemSelected(object sender, MenuItemSelectArgs param)
        {
            if (ItemSelectedEvent != null)
            {
                ItemSelectedEvent(this, param);
            }
            // The clicked item's stored flag is only set after its event returns, so this loop
            // sees it in its old state; the loop clears the first other selected item it finds and
            // stops.
            foreach (PopupMenuItem menuItem in menuItems)
            {
                if (menuItem.IsSelected == true && menuItem.MenuId != param.type)
                {
                    menuItem.IsSelected = false;
                    break;
                }
            }

            Hide();
        }

        //失去焦点则隐藏
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                Hide();
            }
        }
    }
}
