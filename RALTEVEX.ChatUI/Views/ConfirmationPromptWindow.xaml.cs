/*
 * A reusable confirm/cancel prompt window kept as one shared instance. Callers set it up with
 * SetPromptText or SetProperty, which reset the controls through Init on the UI thread and then
 * apply text, icon, button colours and button visibility, or with ShowDialogByText, which shows it
 * modally. Button clicks go through End, which drops clicks less than one second apart and then
 * either calls EndCallBack and shrinks the window in single mode, or sets DialogResult in modal
 * mode. Showing and hiding are done by resizing between 440x220 and 1x1 through Visible and Hide.
 */
using RALTEVEX.ChatUI.ViewModel;
using System;
using System.Windows;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// 确认提示窗口
    /// </summary>
    public partial class ConfirmationPromptWindow : Window
    {


        public ConfirmationPromptWindow()
        {
            InitializeComponent();
            // Starting the timer here means End ignores any click within the first second after
            // the window is created.
            lastRefreshTime = DateTime.Now;
        }

        /// <summary>
        /// True makes End report through EndCallBack and shrink the window; false makes End set
        /// DialogResult, which ShowDialogByText relies on.
        /// </summary>
        private bool IsSingle = true;

        private static object SyncRoot = new object();

        private static ConfirmationPromptWindow instance;

        public static ConfirmationPromptWindow Instance
        {

            get
            {
                // The lock makes the null check and the creation one step, so concurrent callers
                // all get the same window.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new ConfirmationPromptWindow(), null);
                    }
                }
                return instance;
            }

        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            End(false);
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            End(true);
        }

        public Action<bool> EndCallBack;

        DateTime lastRefreshTime;
        private void End(bool result)
        {
            DateTime nowTime = DateTime.Now;
            // Clicks less than one second after the last accepted one are dropped; for example, a
            // click 0.4 s later returns early, while one 1.2 s later goes on.
            if ((nowTime - lastRefreshTime).TotalSeconds < 1)
            {
                // A negative gap means the clock went backwards; resetting the stamp stops every
                // later click from being rejected until the clock passes the old stamp plus one
                // second.
                if ((nowTime - lastRefreshTime).TotalSeconds < 0)
                {
                    lastRefreshTime = nowTime;
                }
                return;
            }
            lastRefreshTime = nowTime;
            if (IsSingle)
            {
                if (EndCallBack != null)
                {
                    EndCallBack(result);
                }
                // This calls the class's own Hide, which shrinks the window to 1x1 instead of
                // changing its Visibility.
                this.Hide();
                return;
            }

            // WPF allows DialogResult only on a window shown modally; the check limits it to a
            // loaded, visible window, and setting it closes the dialog so ShowDialog returns this
            // value.
            if (IsLoaded && Visibility == Visibility.Visible)
            {
                this.DialogResult = result;
            }

        }

        public void SetPromptText(string str)
        {
            // The callback is cleared before the UI work is queued, so a callback assigned after
            // this call returns is kept.
            EndCallBack = null;
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // On the UI thread Init runs at once, so its reset happens before the new text is
                // set.
                Init();
                this.promptText.Text = str;
                this.Visible();
            });
        }

        public bool? ShowDialogByText(string str)
        {
            // This sets the defaults directly without Init and touches the controls on the calling
            // thread, so it must be called on the UI thread; ShowDialog blocks until End sets
            // DialogResult or the window closes.
            this.doubtImage.Visibility = Visibility.Visible;
            this.warnImage.Visibility = Visibility.Hidden;
            this.cancelBtn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 153, 255));
            this.confirmBtn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(172, 161, 184));
            this.confirmBtn.Visibility = Visibility.Visible;
            this.cancelBtn.Visibility = Visibility.Visible;
            this.promptText.Text = str;
            this.Width = 440;
            this.Height = 220;
            IsSingle = false;
            return this.ShowDialog();
        }

        public void Visible()
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.Width = 440;
                this.Height = 220;
                this.Visibility = Visibility.Visible;
            });
        }

        public void SetProperty(string str, bool isBtnColorReverse = false, ImageType imageType = ImageType.doubt, bool isConfirmBtnVisible = true, bool isCanclaBtnVisible = true, bool isSingle = true)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Init();
                // The callback is cleared inside the queued UI work, so a callback survives only
                // if it is assigned after that work has run.
                EndCallBack = null;
                this.doubtImage.Visibility = Visibility.Hidden;
                this.warnImage.Visibility = Visibility.Hidden;

                // Both icons are hidden first, so any value other than doubt or warn leaves no
                // icon shown.
                switch (imageType)
                {
                    case ImageType.doubt:
                        this.doubtImage.Visibility = Visibility.Visible;
                        break;
                    case ImageType.warn:
                        this.warnImage.Visibility = Visibility.Visible;
                        break;
                }

                // Reversing swaps the colours Init set, making confirm the blue button and cancel
                // the grey one.
                if (isBtnColorReverse)
                {
                    this.cancelBtn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(172, 161, 184));
                    this.confirmBtn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 153, 255));
                }
                // Collapsed, unlike Hidden, takes the button out of layout.
                this.confirmBtn.Visibility = isConfirmBtnVisible ? Visibility.Visible : Visibility.Collapsed;
                this.cancelBtn.Visibility = isCanclaBtnVisible ? Visibility.Visible : Visibility.Collapsed;
                this.promptText.Text = str;
                IsSingle = isSingle;
            });
        }

        private void Init()
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // This restores the default look: blank text, doubt icon, blue cancel, grey
                // confirm, and both buttons visible.
                this.promptText.Text = "";
                this.doubtImage.Visibility = Visibility.Visible;
                this.warnImage.Visibility = Visibility.Hidden;
                this.cancelBtn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 153, 255));
                this.confirmBtn.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(172, 161, 184));
                this.confirmBtn.Visibility = Visibility.Visible;
                this.cancelBtn.Visibility = Visibility.Visible;
            });
        }

        public void Hide()
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Shrinking to 1x1 leaves Visibility as it was, so Visible brings the window back
                // by resizing it to 440x220.
                this.Width = 1;
                this.Height = 1;
            });
        }
    }
}
