/*
 * A single prompt window, reached through Instance, shows a one- or two-line message and reports
 * confirmation through EndCallBack before hiding itself. SetPromptText clears the callback, so
 * callers must assign EndCallBack after calling it.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// Interaction logic for ConfirmationErrPromptWindow.xaml
    /// </summary>
    public partial class ConfirmationErrPromptWindow : Window
    {
        private static ConfirmationErrPromptWindow instance;

        /// <summary>
        /// Created lazily under the lock on first access; CompareExchange stores the new window
        /// only while the field is still null.
        /// </summary>
        public static ConfirmationErrPromptWindow Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                        System.Threading.Interlocked.CompareExchange(ref instance, new ConfirmationErrPromptWindow(), null);
                }
                return instance;
            }
        }

        private static object SyncRoot = new object();

        public ConfirmationErrPromptWindow()
        {
            InitializeComponent();
            // Starting the debounce clock at construction means End is ignored during the window's
            // first second.
            this.lastRefreshTime = DateTime.Now;
        }

        public Action<bool> EndCallBack;

        private DateTime lastRefreshTime;
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.End(true);
        }

        public void End(bool result)
        {
            DateTime now = DateTime.Now;//防抖动双击问题
            // Example: a call 0.4 s after the previous one returns without calling back. A
            // negative gap means the clock moved backwards, so the timestamp is reset to now.
            if ((now - this.lastRefreshTime).TotalSeconds < 1)
            {
                if ((now - this.lastRefreshTime).TotalSeconds < 0)
                {
                    this.lastRefreshTime = now;
                }
                return;
            }
            this.lastRefreshTime = now;//防抖动双击问题
            if (EndCallBack != null)
            {
                EndCallBack(result);
            }
            this.Hide();
        }

        public void SetPromptText(string str, string strLevel2 = "")
        {
            EndCallBack = null;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Init();
                promptText.Text = str;
                prompt2LevelText.Text = strLevel2;
                this.Visibility = Visibility.Visible;
            }));
        }

        private void Init()
        {
            promptText.Text = "";
            prompt2LevelText.Text = "";
        }
    }
}
