/*
 * Walks one account through a five-step face capture and shows progress, success or failure in the
 * window. InputFace starts the capture and a minute-based timeout, and each capture result comes
 * back through FaceOprateResultEvent, which advances ncount and picks an ActionHints entry.
 * ShowViews then redraws the hint text, percentage or error text, step animation, buttons and
 * video area from that entry. Success, a different-person error or the timeout calls
 * StopConnectionTimeOutCount, which stops the timer and the capture. The dialog closes with
 * DialogResult true only after all five steps succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RALTEVEX.ExtDpd.SDK;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.CommonUI
{
    /// <summary>
    /// FaceRegister.xaml 的交互逻辑
    /// </summary>
    public partial class FaceRegister : Window
    {
        private string account;
        private const int AllFaceImgCount = 5;
        /// <summary>
        /// Number of accepted captures, from 0 to 5; the step currently on screen is always ncount
        /// + 1.
        /// </summary>
        private int ncount;
        /// <summary>
        /// Timeout in minutes; the timer ticks once a minute and counts TimeOutCount down from this
        /// value.
        /// </summary>
        private int LimitTime = 3;
        private int TimeOutCount = 3;
        private DispatcherTimer ConnectionTimeOutTimer;

        private bool isRegisterSuccess;

        /// <summary>
        /// Keyed by step: 1 to 5 are the capture steps, 0 is success, -1 is the different-person
        /// error and -2 is the timeout. Each array holds the main hint, the secondary hint and a
        /// third value, which is percentage text for steps 0 to 5 and an error message for negative
        /// keys.
        /// </summary>
        private Dictionary<int, string[]> ActionHints;

        private string promptStr = "面部信息已录入";

        public FaceRegister()
        {
            InitializeComponent();

            GetLimitTime();
        }

        public FaceRegister(string acc)
        {
            InitializeComponent();

            account = acc;

            GetLimitTime();
        }

        /// <summary>
        /// Reads FaceInputLimitTime from configuration and accepts it only if it is an integer from
        /// 1 to 10. Anything else, including a read exception, leaves the default of 3; for example
        /// "15" gives 3.
        /// </summary>
        private void GetLimitTime()
        {
            LimitTime = 3;
            try
            {
                string strTime = FunctionConfigHelper.GetValue("FaceInputLimitTime");
                int limit;
                if (!string.IsNullOrEmpty(strTime) && int.TryParse(strTime, out limit) && limit > 0 && limit <= 10)
                {
                    LimitTime = limit;
                }
            }
            catch (Exception)
            {
            }

            // The countdown starts from the limit, so a limit of 3 fails on the third one-minute
            // tick.
            TimeOutCount = LimitTime;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ncount = 0;
            ActionHints = new Dictionary<int, string[]>();
            ActionHints.Add(1, new string[] { "请将面部正对摄像头", "正脸面对", "0" });
            ActionHints.Add(2, new string[] { "请左右轻微摇头", "左右轻微摇头", "20" });
            ActionHints.Add(3, new string[] { "请上下轻微点头", "上下点头", "40" });
            ActionHints.Add(4, new string[] { "请张嘴", "张嘴", "60" });
            ActionHints.Add(5, new string[] { "请眨眼", "眨眼", "80" });
            ActionHints.Add(0, new string[] { "录入成功", "谢谢配合", "100" });
            ActionHints.Add(-1, new string[] { "录入错误", "请按提示录入哦", "非同一人采集面部" });
            // The timeout hint uses LimitTime as read in the constructor, so it names the
            // configured number of minutes.
            ActionHints.Add(-2, new string[] { "录入错误", string.Format("请在{0}分钟内完成", LimitTime), "由于您操作超时，面部录入失败" });

            // Starts capture into the remote host and subscribes to results. The timeout timer and
            // StartGatherToServer run only in InputFace, after the start or re-enter button is
            // clicked.
            if (!string.IsNullOrEmpty(account))
            {
                FTFaceImp.StartFaceGather(remote.Handle, account);
                FTFaceImp.faceOprateResult += FaceOprateResultEvent;
            }
            else
            {
                Messenger.Default.Send("账号不能为空", "ShowError");
            }
        }

        /// <summary>
        /// Detaches the result handler and stops the timer and capture, so results stop reaching a
        /// closed window.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            FTFaceImp.faceOprateResult -= FaceOprateResultEvent;
            FTFaceImp.faceOprateResult -= FaceOprateResultEvent;
            StopConnectionTimeOutCount();
        }

        /// <summary>
        /// Only operation type 1 is handled; results of other types are ignored. The success branch
        /// marshals onto the UI thread itself. The failure branches call ShowViews directly, which
        /// is fine because every Show helper uses Dispatcher.Invoke.
        /// </summary>
        private void FaceOprateResultEvent(int opType, bool result, string strErr)
        {
            if (opType == 1)
            {

                if (result)
                {
                    // Each successful capture moves to the next step. With ncount = 2 the window
                    // shows step 3's hints and "40".
                    ncount++;
                    Dispatcher.Invoke(() =>
                    {
                        int next = ncount + 1;
                        if (ncount >= 1 && ncount <= 4)
                        {
                            // Runs for ncount 1 to 4. ActionHints[next][2] already equals ncount *
                            // 20, so the percentage assignment after this block writes the same
                            // value.
                            ShowViews(null, ActionHints[next][0], ActionHints[next][1], ActionHints[next][2], next);
                        }
                        else if (ncount >= 5)
                        {
                            StopConnectionTimeOutCount();
                            isRegisterSuccess = true;
                            ShowViews(true, ActionHints[0][0], ActionHints[0][1], ActionHints[0][2], 0);
                            // Returning here keeps the "100" set by ShowViews instead of letting
                            // the ncount * 20 line below overwrite it.
                            return;
                        }

                        percentage.Text = (ncount * 20).ToString();
                    });
                }
                else
                {
                    // Error strings from FTFaceImp are compared exactly, and any other message is
                    // ignored with nothing changed on screen.
                    if (strErr == "不是同一人")
                    {
                        StopConnectionTimeOutCount();
                        // A different person ends the attempt: the timer and capture are stopped,
                        // and re-enter becomes the only way forward.
                        ShowViews(false, ActionHints[-1][0], ActionHints[-1][1], ActionHints[-1][2], -1);
                    }
                    else if (strErr == "未检测到脸部")
                    {
                        // The main line reverts to the "face the camera" hint, but the secondary
                        // hint, percentage and animation stay on the current step. With ncount = 2
                        // it shows step 3's secondary hint and "40".
                        ShowViews(null, ActionHints[1][0], ActionHints[ncount + 1][1], (ncount * 20).ToString(), ncount + 1);
                    }
                    else if (strErr == "太相似")
                    {
                        // The capture was rejected without counting, so the current step's hints
                        // are shown again and ncount stays the same.
                        int next = ncount + 1;
                        ShowViews(null, ActionHints[next][0], ActionHints[next][1], ActionHints[next][2], next);
                    }
                }
            }
        }

        private void StartConnectionTimeOutCount()
        {
            // The timer is created once and reused. Later calls only restart it, so the Tick
            // handler is never attached twice.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConnectionTimeOutTimer == null)
                {
                    ConnectionTimeOutTimer = new DispatcherTimer();
                    ConnectionTimeOutTimer.Interval = TimeSpan.FromSeconds(60);
                    ConnectionTimeOutTimer.Tick += (s, e) =>
                    {
                        TimeOutCount--;
                        // When the count reaches zero the attempt fails with the -2 entry.
                        // Stopping resets TimeOutCount, so a later attempt starts a full countdown
                        // again.
                        if (TimeOutCount <= 0)
                        {
                            StopConnectionTimeOutCount();
                            ShowViews(false, ActionHints[-2][0], ActionHints[-2][1], ActionHints[-2][2], -2);
                        }
                    };
                }
                ConnectionTimeOutTimer?.Start();
            }));
        }

        private void StopConnectionTimeOutCount()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ConnectionTimeOutTimer?.Stop();
                // FTFaceImp.Stop runs on a thread-pool thread so the UI thread is not held while
                // capture stops.
                System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                {
                    FTFaceImp.Stop();
                });
                TimeOutCount = LimitTime;
            }));
        }

        /// <summary>
        /// gifIndex selects the view state: positive values are capture steps, 0 is success and
        /// negative values are failures. result true means success, false means failure and null
        /// means in progress.
        /// </summary>
        private void ShowViews(bool? result, string action1Hints, string action2Hints, string error = null, int gifIndex = 1)
        {
            ShowActionHints(result, action1Hints, action2Hints);
            ShowPercentProgress(result, error, gifIndex);
            ShowGif(gifIndex);
            ShowButton(gifIndex);
            ShowVideo(gifIndex);
        }

        private void ShowActionHints(bool? result, string action1Hints, string action2Hints)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    actionHints.Text = action1Hints;
                    actionHints2.Text = action2Hints;

                    // Only a success gives the green background. In-progress and failure both use
                    // the red one.
                    if (result == true)
                    {
                        border.Background = new SolidColorBrush(Color.FromRgb(74, 216, 102));
                    }
                    else
                    {
                        border.Background = new SolidColorBrush(Color.FromRgb(255, 68, 93));
                    }
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("FaceRegister.xaml.cs ShowActionHints", ex);
                }
            });
        }

        private void ShowPercentProgress(bool? result, string text, int gifIndex)
        {
            Dispatcher.Invoke(() =>
            {
                percentProgress.Visibility = Visibility.Hidden;
                errorPrompt.Visibility = Visibility.Hidden;
                // The percentage shows for null and true results. On failure the third ActionHints
                // value is shown as error text instead, unless gifIndex is 1.
                if (result != false)
                {
                    percentage.Text = text;
                    percentProgress.Visibility = Visibility.Visible;
                }
                else
                {
                    if (gifIndex != 1)
                    {
                        errorPrompt.Text = text;
                        errorPrompt.Visibility = Visibility.Visible;
                    }
                }
            });
        }

        private void ShowGif(int result)
        {
            Dispatcher.Invoke(() =>
            {
                gifFailure.Visibility = Visibility.Hidden;
                gifSuccess.Visibility = Visibility.Hidden;
                gif1.Visibility = Visibility.Hidden;
                gif2.Visibility = Visibility.Hidden;
                gif3.Visibility = Visibility.Hidden;
                gif4.Visibility = Visibility.Hidden;
                gif5.Visibility = Visibility.Hidden;

                // All animations are hidden first, so at most one is visible. An index outside
                // -∞..5, such as 6, leaves none showing.
                if (result < 0)
                {
                    gifFailure.Visibility = Visibility.Visible;
                }
                else if (result == 0)
                {
                    gifSuccess.Visibility = Visibility.Visible;
                }
                else if (result == 1)
                {
                    gif1.Visibility = Visibility.Visible;
                }
                else if (result == 2)
                {
                    gif2.Visibility = Visibility.Visible;
                }
                else if (result == 3)
                {
                    gif3.Visibility = Visibility.Visible;
                }
                else if (result == 4)
                {
                    gif4.Visibility = Visibility.Visible;
                }
                else if (result == 5)
                {
                    gif5.Visibility = Visibility.Visible;
                }
            });
        }

        private void ShowButton(int gifIndex)
        {
            Dispatcher.Invoke(() =>
            {
                reInputBtn.Visibility = Visibility.Hidden;
                completeBtn.Visibility = Visibility.Hidden;
                prompt.Visibility = Visibility.Hidden;

                // Negative indexes offer re-enter, 0 offers complete, and every capture step shows
                // the in-progress prompt.
                if (gifIndex < 0)
                {
                    //录入失败 显示button 重新录入
                    reInputBtn.Visibility = Visibility.Visible;
                }
                else if (gifIndex == 0)
                {
                    //录入成功 显示button 完成
                    completeBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    //正在处理
                    prompt.Visibility = Visibility.Visible;
                }
            });
        }

        private void ShowVideo(int result)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // Live video is shown during capture steps. On success it is replaced by a
                    // still image, and on failure by the default silhouette.
                    if (result > 0)
                    {
                        winRemote.Visibility = Visibility.Visible;
                    }
                    else if (result == 0)
                    {
                        winRemote.Visibility = Visibility.Hidden;
                        string basePath = AppDirectory.GetBaseDir(true);
                        if (!string.IsNullOrEmpty(basePath))
                        {
                            DirectoryInfo TheFolder = new DirectoryInfo(basePath + @"FacePics\");
                            FileInfo[] allfiles = TheFolder.GetFiles();
                            FileInfo oldestfile = null;
                            // The loop keeps the file with the latest LastWriteTime, so the still
                            // shown on success is the most recently written image in FacePics.
                            if (allfiles != null && allfiles.Count() > 0)
                            {
                                oldestfile = allfiles[0];
                                foreach (var file in allfiles)
                                {
                                    if (DateTime.Compare(oldestfile.LastWriteTime, file.LastWriteTime) < 0)
                                    {
                                        oldestfile = file;
                                    }
                                }
                            }

                            if (oldestfile != null)
                            {
                                var image = new BitmapImage();

                                using (FileStream fileStream = oldestfile.OpenRead())
                                {
                                    // The bytes are copied into a MemoryStream so the image does
                                    // not depend on the file stream, which the using block closes.
                                    byte[] bytes = new byte[fileStream.Length];
                                    fileStream.Read(bytes, 0, bytes.Length);
                                    MemoryStream ms = new MemoryStream(bytes);

                                    image.BeginInit();
                                    image.StreamSource = ms;
                                    image.EndInit();

                                    defaultVidoeImage.Source = image;
                                }
                            }
                            else
                            {
                                // If FacePics has no files the silhouette is shown. A missing
                                // folder throws in GetFiles, and the empty catch below swallows
                                // it, leaving the previous image.
                                defaultVidoeImage.Source = new BitmapImage(new Uri("pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/Login/HeadSilhouette2.png", UriKind.RelativeOrAbsolute));
                            }
                        }
                        else
                        {
                            defaultVidoeImage.Source = new BitmapImage(new Uri("pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/Login/HeadSilhouette2.png", UriKind.RelativeOrAbsolute));
                        }
                    }
                    else
                    {
                        winRemote.Visibility = Visibility.Hidden;
                        defaultVidoeImage.Source = new BitmapImage(new Uri("pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/Login/HeadSilhouette2.png", UriKind.RelativeOrAbsolute));
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Resets the count and success flag and shows step 1, then starts the timeout and capture.
        /// This serves both the first start and every re-entry after a failure.
        /// </summary>
        private void InputFace()
        {
            isRegisterSuccess = false;
            ncount = 0;
            ShowViews(null, ActionHints[1][0], ActionHints[1][1], ActionHints[1][2], 1);

            if (!string.IsNullOrEmpty(account))
            {
                StartConnectionTimeOutCount();

                // StartFaceGather is called again here even though Window_Loaded already called
                // it, so each attempt starts capture afresh before the gathered data is sent on.
                FTFaceImp.StartFaceGather(remote.Handle, account);
                FTFaceImp.StartGatherToServer();
            }
            else
            {
                Messenger.Default.Send("账号不能为空", "ShowError");
            }
        }

        private void reInputBtn_Click(object sender, RoutedEventArgs e)
        {
            InputFace();
        }

        private void completeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog with a true result. This button is visible
            // only after all five steps succeed.
            this.DialogResult = true;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing early reports whether enrollment had already succeeded, so the caller gets
            // false for an unfinished or failed attempt.
            this.DialogResult = isRegisterSuccess;
        }

        private void minBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void stratInputBtn_Click(object sender, RoutedEventArgs e)
        {
            // The start button is hidden after first use; later attempts go through the re-enter
            // button.
            startInputBtn.Visibility = Visibility.Hidden;
            InputFace();
        }
    }
}
