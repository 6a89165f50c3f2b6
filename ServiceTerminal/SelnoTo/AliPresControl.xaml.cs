/*
 * Hosts a Chromium browser inside the Html panel and points it at the address read from
 * systemDmn.Instance.ServerConfig.pingan_web_pres_url. The first Loaded event runs Init once.
 * Refresh can be reached from Reload, the refresh button or F5, and it disposes the current
 * browser and builds a fresh one with the same handlers. Each time the address is set,
 * setAddressTime is stamped and a one-second watch timer starts. That timer stops on a finished
 * load, on a real load error, or after 15 seconds in which no load has begun. Typed text is
 * forwarded to the page as character events, and the page's context menu is emptied.
 */
using CefSharp;
using CefSharp.Wpf;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WorkStation.Model;

namespace WorkStation.UI.SelnoTo
{
    /// <summary>
    /// Request handler that lets every resource load go ahead with default handling and only logs
    /// each response's URL, status code and status text under logType.
    /// </summary>
    public class FtResourceRequestHandler : IResourceRequestHandler
    {
        /// <summary>
        /// Log category passed to PelveNo.Instance.WriteLog for each response; it stays at the
        /// enum's default value unless a caller sets it.
        /// </summary>
        public PelveNoTypeEnum logType;
        public ICookieAccessFilter GetCookieAccessFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return null;
        }

        public CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefSharp.CefReturnValue.Continue;
        }

        public IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return null;
        }

        public void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        public bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            PelveNo.Instance.WriteLog(string.Format("request url:{0}; respone StatusCode:{1};respone StatusText:{2}",
                request.Url, response.StatusCode, response.StatusText), logType);
            // Returning false leaves the request as it is rather than asking CEF to restart it;
            // the method only logs.
            return false;
        }
        public IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        public void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }
        public bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
    public partial class AliPresControl : UserControl
    {
        /// <summary>
        /// The single hosted browser; Refresh replaces it with a new instance rather than reusing
        /// it, so handlers must be wired again on each new one.
        /// </summary>
        ChromiumWebBrowser browser;
        /// <summary>
        /// Set only after Init runs to the end without an exception, so a failed Init is tried
        /// again on the next Loaded event.
        /// </summary>
        bool bInit = false;
        bool isWebLoaded = false;
        /// <summary>
        /// Set by FrameLoadStart and cleared by FrameLoadEnd; together with IsWebLoaded it tells
        /// the watch timer whether any load has begun.
        /// </summary>
        bool isWebLoading = false;
        /// <summary>
        /// Time the address was last assigned; the watch timer measures its 15-second limit from
        /// here.
        /// </summary>
        DateTime setAddressTime = DateTime.MinValue;
        /// <summary>
        /// Start time of the latest frame load, used only to log how long that load took.
        /// </summary>
        DateTime loadStartTime = DateTime.MinValue;
        System.Windows.Threading.DispatcherTimer watchTimer = new System.Windows.Threading.DispatcherTimer();
        public bool IsWebLoaded { get => isWebLoaded; set => isWebLoaded = value; }

        /// <summary>
        /// Its only action is to stop the timer, once 15 seconds pass with no frame started or
        /// finished. Example: a tick 15.3 s after the address was set, with both flags false, gives
        /// TotalSeconds 15.3 ≥ 15, so a stop is queued; at 14.3 s it waits for the next tick.
        /// </summary>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try
            {
                if (IsWebLoaded == false && isWebLoading == false)
                {
                    TimeSpan span = DateTime.Now - setAddressTime;//记录超时
                    if (span.TotalSeconds >= 15)//超时计数
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            try
                            {
                                watchTimer.Stop();
                            }
                            catch
                            { }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public AliPresControl()
        {
            InitializeComponent();
            watchTimer.Tick += new EventHandler(WatchTimerFunc);
            // With a one-second interval, the 15-second limit is noticed at most about one tick
            // late.
            watchTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }
        /// <summary>
        /// Creates the browser only if none exists and adds it only to an empty Html panel, so a
        /// repeat call just sizes the browser to the panel's current actual size and reassigns the
        /// address.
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
                    browser.MenuHandler = new MenuHandler();
                }
                if (Html.Children.Count == 0)
                {
                    Html.Children.Add(browser);
                }
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                string url = systemDmn.Instance.ServerConfig.pingan_web_pres_url;
                browser.Address = url;
                // Restamping here restarts the 15-second window for the new address.
                setAddressTime = DateTime.Now;
                if (watchTimer.IsEnabled == false)
                {
                    watchTimer.Start();
                }

                CommandLog.GetLog().WriteLog(string.Format("pingAnPresControl Init browser.Address = {0}", url));
                browser.PreviewTextInput += Browser_PreviewTextInput;
                bInit = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Sends each character of the composed text to the browser host as a WM_CHAR key event,
        /// then marks the event handled to stop further WPF routing. For input "ab" that is two
        /// SendKeyEvent calls, 'a' then 'b'. Any exception is swallowed and drops the remaining
        /// characters.
        /// </summary>
        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            try
            {
                string argInput = args.Text;
                for (int i = 0; i < argInput.Length; i++)
                {
                    char inputChar = argInput[i];
                    browser.GetBrowser().GetHost().SendKeyEvent((int)RALTEVEX.Busi.Manager.Event.WM.WM_CHAR, inputChar, 0);
                }
                args.Handled = true;
            }
            catch
            { }
        }

        private void Browser_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void Reload()
        {
            Refresh();
        }

        /// <summary>
        /// Detaches every handler and the menu handler before disposing the old browser, so the
        /// disposed instance raises nothing into this control. It then builds and wires a new
        /// browser as Init does. The URL is read from configuration on each call, so a changed
        /// setting takes effect on refresh. If the browser is null, the teardown is skipped and the
        /// method still works.
        /// </summary>
        public void Refresh()
        {
            try
            {
                string url = systemDmn.Instance.ServerConfig.pingan_web_pres_url;
                if (browser != null)
                {
                    browser.FrameLoadStart -= Browser_FrameLoadStart;
                    browser.FrameLoadEnd -= Browser_FrameLoadEnd;
                    browser.LoadError -= Browser_LoadError;
                    browser.PreviewMouseDown -= Browser_PreviewMouseDown;
                    browser.PreviewTextInput -= Browser_PreviewTextInput;
                    browser.MenuHandler = null;
                    Html.Children.Remove(browser);
                    browser.Dispose();
                    browser = null;
                }
                browser = new ChromiumWebBrowser();
                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd;
                browser.LoadError += Browser_LoadError;
                browser.PreviewMouseDown += Browser_PreviewMouseDown;
                browser.MenuHandler = new MenuHandler();
                browser.PreviewTextInput += Browser_PreviewTextInput;
                // Clearing the panel makes the new browser its only child, whatever was there
                // before.
                if (Html.Children.Count != 0)
                {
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
                CommandLog.GetLog().WriteLog(string.Format("pingAnPresControl Refresh browser.Address = {0}", url));
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// None and Aborted are not treated as failures. Any other error stops the watch timer but
        /// leaves isWebLoading and IsWebLoaded unchanged.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.None || e.ErrorCode == CefErrorCode.Aborted)
                return;
            // CefSharp raises this event outside the WPF UI thread, so the stop of the
            // DispatcherTimer is queued onto the control's Dispatcher.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    watchTimer.Stop();
                }
                catch
                { }
            }));
        }

        /// <summary>
        /// Raised for each frame, so loadStartTime ends up holding the most recent frame's start
        /// time.
        /// </summary>
        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            CommandLog.GetLog().WriteLog(string.Format("pingAnPresControl browser load {0} start", e.Url));
            loadStartTime = DateTime.Now;
            isWebLoading = true;
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Example: a frame that starts at t and ends 420 ms later is logged with "Time used
            // 420ms".
            CommandLog.GetLog().WriteLog(string.Format("pingAnPresControl browser load {0} end, Time used {1}ms", 
                e.Url, (DateTime.Now - loadStartTime).TotalMilliseconds));
            // Marks the page loaded on the UI thread. No method in this class sets isWebLoaded
            // back to false afterwards.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    watchTimer.Stop();
                    isWebLoaded = true;
                    isWebLoading = false;
                }
                catch
                { }
            }));
        }

        /// <summary>
        /// Loaded can be raised more than once, for example when the control is re-added to the
        /// visual tree; bInit limits Init to one successful run.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bInit == false)
                Init();
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }       
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F5:
                    // F5 rebuilds the browser the same way as the refresh button.
                    Refresh();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Context menu handler whose explicit OnBeforeContextMenu clears the menu model, so
        /// right-clicking in the page finds no items.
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
                // False leaves CEF to handle the already emptied model in its default way.
                return false;
            }

            void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                model.Clear();
            }
        }
    }
}
