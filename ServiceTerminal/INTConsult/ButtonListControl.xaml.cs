/*
 * A WPF menu button that shows a light-grey look when unselected and a blue look when selected,
 * and raises ItemSelectedEvent each time it becomes selected. A click selects an unselected button
 * and is ignored once it is selected. The button with menu id 6 is selected and then deselected at
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// ButtonListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonListControl : UserControl
    {
        private int menuId;

        public int MenuId
        {
            get { return menuId; }
        }

        private string menuName = "";

        public string MenuName
        {
            get { return menuName; }
            set { menuName = value; }
        }

        private bool isSelected = false;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Deselecting only changes the colours and raises no event.
                if (value == false)
                {
                    this.button.Foreground = new SolidColorBrush(Colors.Black);
                    this.button.Background = new SolidColorBrush(Color.FromRgb(0xF7, 0xF7, 0xF7));
                }
                else
                {
                    this.button.Foreground = new SolidColorBrush(Color.FromRgb(0xF7, 0xF7, 0xF7));
                    this.button.Background = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                    // The event fires with null args before isSelected is updated, so handlers
                    // still read the old IsSelected value.
                    if (ItemSelectedEvent != null)
                    {
                        ItemSelectedEvent(this, null);
                    }
                }
                isSelected = value;
            }
        }

        /// <summary>
        /// menuId has no setter, so it is fixed here, and the button caption is the given name.
        /// </summary>
        public ButtonListControl(int menuId, string menuName)
        {
            InitializeComponent();
            this.menuId = menuId;
            this.MenuName = menuName;
            this.button.Content = this.MenuName;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (this.isSelected)
            {
                return;
            }
            this.IsSelected = true;
            // Id 6 still raises the event, then goes back to unselected so it can be clicked
            // again.
            if (this.menuId == 6)
            {
                this.IsSelected = false;
            }
        }

        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;
    }
}
