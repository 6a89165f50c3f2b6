/*
 * Builds the home page's left menu in code: top-level items (parentId -1) and child items that
 * stay collapsed until ShowChildMenu shows those under one parent. Each AddMenuItem call puts a
 * MainMenuItem, an icon and an unread badge in a Grid row, records it in nodes and appends the row
 * to MenuArea, so display order is call order. When an item raises its selection event,
 * OnItemSelected deselects the others, swaps icons between normal and selected paths, raises
 * ItemSelectedEvent with the menu id, expand state and parent, then calls RefreshAction for items
 * added with refresh. Unread counts are kept per menu id for the badge and GetUnreadCount.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WorkStation.UI.Chat;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// MainNaviMenu.xaml 的交互逻辑
    /// 首页左侧菜单：一级菜单(parentId -1)和其下的二级菜单，选中时以菜单ID作为MenuItemSelectArgs.type通知首页
    /// </summary>
    public partial class MainNaviMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// 需要从接口刷新数据的菜单(添加时refresh为true)被选中时回调(参数为菜单ID)
        /// </summary>
        public Action<int> RefreshAction;

        /// <summary>
        /// Per-item state: the menu item, its icon image, both icon paths, the badge, the last
        /// unread count and the row that is shown or hidden.
        /// </summary>
        private class MenuNode
        {
            public int parentId;
            public bool hasChild;
            public bool refresh;
            public MainMenuItem item;
            public Image icon;
            public string iconPath;
            public string selectedIconPath;
            public TextBlock unreadFlag;
            public int unreadCount;
            public FrameworkElement row;
        }

        /// <summary>
        /// In insertion order, matching MenuArea's children; lookups by menu id take the first
        /// match, so with duplicate ids only the first item is reached.
        /// </summary>
        private List<MenuNode> nodes = new List<MenuNode>();

        public MainNaviMenu()
        {
            InitializeComponent();
        }

        public bool HasItem()
        {
            return nodes.Count > 0;
        }

        /// <summary>
        /// 添加菜单项；parentId为-1时为一级菜单，否则加在对应一级菜单之后(默认隐藏，展开时显示)
        /// </summary>
        public void AddMenuItem(int parentId, int menuId, bool hasChild, string name, string icon = null, string selectedIcon = null, bool refresh = false, bool isSelected = false)
        {
            MenuNode node = new MenuNode();
            node.parentId = parentId;
            node.hasChild = hasChild;
            node.refresh = refresh;
            node.iconPath = icon;
            node.selectedIconPath = selectedIcon;
            node.item = new MainMenuItem(menuId, name);
            node.item.ItemSelectedEvent += OnItemSelected;

            // The item, icon and badge share one Grid cell and overlap; the icon and badge have
            // hit testing off so clicks reach the item underneath.
            Grid row = new Grid();
            // Top-level icons are indented 8 and child icons 24; child items are also shifted 16.
            node.icon = new Image() { Width = 18, Height = 18, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(parentId == -1 ? 8 : 24, 0, 0, 0), IsHitTestVisible = false };
            node.icon.Source = LoadIcon(icon);
            node.unreadFlag = new TextBlock() { Foreground = Brushes.White, Background = Brushes.Red, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0), Padding = new Thickness(4, 0, 4, 0), Visibility = Visibility.Collapsed, IsHitTestVisible = false };
            row.Children.Add(node.item);
            row.Children.Add(node.icon);
            row.Children.Add(node.unreadFlag);
            node.row = row;
            // The row is appended where the call happens, so a child appears under its parent only
            // if added after it and before the next parent.
            if (parentId != -1)
            {
                row.Visibility = Visibility.Collapsed;
                node.item.Margin = new Thickness(16, 0, 0, 0);
            }
            nodes.Add(node);
            MenuArea.Children.Add(row);

            if (isSelected)
            {
                node.item.IsSelected = true;
            }
        }

        /// <summary>
        /// 只显示parentId下的二级菜单，其他二级菜单收起(99收起全部)
        /// </summary>
        public void ShowChildMenu(int parentId)
        {
            // Top-level rows are never hidden; an id that no child uses, such as 99, collapses all
            // children.
            foreach (MenuNode node in nodes)
            {
                if (node.parentId != -1)
                {
                    node.row.Visibility = node.parentId == parentId ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public void ShowUnreadFlag(int menuId, int count)
        {
            MenuNode node = nodes.Find(n => n.item.MenuId == menuId);
            if (node == null)
            {
                return;
            }
            node.unreadCount = count;
            // The badge caps its text: 150 shows "99+" while GetUnreadCount still returns 150; 0
            // or less hides it.
            node.unreadFlag.Text = count > 99 ? "99+" : count.ToString();
            node.unreadFlag.Visibility = count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public int GetUnreadCount(int menuId)
        {
            MenuNode node = nodes.Find(n => n.item.MenuId == menuId);
            return node == null ? 0 : node.unreadCount;
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            MainMenuItem selected = sender as MainMenuItem;
            MenuNode current = nodes.Find(n => n.item == selected);
            if (current == null)
            {
                return;
            }
            // 一级菜单有子菜单时只展开/收起，不改变其他菜单的选中状态
            int expand = 0;
            if (current.hasChild)
            {
                // Any visible child at the moment of the click means the group was open, so expand
                // is 1; this method only reports that state and changes no row visibility.
                bool expanded = nodes.Exists(n => n.parentId == selected.MenuId && n.row.Visibility == Visibility.Visible);
                expand = expanded ? 1 : 0;
            }
            foreach (MenuNode node in nodes)
            {
                // Other selected items are cleared and get their normal icon back.
                if (node != current && node.item.IsSelected)
                {
                    node.item.IsSelected = false;
                    node.icon.Source = LoadIcon(node.iconPath);
                }
            }
            // Falls back to the normal icon when no selected icon path was given.
            current.icon.Source = LoadIcon(string.IsNullOrEmpty(current.selectedIconPath) ? current.iconPath : current.selectedIconPath);
            if (ItemSelectedEvent != null)
            {
                MenuItemSelectArgs args = new MenuItemSelectArgs();
                args.type = selected.MenuId;
                args.expand = expand;
                args.parentId = current.parentId;
                // name is null when the item's label content is not a string.
                args.name = selected.ItemName.Content as string;
                ItemSelectedEvent(selected, args);
            }
            if (current.refresh)
            {
                // Runs after the ItemSelectedEvent handlers have returned.
                RefreshAction?.Invoke(selected.MenuId);
            }
        }

        private static ImageSource LoadIcon(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                return new BitmapImage(new Uri("pack://application:,,," + path));
            }
            catch
            {
                return null;
            }
        }
    }
}
