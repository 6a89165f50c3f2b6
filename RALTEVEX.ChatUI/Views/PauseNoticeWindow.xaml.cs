using System.Windows;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// PauseNoticeWindow.xaml 的交互逻辑
    /// 问诊界面选择暂离时的确认框，确认返回true
    /// </summary>
    public partial class PauseNoticeWindow : Window
    {
        public PauseNoticeWindow()
        {
            InitializeComponent();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void confirmBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
