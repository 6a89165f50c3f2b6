/*
 * Window that reports the stages of ending a business and hides itself at the last stages or when
 * a logout is broadcast. It subscribes to the MvvmLight Messenger under the "Logout" token when
 * constructed, reads the starting stage from BusinessDmn.Instance.endStatus when loaded, and takes
 * later stages through ShowStatus. Both handlers queue their work on the window's Dispatcher, so
 * they can be called from non-UI threads.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Log;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// WaitEndBusiMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WaitEndBusiMessage : Window
    {
        public WaitEndBusiMessage()
        {
            InitializeComponent();
            Messenger.Default.Register<RALTEVEX.Domain.ResultEventArgs>(this, "Logout", LogoutEvent);
        }
        private void LogoutEvent(RALTEVEX.Domain.ResultEventArgs state)
        {
           
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // Only a visible window is logged and hidden, so a logout while hidden does
                // nothing.
                if (this.Visibility == System.Windows.Visibility.Visible)
                {
                    PelveNo.Instance.WriteLog(" WaitEndBusiMessage 接收 LogoutEvent!");
                    loadRing.IsActive = false;
                    this.Hide();
                }
            }));
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowStatus(RALTEVEX.Domain.BusinessDmn.Instance.endStatus);
        }
        /// <summary>
        /// 展示当前状态
        /// </summary>
        /// <param name="status"></param>
        public void ShowStatus(int status)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
             {
                 // Updates that arrive while the window is hidden are dropped, not kept for later
                 // display.
                 if (this.Visibility != System.Windows.Visibility.Visible)
                     return;
                 PelveNo.Instance.WriteLog( string.Format(" WaitEndBusiMessage ShowStatus  status={0}!",status));
                 string statusStr = "";
                 // A status outside 0 to 6 leaves the text empty and, through the else branch
                 // below, keeps the ring spinning.
                 switch(status)
                 {
                     case 0:
                         statusStr = "等待结束对讲";
                         break;
                     case 1:
                         statusStr = "正在结束对讲";
                         break;
                     case 2:
                         statusStr = "正在上传药品推荐记录";
                         break;
                     case 3:
                         statusStr = "正在提交业务信息";
                         break;
                     case 4:
                         statusStr = "正在上传录音文件";
                         break;
                     case 5:
                         statusStr = "录音文件上传完成";
                         break;
                     case 6:
                         statusStr = "业务已结束";
                         break;
                 }
                 tbMessage.Text = statusStr;
                 // Stages 5 and 6 are final: the ring stops and the window hides rather than
                 // closes, so the same instance can be shown again.
                 if (status == 5 || status == 6)
                 {
                     loadRing.IsActive = false;
                     this.Hide();
                 }
                 else
                 {
                     loadRing.IsActive = true;
                 }
             })); 
        }
    }
}
