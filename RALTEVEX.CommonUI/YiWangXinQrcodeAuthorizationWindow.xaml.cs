/*
 * Closes the authorization window once the success message arrives; the close is queued on the
 * window's dispatcher, so it runs on the UI thread whichever thread sends the message.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.CommonUI
{
    /// <summary>
    /// YiWangXinQrcodeAuthorizationWindow.xaml 的交互逻辑
    /// 医网信自动签名授权二维码窗口，数据和命令在 YiWangXinQrcodeAuthorizationViewModel；授权成功后关闭
    /// </summary>
    public partial class YiWangXinQrcodeAuthorizationWindow : Window
    {
        public YiWangXinQrcodeAuthorizationWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<object>(this, "YiWangXinAuthorizationSuccess", (obj) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
            });
            // Drops the registration once the window has closed.
            this.Closed += (sender, e) => { Messenger.Default.Unregister(this); };
        }
    }
}
