using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// AcceptConsultWindow.xaml 的交互逻辑
    /// 新业务到达的接收通知窗口，数据与接收在AcceptConsultViewModel
    /// </summary>
    public partial class AcceptConsultWindow : Window
    {
        public AcceptConsultWindow()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // 回车接收业务
            if (e.Key == Key.Enter)
            {
                Messenger.Default.Send<object>(null, "EnterKeyRecvTask");
            }
        }
    }
}
