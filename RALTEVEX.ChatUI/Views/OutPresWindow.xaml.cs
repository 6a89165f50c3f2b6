/*
 * Shows a prescription web page in an embedded Chromium browser so a pharmacist can approve or
 * reject it, with an optional video talk panel beside it. ShowOutPres picks one of three modes
 * from BusinessDmn (WeChat C-mode, GalvaRex, or external prescription), writes the matching title
 * into windowName, and loads the URL; IsShowOutPres later reads that title back. The approve and
 * reject buttons run in this order: the isHandling guard, the GalvaRex authorization check,
 * CheckUserIdentity's finger or face dialogs, then an asynchronous status command. The command's
 * callback clears isHandling and, on success, ends the business and hides the window. The flag
 * bTalk is shared by RequestTalk, ShowTalkResult, EndTalk, HandleEndBusiness and
 * CheckUserIdentity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BusinessModule;
using Common.Tools;
using RALTEVEX.ChatUI.ViewModel;
using CefSharp;
using CefSharp.Wpf;
using MahApps.Metro.Controls;
using System.Windows.Interop;
using RALTEVEX.Log;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain;
using RALTEVEX.CommonUI.Enum;
using RALTEVEX.CommonUI.Views;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// 微信处方显示界面逻辑
    /// </summary>
    public partial class OutPresWindow : Window
    {
        /// <summary>
        /// The two talk areas become the children of winLocal and winRemote in the constructor, and
        /// their Handle values are passed to business.ReceiveTalk as the local and remote video
        /// targets.
        /// </summary>
        private TalkArea remote = new TalkArea();
        private TalkArea local = new TalkArea();
        BusinessModule.Business business = BusinessModule.Business.GetInstance();
        ChromiumWebBrowser browser = new ChromiumWebBrowser();
        /// <summary>
        /// Set when a real frame starts loading and subtracted when it ends, so the load time can
        /// be logged.
        /// </summary>
        DateTime dtDuring = DateTime.Now;
        /// <summary>
        /// ShowOutPres compares against this value, so the same URL is not reloaded;
        /// HandleEndBusiness clears it through PresUrl, which lets the same URL be shown again in a
        /// later business.
        /// </summary>
        string presUrl = "";
        public string PresUrl
        {
            get { return presUrl; }
            set
            {
                presUrl = value;
            }
        }
        
        /// <summary>
        /// 显示的是外来处方或者药房网处方，用于通过窗口名称判断处理不同的出库业务。
        /// </summary>
        public bool IsShowOutPres
        {
            // Depends on windowName.Text having been set by ShowOutPres; only the
            // external-prescription title counts as true, and the C-mode and GalvaRex titles give
            // false.
            get
            {
                // 目前仅用于判断当前已打开的非C模式外来处方以及药房网处方业务
                if (windowName.Text == OutPresString)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Set true just before a status command is queued and cleared in its callback; while it is
        /// true, both review buttons only show a "please wait" notice.
        /// </summary>
        bool isHandling = false;
        bool bTalk = false;
        /// <summary>
        /// Starts at 96 and is replaced by the screen's horizontal DPI; RequestTalk scales WPF
        /// sizes by dpi/96 to get pixels, e.g. a 300-unit-wide panel at 144 DPI becomes 450 pixels.
        /// </summary>
        float dpi = 96;
        FaceVeryfyWindow faceVeryfyWindow;
        public OutPresWindow()
        {
            InitializeComponent();
            winLocal.Child = local;
            winRemote.Child = remote;

            // A Graphics created from a zero window handle reads the desktop's DPI.
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            dpi = graphics.DpiX;
            browser.FrameLoadStart += Browser_FrameLoadStart;
            browser.FrameLoadEnd += Browser_FrameLoadEnd;

            try
            {
                // If the config value is missing or not a number, the exception is swallowed and
                // needFinger stays 0, so the fallback login branch of CheckUserIdentity will not
                // ask for a fingerprint.
                needFinger = Convert.ToInt32(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AuthNeedFinger"));
            }
            catch (Exception)
            {

            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-centres the window in the work area after every size change, including
            // SetContainVideoWindow switching between 960 and 1280; e.g. a work width of 1920 with
            // a width of 1280 gives Left = 320.
            var workRect = SystemParameters.WorkArea;
            var x = (workRect.Width - this.ActualWidth) / 2.0;
            var y = (workRect.Height - this.ActualHeight) / 2.0;
            this.Left = x;
            this.Top = y;
        }

        /// <summary>
        /// 设置是否显示视频对讲窗口，视频对讲界面放在最高处方界面的右侧，
        /// 如果本电脑没接音视频设备，那么不显示视频对讲界面。
        /// </summary>
        /// <param name="flag">真：显示；假：不显示</param>
        void SetContainVideoWindow(bool flag)
        {
            // The video column and the window width change together by 320, so the prescription
            // area keeps its 960 width in both layouts.
            if (flag)
            {
                // 显示视频窗口，窗口加宽320像素
                VideoColumDef.Width = new GridLength(320);
                this.Width = 1280;
            }
            else
            {
                // 不显示视频窗口，窗口变窄320像素
                VideoColumDef.Width = new GridLength(0);
                this.Width = 960;
            }
        }

        /// <summary>
        /// 显示外来处方/药房网处方/微信C模式处方界面
        /// </summary>
        /// <param name="url"></param>
        public void ShowOutPres(string url)
        {
            // An identical URL is ignored completely, so no layout change, reset or automatic
            // approval happens for it.
            if (presUrl != url)
            {
                // 判断外来处方和微信C模式处方的界面显示
                if (BusinessDmn.Instance.IsWxCModePres())
                {
                    // 是微信C模式处方
                    if (IsShowOutPres == true)
                    {
                        SetContainVideoWindow(false);
                    }
                    windowName.Text = CModePresString;

                    // 来微信C模式处方时，使用延迟处理，避开高柜的任何出库都关闭出库界面！
                    if (systemDmn.Instance.AutoDealWxCModePres == true)
                    {
                        // Gives OutAndCModeAdoptCallBack a fresh single retry for this
                        // prescription.
                        autoRetryCount = 0;

                        // Random.Next excludes its upper bound, so the delay is 1000 to 2999 ms,
                        // and Thread.Sleep blocks the calling thread for that time.
                        int delayMilliseconds = new Random().Next(1000, 3000);
                        PelveNo.Instance.WriteLog($@"OutPresWindow AutoDealWxCModePres 延迟 {delayMilliseconds} 毫秒!", PelveNoTypeEnum.businessLog);
                        Thread.Sleep(delayMilliseconds);

                        // Goes through the normal approve handler; in the automatic C-mode case
                        // that handler skips CheckUserIdentity and sends status 1.
                        BtnAdopt_Click(null, null);
                    }
                }
                // 药房网处方显示界面
                else if (BusinessDmn.Instance.IsGalvaRexPres())
                {
                    // 药房网处方
                    if (IsShowOutPres == true)
                    {
                        SetContainVideoWindow(false);
                    }
                    windowName.Text = GalvaRexPresString;
                }
                else
                {
                    // 是外来处方
                    if (IsShowOutPres == false)
                    {
                        SetContainVideoWindow(true);
                    }
                    windowName.Text = OutPresString;
                }

                // Closes any open reason, fingerprint or face dialogs left from the previous
                // prescription before the new page is shown.
                Reset();

                presUrl = url;
                tbUrl.Text = url;
                // If the browser is null, a new one is created and given the same two load
                // handlers as the constructor.
                if (browser == null)
                {
                    browser = new ChromiumWebBrowser();
                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd;
                }
                // Clearing first keeps exactly one browser in Html; its size copies the
                // container's current ActualWidth and ActualHeight.
                Html.Children.Clear();
                Html.Children.Add(browser);
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                browser.Address = presUrl;
            }
        }

        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Blank and about:blank loads are skipped, so they neither restart the timer nor show
            // the loading ring.
            if (!string.IsNullOrEmpty(e.Url) && e.Url != "about:blank")
            {
                dtDuring = DateTime.Now;
                CommandLog.GetLog().WriteLog($@"ShowOutPres Browser_FrameLoadStart");
                // loadRing is a UI element, so the change is posted through the window's
                // Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loadRing.IsActive = true;
                }));
            }
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Url) && e.Url != "about:blank")
            {
                // The duration runs from the last real frame start, e.g. a start at 10:00:00.000
                // and an end at 10:00:01.250 logs 1250 ms.
                TimeSpan time = DateTime.Now - dtDuring;
                CommandLog.GetLog().WriteLog($@"ShowOutPres Browser_FrameLoadEnd 耗时 {time.TotalMilliseconds} ms");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loadRing.IsActive = false;
                }));
            }
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            PelveNo.Instance.WriteLog($@"OutPresWindow BtnClose_Click 关闭界面按钮触发", PelveNoTypeEnum.businessLog);
            // Closing during a business ends it with the Exception status; the window is hidden
            // rather than closed, so the same instance can be shown again.
            if (business.IsInBusiness())
            {
                HandleEndBusiness((int)ApplicationStatus.Exception);
            }
            this.Hide();
        }
        /// <summary>
        /// Rebuilds the browser instead of reloading it: the old instance loses its handlers, is
        /// removed and disposed, and a fresh one loads presUrl. Nothing happens when presUrl is
        /// empty, and any exception is swallowed.
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (!string.IsNullOrEmpty(presUrl))
                {
                    if (browser != null)
                    {
                        browser.FrameLoadStart -= Browser_FrameLoadStart;
                        browser.FrameLoadEnd -= Browser_FrameLoadEnd;
                        Html.Children.Remove(browser);
                        browser.Dispose();
                    }
                    browser = new ChromiumWebBrowser();
                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd;
                    Html.Children.Clear();
                    Html.Children.Add(browser);
                    browser.Width = Html.ActualWidth;
                    browser.Height = Html.ActualHeight;
                    browser.Address = presUrl;
                }
            }
            catch (Exception e)
            {

            }

        }
        #region 身份验证
        int needFinger = 0;
        int autoRetryCount = 0;
        FingerAuthWindow fingerAuthWindow;
        /// <summary>
        /// Reuses the fingerprint dialog unless it is null or no longer loaded, since a closed WPF
        /// window cannot be shown again. flag takes the dialog's result, and any exception sets it
        /// false and is logged.
        /// </summary>
        private void ShowFingerAuth(ref bool flag)
        {
            // 弹出指纹验证窗口
            try
            {
                if (fingerAuthWindow == null || fingerAuthWindow.IsLoaded == false)
                {
                    fingerAuthWindow = new FingerAuthWindow();
                }
                fingerAuthWindow.ShowDialog();
                flag = fingerAuthWindow.Flag;
            }
            catch (Exception ex)
            {
                flag = false;
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Works like ShowFingerAuth; the title is used only when a new face dialog has to be
        /// constructed.
        /// </summary>
        private void ShowFaceReCompare(ref bool flag, string tilte = "")
        {
            // 弹出人脸识别验证窗口
            try
            {
                if (faceVeryfyWindow == null || faceVeryfyWindow.IsLoaded == false)
                {
                    faceVeryfyWindow = new FaceVeryfyWindow(tilte);
                }
                faceVeryfyWindow.ShowDialog();
                flag = faceVeryfyWindow.flag;
            }
            catch (Exception ex)
            {
                flag = false;
                UILog.GetLog().WriteLog(ex.ToString());
            }

        }
        #endregion
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ImgRefresh_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// The bTalk guard lets only one talk start; both rectangles are converted from WPF units
        /// to pixels with the dpi factor.
        /// </summary>
        public void RequestTalk(bool bVideo)
        {
            if (!bTalk)
            {
                bTalk = true;
                business.ReceiveTalk(winLocal.Child.Handle, winRemote.Child.Handle, new System.Drawing.Rectangle(0, 0, (int)(winLocal.ActualWidth * (dpi / 96)), (int)(winLocal.ActualHeight * (dpi / 96))), new System.Drawing.Rectangle(0, 0, (int)(winRemote.ActualWidth * (dpi / 96)), (int)(winRemote.ActualHeight * (dpi / 96))), this);
            }
        }
        /// <summary>
        /// Counts failed talk starts across calls to ShowTalkResult; a success or a final failure
        /// resets it to 0.
        /// </summary>
        int trycount = 0;
        public void ShowTalkResult(bool result, Exception error)
        {
            // 显示对讲结果
            if (result)
            {
                trycount = 0;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    VideoErrorTip.Text = "";
                }));
            }
            else
            {
                // Failures one and two each wait 500 ms and call ReceiveTalk again; the third
                // failure stops the talk, clears bTalk and shows the error message.
                if (trycount < 2)
                {
                    Thread.Sleep(500);
                    BusinessLog.GetLog().WriteLog("启动对讲失败重试");
                    business.ReceiveTalk(winLocal.Child.Handle, winRemote.Child.Handle, new System.Drawing.Rectangle(0, 0, (int)(winLocal.ActualWidth * (dpi / 96)), (int)(winLocal.ActualHeight * (dpi / 96))), new System.Drawing.Rectangle(0, 0, (int)(winRemote.ActualWidth * (dpi / 96)), (int)(winRemote.ActualHeight * (dpi / 96))), this);
                    trycount++;

                }
                else
                {
                    trycount = 0;
                    PelveNo.Instance.WriteLog("OutPresWindow_ShowTalkResult StopTalk", PelveNoTypeEnum.businessLog);
                    business.StopTalk((int)StopTalkReason.HARDWARENOTRESPONSE);
                    bTalk = false;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        VideoErrorTip.Text = "启动视频对讲失败，" + error.Message;
                    }));
                }
            }
        }

        /// <summary>
        /// 本次高拍仪业务处理结束
        /// </summary>
        public void HandleEndBusiness(int endCode = 1)
        {
            // Stops any active talk, resets the popups, and clears PresUrl so the next ShowOutPres
            // loads again. It then uploads a review evaluation for C-mode and external
            // prescriptions (none for GalvaRex) and ends the business with endCode if one is still
            // running; endCode defaults to 1.
            if (bTalk)
            {
                bTalk = false;
                PelveNo.Instance.WriteLog("OutPresWindow_HandleEndBusiness StopTalk", PelveNoTypeEnum.businessLog);
                business.StopTalk((int)StopTalkReason.HARDWARENOTRESPONSE);
            }
            Reset();
            PresUrl = "";
            // 判断外来处方和微信C模式处方
            if (BusinessDmn.Instance.IsWxCModePres())
            {
                // 是微信C模式处方
                business.UploadBusiEvaluation(business.GetBusinessId(), BusinessDmn.Instance.busiType, "C模式处方审核", "无", "", this);//业务关闭 总发送评价
            }
            else if (BusinessDmn.Instance.IsGalvaRexPres())
            {
                // 是药房网处方，无操作
            }
            else
            {
                // 是外来处方
                business.UploadBusiEvaluation(business.GetBusinessId(), BusinessDmn.Instance.busiType, "外来处方审核", "无", "", this);//业务关闭 总发送评价
            }
            if (business.IsInBusiness())
            {
                business.EndBusiness(endCode);
            }
        }

        /// <summary>
        /// Only closes dialogs that are currently visible and clears the URL and video error texts;
        /// the browser and its page are left as they are.
        /// </summary>
        public void Reset()
        {
            // 拒绝原因界面关闭
            if (unadoptReason != null)
            {
                if (unadoptReason.IsVisible)
                {
                    unadoptReason.Close();
                }
            }
            // 指纹弹窗界面关闭
            if (fingerAuthWindow != null)
            {
                if (fingerAuthWindow.IsVisible)
                {
                    fingerAuthWindow.Close();
                }
            }
            // 人脸弹窗界面关闭
            if (faceVeryfyWindow != null)
            {
                if (faceVeryfyWindow.IsVisible)
                {
                    faceVeryfyWindow.Close();
                }
            }
            tbUrl.Text = "";
            VideoErrorTip.Text = "";
        }

        /// <summary>
        /// The text update is posted to the UI thread, and bTalk is cleared in finally so it is
        /// reset even if posting fails.
        /// </summary>
        public void EndTalk()
        {
            // 结束对讲界面
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    try
                    {
                        VideoErrorTip.Text = "视频对讲已结束";
                    }
                    catch { }
                }));
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
            finally
            {
                bTalk = false;
            }

        }
        /// <summary>
        /// Chooses the checks from DoctorDmn.loginType: 1 asks for a fingerprint, 2 for a face, and
        /// 3 for a face then a fingerprint. Any other value asks for a fingerprint only when
        /// needFinger is 1, and otherwise passes. It stops at the first failed check and returns
        /// false.
        /// </summary>
        private bool CheckUserIdentity()
        {
            // 验证用户的身份
            bool flag = true;
            if (DoctorDmn.Instance.loginType == 1)
            {
                // 指纹验证

                // 弹出指纹验证窗口
                ShowFingerAuth(ref flag);
                if (!flag)
                {
                    return flag;
                }
            }
            else if (DoctorDmn.Instance.loginType == 2)
            {
                // 人脸验证
                if (bTalk)
                {
                    bTalk = false;
                    // An active talk is ended through a synchronous EndTalk command before the
                    // face dialog opens, followed by a 200 ms pause.
                    SimpleRequest request = new SimpleRequest();
                    request.data = (int)StopTalkReason.HARDWARENOTRESPONSE;
                    BusinessWrapper.SyncExecute("EndTalk", request, (rsp, result, error) =>
                    {
                        PelveNo.Instance.WriteLog($@"OutPresWindow business.businessdata.doctorInfo.loginType == 2 SyncExecute EndTalk end", PelveNoTypeEnum.businessLog);
                        EndTalk();
                    });
                    System.Threading.Thread.Sleep(200);
                }

                // 弹出人脸验证窗口
                ShowFaceReCompare(ref flag, "审方面部验证");
                if (!flag)
                {
                    return flag;
                }
            }
            else if (DoctorDmn.Instance.loginType == 3)
            {
                // 人脸验证
                if (bTalk)
                {
                    bTalk = false;
                    SimpleRequest request = new SimpleRequest();
                    request.data = (int)StopTalkReason.HARDWARENOTRESPONSE;
                    BusinessWrapper.SyncExecute("EndTalk", request, (rsp, result, error) =>
                    {
                        PelveNo.Instance.WriteLog($@"OutPresWindow business.businessdata.doctorInfo.loginType == 2 SyncExecute EndTalk end", PelveNoTypeEnum.businessLog);
                        EndTalk();
                    });
                    System.Threading.Thread.Sleep(200);
                }

                // 弹出人脸验证窗口
                ShowFaceReCompare(ref flag, "审方面部验证");
                if (!flag)
                {
                    return flag;
                }

                // 弹出指纹验证窗口
                ShowFingerAuth(ref flag);
                if (!flag)
                {
                    return flag;
                }
            }
            else
            {
                if (needFinger == 1)
                {
                    // 弹出指纹验证窗口
                    ShowFingerAuth(ref flag);
                    if (!flag)
                    {
                        return flag;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// On success the business is ended with the End status and the window is closed through
        /// BtnClose_Click. On failure the error message is sent to the "ShowError" messenger
        /// channel; isHandling is cleared first in both cases so the buttons work again.
        /// </summary>
        private void CommonCallBack(ICommandRespone respone, bool result, Exception error)
        {
            isHandling = false;
            if (result)
            {
                HandleEndBusiness((int)ApplicationStatus.End);
                BtnClose_Click(this, null);
            }
            else
            {
                Messenger.Default.Send(error.Message, "ShowError");
            }
        }

        /// <summary>
        /// Handles the approval of external and C-mode prescriptions. For automatic C-mode it
        /// retries once: the first failure calls BtnAdopt_Click again, which works because
        /// isHandling is already false. The second failure ends the business and closes the window
        /// without showing an error.
        /// </summary>
        private void OutAndCModeAdoptCallBack(ICommandRespone respone, bool result, Exception error)
        {
            isHandling = false;
            if (result)
            {
                HandleEndBusiness((int)ApplicationStatus.End);
                BtnClose_Click(this, null);
            }
            else
            {
                // 处方审核调用UpdateOutPresStatus失败时，重试一次
                if (systemDmn.Instance.AutoDealWxCModePres == true && BusinessDmn.Instance.IsWxCModePres() == true)
                {
                    if (autoRetryCount < 1)
                    {
                        autoRetryCount++;
                        PelveNo.Instance.WriteLog("OutPresWindow BtnAdopt_Click UpdateOutPresStatus接口调用失败，重试一次", PelveNoTypeEnum.businessLog);
                        BtnAdopt_Click(null, null);
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("OutPresWindow BtnAdopt_Click UpdateOutPresStatus接口重试调用失败，关闭界面，此业务后续走补审处理。", PelveNoTypeEnum.businessLog);
                        autoRetryCount = 0;

                        HandleEndBusiness((int)ApplicationStatus.End);
                        BtnClose_Click(this, null);
                    }

                }
                else
                {
                    Messenger.Default.Send(error.Message, "ShowError");
                }
            }
        }

        /// <summary>
        /// Sends UpdateOutPresStatus; callers use status 1 to approve and 2 to reject. isHandling
        /// is set before the command is queued, so a second click is refused until the callback
        /// runs.
        /// </summary>
        private void UpdateOutAndCModePresStatus(int status, string reason, Action<ICommandRespone, bool, Exception> action)
        {
            var request = new SimpleRequest();
            request.paras["status"] = status;
            request.paras["pharAcct"] = DoctorDmn.Instance.account;
            request.paras["pharName"] = DoctorDmn.Instance.fullName;
            request.paras["reason"] = reason;
            request.paras["busiId"] = BusinessDmn.Instance.busiId;
            request.paras["fastBusiId"] = BusinessDmn.Instance.originBusiId.ToString();
            request.paras["url"] = BusinessDmn.Instance.presUrl;
            isHandling = true;
            BusinessWrapper.AsyncSerialExecute("UpdateOutPresStatus", request, action);
        }

        /// <summary>
        /// Sends RHYaoFangPharUpdatePres; callers use rpStatus 3 to approve and 4 to reject, with
        /// the original business id as the record id.
        /// </summary>
        private void UpdateGalvaRexPresStatus(int status, string reason, Action<ICommandRespone, bool, Exception> action)
        {
            // 药房网处方通过或驳回
            var request = new SimpleRequest();
            request.paras["id"] = BusinessDmn.Instance.originBusiId;
            request.paras["pharmacistAccount"] = DoctorDmn.Instance.account;
            request.paras["pharmacistName"] = DoctorDmn.Instance.fullName;
            request.paras["reason"] = reason;
            request.paras["rpStatus"] = status;
            request.paras["url"] = BusinessDmn.Instance.presUrl;
            isHandling = true;
            BusinessWrapper.AsyncSerialExecute("RHYaoFangPharUpdatePres", request, action);
        }

        /// <summary>
        /// These titles are written into windowName by ShowOutPres; IsShowOutPres compares against
        /// OutPresString.
        /// </summary>
        private const string OutPresString = "外来处方";
        private const string CModePresString = "C模式处方";
        private const string GalvaRexPresString = "药房网处方";
        PrescriptionNoPassReasonWindow unadoptReason;
        /// <summary>
        /// Rejection asks for a reason first and then checks identity; the reason is sent only when
        /// the reason dialog returns true.
        /// </summary>
        private void BtnUnAdopt_Click(object sender, RoutedEventArgs e)
        {
            // 拒方处理
            if (isHandling)
            {
                Messenger.Default.Send("处理中请稍后", "ShowNotice");
                return;
            }

            // 药房网处方时判断是否有药师有慢病处方审核的授权
            if (BusinessDmn.Instance.IsGalvaRexPres() == true)
            {
                if (DoctorDmn.Instance.IsYWXAuthorizationSuccess() == false)
                {
                    return;
                }
            }

            PelveNo.Instance.WriteLog($@"{windowName.Text} BtnUnAdopt_Click 不通过按钮 进入", PelveNoTypeEnum.businessLog);
            // unadoptReason is kept in the field while the dialog is open so Reset can close it;
            // the reason is read before the field is set back to null.
            unadoptReason = new PrescriptionNoPassReasonWindow();
            bool? flag = unadoptReason.ShowDialog();
            string reason = unadoptReason.reason;
            unadoptReason = null;
            if (flag.Value)
            {
                if (!CheckUserIdentity())
                {
                    return;
                }
                PelveNo.Instance.WriteLog($@"{windowName.Text} BtnUnAdopt_Click 指纹人脸等验证通过", PelveNoTypeEnum.businessLog);

                // 判断药房网处方和外来处方
                if (BusinessDmn.Instance.IsGalvaRexPres())
                {
                    // 药房网处方
                    UpdateGalvaRexPresStatus(4, reason, CommonCallBack);
                    return;
                }
                else
                {
                    // 外来处方
                    UpdateOutAndCModePresStatus(2, reason, CommonCallBack);
                }
            }
            else
            {
                PelveNo.Instance.WriteLog($@"{windowName.Text} BtnUnAdopt_Click 没有输入拒方理由，退出", PelveNoTypeEnum.businessLog);
            }
        }

        /// <summary>
        /// Approval sends no reason; only automatic C-mode handling skips CheckUserIdentity.
        /// </summary>
        private void BtnAdopt_Click(object sender, RoutedEventArgs e)
        {
            // 审核通过
            if (isHandling)
            {
                Messenger.Default.Send("处理中请稍后", "ShowNotice");
                return;
            }

            // 药房网处方时判断是否有药师有慢病处方审核的授权
            if (BusinessDmn.Instance.IsGalvaRexPres() == true)
            {
                if (DoctorDmn.Instance.IsYWXAuthorizationSuccess() == false)
                {
                    return;
                }
            }

            // 经常有微信处方来时，药师快速点击微信处方审方按钮，出现两次验证，在这个位置禁掉
            if (systemDmn.Instance.AutoDealWxCModePres == true && BusinessDmn.Instance.IsWxCModePres() == true)
            {
                // 自动处理微信C模式处方时，无需进入验证流程。
                PelveNo.Instance.WriteLog($@"OutPresWindow AutoDealWxCModePres 开始自动审核!", PelveNoTypeEnum.businessLog);
            }
            else
            {
                if (!CheckUserIdentity())
                {
                    return;
                }
            }
            PelveNo.Instance.WriteLog($@"{windowName.Text} BtnAdopt_Click 指纹人脸等验证通过", PelveNoTypeEnum.businessLog);

            // 判断药房网处方和外来处方
            if (BusinessDmn.Instance.IsGalvaRexPres())
            {
                // 药房网处方
                UpdateGalvaRexPresStatus(3, "", CommonCallBack);
                return;
            }
            else
            {
                // 外来处方
                UpdateOutAndCModePresStatus(1, "", OutAndCModeAdoptCallBack);
            }
        }
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
    }
}
