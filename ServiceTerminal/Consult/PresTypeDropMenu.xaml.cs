/*
 * Drop-down list for picking a prescription type: labels wired to these handlers turn blue on
 * hover and lose the colour on leave, and releasing the mouse on one raises ItemSelectedEvent
 * carrying the integer from that label's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// PresTypeDropMenu.xaml 的交互逻辑
    /// </summary>
    public partial class PresTypeDropMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public PresTypeDropMenu()
        {
            InitializeComponent();
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = new SolidColorBrush(Color.FromRgb(50, 127, 207));
            }
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = null;
            }
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                // The Tag must hold an integer as a string, so Tag "2" yields type 2. A null or
                // non-string Tag gives 0, and non-numeric text throws FormatException.
                int id = Convert.ToInt32((sender as Label).Tag as string);

                // The event is raised only when someone has subscribed.
                if (ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs args = new MenuItemSelectArgs();
                    args.type = id;
                    ItemSelectedEvent(this, args);
                }
            }
        }
    }
}
