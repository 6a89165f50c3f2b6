/*
 * Code-behind for a menu control whose labels turn blue under the mouse and clear when it leaves.
 * Releasing a mouse button on a label raises ItemSelectedEvent with the label's Tag parsed as an
 * integer type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.RvPlan
{
    /// <summary>
    /// RvDockMenu.xaml 的交互逻辑
    /// </summary>
    public partial class RvDockMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public RvDockMenu()
        {
            InitializeComponent();
         }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
                (sender as Label).Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(50, 127, 207));
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
                (sender as Label).Background = null;
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if(sender is Label)
            {
                string val = (sender as Label).Tag as string;
                // Tag should be a string holding an integer. A null or non-string Tag gives 0.
                // Non-numeric text throws FormatException.
                var type = Convert.ToInt32(val);
                // With no subscriber, the click does nothing beyond parsing.
                if (ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs arg = new MenuItemSelectArgs();
                    arg.type = type;
                    ItemSelectedEvent(this, arg);
                }
            }
        }
    }
}
