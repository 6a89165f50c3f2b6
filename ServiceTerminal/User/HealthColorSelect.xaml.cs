/*
 * A popup window that reports which StackPanel was clicked by raising ItemSelectedEvent with the
 * panel's Tag as an integer, then closes. It also closes itself whenever it loses activation, so
 * clicking elsewhere dismisses it without a selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.User
{
    /// <summary>
    /// HealthColorSelect.xaml 的交互逻辑
    /// </summary>
    public partial class HealthColorSelect : Window
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;
        public HealthColorSelect()
        {
            InitializeComponent();
        }
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel pl = sender as StackPanel;
                // With no subscriber, nothing is reported, but the window still closes below.
                if (ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs arg = new MenuItemSelectArgs();
                    // A Tag of "2" gives type 2, a null Tag gives 0, and a non-numeric Tag throws.
                    arg.type = Convert.ToInt32(pl.Tag);
                    ItemSelectedEvent(this, arg);
                }
                if (this.IsVisible == true)
                {
                    Close();
                }
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (this.IsVisible == true)
            {
                Close();
            }
        }
    }
}
