/*
 * Shows a topmost upload or download progress prompt driven by MvvmLight messenger tokens and by
 * the shared BusinessDmn.Instance.endStatus. LoadVideoPrompt fills the bound VideoPromptMode,
 * shows the window and starts a one-second polling timer; EndBusinessStatus updates the text and,
 * for state 4, starts a thread-pool loop of estimated percentages. Finishing paths set
 * isUploadFinish and signal rateResetEvent so that loop stops early.
 */
using RALTEVEX.Domain;
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Threading;

namespace RALTEVEX.CommonUI.Views.PromptWnd
{
    /// <summary>
    /// VideoPromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPromptWindow : Window
    {
        /// <summary>
        /// DataContext for every shown text, image and percentage; one instance is reused across
        /// shows.
        /// </summary>
        private VideoPromptMode promptMode = new VideoPromptMode();
        /// <summary>
        /// Set releases the progress loop's timed WaitOne at once; nothing in this class resets it,
        /// so after the first Set every later wait returns immediately.
        /// </summary>
        private System.Threading.ManualResetEvent rateResetEvent = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Written on the UI and sender threads and read by the pool loop; LoadVideoPrompt clears
        /// it for each show.
        /// </summary>
        private bool isUploadFinish = false;

        public VideoPromptWindow()
        {
            InitializeComponent();
            this.DataContext = promptMode;

            watchTimer.Interval = new TimeSpan(0,0,1);
            watchTimer.Tick += WatchTimerFunc;

            // Only messages sent with these exact tokens arrive; Disconnect and FinallyEnd both
            // end up in OnFinishPrompt.
            Messenger.Default.Register<int>(this, "LoadVideoPrompt", LoadVideoPrompt);
            Messenger.Default.Register<object>(this, "HideVideoPrompt", HideVideoPrompt);
            Messenger.Default.Register<object>(this, "EndBusinessStatus", EndBusinessStatus);
            Messenger.Default.Register<ResultEventArgs>(this, "Logout", LogoutEvent);

            Messenger.Default.Register<object>(this, "Disconnect", OnFinishPrompt);

            Messenger.Default.Register<object>(this, "FinallyEnd", OnFinishPrompt);
        }

        private System.Windows.Threading.DispatcherTimer watchTimer = new System.Windows.Threading.DispatcherTimer();

        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try
            {
                // Polling hides the prompt once endStatus reaches 5 or 6 even without an
                // EndBusinessStatus message; HideVideoPrompt also stops this timer, so polling
                // ends after the first match.
                if (BusinessDmn.Instance.endStatus == 5 || BusinessDmn.Instance.endStatus == 6)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        HideVideoPrompt(null);
                    }));
                }
            }
            catch (Exception ex)
            {
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 直接发送一个信号，表示上传已完成
        /// </summary>
        /// <param name="obj"></param>
        public void OnFinishPrompt(object obj)
        {
            // Acts only while visible; a message arriving when the prompt is hidden changes
            // nothing, not even isUploadFinish.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.Visibility == Visibility.Visible)
                {
                    isUploadFinish = true;
                    rateResetEvent.Set();
                    promptMode.Rate = "100";
                    Hide();
                }
            }));
        }

        /// <summary>
        /// 如果是结束业务退出成功后的上传才需要绑定网络断开事件
        /// </summary>
        /// <param name="state"></param>
        private void LogoutEvent( ResultEventArgs state)
        {
            if (!isUploadFinish)//上传已经结束的话就没必要接收了吧
            {
                PelveNo.Instance.WriteLog(" VideoPromptWindow 接收 LogoutEvent!", PelveNoTypeEnum.None);
                // Runs on the sender's thread and never hides the window: it only ends the
                // progress loop, leaving the prompt shown.
                isUploadFinish = true;
                rateResetEvent.Set();
            }
        }

        private void EndBusinessStatus(object state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.Visibility != Visibility.Visible)
                    return;
                PelveNo.Instance.WriteLog(string.Format("VideoPromptWindow EndBusinessStatus state={0}!", state), PelveNoTypeEnum.None);
                // The payload must be a boxed int; any other type makes this unboxing throw.
                int iState = (int)state;
                promptMode.MainInfo = GetStringByStatus(iState);

                // Only state 4 shows the percentage grid; states 0 to 3 only change the text, and
                // values outside 0 to 6 blank it.
                if (iState == 4)
                {
                    promptMode.RateGridVisible = Visibility.Visible;

                    // Up to nine steps, each waiting 1000 to 4999 ms. Step i posts a random value
                    // from i*10 to i*10+9, e.g. i=3 gives 30 to 39, so the estimate tops out at 89
                    // and only a finishing path shows 100.
                    System.Threading.ThreadPool.QueueUserWorkItem(obj =>
                    {
                        System.Random rd = new System.Random();
                        for (int i = 0; i < 9; i++)
                        {
                            rateResetEvent.WaitOne(rd.Next(1000, 5000));
                            if (isUploadFinish)
                            {
                                promptMode.Rate = "100";
                                isUploadFinish = false;
                                break;
                            }

                            // The dispatcher runs the lambda later, after i may have moved on;
                            // without this copy step 0 could post a value from a later range such
                            // as 90 to 99.
                            int rdLocal = i;
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                int rate = new Random().Next(rdLocal * 10, (rdLocal + 1) * 10);

                                promptMode.Rate = rate.ToString();
                            }));
                        }
                    });
                }
                else if (iState == 5)
                {
                    isUploadFinish = true;
                    rateResetEvent.Set();
                    promptMode.Rate = "100";
                    Hide();
                }
                else if (iState == 6)
                {
                    // Hides without marking the upload finished, so a running progress loop keeps
                    // posting until its nine steps end.
                    Hide();
                }
            }));
        }

        /// <summary>
        /// Statuses 0 to 6 map to the shown status text; any other value yields an empty string.
        /// </summary>
        private string GetStringByStatus(int iState)
        {
            string result = "";
            switch (iState)
            {
                case 0:
                    {
                        result = "等待结束对讲";
                        break;
                    }
                case 1:
                    {
                        result = "正在结束对讲";
                        break;
                    }
                case 2:
                    {
                        result = "正在上传药品推荐记录";
                        break;
                    }
                case 3:
                    {
                        result = "正在提交业务信息";
                        break;
                    }
                case 4:
                    {
                        result = "正在上传咨询录音，请稍等...";
                        break;
                    }
                case 5:
                    {
                        result = "录音文件上传完成";
                        break;
                    }
                case 6:
                    {
                        result = "业务已结束";
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// 显示下载还是上传
        /// </summary>
        /// <param name="wndType"></param>
        private void LoadVideoPrompt(int wndType)
        {
            PelveNo.Instance.WriteLog(string.Format("LoadVideoPrompt BusinessDmn.Instance.endStatus:{0}", BusinessDmn.Instance.endStatus), PelveNoTypeEnum.None);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // 0 selects upload mode with text from the current endStatus; any other value
                // selects download mode.
                if (wndType == 0)
                {
                    promptMode.ImageSrc = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Common/上传.png";
                    promptMode.RateBeforeLable = "已上传";
                    promptMode.MainInfo = GetStringByStatus(BusinessDmn.Instance.endStatus);
                }
                else
                {
                    promptMode.ImageSrc = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Common/下载.png";
                    promptMode.MainInfo = "正在下载咨询录像录音，请稍等...";
                    promptMode.RateBeforeLable = "已下载";
                }
                // Reset on every show so a finish from the previous prompt cannot end the next
                // progress loop at its first check.
                isUploadFinish = false;
                promptMode.SubInfo = "业务结束后，系统会自动存储咨询录音。";
                promptMode.Rate = "0";
                promptMode.RateGridVisible = Visibility.Hidden;

                this.Topmost = true;
                this.Show();

                watchTimer.Start();

            }));
        }

        private void HideVideoPrompt(object obj)
        {
            PelveNo.Instance.WriteLog(string.Format("HideVideoPrompt BusinessDmn.Instance.endStatus:{0}",
                BusinessDmn.Instance.endStatus), PelveNoTypeEnum.None);

            // Ends polling; LoadVideoPrompt restarts the timer on the next show.
            watchTimer.Stop();

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Hide();
            }));
        }
    }
}
