/*
 * Displays one navigation entry whose text colour shows whether it is selected or hovered, with an
 * optional popup of sub-items. The popup opens on a right click or from the drop-down button. A
 * left-button press selects the entry and raises ItemSelectedEvent with null arguments. Choosing a
 * popup sub-item instead forwards that popup's MenuItemSelectArgs through the same event, so
 * subscribers can tell the two cases apart by the arguments. The popup is created by the first
 * AddPopupMenuItem call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WorkStation.UI.Menu;

namespace WorkStation.UI.Chat {
    /// <summary>
    /// NaviMenuItem.xaml 的交互逻辑
    /// </summary>
    public partial class NaviMenuItem : UserControl {
        /// <summary>
        /// Stays null until AddPopupMenuItem runs; the right-click path checks for that.
        /// </summary>
        private PopupMenu popMenu = null;
        private int menuId = -1;
        public int MenuId { get { return menuId; } }

        private bool isSelected = false;
        /// <summary>
        /// Setting true raises ItemSelectedEvent every time, before isSelected is updated, so
        /// handlers still read the old value.
        /// </summary>
        public bool IsSelected {
            get { return isSelected; }
            set {
                if (value == false) {
                    ItemName.Foreground = new SolidColorBrush(Color.FromRgb(80, 85, 83));
                } else {
                    ItemName.Foreground = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                    if (ItemSelectedEvent != null)
                        ItemSelectedEvent(this, null);
                }

                isSelected = value;
            }
        }

        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public NaviMenuItem(int menuId, string menuName) {
            InitializeComponent();

            this.menuId = menuId;
            ItemName.Text = menuName;
        }

        /// <summary>
        /// The first call creates the popup and subscribes to it once; later calls only append
        /// items. This method also makes the drop-down button visible, and dropDown_Click relies on
        /// popMenu being set by then.
        /// </summary>
        public void AddPopupMenuItem(int menuId, string itemName, bool bSelected = false) {
            if (popMenu == null) {
                popMenu = new PopupMenu(0);
                popMenu.ItemSelectedEvent += PopMenuItemSelected;
            }
            popMenu.AddMenuItem(menuId, itemName, bSelected);

            dropDown.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Relays a popup choice with this entry as sender. The entry's own selection state and
        /// colour stay as they were.
        /// </summary>
        public void PopMenuItemSelected(object sender, MenuItemSelectArgs param) {

            if (ItemSelectedEvent != null)
                ItemSelectedEvent(this, param);
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e) {
            if (!IsSelected) {
                this.Cursor = Cursors.Hand;
                ItemName.Foreground = new SolidColorBrush(Color.FromRgb(17, 140, 211));
            } else
                this.Cursor = Cursors.Arrow;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e) {
            if (!IsSelected) {
                ItemName.Foreground = new SolidColorBrush(Color.FromRgb(80, 85, 83));
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                if (IsSelected) {
                    return;
                }
                IsSelected = true;
            } else if(e.RightButton == MouseButtonState.Pressed && this.popMenu != null) {
                // The pointer position relative to the clicked element is converted to screen
                // coordinates. The popup is then placed 5 units to the left of that point and 5
                // units below it.
                Point relaPoint = Mouse.GetPosition((FrameworkElement)e.Source);
                Point targetPoint = ((FrameworkElement)e.Source).PointToScreen(relaPoint);
                this.popMenu.Left = targetPoint.X - 5;
                this.popMenu.Top = targetPoint.Y + 5;
                this.popMenu.Show();
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e) {

        }

        private void dropDown_Click(object sender, RoutedEventArgs e) {
            Point relaPoint = Mouse.GetPosition((FrameworkElement)e.Source);
            Point targetPoint = ((FrameworkElement)e.Source).PointToScreen(relaPoint);
            this.popMenu.Left = targetPoint.X - 5;
            this.popMenu.Top = targetPoint.Y + 5;
            this.popMenu.Show();
        }
    }
}
