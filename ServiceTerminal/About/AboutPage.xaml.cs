/*
 * Displays the About page; clicking its log label opens a log selection window that is created on
 * first use and then reused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.About
{
    /// <summary>
    /// AboutPage.xaml 的交互逻辑
    /// </summary>
    public partial class AboutPage : UserControl
    {
        /// <summary>
        /// This window is reused because it hides instead of closing.
        /// </summary>
        private LogSelectWindow logWindow;

        public AboutPage()
        {
            InitializeComponent();
        }

        private void LbCheckLog_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (logWindow == null)
            {
                logWindow = new LogSelectWindow();
            }
            logWindow.Show();
        }
    }
}
