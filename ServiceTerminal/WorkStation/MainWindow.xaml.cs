/*
 * Main workstation window that hosts pages as tabs in NaviBar and shows the selected page in
 * SwitchPage, with a home page that always uses id 0. The constructor sizes the window to the work
 * area, starts a 30-minute garbage-collection timer, and subscribes to drug-detail requests. It
 * also creates the consult windows once per process, registers the OCX when needed and initializes
 * CefSharp. Each Show* method first looks for a tab whose control type and Tag match and selects
 * it; otherwise it opens a new tab. Selection and closing both go through OnNavigationSelected and
 * OnNavigationClosed.
 */
#region using

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using WorkStation.UI.Chat;
using WorkStation.UI.INTConsult;
using WorkStation.UI.Main;
using WorkStation.UI.User;
using static BusinessModule.WebService.INTConsultWebService;

#endregion using



namespace WorkStation
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Control of the last page accepted by OnNavigationSelected. It is assigned before the
        /// chat guard runs, so it changes even when that guard later forces the chat tab back.
        /// </summary>
        public object currentNavObj;

        /// <summary>
        /// Assigned only when the sender of a selection is a NavigationItem. Selecting the home
        /// page passes the window as sender, so this keeps pointing at the last tab, and
        /// btnClose_MouseUp closes that tab.
        /// </summary>
        public NavigationItem currentNaviItem;

        /// <summary>
        /// Id of the page now shown, where 0 is the home page. It starts at -1 so the first
        /// home-page selection from Window_Loaded is not skipped by the "same id" early return.
        /// </summary>
        private int currentNaviId = -1;

        /// <summary>
        /// Incremented before each new tab is created, so tab ids start at 1 and never collide with
        /// the home id 0. Ids are not reused after tabs close.
        /// </summary>
        private int menuCount = 0;

        /// <summary>
        /// Taken from the Controler singleton, the same instance HomePage_MouseDown shows.
        /// btnClose_MouseUp tests whether SwitchPage holds it to decide between "exit program" and
        /// "close page".
        /// </summary>
        private HomePageControl homePage = Controler.GetInstance().HomePage;

        /// <summary>
        /// Static, so it is shared by every MainWindow instance. The consult windows are therefore
        /// requested only by the first window created in the process.
        /// </summary>
        private static bool isInit = false;

        private Window missionWindow;

        /// <summary>
        /// Fires every 30 minutes on this window's dispatcher at Background priority and calls
        /// GCTimerFunc.
        /// </summary>
        private DispatcherTimer gcTimer; //GC回收定时

        /// <summary>
        /// Single dialog reused for every chat close. OnNavigationClosed shows it, and
        /// ShowEndBusiStatus updates it only while it is visible.
        /// </summary>
        private WaitEndBusiMessage waitEndMessage = new WaitEndBusiMessage();

        public MainWindow()
        {
            // Startup steps are logged one by one, so the last entry in the log shows how far
            // construction got.
            Common.Tools.CommandLog.GetLog().WriteLog("MainWindow 构造函数 开始");
            InitializeComponent();
            // Width and Height are set while resizing is allowed, then resizing is switched off.
            // This leaves the window fixed at the work-area size.
            ResizeMode = ResizeMode.CanResize;
            Width = SystemParameters.WorkArea.Width;
            Height = SystemParameters.WorkArea.Height;
            ResizeMode = ResizeMode.NoResize;
   
            gcTimer = new System.Windows.Threading.DispatcherTimer(
                    new TimeSpan(0, 30, 0),
                    System.Windows.Threading.DispatcherPriority.Background,
                    new EventHandler(GCTimerFunc),
                    this.Dispatcher);
            // The interval is 30 minutes, given as TimeSpan(0, 30, 0): hours, minutes, seconds.
            gcTimer.Start();

            // Senders pass a drug id as the key and the requesting window as the value, under the
            // token "ShowDrugDetail". The token string must match the sender's exactly.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<KeyValuePair<long, Window>>(this, "ShowDrugDetail", ShowDrugDetail);


            // This block runs once per process because isInit is static and set to true at its
            // end.
            if (!isInit)
            {
                Common.Tools.CommandLog.GetLog().WriteLog("MainWindow AcceptConsultWindow和ConsultWindow 开始创建");
                missionWindow = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("AcceptConsultWindow", false) as Window;

                // 暂时不需要在维护了
                missionWindow = null;

                // The returned object is not used here. ShowChatControl and btnClose_MouseUp later
                // request "ConsultWindow" with the same key and flag.
                var consultWindow = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("ConsultWindow", false);
                isInit = true;
            }


            // Any exception from OCX registration is caught here, so the window still opens.
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("MainWindow IsOcxRegistered 开始");
                // 检查医必达OCX是否已经注册，未注册则注册
                if (!UI.CyvaRiaHealth.InfoBirdHost.IsOcxRegistered())
                {
                    // regsvr32 runs only when IsOcxRegistered reports false, which avoids an
                    // elevation prompt on every start.
                    Common.Tools.CommandLog.GetLog().WriteLog("IsOcxRegistered False RegInfoBirdOcx");
                    RegInfoBirdOcx();
                }
                else
                {
                    Common.Tools.CommandLog.GetLog().WriteLog("IsOcxRegistered True NotReg");
                }

                // Failures from Cef.Initialize are logged to BusinessLog. This inner catch keeps
                // them apart from OCX errors.
                try
                {
                    // The locale and Accept-Language header are set to Chinese for all embedded
                    // browser pages.
                    CefSharp.Wpf.CefSettings settings = new CefSharp.Wpf.CefSettings();
                    settings.Locale = "zh-CN";
                    settings.AcceptLanguageList = "zh-CN,zh;q=0.8";                    
                    // Each switch is removed and then added, because Add fails when the key is
                    // already present. This way the final value is "1" whether or not a default
                    // existed.
                    settings.CefCommandLineArgs.Remove("enable-media-stream");
                    settings.CefCommandLineArgs.Add("enable-media-stream", "1");
                    settings.CefCommandLineArgs.Remove("enable-speech-input");
                    settings.CefCommandLineArgs.Add("enable-speech-input", "1");
                    // CefSharp allows Initialize to succeed only once per process. The returned
                    // bool is logged instead of acted on.
                    var resultCef = CefSharp.Cef.Initialize(settings);
                    Common.Tools.CommandLog.GetLog().WriteLog(string.Format("Cef.Initialize(settings) result {0}", resultCef));
                    // Every resulting command-line switch is logged as a key/value pair, so the
                    // effective browser flags can be checked afterwards.
                    foreach (var keyValue in settings.CefCommandLineArgs)
                    {
                        Common.Tools.CommandLog.GetLog().WriteLog(keyValue.Key, keyValue.Value);
                    }
                }
                catch (Exception ex)
                {
                    Common.Tools.BusinessLog.GetLog().WriteLog("Cef.Initialize(settings) Error", ex.ToString());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handler for the "ShowDrugDetail" message. Any exception is written to UILog rather than
        /// passed back to the sender.
        /// </summary>
        public void ShowDrugDetail(KeyValuePair<long, Window> para)
        {
            try
            {
                var drugId = para.Key;
                var window = para.Value;
                // For DTP business a notice is sent on the "ShowNotice" token, and the detail
                // window is not opened.
                if (RALTEVEX.Domain.BusinessDmn.Instance.IsDtpBusiness())
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("DTP药品暂时无法查看药品详情", "ShowNotice");
                    return;
                }               
                // DrugDetailWindow is a single shared instance. Its Owner is set again on every
                // request so it belongs to whichever window asked last.
                RALTEVEX.ChatUI.Views.DrugControls.DrugDetailWindow.Instance.Owner = window;
                RALTEVEX.ChatUI.Views.DrugControls.DrugDetailWindow.Instance.ShowDrugInfo(drugId);
            }
            catch (Exception ex)
            {
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Registers AgentPanelOcx.ocx from the application folder with regsvr32, using silent mode
        /// (/s) and the RunAs verb, which asks Windows for elevation. Errors are logged and never
        /// rethrown.
        /// </summary>
        private void RegInfoBirdOcx()
        {
            try
            {
                Common.Tools.CommandLog.GetLog().WriteLog("RegInfoBirdOcx start");
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = "regsvr32.exe";
                proc.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                proc.StartInfo.Verb = "RunAs";
                // BaseDirectory ends with a path separator, so the file name is appended directly.
                // The path is quoted so a folder with spaces stays one argument.
                proc.StartInfo.Arguments = string.Format("\"{0}AgentPanelOcx.ocx\" /s", AppDomain.CurrentDomain.BaseDirectory);
                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("RegInfoBirdOcx Process Arguments {0}", proc.StartInfo.Arguments));
                proc.Start();
                // This call blocks the caller, which is the window constructor, until regsvr32
                // exits. Only then is the exit code read.
                proc.WaitForExit();
                // The exit code is logged under an "error" label whatever its value, so 0 here
                // means regsvr32 reported success.
                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("RegInfoBirdOcx process error {0}", proc.ExitCode));
                proc.Close();
            }
            catch (Exception ex)
            {
                Common.Tools.CommandLog.GetLog().WriteLog(string.Format("RegInfoBirdOcx process error {0}", ex.ToString()));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads ChatControl from the Controler singleton before the home page is shown.
            var chat = Controler.GetInstance().ChatControl;
            // Opens the home page through the normal selection path with id 0. Null sender and
            // args are fine because HomePage_MouseDown does not read them.
            HomePage_MouseDown(null, null);
            GetCurrentVersion();            
            Common.Tools.CommandLog.GetLog().WriteLog("MainWindow show complete");
            // Tells ProcessMonitor the app is working, only after the window has finished loading.
            RALTEVEX.Busi.Manager.ProcessMonitor.Instance.SetAppWorking();
        }

        /// <summary>
        /// Shows the single video-consult tab and hands it the appointment. A non-null appointment
        /// also sets IsCalledUser to false; null just passes null to SetUserAppt.
        /// </summary>
        public void ShowChatControl(ApptOrder userAppt = null)
        {
            try
            {
                // A loaded consult window is hidden first. Any error, such as GetInstance not
                // returning a Window, is swallowed so the tab logic still runs.
                var consultWindow = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("ConsultWindow", false) as Window;
                if (consultWindow.IsLoaded)
                {
                    consultWindow.Hide();
                }
            }
            catch
            {
            }
            // The cast assumes every NaviBar child is a NavigationItem. The same holds in each
            // scan loop below.
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                // There is never more than one ChatControl tab, since the control comes from the
                // Controler singleton. If it is already open, it is selected and its appointment
                // is updated in place.
                if (item.ControlObject != null && item.ControlObject is ChatControl)
                {
                    // 视频咨询已经打开
                    item.IsSelected = true;
                    var controlObject = item.ControlObject;
                    Controler.GetInstance().ChatControl.SetUserAppt(userAppt);
                    if (userAppt != null)
                    {
                        Controler.GetInstance().ChatControl.IsCalledUser = false;
                    }
                    return;
                }
            }
            // The tab wraps the shared Controler ChatControl rather than a new one. Its close
            // handler still lets that control refuse to close.
            var menu = new NavigationItem(++menuCount, "视频咨询", "/Image/Main/navi_video.png", Controler.GetInstance().ChatControl);
            menu.ItemSelectedEvent += OnNavigationSelected;
            menu.ItemCloseEvent += OnNavigationClosed;
            NaviBar.Children.Add(menu);
            menu.IsSelected = true;
            RelocationNavigations();
            Controler.GetInstance().ChatControl.SetUserAppt(userAppt);
            if (userAppt != null)
            {
                Controler.GetInstance().ChatControl.IsCalledUser = false;
            }
        }

        /// <summary>
        /// Opens or focuses a text-and-image chat tab for one user, keyed by the user id converted
        /// to long. A null user is ignored.
        /// </summary>
        public void ShowOfflineChatControl(PhoneUser phoneUser, EventHandler<CommonEvent> editedCallback)
        {
            if (phoneUser == null)
            {
                return;
            }
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is OfflineChantControl)
                {
                    var chatControl = item.ControlObject as OfflineChantControl;
                    // Tag is unboxed as long, which only works because it is always stored as a
                    // boxed long when the tab is created.
                    if (Convert.ToInt64(phoneUser.userId) == (long)chatControl.Tag)
                    {
                        // 图文
                        item.IsSelected = true;
                        return;
                    }
                }
            }

            var offlineChantControl = new OfflineChantControl(phoneUser);
            // The caller's callback is attached to the new control only. Reusing an existing tab
            // does not subscribe it again.
            offlineChantControl.EditedEvent += editedCallback;
            offlineChantControl.Tag = Convert.ToInt64(phoneUser.userId);
            // Title is the user name, or the phone number when the name is null or empty.
            var menu = new NavigationItem(++menuCount, string.IsNullOrEmpty(phoneUser.userName) ? phoneUser.phoneNum : phoneUser.userName, "/Image/Main/navi_doc.png", offlineChantControl);
            menu.ItemSelectedEvent += OnNavigationSelected;
            menu.ItemCloseEvent += OnNavigationClosed;
            NaviBar.Children.Add(menu);
            menu.IsSelected = true;
            RelocationNavigations();
        }
        /// <summary>
        /// Shows the highlight rectangle whenever a page other than home (id 0) is current.
        /// </summary>
        public void HomePageHighLight()
        {
            if(currentNaviId != 0 )
            {
                HighLightRec.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens or focuses a user-document tab for one user. showDialog is passed only when a new
        /// control is created.
        /// </summary>
        public void ShowUserDocControl(PhoneUser phoneUser, bool showDialog = false)
        {
            if (phoneUser == null)
            {
                return;
            }
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is UserDocumentControl)
                {
                    var docControl = item.ControlObject as UserDocumentControl;
                    // The key is userid and contractCode joined as strings. For example, "12" and
                    // "AB" give "12AB", which must equal the Tag of an open tab.
                    if (phoneUser.userid + phoneUser.contractCode == docControl.Tag as string)
                    {
                        item.IsSelected = true;
                        return;
                    }
                }
            }
            // An existing tab keeps the showDialog value it was created with.
            var userDocumentControl = new UserDocumentControl(showDialog);
            
            // 医生 和 用户切换的 tag 赋值 ，
            // ① ： 医生 userid
            // ② ： 用户 contractCode 
            userDocumentControl.Tag = phoneUser.userid + phoneUser.contractCode;
            // Title falls back from nickName to phone number.
            var menu = new NavigationItem(++menuCount,
                                          string.IsNullOrEmpty(phoneUser.nickName) ? phoneUser.phoneNum : phoneUser.nickName, "/Image/Main/navi_doc.png", userDocumentControl);
            menu.ItemSelectedEvent += OnNavigationSelected;
            menu.ItemCloseEvent += OnNavigationClosed;
            NaviBar.Children.Add(menu);
            menu.IsSelected = true;
            // User data is set after the tab is added and selected.
            userDocumentControl.SetUserInfo(phoneUser);
            RelocationNavigations();
        }

        /// <summary>
        /// Opens or focuses a fans-info tab keyed by the user id. Both arguments are required; if
        /// either is null nothing happens.
        /// </summary>
        public void ShowFansInfoControl(PhoneUser phoneUser, MyFans myFans)
        {
            if (phoneUser == null|| myFans == null)
            {
                return;
            }
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is FansInfoControl)
                {
                    var docControl = item.ControlObject as FansInfoControl;
                    // Tags are compared as strings, so this overload and the ApptOrder overload
                    // find each other's tabs for the same user.
                    if (phoneUser.userid == docControl.Tag as string)
                    {
                        item.IsSelected = true;
                        return;
                    }
                }
            }
            var fansInfoControl = new FansInfoControl();
            fansInfoControl.InitParam(phoneUser,myFans);
            fansInfoControl.Tag = phoneUser.userid;
            var menu = new NavigationItem(++menuCount,
                                          string.IsNullOrEmpty(phoneUser.nickName) ? phoneUser.phoneNum : phoneUser.nickName, "/Image/Main/navi_doc.png", fansInfoControl);
            menu.ItemSelectedEvent += OnNavigationSelected;
            menu.ItemCloseEvent += OnNavigationClosed;
            NaviBar.Children.Add(menu);
            menu.IsSelected = true;
            RelocationNavigations();
        }

        /// <summary>
        /// Same tab as the PhoneUser overload, but built from an appointment. userId 0 or below is
        /// rejected, and a positive id such as 42 is keyed as "42".
        /// </summary>
        public void ShowFansInfoControl(ApptOrder userAppt)
        {
            if (userAppt == null || userAppt.userId<=0)
            {
                return;
            }
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is FansInfoControl)
                {
                    var docControl = item.ControlObject as FansInfoControl;
                    if (userAppt.userId.ToString() == docControl.Tag as string)
                    {
                        item.IsSelected = true;
                        return;
                    }
                }
            }
            var fansInfoControl = new FansInfoControl();
            // Only the id string is passed here, unlike the PhoneUser overload, which passes the
            // user and fans objects.
            fansInfoControl.InitParam(userAppt.userId.ToString());
            fansInfoControl.Tag = userAppt.userId.ToString();
            // Title is the appointment's userName, with no phone-number fallback.
            var menu = new NavigationItem(++menuCount,
                                          userAppt.userName, "/Image/Main/navi_doc.png", fansInfoControl);
            menu.ItemSelectedEvent += OnNavigationSelected;
            menu.ItemCloseEvent += OnNavigationClosed;
            NaviBar.Children.Add(menu);
            menu.IsSelected = true;
            RelocationNavigations();
        }  

        /// <summary>
        /// Opens or focuses a consult chat tab keyed by busiId. type 0 is a consult and needs
        /// busiId above 0; other types may pass 0.
        /// </summary>
        public void ShowIntChatControl(long busiId, PhoneUser userInfo, INTSession session, INTQuestion question, int type, int status,
                                        object data, EventHandler loadedEvent)
        {
            if (userInfo == null)
            {
                return;
            }
            // Example: type 0 with busiId 0 returns here. type 1 with busiId 0 goes on.
            if (busiId <= 0 && type == 0)
            {
                return;
            }
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is INTChatControl)
                {
                    var intChatControl = item.ControlObject as INTChatControl;
                    // A busiId of 0 never matches an open tab, so each call with 0 (possible only
                    // for non-zero types) opens a new tab.
                    if (busiId == (long)intChatControl.Tag && busiId != 0)
                    {
                        item.IsSelected = true;
                        return;
                    }
                }
            }

            var chatControl = new INTChatControl(busiId, userInfo, session, question, type, status, data);
            // Stored as a boxed long. FindIntChatControl unboxes it with a (long) cast.
            chatControl.Tag = busiId;
            chatControl.loadedEvent += loadedEvent;
            NavigationItem menu = null;
            // The icon marks the tab as a consult when type is 0 and as a reply otherwise.
            if (type == 0)
            {
                menu = new NavigationItem(++menuCount, string.IsNullOrEmpty(userInfo.nickName) ? userInfo.phoneNum : userInfo.nickName, "/Image/Main/navi_intconsult.png", chatControl);
            }
            else
            {
                menu = new NavigationItem(++menuCount, string.IsNullOrEmpty(userInfo.nickName) ? userInfo.phoneNum : userInfo.nickName, "/Image/Main/navi_reply.png", chatControl);
            }
            menu.ItemSelectedEvent += OnNavigationSelected;
            menu.ItemCloseEvent += OnNavigationClosed;
            NaviBar.Children.Add(menu);
            menu.IsSelected = true;
            RelocationNavigations();
        }

        /// <summary>
        /// Returns the consult tab whose Tag equals busiId, or null. Unlike ShowIntChatControl, it
        /// also matches busiId 0, returning the first such tab.
        /// </summary>
        public NavigationItem FindIntChatControl(long busiId)
        {
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is INTChatControl)
                {
                    var intChatControl = item.ControlObject as INTChatControl;
                    if (busiId == (long)intChatControl.Tag)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes a text-and-image chat tab by user id. It does not call the control's Close(), so
        /// the control cannot refuse the way it can in OnNavigationClosed.
        /// </summary>
        public void CloseOfflineChatControl(long userId)
        {
            foreach (var child in NaviBar.Children)
            {
                var item = child as NavigationItem;
                if (item.ControlObject != null && item.ControlObject is OfflineChantControl)
                {
                    var chatControl = item.ControlObject as OfflineChantControl;
                    if (userId == (long)chatControl.Tag)
                    {
                        if (item.IsSelected == true)
                        {
                            // A neighbour is selected while the item is still in NaviBar, because
                            // SelectLastNavigation needs the item's index.
                            SelectLastNavigation(item);
                        }
                        NaviBar.Children.Remove(item);
                        RelocationNavigations();
                       return;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every tab the same width: 180 when they all fit, otherwise an equal share of the
        /// bar. Example: bar 900 wide, 6 tabs, 1080 &gt; 900, so each tab is 150.
        /// </summary>
        private void RelocationNavigations()
        {
            double width = 180;
            // With no tabs the product is 0, the test fails, and no division by zero happens.
            if (NaviBar.Children.Count * 180 > NaviBar.ActualWidth)
            {
                width = NaviBar.ActualWidth / NaviBar.Children.Count;
            }

            foreach (UIElement element in NaviBar.Children)
            {
                if (element is NavigationItem)
                {
                    (element as NavigationItem).Width = width;
                }
            }
        }

        /// <summary>
        /// Shows the chosen page and deselects the other tabs. A tab event or HomePage_MouseDown
        /// (id 0) can trigger it. Reselecting the current id does nothing.
        /// </summary>
        public void OnNavigationSelected(object sender, NavigationItemSelectArgs args)
        {
            try
            {
                if (currentNaviId == args.id)
                {
                    return;
                }
                if (sender is NavigationItem)
                {
                    currentNaviItem = sender as NavigationItem;
                }
                currentNaviId = args.id;
                currentNavObj = args.controlObject;
                // SwitchPage holds exactly one page, cleared before adding. A WPF element can have
                // only one parent, so the old page must be detached before a shared control such
                // as the home page is shown again.
                SwitchPage.Children.Clear();
                SwitchPage.Children.Add(args.controlObject as UIElement);
                foreach (UIElement element in NaviBar.Children)
                {
                    if (element is NavigationItem)
                    {
                        NavigationItem item = element as NavigationItem;
                        // The check covers only a ChatControl tab other than the target. While a
                        // business is assigned or a user is being called, that tab is reselected,
                        // a 1.5-second notice appears, and the loop stops.
                        if (item.ControlObject is ChatControl && item.menuId != args.id)
                        {
                            ChatControl chatControl = item.ControlObject as ChatControl;
                            if (chatControl.IsAssign)
                            {
                                item.IsSelected = true;
                                Controler.GetInstance().ShowNotice("有业务未接收不能切换到其他页面", 1.5);
                                return;
                            }
                            if (chatControl.IsCallUser)
                            {
                                item.IsSelected = true;
                                Controler.GetInstance().ShowNotice("呼叫用户时不能切换到其他页面", 1.5);
                                return;
                            }
                        }
                        // Deselects every other tab so at most one stays selected, unless the chat
                        // guard returned earlier.
                        if (item.IsSelected == true && item.menuId != args.id)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 移除当前选中的视图，并根据索引选择后面或前面的视图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnNavigationClosed(object sender, NavigationItemCloseArgs args)
        {
            // Exceptions are swallowed, so a failed close leaves the tab in place with no message.
            try
            {
                // A non-forced chat close asks the control first; if Close() returns false,
                // nothing changes. When endStatus is not 5, the shared end-business dialog is
                // shown with that status.
                if (args.controlObject is ChatControl && !args.force)
                {
                    if (!(args.controlObject as ChatControl).Close())
                        return;
                    //写业务结束记录
                    if (BusinessDmn.Instance.endStatus != 5)
                    {
                        if (!waitEndMessage.IsVisible)
                        {
                            waitEndMessage.Show();
                        }
                        waitEndMessage.ShowStatus(BusinessDmn.Instance.endStatus);
                    }
                }
                // Text-and-image chat tabs may also refuse to close. Other page types close
                // without asking.
                if (args.controlObject is OfflineChantControl && !(args.controlObject as OfflineChantControl).Close())
                    return;
                // Removal happens only if the sender is still in NaviBar, so a tab already removed
                // elsewhere is ignored. A selected tab first hands selection to a neighbour or to
                // home.
                if (NaviBar.Children.Contains(sender as NavigationItem))
                {
                    if (sender is NavigationItem)
                    {
                        NavigationItem item = sender as NavigationItem;
                        if (item.IsSelected)
                        {
                            SelectLastNavigation(item);
                        }
                    }
                    NaviBar.Children.Remove(sender as NavigationItem);
                }
                // Widths are recomputed even when nothing was removed.
                RelocationNavigations();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decides what the close button does. If the consult window is visible, the user chooses
        /// between ending the task and closing everything. On the home page it asks to exit.
        /// Otherwise the user chooses between closing the current tab and closing the program.
        /// </summary>
        private void btnClose_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var consultWindow = RALTEVEX.IocFactory.ViewIocFactory.GetInstance("ConsultWindow", false) as Window;
                if (consultWindow.Visibility == Visibility.Visible)
                {
                    // ShowExit result 1 sends "PrepareEndTask" with true, and 2 closes the consult
                    // window and then the main window. Any other result does nothing.
                    int res = Controler.GetInstance().ShowExit("请选择关闭页面！");
                    switch (res)
                    {
                        case 1:
                            Messenger.Default.Send<bool>(true, "PrepareEndTask");
                            break;

                        case 2:
                            consultWindow.Close();
                            Controler.GetInstance().CloseMainWindow();
                            break;
                    }
                    return;
                }
                // Reaching this point means the consult window is hidden. The home page counts
                // only if it is in SwitchPage and loaded.
                if (SwitchPage.Children.Contains(homePage) && homePage.IsLoaded)
                {
                    if (Controler.GetInstance().ShowChoice("您确定要退出程序吗？"))
                    {
                        Controler.GetInstance().CloseMainWindow();
                    }
                    return;
                }
                else
                {
                    int res = Controler.GetInstance().ShowExit("请选择关闭页面！");
                    switch (res)
                    {
                        case 1:
                            // Closes the last selected tab through the normal close path, with
                            // only controlObject set on the args.
                            NavigationItemCloseArgs args = new NavigationItemCloseArgs();
                            args.controlObject = currentNaviItem.ControlObject;
                            OnNavigationClosed(currentNaviItem, args);
                            break;

                        case 2:
                            Controler.GetInstance().CloseMainWindow();
                            break;
                    }
                    return;
                }
            }
            catch
            {
            }
        }

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover effect: a new brush animates the close button background to its hover colour
            // over 0.2 seconds.
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(0x27, 0x6a, 0xb0), Color.FromRgb(0xff, 0x55, 0x34), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            btnClose.Background = brush;
        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            // The reverse animation over 0.2 seconds. Its end colour is given separately from the
            // enter animation's start colour.
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(0xff, 0x55, 0x34), Color.FromRgb(0x32, 0x6a, 0xb0), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            btnClose.Background = brush;
        }

        private void btnMinimize_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same 0.2-second hover animation for the minimize button, with its own colours.
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(0x27, 0x6a, 0xb0), Color.FromRgb(0x32, 0x7f, 0xcf), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            btnMinimize.Background = brush;
        }

        private void btnMinimize_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reverses the minimize hover, ending on the same colour the enter animation starts
            // from.
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(0x32, 0x7f, 0xcf), Color.FromRgb(0x27, 0x6a, 0xb0), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            btnMinimize.Background = brush;
        }

        private void btnMinimize_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Shows the home page by selecting id 0 with the window as sender. currentNaviItem
        /// therefore stays on the last tab. Window_Loaded and SelectLastNavigation also call this
        /// with null arguments.
        /// </summary>
        private void HomePage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HighLightRec.Visibility = Visibility.Collapsed;
                NavigationItemSelectArgs args = new NavigationItemSelectArgs();
                args.id = 0;
                args.controlObject = Controler.GetInstance().HomePage;
                OnNavigationSelected(this, args);
                HighLightRec.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 选择当前视图的后面或前面的视图
        /// </summary>
        /// <param name="item"></param>
        private void SelectLastNavigation(NavigationItem item)
        {
            // Moves selection off a tab that is about to close. With at least two tabs it picks
            // the previous one, or the next one when the tab is first. Example: closing A in [A,
            // B, C] selects B; closing C selects B. With one tab, the home page is shown.
            try
            {
                if (NaviBar.Children.Count >= 2)
                {
                    // If the item is not in NaviBar, IndexOf gives -1, and the else branch selects
                    // the first tab.
                    int index = NaviBar.Children.IndexOf(item);
                    if (index >= 1)
                    {
                        (NaviBar.Children[index - 1] as NavigationItem).IsSelected = true;
                    }
                    else
                    {
                        (NaviBar.Children[index + 1] as NavigationItem).IsSelected = true;
                    }
                }
                else
                {
                    HomePage_MouseDown(null, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the number waiting. When it reaches 0 while a pause is requested but not yet
        /// applied, the pause is finalized through FinallyPause.
        /// </summary>
        public void ShowWait(int waitNum)
        {
            this.tbWait.Text = waitNum.ToString();
            if (waitNum == 0)
            {
                if (BusinessModule.Business.GetInstance().IsWaitPause() && !BusinessModule.Business.GetInstance().IsPause())
                {
                    BusinessModule.Business.GetInstance().FinallyPause();
                }
            }
        }

        /// <summary>
        /// Formats minutes as days, hours and minutes, leaving out zero parts. Example: 1500 gives
        /// no minutes (1500 % 60 = 0), 1 hour (25 % 24), 1 day (1500 / 1440), so "1天1小时". 0 gives
        /// an empty string.
        /// </summary>
        public string GetTimeStr(int time)
        {
            string minuteStr = "";
            string hourStr = "";
            string dayStr = "";
            if (time % 60 != 0)
            {
                minuteStr = (time % 60).ToString() + "分钟";
            }
            if (((time / 60) % 24) != 0)
            {
                hourStr = ((time / 60) % 24).ToString() + "小时";
            }
            if ((time / 1440) != 0)
            {
                dayStr = (time / 1440).ToString() + "天";
            }
            return string.Format("{0}{1}{2}", dayStr, hourStr, minuteStr);
        }

        /// <summary>
        /// The doubles are truncated to whole minutes before formatting. Example: 90.7 becomes 90,
        /// shown as "1小时30分钟". Counts get the " 笔" suffix.
        /// </summary>
        public void ShowOnlineTime(double totalTime, double avgTime, long consultCount, long auditCount)
        {
            try
            {
                this.tbTotal.Text = GetTimeStr((int)totalTime);
                this.tbAverage.Text = GetTimeStr((int)avgTime);
                this.tbConsultCount.Text = consultCount.ToString() + " 笔";
                this.tbAuditCount.Text = auditCount.ToString() + " 笔";
            }
            catch
            {
            }
        }

        private void GetCurrentVersion()
        {
            try
            {
                // Reads CurrentVersion from UpdateConfig.xml. The label shows "V" plus the value,
                // or stays empty when the value is null or the read throws.
                var csVersion = Common.Tools.ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
                this.tbVersion.Content = csVersion != null ? "V" + csVersion : "";
            }
            catch
            {
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Every close of this window goes through Controler.CloseMainWindow, as the close
            // button does.
            Controler.GetInstance().CloseMainWindow();
        }

        /// <summary>
        /// Updates the end-business dialog only while it is visible. A status arriving when it is
        /// hidden is dropped, not stored.
        /// </summary>
        public void ShowEndBusiStatus(int status)
        {
            if (waitEndMessage.IsVisible)
            {
                waitEndMessage.ShowStatus(status);
            }
        }

        /// <summary>
        /// Runs every 30 minutes on the UI dispatcher. It forces a full collection, then blocks
        /// until pending finalizers finish, logging each step through PelveNo.
        /// </summary>
        public void GCTimerFunc(object sender, EventArgs e)
        {
            try
            {
                GC.Collect();
                RALTEVEX.Log.PelveNo.Instance.WriteLog("GCTimerFunc GC.Collect", RALTEVEX.Log.PelveNoTypeEnum.None);
                GC.WaitForPendingFinalizers();
                RALTEVEX.Log.PelveNo.Instance.WriteLog("GCTimerFunc GC.WaitForPendingFinalizers", RALTEVEX.Log.PelveNoTypeEnum.None);
            }
            catch (Exception ex)
            {
                Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        //全局捕获F9设置出诊时间
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F9 sends a null string on the "MainWindow:Ctrl+Space" token. The receiver listens
            // for that exact token text, so it must stay as written.
            if (e.Key == Key.F9)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(null, "MainWindow:Ctrl+Space");
            }
        }
    }
}
