/*
 * Displays one selectable menu entry whose background highlight shows its state: hidden when
 * unselected, faint on hover, stronger when selected. A left-button press selects the entry
 * through IsSelected. The IsSelected setter changes the highlight and raises ItemSelectedEvent so
 * an owner can react.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WorkStation.UI.Menu;

namespace WorkStation.UI.Chat {
    /// <summary>
    /// MainMenuItem.xaml 的交互逻辑
    /// </summary>
    public partial class MainMenuItem : UserControl {
        private int menuId = -1;
        public int MenuId { get { return menuId; } }

        private bool isSelected = false;
        /// <summary>
        /// Setting true raises ItemSelectedEvent with null arguments even when the entry is already
        /// selected. The event fires before isSelected changes, so a handler that reads IsSelected
        /// still sees the old value.
        /// </summary>
        public bool IsSelected {
            get { return isSelected; }
            set {
                if (value == false) {
                    this.CornerBg.Opacity = 0;
                } else {
                    this.CornerBg.Opacity = 0.5;
                    if (ItemSelectedEvent != null)
                        ItemSelectedEvent(this, null);
                }

                isSelected = value;
            }
        }

        public EventHandler ItemSelectedEvent;
        public MainMenuItem(int menuId, string menuName) {
            InitializeComponent();

            this.menuId = menuId;
            ItemName.Content = menuName;
        }

        /// <summary>
        /// Hover previews the highlight at 0.25 only on unselected entries; a selected entry keeps
        /// its 0.5.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e) {
            if (!IsSelected) {
                this.Cursor = Cursors.Hand;
                CornerBg.Opacity = 0.25;
            } else
                this.Cursor = Cursors.Arrow;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e) {
            if (!IsSelected) {
                CornerBg.Opacity = 0;
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            // Returning early here keeps a click on a selected entry from raising the event again.
            if (IsSelected) {
                return;
            }
            IsSelected = true;
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e) {

        }

        private void dropDown_Click(object sender, RoutedEventArgs e) {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Only the entry with id 0 gets a rounded top-left corner, radius 5.
            if (this.menuId == 0) 
                this.CornerBg.CornerRadius = new CornerRadius(5, 0, 0, 0);
        }
    }
}
