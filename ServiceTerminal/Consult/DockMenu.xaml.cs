/*
 * A label menu with a hover highlight. Entering paints a label blue and leaving clears the
 * highlight. A mouse-up on an enabled label raises ItemSelectedEvent with the label's Tag as the
 * menu type. DisableReplyEv and DisableRefill switch their labels off, so those choices stop
 * firing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// DockMenu.xaml 的交互逻辑
    /// 咨询记录的操作菜单，Tag(0补录 1反馈 2回复评价 3确认收费 4回访 5回访计划 6电子病历)作为菜单类型通知ConsultControl
    /// </summary>
    public partial class DockMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public DockMenu()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 已回复过评价
        /// </summary>
        public void DisableReplyEv()
        {
            lbReplyEv.IsEnabled = false;
        }

        /// <summary>
        /// 已补录过信息
        /// </summary>
        public void DisableRefill()
        {
            lbRefill.IsEnabled = false;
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
            // Background is reset to null, which removes the highlight rather than restoring any
            // brush set earlier.
            if (sender is Label)
            {
                (sender as Label).Background = null;
            }
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            // 禁用的菜单不响应
            if (label != null && label.IsEnabled)
            {
                // With no subscriber, the click is ignored.
                if (ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs args = new MenuItemSelectArgs();
                    // A Tag that is missing or not a string converts to 0, and non-numeric text
                    // throws FormatException.
                    args.type = Convert.ToInt32(label.Tag as string);
                    ItemSelectedEvent(this, args);
                }
            }
        }
    }
}
