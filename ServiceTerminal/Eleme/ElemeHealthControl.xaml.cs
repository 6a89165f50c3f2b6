/*
 * Hosts an embedded Chromium browser pointed at a configured platform address, with a side panel
 * that fetches drug usage and dosage and writes it back into the page. A one-second timer starts
 * whenever an address is set. Load-start, load-end and load-error callbacks update shared flags
 * and stop that timer. A fill run starts from the panel's action or from a "MainWindow:Ctrl+Space"
 * message. A script first reads drug names from the page, then the panel's GetDrugInfos runs on a
 * background task, and its success callback adjusts the frequency text and injects a second script
 * that fills each matching drug's fields. Every step uses the current browser field, which Refresh
 * replaces.
 */
namespace WorkStation.UI.Eleme
{
    using CefSharp;
    using CefSharp.Wpf;
    using global::Common.Tools;
    using RALTEVEX.Domain;
    using RALTEVEX.Log;
    using RALTEVEX.Trade.OldWebService;
    using GalaSoft.MvvmLight.Messaging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using WorkStation.UI.Common;

    /// <summary>
    /// ElemeHealthControl.xaml 的交互逻辑
    /// </summary>
    public partial class ElemeHealthControl : UserControl
    {
        /// <summary>
        /// Windows character-message code passed to SendKeyEvent, so each typed character reaches
        /// the page as a character message rather than as a key press.
        /// </summary>
        private const int WM_CHAR = 0x0102;

        /// <summary>
        /// Created by Init on first load or rebuilt by Refresh; every script call and zoom command
        /// goes through whichever instance this field holds at that moment.
        /// </summary>
        private ChromiumWebBrowser browser; //CEF组件

        /// <summary>
        /// Only Init assigns this, from the server config; Refresh reloads whatever it holds, so a
        /// Refresh before any Init sets an empty address.
        /// </summary>
        private string url = "";
        /// <summary>
        /// Set only after Init completes without throwing; UserControl_Loaded checks it so later
        /// Loaded events do not repeat Init.
        /// </summary>
        private bool bInit = false;

        /// <summary>
        /// Keeps InitHtmlPresCheckControl to one successful run, so the usage panel is added to its
        /// container once even though Loaded can fire again.
        /// </summary>
        private bool isInitHtmlPresCheck;

        /// <summary>
        /// Set by FrameLoadEnd and never cleared by Init or Refresh, so after the first finished
        /// load the timer's timeout branch can no longer fire.
        /// </summary>
        private bool isWebLoaded;   //网页是否加载完成
        private bool isWebLoading;  //网页是否正在加载
        /// <summary>
        /// Start of the 15-second window measured by WatchTimerFunc; Init and Refresh reset it each
        /// time they set an address.
        /// </summary>
        private DateTime setAddressTime = DateTime.MinValue;    //记录最近加载网址的时间
        private DateTime loadStartTime = DateTime.MinValue; //记录CEF加载网页开始时间，用于记录加载耗时
        /// <summary>
        /// Ticks once a second after Init or Refresh until a load ends, a load fails with a real
        /// error, or the timeout branch stops it.
        /// </summary>
        private DispatcherTimer watchTimer = new DispatcherTimer(); //加载网页超时定时器

        /// <summary>
        /// One panel instance reused for every fill run; it gathers the usage data and shows the
        /// status text this control assigns to PromptMessage.
        /// </summary>
        private AcquireUsageAndDosageOfMultipleDurg usageAndDosageOfDurgControl = new AcquireUsageAndDosageOfMultipleDurg();
        /// <summary>
        /// True while the background task of a fill run executes; both the panel action and the
        /// shortcut return early while it is set.
        /// </summary>
        bool IsGettingUsageAndDosage;
        /// <summary>
        /// Records which trigger started the current run, true for the shortcut message and false
        /// for the panel action; it is only written to the log.
        /// </summary>
        bool isShortCut;

        public ElemeHealthControl()
        {
            this.InitializeComponent();
            this.watchTimer.Tick += new EventHandler(WatchTimerFunc); //设置定时器时间到的调用方法         
            this.watchTimer.Interval = new TimeSpan(0, 0, 0, 1); //设置定时器间隔为 1秒         
        }

        /// <summary>
        /// 检查网页是否加载超时
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">提供定时器事件数据</param>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try
            {
                // The timeout applies only while no frame has started or finished loading; once
                // FrameLoadStart sets isWebLoading, only FrameLoadEnd or LoadError stops the
                // timer.
                if (!this.IsWebLoaded && !this.isWebLoading)
                {
                    // Example: the address is set at T and no frame starts; the first tick at or
                    // after T+15 s stops the timer. Stopping the timer is the only action taken on
                    // timeout, and the page is not reloaded.
                    if ((DateTime.Now - setAddressTime).TotalSeconds >= 15)
                    {
                        #region 如果加载超时
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.watchTimer.Stop(); //停止计时触发
                        }));
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        #region 属性
        /// <summary>
        /// Writing this also decides whether WatchTimerFunc's timeout branch can fire, because the
        /// tick checks the same field.
        /// </summary>
        public bool IsWebLoaded { get { return this.isWebLoaded; } set { this.isWebLoaded = value; } }
        #endregion

        /// <summary>
        /// Appends "次" to each frequency so the value can match an option's text in the page's
        /// frequency dropdown, which SetDosageJS compares against. For example, "3" becomes "3次",
        /// and a null frequency becomes "次". A null list returns unchanged. The items are changed
        /// in place.
        /// </summary>
        private void HandleDrugUsageAndDosage(ref List<DrugUsageElemData> drugs)
        {
            if (drugs == null)
                return;
            foreach (DrugUsageElemData drugData in drugs)
            {
                drugData.frequency += "次";
            }
        }

        #region 初始化CEF控件
        /// <summary>
        /// 初始化CEF浏览器
        /// </summary>
        private void Init()
        {
            try
            {
                // The browser is built and wired only once here; a later Init reuses the existing
                // instance and only reassigns its size and address.
                if (browser == null)
                {
                    browser = new ChromiumWebBrowser();

                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd; //当网页加载结束后 触发此事件
                    browser.LoadError += Browser_LoadError; //当网页加载出错后 触发此事件                                         
                    browser.PreviewMouseDown += Browser_PreviewMouseDown;
                    browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                }
                // Adds the browser only to an empty host, so a host that already holds a child is
                // left as it is.
                if (this.Html.Children.Count == 0)
                {
                    this.Html.Children.Add(browser);
                }

                // Gives the browser the host's current layout size as fixed numbers;
                // Html_SizeChanged keeps them in step afterwards.
                browser.Width = this.Html.ActualWidth;
                browser.Height = this.Html.ActualHeight;
                // Reads the address from the shared server config and keeps it in url, which
                // Refresh reuses.
                url = systemDmn.Instance.ServerConfig.eleme_platform_url;
                browser.Address = url;
                // Setting Address starts navigation, so the time is stamped here to open the
                // window that WatchTimerFunc measures.
                setAddressTime = DateTime.Now;  //设置地址，触发计时开始
                // Starts the timer only if it is stopped, so a running watch keeps ticking while
                // setAddressTime above still restarts its window.
                if (!this.watchTimer.IsEnabled)
                {
                    this.watchTimer.Start(); //开始计时
                }

                CommandLog.GetLog().WriteLog(string.Format("ElemeHealthControl Init browser.Address = {0}", this.url));
                // This handler is attached on every Init call, and Init runs only while bInit is
                // false. The browser built by Refresh gets the same Browser_PreviewTextInput.
                browser.PreviewTextInput += Browser_PreviewTextInput;
                bInit = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 重新加载网页
        /// </summary>
        public void Reload()
        {
            // Same effect as Refresh: the browser is rebuilt rather than only the page being
            // reloaded.
            Refresh();
        }

        /// <summary>
        /// 重新加载网页
        /// </summary>
        public void Refresh()
        {
            try
            {
                // Detaches every handler from the old browser and clears its menu handler before
                // removing and disposing it, so the disposed instance raises no more callbacks
                // into this control.
                if (browser != null)
                {
                    browser.FrameLoadStart -= Browser_FrameLoadStart;
                    browser.FrameLoadEnd -= Browser_FrameLoadEnd; //当网页加载结束后 触发此事件
                    browser.LoadError -= Browser_LoadError; //当网页加载出错后 触发此事件
                    browser.PreviewMouseDown -= Browser_PreviewMouseDown;
                    browser.PreviewMouseWheel -= CefWebBrowser_PreviewMouseWheel;
                    browser.PreviewTextInput -= Browser_PreviewTextInput;
                    browser.MenuHandler = null;
                    this.Html.Children.Remove(browser);
                    browser.Dispose();
                    this.browser = null;
                }
                // Always builds a fresh browser and wires the same six handlers that Init
                // attaches.
                browser = new ChromiumWebBrowser();

                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd; //当网页加载结束后 触发此事件
                browser.LoadError += Browser_LoadError; //当网页加载出错后 触发此事件
                browser.PreviewMouseDown += Browser_PreviewMouseDown;
                browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                browser.PreviewTextInput += Browser_PreviewTextInput;

                // Clears the host completely rather than removing one child, so the new browser
                // becomes its only child.
                if (this.Html.Children.Count != 0)
                {
                    this.Html.Children.Clear();
                }
                this.Html.Children.Add(browser);

                browser.Width = this.Html.ActualWidth;
                browser.Height = this.Html.ActualHeight;
                // Reuses url from the last Init; the server config is not read again here.
                browser.Address = url;
                setAddressTime = DateTime.Now;  //设置地址，触发计时开始
                if (!this.watchTimer.IsEnabled)
                {
                    this.watchTimer.Start(); //开始计时
                }

                CommandLog.GetLog().WriteLog(string.Format("ElemeHealthControl Refresh browser.Address = {0}", this.url));
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void Browser_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Forwards each character of the composed text, including IME output, to the browser host
        /// one at a time with zero modifier flags. For example, input "ab" produces two
        /// SendKeyEvent calls. Marking the event handled ends its WPF routing here.
        /// </summary>
        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            var text = args.Text;
            for (int i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                //发送WM_CHAR，可以输入中文
                var browserHost = browser.GetBrowser().GetHost();
                browserHost.SendKeyEvent(WM_CHAR, ch, 0);
            }
            args.Handled = true;
        }



        /// <summary>
        /// 当网页加载发生错误时
        /// 调用该方法
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">提供有关错误加载的描述</param>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            //上次请求未完成,请求又被覆盖，不处理
            if (e.ErrorCode == CefErrorCode.None || e.ErrorCode == CefErrorCode.Aborted)
                return;

            // For other errors, the watch timer is stopped but isWebLoaded stays false and
            // isWebLoading keeps whatever FrameLoadStart set; no retry is made. The timer belongs
            // to the control's dispatcher, so the stop is queued there instead of being called
            // from the browser's callback thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.watchTimer.Stop(); //停止计时触发
            }));
        }

        /// <summary>
        /// 当网页开始加载时
        /// 调用该方法
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">提供有关框架加载的描述</param>
        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Runs for each frame that starts loading, subframes included; each start overwrites
            // loadStartTime, so the logged duration counts from the most recent start.
            CommandLog.GetLog().WriteLog(string.Format("ElemeHealthControl browser load {0} start", e.Url));
            loadStartTime = DateTime.Now;
            this.isWebLoading = true;
        }

        /// <summary>
        /// 当网页结束加载时
        /// 调用该方法
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">提供有关框架加载的描述</param>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Logs elapsed milliseconds since the latest FrameLoadStart; for example, a start at
            // 12.0 s and an end at 13.5 s logs 1500ms.
            CommandLog.GetLog().WriteLog(string.Format("ElemeHealthControl browser load {0} end, Time used {1}ms", e.Url, (DateTime.Now - loadStartTime).TotalMilliseconds));

            // The first frame to finish stops the timer and marks the page loaded; both flags are
            // changed on the dispatcher together with the stop.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.watchTimer.Stop(); //停止计时触发
                this.isWebLoaded = true;
                this.isWebLoading = false;
            }));
        }

        #endregion

        /// <summary>
        /// Loaded can fire again when the control is shown again. The two flags keep browser and
        /// panel setup to one time. The shortcut registration is repeated on each Loaded and undone
        /// in UserControl_Unloaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bInit)
            {
                Init();
            }
            if (!isInitHtmlPresCheck)
            {
                InitHtmlPresCheckControl();
            }
            // Subscribes to string messages sent with the token "MainWindow:Ctrl+Space"; each one
            // starts a fill run through OnShortCutOfGetUsageAndDosage.
            Messenger.Default.Register<string>(this, "MainWindow:Ctrl+Space", OnShortCutOfGetUsageAndDosage);
        }

        /// <summary>
        /// The button rebuilds the browser through Refresh instead of reloading the current page.
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the browser's fixed Width and Height equal to the host's actual size; the null
        /// check covers size changes that happen before Init.
        /// </summary>
        private void Html_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(browser != null)
            {
                browser.Width = this.Html.ActualWidth;
                browser.Height = this.Html.ActualHeight;
            }
        }

        /// <summary>
        /// Whether the side column is expanded; only DoExpand and DoShrink set it.
        /// </summary>
        bool isExpand;
        private void PresCheckExpand_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            DoExpand();
        }

        /// <summary>
        /// Queued on the dispatcher so it can be called from any thread; it hides the expand handle
        /// and widens the panel column to 192.
        /// </summary>
        private void DoExpand()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                isExpand = true;
                this.presCheckExpand.Visibility = Visibility.Hidden;
                PresCheckColumnDefine.Width = new GridLength(192);
            }));
        }

        /// <summary>
        /// Zooms only while Ctrl is held; otherwise the event is left untouched. A positive delta
        /// zooms in, a negative delta zooms out, and a zero delta only marks the event handled.
        /// Exceptions from the zoom commands are dropped.
        /// </summary>
        private void CefWebBrowser_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                return;
            }
            try
            {
                if (e.Delta > 0)
                {
                    browser.ZoomInCommand.Execute(null);
                }
                else if (e.Delta < 0)
                {
                    browser.ZoomOutCommand.Execute(null);
                }
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reverse of DoExpand: shows the expand handle again and narrows the column to 2. The side
        /// panel receives this as its ShrinkAction, so it collapses itself through this method.
        /// </summary>
        private void DoShrink()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                isExpand = false;
                this.presCheckExpand.Visibility = Visibility.Visible;
                PresCheckColumnDefine.Width = new GridLength(2);
            }));
        }

        #region 药品用法用量美化功能

        /// <summary>
        /// Wires the panel's GetDrugInfoFromHtml action to start a fill run unless one is running,
        /// hands DoShrink to the side panel, and adds the usage panel to its container. The flag is
        /// set last, so a throw leaves it false and the next Loaded runs this again.
        /// </summary>
        private void InitHtmlPresCheckControl()
        {
            try
            {
                usageAndDosageOfDurgControl.GetDrugInfoFromHtml = () =>
                {
                    if (IsGettingUsageAndDosage)
                    {
                        return;
                    }
                    isShortCut = false;
                    GetDrugUsageAndDosage();
                };
                presCheckControl.ShrinkAction = DoShrink;
                presCheckControl.container.Children.Add(usageAndDosageOfDurgControl);
                isInitHtmlPresCheck = true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ElemeHealthControl.caml.cs InitHtmlPresCheckDataContext", ex);
            }
        }

        /// <summary>
        /// Each run follows this order: clear the panel, read drug names from the page by script
        /// while blocking until it returns, stop if none are found, then call the panel's
        /// GetDrugInfos on a background task. Results come back through
        /// OnGetDrugUsageAndDosageSuccess, which is assigned just before that call.
        /// </summary>
        private void GetDrugUsageAndDosage()
        {
            PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml isShortCut={isShortCut}");
            // Invoke rather than BeginInvoke, so the previous list is cleared before reading
            // starts.
            this.Dispatcher.Invoke(new Action(() =>
            {
                usageAndDosageOfDurgControl.Clear();
            }));
            var drugParams = GetDrugInfoFromHtml();
            PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml drugParams.count={drugParams?.Count}");
            if (drugParams == null || drugParams.Count == 0)
                return;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The flag is raised inside the task and dropped in finally, so it covers the
                    // GetDrugInfos call whether that returns or throws; a throw shows a generic
                    // message in the panel.
                    IsGettingUsageAndDosage = true;
                    usageAndDosageOfDurgControl.OnGetUsageSuccess = OnGetDrugUsageAndDosageSuccess;
                    usageAndDosageOfDurgControl.GetDrugInfos(drugParams);
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("ElemeHealthControl GetDrugInfoFromHtml", ex);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        usageAndDosageOfDurgControl.PromptMessage = "未知异常";
                    }));
                }
                finally
                {
                    IsGettingUsageAndDosage = false;
                }
            });
        }

        /// <summary>
        /// Turns the page script's JSON text into parameters. An empty string, returned when no
        /// drug elements exist, deserializes to null and shows the no-drugs prompt. A null script
        /// result makes the deserializer throw, which shows the exception prompt. Entries whose
        /// fullName is null, empty or whitespace are dropped; for example,
        /// [{"fullName":"A"},{"fullName":" "}] keeps one entry. Every failure returns null.
        /// </summary>
        private List<DrugUsageElemParam> GetDrugInfoFromHtml()
        {
            try
            {
                usageAndDosageOfDurgControl.PromptMessage = "";
                var rawData = GetRawDrugInfoFromHtml();
                PelveNo.Instance.WriteLog($"ElemeHealthControl GetDrugInfoFromHtml drugs rawData={rawData}");
                var drugs= JsonConvert.DeserializeObject<List<DrugUsageElemParam>>(rawData);
                if (drugs == null || drugs.Count==0)
                {
                    PelveNo.Instance.WriteLog("ElemeHealthControl GetDrugInfoFromHtml (drugs == null || drugs.Count == 0)");
                    PelveNo.Instance.WriteLog($"ElemeHealthControl GetDrugInfoFromHtml drugs rawData={rawData}");
                    usageAndDosageOfDurgControl.PromptMessage = "未从网页获取到药品";
                    return null;
                }
                var filteredDrugs = drugs.FindAll(drug => {
                    if (drug == null
                    || string.IsNullOrEmpty(drug.fullName?.Trim())
                    ) return false;
                    return true;
                });
                if (filteredDrugs == null || filteredDrugs.Count == 0)
                {
                    PelveNo.Instance.WriteLog("ElemeHealthControl GetDrugInfoFromHtml (filteredDrugs == null || filteredDrugs.Count == 0)");
                    PelveNo.Instance.WriteLog($"ElemeHealthControl GetDrugInfoFromHtml filteredDrugs rawData={rawData}");
                    usageAndDosageOfDurgControl.PromptMessage = "从网页获取的数据缺少药品名";
                    return null;
                }
                return filteredDrugs;
            }
            catch (Exception ex)
            {
                usageAndDosageOfDurgControl.PromptMessage = "未从网页获取药品异常";
                PelveNo.Instance.WriteLog($"ElemeHealthControl GetDrugInfoFromHtml ", ex);
            }
            return null;
        }

        /// <summary>
        /// Runs GetDrugInfoJS in the main frame and blocks until it finishes; a successful string
        /// result is returned as is, and any other outcome returns null after logging the script
        /// message.
        /// </summary>
        private string GetRawDrugInfoFromHtml()
        {
            var task = browser.GetBrowser().MainFrame.EvaluateScriptAsync(GetDrugInfoJS());
            var script = task.GetAwaiter().GetResult();
            if (script?.Success == true)
            {
                return script.Result as string;
            }

            PelveNo.Instance.WriteLog($"ElemeHealthControl GetRawDrugInfoFromHtml script.message={script.Message}");
            return null;
        }

        /// <summary>
        /// Appends "次" to each frequency, serializes the list, and hands the resulting text to
        /// SetDrugToHtml. Any exception is logged, and a prompt is set on the panel through the
        /// dispatcher.
        /// </summary>
        private void OnGetDrugUsageAndDosageSuccess(List<DrugUsageElemData> drugs)
        {
            try
            {
                PelveNo.Instance.WriteLog($"ElemeHealthControl OnGetDrugUsageAndDosageSuccess start");
                HandleDrugUsageAndDosage(ref drugs);
                var drugJson = JsonConvert.SerializeObject(drugs);
                // The JSON is encoded with Encoding.Default, converted to UTF-8 bytes, then
                // decoded as UTF-8, so characters that the default code page can represent come
                // back unchanged.
                var raw = Encoding.Default.GetBytes(drugJson);
                var converted = Encoding.Convert(Encoding.Default, Encoding.UTF8, raw);
                var utf8Json = Encoding.UTF8.GetString(converted);
                SetDrugToHtml(utf8Json);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    usageAndDosageOfDurgControl.PromptMessage = "设置用法用量异常";
                }));
                PelveNo.Instance.WriteLog($"ElemeHealthControl OnGetDrugUsageAndDosageSuccess", ex);
            }
        }

        /// <summary>
        /// All work is queued on the dispatcher. Null or empty JSON only sets a prompt. Otherwise
        /// SetDosageJS runs in the main frame and waits for the result. A successful response means
        /// only that the script ran without error, not that any field matched. Exceptions inside
        /// the try are logged and leave the prompt unchanged.
        /// </summary>
        private void SetDrugToHtml(string drugJson)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrEmpty(drugJson))
                {
                    usageAndDosageOfDurgControl.PromptMessage = "没有获取到药品信息Json";
                    PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml drugJson={drugJson}");
                    return;
                }

                PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml json!=null");
                try
                {
                    var frame = browser.GetBrowser().MainFrame;
                    var response = ExecutingJS(frame, SetDosageJS(drugJson));
                    PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml ExecutingJS response.Success=={response?.Success}");
                    if (response != null && response.Success)
                    {
                        usageAndDosageOfDurgControl.PromptMessage = "已经设置用法用量";
                    }
                    else
                    {
                        usageAndDosageOfDurgControl.PromptMessage = "设置用法用量失败";
                        PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml response.Success={response?.Success} response.Message={response?.Message}");
                    }                   
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog($"ElemeHealthControl SetDrugToHtml", ex);

                }
            }));
        }
        /// <summary>
        /// Builds a script of helper functions plus a function that runs at once. The argument is
        /// serialized a second time, so the JSON array text becomes a quoted script string that
        /// JSON.parse turns back into objects. For example, [{"fullName":"A"}] is passed as
        /// "[{\"fullName\":\"A\"}]". Every drug element is compared with every entry by exact
        /// fullName, and each match fills usage, freUnit, frequency, dosage and dosUnit.
        /// </summary>
        private string SetDosageJS(string dosage)
        {
            // A field is found through the .input-part whose text contains a label, then by
            // selector and index. SetSelector opens the dropdown, finds its options through the
            // aria-controls id, clicks each option whose trimmed text matches case-insensitively,
            // and clicks the arrow when no list or match exists. SetInput empties the box, inserts
            // the value and raises focus, input and blur. Empty values leave a field untouched.
            return @"function RaiseEvent(element,eventType,eventName){
        if ('createEvent' in document) {
        var evt = document.createEvent(eventType);
        evt.initEvent(eventName, true,true);
        element.dispatchEvent(evt);
     }else 
         element.fireEvent('on'+eventName);
}
function GetDrugInputElementByKey(drug,key,selector,index){
    var inputPartList=drug.querySelectorAll('.input-part');
    var part=Array.from(inputPartList).find(el => el.innerText.indexOf(key)!=-1);
    if(!part)
        return null;
    var elements=part.querySelectorAll(selector);
    if(elements && elements.length>index)
        return elements[index];
    else
        return null;
}
function ClickElement(element){
    RaiseEvent(element,'MouseEvents','click');
    RaiseEvent(element,'MouseEvents','mousedown');
    RaiseEvent(element,'MouseEvents','mouseup');   
}
function SwitchSelectControl(selector){
    var arrowBtn=selector.querySelector('.ant-select-arrow');
    if(arrowBtn)
       ClickElement(arrowBtn);
}
function GetSelectPopupId(select){
    var combox=select.querySelector('.ant-select-selection');
    if(!combox)
        return;
    var id=combox.getAttribute('aria-controls');
    return id;
}
function GetSelectItems(select){
    let items=null;
    let selectPopupId= GetSelectPopupId(select);
    if(selectPopupId){
        let container=document.getElementById(selectPopupId);
        if(container)
            items=container.querySelectorAll('.ant-select-dropdown-menu-item');
     }   
  
     return items;
  
  }
function SetSelector(selector,itemValue){
    if(!selector||!itemValue||!itemValue.trim())
        return; 
    ClickElement(selector);  
    var items=GetSelectItems(selector);
    if(!items||items.length<=0){
        SwitchSelectControl(selector);
        return;
    }             
        
    var targetItems=Array.from(items).filter(el =>{
        if(!el||!el.innerText||!el.innerText.trim())
            return false;
        return itemValue.trim().toLowerCase()== el.innerText.trim().toLowerCase();
    });
    if(!targetItems||targetItems.length<=0)
        SwitchSelectControl(selector);
    else
        for(let i=0;i<targetItems.length;i++){
            ClickElement(targetItems[i]);
        }  
  
}
function SetInput(element,value){
    if(!element||!value||!value.trim())
        return;
            
    RaiseEvent(element,'HTMLEvents','focus');
    element.value='';
    element.setRangeText(value);
    RaiseEvent(element,'HTMLEvents','input');
    RaiseEvent(element,'HTMLEvents','blur');
}
function SetDataToDrugElement(drugElement,data){    
    var usageSelector= GetDrugInputElementByKey(drugElement,'药品用法','.ant-select',0);
    SetSelector(usageSelector,data.usage);

    var drugUseFrequency1= GetDrugInputElementByKey(drugElement,'用药频次','.ant-select',0);
    SetSelector(drugUseFrequency1,data.freUnit);

    var drugUseFrequency2= GetDrugInputElementByKey(drugElement,'用药频次','.ant-select',1);
    SetSelector(drugUseFrequency2,data.frequency);

    var dosage1= GetDrugInputElementByKey(drugElement,'每次剂量','.ant-input',0);
    SetInput(dosage1,data.dosage);
    var dosage2= GetDrugInputElementByKey(drugElement,'每次剂量','.ant-select',0);
    SetSelector(dosage2,data.dosUnit);


}
function GetDrugElementTitleString(drugElement){
    var drugTitleElement=drugElement.querySelector('.name');
    if(!drugTitleElement)
            return;    
    return drugTitleElement.innerHTML.trim(); 
 }
function GetDrugInfo(drug){ 
    var drugInfo={fullName:''};
    var drugTitleString=GetDrugElementTitleString(drug);
    if(drugTitleString)
        drugInfo.fullName=drugTitleString;
    return drugInfo;
}
function IsLater(){
    var later=document.querySelector('.xspace-content.xhidden');
    return later?true:false;
}
function GetDrugElements(){
    if(IsLater())
        return document.querySelectorAll('.ant-tabs-tabpane-active .drug-with-usage');
    else
        return document.querySelectorAll('.ospplugin-container>:not(.hidden) .drug-with-usage');
}
(function(json){
    var drugs=JSON.parse(json);
    if(!drugs||drugs.length==0)
        return;
    var drugElements=GetDrugElements();
    if(!drugElements||drugElements.length<=0)
        return;

    Array.from(drugElements).forEach((drugElement,index,arr)=>{
        drugs.forEach((drugData,dataIndex,dataArr)=>{
            let drugInfo=GetDrugInfo(drugElement);
            if(drugInfo&&drugData.fullName===drugInfo.fullName){
                SetDataToDrugElement(drugElement,drugData);
            }
            
        });  
 
    });
})("+ JsonConvert.SerializeObject(dosage) + @");";
        }

        /// <summary>
        /// Reads the trimmed inner HTML of each drug element's .name node into an object with a
        /// fullName. Drug elements come from the active tab pane when an element with classes
        /// xspace-content and xhidden exists, otherwise from the plugin container's visible child.
        /// The script returns a JSON array string, or '' when none exist. An element lacking .name
        /// still adds an entry with an empty fullName, which GetDrugInfoFromHtml drops.
        /// </summary>
        private string GetDrugInfoJS()
        {
            return @"function GetDrugElementTitleString(drugElement){
    var drugTitleElement=drugElement.querySelector('.name');
    if(!drugTitleElement)
            return;    
    return drugTitleElement.innerHTML.trim(); 
 }
function GetDrugInfo(drug){ 
    var drugInfo={fullName:''};
    var drugTitleString=GetDrugElementTitleString(drug);
    if(drugTitleString)
        drugInfo.fullName=drugTitleString;
    return drugInfo;
}
function IsLater(){
    var later=document.querySelector('.xspace-content.xhidden');
    return later?true:false;
}
function GetDrugElements(){
    if(IsLater())
        return document.querySelectorAll('.ant-tabs-tabpane-active .drug-with-usage');
    else
        return document.querySelectorAll('.ospplugin-container>:not(.hidden) .drug-with-usage');
}
(function(){
    window.scrollTo(1000, 0);
    var drugElements=GetDrugElements();
    var drugs=[];

    Array.from(drugElements).forEach((drugElement,index,arr)=>{        
        var drug=GetDrugInfo(drugElement);
        if(drug)
            drugs.push(drug);
    });  
 
    if(drugs.length==0)
        return '';       
    
    return JSON.stringify(drugs); 
})();";
        }
        /// <summary>
        /// A null frame throws, and SetDrugToHtml's catch logs it; otherwise the method blocks
        /// until evaluation finishes and returns the response.
        /// </summary>
        private JavascriptResponse ExecutingJS(CefSharp.IFrame frame, string js)
        {
            if (frame == null)
            {
                throw new Exception("没有获取到frame");
            }
            return frame.EvaluateScriptAsync(js).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Ignores the message while a run is active or when the control's Width or Height is set
        /// to 1 or less; the message text itself is not used.
        /// </summary>
        private void OnShortCutOfGetUsageAndDosage(string message)
        {
            if (this.Width <= 1 || this.Height <= 1 || IsGettingUsageAndDosage)
            {
                PelveNo.Instance.WriteLog($"ElemeHealthControl OnShortCutOfGetUsageAndDosage this.Width=={this.Width},this.Height=={this.Height},IsGettingUsageAndDosage=={IsGettingUsageAndDosage}");
                return;
            }
            isShortCut = true;
            GetDrugUsageAndDosage();
        }

        /// <summary>
        /// Undoes the Loaded registration so the messenger stops delivering shortcut messages while
        /// the control is unloaded; the next Loaded registers again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<string>(this, "MainWindow:Ctrl+Space", OnShortCutOfGetUsageAndDosage);
        }
        #endregion
    }
}
