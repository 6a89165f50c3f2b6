/*
 * A modal yes/no dialog. Setting DialogResult closes a window opened with ShowDialog, and the
 * caller reads true for confirm and false for cancel from its return value.
 */
using System.Windows;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// AutoUsageConfirmWindow.xaml 的交互逻辑
    /// 第一次选择用法用量时确认是否自动填入网页处方(ViewIocFactory "AutoUsageConfirmWindow")，确定时DialogResult为true
    /// </summary>
    public partial class AutoUsageConfirmWindow : Window
    {
        public AutoUsageConfirmWindow()
        {
            InitializeComponent();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
