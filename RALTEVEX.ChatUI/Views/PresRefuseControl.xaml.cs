/*
 * Collects a rejection reason and broadcasts it through the MVVM Light messenger, under a token
 * chosen by the current business mode. Commit and cancel both end by hiding the control, and Reset
 * hides it and clears the text through the dispatcher.
 */
using RALTEVEX.Domain;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// PresRefuseControl.xaml 的交互逻辑
    /// </summary>
    public partial class PresRefuseControl : UserControl
    {
        public PresRefuseControl()
        {
            InitializeComponent();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        public void Reset()
        {
            // BeginInvoke only queues the work, so the control may still be visible when Reset
            // returns.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.Visibility = Visibility.Hidden;
                    if (tbReason != null)
                        tbReason.Text = "";
                })
            );
        }

        private void BtnCommit_Click(object sender, RoutedEventArgs e)
        {
            // Null or empty text sends a notice on the "ShowNotice" token and keeps the control
            // open.
            if (string.IsNullOrEmpty(tbReason?.Text))
            {
                Messenger.Default.Send("请输入拒绝理由", "ShowNotice");
                return;
            }
            else
            {
                // When neither mode matches, nothing is sent, but the control is still hidden.
                if (BusinessDmn.Instance.IsModeCBusiness())
                    Messenger.Default.Send(tbReason?.Text, "ModeCReject");
                else if(BusinessDmn.Instance.IsBravoLorBusiness())
                    Messenger.Default.Send(tbReason?.Text, "RHYaoFangReject");
            }

            this.Visibility = Visibility.Hidden;
        }
    }
}
