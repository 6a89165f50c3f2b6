/*
 * Shows one paper prescription image at a time for review, lets the reviewer rotate, zoom and pan
 * it, and records an approve or reject decision. The current item arrives through the MvvmLight
 * "CurrentPicPresChange" message, and its URL is loaded into a BitmapImage with up to three
 * reloads when the download fails. Approving or rejecting first runs the verification dialogs
 * picked by the doctor's login type or the AuthNeedFinger setting. It then saves the shown image
 * as a PNG and sends it with the decision through an asynchronous command. The reply updates the
 * item's state and image and requests an all-handled check, and closing only hides the window.
 */
using RALTEVEX.ChatUI.Models;
using RALTEVEX.CommonUI.ViewModels;
using RALTEVEX.CommonUI.Views;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommonServiceLocator;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// PicturePresenceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PicturePresWindow : Window
    {
        /// <summary>
        /// Last pointer position in imgRoot coordinates during a pan; it is reset after every move,
        /// so each move adds only the change since the previous one.
        /// </summary>
        Point dragStart;
        /// <summary>
        /// Set by the PicAllHandled message; when true, closing skips the confirmation, and
        /// BtnClose_Click resets it for the next batch.
        /// </summary>
        bool isAllHandled = false;
        /// <summary>
        /// Bitmap most recently started; both download handlers read this field, so a newer
        /// ShowCurrentImage call replaces what they assign.
        /// </summary>
        BitmapImage bi;
        /// <summary>
        /// Prescription now displayed; the approve and reject requests and the retry URLs are all
        /// built from it.
        /// </summary>
        PicPresInfo current;
        /// <summary>
        /// A value of 1 forces fingerprint verification for login types other than the three face
        /// and fingerprint ones; it stays 0 if the setting is missing or not numeric, because the
        /// constructor swallows the conversion error.
        /// </summary>
        int needFinger = 0;
        int tryCount = 0;//图片加载重试次数
        /// <summary>
        /// The command name used to save a review result; the PC paper-no-video mode uses a
        /// separate command.
        /// </summary>
        public string AuthPicPresCmdName
        {
            get
            {
                string cmd = "";
                if (BusinessDmn.Instance.IsPCPaperNoVideoPres())
                {
                    cmd = "PCAuthPicPres";
                }
                else
                {
                    cmd = "AuthPicPres";
                }
                return cmd;
            }
        }

        FaceVeryfyWindow faceVeryfyWindow;
        private FingerAuthWindow fingerAuthWindow;

        public PicturePresWindow()
        {
            InitializeComponent();
            // Registration happens in the constructor, so an item sent while the window is still
            // hidden is captured in current.
            Messenger.Default.Register<PicPresInfo>(this, "CurrentPicPresChange", OnCurrentPicPresChange);
            Messenger.Default.Register<bool>(this, "PicAllHandled", OnPicAllHandled);
            try
            {
                needFinger = Convert.ToInt32(Common.Tools.ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AuthNeedFinger"));
            }
            catch (Exception ex)
            { }
        }

        void OnCurrentPicPresChange(PicPresInfo pres)
        {
            try
            {
                current = pres;
                string url = "";
                // A pending item shows its original image, while an item already reviewed shows
                // the modified image returned for it. Any exception here, for example a null item,
                // is swallowed and the previous image stays.
                if (current.AuthState == (int)RecipeBase.AuthStateEnum.WaitAuth)
                {
                    url = pres.PresUrl;
                }
                else
                {
                    url = pres.ModityPresUrl;
                }
                PelveNo.Instance.WriteLog(string.Format("OnCurrentPicPresChange ShowCurrentImage PresUrl:{0}", url));
                ShowCurrentImage(url);
            }
            catch (Exception ex)
            {
            }
        }

        void OnPicAllHandled(bool allHandled)
        {
            isAllHandled = allHandled;
            if (allHandled)
            {
                // Goes through the normal close path; because isAllHandled is now true, no
                // confirmation is shown.
                BtnClose_Click(this, null);
            }
        }

        void ShowCurrentImage(string url)
        {
            // An empty URL leaves the current image and loading state untouched.
            if (string.IsNullOrEmpty(url))
                return;
            // Dispatcher.Invoke lets this run from message and download callbacks; the bitmap and
            // image controls are created and changed on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                img.Visibility = Visibility.Hidden;
                loadRing.IsActive = true;
                bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(url);

                // Handlers are attached before EndInit so events raised by the download that
                // EndInit starts are not missed.
                bi.DownloadCompleted += bi_DownloadCompleted;
                bi.DownloadFailed += Bi_DownloadFailed;
                bi.EndInit();

                // When EndInit leaves nothing downloading, DownloadCompleted is not relied on and
                // the display is set up here directly; otherwise bi_DownloadCompleted does the
                // same steps later.
                if (!bi.IsDownloading)
                {
                    // The image is fitted to its container, and pan, zoom and rotation are reset,
                    // so each new prescription starts upright at scale 1.
                    img.Width = imgRoot.ActualWidth;
                    img.Height = imgRoot.ActualHeight;
                    img.Source = bi;

                    translate.X = 0;
                    translate.Y = 0;
                    transform.ScaleX = 1;
                    transform.ScaleY = 1;
                    rotate.Angle = 0;

                    img.Visibility = Visibility.Visible;
                    loadRing.IsActive = false;
                }
            });
        }


        /// <summary>
        /// Retries only while the window is visible and tryCount is below 3. With counts 0, 1 and 2
        /// it reloads and increments, so one load plus three reloads are tried; the next failure
        /// resets the count to 0 and stops.
        /// </summary>
        private void Bi_DownloadFailed(object sender, ExceptionEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (this.Visibility == Visibility.Visible && tryCount < 3)
                {
                    string url = "";
                    // The URL is rebuilt from current, not taken from the failed bitmap, using the
                    // same rule as OnCurrentPicPresChange.
                    if (current.AuthState == (int)RecipeBase.AuthStateEnum.WaitAuth)
                    {
                        url = current.PresUrl;
                    }
                    else
                    {
                        url = current.ModityPresUrl;
                    }
                    PelveNo.Instance.WriteLog(string.Format("纸质处方审核 Bi_DownloadFailed，重新加载第{0}次, PresUrl:{1}", tryCount + 1, url));
                    this.ShowCurrentImage(url);
                    tryCount++;
                }
                else
                {
                    tryCount = 0;
                }
            });
        }

        void bi_DownloadCompleted(object sender, EventArgs e)
        {
            // Runs for downloads that finish after EndInit and repeats the immediate branch of
            // ShowCurrentImage.
            img.Width = imgRoot.ActualWidth;
            img.Height = imgRoot.ActualHeight;
            img.Source = bi;

            translate.X = 0;
            translate.Y = 0;
            transform.ScaleX = 1;
            transform.ScaleY = 1;
            rotate.Angle = 0;

            img.Visibility = Visibility.Visible;
            loadRing.IsActive = false;
        }

        void GirdRotate_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The hovered grid's Tag picks which rotate button border to highlight; any other
                // tag changes nothing, and errors are swallowed.
                var type = (sender as Grid)?.Tag as String;
                Border bd = null;
                if (type == "LeftRotate")
                {
                    bd = LeftRotateBd;

                }
                else if (type == "RightRotate")
                {
                    bd = RightRotateBd;
                }
                if (bd != null)
                {
                    var converter = new System.Windows.Media.BrushConverter();
                    bd.Background = (System.Windows.Media.Brush)converter.ConvertFromString("#dbdddf");
                }
            }
            catch { }

        }

        void GirdRotate_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Restores the resting background that GirdRotate_MouseEnter replaced with the
                // hover color.
                var type = (sender as Grid)?.Tag as String;
                Border bd = null;
                if (type == "LeftRotate")
                {
                    bd = LeftRotateBd;

                }
                else if (type == "RightRotate")
                {
                    bd = RightRotateBd;
                }
                if (bd != null)
                {
                    var converter = new System.Windows.Media.BrushConverter();
                    bd.Background = (System.Windows.Media.Brush)converter.ConvertFromString("#ebedef");
                }
            }
            catch
            {

            }
        }

        private void GirdLeftRotate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Each click turns 90 degrees the other way; reaching -360 wraps to 0, so left turns
            // alone stay within 0 to -270.
            rotate.Angle -= 90;
            if (rotate.Angle == -360)
            {
                rotate.Angle = 0;
            }
        }

        private void GirdRightRotate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

            rotate.Angle += 90;
            // Angles stay in 0..270 when rotating right; mixing left and right turns can give
            // negative values, which the drag code matches with their positive equivalents.
            if (rotate.Angle == 360)
            {
                rotate.Angle = 0;
            }
        }



        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the press from reaching parent elements. The pan
            // start is recorded only when the image is scaled away from 1.
            e.Handled = true;
            //ScaleX = 1,ScaleY = 1  初始大小比率，
            if (transform.ScaleX != 1 && transform.ScaleY != 1)
            {
                dragStart = e.GetPosition(imgRoot);
            }
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // Panning is allowed only while zoomed in past scale 1.
            if (transform.ScaleX <= 1 || transform.ScaleY <= 1)
            {
                return;
            }
            var dragEnd = e.GetPosition(imgRoot);

            // Each angle case maps the screen movement onto the translate axes and divides by the
            // scale so the image follows the pointer. Example at 90 degrees and scale 2: dragging
            // 30 px right leaves X unchanged and subtracts 15 from translate.Y.
            if (rotate.Angle == 0 || rotate.Angle == 360)
            {
                translate.X += (dragEnd.X - dragStart.X) / transform.ScaleX;
                translate.Y += (dragEnd.Y - dragStart.Y) / transform.ScaleY;
            }

            if (rotate.Angle == 90 || rotate.Angle == -270)
            {
                translate.X += (dragEnd.Y - dragStart.Y) / transform.ScaleY;
                translate.Y += -(dragEnd.X - dragStart.X) / transform.ScaleX;
            }

            if (rotate.Angle == 180 || rotate.Angle == -180)
            {
                translate.X += -(dragEnd.X - dragStart.X) / transform.ScaleX;
                translate.Y += -(dragEnd.Y - dragStart.Y) / transform.ScaleY;
            }

            if (rotate.Angle == 270 || rotate.Angle == -90)
            {
                translate.X += -(dragEnd.Y - dragStart.Y) / transform.ScaleY;
                translate.Y += (dragEnd.X - dragStart.X) / transform.ScaleX;
            }

            // The next move is measured from here, so the same movement is not added twice.
            dragStart = dragEnd;
        }

        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {

            var start = e.GetPosition(img);
            // Each wheel notch multiplies the scale by 1.2 or divides it by 1.2, and results
            // outside 0.2 to 16 are ignored. Only results of at least 1 are applied, so the image
            // never shrinks below its fitted size. Example: from 1.0, zooming in gives 1.2, while
            // zooming out gives about 0.83, which is dropped.
            var zoomValue = transform.ScaleX * (e.Delta > 0 ? 1.2 : 1 / 1.2);
            //最小大小为原始的0.2倍，最大大小为原始的16倍
            if (zoomValue.CompareTo(Convert.ToDouble(16)) > 0 || zoomValue.CompareTo(Convert.ToDouble(0.2)) < 0)
            {
                return;
            }

            if (zoomValue >= 1)
            {
                transform.ScaleX = zoomValue;
                transform.ScaleY = zoomValue;
                //图片初始大小时不需要设置translate，否则会导致偏移
                if (zoomValue == 1)
                {
                    translate.X = 0;
                    translate.Y = 0;
                    return;
                }
                img.MouseMove += new MouseEventHandler(image_MouseMove);
                // Measuring the pointer on the image before and after the scale change and adding
                // the difference to the translate moves the image so the point under the cursor
                // stays near it.
                var end = e.GetPosition(img);
                translate.X += end.X - start.X;
                translate.Y += end.Y - start.Y;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // An item received before the window loaded is shown once layout exists, so imgRoot
            // has a size to fit; this uses the original URL whatever the item's state.
            if (current != null)
            {
                ShowCurrentImage(current.PresUrl);
            }
        }

        /// <summary>
        /// Returns the text after the last '/', so "a/b.jpg" gives "b.jpg"; a string with no '/'
        /// gets "undefine_" plus the current file time.
        /// </summary>
        private string GetHttpFileName(string url)
        {
            var fileName = $"undefine_" + DateTime.Now.ToFileTime();
            var index = url.LastIndexOf('/');
            if (index != -1)
            {
                fileName = url.Substring(index + 1, url.Length - index - 1);
            }
            return fileName;
        }

        /// <summary>
        /// Encodes the bitmap currently shown in img as PNG into TempPcPres, relative to the
        /// working directory, with a new GUID and no extension as the name. Returns false on any
        /// failure, such as no image loaded yet.
        /// </summary>
        private bool SavePicToFile(string picPath, ref string savePath)
        {
            try
            {
                //保存本地
                PngBitmapEncoder pe = new PngBitmapEncoder();
                pe.Frames.Add(BitmapFrame.Create((BitmapSource)img.Source));
                if (!System.IO.Directory.Exists(@"TempPcPres\"))
                {
                    System.IO.Directory.CreateDirectory(@"TempPcPres\");
                }
                savePath = @"TempPcPres\" + Guid.NewGuid().ToString();
                var ms = new System.IO.FileStream(savePath, FileMode.Create);
                pe.Save(ms);
                ms.Flush();
                ms.Close();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        void ShowFaceReCompare(ref bool flag, string tilte ="")
        {
            try
            {
                // The face window is reused while still loaded and rebuilt with the title
                // otherwise; it is shown modally, and its result is copied into flag.
                if (faceVeryfyWindow == null || !faceVeryfyWindow.IsLoaded)
                {
                    faceVeryfyWindow = new FaceVeryfyWindow(tilte);
                }
                faceVeryfyWindow.ShowDialog();
                // If showing the dialog throws, the catch below sets flag to false.
                flag = faceVeryfyWindow.flag;
            }
            catch (Exception ex)
            {
                flag = false;
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        void ShowFingerAuth(ref bool flag)
        {
            try
            {
                // Same pattern as ShowFaceReCompare for fingerprint verification: reuse while
                // loaded, show modally and copy its Flag, with any exception setting flag to false
                // and being logged.
                if (fingerAuthWindow == null || !fingerAuthWindow.IsLoaded)
                {
                    fingerAuthWindow = new FingerAuthWindow();
                }
                fingerAuthWindow.ShowDialog();
                flag = fingerAuthWindow.Flag;
            }
            catch (Exception ex)
            {
                flag = false;
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void BtnAdopt_Click(object sender, RoutedEventArgs e)
        {
            var flag = false;
            // Fingerprint, face, or face then fingerprint, depending on login type; other login
            // types need a fingerprint only when needFinger is 1, otherwise nothing. Any failed
            // step returns before anything is saved.
            if (DoctorDmn.Instance.loginType == (int)LoginTypes.指纹验证)
            {
                ShowFingerAuth(ref flag);
                if (!flag)
                {
                    return;
                }
            }
            else if (DoctorDmn.Instance.loginType == (int)LoginTypes.人脸验证)
            {
                ShowFaceReCompare(ref flag, "审方面部验证");
                if (!flag)
                {
                    return;
                }
            }
            else if (DoctorDmn.Instance.loginType == (int)LoginTypes.人脸和指纹验证)
            {
                ShowFaceReCompare(ref flag, "审方面部验证");
                if (!flag)
                {
                    return;
                }
                ShowFingerAuth(ref flag);
                if (!flag)
                {
                    return;
                }
            }
            else if(needFinger == 1)
            {
                ShowFingerAuth(ref flag);
                if (!flag)
                {
                    return;
                }
            }
            // Both buttons stay disabled until the command callback re-enables them, so a second
            // decision cannot be sent while one is pending.
            btnAdopt.IsEnabled = false;
            btnUnadopt.IsEnabled = false;
            string savePath = "";
            if(SavePicToFile(current?.PresUrl, ref savePath))
            {
                // opType 1 records approval; BtnUnadopt_Click sends 2 with a reason.
                SaveAuthPicResult(AuthPicPresCmdName, savePath, 1);
            }
            else
            {
                btnAdopt.IsEnabled = true;
                btnUnadopt.IsEnabled = true;
                Messenger.Default.Send<string>("处理图片出现异常", "ShowError");
            }
        }

        void SaveAuthPicResult(string strCmdName, string savePath, int i_optype, string reason = "")
        {
            // Sends the decision, the original URL, the local PNG path and the picture id. The
            // item is set as sender because AuthPicCallBack reads it back from the response. The
            // buttons are re-enabled whether the command succeeded or failed.
            var rm = new SimpleRequest();
            rm.paras["opType"] = i_optype;
            rm.paras["reason"] = reason;
            rm.paras["origPic"] = current?.PresUrl;
            rm.paras["localFile"] = savePath;
            rm.paras["picId"] = current.PicId;
            rm.sender = current;
            BusinessWrapper.AsyncSerialExecute(strCmdName, rm, (rsp, result, error) =>
            {
                if (result)
                {
                    AuthPicCallBack(rsp, i_optype);
                }
                else
                {
                    Messenger.Default.Send<string>(error.Message, "ShowError");
                }
                btnAdopt.IsEnabled = true;
                btnUnadopt.IsEnabled = true;
            });
        }

        void AuthPicCallBack(ICommandRespone rsp, int iState)
        {
            // Updates the item that was sent, which may no longer be current if another was chosen
            // meanwhile; the returned modified image is shown only when that item is still
            // displayed.
            var handledPicInfo = (rsp as SimpleRespone)?.sender as PicPresInfo;
            //更新审核状态
            handledPicInfo.AuthState = iState;
            handledPicInfo.ModityPresUrl = (rsp as SimpleRespone)?.data as String;
            Messenger.Default.Send<Object>(null, "CheckIsPicAllHandled");
            if (handledPicInfo == current)
            {
                this.Dispatcher.Invoke(() =>
                {
                    PelveNo.Instance.WriteLog(string.Format("AuthPicCallBack ShowCurrentImage ModityPresUrl:{0}", handledPicInfo?.ModityPresUrl));
                    ShowCurrentImage(handledPicInfo.ModityPresUrl);
                });
            }
        }



        private void BtnUnadopt_Click(object sender, RoutedEventArgs e)
        {
            // The reason dialog comes first; cancelling it ends with no verification and nothing
            // saved.
            PrescriptionNoPassReasonWindow f = new PrescriptionNoPassReasonWindow();
            var r = f.ShowDialog().Value;
            if (r)
            {
                // Starts as false; each verification step sets it from its dialog result.
                var flag = false;
                if (DoctorDmn.Instance.loginType == (int)LoginTypes.指纹验证)
                {
                    ShowFingerAuth(ref flag);
                    if (!flag)
                    {
                        return;
                    }
                }
                else if (DoctorDmn.Instance.loginType == (int)LoginTypes.人脸验证)
                {
                    ShowFaceReCompare(ref flag, "审方面部验证");
                    if (!flag)
                    {
                        return;
                    }
                }
                else if (DoctorDmn.Instance.loginType == (int)LoginTypes.人脸和指纹验证)
                {
                    ShowFaceReCompare(ref flag, "审方面部验证");
                    if (!flag)
                    {
                        return;
                    }
                    ShowFingerAuth(ref flag);
                    if (!flag)
                    {
                        return;
                    }
                }
                else if (needFinger == 1)
                {
                    ShowFingerAuth(ref flag);
                    if (!flag)
                    {
                        return;
                    }
                }
                string reason = "";
                var savePath = "";
                btnAdopt.IsEnabled = false;
                btnUnadopt.IsEnabled = false;
                // The reason entered in the dialog goes out with opType 2.
                reason = f.reason;
                if(SavePicToFile(current?.PresUrl, ref savePath))
                {
                    SaveAuthPicResult(AuthPicPresCmdName, savePath, 2, reason);
                }
                else
                {
                    btnAdopt.IsEnabled = true;
                    btnUnadopt.IsEnabled = true;
                    Messenger.Default.Send<string>("处理图片出现异常", "ShowError");
                }
            }
            f = null;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled and turned into a hide through BtnClose_Click, so the
            // window and its message registrations stay alive for reuse.
            e.Cancel = true;
            BtnClose_Click(this, null);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            PelveNo.Instance.WriteLog("PicturePresWindow BtnClose_Click 进入");
            // While items are pending the user must confirm, and declining keeps the window open;
            // both closing paths send HanldeClose before hiding.
            if (!isAllHandled)
            {
                if (ConfirmModuleWindow.DoModule("还有图片处方没有审核，确定要关闭吗？", null, ImageType.doubt, "确定", "取消"))
                {
                    Messenger.Default.Send<Object>(null, "HanldeClose");
                    Hide();
                }
            }
            else
            {
                PelveNo.Instance.WriteLog("PicturePresWindow BtnClose_Click HanldeClose");
                // Reset so the next batch again asks before closing.
                isAllHandled = false;
                Messenger.Default.Send<Object>(null, "HanldeClose");
                Hide();
            }
        }
    }
}
