/*
 * Shows a modal confirmation dialog and reports whether the user confirmed. DoModule closes any
 * dialog still visible from an earlier call, builds a new window, shows the chosen icon, hides any
 * button whose caption is null or empty, sets the prompt texts, then blocks in ShowDialog until
 * the window closes. End lets other code dismiss the current dialog through its dispatcher, which
 * makes DoModule return false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// ConfirmModuleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmModuleWindow : Window
    {
        /// <summary>
        /// Holds the most recently created dialog so DoModule and End can reach it; each DoModule
        /// call replaces it.
        /// </summary>
        static ConfirmModuleWindow instance = null;

        /// <summary>
        /// Stays false unless the confirm button is clicked, so cancel, the title bar close or End
        /// all yield false.
        /// </summary>
        bool flag = false;
        public bool Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        public ConfirmModuleWindow()
        {
            InitializeComponent();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            flag = true;
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public static bool DoModule(string text, string subText = null, ImageType imageType = ImageType.doubt, string confirmString = "确定", string cancelString = "取消")
        {
            if (null != instance && instance.IsVisible)
            {
                instance.Close();
            }

            instance = new ConfirmModuleWindow();

            // Both icons start hidden, so an imageType other than doubt or warn shows no icon.
            instance.doubtImage.Visibility = Visibility.Hidden;
            instance.warnImage.Visibility = Visibility.Hidden;

            switch (imageType)
            {
                case ImageType.doubt:
                    instance.doubtImage.Visibility = Visibility.Visible;
                    break;

                case ImageType.warn:
                    instance.warnImage.Visibility = Visibility.Visible;
                    break;
            }

            // A null or empty caption collapses that button; for example, a cancelString of ""
            // gives a confirm-only dialog.
            instance.confirmBtn.Visibility = string.IsNullOrEmpty(confirmString) ? Visibility.Collapsed : Visibility.Visible;
            instance.cancelBtn.Visibility = string.IsNullOrEmpty(cancelString) ? Visibility.Collapsed : Visibility.Visible;

            instance.confirmBtn.Content = confirmString;
            instance.cancelBtn.Content = cancelString;

            instance.promptText.Text = text;
            instance.subPromptText.Text = subText;

            ConfirmModuleWindow window = instance;
            // The local reference keeps the result tied to this window even if a nested DoModule
            // call reassigns instance while ShowDialog blocks.
            window.ShowDialog();

            return window.flag;
        }

        public static void End()
        {
            if (null != instance && instance.IsVisible)
            {
                // Queues the close on the window's own UI thread, so End can be called from
                // another thread, and it returns before the window has closed.
                instance.Dispatcher.BeginInvoke(new Action(() =>
                {
                    instance.flag = false;
                    instance.Close();
                }));                
            }
        }
    }
}
