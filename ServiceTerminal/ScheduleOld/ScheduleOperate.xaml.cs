/*
 * Turns clicks on labels into numbered selections. Entering a label paints it blue, leaving it
 * removes its background, and releasing the mouse on it reads the label's Tag as an integer and
 * raises ItemSelectedAction with that number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.ScheduleOld
{
    /// <summary>
    /// ScheduleOperate.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleOperate : UserControl
    {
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
                // A Tag of "3" gives 3. A missing or non-string Tag becomes null, which
                // Convert.ToInt32 turns into 0, while non-numeric text throws FormatException.
                var op = Convert.ToInt32((sender as Label).Tag as string);
                if (ItemSelectedAction != null)
                {
                    ItemSelectedAction(op);
                }
            }
        }


    }
}
