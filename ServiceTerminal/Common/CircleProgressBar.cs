/*
 * Draws a percentage as a ring whose end angle runs from 0 to 360 degrees, with a label to one
 * decimal place; Reset returns both to zero.
 */
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// CircleProgressBar.xaml 的交互逻辑
    /// </summary>
    /// <content>圆形进度条</content>
    public partial class CircleProgressBar : UserControl
    {
        public CircleProgressBar()
        {
            InitializeComponent();
        }

        public void Reset()
        {
            ProgressRing.EndAngle = 0;
            ProgressText.Content = "0.0%";
        }
        public void ShowPercent(double percent)
        {
            // Maps percent onto degrees, e.g. 50 gives EndAngle 180 and the label "50.0%"; values
            // outside 0–100 are not clamped.
            ProgressRing.EndAngle = (percent / 100) * 360;
            string text = string.Format("{0:0.0}%", percent);
            ProgressText.Content = text;
        }
    }
}
