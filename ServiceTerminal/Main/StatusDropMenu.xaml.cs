/*
 * A drop-down of StackPanel items that share the same mouse handlers. Hovering highlights an item
 * and leaving clears the highlight. Releasing the mouse on an item reads its Tag as an integer and
 * raises ItemSelectedEvent with that value in the args' type field.
 */
namespace WorkStation.UI.Main
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class StatusDropMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public StatusDropMenu()
        {
            this.InitializeComponent();
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is checked because these handlers only act when they are attached to
            // StackPanel items.
            if ((sender as StackPanel) != null)
            {
                (sender as StackPanel).Background = new SolidColorBrush(Color.FromRgb((byte)50, (byte)0x7f, (byte)0xcf));
            }
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if ((sender as StackPanel) != null)
            {
                (sender as StackPanel).Background = null;
            }
        }

        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as StackPanel) != null)
            {
                // For example, a Tag of "2" gives type 2. A Tag that is null or not a string
                // becomes null and converts to 0, while a non-numeric string throws
                // FormatException.
                int num = Convert.ToInt32((sender as StackPanel).Tag as string);
                // With no subscribers, the selection is dropped and no args object is built.
                if (this.ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs args = new MenuItemSelectArgs();
                    args.type = num;
                    this.ItemSelectedEvent(this, args);
                }
            }
        }
    }
}
