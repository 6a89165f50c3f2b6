/*
 * Highlights a Label in blue while the mouse is over it, clears the highlight when the mouse
 * leaves, and on mouse release raises ItemSelectedAction with the integer parsed from that Label's
 * Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Schedule
{
    /// <summary>
    /// ScheduleOperate.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleOperate : UserControl
    {
        /// <summary>
        /// Receives the Label's Tag index; it is not raised when no handler is attached.
        /// </summary>
        public event Action<int> ItemSelectedAction;
        public ScheduleOperate()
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

        /// <summary>
        /// Setting the background to null removes the highlight rather than restoring an earlier
        /// brush.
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
                // A Tag that is not a string becomes null and gives 0, a Tag of "3" gives 3, and a
                // non-numeric string throws FormatException.
                int index = System.Convert.ToInt32((sender as Label).Tag as string);
                ItemSelectedAction?.Invoke(index);
            }
        }
    }
}
