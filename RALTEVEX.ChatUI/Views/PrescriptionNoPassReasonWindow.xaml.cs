/*
 * Hosts the dialog where a no-pass reason is picked in two levels. Each selection is forwarded to
 * a view model command, and the outcome arrives through MvvmLight default messenger messages
 * rather than direct calls. A success message stores the chosen node's Reason in the public reason
 * field and closes the dialog with a true result. Cancel closes it without setting a result.
 */
using RALTEVEX.ChatUI.Models;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// PrescriptionNoPassReasonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrescriptionNoPassReasonWindow : Window
    {
        public Action<PrescriptionNoPassNode> SubmitReasonCallBack;

        public String reason;

        public PrescriptionNoPassReasonWindow()
        {
            InitializeComponent();
            // Handlers are keyed by token, so only messages sent with exactly these token strings
            // reach this window.
            Messenger.Default.Register<PrescriptionNoPassNode>(this, "ChooseNoPassReasonSuccess", OnSubmit);

            Messenger.Default.Register<string>(this, "ChooseNoPassReasonError", OnError);
        }

        private void OnSubmit(PrescriptionNoPassNode node)
        {
            try
            {
                if (node != null)
                {
                    reason = node.Reason;
                }

                if (this.IsVisible)
                {
                    // Setting DialogResult closes the window. It throws if the window was not
                    // opened with ShowDialog, and the catch below logs that.
                    this.DialogResult = true;
                }
                else{
                    PelveNo.Instance.WriteLog("PrescriptionNoPassReasonWindow IsVisible = false");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("PrescriptionNoPassReasonWindow OnSubmit", ex);
            }
        }

        private void OnError(string node)
        {
            // Invoke makes the notice go out on the window's UI thread, whichever thread delivered
            // the error message.
            this.Dispatcher.Invoke(delegate
            {
                Messenger.Default.Send("不在业务中,不能推荐药品", "ShowNotice");
                return;
            });
        }

        private void FirstLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 选一级原因后二级列表换成它的子原因
            (DataContext as ViewModels.NoPassReasonViewModel)?.SelectCommand.Execute(firstLevel.SelectedItem as PrescriptionNoPassNode);
        }

        private void SecondLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ViewModels.NoPassReasonViewModel)?.RemarksSelectCommand.Execute((secondLevel.SelectedItem as PrescriptionNoPassNode)?.Reason);
        }

        private void CancleBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
