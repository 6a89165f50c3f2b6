/*
 * Implements a small pop-up window holding the chat bubble's menu labels. Clicking a label passes
 * its Tag, parsed as an int, to the callback given at construction and then hides the window. The
 * window also hides when it loses activation and is shown again by the bubble. DisableCopyText and
 * DisableWithdraw collapse one item each and shrink the window by one 24-unit row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// MessageBubblePopMenu.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBubblePopMenu : Window
    {
        public MessageBubblePopMenu(Action<int> callback)
        {
            InitializeComponent();
            // The constructor's callback is the only subscriber added here, and Label_MouseUp
            // still checks for null before raising the event.
            ItemSelectedEvent = callback;
        }

        public event Action<int> ItemSelectedEvent;

        private void Label_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = new SolidColorBrush(Color.FromRgb(50, 127, 207));
            }
        }

        private void Label_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = null;
            }
        }

        private void Label_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                // Tag must be a numeric string set in XAML, for example "1" gives 1. A null Tag
                // gives 0, which means copy, and a non-numeric Tag throws.
                int index = Convert.ToInt32((sender as Label).Tag as string);
                if (ItemSelectedEvent != null)
                {
                    ItemSelectedEvent(index);
                }
                this.Hide();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// 禁用执行撤回操作的菜单
        /// </summary>
        public void DisableWithdraw()
        {
            this.lbWithdraw.Visibility = Visibility.Collapsed;
            // Height drops by 24 on every call, even if the item is already collapsed.
            this.Height -= 24;
        }

        public void DisableCopyText()
        {
            this.lbCopyText.Visibility = Visibility.Collapsed;
            this.Height -= 24;
        }
    }
}
