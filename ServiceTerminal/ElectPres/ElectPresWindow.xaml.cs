using BusinessModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WorkStation.UI.Chat;
using WorkStation.Tools;
using System.Windows.Forms.Integration;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RALTEVEX.Busi.Manager;
using CefSharp.Wpf;
using CefSharp;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using Common.Tools;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using DataModel = RALTEVEX.Domain;

namespace WorkStation.UI.ElectPres
    {
    /// <summary>
    /// ElectPresWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ElectPresWindow : Window
        {
        /// <summary>
        /// Audit ID that ShowElectPres parses from the digits after the last '=' in the URL. It
        /// stays -1 until a parse succeeds and keeps its previous value when a later parse fails.
        /// It is used in the screenshot file name and in the AuthElectPres call.
        /// </summary>
        private long auditId = -1;
        /// <summary>
        /// Backing field for PresUrl. An empty string means no prescription has arrived yet, and
        /// Adopt and UnAdopt check for that before doing anything.
        /// </summary>
        private string presUrl = "";
        /// <summary>
        /// Shared business object used to control the talk, end the business and submit the review
        /// result.
        /// </summary>
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Video surfaces: the constructor places local in winLocal and remote in winRemote, and
        /// their window handles are handed to ReceiveTalk.
        /// </summary>
        TalkArea remote = new TalkArea();
        TalkArea local = new TalkArea();
        /// <summary>
        /// Created on the first ShowElectPres or Refresh and reused afterwards. Reset navigates it
        /// to about:blank rather than disposing it.
        /// </summary>
        System.Windows.Forms.WebBrowser browser;
        private RALTEVEX.CommonUI.Views.FingerAuthWindow fingerWindow;
        private WaitForBusiSignWindow wiatForBusiSignWindow;
        /// <summary>
        /// A value of 1 makes Adopt and UnAdopt require a fingerprint when the doctor's login type
        /// is none of 1, 2 or 3.
        /// </summary>
        int needFinger = 0;
        /// <summary>
        /// bTalk is true from RequestTalk until EndTalk, Reset, a failed ShowTalkResult or an
        /// approve/reject ends it. bReqTalk marks that an automatic video request has already been
        /// sent. Either flag suppresses further automatic video opening.
        /// </summary>
        bool bTalk = false;
        bool bReqTalk = false;
        /// <summary>
        /// Both are cleared by ShowAuthResult when the prescription URL differs from
        /// lastManualRefreshUrl.
        /// </summary>
        int continuouslyManualRefreshCount = 0;
        string lastManualRefreshUrl = "";
        bool autoRefresh = false;
        bool bRefreshed = false;
        /// <summary>
        /// Holds the composited screenshot between SaveBitmap and SaveImage. Prepare and
        /// DestroyEncoder set it to null, so each approve/reject starts empty. A null value at
        /// submit time means capture or composition failed.
        /// </summary>
        System.Windows.Media.Imaging.JpegBitmapEncoder jpegBitmapEncoder;
        /// <summary>
        /// Counts empty browser captures for the retry policy in SaveBitmap; see the trace there.
        /// </summary>
        int totalFailContinuously = 0;
        /// <summary>
        /// Ticks every second during a talk to raise the talk-length alert; ShowTalkResult starts
        /// it on success.
        /// </summary>
        DispatcherTimer timeTimer;
        /// <summary>
        /// Whether the window has already been widened for the video column, so repeated requests
        /// don't redo the layout.
        /// </summary>
        private bool isVideoOpen = false;
        /// <summary>
        /// Number of ReceiveTalk retries already made after failures; ShowTalkResult allows two
        /// before giving up.
        /// </summary>
        private int trycount = 0;

        /// <summary>
        /// Set just before each navigation in ShowElectPres; MaxValue until the first prescription
        /// is shown.
        /// </summary>
        DateTime showElectPresTime = DateTime.MaxValue;
        /// <summary>
        /// Talk-length alert threshold in minutes, kept as text. A non-integer or non-positive
        /// value makes TimeTimerFunc stop its timer on the first tick.
        /// </summary>
        string alerttime = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AlertTime");
        /// <summary>
        /// Ticks every second after a video request is sent, to report a timeout when no talk
        /// starts.
        /// </summary>
        private DispatcherTimer checkTimer = new DispatcherTimer();                         //定时器
        /// <summary>
        /// Time the last video request was sent. MinValue means no request is pending, which makes
        /// CheckTimerFunc do nothing.
        /// </summary>
        private DateTime requestTime = DateTime.MinValue;                                   //请求时间
        /// <summary>
        /// Screen DPI cached in the constructor and used to convert WPF sizes into device pixels
        /// for the talk rectangles; 96 is the fallback.
        /// </summary>
        private float dpi = 96.0f;



        /// <summary>
        /// 电子处方审核界面 在初始化时读配置文件加载是否需要指纹认证的参数 1需要 0 不需要 默认0
        /// </summary>
        public ElectPresWindow()
            {
            InitializeComponent();
            // Exceptions anywhere in this setup are swallowed, so a failure skips the rest of the
            // block without failing window creation. If the AuthNeedFinger lookup returns null,
            // Convert.ToInt32 yields 0, meaning no fingerprint requirement.
            try
                {
                // The two TalkArea controls are hosted in the WinForms host elements; RequestTalk
                // later reads winLocal.Child.Handle and winRemote.Child.Handle.
                winLocal.Child = local;
                winRemote.Child = remote;
                //FunctionConfig.xml
                needFinger = Convert.ToInt32(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AuthNeedFinger"));
                //缓存DPI

                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                // A Graphics on the null window handle reports the screen DPI, for example 144 at
                // 150% scaling, which gives a factor of 1.5 in RequestTalk.
                dpi = graphics.DpiX;
                // Both timers tick every second but neither is started here: OpenVideo_MouseUp
                // starts checkTimer and ShowTalkResult starts timeTimer.
                checkTimer.Tick += CheckTimerFunc;
                checkTimer.Interval = new TimeSpan(0, 0, 1);
                timeTimer = new DispatcherTimer();
                timeTimer.Tick += this.TimeTimerFunc;
                timeTimer.Interval = new TimeSpan(0, 0, 1);
                }
            catch
                {

                }
            // Listens for store configuration lists sent with the "FetchedStoreConfigs" token and
            // may open the video automatically. The work is marshalled to the window's dispatcher
            // because the handler touches UI state.
            Messenger.Default.Register<List<StoreConfigRsp>>(this,
                "FetchedStoreConfigs",
                (configs) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        // Runs only while the window is shown, a business is in progress and no
                        // talk is requested or running; Browser_DocumentCompleted uses the same
                        // gate. Setting bReqTalk afterwards stops either path from sending a
                        // second request.
                        if (Visibility == Visibility.Visible && StatusInfoDmn.Instance.IsInBusiness && !bReqTalk && !bTalk)
                        {
                            // A missing list or key gives null, which is treated like any value
                            // other than "1": no automatic video.
                            var flag = configs?.Find(c => c.key == "kDisablePrescriptionOpenVideo")?.value;
                            if (flag == "1")
                            {
                                PelveNo.Instance.WriteLog(string.Format("药店{0} 配置自动打开视频，自动打开视频。", StoreDmn.Instance.ID));
                                this.OpenVideo_MouseUp(this, null);
                                bReqTalk = true;
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog(string.Format("药店{0} 没配置自动打开视频，不自动打开视频。", StoreDmn.Instance.ID));
                            }
                        }
                    }));
                }, false);
            }


        /// <summary>
        /// 电子处方地址 属性
        /// </summary>        
        public string PresUrl
            {
            get { return this.presUrl; }
            set
                {
                this.presUrl = value;
                // An empty URL means the prescription is still on its way, so the close button,
                // spinner and waiting text are shown. A non-empty URL hides the close button,
                // stops the spinner and displays the address.
                if (string.IsNullOrEmpty(this.presUrl))
                    {
                    // CheckBeginInvokeOnUI runs the action at once on the UI thread and queues it
                    // otherwise, so this setter can be called from service callbacks.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        try
                            {
                            BtnClose.Visibility = Visibility.Visible;
                            loadRing.IsActive = true;
                            tbUrl.Text = "电子处方接收中，请稍等...";
                            }
                        catch
                            {
                            }
                    });
                    }
                else
                    {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        try
                            {
                            BtnClose.Visibility = Visibility.Hidden;
                            loadRing.IsActive = false;
                            tbUrl.Text = this.presUrl;
                            }
                        catch
                            {
                            }
                    });

                    }
                }
            }

        /// <summary>
        /// 加载页面事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
            {

            }
        /// <summary>
        /// 待机回到首页通知
        /// </summary>
        public void OnLeave()
            {
            // Queued on the dispatcher so it can be called from any thread. Clearing PresUrl
            // restores the waiting state, then Reset blanks the browser and the window hides.
            this.Dispatcher.BeginInvoke(new Action(
                delegate
                    {
                    PresUrl = "";
                    Reset();
                    Hide();
                }), null);
            }


        /// <summary>
        /// 准备
        /// </summary>
        public void Prepare()
            {
            // The waiting state is shown only when no URL is known yet; an existing URL stays
            // displayed while the new one is fetched.
            if (string.IsNullOrEmpty(this.PresUrl))
                {
                loadRing.IsActive = true;
                tbUrl.Text = "电子处方接收中，请稍等...";
                }

            // Drops any screenshot from a previous prescription so it cannot be submitted with the
            // new one.
            this.jpegBitmapEncoder = null;
            // Without a positive originBusiId there is nothing to request, so only a log line is
            // written and the window stays in its waiting state.
            if (BusinessDmn.Instance.originBusiId > 0)
                {
                SimpleRequest req = new SimpleRequest();
                req.data = BusinessDmn.Instance.originBusiId;
                CommandLog.GetLog().WriteLog(string.Format("BusinessWrapper.AsyncExecute GetPresUrl  req.data : {0}", req.data));
                var startTime = DateTime.Now;
                // On success the returned string, either a full URL or a numeric ID, goes through
                // ShowElectPres. On failure the spinner stops and the pharmacist is asked to
                // refresh; Refresh repeats this request while PresUrl is empty.
                BusinessWrapper.AsyncExecute("GetPresUrl", req, (rsp, result, error) =>
                {
                    CommandLog.GetLog().WriteLog(string.Format("BusinessWrapper.AsyncExecute GetPresUrl  rsp.data : {0}, executeTime={1}ms", (rsp as SimpleRespone)?.data, (DateTime.Now - startTime).TotalMilliseconds));
                    if (result)
                        {
                        var presUrl = (rsp as SimpleRespone).data as string;
                        ShowElectPres(presUrl);
                        }
                    else
                        {
                        loadRing.IsActive = false;
                        tbUrl.Text = "获取处方地址失败，请稍后刷新重试";
                        }
                });
                }
            else
                {
                CommandLog.GetLog().WriteLog(string.Format("BusinessInfoDmn.Instance.originBusiId <= 0 跳过处方地址获取 BusinessInfoDmn.Instance.originBusiId : {0}",
                         BusinessDmn.Instance.originBusiId));
                }
            }
        /// <summary>
        /// 进行电子处方审核
        /// </summary>
        public void ShowElectPres(string url)
            {
            // A new prescription clears the in-flight flag so approve/reject become usable again.
            // Reset returns layout, timers and any talk to idle before the video button is shown
            // again.
            isHandling = false;
            Reset();

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                OpenVideo.Visibility = Visibility.Visible;
                VideoButtonString.Content = "打开视频";
                // The DocumentCompleted handler is attached only here, when this method creates
                // the browser.
                if (browser == null)
                    {
                    browser = new System.Windows.Forms.WebBrowser();
                    browser.DocumentCompleted += Browser_DocumentCompleted;
                    Html.Child = browser;
                    }
                //为电子处方设置对应url
                if (Validate.IsInteger(url))
                    {
                    // A purely numeric value is an ID, not an address. For quick online
                    // prescriptions it is resolved synchronously through GetPresUrl; otherwise it
                    // is appended to the PresPrefix setting, e.g. prefix + "1024". Any other value
                    // is used as the URL unchanged.
                    if (BusinessDmn.Instance.IsWxQuickPres())
                        {
                        SimpleRequest req = new SimpleRequest();
                        req.data = Convert.ToInt64(url);
                        BusinessWrapper.SyncExecute("GetPresUrl", req, (rsp, result, error) =>
                        {
                            PresUrl = (rsp as SimpleRespone).data as string;
                        });
                        }
                    else
                        {
                        var prefix = ConfigHelper.GetXmlConfig("WXConfig.xml", "PresPrefix");
                        PresUrl = prefix + url;
                        }
                    }
                else
                    {
                    PresUrl = url;
                    }
                // Records the display time, then loads the page; the DocumentCompleted handler may
                // then open the video automatically.
                showElectPresTime = DateTime.Now;
                browser.Navigate(PresUrl);
                });
            // The audit ID is the text after the last '='. For ".../audit?id=12345" the index
            // points at '=', the substring is "12345" and auditId becomes 12345. With no '=',
            // auditId keeps its old value, and a non-numeric tail is absorbed by the empty catch.
            int index = presUrl.LastIndexOf('=');
            if (index != -1)
                {
                string strAuditId = presUrl.Substring(index + 1, presUrl.Length - index - 1);
                try
                    {
                    auditId = Convert.ToInt64(strAuditId);
                    }
                catch
                    {
                    }
                }
            }

        /// <summary>
        /// Runs when a page finishes loading. Only while a business is active, the window is
        /// visible and no talk is requested or running does it read the store's
        /// kDisablePrescriptionOpenVideo setting. A value of "1" opens the video through
        /// OpenVideo_MouseUp and sets bReqTalk, so later page loads don't request it again.
        /// </summary>
        private void Browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
            {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (RALTEVEX.Domain.StatusInfoDmn.Instance.IsInBusiness && this.Visibility == Visibility.Visible)
                    {
                    if (!bReqTalk && !bTalk)
                        {
                        CommandLog.GetLog().WriteLog(string.Format("未在对讲中，判断是否打开自动对讲。bReqTalk:{0},bTalk:{1}",
                            bReqTalk, bTalk));
                        var flag = RALTEVEX.Domain.Business.StoreDmn.Instance.PcStoreSpecial.configs?.Find(c => c.key == "kDisablePrescriptionOpenVideo")?.value;
                        if (flag == "1")
                        {
                            CommandLog.GetLog().WriteLog(string.Format("药店{0} 配置自动打开视频，自动打开视频。", StoreDmn.Instance.ID));
                            this.OpenVideo_MouseUp(this, null);
                            bReqTalk = true;
                        }
                        else
                        {
                            CommandLog.GetLog().WriteLog(string.Format("药店{0} 没配置自动打开视频，不自动打开视频。", StoreDmn.Instance.ID));
                        }
                    }
                    else
                        {
                        CommandLog.GetLog().WriteLog(string.Format("在对讲中或已请求对讲，跳过判断是否打开自动对讲。bReqTalk:{0},bTalk:{1}",
                            bReqTalk, bTalk));
                        }
                    }
            });
            }

        /// <summary>
        /// 刷新处方
        /// </summary>
        public void Refresh()
            {
            // With a known URL the page is just reloaded. With none, the URL is requested again
            // for originBusiId as Prepare does, and the result passes through ShowElectPres, which
            // resets the window. Any exception here is swallowed.
            try
                {
                if (this.PresUrl != "")
                    {
                    if (this.browser == null)
                        {
                        this.browser = new System.Windows.Forms.WebBrowser();
                        Html.Child = browser;
                        }
                    //为电子处方设置对应url
                    browser.Navigate(this.PresUrl);
                    }
                else
                    {
                    if (RALTEVEX.Domain.BusinessDmn.Instance.originBusiId > 0)
                        {
                        loadRing.IsActive = true;
                        tbUrl.Text = "电子处方接收中，请稍等...";
                        SimpleRequest req = new SimpleRequest();
                        req.data = RALTEVEX.Domain.BusinessDmn.Instance.originBusiId;
                        CommandLog.GetLog().WriteLog(string.Format("Refresh BusinessWrapper.AsyncExecute GetPresUrl  req.data : {0}", req.data));
                        BusinessWrapper.AsyncExecute("GetPresUrl", req, (rsp, result, error) =>
                        {
                            if (result)
                                {
                                var presUrl = (rsp as SimpleRespone).data as string;
                                this.ShowElectPres(presUrl);
                                }
                            else
                                {
                                loadRing.IsActive = false;
                                tbUrl.Text = "获取处方地址失败，请稍后刷新重试";
                                }
                        });
                        }
                    else
                        {
                        CommandLog.GetLog().WriteLog(string.Format("Refresh BusinessInfoDmn.Instance.originBusiId <= 0 跳过处方地址获取 BusinessInfoDmn.Instance.originBusiId : {0}",
                        RALTEVEX.Domain.BusinessDmn.Instance.originBusiId));
                        }
                    }
                }
            catch
                {

                }
            }

        /// <summary>
        /// 电子处方审核 尺寸改变函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Browser_SizeChanged(object sender, SizeChangedEventArgs e)
            {
            CommandLog.GetLog().WriteLog(string.Format("Browser_SizeChanged e.PreviousSize.Width={0}, e.PreviousSize.Height={1},e.NewSize.Width={2},e.NewSize.Height={3}",
                e.PreviousSize.Width, e.PreviousSize.Height, e.NewSize.Width, e.NewSize.Height));
            }


        /// <summary>
        /// 重刷右上角按钮点击事件 刷新电子处方
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BorderRefresh_MouseUp(object sender, MouseButtonEventArgs e)
            {
            this.Refresh();
            }

        /// <summary>
        /// Approves the prescription. The steps run in order: refuse repeat clicks while a
        /// submission is pending or before a URL exists, capture the page into jpegBitmapEncoder,
        /// verify the pharmacist, then write the JPEG and call AuthElectPres with result 1 and an
        /// empty reason. The finally block clears the encoder on every exit, including the early
        /// returns.
        /// </summary>
        private void Adopt_MouseUp(object sender, MouseButtonEventArgs e)
            {
            if (isHandling)
                {
                Controler.GetInstance().ShowNotice("处理中请稍后", 1.5);
                return;
                }
            if (string.IsNullOrEmpty(this.presUrl))
                {
                Controler.GetInstance().ShowNotice("电子处方接收中请稍后", 1.5);
                return;
                }

            CommandLog.GetLog().WriteLog("ElectPresWindow Adopt_MouseUp");
            try
                {
                var busiDetail = BusinessDmn.Instance.wxParam;
                var busiType = BusinessDmn.Instance.IsWxPres() && BusinessDmn.Instance.IsWxQuickPres() ? 2 : BusinessDmn.Instance.busiType;
                // Builds an image path under the application folder; busiType 2 and auditId 12345
                // give "<base>TempElectPres\2_12345.jpg". busiType is forced to 2 for quick online
                // prescriptions.
                var fileName = AppDomain.CurrentDomain.BaseDirectory + "TempElectPres\\" + busiType + "_" + auditId + ".jpg";
                // The screenshot is taken before any verification dialog opens or the talk is
                // ended. opType 1 here, and 2 in UnAdopt, is passed to the image composition
                // together with the doctor's name.
                SaveBitmap(fileName, 1, "");

                bool flag = false;
                // Verification by login type: 2 needs a face match, 3 a face match followed by a
                // fingerprint, and 1 a fingerprint. Any other type needs a fingerprint only when
                // needFinger is 1, and otherwise no check. Each check reports through the ref
                // flag, and a failure returns without submitting.
                if (DoctorDmn.Instance.loginType == 2)
                    {
                    // An active talk is ended synchronously with argument 4 and bTalk is cleared
                    // before the face comparison, followed by a 100 ms pause.
                    if (bTalk)
                        {
                        bTalk = false;
                        SimpleRequest req0 = new SimpleRequest();
                        req0.data = 4;
                        BusinessWrapper.SyncExecute("EndTalk", req0, (rsp, result, error) =>
                        {
                            PelveNo.Instance.WriteLog("ElectPresWindow_Adopt_MouseUp business.businessdata.doctorInfo.loginType == 2 SyncExecute EndTalk end");
                        });
                        System.Threading.Thread.Sleep(100);
                        }

                    CommandLog.GetLog().WriteLog("ElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                    Controler.GetInstance().ShowFaceReCompare(ref flag, "审方面部验证");
                    if (!flag)
                        {
                        DestroyEncoder();
                        return;
                        }
                    }
                else if (DoctorDmn.Instance.loginType == 3)
                    {
                    if (bTalk)
                        {
                        bTalk = false;
                        SimpleRequest req0 = new SimpleRequest();
                        req0.data = 4;
                        BusinessWrapper.SyncExecute("EndTalk", req0, (rsp, result, error) =>
                        {
                            PelveNo.Instance.WriteLog("ElectPresWindow_Adopt_MouseUp business.businessdata.doctorInfo.loginType == 2 SyncExecute EndTalk end");
                        });
                        System.Threading.Thread.Sleep(100);
                        }

                    CommandLog.GetLog().WriteLog("ElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                    Controler.GetInstance().ShowFaceReCompare(ref flag, "审方面部验证");
                    if (!flag)
                        {
                        DestroyEncoder();
                        return;
                        }
                    else
                        {
                        Controler.GetInstance().ShowFingerAuth(ref flag);
                        if (!flag)
                            {
                            DestroyEncoder();
                            return;
                            }
                        }
                    }
                else if (DoctorDmn.Instance.loginType == 1)
                    {
                    Controler.GetInstance().ShowFingerAuth(ref flag);
                    if (!flag)
                        {
                        DestroyEncoder();
                        return;
                        }
                    }
                else if (needFinger == 1)
                    {
                    Controler.GetInstance().ShowFingerAuth(ref flag);
                    if (!flag)
                        {
                        DestroyEncoder();
                        return;
                        }
                    }


                // A null encoder means SaveBitmap could not capture or composite the page, so
                // nothing is submitted. isHandling is set only after the file is written and
                // AuthElectPres is called.
                if (this.jpegBitmapEncoder != null)
                    {
                    if (SaveImage(fileName))
                        {
                        isHandling = true;
                        business.AuthElectPres(auditId, business.GetBusinessId().ToString(), 1, "");
                        }
                    else
                        {
                        RALTEVEX.Log.PelveNo.Instance.WriteLog("ElectPresWindow SaveImage==false");
                        }
                    }
                else
                    {
                    RALTEVEX.Log.PelveNo.Instance.WriteLog("ElectPresWindow  Adopt_MouseUp IsHaveContent==false||jpegBitmapEncoder==null");
                    }
                }
            finally
                {
                DestroyEncoder();
                }
            }

        /// <summary>
        /// Rejects the prescription. The guards and flow match Adopt_MouseUp, but the reason dialog
        /// comes first, and cancelling it ends the handler with nothing captured. The chosen reason
        /// goes both into the image composition and into AuthElectPres with result 2.
        /// </summary>
        private void UnAdopt_MouseUp(object sender, MouseButtonEventArgs e)
            {
            if (isHandling)
                {
                Controler.GetInstance().ShowNotice("处理中请稍后", 1.5);
                return;
                }
            if (string.IsNullOrEmpty(this.presUrl))
                {
                Controler.GetInstance().ShowNotice("电子处方接收中请稍后", 1.5);
                return;
                }

            CommandLog.GetLog().WriteLog("ElectPresWindow UnAdopt_MouseUp");
            bool flag = false;
            string reason = "";
            // flag is reused: the reason dialog sets it, then each identity check below overwrites
            // it.
            Controler.GetInstance().ShowUnadoptReason(ref flag, ref reason, this);
            if (flag)
                {
                try
                    {
                    var busiDetail = BusinessDmn.Instance.wxParam;
                    var busiType = BusinessDmn.Instance.IsWxPres() && BusinessDmn.Instance.IsWxQuickPres() ? 2 : BusinessDmn.Instance.busiType;
                    var fileName = AppDomain.CurrentDomain.BaseDirectory + "TempElectPres\\" + busiType + "_" + auditId + ".jpg";
                    SaveBitmap(fileName, 2, reason);
                    if (DoctorDmn.Instance.loginType == 2)
                        {
                        if (bTalk)
                            {
                            bTalk = false;
                            SimpleRequest req0 = new SimpleRequest();
                            req0.data = 4;
                            BusinessWrapper.SyncExecute("EndTalk", req0, (rsp, result, error) =>
                            {
                                PelveNo.Instance.WriteLog("ElectPresWindow_UnAdopt_MouseUp business.businessdata.doctorInfo.loginType == 2 SyncExecute EndTalk end");
                            });
                            System.Threading.Thread.Sleep(100);
                            }
                        CommandLog.GetLog().WriteLog("ElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                        Controler.GetInstance().ShowFaceReCompare(ref flag, "审方面部验证");
                        if (!flag)
                            {
                            return;
                            }
                        }
                    else if (DoctorDmn.Instance.loginType == 3)
                        {
                        if (bTalk)
                            {
                            bTalk = false;
                            SimpleRequest req0 = new SimpleRequest();
                            req0.data = 4;
                            BusinessWrapper.SyncExecute("EndTalk", req0, (rsp, result, error) =>
                            {
                                PelveNo.Instance.WriteLog("ElectPresWindow_Adopt_MouseUp business.businessdata.doctorInfo.loginType == 2 SyncExecute EndTalk end");
                            });
                            System.Threading.Thread.Sleep(100);
                            }
                        CommandLog.GetLog().WriteLog("ElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                        Controler.GetInstance().ShowFaceReCompare(ref flag, "审方面部验证");
                        if (!flag)
                            {
                            DestroyEncoder();
                            return;
                            }
                        else
                            {
                            Controler.GetInstance().ShowFingerAuth(ref flag);
                            if (!flag)
                                {
                                DestroyEncoder();
                                return;
                                }
                            }
                        }
                    else if (DoctorDmn.Instance.loginType == 1)
                        {
                        Controler.GetInstance().ShowFingerAuth(ref flag);
                        if (!flag)
                            {
                            return;
                            }
                        }
                    else if (needFinger == 1)
                        {
                        Controler.GetInstance().ShowFingerAuth(ref flag);
                        if (!flag)
                            {
                            return;
                            }
                        }
                    // As in Adopt, a null encoder means no image and no submission. The outer
                    // finally clears the encoder after every path through the try, including the
                    // bare returns above.
                    if (this.jpegBitmapEncoder != null)
                        {
                        if (SaveImage(fileName))
                            {
                            isHandling = true;
                            business.AuthElectPres(auditId, business.GetBusinessId().ToString(), 2, reason);
                            }
                        else
                            {
                            RALTEVEX.Log.PelveNo.Instance.WriteLog("ElectPresWindow UnAdopt_MouseUp SaveImage==false");
                            }
                        }
                    else
                        {
                        RALTEVEX.Log.PelveNo.Instance.WriteLog("ElectPresWindow  UnAdopt_MouseUp IsHaveContent==false||jpegBitmapEncoder==null");
                        }
                    }
                finally
                    {
                    DestroyEncoder();
                    }
                }
            }

        #region 保存
        /// <summary>
        /// 保存jpg图片
        /// </summary>
        /// <returns></returns>
        public bool SaveImage(string fileName)
            {
            // Writes the encoder's JPEG to fileName, overwriting any existing file, and returns
            // whether that worked. Errors such as a missing TempElectPres folder or a null encoder
            // are logged and return false. The stream is disposed in either case.
            bool flag = false;
            System.IO.FileStream fileStream = null;
            try
                {
                fileStream = System.IO.File.Create(fileName);
                this.jpegBitmapEncoder.Save(fileStream);
                fileStream.Flush();
                flag = true;
                }
            catch (Exception ex)
                {
                BusinessLog.GetLog().WriteLog("ElectPresWindow SaveImage() 保存处方截图失败：" + ex.ToString());
                }
            finally
                {
                if (fileStream != null)
                    {
                    fileStream.Dispose();
                    }
                }
            return flag;
            }

        /// <summary>
        /// 销毁编码器
        /// </summary>
        private void DestroyEncoder()
            {
            // Empties the frame list before dropping the reference; both checks tolerate an
            // encoder that is already null.
            if (this.jpegBitmapEncoder?.Frames != null)
                {
                this.jpegBitmapEncoder.Frames.Clear();
                }
            this.jpegBitmapEncoder = null;
            }
        #endregion


        /// <summary>
        /// 取消审核
        /// </summary>
        public void CancelAuth()
            {
            // Ends the business, clears the URL and hides the window; unlike BtnClose_Click it
            // does not call Reset.
            business.EndBusiness(1); //返回开启
            this.PresUrl = "";
            this.Hide();

            }
        /// <summary>
        /// True from a successful AuthElectPres call until ShowAuthResult or ShowElectPres clears
        /// it. While it is set, approve/reject clicks only show a notice.
        /// </summary>
        private bool isHandling = false;

        /// <summary>
        /// 电子处方审核结果
        /// </summary>
        /// <param name="bSuc"></param>
        public void ShowAuthResult(bool bSuc, Exception error, int result, string reason)
            {
            try
                {
                // The manual-refresh tracking is dropped when this result belongs to a different
                // URL than the one last recorded.
                if (lastManualRefreshUrl != PresUrl)
                    {
                    lastManualRefreshUrl = "";
                    continuouslyManualRefreshCount = 0;
                    }
                isHandling = false;
                // On success, an evaluation is uploaded only for businesses that are not online
                // prescriptions; the name switches to the online label when both online checks
                // hold. Reset stops any running talk before EndBusiness is called and the window
                // is cleared and hidden.
                if (bSuc)
                    {
                    string businessName = "处方审核";
                    if (BusinessDmn.Instance.IsWxPres() && BusinessDmn.Instance.IsWxQuickPres())
                        {
                        businessName = "线上处方审核";
                        }
                    if (!BusinessDmn.Instance.IsWxPres())
                        {
                        business.UploadBusiEvaluation(business.GetBusinessId(), BusinessDmn.Instance.busiType, businessName, "无", "", this);
                        }
                    Reset();
                    business.EndBusiness(1);
                    this.PresUrl = "";
                    this.Hide();
                    }
                else
                    {
                    // On failure the error message is shown and the window stays open for another
                    // attempt, unless the business has already ended; in that case the window is
                    // cleared, reset and hidden.
                    CommandLog.GetLog().WriteLog($"ShowAuthResult 处方审核处理失败，异常：{error.Message}，弹出提示框提示药师！");
                    Controler.GetInstance().ShowError(error.Message, 1.5);
                    if (!business.IsInBusiness())
                        {
                        this.PresUrl = "";
                        Reset();
                        Hide();
                        }
                    }
                }
            catch (Exception ex)
                {
                UILog.GetLog().WriteLog(ex.ToString());
                }
            }
        /// <summary>
        /// 电子处方审核结束 界面恢复原始状态
        /// </summary>

        public void Reset()
            {
            // Collapses the video column and its separator and recentres the 960-wide window; on a
            // 1920-wide work area, Left becomes (1920 - 960) / 2 = 480.
            this.VideoColumDef.Width = new GridLength(0);
            this.VideoColumSepDef.Width = new GridLength(0);
            this.Width = 960;
            Left = (SystemParameters.WorkArea.Width - this.Width) / 2;

            OpenVideo.Visibility = Visibility.Hidden;
            isVideoOpen = false;

            // Stops both timers; once checkTimer stops, a pending video request no longer raises
            // the timeout text.
            if (this.timeTimer != null && this.timeTimer.IsEnabled)
                {
                this.timeTimer.Stop();
                }
            if (this.checkTimer != null && this.checkTimer.IsEnabled)
                {
                this.checkTimer.Stop();
                }
            VideoButtonString.Content = "打开视频";
            // Clears the request flag and stops a running talk with argument 4, the same call the
            // failure path of ShowTalkResult makes.
            this.bReqTalk = false;
            if (this.bTalk)
                {
                this.bTalk = false;
                PelveNo.Instance.WriteLog("ElectPresWindow_Reset StopTalk");
                business.StopTalk(4);
                }
            bRefreshed = false;
            // The page is blanked rather than the browser disposed, so ShowElectPres reuses the
            // same instance.
            browser?.Navigate("about:blank");
            tbUrl.Text = "";
            }
        /// <summary>
        /// 保存图片
        /// </summary>
        private void SaveBitmap(string fileName, int opType, string reason)
            {
            // Captures the browser as a bitmap and retries empty captures. It then composites the
            // image with opType, the doctor's full name and the reason into jpegBitmapEncoder.
            // Every failure is only logged, and callers see the outcome only through
            // jpegBitmapEncoder.
            try
                {
                DateTime begin = DateTime.Now;
                System.Drawing.Bitmap bitmap = ImageHelper.GetBrowserImage(browser);
                // When the first capture is empty and fewer than 3 failures are counted, up to two
                // more captures are taken 50 ms apart, and each empty one adds to the count.
                // Starting from 0, three empty captures leave the count at 2, and the next call
                // retries again and can reach 4. The call after that skips the retries and enters
                // the else branch, which resets the count to 0 because 4 < 6. A non-empty first
                // capture also resets it.
                if (!ImageHelper.IsPictureHasContent(bitmap) && this.totalFailContinuously < 3)
                    {
                    for (int i = 0; i < 2; i++)
                        {
                        BusinessLog.GetLog().WriteLog(string.Format("浏览器截图失败，重试第{0}次", i + 1));
                        bitmap = ImageHelper.GetBrowserImage(browser);
                        if (ImageHelper.IsPictureHasContent(bitmap))
                            {
                            break; //截取到图退出
                            }
                        else
                            {
                            this.totalFailContinuously++;
                            }
                        System.Threading.Thread.Sleep(50);
                        }
                    }
                else
                    {
                    if (this.totalFailContinuously < 6)
                        {
                        this.totalFailContinuously = 0;
                        }
                    }
                // Still empty after the retries: the bitmap is disposed and an exception is
                // thrown, so the catch logs it and no composition happens.
                if (!ImageHelper.IsPictureHasContent(bitmap))
                    {
                    bitmap?.Dispose();
                    throw new Exception("浏览器截图为空");
                    }
                TimeSpan timeSpan = DateTime.Now - begin;
                UserLog.GetLog().WriteLog(string.Format("浏览器截图完成，耗时 {0} ms", timeSpan.TotalMilliseconds));
                begin = DateTime.Now;
                // The composed image is written into jpegBitmapEncoder through the ref argument,
                // and fileName is passed along as well. The source bitmap is disposed right after,
                // before the result is checked.
                bool result = ImageHelper.CombinePictureNotWrite(bitmap, opType, RALTEVEX.Domain.DoctorDmn.Instance.fullName, reason, fileName, ref jpegBitmapEncoder);
                timeSpan = DateTime.Now - begin;
                UserLog.GetLog().WriteLog(string.Format("叠加图片完成，耗时 {0} ms", timeSpan.TotalMilliseconds));
                bitmap.Dispose();
                if (!result)
                    {
                    throw new Exception("叠加图片失败");
                    }
                }
            catch (Exception ex)
                {
                BusinessLog.GetLog().WriteLog("保存处方截图失败：" + ex.ToString());
                }
            }


        /// <summary>
        /// 关闭界面按钮 点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
            {
            // Asks for confirmation; only a yes ends the business, resets the window and hides it.
            if (Controler.GetInstance().ShowChoice("是否确定要取消此次审核？"))
                {
                business.EndBusiness(1);
                Reset();
                Hide();
                }
            }

        /// <summary>
        /// 单签撤销调用
        /// </summary>
        public void OnUserCancel()
            {

            }

        /// <summary>
        /// 定时器时间处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TimeTimerFunc(object sender, EventArgs e)
            {
            // Runs each second during a talk. With AlertTime "5", the notice appears once the
            // Minutes part of the talk time reaches 5, and the timer stops, so the alert shows
            // once per talk. An invalid or non-positive AlertTime stops the timer on the first
            // tick. TimeSpan.Minutes is the 0–59 minutes part of the duration.
            try
                {
                // Does nothing once the window is no longer loaded.
                if (!this.IsLoaded)//主窗体被关闭
                    {
                    return;
                    }
                TimeSpan t = business.GetTalkTime();
                if (Validate.IsInteger(alerttime) && Convert.ToInt32(alerttime) > 0 && t.Minutes >= Convert.ToInt32(alerttime))
                    {
                    Controler.GetInstance().ShowNotice(string.Format("视频打开已超过{0}分钟，请注意时间。", alerttime), 3);
                    timeTimer.Stop();
                    }
                else if (!Validate.IsInteger(alerttime) || Convert.ToInt32(alerttime) <= 0)
                    {
                    timeTimer.Stop();
                    }
                }
            catch (Exception ex)
                {
                UILog.GetLog().WriteLog(ex.ToString());
                }
            }

        /// <summary>
        /// While a request time is set, each tick compares the Seconds part of the elapsed time
        /// with 30. For example, 45 s elapsed gives 45 &gt; 30, so the timeout text and a reopen
        /// button are shown. The timer keeps running until RequestTalk or Reset stops it, so this
        /// repeats on each tick.
        /// </summary>
        public void CheckTimerFunc(object sender, EventArgs e)
            {
            //检查是否已请求 未收到响应30秒后提示超时
            if (this.requestTime != DateTime.MinValue)
                {
                TimeSpan t = DateTime.Now - this.requestTime;
                if (t.Seconds > 30)
                    {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        this.VideoErrorTip.Text = "启动视频超时，药店端没有响应";
                        this.VideoButtonString.Content = "重新打开";
                        this.OpenVideo.Visibility = Visibility.Visible;
                    });
                    }
                }
            }

        /// <summary>
        /// Requests a video talk. It refuses for online prescriptions and when no camera or
        /// microphone is found; otherwise it sends a custom message on a background task and hides
        /// the button at once. The button reappears with reopen text after a send failure or a
        /// timeout.
        /// </summary>
        private void OpenVideo_MouseUp(object sender, MouseButtonEventArgs e)
            {
            if (RALTEVEX.Domain.BusinessDmn.Instance.IsWxPres())
                {
                Controler.GetInstance().ShowNotice("线上处方审核不支持打开视频", 1.5);
                CommandLog.GetLog().WriteLog("OpenVideo_MouseUp失败，线上处方审核不支持打开视频");
                return;
                }
            //打开视频通话
            if (Camera.Count() == 0)
                {
                Controler.GetInstance().ShowError("没有摄像头", 1.5);
                CommandLog.GetLog().WriteLog("OpenVideo_MouseUp失败，没有摄像头");
                return;
                }
            if (Mics.Count() == 0)
                {
                Controler.GetInstance().ShowError("没有麦克风", 1.5);
                CommandLog.GetLog().WriteLog("OpenVideo_MouseUp失败，没有麦克风");
                return;
                }

            Task task = new Task(new Action(() =>
            {
                try
                    {
                    dynamic json = new JObject();
                    json.doctorId = DoctorDmn.Instance.account;
                    json.cmdType = 1;
                    string value =
                        JsonConvert.SerializeObject(json,
                            new JsonSerializerSettings()
                                {
                                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
                                });
                    CommandLog.GetLog().WriteLog("开始调用PharmacistSendCustomMsg接口");
                    int result = ConsultSDK.PharmacistSendCustomMsg(value);
                    requestTime = DateTime.Now;
                    if (!checkTimer.IsEnabled)
                        {
                        checkTimer.Start();
                        }
                    // Back on the UI thread, the first request widens the window to 1280 with a
                    // 320-wide video column and recentres it: Left = (1920 - 1280) / 2 = 320 on a
                    // 1920-wide work area. Later requests keep that layout. A non-zero SDK result
                    // is shown as an error code with a reopen button.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!isVideoOpen)
                            {
                            this.VideoColumDef.Width = new GridLength(320);
                            this.VideoColumSepDef.Width = new GridLength(1);
                            this.Width = 1280;
                            Left = (SystemParameters.WorkArea.Width - this.Width) / 2;
                            isVideoOpen = true;
                            UILog.GetLog().WriteLog(string.Format("OpenVideo_MouseUp Set VideoColumDef.Width = {0} VideoColumSepDef.Width = {1} this.Width = {2} this.Left = {3}",
                                VideoColumDef.Width.Value, VideoColumSepDef.Width.Value, this.Width, this.Left));
                            }

                    if (result != 0)
                        {
                        CommandLog.GetLog().WriteLog(string.Format("调用PharmacistSendCustomMsg接口失败，错误码{0}", result));
                        this.VideoErrorTip.Text = "发送请求命令失败，错误码：" + result;
                        this.VideoButtonString.Content = "重新打开";
                        this.OpenVideo.Visibility = Visibility.Visible;
                        }
                    else
                        {
                        CommandLog.GetLog().WriteLog("调用PharmacistSendCustomMsg接口成功");
                        this.VideoErrorTip.Text = "视频接通中，请稍等";
                        }

                    }));
                    }
                catch
                    {

                    }
            }));
            task.Start();
            OpenVideo.Visibility = Visibility.Hidden;
            }

        /// <summary>
        /// Starts receiving the talk unless one is already active. It sets bTalk, clears bReqTalk,
        /// stops the timeout check and resets requestTime. It then passes both TalkArea handles
        /// with their sizes in device pixels; a 320 x 240 area at 144 DPI becomes 480 x 360.
        /// </summary>
        public void RequestTalk(bool bVideo)
            {
            if (!bTalk)
                {
                this.bReqTalk = false;
                //启动对讲
                bTalk = true;
                if (this.checkTimer != null && this.checkTimer.IsEnabled)
                    {
                    checkTimer.Stop();
                    requestTime = DateTime.MinValue;
                    }
                business.ReceiveTalk(winLocal.Child.Handle, winRemote.Child.Handle,
                    new System.Drawing.Rectangle(0, 0, (int)(winLocal.ActualWidth * (dpi / 96f)), (int)(winLocal.ActualHeight * (dpi / 96f))),
                    new System.Drawing.Rectangle(0, 0, (int)(winRemote.ActualWidth * (dpi / 96f)), (int)(winRemote.ActualHeight * (dpi / 96f))), this);
                }
            }
        /// <summary>
        /// On success the retry count resets, the talk-length timer starts and the status text is
        /// cleared.
        /// </summary>
        public void ShowTalkResult(bool result, Exception error)
            {
            if (result)
                {
                //对讲成功
                trycount = 0;
                if (!this.timeTimer.IsEnabled)
                    {
                    timeTimer.Start();
                    }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.VideoErrorTip.Text = "";
                }));
                }
            else
                {
                // On failure it sleeps 500 ms and calls ReceiveTalk again while trycount is below
                // 2. Counts 0 and 1 both retry, so at most two retries happen before it stops the
                // talk, clears both flags, resets the count and shows the error message.
                if (trycount < 2)
                    {
                    System.Threading.Thread.Sleep(500);
                    BusinessLog.GetLog().WriteLog("启动对讲失败重试");
                    business.ReceiveTalk(winLocal.Child.Handle, winRemote.Child.Handle,
                        new System.Drawing.Rectangle(0, 0, (int)(winLocal.ActualWidth * (dpi / 96f)), (int)(winLocal.ActualHeight * (dpi / 96f))),
                        new System.Drawing.Rectangle(0, 0, (int)(winRemote.ActualWidth * (dpi / 96f)), (int)(winRemote.ActualHeight * (dpi / 96f))), this);
                    trycount++;
                    return;
                    }
                trycount = 0;
                PelveNo.Instance.WriteLog("ElectPresWindow_ShowTalkResult StopTalk");
                business.StopTalk(4);
                bTalk = false;
                bReqTalk = false;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.VideoErrorTip.Text = "启动视频对讲失败，" + error.Message;
                }));
                }
            }
        /// <summary>
        /// Shows the ended message through the dispatcher. Both talk flags are cleared in finally,
        /// so automatic video opening is allowed again even if queuing the UI update throws.
        /// </summary>
        public void EndTalk()
            {
            try
                {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                        {
                        this.VideoErrorTip.Text = "视频对讲已结束";
                        }
                    catch
                        {

                        }
                }));
                }
            catch (Exception ex)
                {
                UILog.GetLog().WriteLog(ex.ToString());
                }
            finally
                {
                this.bReqTalk = false;
                this.bTalk = false;
                }
            }
        }
    }
