/*
 * Hosts a Chromium browser inside the Html panel and shows a loading ring until the page finishes,
 * or a refresh button if loading fails or never starts. UserControl_Loaded calls Init once, which
 * creates the browser, sets its address, stamps setAddressTime and starts a one-second watch
 * timer. Frame load events set the isWebLoading and isWebLoaded flags, and the timer reads them to
 * decide when to give up. The refresh button calls Refresh, which disposes the current browser and
 * builds a new one with the same handlers and url.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CefSharp;
using System.Windows.Threading;

namespace CefSharpControl
{
    /// <summary>
    /// CefSharpBrowserControl.xaml 的交互逻辑
    /// </summary>
    public partial class CefSharpBrowserControl : UserControl
    {
        #region 变量声明
        /// <summary>
        /// Windows character message code; each typed character is forwarded to the browser host
        /// with it.
        /// </summary>
        private const int WM_CHAR = 0x0102;

        /// <summary>
        /// Created lazily by Init and replaced by Refresh, so it is null until the control has
        /// loaded.
        /// </summary>
        private CefSharp.Wpf.ChromiumWebBrowser browser;
        /// <summary>
        /// Context menu handler attached to every browser this control creates; it leaves the page
        /// with no menu entries.
        /// </summary>
        internal class MenuHandler : IContextMenuHandler
        {
            /// <summary>
            /// 显示菜单时触发此方法.
            /// </summary>
            public bool OnBeforeContextMenu(IWebBrowser browser, IBrowser ibrower, IFrame iframe, IContextMenuParams icontextmenuparams, IMenuModel imenumodel)
            {
                return false;
            }

            /// <summary>
            /// 单击菜单时触发此方法
            /// </summary>
            /// <param name="browserControl">browserControl</param>
            /// <param name="browser">browser</param>
            /// <param name="frame">frame</param>
            /// <param name="parameters">parameters</param>
            /// <param name="commandId">commandId 修改菜单的Id.  
            ///  Example: (MenuId)commandId 转换为CefSharp.MenuId枚举.</param>
            /// <param name="eventFlags"></param>
            /// <returns>需要处理自己的菜单则返回true</returns>
            public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                // Returning false leaves command handling to the browser, although the cleared
                // model offers no commands.
                return false;
            }

            /// <summary>
            /// 菜单关闭触发
            /// </summary>
            public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
            }

            /// <summary>
            /// Returning false lets the default menu run, which here shows the model emptied below.
            /// </summary>
            public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                return false;
            }

            /// <summary>
            /// Explicit interface implementation, so this is the method the browser calls; clearing
            /// the model removes every item, so no context menu appears.
            /// </summary>
            void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                model.Clear();
            }
        }

        // 当前页Url存储
        private string url = "";

        /// <summary>
        /// Set at the end of Init so later Loaded events, such as after re-parenting, do not build
        /// or navigate again.
        /// </summary>
        private bool bInit;

        // 页面加载完成与否
        private bool isWebLoaded;
        /// <summary>
        /// Becomes true only after a frame finishes loading; the watch timer treats it as success.
        /// </summary>
        public bool IsWebLoaded
        {
            get { return isWebLoaded; }
            set { isWebLoaded = value; }
        }

        // 页面加载开始与否
        private bool isWebLoading;

        // 增加地址设置时间
        private DateTime setAddressTime = DateTime.MinValue;

        // 开始加载时间
        private DateTime loadStartTime = DateTime.MinValue;

        /// <summary>
        /// Polls every second after an address is set and is stopped by load end, load error or the
        /// timeout.
        /// </summary>
        private DispatcherTimer watchTimer = new DispatcherTimer();
        #endregion

        #region 构造
        /// <summary>
        /// The url may be empty; it is stored and only applied when Init or Refresh sets the
        /// browser address.
        /// </summary>
        public CefSharpBrowserControl(string url = "")
        {
            InitializeComponent();
            this.url = url;

            // One-second interval, so the 15-second timeout is detected at most about a second
            // late.
            watchTimer.Interval = new TimeSpan(0, 0, 0, 1);
            watchTimer.Tick += WatchTimerFunc;
        }
        #endregion

        #region 事件
        /// <summary>
        /// 定时器回调
        /// </summary>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try
            {
                // The timeout applies only while no frame has started or finished; once
                // FrameLoadStart sets isWebLoading, the timer never gives up.
                if (!IsWebLoaded && !isWebLoading)
                {
                    // Example: address set at 10:00:00 with no load start yet; ticks at 10:00:01
                    // through 10:00:14 do nothing, and the tick at 10:00:15 stops the timer and
                    // shows the refresh button.
                    if ((DateTime.Now - setAddressTime).TotalSeconds >= 15)
                    {
                        // UI changes are queued on the control's Dispatcher, the same path the
                        // browser event handlers use.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                watchTimer.Stop();             // 停止计时器
                                loadRing.IsActive = false;     // 关闭加载状态
                                btnRefresh.Visibility = Visibility.Visible;    // 显示刷新按钮
                            }

                            catch (Exception ex)
                            {
                                // Failures are logged rather than rethrown so a timer tick cannot
                                // bring down the UI.
                                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 首次加载Html页
        /// </summary>
        private void Init()
        {
            try
            {
                // The browser and its handlers are built only once here; Refresh handles
                // rebuilding.
                if (browser == null)
                {
                    browser = new CefSharp.Wpf.ChromiumWebBrowser();

                    // 窗口加载Html完成后处理
                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd;

                    // 网页加载错误
                    browser.LoadError += Browser_LoadError;

                    //菜单
                    browser.MenuHandler = new MenuHandler();
                }

                // Guards against adding the browser to the panel twice.
                if (Html.Children.Count == 0)
                {
                    Html.Children.Add(browser);                 // 添加窗体
                }
                
                // The panel's size at load time is copied as a fixed size for the browser.
                browser.Width = Html.ActualWidth;           // 窗口宽度
                browser.Height = Html.ActualHeight;         // 窗口高度

                // Setting Address starts navigation; the timestamp right after it is the reference
                // for the 15-second timeout.
                browser.Address = url;
                setAddressTime = DateTime.Now;       // 设置地址的时间
                // Starting an already running timer is skipped, so ticks are not duplicated.
                if (!watchTimer.IsEnabled)
                {
                    watchTimer.Start();                  // 开始计时器
                }

                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("CefSharpControl Init browser.Address = {0}", url));
                // Subscribed after navigation starts; input is routed through the handler below.
                browser.PreviewTextInput += Browser_PreviewTextInput;
                bInit = true;

            }
            catch (Exception ex)
            {
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            try
            {
                // support many languages by send key event
                string letter = args.Text;
                // Each character of the composed text becomes its own character event. For
                // example, an input method committing two characters sends two events in order.
                for (int i = 0; i < letter.Length; i++)
                {
                    char letter_key = letter[i];
                    browser.GetBrowser().GetHost().SendKeyEvent(
 WM_CHAR, letter_key, 0);
                }
                // Marking the input handled keeps WPF from delivering the same text through its
                // normal path as well.
                args.Handled = true;
            }
            catch
            {
            }
        }

        public void Refresh()
        {
            try
            {
                // The old browser's handlers are detached before Dispose so a late event from it
                // cannot change this control's state or UI.
                if (browser != null)
                {
                    // 窗口加载Html完成后处理
                    browser.FrameLoadStart -= Browser_FrameLoadStart;
                    browser.FrameLoadEnd -= Browser_FrameLoadEnd;

                    // 网页加载错误
                    browser.LoadError -= Browser_LoadError;
                    browser.PreviewTextInput -= Browser_PreviewTextInput;

                    //菜单
                    browser.MenuHandler = null;

                    browser.Dispose();
                    browser = null;
                }

                // A fresh browser is wired exactly as in Init, including the text input
                // forwarding.
                browser = new CefSharp.Wpf.ChromiumWebBrowser();

                // 窗口加载Html完成后处理
                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd;

                // 网页加载错误
                browser.LoadError += Browser_LoadError;

                //菜单
                browser.MenuHandler = new MenuHandler();

                browser.PreviewTextInput += Browser_PreviewTextInput;

                // Clearing the panel removes the disposed browser before the new one is added in
                // its place.
                if (Html.Children.Count != 0)
                {
                    Html.Children.Clear();
                }

                Html.Children.Add(browser);                 // 添加窗体
                browser.Width = Html.ActualWidth;           // 窗口宽度
                browser.Height = Html.ActualHeight;         // 窗口高度

                // Navigation restarts with the same url, and the timeout reference is reset so the
                // 15-second window counts from now.
                browser.Address = url;
                setAddressTime = DateTime.Now;       // 设置地址的时间
                if (!watchTimer.IsEnabled)
                {
                    watchTimer.Start();                  // 开始计时器
                }

                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("SelnoToControl Refresh browser.Address = {0}", url));

            }
            catch (Exception ex)
            {
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        // 网页加载失败
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // None and Aborted are ignored, so those cases leave the timer and loading ring
            // running.
            if (e.ErrorCode == CefErrorCode.None || e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }
            // For any other error the timer is stopped, so the timeout cannot fire again, and the
            // user is offered the refresh button.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    watchTimer.Stop();             // 停止计时器
                    loadRing.IsActive = false;     // 关闭加载状态
                    btnRefresh.Visibility = Visibility.Visible;    // 显示刷新按钮
                }
                catch
                {
                }
            }));
        }

        // 页面开始加载处理
        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Runs for every frame that starts loading. The flag set here blocks the watch timer's
            // timeout.
            Common.Tools.CommandLog.GetLog().WriteLog(string.Format("SelnoToControl browser load {0} start", e.Url));
            loadStartTime = DateTime.Now;
            isWebLoading = true;
            Common.Tools.CommandLog.GetLog().WriteLog("Browser_FrameLoadStart Set isWebLoading true");
        }
        // 窗口加载Html完成后处理
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // The elapsed time is measured from the most recent frame start, which may belong to a
            // different frame when several load.
            Common.Tools.CommandLog.GetLog().WriteLog(string.Format("SelnoToControl browser load {0} end, Time used {1}ms", e.Url, (DateTime.Now - loadStartTime).TotalMilliseconds));
            // The event carries no main-frame check, so the first frame to finish marks the page
            // loaded. The work is queued on the Dispatcher so the timer and the ring are changed
            // on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                 try
                 {
                     watchTimer.Stop();             // 停止计时器
                     loadRing.IsActive = false;     // 关闭加载状态

                     // Together with isWebLoading set to false, this leaves the timer condition
                     // false even if the timer were restarted.
                     isWebLoaded = true;            // 设置走完入口
                     Common.Tools.CommandLog.GetLog().WriteLog("Browser_FrameLoadEnd Set isWebLoaded true");
                     isWebLoading = false;          // 加载状态重置
                     Common.Tools.CommandLog.GetLog().WriteLog("Browser_FrameLoadEnd Set isWebLoading false");
                 }
                 catch
                 {
                 }
            }));
        }

        /// <summary>
        /// Control load end
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example when the control is re-added to a visual
            // tree; bInit limits Init to the first time.
            if (!bInit)
            {
                Init();             // 首次加载
            }
        }

        /// <summary>
        /// 按钮刷新
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The button is hidden and the ring shown before rebuilding, so the UI reflects the
            // new attempt until load end, load error or the timeout reverses it.
            btnRefresh.Visibility = Visibility.Collapsed;    // 隐藏刷新按钮
            loadRing.IsActive = true;              // 开启加载状态
            Refresh();
        }
        #endregion     
    }
}
