/*
 * Confirm dialog closed with DialogResult true by its confirm button and false by cancel or by a
 * "FinallyEnd" ResultEventArgs messenger message. Registration happens in the constructor and
 * unregistration in Window_Closing, so the messenger stops calling the window once it closes.
 */
using RALTEVEX.Domain;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Windows;

namespace RALTEVEX.CommonUI.Views.PromptWnd
{
    /// <summary>
    /// PayConfirmWindow2.xaml 的交互逻辑
    /// </summary>
    public partial class PayConfirmWindow2 : Window
    {

        public PayConfirmWindow2()
        {
            InitializeComponent();

            Messenger.Default.Register<ResultEventArgs>(this, "FinallyEnd", closeByFinallyEnd);
        }
        private void closeByFinallyEnd(ResultEventArgs obj)
        {
            // Queued on the dispatcher because the sender's thread is unknown; the
            // loaded-and-visible check keeps a hidden or closed window from having DialogResult
            // set or Close called again.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (this.IsLoaded && this.IsVisible)
                {
                    DialogResult = false;
                    Close();
                }
            }));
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

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Messenger.Default.Unregister<ResultEventArgs>(this, "FinallyEnd", closeByFinallyEnd);
        }
    }
}
