/*
 * Hosts a CefSharp Chromium browser inside a WPF panel, pointed at the third-party address
 * configured under the "AliPlatform" key, and tracks whether that page has started or finished
 * loading. On first Loaded, Init builds the browser and hands the prescription-check panel four
 * delegates: one scrapes patient, diagnosis and drug data out of the page by running JavaScript,
 * one sends that data for a risk check, one toggles the page's prescribe button, and one collapses
 * the panel. The scrape delegate must run before the risk delegate, because both share the
 * htmlPres field. Refresh replaces the browser instance entirely. The file also defines a
 * context-menu handler that empties the menu and a request handler that routes every resource
 * request to one shared handler.
 */
using Common.Tools;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Trade.OldWebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WorkStation.UI.Common;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = System.Windows.MessageBox;
using CefSharp;
using CefSharp.Wpf;

namespace WorkStation.UI.SelnoTo
{
    /// <summary>
    /// SelnoToControl.xaml 的交互逻辑
    /// </summary>
    public partial class SelnoToControl : UserControl
    {
        /// <summary>
        /// Current browser instance; Refresh disposes it and assigns a new one, so every use reads
        /// this field afresh rather than keeping a reference.
        /// </summary>
        private CefSharp.Wpf.ChromiumWebBrowser browser;

        /// <summary>
        /// Moment the address was last assigned by Init or Refresh; WatchTimerFunc measures its
        /// 15-second window from here.
        /// </summary>
        private DateTime setAddressTime = DateTime.MinValue;

        /// <summary>
        /// Set on each FrameLoadStart and used only to log the elapsed milliseconds when a frame
        /// finishes.
        /// </summary>
        private DateTime loadStartTime = DateTime.MinValue;
        /// <summary>
        /// Ticks once a second (interval set in the constructor) while a load is pending, and is
        /// stopped by load end, load error or the 15-second check.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer watchTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Becomes true only at the end of a successful Init, so a failed Init is retried on the
        /// next Loaded event.
        /// </summary>
        private bool bInit = false;

        /// <summary>
        /// Backing field for IsWebLoaded; set true on the UI thread when any frame finishes
        /// loading.
        /// </summary>
        private bool isWebLoaded = false;

        /// <summary>
        /// True from a FrameLoadStart until the matching FrameLoadEnd is processed on the UI
        /// thread.
        /// </summary>
        private bool isWebLoading = false;

        /// <summary>
        /// Scraped prescription data shared between GetHtmlPresInfoFunc, which rebuilds it, and
        /// GetHtmlPresRisksFunc, which reads it.
        /// </summary>
        private HtmlPresInfo htmlPres;
        public SelnoToControl()
        {
            InitializeComponent();
            watchTimer.Tick += new EventHandler(WatchTimerFunc);
            watchTimer.Interval = new TimeSpan(0, 0, 0, 1);
            lbPresExpand.Content = "<展开";
        }

        /// <summary>
        /// Each tick checks whether no load has started or finished within 15 seconds of setting
        /// the address, and if so stops the timer. For example, with the address set at t=0 and no
        /// FrameLoadStart, the tick at t=15 s stops it; if loading began at t=3 s, isWebLoading
        /// keeps the timer running until FrameLoadEnd stops it.
        /// </summary>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            try
            {
                if (IsWebLoaded == false && isWebLoading == false)
                {
                    if ((DateTime.Now - setAddressTime).TotalSeconds >= 15)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                this.watchTimer.Stop();
                            }
                            catch
                            {
                            }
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
        /// 获取天猫处方拟诊占位符数据
        /// </summary>
        /// <returns></returns>
        private async Task<HtmlPresInfo> GetHtmlPresInfoFunc()
        {
            // Cleared first so data from an earlier page is never mixed in; each GetHtmlPresInfo
            // call creates the object lazily when it finds content.
            this.htmlPres = null;
            // The four scrapes are awaited one after another, because they all write into the same
            // htmlPres instance. Type 0 fills patient data from two class names, type 1 the
            // diagnosis, and type 2 the drug list.
            await this.GetHtmlPresInfo("patientInfo-baseInfo-itemWrap", 0);
            await this.GetHtmlPresInfo("patientInfo-baseInfo-itemOtherWrap", 0);
            await this.GetHtmlPresInfo("RecordInfo-item", 1);//诊断信息
            await this.GetHtmlPresInfo("editPage-table", 2);//药品信息
            //无药品数据返回置null
            if (this.htmlPres?.user == null || this.htmlPres?.disease == null || this.htmlPres?.drugs == null)
            {
                // A page missing any of the three sections yields null instead of partial data, so
                // the caller sees "no prescription".
                return null;
            }

            return this.htmlPres;
        }

        /// <summary>
        /// 获取天猫处方风险数据
        /// </summary>
        /// <returns></returns>
        private List<RecipeCheckInfo> GetHtmlPresRisksFunc()
        {
            // Stays null unless the command callback assigns a list, so a failed call or an
            // unexpected response type returns null.
            List<RecipeCheckInfo> risks = null;

            RecipeCheckParam param = new RecipeCheckParam();
            try
            {
                // Reads htmlPres as left by the last GetHtmlPresInfoFunc. If it is null, the
                // exception is caught below and a partly filled param is still sent.
                var ageStr = htmlPres.user?.Age?.Replace("岁", "");
                int age = 0;
                if (!string.IsNullOrEmpty(ageStr))
                {
                    // A value that does not parse leaves age at 0 rather than throwing.
                    int.TryParse(ageStr, out age);
                }

                // Age is sent in months: "35岁" becomes "35", then 35, then 420. An empty or
                // unparseable age gives 0.
                param.age = age * 12;
                // An absent or empty diagnosis list is replaced by an empty list, so the request
                // never carries null here.
                param.diagnosis = htmlPres.disease?.Diagnosis?.Count() > 0 ? htmlPres.disease?.Diagnosis : new List<string>();
                param.drugNames = htmlPres.ToDrugNames();
                param.drugs = htmlPres.ToRecipDrugs();
                // Any value other than exactly "女", including null, maps to 1.
                param.gender = htmlPres.user.Sex == "女" ? 2 : 1;

                param.liver = htmlPres.user.Liver;
                param.renal = htmlPres.user.Kidney;
                param.allergy = htmlPres.user.Allergy;
                param.familyMedicalHistory = htmlPres.user.Family;
                param.otherMedicalHistory = htmlPres.user.History;
                param.pregnant = htmlPres.user.Pregnant;
                param.isPsychiatrist = DoctorDmn.Instance.IsMental();
                param.platform = 1;
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("组装阿里平台处方风险信息请求参数失败",ex?.Message);
            }

            var tmallRiskReq = new SimpleRequest();
            tmallRiskReq.data = param;
            UserLog.GetLog().WriteLog("GetTmallPresLimit", JsonConvert.SerializeObject(param));
            // The callback writes the captured risks local, and the method returns whatever that
            // local holds once SyncExecute returns.
            BusinessWrapper.SyncExecute("RecipeCheck", tmallRiskReq, (ICommandRespone rsp, bool result, Exception error) =>
            {
                if (!result)
                {
                    BusinessLog.GetLog().WriteLog("获取阿里平台处方风险信息失败", error?.Message);
                    return;
                }

                var respone = rsp as SimpleRespone;
                risks = respone?.data as List<RecipeCheckInfo>;
            });

            return risks;
        }

        /// <summary>
        /// 通过执行JS获取一个占位符的元素集合数据
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private async Task GetHtmlPresInfo(string itemName, int type)
        {
            // Local name shadows the field; this is the main frame of the current browser, used
            // for every script below.
            var browser = this.browser.GetBrowser().MainFrame;
            // itemName is placed inside a single-quoted JavaScript string, so it must not contain
            // a quote; all callers pass fixed class names.
            var js = string.Format("(function() {{ return document.getElementsByClassName('{0}').length; }})();", itemName);
            // First round trip only counts the matching elements. Each element's HTML is then
            // fetched by index, so N matches cost N+1 script evaluations.
            var task = await browser.EvaluateScriptAsync(js);
            var scriptResult = task;
            UserLog.GetLog().WriteLog($"Script:{js}, result:{scriptResult?.Result}, Message:{scriptResult.Message}");
            if (scriptResult?.Success != true)
                return;

            int count = 0;
            try
            {
                // A result that cannot convert to an int (null, or a non-numeric value) ends the
                // scrape for this class name silently.
                count = Convert.ToInt32(scriptResult.Result);
            }
            catch
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                try
                {
                    js = string.Format("(function() {{ return document.getElementsByClassName('{0}')[{1}].innerHTML;}})();", itemName, i);
                    task = await browser.EvaluateScriptAsync(js);
                    scriptResult = task;
                    // A failed evaluation skips only this element; the loop goes on with the next
                    // index.
                    if (scriptResult?.Success != true)
                        continue;

                    var result = scriptResult.Result as string;
                    // Empty innerHTML is skipped, and a type other than 0, 1 or 2 is ignored
                    // without creating htmlPres.
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (type == 0)
                        {
                            //患者信息取出
                            if (htmlPres == null)
                                htmlPres = new HtmlPresInfo();
                            htmlPres.ParseUserFromAli(result);
                        }
                        else if (type == 1)
                        {
                            //解析诊断信息
                            if (htmlPres == null)
                                htmlPres = new HtmlPresInfo();
                            htmlPres.ParseDiseaseFromAli(result);
                        }
                        else if (type == 2)
                        {
                            //解析药品信息
                            if (htmlPres == null)
                                htmlPres = new HtmlPresInfo();
                            htmlPres.ParseDrugListFromHtmlAli(result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the script call or the parser is logged per element and
                    // does not stop the remaining elements.
                    UserLog.GetLog().WriteLog(ex.ToString());
                }
            }
        }

        /// <summary>
        /// 天猫处方是否加载好了
        /// </summary>
        public bool IsWebLoaded
        {
            // Read by outside callers to learn whether the page has finished loading at least
            // once.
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
        /// 初始化浏览器控件
        /// </summary>
        private void Init()
        {
            // Creates the browser only if none exists, so calling Init again reuses the instance
            // and only re-applies size, address and delegates.
            try
            {
                if (browser == null)
                {
                    browser = new CefSharp.Wpf.ChromiumWebBrowser();
                    browser.FrameLoadStart += Browser_FrameLoadStart;
                    browser.FrameLoadEnd += Browser_FrameLoadEnd;
                    browser.LoadError += Browser_LoadError;
                    browser.PreviewMouseDown += Browser_PreviewMouseDown;
                    browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                    browser.MenuHandler = new MenuHandler();
                }

                // The browser is added only to an empty panel, which keeps a second Init from
                // adding the same control twice.
                if (Html.Children.Count == 0)
                {
                    Html.Children.Add(browser);
                }
                // Sized explicitly from the panel; Html_SizeChanged keeps these values in step
                // afterwards.
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;

                // The dictionary indexer throws if the key is missing. The catch below then logs
                // it and bInit stays false, so Init runs again on the next Loaded.
                string address = ThirdPartyAddressDmn.Instance.ThirdPartyAddresses["AliPlatform"];
                browser.Address = address;
                // Starts the 15-second window checked by WatchTimerFunc.
                setAddressTime = DateTime.Now;
                if (watchTimer.IsEnabled == false)
                {
                    watchTimer.Start();
                }

                CommandLog.GetLog().WriteLog(string.Format("SelnoToControl Init browser.Address = {0}", address));

                browser.PreviewTextInput += Browser_PreviewTextInput;

                //天猫医院网页处方审查
                presCheckControl.GetPresInfoFunc = GetHtmlPresInfoFunc;
                presCheckControl.GetPresRisksFunc = GetHtmlPresRisksFunc;
                presCheckControl.DisableSendFunc = DisableSendHtmlPresFunc;
                presCheckControl.ShrinkAction = this.DoShrink;
                // Set last so that any exception above leaves the control marked as not
                // initialised.
                bInit = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Passes each typed character to the Chromium host as a WM_CHAR key event, one per char,
        /// then marks the WPF event handled so the same text is not routed again.
        /// </summary>
        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            try
            {
                // args.Text为输入的文本
                string value = args.Text;
                for (int i = 0; i < value.Length; i++)
                {
                    int key = value[i];
                    browser.GetBrowser().GetHost().SendKeyEvent((int)RALTEVEX.Busi.Manager.Event.WM.WM_CHAR, key, 0);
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
        /// Reload has no behaviour of its own and does exactly what Refresh does.
        /// </summary>
        public void Reload()
        {

            Refresh();

        }

        /// <summary>
        /// Rebuilds the browser from scratch: the old one is detached and disposed, and a new one
        /// gets the same handlers, is placed in the panel, is sized, and receives the configured
        /// address.
        /// </summary>
        public void Refresh()
        {
            try
            {
                string address = ThirdPartyAddressDmn.Instance.ThirdPartyAddresses["AliPlatform"];

                if (browser != null)
                {
                    // The old browser's handlers are detached before it is disposed, so a late
                    // event from it cannot change this control's load state. The old instance
                    // is taken out of the panel and disposed here.
                    browser.FrameLoadStart -= Browser_FrameLoadStart;
                    browser.FrameLoadEnd -= Browser_FrameLoadEnd;
                    browser.LoadError -= Browser_LoadError;
                    browser.PreviewMouseDown -= Browser_PreviewMouseDown;
                    browser.PreviewMouseWheel -= CefWebBrowser_PreviewMouseWheel;
                    browser.PreviewTextInput -= Browser_PreviewTextInput;
                    browser.MenuHandler = null;
                    Html.Children.Remove(browser);
                    browser.Dispose();
                    browser = null;
                }
                // The new instance is wired with the same handlers as in Init, except that the
                // check-panel delegates are set only once, in Init.
                browser = new CefSharp.Wpf.ChromiumWebBrowser();
                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd;
                browser.LoadError += Browser_LoadError;
                browser.PreviewMouseDown += Browser_PreviewMouseDown;
                browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                browser.MenuHandler = new MenuHandler();
                browser.PreviewTextInput += Browser_PreviewTextInput;

                if (Html.Children.Count != 0)
                {
                    // Clears the panel completely, so anything else in it is removed along with
                    // any leftover browser.
                    Html.Children.Clear();
                }

                Html.Children.Add(browser);
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                browser.Address = address;
                // Resets the watch window, restarting the timer if an earlier load end or error
                // had stopped it.
                setAddressTime = DateTime.Now;
                if (watchTimer.IsEnabled == false)
                {
                    watchTimer.Start();
                }

                CommandLog.GetLog().WriteLog(string.Format("SelnoToControl Refresh browser.Address = {0}", address));
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// CefSharp can raise this off the WPF thread, so the timer is stopped through the
        /// Dispatcher. CefErrorCode.None and the code -3 are ignored and leave the timer running.
        /// </summary>
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.None || (int)e.ErrorCode == -3)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    this.watchTimer.Stop();
                }
                catch
                {
                }
            }));
        }


        /// <summary>
        /// Raised for every frame, including subframes. It marks loading in progress so
        /// WatchTimerFunc does not stop the timer while a load runs.
        /// </summary>
        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            CommandLog.GetLog().WriteLog(string.Format("SelnoToControl browser load {0} start", e.Url));
            loadStartTime = DateTime.Now;
            isWebLoading = true;

        }


        /// <summary>
        /// Raised for every frame, and not only the main one, so the first frame to finish already
        /// sets IsWebLoaded true. The state changes are marshalled to the UI thread, which owns the
        /// timer.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            CommandLog.GetLog().WriteLog(string.Format("SelnoToControl browser load {0} end, Time used {1}ms", e.Url, (DateTime.Now - loadStartTime).TotalMilliseconds));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    this.watchTimer.Stop();
                    this.isWebLoaded = true;
                    isWebLoading = false;
                   }
                catch
                {
                }
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs on the first Loaded event, and again on later ones only if it has not yet
            // succeeded.
            if (!bInit)
            {
                this.Init();
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }

        #region "天猫医院网页处方审查"
        /// <summary>
        /// Can be called by the check panel; the layout change is queued to the Dispatcher so it
        /// always runs on the UI thread. It narrows the check column to 2 pixels and shows the
        /// expand handle.
        /// </summary>
        private void DoShrink()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.presCheckExpand.Visibility = Visibility.Visible;
                this.PresCheckColumnDefine.Width = new GridLength(2);
            }));
        }

        /// <summary>
        /// Reverses DoShrink: hides the handle and restores the column to 192 pixels.
        /// </summary>
        private void PresCheckExpand_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.presCheckExpand.Visibility = Visibility.Hidden;
            this.PresCheckColumnDefine.Width = new GridLength(192);
        } 
        #endregion

        /// <summary>
        /// Opens Chromium developer tools for the current browser when F12 is released inside the
        /// control.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F12)
            {
                browser.ShowDevTools();
            }
        }

        /// <summary>
        /// Keeps the browser exactly the size of its host panel, because Init and Refresh set fixed
        /// Width and Height.
        /// </summary>
        private void Html_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.browser != null)
            {
                this.browser.Width = this.Html.ActualWidth;
                this.browser.Height = this.Html.ActualHeight;
            }
        }

        /// <summary>
        /// Without Ctrl the wheel is left for normal page scrolling. With Ctrl, a positive delta
        /// zooms in and a negative one zooms out, and the event is marked handled so the page does
        /// not scroll as well.
        /// </summary>
        private void CefWebBrowser_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;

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
        /// 设置网页处方开方按钮不可用（true为不可用，false为可用）
        /// </summary>
        /// <param name="disabled">true为不可用，false为可用</param>
        private async void DisableSendHtmlPresFunc(bool disabled)
        {
            // When the systemDmn switch is off, the request is always turned into "enable", so the
            // button is never disabled.
            if (!systemDmn.Instance.IsOpenDisablePushDrug)
            {
                disabled = false;
            }

            if (disabled)
            {
                PelveNo.Instance.WriteLog("阿里开方业务，DisableSendHtmlPresFunc 设置开方按钮不可用", PelveNoTypeEnum.None);
            }

            try
            {
                var browser = this.browser.GetBrowser().MainFrame;
                // The bool is passed as the literal text "true" or "false", which
                // GetDisableOpenButtonScript pastes straight into the JavaScript.
                var js = GetDisableOpenButtonScript(disabled ? "true" : "false");
                var task = await browser.EvaluateScriptAsync(js);
                var scriptResult = task;
                if (scriptResult?.Success == true)
                {
                    // The script returns "success" only if it changed at least one button. Any
                    // other text, such as its "wrap no find" or "button no find" results, is
                    // logged.
                    if ("success" != scriptResult?.Result?.ToString())
                    {
                        PelveNo.Instance.WriteLog($"阿里开方业务，DisableSendHtmlPresFunc scriptResult.result={scriptResult?.Result}", PelveNoTypeEnum.None);
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog($"阿里开方业务，DisableSendHtmlPresFunc scriptResult.Message={scriptResult?.Message}", PelveNoTypeEnum.None);
                }
            }
            catch (Exception e)
            {
                // The method is async void, so this catch is the only place a failure is handled;
                // nothing reaches the caller.
                PelveNo.Instance.WriteLog($"阿里开方业务，DisableSendHtmlPresFunc exce.message={e.Message}", PelveNoTypeEnum.None);
            }
        }

        /// <summary>
        /// 设置通过点击禁用开方的脚本
        /// 天猫医院网页处方，返回脚本
        /// </summary>
        /// <param name="disabled">true为不可用，false为可用</param>
        /// <returns>脚本</returns>
        public string GetDisableOpenButtonScript(string disabled)
        {
            // Looks inside the first .btnBar-wrap element for buttons with both ant-btn classes,
            // and sets disabled on every one whose text contains 开方. The disabled argument becomes
            // a raw JavaScript expression, so only "true" or "false" should be passed.
            return @"(function(){
    var wrap = document.querySelector('.btnBar-wrap');
    if(!wrap)
        return 'wrap no find';
    var buttons= wrap.getElementsByClassName('ant-btn ant-btn-primary');
    let result='button no find';    
    Array.from(buttons).forEach((btn,index,arr)=>{
        if(btn&&btn.innerText.replace(' ','').indexOf('开方')!=-1){
            btn.disabled=" + disabled + @"; 
            result='success';
        }
    });
    return result;
})();";

        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        internal class MenuHandler : IContextMenuHandler
        {
            /// <summary>
            /// This public bool overload is not the interface's OnBeforeContextMenu, which is the
            /// explicit void method below.
            /// </summary>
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

            /// <summary>
            /// Returning false lets CefSharp show its default menu, built from the model that the
            /// explicit OnBeforeContextMenu has already emptied.
            /// </summary>
            public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                return false;
            }

            /// <summary>
            /// Emptying the model leaves the right-click menu with no entries.
            /// </summary>
            void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                //先清空选项再添加
                model.Clear();
            }
        }
    }

    /// <summary>
    /// Request handler that lets every navigation proceed, returns false from each other bool
    /// callback, and hands out one shared resource handler.
    /// </summary>
    public class CefSharpRequestHandler : IRequestHandler
    {
        /// <summary>
        /// 记录日志 类型
        /// </summary>
        private RALTEVEX.Log.PelveNoTypeEnum pelveNoTypeEnum;
        /// <summary>
        /// The parameterless constructor leaves the log type at the enum's default value.
        /// </summary>
        public CefSharpRequestHandler()
        { }

        public CefSharpRequestHandler(RALTEVEX.Log.PelveNoTypeEnum pelveNoTypeEnum)
        {
            this.pelveNoTypeEnum = pelveNoTypeEnum;
        }

        /// <summary>
        /// One instance serves every request made through this handler.
        /// </summary>
        private FtResourceRequestHandler ftResourceRequest = new FtResourceRequestHandler();

        /// <summary>
        /// Returning false lets the navigation continue.
        /// </summary>
        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        /// <summary>
        /// Every request, whatever its frame or kind, gets the same shared handler, with its
        /// logType overwritten each time from this handler's setting.
        /// </summary>
        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            ftResourceRequest.logType = this.pelveNoTypeEnum;
            return ftResourceRequest;
        }

        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }

        public bool OnQuotaRequest(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            return false;
        }

        public bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return false;
        }

        public bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return false;
        }

        public void OnPluginCrashed(IWebBrowser chromiumWebBrowser, IBrowser browser, string pluginPath)
        {
        }

        public void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
        }
    }
}
