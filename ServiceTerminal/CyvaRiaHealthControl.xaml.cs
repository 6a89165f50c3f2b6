/*
 * Hosts a CefSharp Chromium browser in a WPF user control, points it at the "CyvariaPlatform"
 * third-party address, and reads the page by running JavaScript in the main frame. Init runs once
 * on Loaded: it creates the browser, wires its load and input events, starts a one-second watch
 * timer and a 30-second consult check timer, and hands four callbacks to presCheckControl. The
 * consult timer collects "data-id" values from list items and keeps the first list as a baseline.
 * On later ticks, a new id shows a countdown reminder window when the control is not visible in
 * the foreground window. The prescription callbacks scrape patient, disease and drug fields into
 * the shared htmlPres field, GetHtmlPresRisksFunc turns that field into a "RecipeCheckEx" request,
 * and DisableSendHtmlPresFunc toggles a send button in the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using Common.Tools;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.DirectX.DirectSound;
using Common;
using RALTEVEX.Domain;
using RALTEVEX.IocFactory;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using System.Windows.Controls.Primitives;
using RALTEVEX.Busi.Manager.Event;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using RALTEVEX.Trade.OldWebService;
using WorkStation.UI.Common;
using WorkStation.UI.SelnoTo;


namespace WorkStation.UI
{
    public partial class CyvaRiaHealthControl : UserControl
    {
        /// <summary>
        /// Created by Init, or rebuilt by Refresh. It is null until the control first loads, so
        /// every method that calls browser.GetBrowser() depends on Init having run.
        /// </summary>
        private ChromiumWebBrowser browser = null;
        /// <summary>
        /// Set by Init from the third-party address table and reused by Refresh, so Refresh loads
        /// the same page that Init loaded.
        /// </summary>
        private string url = "";
        /// <summary>
        /// Baseline of consult ids seen on the page. The first successful scrape sets it, a later
        /// scrape replaces it only when that scrape holds an id the baseline lacks, and each tick
        /// compares against it.
        /// </summary>
        private List<string> consultIdList
            = null;
        /// <summary>
        /// Stays true until the first successful scrape. While it is true, IsInLoginPage really
        /// checks the page, and the scraped list becomes the baseline without any reminder.
        /// </summary>
        private bool IsFirstGet = true;
        /// <summary>
        /// Time the address was last assigned. WatchTimerFunc stops the watch timer once 15 seconds
        /// have passed since then while no load is running and none has finished.
        /// </summary>
        DateTime setAddressTime = DateTime.MinValue;
        DateTime loadStartTime = DateTime.MinValue;
        /// <summary>
        /// Ticks each second after Init or Refresh. It stops when a frame load ends, when a load
        /// error other than None or Aborted occurs, or when the 15-second limit passes with no
        /// load.
        /// </summary>
        DispatcherTimer watchTimer = new DispatcherTimer();
        /// <summary>
        /// Polls the page for consult ids every 30 seconds once Init starts it. Nothing in this
        /// class stops it.
        /// </summary>
        DispatcherTimer consultCheckTimer = new DispatcherTimer();
        /// <summary>
        /// Set only at the end of a successful Init. Further Loaded events then skip Init, while an
        /// Init that threw is retried on the next Loaded.
        /// </summary>
        private bool bInit = false;
        public CyvaRiaHealthControl()
        {
            // The timers are only configured here; Init and Refresh start them.
            InitializeComponent();
            watchTimer.Tick += WatchTimerFunc;
            watchTimer.Interval = new TimeSpan(0,0,0,1);
            consultCheckTimer.Tick += ConsultCheckTimer_Tick;
            consultCheckTimer.Interval = new TimeSpan(0, 0, 0, 30);
        }
        /// <summary>
        /// Returns true as soon as list2 holds a non-blank entry that list1 lacks, using string
        /// equality. Removed or reordered ids count as no change. Example: list1 {"a-1"} and list2
        /// {"a-1","b-2"} gives true, while list2 {"a-1"} gives false. A null list1 with a non-null
        /// list2 is reported as new even when list2 is empty.
        /// </summary>
        private bool IsListHasNewItem(List<string> list1,List<string> list2)
        {
            if (list1==null && list2==null)
            {
                return false;
            }
            if (list1==null)
            {
                return true;
            }
            foreach (var item2 in list2)
            { 
                if (!string.IsNullOrWhiteSpace(item2))
                {
                    bool exist = false;
                    foreach (var item1 in list1)
                    {
                        if (item1==item2)
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (!exist)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Runs its check synchronously on the UI thread through Dispatcher.Invoke, so CefSharp
        /// continuation threads can call it. It returns true only when the handle of the hosting
        /// window is the current foreground window.
        /// </summary>
        private bool IsCustomVisible()
        {
            bool isCustomVisible = false;
            this.Dispatcher.Invoke(() => {
                try
                {
                    if (this.Height <= 1 || this.Width <= 1)
                    {
                        isCustomVisible = false;
                    }
                    Window currWin = Window.GetWindow(this);
                    // A control that is not attached to any window counts as not visible.
                    if (null == currWin || (new System.Windows.Interop.WindowInteropHelper(currWin).Handle != WindowsApi.GetForegroundWindow()))
                    {
                        isCustomVisible = false;
                    }
                    else
                    {
                        isCustomVisible = true;
                    }
                }
                catch (Exception ex)
                {
                    CommandLog.GetLog().WriteLog(nameof(IsCustomVisible), ex);
                    // On an exception the control counts as visible, so an error suppresses the
                    // reminder instead of raising it.
                    isCustomVisible = true;
                }
            });
            return isCustomVisible;
        }
        /// <summary>
        /// Runs on the UI thread every 30 seconds and does nothing until a frame load has ended.
        /// The scrape callback arrives on a CefSharp task continuation, which is why WPF state is
        /// read through Dispatcher.Invoke inside it.
        /// </summary>
        private void ConsultCheckTimer_Tick(object sender, EventArgs e)
        {
            if (this.IsWebLoaded)
            {
                CommandLog.GetLog().WriteLog("Cyvaria GetConsultIdList 开始");
                // Elements with class "scroll-list-item" are scraped for their "data-id"
                // attribute.
                GetConsultIdList("scroll-list-item", "data-id", (br, list, error) => {
                    CommandLog.GetLog().WriteLog($"Cyvaria GetConsultIdList 结束 返回 {br}, list.count={list?.Count}");
                    if (br)
                    {
                        // The first successful list only becomes the baseline, so ids already
                        // present when the page opens never trigger a reminder.
                        if (IsFirstGet)
                        {
                            consultIdList = list;
                            IsFirstGet = false;
                        }
                        else
                        {
                            CommandLog.GetLog().WriteLog("开始检测列表有无新增项");
                            // The baseline is replaced only when a new id appears. A tick where
                            // items merely disappear keeps the older, larger baseline.
                            if (IsListHasNewItem(consultIdList, list))
                            {
                                CommandLog.GetLog().WriteLog("列表有新增项");
                                consultIdList = list;
                                bool isLoaded = false;
                                bool isVisible = false;
                                // IsLoaded and IsVisible are dependency-object state, so they are
                                // copied on the UI thread before this background callback tests
                                // them.
                                this.Dispatcher.Invoke(() =>
                                {
                                    isLoaded = this.IsLoaded;
                                    isVisible = this.IsVisible;
                                });
                                // The reminder shows when the control is unloaded, hidden, or not
                                // in the foreground window. A user already looking at this page is
                                // not reminded.
                                if (!isLoaded||!isVisible||!IsCustomVisible())
                                {
                                    CommandLog.GetLog().WriteLog("提醒医生美团业务");
                                    // The countdown length comes from the "CyvaRiaCountDownNumber"
                                    // setting, defaulting to 600. The two key names are where the
                                    // countdown window's saved top and left positions are stored.
                                    this.Dispatcher.Invoke(() => Controler.GetInstance().ShowBusinessCountDownWindow(RALTEVEX.Tools.FunctionConfigHelper.GetIntValueOrDefault("CyvaRiaCountDownNumber", 600), "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Default/Main/美团图标@2x.png",
                                        "CyvaRiaCountDownTop", "CyvaRiaCountDownLeft", Window.GetWindow(this)));
                                }
                                else
                                {
                                    // IsCustomVisible is evaluated again here, so the logged value
                                    // is a fresh reading, not the one used in the test above.
                                    CommandLog.GetLog().WriteLog($"医生已在美团页面无需提醒 IsLoaded={isLoaded}，IsVisible={isVisible}，IsCustomVisible={IsCustomVisible()}");
                                }
                            }
                            else
                            {
                                CommandLog.GetLog().WriteLog("没有检测到新业务");
                            }
                        }
                    }
                    else
                    {
                        CommandLog.GetLog().WriteLog(error.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// Checks the page only before the first successful scrape; after that it reports false
        /// without touching the page. The login page is detected by counting elements that carry
        /// the login submit button classes. The answer comes back on a task continuation, and a
        /// faulted evaluation counts as not the login page.
        /// </summary>
        private void IsInLoginPage(Action<bool> result)
        {
            if (IsFirstGet)
            {
                CefSharp.IFrame frame = browser.GetBrowser().MainFrame;
                string scriptPhone = $"(function() {{ return document.getElementsByClassName('login__submit btn btn_primary btn_m').length; }})();";
                frame.EvaluateScriptAsync(scriptPhone,null,1).ContinueWith((t) =>
                {
                    if (t.IsFaulted == false)
                    {
                        var response = t.Result;
                        // A successful evaluation with a null result is read as a count of 0.
                        object scriptResult = response.Success ? (response.Result ?? "0") : response.Message;
                        if (Convert.ToInt32(scriptResult.ToString()) > 0)
                        {
                            result?.Invoke(true);
                        }
                        else
                        {
                            result?.Invoke(false);
                        }
                    }
                    else
                    {
                        result?.Invoke(false);
                    }
                });
            }
            else
            {
                result?.Invoke(false);
            }
        }
        /// <summary>
        /// Chains three asynchronous steps: the login check, a count of elements with className,
        /// then one script per element reading the valueName attribute. The callback gets (true,
        /// list) after every per-element script reports, (true, null, null) when no element
        /// matches, and (false, null, exception) for the login page or a failed count. Results
        /// arrive in completion order, so the list order may differ from the page order.
        /// </summary>
        private void GetConsultIdList(string className, string valueName,Action<bool,List<string>, Exception> result)
        {
            IsInLoginPage((br)=> {
                try
                {
                    if (br)
                    {
                        // Throwing sends the login case to the catch below, which reports failure
                        // through the same callback.
                        throw new Exception("登录界面无法获取");
                    }
                    CefSharp.IFrame frame = browser.GetBrowser().MainFrame;
                    string scriptPhone = $"(function() {{ return document.getElementsByClassName('{className}').length; }})();";
                    frame.EvaluateScriptAsync(scriptPhone, null, 1).ContinueWith((t) =>
                    {
                        if (t.IsFaulted == false)
                        {
                            var response = t.Result;
                            object scriptResult = response.Success ? (response.Result ?? "0") : response.Message;
                            var count = Convert.ToInt32(scriptResult.ToString());
                            // Local list that shadows the field; the caller decides whether it
                            // becomes the new baseline.
                            List<string> consultIdList = new List<string>();
                            int handled = 0;
                            if (count > 0)
                            {
                                string allSubScriptResult = "";
                                for (int i = 0; i < count; i++)
                                {
                                    string jsPhone = $"(function() {{ return document.getElementsByClassName('{className}')[{i}].getAttribute(\"{valueName}\"); }})();";
                                    frame.EvaluateScriptAsync(jsPhone, null, 1).ContinueWith((st) =>
                                    {
                                        if (st.IsFaulted == false)
                                        {
                                            var subResponse = st.Result;
                                            object subScriptResult = subResponse.Success ? (subResponse.Result ?? "") : subResponse.Message;
                                            allSubScriptResult += subScriptResult + ",";
                                            // Only values containing a hyphen are kept. For
                                            // example "12-34" is kept, while "" or "1234" is
                                            // dropped, so blank attributes never reach
                                            // IsListHasNewItem.
                                            if (subScriptResult.ToString().Contains("-"))
                                            {
                                                consultIdList.Add(subScriptResult.ToString());
                                            }
                                            handled++;
                                            // Completion is detected by counting replies rather
                                            // than by their order. With count 3, the callback
                                            // fires once, when the third reply arrives.
                                            if (handled == count)
                                            {
                                                CommandLog.GetLog().WriteLog("allSubScriptResult", allSubScriptResult);
                                                result?.Invoke(true, consultIdList, null);
                                            }
                                        }
                                    });
                                }
                            }
                            else
                            {
                                // No matching elements still counts as success, with a null list.
                                result?.Invoke(true, null, null);
                            }
                        }
                        else
                        {
                            result?.Invoke(false, null, t.Exception);
                            CommandLog.GetLog().WriteLog(t.Exception?.ToString());
                        }
                    });
                }
                catch (Exception e)
                {
                    result?.Invoke(false, null, e);
                }
            });
        }

        /// <summary>
        /// Stops the watch timer once no load has started or finished within 15 seconds of the
        /// address being set. Example: the address is set at t=0 and no FrameLoadStart follows, so
        /// the first tick at t≥15 queues the stop. The method never reloads by itself.
        /// </summary>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try { 
                if (IsWebLoaded == false && isWebLoading ==false)
                {
                    if ((DateTime.Now - setAddressTime).TotalSeconds >=15)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            watchTimer.Stop();
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
          
        }

        /// <summary>
        /// Set true on the first frame load end and not reset by Refresh. Once set,
        /// ConsultCheckTimer_Tick keeps scraping whatever page is loaded.
        /// </summary>
        private bool isWebLoaded =false;
        /// <summary>
        /// Set on the CefSharp thread at frame load start and cleared with isWebLoaded on the UI
        /// thread at load end.
        /// </summary>
        private bool isWebLoading = false;
        public bool IsWebLoaded {
            get
            {
                return isWebLoaded;
            }
            set
            {
                isWebLoaded = value;
            }
        }

        /// <summary>
        /// Shared prescription snapshot. GetHtmlPresInfoFunc clears and rebuilds it, and
        /// GetHtmlPresRisksFunc reads it, so risks reflect the most recent scrape.
        /// </summary>
        private HtmlPresInfo htmlPres;

        /// <summary>
        /// Creates the browser if none exists, puts it in the Html grid only if the grid is empty,
        /// sizes it to the grid, and loads the configured address. It then starts both timers,
        /// forwards typed text to the page, and wires the presCheckControl callbacks. Exceptions
        /// are logged and leave bInit false.
        /// </summary>
        void Init()
        {
            try
            {
                if (browser == null)
                {
                    browser = new ChromiumWebBrowser();
                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd;
                    browser.LoadError += Browser_LoadError;
                    browser.PreviewMouseDown += Browser_PreviewMouseDown;
                    browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                    browser.MenuHandler = new SelnoToControl.MenuHandler(); 
                }

                if (Html.Children.Count == 0)
                {
                    Html.Children.Add(browser);
                }
                // The browser gets explicit sizes, so Html_SizeChanged must keep them in step with
                // the grid.
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                url = ThirdPartyAddressDmn.Instance.ThirdPartyAddresses["CyvariaPlatform"];
                browser.Address = url;
                setAddressTime = DateTime.Now;
                if (watchTimer.IsEnabled == false)
                {
                    watchTimer.Start();
                }
                if (consultCheckTimer.IsEnabled == false)
                { 
                    consultCheckTimer.Start();
                }
                CommandLog.GetLog().WriteLog($"CyvaRiaHealthControl Init browser.Address = {url}");

                // Attached outside the creation block; the bInit guard keeps a completed Init from
                // attaching it again.
                browser.PreviewTextInput += Browser_PreviewTextInput;

                // presCheckControl pulls everything through these delegates: the scraped
                // prescription, the risk check, the send-button toggle and the shrink action.
                presCheckControl.GetPresInfoFunc = GetHtmlPresInfoFunc;
                presCheckControl.GetPresRisksFunc = GetHtmlPresRisksFunc;
                presCheckControl.DisableSendFunc = DisableSendHtmlPresFunc;
                presCheckControl.ShrinkAction = DoShrink;
                

                bInit = true;
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// Sends each typed character to the CEF host as a WM_CHAR key event and marks the WPF
        /// event handled, so the page receives the text through CEF. For input "ab", two WM_CHAR
        /// events are sent, 'a' then 'b'.
        /// </summary>
        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            string str = args.Text;
            for (Int32 i = 0; i < str.Length; i++)
            {
                Char c = str[i];
                browser.GetBrowser().GetHost().SendKeyEvent((Int32)WM.WM_CHAR, c, 0);
            }
            args.Handled = true;
        }

        public void Reload()
        {
            // Same as Refresh.
            Refresh();
        }
        /// <summary>
        /// Detaches every handler and the menu handler before disposing the old browser, so the old
        /// instance raises no events into this control. It then builds a new browser with the same
        /// handlers, replaces the grid contents, and reloads the stored url. Unlike Init, it does
        /// not start consultCheckTimer, rewire presCheckControl, or change bInit.
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (browser != null)
                {
                    browser.FrameLoadStart -= Browser_FrameLoadStart;
                    browser.FrameLoadEnd -= Browser_FrameLoadEnd;
                    browser.LoadError -= Browser_LoadError;
                    browser.PreviewMouseDown -= Browser_PreviewMouseDown;
                    browser.PreviewMouseWheel -= CefWebBrowser_PreviewMouseWheel;
                    browser.PreviewTextInput -= Browser_PreviewTextInput;
                    browser.MenuHandler = null;
                    browser.Dispose();
                    browser = null;
                }
               
                browser = new ChromiumWebBrowser();
                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd;
                browser.LoadError += Browser_LoadError;
                browser.PreviewMouseDown += Browser_PreviewMouseDown;
                browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                browser.MenuHandler = new SelnoToControl.MenuHandler();
                browser.PreviewTextInput += Browser_PreviewTextInput;

                if (Html.Children.Count != 0)
                {
                    // Clearing removes the disposed browser before the new one is added.
                    Html.Children.Clear();
                }
                Html.Children.Add(browser);
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                browser.Address = url;
                setAddressTime = DateTime.Now;

                if (watchTimer.IsEnabled == false)
                {
                    watchTimer.Start();
                }
                CommandLog.GetLog().WriteLog($"CyvaRiaHealthControl Refresh browser.Address = {url}");
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }
        private void Browser_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// None and Aborted are ignored and leave the watch timer running. Any other error stops
        /// the timer through the dispatcher, because this event is raised off the UI thread.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.None || e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
             watchTimer.Stop();
            }));
        }
        /// <summary>
        /// Raised on a CEF thread for every frame, subframes included.
        /// </summary>
        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            loadStartTime = DateTime.Now;
            isWebLoading = true;
        }
        /// <summary>
        /// Raised for every frame, so the first frame to finish marks the page as loaded. The state
        /// change is queued on the UI thread.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                watchTimer.Stop();
                isWebLoaded = true;
                isWebLoading = false;
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bInit == false)
            {
                Init();
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void DoShrink()
        {
            // Queued on the dispatcher so callers off the UI thread can use it. It narrows the
            // check column to 2 and shows the expand handle.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                presCheckExpand.Visibility = Visibility.Visible;
                PresCheckColumnDefine.Width = new GridLength(2);
            }));
        }

        /// <summary>
        /// Reverses DoShrink: hides the handle and restores the column to 192.
        /// </summary>
        private void PresCheckExpand_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            presCheckExpand.Visibility = Visibility.Collapsed;
            PresCheckColumnDefine.Width = new GridLength(192);
        }

        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F12 opens the Chromium developer tools for the hosted page.
            if (e.Key == Key.F12)
            {
                browser.ShowDevTools();
            }
        }

        /// <summary>
        /// The browser uses explicit Width and Height, so the grid size is copied on every size
        /// change.
        /// </summary>
        private void Html_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (browser != null)
            {
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
            } 
        }

        /// <summary>
        /// Zooms only while Ctrl is held, marking the event handled so the page does not also
        /// scroll. Without Ctrl, the wheel passes through untouched. Zoom failures are ignored.
        /// </summary>
        private void CefWebBrowser_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;
            try
            {
                if (e.Delta > 0)
                    browser.ZoomInCommand.Execute(null);
                else if (e.Delta < 0)
                    browser.ZoomOutCommand.Execute(null);
                e.Handled = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Counts elements with class itemName, then reads each one's innerHTML in turn, awaiting
        /// each script. Each value goes to a parser picked by type: 0 user basics, 1 user extras, 2
        /// disease, 3 drug. Results build up in htmlPres. A failed count or a non-numeric count
        /// ends the pass silently, and errors on single elements are logged and skipped.
        /// </summary>
        async Task GetHtmlPresInfo(string itemName, int type)
        {
            IFrame frame = browser.GetBrowser().MainFrame;
            string script = $"(function() {{ return document.getElementsByClassName('{itemName}').length; }})();";
            JavascriptResponse response = await frame.EvaluateScriptAsync(script);
            JavascriptResponse resp = response;
            UserLog.GetLog().WriteLog($"Script:{script}, result:{resp?.Result}, Message:{resp.Message}");
            if (resp?.Success != true) return;
            int count = 0;
            try { count = Convert.ToInt32(resp.Result); } catch { return; }

            for (int idx = 0; idx < count; idx++)
            {
                try
                {
                    script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{idx}].innerHTML;}})();";
                    JavascriptResponse item = await frame.EvaluateScriptAsync(script);
                    JavascriptResponse extra = item;
                    if (extra?.Success != true) continue;
                    string strInfo = extra.Result as string;
                    if (!string.IsNullOrEmpty(strInfo))
                    {
                        if (type == 0)
                        {
                            if (htmlPres == null) htmlPres = new HtmlPresInfo();
                            htmlPres.ParseUserBasicFromCyvaria(strInfo);
                        }
                        else if (type == 1)
                        {
                            if (htmlPres == null) htmlPres = new HtmlPresInfo();
                            htmlPres.ParseUserExtraFromCyvaria(strInfo);
                        } 
                        else if (type == 2)
                        {
                            if (htmlPres == null) htmlPres = new HtmlPresInfo();
                            htmlPres.ParseDiseaseFromCyvaria(strInfo);
                        }
                        else if (type == 3) //药品
                        {
                            // Drug entries are parsed through the existing htmlPres, then
                            // GetDrugExtraInfo fills in form fields from the same element before
                            // the drug is appended.
                            HtmlDrugInfo drug = htmlPres.ParseDrugFromHtmlCyvaria(strInfo);
                            if (drug != null)
                            {
                                HtmlDrugInfo drugExtra = await GetDrugExtraInfo(itemName, idx, drug);
                                if (htmlPres == null) htmlPres = new HtmlPresInfo();
                                if (htmlPres.drugs == null) htmlPres.drugs = new List<HtmlDrugInfo>();
                                htmlPres.drugs.Add(drugExtra);
                            } 
                        }
                    }

                }
                catch (Exception ex) { UserLog.GetLog().WriteLog(ex.ToString()); }
            }
        }

        /// <summary>
        /// Stores a value under the property whose label equals propName exactly. Any other label
        /// leaves the drug unchanged. GetDrugExtraInfo chooses branches by substring, so only a
        /// trimmed label that equals one of these five strings is stored.
        /// </summary>
        void CopyValueToDrug(ref HtmlDrugInfo drug, string propName, string value)
        {
            if (propName == "药品用法：")
            {
                drug.Usage = value;
                return;
            }
            if (propName == "药品数量：")
            {
                drug.Number = value;
                return;
            }
            if (propName == "用药天数：")
            {
                drug.Days = value;
                return;
            }
            if (propName == "使用频次：")
            {
                drug.Frequency = value;
                return;
            }
            if (propName == "每次使用剂量：")
            {
                drug.Dosage = value;
                return;
            }
        }

        /// <summary>
        /// Walks each "boo-form-item-required" item inside the index-th itemName element and reads
        /// its label. Depending on the label, it reads a select's displayed text, a number input's
        /// value, or both, and stores the result through CopyValueToDrug. A failed script skips
        /// only that field. An exception is logged, and the drug is returned as filled so far.
        /// </summary>
        async Task<HtmlDrugInfo> GetDrugExtraInfo(string itemName, int index, HtmlDrugInfo drug)
        {
            try
            {
                IFrame frame = browser.GetBrowser().MainFrame;
                string script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required').length;}})();";
                JavascriptResponse r1 = await frame.EvaluateScriptAsync(script);
                JavascriptResponse r2 = r1;
                if (r2.Success == false) return drug;
                // A failed count returns the drug unchanged, while a successful one sets how many
                // form items are read.
                int count = Convert.ToInt32(r2.Result.ToString());
                List<string> extraInfo = new List<string>();
                for (int i = 0; i < count; i++)
                {
                    script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-form-item-label')[0].innerHTML;}})();";
                    JavascriptResponse result = await frame.EvaluateScriptAsync(script);
                    JavascriptResponse n = result;
                    if (n.Success == false) continue;
                    string propName = Convert.ToString(n.Result).Trim();
                    if (propName.IndexOf("药品用法：") >= 0)
                    {
                        string value = "";
                        script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-select-selected-value')[0].innerHTML;}})();";
                        var r = await frame.EvaluateScriptAsync(script);
                        var m = r;
                        if (m.Success == false) continue;
                        value = Convert.ToString(m.Result).Trim();
                        CopyValueToDrug(ref drug, propName, value);
                    }
                    else if (propName.IndexOf("药品数量：") >= 0 || propName.IndexOf("用药天数：") >= 0)
                    {
                        string value = "";
                        script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-input-number-input')[0].value;}})();";
                        var r = await frame.EvaluateScriptAsync(script);
                        var m = r;
                        if (m.Success == false) continue;
                        value = Convert.ToString(m.Result).Trim();
                        CopyValueToDrug(ref drug, propName, value);
                    }
                    else if (propName.Contains("使用频次："))
                    {
                        // Frequency joins the select text, the number input and a trailing "次".
                        // For example, select "A" with input "3" gives "A3次".
                        script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-select-selected-value')[0].innerHTML;}})();";
                        var r = await frame.EvaluateScriptAsync(script);
                        var m = r;
                        if (m.Success == false) continue;
                        string value = Convert.ToString(m.Result).Trim();

                        script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-input-number-input')[0].value;}})();";
                        var r3 = await frame.EvaluateScriptAsync(script);
                        var m2 = r3;
                        if (m2.Success == false) continue;
                        value += Convert.ToString(m2.Result).Trim();
                        value += "次";
                        CopyValueToDrug(ref drug, propName, value);
                    }
                    else if (propName.Contains("每次使用剂量："))
                    {
                        // Dosage puts the number first and the selected unit after it. For
                        // example, input "0.5" with select "g" gives "0.5g".
                        script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-input-number-input')[0].value;}})();";
                        var r = await frame.EvaluateScriptAsync(script);
                        var m = r;
                        if (m.Success == false) continue;
                        string value = Convert.ToString(m.Result).Trim();

                        script = $"(function() {{ return document.getElementsByClassName('{itemName}')[{index}].getElementsByClassName('boo-form-item-required')[{i}].getElementsByClassName('boo-select-selected-value')[0].innerHTML;}})();";
                        var r3 = await frame.EvaluateScriptAsync(script);
                        var m2 = r3;
                        if (m2.Success == false) continue;
                        value += Convert.ToString(m2.Result).Trim();
                        CopyValueToDrug(ref drug, propName, value);
                    }
                }
                return drug;
            }
            catch (Exception ex) { BusinessLog.GetLog().WriteLog("GetDrugExtraInfo Faild", ex); return drug; }
        }

        /// <summary>
        /// 获取美团页面处方信息
        /// </summary>
        /// <returns></returns>
        async Task<HtmlPresInfo> GetHtmlPresInfoFunc()
        {
            // Reset first so fields from the previous page cannot mix into this result. The four
            // passes run one after another, and the drug pass runs last because it parses through
            // the htmlPres that the earlier passes create. Null is returned when nothing was
            // parsed.
            htmlPres = null;
            await GetHtmlPresInfo("first-basic", 0);
            await GetHtmlPresInfo("first-other", 1);
            await GetHtmlPresInfo("boo-form-item-required", 2);
            await GetHtmlPresInfo("boo-tooltip-rel", 3);
            if (htmlPres!=null)
            {
                PelveNo.Instance.WriteLog($"GetHtmlPresInfoFunc, {htmlPres.ToJsonString()}");
            }
            return htmlPres;
        }



        /// <summary>
        /// 获取美团页面处方风险信息
        /// </summary>
        /// <returns></returns>
        List<RecipeCheckInfo> GetHtmlPresRisksFunc()
        { 
            // Builds a RecipeCheckParam from the htmlPres left by the last GetHtmlPresInfoFunc and
            // sends "RecipeCheckEx" through BusinessWrapper.SyncExecute. risks is set only inside
            // the callback and read right after the call, so a result comes back only if the
            // callback has run by then. On failure the result is null.
            List<RecipeCheckInfo> risks = null;
            RecipeCheckParam reqParam = new RecipeCheckParam(); 
            try
            {
                // Age text such as "35岁" becomes 35, which is multiplied by 12 to give 420.
                // Unparseable or missing text leaves 0.
                string strAge = htmlPres.user?.Age?.Replace("岁", "");
                int nAge = 0;
                if (!string.IsNullOrEmpty(strAge)) int.TryParse(strAge, out nAge);
                reqParam.age = nAge * 12;
                reqParam.diagnosis = htmlPres.disease?.Diagnosis?.Count > 0 ? htmlPres.disease?.Diagnosis : new List<string>();
                reqParam.drugNames = htmlPres.ToDrugNames();
                reqParam.drugs = htmlPres.ToRecipDrugs();
                // Only the exact value "女" maps to 2; any other value maps to 1.
                reqParam.gender = htmlPres.user.Sex == "女" ? 2 : 1; // 1，男，2，女 3 未知
                reqParam.liver = htmlPres.user.Liver;
                reqParam.renal = htmlPres.user.Kidney;
                reqParam.allergy = htmlPres.user.Allergy;
                reqParam.familyMedicalHistory = htmlPres.user.Family;
                reqParam.otherMedicalHistory = htmlPres.user.History;
                reqParam.pregnant = htmlPres.user.Pregnant;
                reqParam.isPsychiatrist = DoctorDmn.Instance.IsMental();
                reqParam.platform = 2;
            }
            catch (Exception ex) { BusinessLog.GetLog().WriteLog("组装美团平台处方风险信息请求参数失败", ex?.Message); }

            SimpleRequest reqeust = new SimpleRequest();
            reqeust.data = reqParam;
            UserLog.GetLog().WriteLog("RecipeCheck", Newtonsoft.Json.JsonConvert.SerializeObject(reqParam));
            BusinessWrapper.SyncExecute("RecipeCheckEx", reqeust, (rsp, result, error) =>
            {
                if (!result)
                {
                    BusinessLog.GetLog().WriteLog("获取美团平台处方风险信息失败", error?.Message);
                    return;
                }
                RecipeCheckResult result1 = (rsp as SimpleRespone)?.data as RecipeCheckResult;
                risks = result1?.data;
                // When this setting is on, this method only logs it; DisableSendHtmlPresFunc is
                // where the setting changes behavior.
                if (systemDmn.Instance.IsOpenDisablePushDrug)
                {
                    //只有配置为启用之后，才执行高危提示之后不可用开方配置
                    PelveNo.Instance.WriteLog("美团开方业务，后台启用了高危开方按钮不可用配置！");
                }
            });
            return risks;
        }

        /// <summary>
        /// A request to disable becomes an enable unless IsOpenDisablePushDrug is on; enabling
        /// always goes ahead. Every "boo-btn boo-btn-primary" button whose innerHTML contains
        /// "开具处方并发送" gets its DOM disabled property set. The method is async void and swallows all
        /// exceptions, so callers get no result or error back.
        /// </summary>
        async void DisableSendHtmlPresFunc(bool disabled)
        {
            if (disabled)//不可用设置，需要判断后台设置
            {
                if (!systemDmn.Instance.IsOpenDisablePushDrug)
                {
                    disabled = false;
                }
                else
                {
                    PelveNo.Instance.WriteLog("美团开方业务，DisableSendHtmlPresFunc 设置开方按钮不可用");
                }
            }
            try
            {
                IFrame frame = browser.GetBrowser().MainFrame;
                string scriptBtn = $"(function() {{ return document.getElementsByClassName('boo-btn boo-btn-primary').length;}})();";
                JavascriptResponse r1 = await frame.EvaluateScriptAsync(scriptBtn);
                JavascriptResponse r2 = r1;
                if (r2.Success == false) return;
                int btnCount = Convert.ToInt32(r2.Result.ToString());
                if (btnCount <= 0) return;
                for (int i = 0; i < btnCount; i++)
                {
                    // The inner HTML of each primary button is read one at a time, and a failed
                    // read skips only that button.
                    scriptBtn = $"(function() {{ return document.getElementsByClassName('boo-btn boo-btn-primary')[{i}].innerHTML;}})();";
                    JavascriptResponse result = await frame.EvaluateScriptAsync(scriptBtn);
                    JavascriptResponse n = result;
                    if (n.Success == false) continue;
                    string btnHtml = Convert.ToString(n.Result).Trim();
                    if (btnHtml.Contains("开具处方并发送"))
                    {
                        string disable = disabled ? "true" : "false";
                        // Writes the DOM property directly, so the change applies to the button
                        // element as it exists at this moment.
                        scriptBtn = $"(function() {{ document.getElementsByClassName('boo-btn boo-btn-primary')[{i}].disabled={disable};}})();";
                        await frame.EvaluateScriptAsync(scriptBtn);
                    } 
                }
            }
            catch { }
        }
    }
}
