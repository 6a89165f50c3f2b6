/*
 * Closes the password window when the view model reports a successful change; this window ignores
 * the account carried by the message.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.CommonUI
{
    /// <summary>
    /// ModifyPasswordWindow.xaml 的交互逻辑
    /// 修改密码窗口，数据和命令在 ModifyPasswordModel；修改成功后关闭
    /// </summary>
    public partial class ModifyPasswordWindow : Window
    {
        public ModifyPasswordWindow()
        {
            InitializeComponent();

            // ModifyPasswordModel 修改成功时发送该消息（登录窗口同时收到并回填账号）
            Messenger.Default.Register<string>(this, "Login_ModifyPasswordmMsg", (account) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
            });
            // Unregistering on close stops the messenger from calling into a window that is gone.
            this.Closed += (sender, e) => { Messenger.Default.Unregister(this); };
        }
    }
}
