/*
 * Drop-down list for picking a deduction type: labels wired to these handlers turn blue while the
 * mouse is over them, and releasing the mouse on one raises ItemSelectedEvent with the integer
 * stored in that label's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// DeductTypeDropMenu.xaml 的交互逻辑
    /// </summary>
    public partial class DeductTypeDropMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public DeductTypeDropMenu()
        {
            InitializeComponent();
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = new SolidColorBrush(Color.FromRgb((byte)50, (byte)127, (byte)207));
            }
        }

        /// <summary>
        /// A null background removes the hover brush again.
        /// </summary>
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
                // The Tag has to be a string holding an integer. A non-string or missing Tag
                // becomes null, which Convert.ToInt32 turns into 0, and non-numeric text throws
                // FormatException. For example, Tag "3" gives type 3.
                int id = Convert.ToInt32((sender as Label).Tag as string);

                // With no subscriber, the click is ignored.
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
