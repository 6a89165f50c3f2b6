using RALTEVEX.ChatUI.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// ElemeConsultWindow.xaml 的交互逻辑
    /// 饿了么问诊业务窗口，数据与提交都在ElemeConsultViewModel
    /// </summary>
    public partial class ElemeConsultWindow : Window
    {
        public ElemeConsultWindow()
        {
            InitializeComponent();

            //业务结束(正常/超时)
            Messenger.Default.Register<object>(this, "ElmBusinessEnd", OnBusinessEnd);
            Messenger.Default.Register<object>(this, "ElmBusinessTimeout", OnBusinessEnd);

            //显示/隐藏Wait
            Messenger.Default.Register<string>(this, "ElmShowWait", ShowWait);
            Messenger.Default.Register<object>(this, "ElmHideWait", (obj) => HideWait());
        }

        /// <summary>
        /// 业务数据尚未就绪时显示等待蒙版
        /// </summary>
        public void DoNew()
        {
            ElemeConsultViewModel viewModel = DataContext as ElemeConsultViewModel;
            if (viewModel?.ElmData == null)
            {
                ShowWait("正在获取业务数据，请稍等...");
            }
        }

        private void OnBusinessEnd(object obj)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                waitMask.Visibility = Visibility.Collapsed;
                tbReason.Text = "";
                refusePannel.Visibility = Visibility.Collapsed;
                Hide();
            }));
        }

        private void ShowWait(string message)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                this.waitMask.SetMessage(message);
                this.waitMask.Visibility = Visibility.Visible;
            }));
        }

        private void HideWait()
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                this.waitMask.Visibility = Visibility.Collapsed;
            }));
        }

        private void BtnRefuse_Click(object sender, RoutedEventArgs e)
        {
            refusePannel.Visibility = Visibility.Visible;
        }

        private void BtnRefuseCancel_Click(object sender, RoutedEventArgs e)
        {
            refusePannel.Visibility = Visibility.Collapsed;
        }

        private void BtnRefuseCommit_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbReason.Text))
            {
                Messenger.Default.Send("请输入拒绝理由", "ShowNotice");
                return;
            }
            Messenger.Default.Send(tbReason.Text, "ElmReject");
            refusePannel.Visibility = Visibility.Collapsed;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // 关闭即结束业务
            (DataContext as ElemeConsultViewModel)?.CancelBusiness();
            Hide();
        }
    }
}
