/*
 * Hosts an embedded Chromium page inside a WPF user control and drives that page by running
 * JavaScript in its main frame. One path polls the page's chat list and reads each conversation's
 * remaining reply time and its data-random id. For any conversation under 60, it types and sends a
 * fixed reply, once per id. These sends run one at a time through a semaphore and are remembered
 * in a list that is emptied when the chat list comes back empty. A second path reads a drug name
 * and specification from a labelled form field, asks a side panel's data context to fetch usage
 * and dosage options, and writes the chosen option back into the page's usage input. The browser
 * is created on the first Loaded and rebuilt by Refresh (button or F5), and IsWebLoaded gates both
 * paths until a frame has finished loading.
 */
using CefSharp;
using CefSharp.Wpf;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Trade.OldWebService;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WorkStation.UI.Common;

namespace WorkStation.UI.VelvibexHealth
{
    /// <summary>
    /// VelvibexHealthControl.xaml 的交互逻辑
    /// </summary>
    public partial class VelvibexHealthControl : UserControl
    {
        /// <summary>
        /// Win32 character message; Browser_PreviewTextInput sends every typed character to the
        /// Chromium host as this event type.
        /// </summary>
        private const int WM_CHAR = 0x0102;
        private ChromiumWebBrowser browser;
        /// <summary>
        /// Set only at the end of a successful Init, so an exception inside Init leaves it false
        /// and the next Loaded tries again.
        /// </summary>
        private bool bInit = false;
        private bool isInitHtmlPresCheck = false;
        /// <summary>
        /// Stamped each time Init or Refresh assigns the browser address.
        /// </summary>
        private DateTime setAddressTime = DateTime.MinValue;
        /// <summary>
        /// Stamped by FrameLoadStart and subtracted in FrameLoadEnd to log the load duration; since
        /// every frame raises these events, it holds the start of whichever frame began most
        /// recently.
        /// </summary>
        private DateTime loadStartTime = DateTime.MinValue;
        /// <summary>
        /// Set true on the dispatcher when any frame finishes loading and not set back to false in
        /// this class, so it stays true while Refresh loads a new browser.
        /// </summary>
        private bool isWebLoaded = false;
        /// <summary>
        /// 页面是否加载完
        /// </summary>
        public bool IsWebLoaded { get => isWebLoaded; set => isWebLoaded = value; }
        /// <summary>
        /// 是否是第一次选择用法用量
        /// </summary>
        public bool IsFirstSelectUsage { get; set; }
        /// <summary>
        /// True from a frame's load start until the end handler runs on the dispatcher; the start
        /// side writes it from the Chromium thread.
        /// </summary>
        private bool isWebLoading;

        /// <summary>
        /// Scans every form item and returns the content text of the last one whose label equals
        /// the drug-name label, or an empty string when none matches; HandleData splits this text
        /// into name and specification.
        /// </summary>
        private string GetDrugInfoJS =
            @"(function(){
    var result = '';
    var items = document.getElementsByClassName('el-form-item');
    for (let i = 0; i < items.length; i++)
    {
        let itemLabels = items[i].getElementsByClassName('el-form-item__label');
        if (itemLabels.length > 0 && itemLabels[0].innerText == '药品名称')
        {
            let itemContents = items[i].getElementsByClassName('el-form-item__content');
            if (itemContents.length > 0)
                result = itemContents[0].innerText;
        }
    }


    return result;
})();";

        /// <summary>
        /// 回复剩余时间不足60时自己发送一条消息
        /// </summary>
        public void WatchTimerFunc(object sender, EventArgs e)
        {
            // This guard only covers starting the fetch; the continuation runs after the method
            // returns and checks IsFaulted instead of throwing.
            try
            {
                // Without a loaded page the chat-item queries would find nothing, so the poll is
                // skipped.
                if (IsWebLoaded)
                {
                    GetHtmlBusiList().ContinueWith((result) =>
                    {
                        if (!result.IsFaulted)
                        {
                            // Replaces the previous snapshot; an empty result is what clears the
                            // sent-id list below.
                            busiInfos = result.Result;
                            if (busiInfos?.Count > 0)
                            {
                                foreach (var i in busiInfos)
                                {
                                    // For example, a time text of 45 gives 45 and triggers a send,
                                    // while 60 does not; later polls of the same conversation are
                                    // stopped by hasAutoSendedIds inside AutoSendMessage.
                                    if (i.leftTime < 60)
                                    {
                                        // AutoSendMessage is async void, so these calls are not
                                        // awaited and start together; its semaphore makes them run
                                        // one after another.
                                        AutoSendMessage(i.Id, "请稍等");
                                    }
                                }
                            }
                            else
                            {
                                //执行完毕则置空已自动发送的数组
                                hasAutoSendedIds.Clear();
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Builds one HtmlBusiInfo per chat-item element, running a separate script for each value.
        /// One script reads the count, then each index gets one script for its unreply-time text
        /// and one for its inner HTML. An item whose script fails or whose parsing throws is logged
        /// and left out, so the list can be shorter than the count. A failed count script yields an
        /// empty list.
        /// </summary>
        private async Task<List<HtmlBusiInfo>> GetHtmlBusiList()
        {
            List<HtmlBusiInfo> infos = new List<HtmlBusiInfo>();

            // Every element is addressed by index in a fresh query, so if the page adds or removes
            // chat items between calls an index can refer to a different item.
            var frame = browser.GetBrowser().MainFrame;
            var scriptCount = "(function() { return document.getElementsByClassName('chat-item').length; })();";
            var tempCount = await frame.EvaluateScriptAsync(scriptCount);
            var script = tempCount;
            if (script?.Success ?? false)
            {
                int count = Convert.ToInt32(script.Result);
                for (int i = 0; i < count; ++i)
                {
                    try
                    {
                        // Reads the first unreply-time element inside item i; an item without one
                        // makes the script fail, and the catch below logs it.
                        string scriptTime = $"(function() {{ return document.getElementsByClassName('chat-item')[{i}].getElementsByClassName('chat-unreply-time')[0].innerText; }})();";
                        var temp = await frame.EvaluateScriptAsync(scriptTime);
                        script = temp;
                        if (script?.Success ?? false)
                        {
                            HtmlBusiInfo info = new HtmlBusiInfo();
                            string leftTimeFmt = script.Result as string;
                            // Strips every non-digit and joins what remains, e.g. "45s" → "45" →
                            // 45 and "1:20" → "120" → 120; text with no digits becomes empty,
                            // Convert throws, and the per-item catch logs it.
                            info.leftTime = Convert.ToInt32(Regex.Replace(leftTimeFmt, "[^0-9]+", ""));

                            string scriptId = $"(function() {{ return document.getElementsByClassName('chat-item')[{i}].innerHTML; }})();";
                            var idTemp = await frame.EvaluateScriptAsync(scriptId);
                            script = idTemp;
                            if (script?.Success ?? false)
                            {
                                string result = script.Result as string;
                                HtmlDocument doc = new HtmlDocument();
                                doc.LoadHtml(result);
                                // HtmlAgilityPack parses the inner HTML as a fragment; the first
                                // top-level div's data-random attribute becomes the id that
                                // AutoSendMessage later matches. A missing div or attribute throws
                                // and the item is skipped.
                                string id = doc.DocumentNode.SelectNodes("div")[0].Attributes["data-random"].Value;
                                info.Id = id;
                                infos.Add(info);
                            }
                            else
                            {
                                throw new Exception(script.Message);
                            }
                        }
                        else
                        {
                            throw new Exception(script.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        // The catch is per item, so one bad entry does not stop the rest from
                        // being read.
                        UserLog.GetLog().WriteLog("GetHtmlBusiList", e.ToString());
                    }
                }
            }
            else
            {
                UserLog.GetLog().WriteLog("GetHtmlBusiList", script.Message);
            }
            // Logs the whole result as JSON, including when it is empty.
            UserLog.GetLog().WriteLog("GetHtmlBusiList 完成", JsonConvert.SerializeObject(infos));
            return infos;
        }
        /// <summary>
        /// 向指定对话自动发送消息
        /// </summary>
        /// <param name="id">指的是一个左侧div的唯一id</param>
        /// <param name="message">指的是发送的内容</param>
        private async void AutoSendMessage(string id, string message)
        {
            // The single-slot semaphore keeps the sent-id check, the clicks and the typing of two
            // overlapping calls from interleaving; the finally releases it on every exit,
            // including the early return.
            await autoSendLock.WaitAsync();
            try
            {
            // An id is answered at most once until WatchTimerFunc clears the list on an empty chat
            // list.
            if (hasAutoSendedIds?.Contains(id) ?? false)
            {
                UserLog.GetLog().WriteLog($"id:{id}对话已经自动发送过，不再发送");
                return;
            }
            var frame = browser.GetBrowser().MainFrame;

            var scriptCount = "(function() { return document.getElementsByClassName('chat-item').length; })();";
            var tempCount = await frame.EvaluateScriptAsync(scriptCount);
            var script = tempCount;
            if (script?.Success ?? false)
            {
                int count = Convert.ToInt32(script.Result);
                // Every item is scanned and the loop does not stop after a match, so each item
                // carrying this id is clicked and sent to.
                for (int i = 0; i < count; ++i)
                {
                    try
                    {
                        //获取发送框id
                        string scriptGetId = $"(function() {{ return document.getElementsByClassName('chat-item')[{i}].innerHTML; }})();";
                        var temp = await frame.EvaluateScriptAsync(scriptGetId);
                        script = temp;
                        if (script?.Success ?? false)
                        {
                            string result = script.Result as string;
                            HtmlDocument doc = new HtmlDocument();
                            doc.LoadHtml(result);
                            // Uses the same id extraction as GetHtmlBusiList, so ids from that
                            // list compare equal here.
                            string divId = doc.DocumentNode.SelectNodes("div")[0].Attributes["data-random"].Value;
                            //比较页面对话是否有id
                            if (divId == id)
                            {
                                //点击这个框，选中它
                                string scriptClick = $"(function() {{ document.getElementsByClassName('chat-item')[{i}].click(); }})();";
                                // Clicking selects the conversation so that the shared reply box
                                // and send button act on it.
                                var tempClick = await frame.EvaluateScriptAsync(scriptClick);
                                script = tempClick;
                                if (script?.Success ?? false)
                                {
                                    //输入消息
                                    Thread.Sleep(300);
                                    // After a 300 ms pause, writes the message only when the reply
                                    // box is empty, then raises a bubbling input event so the
                                    // page's own listeners register the value. When the box
                                    // already holds text nothing is written, yet the send button
                                    // below is still clicked and the id still recorded.
                                    string scriptSendMessage = $"(function() {{ var t = document.getElementById('replyTextarea'); if(t.value.length == 0) {{t.value='{message}'; t.dispatchEvent(new Event('input', {{ bubbles: true }})); }}}})();";
                                    var tempSendMessage = await frame.EvaluateScriptAsync(scriptSendMessage);
                                    script = tempSendMessage;
                                    if (script?.Success ?? false)
                                    {
                                        // Pauses another 300 ms before pressing the first send-btn
                                        // element on the page.
                                        Thread.Sleep(300);
                                        string scrptCommit = "(function() { document.getElementsByClassName('send-btn')[0].click(); })();";
                                        var tempCommit = await frame.EvaluateScriptAsync(scrptCommit);
                                        script = tempCommit;
                                        if (script?.Success ?? false)
                                        {
                                            // Recorded only after the send click succeeds, so a
                                            // failure at any earlier step leaves the id eligible
                                            // on the next poll.
                                            hasAutoSendedIds.Add(id);
                                            UserLog.GetLog().WriteLog($"id:{id}, message:{message}, 对话自动发送成功");
                                        }
                                        else
                                        {
                                            throw new Exception(script.Message);
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(script.Message);
                                    }
                                }
                                else
                                {
                                    throw new Exception(script.Message);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception(script.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logged per item, so a failure on one chat item does not stop the scan of
                        // the remaining ones.
                        UserLog.GetLog().WriteLog($"id:{id}, 对话自动发送失败", e.ToString());
                    }
                }
            }
            else
            {
                UserLog.GetLog().WriteLog( $"id:{id}, 对话自动发送失败", script.Message);
            }
            }
            finally
            {
                autoSendLock.Release();
            }
        }

        /// <summary>
        /// Ids already answered automatically; checked and added under autoSendLock, and cleared by
        /// WatchTimerFunc when the chat list comes back empty.
        /// </summary>
        List<string> hasAutoSendedIds = new List<string>();
        private readonly SemaphoreSlim autoSendLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Latest snapshot returned by GetHtmlBusiList, written from the poll continuation.
        /// </summary>
        List<HtmlBusiInfo> busiInfos = new List<HtmlBusiInfo>();
        /// <summary>
        /// Created by Init; nothing else in this class assigns it.
        /// </summary>
        DispatcherTimer watchTimer;

        /// <summary>
        /// html数据上下文类
        /// </summary>
        HtmlPresCheckDataContext htmlPresCheckData = new HtmlPresCheckDataContext();
        /// <summary>
        /// Browser creation waits for the Loaded event (Init), and Html_SizeChanged keeps the
        /// browser size in step with the panel afterwards.
        /// </summary>
        public VelvibexHealthControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Creates the browser only once, re-adds it to the Html panel when the panel is empty,
        /// sizes it to the panel's current size and navigates to the configured URL.
        /// </summary>
        private void Init()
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

                    // 为我们的浏览器赋予新的鼠标滚轮事件
                    // 为了实现, 浏览器 + crtl + 鼠标滚轮的缩放
                    browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                    // Replaces the context menu handling; see MenuHandler, which empties the
                    // right-click menu.
                    browser.MenuHandler = new MenuHandler();
                }

                if (Html.Children.Count == 0)
                {
                    Html.Children.Add(browser);
                }

                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                string strUrl = systemDmn.Instance.ServerConfig.velvibex_platform_url;
                browser.Address = strUrl;

                setAddressTime = DateTime.Now;

                if (watchTimer == null)
                {
                    watchTimer = new DispatcherTimer();
                }

                CommandLog.GetLog().WriteLog($"CyvariaPresControl Init browser.Address = {strUrl}");

                // Added outside the browser == null block, so it relies on bInit in
                // UserControl_Loaded to keep Init from subscribing twice.
                browser.PreviewTextInput += Browser_PreviewTextInput;

                // Set last, so any exception above skips it and a later Loaded runs Init again.
                bInit = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Takes over WPF text input: each character of the composed text is sent to the Chromium
        /// host as a character key event with no modifiers, e.g. "ab" gives 'a' then 'b'. The event
        /// is marked handled so WPF does not process the same text again.
        /// </summary>
        private void Browser_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            string temp = args.Text;
            for (int i = 0; i < temp.Length; ++i)
            {
                char t = temp[i];
                //需要驱动浏览器输入
                browser.GetBrowser().GetHost().SendKeyEvent(WM_CHAR, t, 0);
            }
            args.Handled = true;
        }

        private void Browser_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Same as Refresh: the browser is rebuilt rather than reloaded in place.
        /// </summary>
        public void Reload()
        {
            Refresh();
        }

        /// <summary>
        /// Discards the current browser and builds a new one pointed at the configured URL.
        /// </summary>
        public void Refresh()
        {
            try
            {
               
                string strUrl = systemDmn.Instance.ServerConfig.velvibex_platform_url;

                //重新加载
                if (browser != null)
                {
                    // All handlers are removed before Dispose, so events from the old instance no
                    // longer reach this control's methods.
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

                // Set up the same way as in Init, so a change to one setup must be mirrored in the
                // other.
                browser = new ChromiumWebBrowser();

                browser.FrameLoadStart += Browser_FrameLoadStart;
                browser.FrameLoadEnd += Browser_FrameLoadEnd;
                browser.LoadError += Browser_LoadError;
                browser.PreviewMouseDown += Browser_PreviewMouseDown;

                // 为我们的浏览器赋予新的鼠标滚轮事件
                // 为了实现, 浏览器 + crtl + 鼠标滚轮的缩放
                browser.PreviewMouseWheel += CefWebBrowser_PreviewMouseWheel;
                browser.MenuHandler = new MenuHandler();
                browser.PreviewTextInput += Browser_PreviewTextInput;

                if (Html.Children.Count != 0)
                {
                    // Clears the whole panel rather than removing one child, so it ends up holding
                    // only the new browser.
                    Html.Children.Clear();
                }
                Html.Children.Add(browser);
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
                browser.Address = strUrl;

                setAddressTime = DateTime.Now;

                CommandLog.GetLog().WriteLog($"CyvariaPresControl Refresh browser.Address = {strUrl}");
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // None and Aborted are ignored; Chromium reports Aborted when a load is cancelled, for
            // example by a new navigation.
            if (e.ErrorCode == CefErrorCode.None || e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }


        /// <summary>
        /// Raised for every frame, subframes included, on a Chromium thread rather than the WPF
        /// thread.
        /// </summary>
        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            CommandLog.GetLog().WriteLog($"CyvariaPresControl browser load {e.Url} start");
            loadStartTime = DateTime.Now;
            isWebLoading = true;
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            CommandLog.GetLog().WriteLog($"CyvariaPresControl browser load {e.Url} end, Time used {(DateTime.Now - loadStartTime).TotalMilliseconds }ms");

            // The flags are set on the dispatcher thread, where the UI handlers read them.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsWebLoaded = true;
                isWebLoading = false;
            }));
        }


        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree; both flags make
        /// each setup step run once it has succeeded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bInit)
            {
                Init();
            }

            if (!isInitHtmlPresCheck)
            {
                InitHtmlPresCheckDataContext();
            }
        }

        /// <summary>
        /// 初始化html数据上下文类
        /// </summary>
        private void InitHtmlPresCheckDataContext()
        {
            try
            {
                htmlPresCheckData.IsPopupPrompt = GetIsPromptUsageChanged();
                htmlPresCheckData.OnGetUsages -= OnGetUsages;
                // Unsubscribing first keeps exactly one subscription even if this method runs more
                // than once.
                htmlPresCheckData.OnGetUsages += OnGetUsages;
                presCheckControl.DataContext = htmlPresCheckData;
                // The panel calls this to collapse itself; PresCheckExpand_PreviewMouseUp reopens
                // it.
                presCheckControl.ShrinkAction = DoShrink;
                // Set last so a failure above is retried on the next Loaded.
                isInitHtmlPresCheck = true;
            }
            catch(Exception ex)
            {
                PelveNo.Instance.WriteLog("VelvibexHealthControl.caml.cs InitHtmlPresCheckDataContext", ex, PelveNoTypeEnum.None);
            }
        }


        /// <summary>
        /// 获取isPromptUsageChanged
        /// </summary>
        /// <returns></returns>
        private bool GetIsPromptUsageChanged()
        {
            int temp = 0;
            // True only when the key is found, parses as an integer and is above zero: "1" → true,
            // "0" or a missing key → false. PresCheckControl_OnIsPromptChanged writes the same
            // key.
            if (FunctionConfigHelper.TryGetIntValue("IsPopupPromptOfAutoSetUsage", ref temp)&& temp>0)
            {
                return true;
            }
            else
            {
                return false;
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

        private void Html_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The browser is null only before Init has run.
            if (browser != null)
            {
                browser.Width = Html.ActualWidth;
                browser.Height = Html.ActualHeight;
            }
        }

        private void PresCheckExpand_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reopens the side panel at a width of 192 and hides the expand handle; DoShrink
            // reverses both.
            presCheckExpand.Visibility = Visibility.Collapsed;
            PresCheckColumnDefine.Width = new GridLength(192);
        }

        private void PresCheckControl_OnUsageAndDosageSelected(object sender, RoutedEventArgs e)
        {
            // Clears the previous message before this selection is handled.
            htmlPresCheckData.PromptString = null;
            var temp = e as UsageAndDosageSelectedEventArgs;
            if (temp == null)
            {
                PelveNo.Instance.WriteLog("拼多多 PresCheckControl_OnUsageAndDosageSelected args=null", PelveNoTypeEnum.None);
                return;
            }
            var selItem = temp.SelectedItem as DrugContainUsage;
            if (selItem == null)
            {
                PelveNo.Instance.WriteLog("拼多多 PresCheckControl_OnUsageAndDosageSelected selectedItem=null", PelveNoTypeEnum.None);
                return;
            }
            // Writes only the usage text of the selected entry into the page.
            SetDosageToHtml(selItem.drugUsage);


        }

        private void CefWebBrowser_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Ctrl held, the wheel event is left for the page to scroll.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                return;
            }

            try
            {
                // Each wheel event zooms one step in or out; a Delta of zero zooms nothing but
                // still marks the event handled.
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
        /// Shows the window resolved by name from the IoC factory as a topmost modal dialog; only
        /// an explicit true DialogResult confirms, and closing the window gives null, which counts
        /// as a refusal.
        /// </summary>
        private bool ConfirmSetUsage()
        {
            var win = ViewIocFactory.GetInstance("AutoUsageConfirmWindow", true) as Window;
            win.Topmost = true;
            if (win.ShowDialog()!=true)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Extracts the drug from the page and requests its usage options; failures end with a
        /// message in the side panel.
        /// </summary>
        private void PresCheckControl_GetUsageButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resets the panel's data before each lookup, so nothing from an earlier drug
                // remains.
                htmlPresCheckData.Clear();
                if (!isWebLoaded)
                {
                    htmlPresCheckData.PromptString = "网页还没有加载完";
                    PelveNo.Instance.WriteLog($"拼多多 PresCheckControl_GetUsageButtonClick isWebLoaded={this.isWebLoaded}", PelveNoTypeEnum.None);
                    return;
                }
                // Blocks until the page script returns; yields null on failure.
                string rawData = GetRawDrugInfoFromHtml();
                PelveNo.Instance.WriteLog($"拼多多 PresCheckControl_GetUsageButtonClick rawData={rawData}", PelveNoTypeEnum.None);
                HandleData(rawData);
                if (StringHelper.IsEmpty(htmlPresCheckData.DrugName))
                {
                    htmlPresCheckData.PromptString = "没有获取到药品名";
                    PelveNo.Instance.WriteLog($"拼多多 PresCheckControl_GetUsageButtonClick drugName={htmlPresCheckData.DrugName}，spec={htmlPresCheckData.Specification}", PelveNoTypeEnum.None);
                    return;
                }
                // Empties the option list before the new request fills it.
                htmlPresCheckData.UsagesAndDosages?.Clear();
                this.IsFirstSelectUsage = true;//每次选择都将此标记改为true，以确定用户第一次选择用法用量是否要弹窗提醒
                // The result arrives through OnGetUsages, which InitHtmlPresCheckDataContext
                // subscribes.
                htmlPresCheckData.GetUsageAndDosages(htmlPresCheckData.DrugName, htmlPresCheckData.Specification);

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"拼多多 PresCheckControl_GetUsageButtonClick ", ex, PelveNoTypeEnum.None);
            }

        }
        /// <summary>
        /// Runs GetDrugInfoJS and blocks the calling thread until the result arrives; returns null
        /// when the script fails or throws, and an empty string when no form field matched.
        /// </summary>
        private string GetRawDrugInfoFromHtml()
        {
            string rawdata = null;
            try
            {
                var script = browser.GetBrowser().MainFrame.EvaluateScriptAsync(this.GetDrugInfoJS).GetAwaiter().GetResult();
                if (!script?.Success == true)
                {
                    PelveNo.Instance.WriteLog($"GetRawDrugInfoFromHtml script.message={script.Message}", PelveNoTypeEnum.None);
                    return rawdata;
                }
                else
                {
                    rawdata = script.Result as string;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("拼多多抓取药品名和规格失败", ex, PelveNoTypeEnum.None);
            }
            return rawdata;


        }
        //处理获取到的原始药品描述 西蓝花速食 即食 小众冻干代餐食品 蔬菜干蔬果脆干 代加工代贴牌 55g
        private void HandleData(string rawData)
        {
            // Trims, then collapses runs of spaces: each Replace pass halves a run, rounding up,
            // so three passes bring up to 8 spaces down to one (8→4→2→1). A run of 9 ends as 2 and
            // leaves an empty token after Split, which the IsEmpty check in the loop skips.
            rawData = rawData?.Trim();
            for (int i = 0; i < 3; i++)
            {
                rawData = rawData?.Replace("  ", " ");
            }
            if (StringHelper.IsEmpty(rawData))
            {
                return;
            }
            var dataItems = rawData.Split(new[] { ' ' });
            if (dataItems == null)
            {
                PelveNo.Instance.WriteLog("拼多多 HandleData dataItems == null", PelveNoTypeEnum.None);
                return;
            }

            //找第一个含数字的项，这一项就是规格，前一项是药品名
            int specIndex = -1;
            // Trace: "Aspirin Tablets 100mg x 30" splits into [Aspirin, Tablets, 100mg, x, 30];
            // the first token with a digit is index 2, so Specification = "100mg" and DrugName =
            // "Tablets".
            for (int i = 0; i < dataItems.Length; i++)
            {
                if (!StringHelper.IsEmpty(dataItems[i]) && Regex.IsMatch(dataItems[i], ".*\\d.*"))
                {
                    specIndex = i; break;
                }
            }
            if (specIndex >= 0)
            {
                htmlPresCheckData.Specification = dataItems[specIndex];
            }
            // A digit in the first token sets only the specification, and no digit anywhere sets
            // neither, leaving both values as they were.
            if (specIndex > 0)
            {
                htmlPresCheckData.DrugName = dataItems[specIndex - 1];
            }

        }

        /// <summary>
        /// The confirmation is asked at most once per fetch: IsFirstSelectUsage is cleared before
        /// the dialog opens, so after a refusal later selections are written without asking until
        /// the next fetch sets it again.
        /// </summary>
        private void SetDosageToHtml(string dosage)
        {
            if (string.IsNullOrEmpty(dosage))
            {
                PelveNo.Instance.WriteLog($"拼多多 SetDosageToHtml dosage 为空", PelveNoTypeEnum.None);
                return;
            }
            if (htmlPresCheckData.IsPopupPrompt && IsFirstSelectUsage)
            {
                IsFirstSelectUsage = false;//当用户选择第一个用法用量的时候，判断自动设置用法用量的时候是否要弹窗提醒，设置为false
                if(!ConfirmSetUsage())
                {
                    PelveNo.Instance.WriteLog($"拼多多 SetDosageToHtml ConfirmSetUsage()==false", PelveNoTypeEnum.None);
                    return;
                }
            }
            try
            {
                var iframe = browser.GetBrowser().MainFrame;
                //2.更改浏览器中用一用量的值
                ExecutingJS(iframe, GetSetDosageJS(dosage));
                // Shown whenever ExecutingJS returns, since it only logs a script failure and does
                // not throw on it.
                htmlPresCheckData.PromptString = "用法用量已修改";
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"拼多多 SetDosageToHtml", ex, PelveNoTypeEnum.None);

            }
        }

        /// <summary>
        /// Builds a script that finds each form item labelled with the usage label whose first
        /// input is a text field. It focuses that field and assigns the dosage. It then dispatches
        /// a non-bubbling, cancelable 'input' event so the page's listeners take up the value, with
        /// fireEvent as the fallback where createEvent is absent. JavaScriptStringEncode escapes
        /// quotes and backslashes so the dosage stays inside its single-quoted literal.
        /// </summary>
        private string GetSetDosageJS(string dosage)
        {
            return "(function(){"
                         + @"var items = document.getElementsByClassName('el-form-item');
    for (let i = 0; i < items.length; i++)
    {
        let itemLabels = items[i].getElementsByClassName('el-form-item__label');
        if (itemLabels.length > 0 && itemLabels[0].innerText == '用法用量')
        {
            let itemContents = items[i].getElementsByTagName('input');
            if (itemContents.length > 0 && itemContents[0].type=='text')
            {
                itemContents[0].focus();"
                  + $"itemContents[0].value = '{HttpUtility.JavaScriptStringEncode(dosage)}';"
                   + @"if ('createEvent' in document) {
                        var evt = document.createEvent('HTMLEvents');
                         evt.initEvent('input', false, true);
                       itemContents[0].dispatchEvent(evt);
                            } 
                    else
                        itemContents[0].fireEvent('oninput');
           
            } 
        } 
    } 
})(); ";
        }


        /// <summary>
        /// 执行js,但没有结果的js
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="js"></param>
        private void ExecutingJS(IFrame frame, string js)
        {
            // Blocks the calling thread until the script finishes; its success or failure is only
            // logged.
            var script = frame.EvaluateScriptAsync(js).GetAwaiter().GetResult();
            PelveNo.Instance.WriteLog($"拼多多 ExecutingJS script.success={script?.Success},script.message={ script.Message}", PelveNoTypeEnum.None);
        }

        private void PresCheckControl_OnIsPromptChanged(object sender, RoutedEventArgs e)
        {
            var temp = e as IsPromptEventArgs;
            if (temp == null)
            {
                return;
            }
            // Persists "1" or "0" under the key that GetIsPromptUsageChanged reads when the panel
            // is initialized.
            FunctionConfigHelper.SetValue("IsPopupPromptOfAutoSetUsage", temp.IsPrompt ? "1" : "0");
        }
        #region 获取用法用量

        /// <summary>
        /// Handles the callback for GetUsageAndDosages. On failure it shows the error message. On
        /// success it unwraps SimpleRespone.data as a result holding the option list and reports a
        /// missing or empty list. Otherwise it publishes the list and selects the first option.
        /// </summary>
        private void OnGetUsages(ICommandRespone rsp, bool result, Exception error)
        {
            if (!result)
            {
                htmlPresCheckData.PromptString = $"获取失败：{error.Message}";
                PelveNo.Instance.WriteLog($"HtmlPresCheckDataContext OnGetDrugUsages 获取失败", error, PelveNoTypeEnum.None);
                return;
            }
            try
            {
                var usagesResult = (rsp as SimpleRespone)?.data as RecipeCheckServiceResult<List<DrugContainUsage>>;
                if (usagesResult?.data == null || usagesResult?.data.Count == 0)
                {
                    htmlPresCheckData.PromptString = $"未获取到用法用量";
                    PelveNo.Instance.WriteLog($"HtmlPresCheckDataContext OnGetDrugUsages usagesResult?.data == null|| usagesResult?.data.Count==0", PelveNoTypeEnum.None);
                    return;
                }
                htmlPresCheckData.UsagesAndDosages = usagesResult?.data;
                // Selecting index 0 makes the first option the current choice as soon as the list
                // arrives.
                presCheckControl.usageAndDosageCombox.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"HtmlPresCheckDataContext OnGetDrugUsages 获取失败", ex, PelveNoTypeEnum.None);
            }


        }

        #endregion

        /// <summary>
        /// Queued on the dispatcher: narrows the side column to 2 and shows the expand handle that
        /// PresCheckExpand_PreviewMouseUp uses to reopen it.
        /// </summary>
        private void DoShrink()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                presCheckExpand.Visibility = Visibility.Visible;
                PresCheckColumnDefine.Width = new GridLength(2);
            }));
        }

        /// <summary>
        /// The explicitly implemented OnBeforeContextMenu clears the menu model, and Chromium shows
        /// no menu for an empty model; the other members return false, leaving default handling.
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
    }
    /// <summary>
    /// Holds one chat entry as read by GetHtmlBusiList. Id is the item's data-random attribute,
    /// used to find the item again and to record it in hasAutoSendedIds, and leftTime is the digits
    /// of its unreply-time text joined into one integer.
    /// </summary>
    public class HtmlBusiInfo
    {
        /// <summary>
        /// 给定一个id ，方便从已发送数组中筛选
        /// </summary>
        public string Id { get; set; }
        //回复还剩的时间
        public int leftTime { get; set; }
    }
}
