/*
 * Hosts an embedded Chromium browser that loads a server-configured page of pending prescriptions
 * and, once a frame has loaded, scrapes that page every second for unhandled entries. Init runs on
 * the first Loaded event, and Refresh runs on the button, on F5 and on Reload; each points a
 * browser at the configured address and starts the watch timer. The frame-load events set the
 * isWebLoaded and isWebLoading flags, and the check timer only scrapes after isWebLoaded is set.
 * GetUnHandledPreses reads table HTML from the "hashframe" frame through script and parses the
 * rows with HtmlAgilityPack into CyvariaPres items. Its callback broadcasts the list through the
 * MVVM Light messenger under the "NoticeCyvariaPres" token, and typed text is forwarded to the
 * browser host as character events.
 */
using CefSharp;
using CefSharp.Wpf;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Tasks.BgTimeTask;
using GalaSoft.MvvmLight.Messaging;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace WorkStation.UI.CyvaRiaHealth
{
    /// <summary>
    /// CyvariaPresControl.xaml 的交互逻辑
    /// </summary>
    public partial class CyvariaPresControl : UserControl
    {
        /// <summary>
        /// Windows character message code, passed to SendKeyEvent so each typed character reaches
        /// the page as a character event.
        /// </summary>
        const int WM_CHAR = 0x0102;

        /// <summary>
        /// Time the browser address was last assigned; WatchTimerFunc measures its 15-second limit
        /// from here.
        /// </summary>
        DateTime setAddressTime = DateTime.MinValue;
        /// <summary>
        /// Set on every frame load start and used only to log the elapsed load time in
        /// Browser_FrameLoadEnd.
        /// </summary>
        DateTime loadStartTime = DateTime.MinValue;
        /// <summary>
        /// One-second timer that watches the load. It stops when a frame finishes loading, on a
        /// real load error, or after 15 seconds with no load started.
        /// </summary>
        private DispatcherTimer watchTimer = new DispatcherTimer();
        /// <summary>
        /// One-second timer that triggers scraping; a tick does nothing until IsWebLoaded is true.
        /// </summary>
        private DispatcherTimer consultCheckTimer = new DispatcherTimer();
        
        ChromiumWebBrowser browser;
        /// <summary>
        /// Nothing in this class sets this back to false, including Refresh, so scraping continues
        /// across reloads.
        /// </summary>
        public bool IsWebLoaded
        {
            get { return isWebLoaded; }
            set { isWebLoaded = value; }
        }

        /// <summary>
        /// Set only at the end of a successful Init, so later Loaded events skip Init; if Init
        /// throws first, the next Loaded event retries it.
        /// </summary>
        bool bInit = false;
        bool isWebLoaded = false;
        /// <summary>
        /// True from FrameLoadStart until FrameLoadEnd; while it is set, WatchTimerFunc skips its
        /// 15-second stop.
        /// </summary>
        bool isWebLoading = false;
        
        public CyvariaPresControl()
        {
            InitializeComponent();

            watchTimer.Tick += new EventHandler(WatchTimerFunc);
            watchTimer.Interval = new TimeSpan(0, 0, 0, 1);

            consultCheckTimer.Tick += ConsultCheckTimer_Tick;
            consultCheckTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }

        /// <summary>
        /// Reuses an existing browser and adds it to the Html panel only when the panel is empty.
        /// The actual sizes are zero before layout, and this runs from the Loaded handler. Any
        /// exception is logged and leaves bInit false.
        /// </summary>
        void Init()
        {
            try
            {
                if (this.browser == null)
                {
                    browser = new ChromiumWebBrowser();
                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd;
                    browser.LoadError += Browser_LoadError;
                    browser.PreviewMouseDown += Browser_PreviewMouseDown;
                    browser.MenuHandler = new MenuHandler();
                }
                if (Html.Children.Count == 0)
                {
                    Html.Children.Add(browser);
                }
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                var address = systemDmn.Instance.ServerConfig.cyvaria_web_pres_url;
                browser.Address = address;
                setAddressTime = DateTime.Now;
                if (!watchTimer.IsEnabled)
                {
                    watchTimer.Start();
                }

                if (!consultCheckTimer.IsEnabled)
                {
                    consultCheckTimer.Start();
                }
                CommandLog.GetLog().WriteLog($"CyvariaPresControl Init browser.Address = {address}");
                browser.PreviewTextInput += Browser_PreviewTextInput;

                bInit = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Handled is set only after every character is sent, so if SendKeyEvent throws, the
        /// swallowed exception leaves the input unhandled and WPF keeps routing it.
        /// </summary>
        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            try
            {
                string str = args.Text;
                for (int i = 0; i < str.Length; i++)
                {
                    char c = str[i];
                    this.browser.GetBrowser().GetHost().SendKeyEvent(WM_CHAR, c, 0);
                }
                args.Handled = true;
            }
            catch
            {
            }
        }

        private void Browser_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Acts only while no load has completed and none is in progress. Example: address set at
        /// 10:00:00 and no FrameLoadStart by 10:00:15, so the timer stops. It does not retry the
        /// load.
        /// </summary>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try
            {
                if (!IsWebLoaded && !isWebLoading)
                {
                    if ((DateTime.Now - setAddressTime).TotalSeconds >= 15)//15s
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try { watchTimer.Stop(); }
                            catch { }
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
        /// Counts the 'boo-table-wrapper' elements in the "hashframe" frame, then fetches and
        /// parses each wrapper's innerHTML one script call at a time. The callback runs, with true
        /// and a null error, only when the count script succeeds. If the frame is missing or the
        /// script fails it is never called, and exceptions are only logged. Being async void,
        /// callers cannot await it.
        /// </summary>
        async void GetUnHandledPreses(Action<bool, List<CyvariaPres>, Exception> resultCall)
        {
            UserLog.GetLog().WriteLog("美团审方 GetUnHandledPreses 开始执行");
            DateTime st = DateTime.Now;
            try
            {
            var frame = browser.GetBrowser().GetFrame("hashframe");
            if (frame != null)
            {
                string script = $"(function() {{ return document.getElementsByClassName('boo-table-wrapper').length;}})();";

                var response = await frame.EvaluateScriptAsync(script);
                if (response.Success)
                {
                    //预处理数量
                    int readyNum = Convert.ToInt32(response.Result.ToString());

                    List<CyvariaPres> list = new List<CyvariaPres>();
                    for (int i = 0; i < readyNum; i++)
                    {
                        try
                        {
                            script = $"(function() {{ return document.getElementsByClassName('boo-table-wrapper')[{i}].innerHTML;}})();";
                            response = await frame.EvaluateScriptAsync(script);
                            if (response?.Success == true)
                            {
                                string html_code = response.Result.ToString();

                                HtmlDocument html = new HtmlDocument();
                                html.LoadHtml(html_code);

                                // The XPath is relative to the fragment, so the wrapper's content
                                // must begin div/div/table. If no header cells match, SelectNodes
                                // returns null, or if there are fewer than four cells, the
                                // indexing throws and the per-wrapper catch skips this table.
                                var htmlNodeTableHeader = html.DocumentNode.SelectNodes("/div/div/table/thead/tr/th");

                                // Only tables whose fourth header cell carries the expected label
                                // are treated as the pending list; the others are skipped.
                                if (!htmlNodeTableHeader[3].InnerHtml.Contains("剩余审核时间"))
                                {
                                    continue;
                                }

                                var htmlNodeCollection = html.DocumentNode.SelectNodes("/div/div/table/tbody/tr");
                                // With no body rows SelectNodes returns null and the wrapper is
                                // skipped. Each row has its own try, so a row missing a span or
                                // holding an unparseable date is dropped without losing the rest.
                                foreach (var node in htmlNodeCollection)
                                {
                                    try
                                    {
                                        var xx = node.SelectNodes("td")[2].SelectSingleNode("div/span");
                                        // Column 0 gives the id and column 2 the start time;
                                        // DateTime.Parse uses the current culture's formats.
                                        string id = node.SelectNodes("td")[0].SelectSingleNode("div/span").InnerText;
                                        string time = node.SelectNodes("td")[2].SelectSingleNode("div/span").InnerText;

                                        list.Add(new CyvariaPres() { id = id, dateTime = DateTime.Parse(time) });
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    UserLog.GetLog().WriteLog(string.Format("美团审方 GetUnHandledPreses 执行完成，获取记录{0}条，分析网页耗时 {1} ms", list?.Count ?? 0, (DateTime.Now - st).TotalMilliseconds));
                    // An empty list still counts as success, so listeners receive it and can clear
                    // their display.
                    resultCall?.Invoke(true, list, null);
                    list = null;
                }
            }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Each tick starts a new scrape without waiting for the previous one, so a slow scrape can
        /// overlap the next tick. Every result is logged with its whole list serialized.
        /// </summary>
        private void ConsultCheckTimer_Tick(object sender, EventArgs e)
        {
            {
                if (IsWebLoaded)
                {
                    CommandLog.GetLog().WriteLog("Cyvaria GetUnHandledPreses 开始");
                 
                     GetUnHandledPreses((br, list, error) =>
                                               {
                                                   CommandLog.GetLog().WriteLog($"Cyvaria GetUnHandledPreses 结束 返回 {br}, ex={error?.Message}, list={JsonConvert.SerializeObject(list)}");
                                                   if (br)
                                                    {
                                                        // Only successful results are published; the notice
                                                        // window receives them through this token.
                                                        Messenger.Default.Send(list, "NoticeCyvariaPres");
                                                    }
                                               });
                }
            }
        }

        public void Reload()
        {
            Refresh();
        }

        /// <summary>
        /// Detaches every handler and the menu handler before disposing the old browser, so the old
        /// instance raises nothing into this control. It then builds a new browser with the same
        /// handlers. isWebLoaded is not reset, so scrapes still run while the new page loads; until
        /// the frame is ready they produce no callback.
        /// </summary>
        public void Refresh()
        {
            try
            {
                var address = systemDmn.Instance.ServerConfig.cyvaria_web_pres_url;
                if (this.browser != null)
                {
                    this.browser.FrameLoadStart -= Browser_FrameLoadStart;
                    this.browser.FrameLoadEnd -= Browser_FrameLoadEnd;
                    this.browser.LoadError -= Browser_LoadError;
                    this.browser.PreviewMouseDown -= Browser_PreviewMouseDown;
                    this.browser.PreviewTextInput -= Browser_PreviewTextInput;
                    this.browser.MenuHandler = null;
                    this.browser.Dispose();
                    this.browser = null;
                }
                browser = new ChromiumWebBrowser();
                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd;
                browser.LoadError += Browser_LoadError;
                browser.PreviewMouseDown += Browser_PreviewMouseDown;
                browser.MenuHandler = new MenuHandler();
                browser.PreviewTextInput += Browser_PreviewTextInput;


                // Clearing first leaves the new browser as the panel's only child.
                if (Html.Children.Count != 0)
                {
                    Html.Children.Clear();
                }
                Html.Children.Add(browser);

                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                
                browser.Address = address;
                setAddressTime = DateTime.Now;
                if (!watchTimer.IsEnabled)
                {
                    watchTimer.Start();
                }
                CommandLog.GetLog().WriteLog($"CyvariaPresControl Refresh browser.Address = {address}");

            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// The explicit IContextMenuHandler.OnBeforeContextMenu clears the menu model, so
        /// right-clicking shows no entries. The other members return false, leaving default
        /// handling in place.
        /// </summary>
        internal class MenuHandler : IContextMenuHandler
        {
            public bool OnBeforeContextMenu(IWebBrowser browser, IBrowser ibrower, IFrame iframe, IContextMenuParams icontextmenuparams, IMenuModel imenumodel)
            {
                return false;
            }

            public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                return false;
            }

            public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
            }

            public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                return false;
            }

            void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                model.Clear();
            }
        }
        /// <summary>
        /// None and Aborted are ignored; any other error stops the watch timer and leaves the
        /// loading flags unchanged.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.None || e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }
            // CefSharp raises its load events off the UI thread, so the DispatcherTimer is stopped
            // through the dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try { watchTimer.Stop(); }
                catch { }
            }));
        }

        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            CommandLog.GetLog().WriteLog($"CyvariaPresControl browser load {e.Url} start");
            // Runs on the CefSharp thread and writes the fields directly, unlike FrameLoadEnd,
            // which marshals its updates.
            loadStartTime = DateTime.Now;
            isWebLoading = true;
        }
        /// <summary>
        /// Fires for each frame that finishes, so the first frame to finish sets isWebLoaded.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            CommandLog.GetLog().WriteLog($"CyvariaPresControl browser load {e.Url} end, Time used {(DateTime.Now - loadStartTime).TotalMilliseconds}ms");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    watchTimer.Stop();
                    isWebLoaded = true;
                    isWebLoading = false;
                }
                catch { }
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bInit)
            {
                Init();
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                Refresh();
            }
        }
    }

    public class CyvariaPres
    {
        public string id { get; set; } //处方号 才是美团的唯一码
        public DateTime dateTime { get; set; } //预处理开始

        /// <summary>
        /// Equality uses only id, so two scrapes of the same prescription compare equal even if
        /// their times differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CyvariaPres && this.id == (obj as CyvariaPres).id;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
