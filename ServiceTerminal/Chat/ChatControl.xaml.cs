/*
 * Hosts one consultation session on screen: the local and remote video panes, a chat log of text,
 * pictures, prescriptions and notices, and a left-hand page switched by menu buttons. Calls from
 * the session layer (the Business singleton) and from messenger broadcasts drive its public
 * methods, and the session is reached back through Business calls. The usual order is OnNewTask,
 * then accepting the task (BtnRecvTask_Click or an automatic accept), TaskStart,
 * RequestTalk/StartTalk with ShowTalkResult, then EndTalk and EndBusiness, and finally Close and
 * Reset. Requests that arrive before the control is loaded are parked in flags (bReqTalk,
 * bSendPos) and replayed in UserControl_Loaded. The temp* fields copy the business's ids at
 * TaskStart so that the charge and evaluation steps can still use them after the session layer has
 * moved on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using BusinessModule;
using System.Windows.Threading;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System.Threading;
using WorkStation.UI.INTConsult;
using WorkStation.UI.DrugPartner;
using RALTEVEX.Domain.Common;
using Common.Tools;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// 聊天窗口相关的类
    /// </summary>
    public partial class ChatControl : UserControl
    {
        /// <summary>
        /// Session-layer singleton. Starting and stopping talk, paying, evaluating and fetching
        /// details all go through it, and several of those calls pass this control as their last
        /// argument.
        /// </summary>
        BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Shared controller. It supplies the side pages (ChatDrugList, CheckControl,
        /// MeasureControl, TreatControl, DrugPartnerList, UserCaseControl), the dialogs
        /// (ShowChoice, ShowConfirmPay, ShowNotice) and cachElectPres, the cached electronic
        /// prescription text.
        /// </summary>
        Controler controler = Controler.GetInstance();

        IntPtr handleRemote = IntPtr.Zero;
        IntPtr handleLocal = IntPtr.Zero;

        /// <summary>
        /// 用户端窗口
        /// </summary>
        TalkArea remote = new TalkArea();
        /// <summary>
        /// 本端窗口
        /// </summary>
        TalkArea local = new TalkArea();

        /// <summary>
        /// Current app or WeChat user. ShowUserInfo and UserControl_Loaded set it. StartTalk clears
        /// it for offline and BMode businesses, so the name-based messages fall back to the store
        /// name.
        /// </summary>
        PhoneUser userInfo = null;
        /// <summary>
        /// One-second timer that refreshes the talk duration. ShowTalkResult starts it on a
        /// successful start and EndTalk stops it.
        /// </summary>
        DispatcherTimer ShowTimer;
        /// <summary>
        /// Last talk time read in ShowDurTimer. EndBusiness and Close ask about charging only when
        /// it is at least 60 seconds, and Reset sets it back to zero.
        /// </summary>
        TimeSpan duringTime = TimeSpan.Zero;

        /// <summary>
        /// One-second countdown for an outgoing call to a user. It is started by UserControl_Loaded
        /// and btnReCall_Click. It is stopped on timeout, cancel, refusal, CloseVideo, or when the
        /// called user's task arrives in OnNewTask.
        /// </summary>
        DispatcherTimer CountTiemr;
        /// <summary>
        /// Start of the 60-second call countdown. ShowCountTimer measures elapsed time from here.
        /// </summary>
        DateTime countStartTime = DateTime.MinValue;

        /// <summary>
        /// Whether the evaluation window and the saving of symptom info should still run. TaskStart
        /// sets it to true. OnEvalSubmitted and LoadEvalWindow's ref argument overwrite it, and
        /// EndBusiness clears it after a recognised SDK failure.
        /// </summary>
        bool needSave = true;
        bool hasVideo = true;

        /// <summary>
        /// Screen DPI used to turn the WPF sizes of the video hosts into pixel rectangles. For
        /// example, at 120 dpi a 400-unit-wide host becomes 400 * (120 / 96) = 500 pixels. Because
        /// dpi is a float, the division does not truncate.
        /// </summary>
        float dpi = 96;

        /// <summary>
        /// Appointment order set by SetUserAppt when the doctor calls a user. While it is non-null,
        /// UserControl_Loaded opens the call panel, and the charge step uses its ticket,
        /// appointment and source fields.
        /// </summary>
        ApptOrder tempUserAppt = null;

        /// <summary>
        /// Id and type of the running business, copied in TaskStart so that evaluation, symptom and
        /// payment calls made after the end still refer to that business.
        /// </summary>
        long tempBusiId = -1;
        int tempBusiType = -1;

        /// <summary>
        /// Passed to WebConfirmPay only in the WeChat branch of EndBusiness.
        /// </summary>
        int tempConsultType = 0;

        /// <summary>
        /// Payment references. TaskStart copies tempPayId from videoPayId and sets tempSourceType
        /// from the business type. Any non-zero value here makes EndBusiness and Close consider a
        /// charge prompt.
        /// </summary>
        long tempPayId = 0;
        int tempSourceType = 0;
        long tempApptId = 0;

        /// <summary>
        /// Coupon references. The coupon charge path (UpdateWxCoupon) is taken only when
        /// tempCouponId is non-zero and tempCouponCode is non-empty.
        /// </summary>
        long tempCouponId = 0;
        long tempUserId = 0;

        /// <summary>
        /// The user flag is passed to the evaluation calls, and the business code is passed to
        /// WebConfirmPay.
        /// </summary>
        string tempUserFlag = "";
        string tempBusiCode = "";
        string tempCouponCode = "";

        /// <summary>
        /// 新业务铃声播放器
        /// </summary>
        System.Media.SoundPlayer ringer;

        /// <summary>
        /// 用户业信息相关控件
        /// </summary>
        WorkStation.UI.User.UserInfoControl userControl;
        /// <summary>
        /// 药品推荐相关的控件
        /// </summary>
        ChatDrugList drugControl = null;
        /// <summary>
        /// 测量信息相关控件
        /// </summary>
        MeasureInfo measureControl = null;
        /// <summary>
        /// 就医信息相关控件
        /// </summary>
        TreatInfo treatControl = null;
        /// <summary>
        /// 体检信息相关控件
        /// </summary>
        CheckInfo checkControl = null;
        /// <summary>
        /// 用户档案窗口
        /// </summary>
        DYUserWindow dyUserWindow = null;
        /// <summary>
        /// 用药搭档相关控件
        /// </summary>
        WorkStation.UI.DrugPartner.DrugPartnerList drugPartnerList = null;
        /// <summary>
        /// 用户档案。
        /// </summary>
        WorkStation.UI.User.UserCaseControl userCaseControl;

        /// <summary>
        /// UserControl_Loaded replays this by showing userInfo?.address. The address passed to
        /// ShowUserPosition is not itself kept.
        /// </summary>
        bool bSendPos = false; //保存是否收到位置信息,处理加载页面之前就收到信息的情况,缺省为false

        /// <summary>
        /// 是否是智能随访模式
        /// </summary>
        bool bAuto = false;

        /// <summary>
        /// 是否在呼叫用户
        /// </summary>
        bool bCallUser = false;

        /// <summary>
        /// 是否发起了对讲
        /// </summary>
        bool bReqTalk = false;
        /// <summary>
        /// 是否开始对讲
        /// </summary>
        bool bTalk = false;

        /// <summary>
        /// 是否已初始化
        /// </summary>
        bool bInit = false;

        /// <summary>
        /// 是否在业务中
        /// </summary>
        bool bInTask = false;
        /// <summary>
        /// True from TaskStart until the finally block of EndBusiness.
        /// </summary>
        public bool InTask
        {
            get
            {
                return bInTask;
            }
        }

        /// <summary>
        /// 是否在任务中
        /// </summary>
        bool isAssign = false;
        /// <summary>
        /// Set to true by OnNewTask when a task is offered outside auto mode. TaskStart and
        /// EndBusiness clear it.
        /// </summary>
        public bool IsAssign
        {
            get
            {
                return isAssign;
            }

            set
            {
                isAssign = value;
            }
        }

        /// <summary>
        /// 是否已经呼叫过用户
        /// </summary>
        bool bCalledUser = false;

        /// <summary>
        /// 是否已评价
        /// </summary>
        bool bEvaled = false;

        /// <summary>
        /// 是否显示过电子处方
        /// </summary>
        bool bShowElect = false;

        /// <summary>
        /// Guards against showing the cached electronic prescription twice. ShowElectPres sets it,
        /// and EndBusiness clears it.
        /// </summary>
        public bool IsShowElect
        {
            get { return bShowElect; }
            set { bShowElect = value; }
        }

        /// <summary>
        /// Overtime alert threshold in minutes, read once from the config file. ShowDurTimer uses
        /// it only when it is a positive integer.
        /// </summary>
        string alerttime = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AlertTime");

        /// <summary>
        /// Base URL for gopharpad check links. It is read from the config the first time
        /// ShowCheckInfo needs it and then kept.
        /// </summary>
        string fskBaseUrl = "";

        RALTEVEX.Domain.WebService.Store oldStore = null;

        /// <summary>
        /// Makes sure the overtime notice is raised only once per business. TaskStart clears it.
        /// </summary>
        bool isAlert = false;

        /// <summary>
        /// Retry counter for a failed talk start in ShowTalkResult. It is reset on success, on
        /// giving up, or when the business has already ended.
        /// </summary>
        int trycout = 0;

        /// <summary>
        /// 方便访问本次业务开始的临时记录
        /// </summary>
        public ApptOrder TempUserAppt
        {
            get { return tempUserAppt; }
        }

        /// <summary>
        /// 是否是呼叫用户
        /// </summary>
        public bool IsCallUser
        {
            get { return bCallUser; }
        }

        /// <summary>
        /// 是否已经呼叫过用户
        /// </summary>
        public bool IsCalledUser
        {
            get { return bCalledUser; }
            set
            {
                bCalledUser = value;
            }
        }

        /// <summary>
        /// 是否正在等待提示医生是否扣费
        /// </summary>
        bool isNoticingPay = false;

        BusinessModule.WebService.DYService dyService = BusinessModule.WebService.DYService.GetInstance();
        string channelSecret = ConfigHelper.GetXmlConfig("DYConfig.xml", "ChannelSecret");
        string baseUrl = ConfigHelper.GetXmlConfig("DYConfig.xml", "ServerAddr");
        /// <summary>
        /// Id handed to DYUserWindow when menu 6 is chosen. TaskStart and UserControl_Loaded fill
        /// it from BusinessDmn.
        /// </summary>
        string dyUserId = "";

        string videoFile = "";
        string audioFile = "";

        WorkStation.UI.DrugSearch.DrugCheckControl drugPage = new WorkStation.UI.DrugSearch.DrugCheckControl();

        /// <summary>
        /// Navigation buttons, in the same order as in NaviBar. InitMenuItems puts MenuId 0 at
        /// index 0 and MenuId 1 at index 1. Other ids are appended on demand and removed again in
        /// TaskStart, and several methods select buttons by index.
        /// </summary>
        List<ButtonListControl> menuItems = new List<ButtonListControl>();

        /// <summary>
        /// 快速处方页面同步线程
        /// </summary>
        public AutoResetEvent quickPresEvent = new AutoResetEvent(false);

        /// <summary>
        /// 构造
        /// </summary>
        public ChatControl()
        {
            // InitializeComponent must run first, because winLocal, winRemote and the other named
            // elements come from the XAML.
            InitializeComponent();
            try
            {
                // The TalkArea panes become the children of the host elements. StartTalk and
                // OpenVideo later pass their Handle values to the session layer for video
                // rendering.
                winLocal.Child = local;
                winRemote.Child = remote;
                handleLocal = winLocal.Handle;
                handleRemote = winRemote.Handle;

                // The timers are only created here. ShowTalkResult and the call-user paths start
                // them.
                ShowTimer = new DispatcherTimer();
                ShowTimer.Tick += new EventHandler(ShowDurTimer);
                ShowTimer.Interval = new TimeSpan(0, 0, 1);

                CountTiemr = new DispatcherTimer();
                CountTiemr.Tick += new EventHandler(ShowCountTimer);
                CountTiemr.Interval = new TimeSpan(0, 0, 1);

                try
                {
                    // A TestMode value of "1" turns on auto mode, in which OnNewTask accepts tasks
                    // without a prompt. Any read failure leaves it off.
                    bAuto = (ConfigHelper.GetXmlConfig("FunctionConfig.xml", "TestMode") == "1");
                }
                catch
                {
                    bAuto = false;
                }

                // Graphics over the zero window handle measures the desktop, so dpi reflects the
                // screen's horizontal DPI.
                System.Drawing.Graphics currentGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                dpi = currentGraphics.DpiX;

                // These instances are shared through the controller rather than created per chat
                // control.
                drugControl = Controler.GetInstance().ChatDrugList;
                checkControl = Controler.GetInstance().CheckControl;
                // Messenger subscriptions for store and user refreshes. UserControl_Unloaded
                // removes them, and UserControl_Loaded unregisters and then registers again, so
                // only one subscription exists at a time.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "ShowStoreInfo", ShowStoreInfo);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<PhoneUser>(this, "ShowUserInfo", ShowUserInfo);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 设置附近药店
        /// </summary>
        public void SetNearByStore()
        {
            // The nearby-store list refreshes only if the drug control has been obtained.
            if (drugControl != null)
            {
                drugControl.ShowNearByStore();
            }
            // The drug selector gets the current business id and type plus a Clone of the nearby
            // store, so it holds its own store object rather than the shared StoreDmn one.
            selectDrugs.SetBusiId(business.GetBusinessId(), RALTEVEX.Domain.BusinessDmn.Instance.busiType, (RALTEVEX.Domain.WebService.Store)RALTEVEX.Domain.Business.StoreDmn.Instance.ToNearStore().Clone());
        }

        /// <summary>
        /// 显示会话持续时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ShowDurTimer(object sender, EventArgs e)
        {
            try
            {
                // Ticks that arrive while the control is out of the visual tree are ignored.
                if(!this.IsLoaded)
                {
                    return;
                }
                // The duration comes from the session layer, not from counting ticks, so it stays
                // correct if ticks are delayed.
                duringTime = business.GetTalkTime();
                // Only the Hours, Minutes and Seconds components are shown. For example, 1 h 5 min
                // 7 s is displayed as "01 : 05 : 07".
                string sTime = string.Format("{0:00} : {1:00} : {2:00}", duringTime.Hours, duringTime.Minutes, duringTime.Seconds);
                DuringTime.Content = sTime;

                // A type-9 business whose WeChat drug list exists but is empty gets no alert yet.
                // If the list is null, the alert branch below is checked instead.
                if(tempBusiType == 9 && RALTEVEX.Domain.BusinessDmn.Instance.wxParam?.drugList != null && RALTEVEX.Domain.BusinessDmn.Instance.wxParam?.drugList.Count == 0)
                {
                    //微信业务选定药品后才开始提醒
                }
                else if(Validate.IsInteger(alerttime) && Convert.ToInt32(alerttime) > 0 && duringTime.Minutes >= Convert.ToInt32(alerttime) && !isAlert)
                {
                    // Minutes is the minute component of the duration. With alerttime "10", the
                    // notice appears at 00:10:00 and isAlert keeps it from repeating for the rest
                    // of the business.
                    controler.ShowNotice(string.Format("当前业务已超过{0}分钟，请注意时间。", alerttime), 3);
                    isAlert = true;
                } 
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }

        }

        /// <summary>
        /// 显示呼叫用户状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ShowCountTimer(object sender, EventArgs e)
        {
            try
            {
                // Remaining seconds = 60 - whole seconds elapsed. After 12.7 s it shows "48 秒", at
                // 60.5 s it shows "0 秒", and from 61 s count is negative and the timeout branch
                // runs.
                TimeSpan span = DateTime.Now - countStartTime;

                int count = 60 - (int)span.TotalSeconds;

                if (count < 0)
                {
                    // On timeout the countdown stops, the panel offers a new call, the user gets
                    // push code 4 (the same code as cancel and refusal), and the call state is
                    // cleared.
                    CountTiemr.Stop();
                    lbTipContent.Content = "用户接受超时";
                    lbCountDown.Visibility = Visibility.Hidden;

                    btnCancelCall.Visibility = Visibility.Collapsed;
                    btnReCall.Visibility = Visibility.Visible;
                    if (tempUserAppt != null)
                    {
                        BusinessModule.Business.GetInstance().WebPushUserMessage
                            (tempUserAppt.phone, tempUserAppt.userId, tempUserAppt.ticketId, tempUserAppt.apptId, 4, this);
                    }
                    bCallUser = false;
                }
                else
                {
                    lbCountDown.Content = string.Format("{0} 秒", count);
                }

            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 显示文字对话
        /// </summary>
        /// <param name="message"></param>
        public void AddTextMessage(string message)
        {
            // The sender name is chosen in this order: a non-empty nickname, then the user flag
            // when the nickname is empty, then "未知用户". With no user, a store ID of 0 or more shows
            // the store name. If the ID is negative, the block is added without any
            // ShowTextMessage call.
            MessageBlock datablock = new MessageBlock(1);
            datablock.MaxWidth = MessageArea.ActualWidth;

            if (userInfo != null)
            {
                if (userInfo != null && userInfo.nickName != null && userInfo.nickName.Length != 0)
                {
                    datablock.ShowTextMessage(userInfo?.nickName, message, "");
                }
                else if (userInfo != null && userInfo.nickName != null && userInfo.nickName.Length == 0)
                {
                    datablock.ShowTextMessage(userInfo?.userFlag, message, "");
                }
                else
                {
                    datablock.ShowTextMessage("未知用户", message, "");
                }
            }
            else if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID >= 0)
            {
                if (RALTEVEX.Domain.Business.StoreDmn.Instance.storeName != null && RALTEVEX.Domain.Business.StoreDmn.Instance.storeName.Length != 0)
                {
                    datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, message, "");
                }
                else
                {
                    datablock.ShowTextMessage("未知用户", message, "");
                }
            }

            MessageArea.Children.Add(datablock);
        }

        /// <summary>
        /// 显示评价框
        /// </summary>
        public void AddEvaluation()
        {
            // The block reports back through OnEvalSubmitted. Close reads bEvaled and needSave so
            // that it does not ask for the evaluation again.
            MessageBlock datablock = new MessageBlock(1);
            datablock.ShowEvaluation(tempBusiId, tempBusiType, tempUserFlag, OnEvalSubmitted);
            MessageArea.Children.Add(datablock);
        }

        /// <summary>
        /// Records that an evaluation was given and whether it should be saved. Close and the
        /// waiting-to-end path read both values.
        /// </summary>
        public void OnEvalSubmitted(string evalString, bool bSave)
        {
            bEvaled = true;
            needSave = bSave;
        }

        /// <summary>
        /// 呈现用户位置
        /// </summary>
        /// <param name="sAddr"></param>
        public void ShowUserPosition(String sAddr)
        {
            // Before load the label is not shown, so only a flag is kept and UserControl_Loaded
            // fills the label in later.
            if (this.IsLoaded)
            {
                Location.Content = sAddr;
            }
            else
            {
                bSendPos = true;
            }
        }

        /// <summary>
        /// 显示用户信息,需要在新业务到达时即显示出来
        /// </summary>
        public void ShowUserInfo(RALTEVEX.Domain.WebService.PhoneUser user)
        {
            // Marshalled through BeginInvoke so that messenger and session threads can call it. A
            // null user changes nothing.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (user != null)
                    {
                        userInfo = user;
                        // The "来自" text is updated only while the new-task prompt is visible.
                        if (NewTask.Visibility == Visibility.Visible)
                        {
                            newUserName.Content = "来自:" + user.nickName;
                        }

                        videoInfo.Content = "正在与用户\"" + user.nickName + "\"对讲";
                        // menuItems is filled by Init from UserControl_Loaded, so index 0 is
                        // touched only once the control is loaded.
                        if (this.IsLoaded)
                        {
                            menuItems[0].Visibility = Visibility.Visible;
                            if (!menuItems[0].IsSelected)
                            {
                                menuItems[0].IsSelected = true;
                            }
                        }

                        // WeChat businesses clear the location line. No position is shown for them
                        // here.
                        if (RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness())
                        {
                            Location.Content = "";
                        }

                        RALTEVEX.Domain.Common.WxCust custInfo = RALTEVEX.Domain.BusinessDmn.Instance.wxParam?.custInfo;
                        if (custInfo != null)
                        {
                            // custAge is read as years and converted to whole months, so "2.5"
                            // becomes 30. An empty age gives -1 and an empty weight gives -1.0. A
                            // parse failure ends the update in the empty catch.
                            symptonRecord.SetUserInfo(custInfo.custName, custInfo.custSex, string.IsNullOrEmpty(custInfo.custAge) ? -1 : (int)(Convert.ToDouble(custInfo.custAge) * 12), string.IsNullOrEmpty(custInfo.custWeight) ? -1.0 : Convert.ToDouble(custInfo.custWeight));
                            CommandLog.GetLog().WriteLog("symptonRecord.SetWxUserInfo");
                        }
                    }
                }
                catch
                {

                }
            }));

        }

        /// <summary>
        /// 刷新药店信息的回调
        /// </summary>
        /// <param name="o"></param>
        private void ShowStoreInfo(object o) //此处必须使用object
        {
            // Marshals the messenger callback onto the UI thread before the refresh.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowStoreInfo();
            }));
        }

        /// <summary>
        /// 线下业务显示药店信息
        /// </summary>
        public void ShowStoreInfo()
        {
            // Only a real store (ID above 0) updates the labels and menus.
            if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
            {
                if (NewTask.Visibility == Visibility.Visible)
                {
                    newUserName.Content = "来自" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
                }

                Location.Content = RALTEVEX.Domain.Business.StoreDmn.Instance.address;
                videoInfo.Content = "正在与药店\"" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName + "\"对讲";



                // Both default buttons from InitMenuItems must exist before indexes 0 and 1 are
                // used.
                if (menuItems != null && menuItems.Count >= 2)
                {
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness())
                    {
                        // For offline businesses the user-info page is hidden and the drug page
                        // becomes the active one.
                        menuItems[0].Visibility = Visibility.Collapsed;
                        menuItems[1].IsSelected = true;
                        // A store with isHealthMall equal to 1 gets the MenuId 5 partner button,
                        // added once. Other stores have it taken out of menuItems and collapsed,
                        // while it stays in NaviBar.
                        if (RALTEVEX.Domain.Business.StoreDmn.Instance.isHealthMall == 1)
                        {
                            bool hasMenu = false;
                            foreach (var menu in menuItems)
                            {
                                if (menu.MenuId == 5)
                                {
                                    hasMenu = true;
                                    break;
                                }
                            }

                            if (!hasMenu)
                            {
                                var partnerButton = new ButtonListControl(5, "用药搭档");
                                partnerButton.ItemSelectedEvent += OnMenuSelected;
                                NaviBar.Children.Add(partnerButton);
                                menuItems.Add(partnerButton);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < menuItems.Count; i++)
                            {
                                var menu = menuItems[i];
                                if (menu.MenuId == 5)
                                {
                                    menu.Visibility = Visibility.Collapsed;
                                    menuItems.Remove(menu);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 显示体检信息
        /// </summary>
        /// <param name="checkId"></param>
        public void ShowCheckInfo(string checkId,int type=0)
        {
            try
            {
                // Adds a chat line naming the sender, then makes sure a MenuId 4 button exists and
                // is selected, which brings the check page into SwitchPage.
                MessageBlock datablock = new MessageBlock(0);
                datablock.MaxWidth = MessageArea.ActualWidth;
                // The app branch reads userInfo.nickName. A null user throws, and the catch below
                // logs it.
                if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
                {
                    datablock.ShowTextMessage(userInfo.nickName, "给您发送了体检信息，请在左侧查看", "");
                }
                else
                {
                    datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, "给您发送了体检信息，请在左侧查看", "");
                }

                MessageArea.Children.Add(datablock);

                bool existMenu = false;
                foreach (var menu in menuItems)
                {
                    if (menu.MenuId == 4)
                    {
                        existMenu = true;
                        menu.IsSelected = true;
                        break;
                    }
                }

                if (!existMenu)
                {
                    var meauseButton = new ButtonListControl(4, "体检信息");
                    meauseButton.ItemSelectedEvent += OnMenuSelected;
                    NaviBar.Children.Add(meauseButton);
                    menuItems.Add(meauseButton);
                    meauseButton.IsSelected = true;
                }

                if (checkId.LastIndexOf("http") != -1)
                {
                    //show url
                    checkControl.ShowUrl(checkId);
                }
                else if (checkId.Length >= 12 && checkId.Substring(0, 12) == "gopharpad://")
                {
                    // The base URL is loaded lazily and kept for later calls.
                    if (string.IsNullOrEmpty(fskBaseUrl))
                    {
                        fskBaseUrl = ConfigHelper.GetXmlConfig("FSKConfig.xml", "CheckBaseUrl");
                    }
                    string[] pathParams = checkId.Split('?');
                    if (pathParams.Count() >= 2)
                    {
                        string query = pathParams[1];
                        string[] paramsArray = query.Split('&');
                        if (paramsArray.Count() >= 2)
                        {
                            // Convert.ToInt32 throws for non-numeric values or values outside the
                            // int range, and the exception is logged by the outer catch.
                            long memberId = Convert.ToInt32(paramsArray[0].Split('=')[1]);
                            string token = paramsArray[1].Split('=')[1];
                            string url = string.Format(fskBaseUrl + "?member_id={0}&token={1}", memberId, token);
                            checkControl.ShowUrl(url);
                        }
                    }
                }
                else
                {
                    //show id
                    checkControl.SetCheckId(Convert.ToInt64(checkId));
                    // A non-numeric id makes Convert.ToInt64 on the previous line throw, so this
                    // line is skipped and the error is logged.
                    checkControl.ShowCheckInfo();
                }

            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }


        }

        /// <summary>
        /// 显示查看用户档案的入口按钮
        /// </summary>
        public void ShowDYCheckBtn()
        {
            try
            {
                // The archive button is added only once and is not selected, because choosing it
                // opens a separate window instead of a page.
                bool existMenu = false;
                for (int i = 0; i < menuItems.Count; i++)
                {
                    if (menuItems[i].MenuId == 6)
                    {
                        existMenu = true;
                        break;
                    }
                }

                if (!existMenu)
                {
                    var meauseButton = new ButtonListControl(6, "用户档案");
                    meauseButton.ItemSelectedEvent += OnMenuSelected;
                    NaviBar.Children.Add(meauseButton);
                    menuItems.Add(meauseButton);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 关闭查看用户档案的入口按钮
        /// </summary>
        public void HideDYCheckBtn()
        {
            try
            {
                // The button is removed from both menuItems and NaviBar, so TaskStart's cleanup
                // does not need to handle it.
                for (int i = 0; i < menuItems.Count; i++)
                {
                    var menu = menuItems[i];
                    if (menu.MenuId == 6)
                    {
                        menuItems.Remove(menu);
                        NaviBar.Children.Remove(menu);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 显示测量信息
        /// </summary>
        /// <param name="measure"></param>
        public void ShowMeasureInfo(MeasureDetail measure)
        {
            MessageBlock datablock = new MessageBlock(0);
            datablock.MaxWidth = MessageArea.ActualWidth;
            // The sender is chosen by business type 1 here, while the similar methods use
            // IsAppBusiness. This method has no try block, so failures reach the caller.
            if (RALTEVEX.Domain.BusinessDmn.Instance.busiType == 1)
            {
                datablock.ShowTextMessage(userInfo.nickName, "给您发送了测量信息，请在左侧查看", "");
            }
            else
            {
                datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, "给您发送了测量信息，请在左侧查看", "");
            }

            MessageArea.Children.Add(datablock);

            // An existing measure button is only reselected. Otherwise a MenuId 2 button is
            // created, registered and selected, which puts the page into SwitchPage through
            // OnMenuSelected.
            bool existMenu = false;
            foreach (var menu in menuItems)
            {
                if (menu.MenuId == 2)
                {
                    existMenu = true;
                    menu.IsSelected = true;
                    break;
                }
            }

            if (!existMenu)
            {
                var meauseButton = new ButtonListControl(2, "测量信息");
                meauseButton.ItemSelectedEvent += OnMenuSelected;
                NaviBar.Children.Add(meauseButton);
                menuItems.Add(meauseButton);
                meauseButton.IsSelected = true;
            }

            // The measure page comes from the controller the first time it is needed.
            if (measureControl == null)
            {
                measureControl = controler.MeasureControl;
            }
            measureControl.ShowMeasureInfo(measure);
        }

        /// <summary>
        /// 显示就医信息
        /// </summary>
        /// <param name="treat"></param>
        public void ShowTreatInfo(CaseDetail treat)
        {
            MessageBlock datablock = new MessageBlock(0);
            datablock.MaxWidth = MessageArea.ActualWidth;
            // Same pattern as ShowMeasureInfo, with MenuId 3 and the treatment page.
            if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
            {
                datablock.ShowTextMessage(userInfo.nickName, "给您发送了就医信息，请在左侧查看", "");
            }
            else
            {
                datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, "给您发送了就医信息，请在左侧查看", "");
            }

            MessageArea.Children.Add(datablock);

            bool existMenu = false;
            foreach (var menu in menuItems)
            {
                if (menu.MenuId == 3)
                {
                    existMenu = true;
                    menu.IsSelected = true;
                    break;
                }
            }

            if (!existMenu)
            {
                var meauseButton = new ButtonListControl(3, "就医信息");
                meauseButton.ItemSelectedEvent += OnMenuSelected;
                NaviBar.Children.Add(meauseButton);
                menuItems.Add(meauseButton);
                meauseButton.IsSelected = true;
            }

            if (treatControl == null)
            {
                treatControl = controler.TreatControl;
            }
            treatControl.ShowTreatInfo(treat);
        }

        /// <summary>
        /// 请求开始或停止对话
        /// </summary>
        /// <param name="bVideo"></param>
        public void RequestTalk(bool bVideo)
        {
            // The first call after TaskStart or EndTalk starts the talk. If the control is not
            // loaded yet, the start is deferred to UserControl_Loaded through bReqTalk. Later
            // calls only switch video on or off.
            if (!bTalk)
            {
                bTalk = true;

                if (this.IsLoaded)
                {
                    StartTalk();
                }
                else
                {
                    bReqTalk = true;

                }
            }
            else
            {
                if (bVideo)
                {
                    OpenVideo();
                }
                else
                {
                    // Turning video off keeps the voice image visible, since the talk itself
                    // continues.
                    CloseVideo(true);
                }
            }
        }

        /// <summary>
        /// 开始会话
        /// </summary>
        public void StartTalk()
        {
            try
            {
                // Writes a "请求视频对讲" line for the peer, sets up the media area for the business
                // kind, and then asks the session layer to receive the talk.
                MessageBlock datablock = new MessageBlock(1);
                datablock.MaxWidth = MessageArea.ActualWidth;

                if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
                {
                    if (userInfo != null && userInfo.nickName != null && userInfo.nickName.Length != 0)
                    {
                        datablock.ShowTextMessage(userInfo.nickName, "请求视频对讲", "");
                    }
                    else if (userInfo != null && userInfo.nickName != null && userInfo.nickName.Length == 0)
                    {
                        datablock.ShowTextMessage(userInfo.userFlag, "请求视频对讲", "");
                    }
                    else
                    {
                        datablock.ShowTextMessage("未知用户", "请求视频对讲", "");
                    }
                    // App businesses start voice-only: the voice image is shown and the video area
                    // is hidden.
                    VoiceImage.Visibility = Visibility.Visible;
                    VideoArea.Visibility = Visibility.Collapsed;

                    if (userInfo != null)
                    {
                        videoInfo.Content = "正在与用户\"" + userInfo.nickName + "\"进行语音对讲";
                    }
                   
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness())
                {
                    this.OpenVideo();
                    if (userInfo != null && userInfo.nickName != null && userInfo.nickName.Length != 0)
                    {
                        datablock.ShowTextMessage(userInfo.nickName, "请求视频对讲", "");
                    }
                    else if (userInfo != null && userInfo.nickName != null && userInfo.nickName.Length == 0)
                    {
                        datablock.ShowTextMessage(userInfo.userFlag, "请求视频对讲", "");
                    }
                    else
                    {
                        datablock.ShowTextMessage("未知用户", "请求视频对讲", "");
                    }
                    
                    
                    if (userInfo != null)
                    {
                        videoInfo.Content = "正在与用户\"" + userInfo.nickName + "\"进行音视频对讲";
                    }
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsBModeAppBusiness())
                {
                    // Offline and BMode businesses show video at once and drop userInfo, so later
                    // messages name the store.
                    OpenVideo();
                    userInfo = null;

                    // The secondary business type is looked up in PCBusiTypeDic. A non-empty
                    // description becomes a suffix such as "请求视频对讲；业务类型：X；".
                    string busiTypeDesc = RALTEVEX.Domain.Command.PCBusiTypeDic.Instance[RALTEVEX.Domain.BusinessDmn.Instance.secBusinessType];
                    if (!string.IsNullOrEmpty(busiTypeDesc))
                    {
                        busiTypeDesc = $"；业务类型：{busiTypeDesc}；";
                    }

                    if (!string.IsNullOrEmpty(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName))
                    {
                        datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, $"请求视频对讲{busiTypeDesc}", "");
                    }
                    else
                    {
                        datablock.ShowTextMessage("未知用户", $"请求视频对讲{busiTypeDesc}", "");
                    }

                }

                MessageArea.Children.Add(datablock);
                // Window handles and pixel sizes are passed to the session layer. At 144 dpi a
                // 320x240 host becomes 480x360. Any exception in this method is swallowed by the
                // empty catch.
                business.ReceiveTalk(winLocal.Child.Handle, winRemote.Child.Handle,
                                                          new System.Drawing.Rectangle(0, 0, (int)(winLocal.ActualWidth * (dpi / 96)), (int)(winLocal.ActualHeight * (dpi / 96))),
                                                          new System.Drawing.Rectangle(0, 0, (int)(winRemote.ActualWidth * (dpi / 96)), (int)(winRemote.ActualHeight * (dpi / 96))), this);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 显示开始结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="error"></param>
        public void ShowTalkResult(bool result, System.Exception error)
        {
            // Success clears the retry count and starts the duration clock. On failure, error must
            // be non-null, because its Message is read.
            if (result)
            {
                trycout = 0;
                ShowTimer.Start();
            }
            else
            {
                //如果是业务已结束，不要重试
                if (trycout < 2 && error.Message != "业务已结束")
                {
                    // The retry blocks the calling thread for half a second. A first failure
                    // retries with trycout 0 to 1 and a second with 1 to 2. A third failure gives
                    // up, so there are three attempts in all.
                    System.Threading.Thread.Sleep(500);
                    BusinessLog.GetLog().WriteLog("启动对讲失败重试");
                    business.ReceiveTalk(winLocal.Child.Handle, winRemote.Child.Handle,
                                                     new System.Drawing.Rectangle(0, 0, (int)(winLocal.ActualWidth * (dpi / 96)), (int)(winLocal.ActualHeight * (dpi / 96))),
                                                     new System.Drawing.Rectangle(0, 0, (int)(winRemote.ActualWidth * (dpi / 96)), (int)(winRemote.ActualHeight * (dpi / 96))), this);
                    trycout = trycout + 1;
                    return;
                }
                else
                {
                    trycout = 0;
                }
                // When the business has already ended, nothing more is done: no StopTalk and no
                // error text.
                if (error.Message == "业务已结束")
                {
                    trycout = 0;
                    return;
                }

                // Stops the talk with end code 3 and then shows the failure both in the chat log
                // and in the error label.
                business.StopTalk(3);

                AddTextMessage("启动对讲失败," + error.Message);

                errorInfo.Visibility = Visibility.Visible;
                videoInfo.Visibility = Visibility.Hidden;
                // EndBusiness compares this text with known SDK failure messages to decide on an
                // automatic evaluation.
                errorInfo.Content = error.Message;
            }
        }

        /// <summary>
        /// 显示药品推荐
        /// </summary>
        /// <param name="drugs"></param>
        public void ShowRecommand(DrugInfo[] drugs)
        {
            // Adds a recommendation block of type 4 and scrolls so it is visible.
            MessageBlock datablock = new MessageBlock(4);
            datablock.ShowRecommand(drugs);
            MessageArea.Children.Add(datablock);
            MessageScroll.ScrollToBottom();
        }

        /// <summary>
        /// 显示图片传输开始
        /// </summary>
        /// <param name="fileName"></param>
        public void ShowPictureStart(string fileName)
        {
            MessageBlock datablock = new MessageBlock(3);
            if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
            {
                datablock.ShowTextMessage(userInfo.nickName, "给您发送了图片", "");
            }
            else
            {
                datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, "给您发送了图片", "");
            }
            // The file name in Tag is the key that ShowPicturePercent and ShowPicture use to find
            // this block again.
            datablock.Tag = fileName;
            MessageArea.Children.Add(datablock);
            MessageScroll.ScrollToBottom();
        }

        /// <summary>
        /// 显示图片传输进度
        /// </summary>
        /// <param name="pp"></param>
        public void ShowPicturePercent(PicturePercent pp)
        {
            // Searches for the first block whose Tag matches. If progress arrives before
            // ShowPictureStart, a block is created here and given the progress value.
            bool found = false;
            foreach (UIElement element in MessageArea.Children)
            {
                if (element is MessageBlock)
                {
                    MessageBlock blk = (MessageBlock)element;
                    if ((string)blk.Tag == pp.fileName)
                    {
                        blk.ShowImagePercent(pp.percent);
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                MessageBlock datablock = new MessageBlock(3);

                if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
                {
                    datablock.ShowTextMessage(userInfo.nickName, "给您发送了图片", "");
                }
                else
                {
                    datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, "给您发送了图片", "");
                }
                datablock.Tag = pp.fileName;
                MessageArea.Children.Add(datablock);
                datablock.ShowImagePercent(pp.percent);
                MessageScroll.ScrollToBottom();
            }
        }

        /// <summary>
        /// 显示图片传输完成
        /// </summary>
        /// <param name="picId"></param>
        /// <param name="fileName"></param>
        public void ShowPicture(long picId, string fileName)
        {
            // Matches on the full file name, reusing the progress block when there is one.
            // Otherwise it creates a new block, where the name lookup is guarded so that a missing
            // user still lets the image appear.
            bool found = false;
            foreach (UIElement element in MessageArea.Children)
            {
                if (element is MessageBlock)
                {
                    MessageBlock blk = (MessageBlock)element;
                    if ((string)blk.Tag == fileName)
                    {
                        blk.ShowImage(fileName, picId);
                        MessageScroll.ScrollToBottom();
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                MessageBlock datablock = new MessageBlock(3);
                try
                {
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness())
                    {
                        datablock.ShowTextMessage(userInfo?.nickName, "给您发送了图片", "");
                    }
                    else
                    {
                        datablock.ShowTextMessage(RALTEVEX.Domain.Business.StoreDmn.Instance.storeName, "给您发送了图片", "");
                    }
                }
                catch
                {
                }
                datablock.Tag = fileName;
                MessageArea.Children.Add(datablock);
                datablock.ShowImage(fileName, picId);
                MessageScroll.ScrollToBottom();
            }
        }

        /// <summary>
        /// 显示图片转传服务器结果
        /// </summary>
        /// <param name="bSuc"></param>
        /// <param name="error"></param>
        public void ShowPictureConfirmed(bool bSuc, Exception error, string fileName, int result, string reason, string comPicPath)
        {
            // Matches on the file-name part only, so the same picture under different folders,
            // such as "a\p.jpg" and "b\p.jpg", counts as equal. Only the first match is updated.
            foreach (UIElement element in MessageArea.Children)
            {
                if (element is MessageBlock)
                {
                    MessageBlock blk = (MessageBlock)element;
                    if (Path.GetFileName((string)blk.Tag) == Path.GetFileName(fileName))
                    {
                        blk.ShowPictureConfirmed(bSuc, error, result, comPicPath, reason);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 显示电子处方
        /// </summary>
        /// <param name="presUrl"></param>
        public void ShowElectPres(string presUrl)
        {
            try
            {
                UserLog.GetLog().WriteLog("ShowElectPres");
                MessageBlock datablock = new MessageBlock(0);
                // The block takes the full width of the log.
                datablock.Width = this.MessageArea.ActualWidth;
                datablock.ShowTextMessage("", "收到一笔电子处方:", "");
                datablock.ShowElectPres(presUrl);
                MessageArea.Children.Add(datablock);
                // Marks the prescription as shown, so the cached copy is not added again by
                // UserControl_Loaded or TaskStart.
                bShowElect = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 显示电子处方确认
        /// </summary>
        /// <param name="bSuc"></param>
        /// <param name="error"></param>
        /// <param name="result"></param>
        public void ShowElectPresConfirmed(bool bSuc, Exception error, int result, string picId, string reason)
        {
            try
            {
                // Only successful confirmations are shown, on the first block whose Tag equals
                // picId. Failed results change nothing here.
                if (bSuc)
                {
                    foreach (UIElement element in MessageArea.Children)
                    {
                        if (element is MessageBlock)
                        {
                            MessageBlock blk = (MessageBlock)element;
                            if ((string)blk.Tag == picId)
                            {
                                blk.ShowElectPresConfirmed(bSuc, error, result,reason);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 关闭视频
        /// </summary>
        public void CloseVideo(bool bInTalk)
        {
            try
            {
                // bInTalk chooses between a voice-only look (voice image shown) and no media at
                // all.
                if (bInTalk)
                {
                    VoiceImage.Visibility = Visibility.Visible;
                }
                else
                {
                    VoiceImage.Visibility = Visibility.Collapsed;
                }

                VideoArea.Visibility = Visibility.Collapsed;
                winRemote.Visibility = Visibility.Collapsed;

                // The status text is rewritten only while a talk is running. A store takes effect
                // only when an app user is not the peer.
                if (bTalk)
                {
                    if (userInfo != null && RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
                    {
                        videoInfo.Content = "正在与用户\"" + userInfo.nickName + "\"进行语音对讲";
                    }
                    else if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
                    {
                        videoInfo.Content = "正在与药店\"" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName + "\"进行语音对讲";
                    }
                }

                // Closing video also stops any outgoing-call countdown and hides the call panel.
                CountTiemr.Stop();
                CallUser.Visibility = Visibility.Collapsed;

                business.CloseVideo();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }

        }

        /// <summary>
        /// 开启视频
        /// </summary>
        public void OpenVideo()
        {
            try
            {
                // Shows all media areas before asking the session layer to open video on the
                // hosted pane handles.
                VoiceImage.Visibility = Visibility.Collapsed;
                VideoArea.Visibility = Visibility.Visible;
                winRemote.Visibility = Visibility.Visible;
                winLocal.Visibility = Visibility.Visible;
                if (bTalk)
                {
                    if (userInfo != null && RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
                    {
                        videoInfo.Content = "正在与用户\"" + userInfo.nickName + "\"进行音视频对讲";
                    }
                    else if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
                    {
                        videoInfo.Content = "正在与药店\"" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName + "\"进行音视频对讲";
                    }
                }
                CallUser.Visibility = Visibility.Collapsed;
                business.OpenVideo(winLocal.Child.Handle, winRemote.Child.Handle, false);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 结束会话
        /// </summary>
        public void EndTalk()
        {
            try
            {
                // Clearing bTalk means the next RequestTalk starts a new talk rather than toggling
                // video. The finally block repeats this so that a UI failure cannot leave it set.
                bTalk = false;
                ShowTimer.Stop();
                AVBitrates.Content = "";
                videoInfo.Content = "对讲已结束";
                CloseVideo(false);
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
        /// 结束业务
        /// </summary>
        /// <param name="endtype">0 用户结速 1 医生结束</param>
        public void EndBusiness(int endtype)
        {
            try
            {
                // A visible new-task prompt means the business ended before it was accepted, so
                // the prompt and its ringing are cancelled instead of the closing steps below.
                if (NewTask.Visibility == Visibility.Visible)
                {
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness() && userInfo != null)
                    {
                        videoInfo.Content = "用户\"" + userInfo.nickName + "\"取消了业务";
                    }
                    else if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
                    {
                        videoInfo.Content = "药店\"" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName + "\"取消了业务";
                    }
                    CancelTask();
                }
                else
                {
                    // endtype 0 means the user ended, 1 the doctor, and 2 an error. Any other
                    // value gets a neutral line.
                    if (endtype == 0)
                    {
                        AddTextMessage("用户结束了业务");
                        if ((RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness()) && userInfo != null)
                        {
                            videoInfo.Content = "用户\"" + userInfo.nickName + "\"结束了业务";
                        }
                        else if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
                        {
                            videoInfo.Content = "药店\"" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName + "\"结束了业务";
                        }
                    }
                    else if (endtype == 1)
                    {
                        AddTextMessage("您结束了业务");
                    }
                    else if (endtype == 2)
                    {
                        AddTextMessage("出现异常结束了业务");
                        videoInfo.Content = "出现异常业务结束";

                    }
                    else
                    {
                       AddTextMessage("业务结束了");
                    }


                    // Skips the charge prompt while another charge prompt from this control is
                    // still open.
                    if (!isNoticingPay)
                    {
                        // A charge is considered only when there is a payment reference: a pay id,
                        // an appointment id, an appointment order, or a coupon with its code.
                        if (tempPayId != 0 || tempApptId != 0 || tempUserAppt != null || (tempCouponId != 0 && !string.IsNullOrEmpty(tempCouponCode)))
                        {
                            //小于一分钟的业务中，直接算免费
                            if (duringTime.TotalSeconds >= 60)
                            {
                                // Charging needs two confirmations, ShowConfirmPay and then
                                // ShowChoice. Declining either one skips every payment call. A
                                // talk of 59 s or less gets no prompt, and the temp fields keep
                                // their values.
                                CommandLog.GetLog().WriteLog("业务结束询问本次咨询是否扣费");
                                isNoticingPay = true;
                                bool result = Controler.GetInstance().ShowConfirmPay("本次咨询是否扣费？");
                                isNoticingPay = false;
                                if (result)
                                {
                                    CommandLog.GetLog().WriteLog("医生选择确定再次提示医生是否扣费");
                                    isNoticingPay = true;
                                    result = Controler.GetInstance().ShowChoice("确定要扣费吗？");
                                    isNoticingPay = false;
                                }
                                else
                                {
                                    CommandLog.GetLog().WriteLog("医生选择取消");
                                }

                                if (result)
                                {
                                    CommandLog.GetLog().WriteLog("医生选再次择确定开始执行扣费");
                                    // Payment path order: an appointment order first, then a
                                    // coupon, then WeChat (with source type 1 and the consult
                                    // type), then the generic pay and appointment ids.
                                    if (tempUserAppt != null)
                                    {
                                        business.WebConfirmPay(tempBusiId, tempUserAppt.ticketId, tempUserAppt.apptId, result ? 1 : 0, tempUserAppt.sourceType, tempUserAppt.code);
                                    }
                                    else if (tempCouponId != 0 && !string.IsNullOrEmpty(tempCouponCode))
                                    {
                                        business.UpdateWxCoupon(tempBusiId, tempUserId, tempCouponId, tempCouponCode);
                                    }
                                    else if (RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness())
                                    {
                                        business.WebConfirmPay(tempBusiId, tempPayId, 0, result ? 1 : 0, 1, tempBusiCode, tempConsultType);
                                    }
                                    else
                                    {
                                        business.WebConfirmPay(tempBusiId, tempPayId, tempApptId, result ? 1 : 0, tempSourceType, tempBusiCode);
                                    }
                                }
                                else
                                {
                                    CommandLog.GetLog().WriteLog("医生选择取消");
                                }
                                // The references are cleared whether or not a charge was made, so
                                // that Close does not ask again.
                                tempUserAppt = null;
                                tempPayId = 0;
                                tempApptId = 0;
                                tempCouponId = 0;
                                tempCouponCode = "";
                            }

                        }
                    }

                    // Known SDK start failures, whose text ShowTalkResult put in errorInfo, get an
                    // automatic "闪断" evaluation. This skips the feedback prompt, marks the
                    // business as evaluated and not to be saved, and moves busiEndTime 270 seconds
                    // back.
                    if (errorInfo.Content?.ToString() == "没有摄像头" ||
                        errorInfo.Content?.ToString() == "调用SDK启动对讲接口失败" ||
                        errorInfo.Content?.ToString() == "调用SDK启动视频失败" ||
                        errorInfo.Content?.ToString() == "调用SDK启动音频失败")
                    {
                        business.UploadBusiEvaluation(tempBusiId, tempBusiType, "闪断", "", errorInfo.Content.ToString());
                        needSave = false;
                        bEvaled = true;
                        RALTEVEX.Domain.BusinessDmn.Instance.busiEndTime = DateTime.Now.AddSeconds(-270);
                    }
                    else
                    {

                        // Otherwise the user is asked for feedback through an evaluation block,
                        // which calls OnEvalSubmitted.
                        AddTextMessage("如果对本次业务有不满意的地方请通过下方选项反馈给我们");
                        AddEvaluation();
                       }
                    MessageScroll.ScrollToBottom();
                    // If a cached prescription is still present and the business is waiting to
                    // end, busiEndTime is moved six minutes back.
                    if(controler.cachElectPres != "" && business.IsWaitToEnd())//电子处方未提交  
                    {
                        RALTEVEX.Domain.BusinessDmn.Instance.busiEndTime = DateTime.Now.AddMinutes(-6);
                    } 

                    // Every message block is marked as confirmed with result -1. Each block has
                    // its own try, so one failure does not skip the rest.
                    foreach (UIElement element in MessageArea.Children)
                    {
                        try
                        {
                            if (element is MessageBlock)
                            {
                                MessageBlock blk = (MessageBlock)element;
                                blk.ShowPictureConfirmed(true, null, -1, null, "");
                            }
                        }
                        catch
                        { }
                    }


                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
            finally
            {
                // The finally block resets the per-task flags even if the steps above threw.
                newUserName.Content = "";
                bInTask = false;
                isAssign = false;
                bShowElect = false;
                bCallUser = false;
            }
        }

        /// <summary>
        /// 控件加载时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // TaskStart calls this with both arguments null just to reselect a page. The real
                // Loaded event runs the full setup in the else branch.
                if (sender == null && e == null)
                {
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness())
                    {
                        // Offline businesses select the third button if there is one, otherwise
                        // the second, otherwise the first. Selecting a button brings its page in
                        // through OnMenuSelected.
                        if (menuItems.Count >= 3)
                        {
                            menuItems[2].IsSelected = true;
                        }
                        else if (menuItems.Count == 2)
                        {
                            menuItems[1].IsSelected = true;
                        }
                        else
                        {
                            menuItems[0].IsSelected = true;
                        }
                    }
                    else
                    {
                        if (menuItems.Count >= 1)
                        {
                            menuItems[0].IsSelected = true;
                        }
                    }
                }
                else
                {
                    // Unregistering first avoids a double subscription, because the constructor
                    // already registered the same handlers.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<object>(this, "ShowStoreInfo", ShowStoreInfo);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<PhoneUser>(this, "ShowUserInfo", ShowUserInfo);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "ShowStoreInfo", ShowStoreInfo);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<PhoneUser>(this, "ShowUserInfo", ShowUserInfo);

                    // Init builds the two default menu buttons once. Every later index access in
                    // this method depends on it.
                    Init();

                    // App and WeChat sessions take the user from UserDmn, and offline sessions
                    // show the store.
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness())
                    {
                        RALTEVEX.Domain.WebService.PhoneUser user = RALTEVEX.Domain.UserDmn.Instance.ToPhoneUser();
                        if (user != null)
                        {
                            userInfo = user;
                            ShowUserInfo(user);
                        }
                    }
                    else if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness())
                    {
                        ShowStoreInfo();
                    }

                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness())
                    {
                        // Same page choice by button count as in the null-argument branch above.
                        if (menuItems.Count >= 3)
                        {
                            menuItems[2].IsSelected = true;
                        }
                        else if (menuItems.Count == 2)
                        {
                            menuItems[1].IsSelected = true;
                        }
                        else
                        {
                            menuItems[0].IsSelected = true;
                        }

                        // The age and weight callbacks are attached only for doctors. They refresh
                        // drug usage in the selector.
                        if (RALTEVEX.Domain.DoctorDmn.Instance.IsDoctor)
                        {
                            symptonRecord.AgeChanged = OnAgeChanged;
                            symptonRecord.WeightChanged = OnWeightChanged;
                        }
                    }
                    else
                    {
                        // Other business kinds show the user-info page directly. A new control is
                        // made when none exists or the old one is not loaded.
                        if (userControl == null || !userControl.IsLoaded)
                        {
                            userControl = new WorkStation.UI.User.UserInfoControl();

                        }
                        userControl.Width = SwitchPage.ActualWidth;
                        userControl.Height = SwitchPage.ActualHeight;
                        SwitchPage.Children.Clear();
                        SwitchPage.Children.Add(userControl);

                        menuItems[0].Visibility = Visibility.Visible;
                        menuItems[0].IsSelected = true;
                        if (menuItems.Count >= 1)
                        {
                            menuItems[0].IsSelected = true;
                        }
                    }

                    // Shows the cached prescription only if this business has not displayed it
                    // yet.
                    if (!IsShowElect)
                    {
                        if (controler.cachElectPres.Length > 0)
                        {
                            ShowElectPres(controler.cachElectPres);
                        }
                    }

                    // These are assignments, so loading again replaces the callbacks instead of
                    // adding more.
                    symptonRecord.symptonDrugsSelected = OnSymptonDurgsSelected;
                    symptonRecord.PresTemplateVoAction = OnPresTemplateSelect;

                    if (!IsShowElect)
                    {
                        if (controler.cachElectPres.Length > 0)
                        {
                            ShowElectPres(controler.cachElectPres);
                        }
                    }

                    symptonRecord.symptonDrugsSelected = OnSymptonDurgsSelected;


                    // Replays a talk request that arrived before load.
                    if (bReqTalk)
                    {
                        StartTalk();
                        bReqTalk = false;
                    }

                    // Replays a position that arrived before load, using the current user's
                    // address.
                    if (bSendPos)
                    {
                        Location.Content = userInfo?.address;
                        bSendPos = false;
                    }

                    if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
                    {
                        SetNearByStore();
                    }

                    // The business start type decides which detail is fetched or shown, so the
                    // matching page appears when the business opens.
                    if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 3)
                    {
                        business.GetMeasureDetail(RALTEVEX.Domain.BusinessDmn.Instance.measureId);
                    }
                    else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 4)
                    {
                        business.GetCaseDetail(RALTEVEX.Domain.BusinessDmn.Instance.treatId);
                    }
                    else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 7)
                    {
                        ShowCheckInfo(RALTEVEX.Domain.BusinessDmn.Instance.checkId);
                    }
                    else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 1000)
                    {
                        ShowCheckInfo(RALTEVEX.Domain.BusinessDmn.Instance.foxId);
                    }
                    else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 10)
                    {
                        business.GetManualMeasureDetail(RALTEVEX.Domain.BusinessDmn.Instance.measureId);

                    }

                    // A non-empty archive id shows the MenuId 6 button. Otherwise the button is
                    // removed and the id cleared.
                    if (!string.IsNullOrEmpty(RALTEVEX.Domain.BusinessDmn.Instance.dyUserId))
                    {
                        ShowDYCheckBtn();
                        dyUserId = RALTEVEX.Domain.BusinessDmn.Instance.dyUserId;
                    }
                    else
                    {
                        HideDYCheckBtn();
                        dyUserId = "";
                    }

                    // An outgoing call is set up only once per appointment. The call panel
                    // replaces the media, the user's info is requested, and the 60-second
                    // countdown begins. bCalledUser stops a later reload from restarting it.
                    if (tempUserAppt != null && !bCalledUser)
                    {
                        //获取用户信息
                        NewTask.Visibility = Visibility.Hidden;
                        CallUser.Visibility = Visibility.Visible;
                        VideoArea.Visibility = Visibility.Hidden;
                        winRemote.Visibility = Visibility.Hidden;
                        VoiceImage.Visibility = Visibility.Hidden;
                        winLocal.Visibility = Visibility.Hidden;
                        btnReCall.Visibility = Visibility.Collapsed;
                        btnCancelCall.Visibility = Visibility.Visible;
                        lbTipContent.Content = "等待用户接收业务...";
                        lbCountDown.Content = "60 秒";
                        lbCountDown.Visibility = Visibility.Visible;

                        if (tempUserAppt != null)
                        {
                            BusinessModule.Business.GetInstance().WebGetMobileUserInfoById(tempUserAppt.userId, this);
                        }

                        countStartTime = DateTime.Now;
                        CountTiemr.Start();
                        bCalledUser = true;
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 初始化，线程等
        /// </summary>
        public void Init()
        {
            // Runs once per control. bInit prevents duplicate menu buttons and duplicate conflict
            // handlers when the control is loaded again.
            if (!bInit)
            {
                InitMenuItems();

                // Drug conflict messages may come from another thread. Dispatcher.Invoke adds the
                // warning block on the UI thread and waits for it to finish.
                selectDrugs.DrugConflictAction += new Action<string>((msg) =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    MessageBlock datablock = new MessageBlock(2);
                                    datablock.MaxWidth = MessageArea.ActualWidth;
                                    datablock.ShowTextMessage("配伍禁忌提示", msg, "");
                                    MessageArea.Children.Add(datablock);
                                    MessageScroll.ScrollToBottom();
                                }
                                catch (Exception ex)
                                {
                                    UILog.GetLog().WriteLog(ex.ToString());
                                }
                            }));
                    });

                bInit = true;
            }
        }

        /// <summary>
        /// 快速处方获取
        /// </summary>
        /// <param name="pres"></param>
        public void OnPresTemplateSelect(List<PresTemplateVo> pres)
        {
            try
            {
                // A null template list is ignored.
                if (pres == null)
                {
                    return;
                }

                // Selecting the "药品推荐" button queues the page switch. Case 1 of OnMenuSelected
                // then sets quickPresEvent.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (var menu in menuItems)
                        {
                            if (menu.MenuName == "药品推荐")
                            {
                                menu.IsSelected = true;
                            }
                        }
                    }));

                // Waits up to 5 seconds for the drug page to be in place and continues either way.
                quickPresEvent.WaitOne(5000);

                // Flattens the templates into category rows. Each template's drugs are added
                // before the template row itself. Templates A(a1, a2) and B(b1) give, as (supid,
                // cateid): a1(1,1), a2(1,2), A(0,1), b1(2,1), B(0,2).
                List<DrugCategoryInfo> tempList = new List<DrugCategoryInfo>();
                for (int i = 0; i < pres.Count; i++)
                {
                    var pre = pres[i];
                    var drugCate = new DrugCategoryInfo();
                    drugCate.supid = 0;
                    drugCate.cateid = i + 1;
                    drugCate.type = 1;
                    drugCate.cnname = pre.templateName;

                    for (int j = 0; j < pre.drugName.Count; j++)
                    {
                        var preDrugCate = new DrugCategoryInfo();
                        preDrugCate.supid = i + 1;
                        preDrugCate.type = 1;
                        preDrugCate.cateid = j + 1;
                        preDrugCate.cnname = pre.drugName[j];
                        tempList.Add(preDrugCate);
                    }
                    tempList.Add(drugCate);
                }

                var cateList = tempList.ToArray();

                // The rows are shown only if the drug control and its category list exist.
                if(drugControl?.categoryList != null)
                {
                    drugControl.categoryList.ShowQuickPres(cateList);
                }
               
               
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 年龄变化
        /// </summary>
        public void OnAgeChanged()
        {
            try
            {
                // Argument 0 asks the selector to refresh usage after an age change, and
                // OnWeightChanged passes 1.
                selectDrugs.RefreshUsage(0);
            }
            catch(Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 体重变化
        /// </summary>
        public void OnWeightChanged()
        {
            try
            {
                selectDrugs.RefreshUsage(1);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 症状选择
        /// </summary>
        /// <param name="drugs"></param>
        public void OnSymptonDurgsSelected( List<DBDrugInfo> drugs)
        {
            try
            {
     
                // A null or empty selection adds nothing.
                if (drugs == null || drugs.Count == 0)
                {
                    return;
                }

                List<BusinessDrug> temlist = new List<BusinessDrug>();

                foreach (var drug in drugs)
                {
                    BusinessDrug sympDrug = new BusinessDrug();
                    sympDrug.drugId = drug.id;
                    sympDrug.chainSellId = drug.chainSellId;
                    sympDrug.storeSellId = drug.storeSellId;
                    sympDrug.drugName = drug.commonName;
                    sympDrug.companyName = drug.companyName;
                    sympDrug.spec = drug.spec;
                    sympDrug.dosage = drug.presUsage;
                    // Each symptom drug starts at a quantity of 1 with unit "盒". A null otc value
                    // becomes 0.
                    sympDrug.otc = (drug.otc == null) ? 0 : Convert.ToInt32(drug.otc);
                    sympDrug.price = drug.price;
                    sympDrug.drugNum = 1;
                    sympDrug.drugUnit = "盒";
                    sympDrug.drugType = drug.drugType;
                    sympDrug.isAdvance = drug.isHighSale;
                    sympDrug.compositionList = drug.compositionList;
                    sympDrug.drugTips = drug.drugTips;

                    temlist.Add(sympDrug);
                }

                // Drugs go in through the third-party path without the existence check.
                ShowOriginalDrugs(temlist);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenuItems()
        {
            // Creates the two default buttons, which always sit at indexes 0 and 1: user info
            // (MenuId 0) and drug recommendation (MenuId 1).
            var accountButton = new ButtonListControl(0, "用户信息");
            
            NaviBar.Children.Add(accountButton);
            menuItems.Add(accountButton);

            // Before load, selection is left to UserControl_Loaded.
            if(this.IsLoaded)
            {
                accountButton.IsSelected = true;
            }

            var moneyButton = new ButtonListControl(1, "药品推荐");
            NaviBar.Children.Add(moneyButton);
            menuItems.Add(moneyButton);
            
            // Only these two default buttons get the margin. Buttons added later attach
            // OnMenuSelected themselves.
            foreach(var button in menuItems)
            {
                button.Margin = new Thickness(5);
                button.ItemSelectedEvent += OnMenuSelected;
            }
        }

        /// <summary>
        /// 菜单项选择触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnMenuSelected(object sender, object args)
        {
            // Runs on the UI thread through BeginInvoke. A sender that is not a ButtonListControl
            // becomes null, and the resulting exception is logged.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var selectButton = sender as ButtonListControl;
                    // MenuId 6 opens or refreshes the separate archive window, reusing one
                    // instance, and leaves SwitchPage unchanged.
                    if (selectButton.MenuId == 6)
                    {//查看用户档案
                        if (dyUserWindow == null)
                        {
                            dyUserWindow = new DYUserWindow();

                        }
                        dyUserWindow.ShowUserInfo(dyUserId);
                        if (!dyUserWindow.IsVisible)
                        {
                            dyUserWindow.Show();
                        }
                        return;
                    }

                    // Every other choice replaces the content of SwitchPage with a single page
                    // sized to it.
                    SwitchPage.Children.Clear();
                    switch (selectButton.MenuId)
                    {
                        case 0:
                            if (userControl == null)
                            {
                                userControl = new WorkStation.UI.User.UserInfoControl();
                            }
                            userControl.Width = SwitchPage.ActualWidth;
                            userControl.Height = SwitchPage.ActualHeight;
                            // The user page always reflects the current userInfo, which may be
                            // null.
                            userControl.ShowUserInfo(userInfo);
                            SwitchPage.Children.Add(userControl);
                            break;
                        case 1:
                            // drugControl is taken again from controler if it is not loaded. Each
                            // time that happens, the OnDrugSelected handler is attached once to the
                            // returned instance.
                            if (drugControl == null || !drugControl.IsLoaded)
                            {
                                drugControl = controler.ChatDrugList;
                                drugControl.ItemSelectedEvent -= OnDrugSelected;
                                drugControl.ItemSelectedEvent += OnDrugSelected;
                            }

                            // Releases OnPresTemplateSelect, which may be waiting for this page.
                            drugControl.Width = SwitchPage.ActualWidth;
                            drugControl.Height = SwitchPage.ActualHeight;
                            SwitchPage.Children.Add(drugControl);
                            //同步快速处方线程
                            quickPresEvent.Set();
                            break;
                        case 2:
                            if (measureControl == null)
                            {
                                measureControl = controler.MeasureControl;
                            }
                            measureControl.Width = SwitchPage.ActualWidth;
                            measureControl.Height = SwitchPage.ActualHeight;
                            SwitchPage.Children.Add(measureControl);

                            break;
                        case 3:
                            if (treatControl == null)
                            {
                                treatControl = controler.TreatControl;
                            }
                            treatControl.Width = SwitchPage.ActualWidth;
                            treatControl.Height = SwitchPage.ActualHeight;
                            SwitchPage.Children.Add(treatControl);
                            break;
                        case 4:
                            if (checkControl == null)
                            {
                                checkControl = controler.CheckControl;
                            }
                            checkControl.Width = SwitchPage.ActualWidth;
                            checkControl.Height = SwitchPage.ActualHeight;
                            SwitchPage.Children.Add(checkControl);
                            break;
                        case 5:
                            if (drugPartnerList == null)
                            {
                                drugPartnerList = controler.DrugPartnerList;
                            }
                            drugPartnerList.Width = SwitchPage.ActualWidth;
                            drugPartnerList.Height = SwitchPage.ActualHeight;
                            // Each time the partner page opens, its send action is pointed at this
                            // control.
                            drugPartnerList.selectPartners.SendPartnerAction = OnParterSend;
                            SwitchPage.Children.Add(drugPartnerList);
                            break;
                        case 7:
                            if (userCaseControl == null)
                            {
                                userCaseControl = controler.UserCaseControl;
                            }
                            userCaseControl.Width = SwitchPage.ActualWidth;
                            userCaseControl.Height = SwitchPage.ActualHeight;
                            // The case page is told the ftId of the current business.
                            userCaseControl.SetFtId(RALTEVEX.Domain.BusinessDmn.Instance.ftId);
                            SwitchPage.Children.Add(userCaseControl);
                            break;
                    }

                    if (selectButton.MenuId == 6)
                    {
                        return;
                    }
                    // Deselects the first other button that is still selected, so normally one
                    // button stays highlighted.
                    foreach (var item in menuItems)
                    {
                        if (item.IsSelected)
                        {
                            if (item.MenuId != selectButton.MenuId)
                            {
                                item.IsSelected = false;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILog.GetLog().WriteLog(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 用药搭档发送药品
        /// </summary>
        public void OnParterSend()
        {
            try
            {
                // Hands the partner page's selection to the drug selector.
                selectDrugs.PartnerSendDrug();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 从药品推荐列表中选择药品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            try
            {
                // The chosen drug starts with a quantity of 1.
                args.Drug.value = 1;

                // Drugs can be recommended only after a preliminary diagnosis. Otherwise a
                // 1.5-second notice is shown.
                if (!symptonRecord.HasDiag())
                {
                    controler.ShowNotice("请先选择初步诊断再推荐药品", 1.5);
                    return;
                }

                selectDrugs.AddDrug(args.Drug, RALTEVEX.Domain.BusinessDmn.Instance.busiType, false);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }

        }

        /// <summary>
        /// 一键直达预下单自动添加药品
        /// </summary>
        public void DTPAddDrug()
        {
            // Adds each pre-order drug with the same two extra true flags that ShowThirdDrugs
            // passes.
            foreach (var drug in RALTEVEX.Domain.BusinessDmn.Instance.dtpDrugs)
            {
                selectDrugs.AddDrug(drug, RALTEVEX.Domain.BusinessDmn.Instance.busiType, true, true);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public bool Close()
        {
            try
            {
                // Returns whether the page may close. A false result means a dialog was declined
                // or saving failed.
                if (business.IsInBusiness())
                {
                    if (controler.ShowChoice("咨询尚未结束，确定要结束此次咨询吗？"))
                    {
                        // A missing or empty postedDrugs list counts as nothing sent. In that
                        // case, a non-empty selection triggers one more confirmation.
                        if (RALTEVEX.Domain.BusinessDmn.Instance.postedDrugs == null
                            || RALTEVEX.Domain.BusinessDmn.Instance.postedDrugs.Length == 0)
                        {
                            //追加一个提示，发现医生选了药品，但是忘记推送
                            if (selectDrugs.GetSelectDrugs().Count > 0)
                            {
                                if (!controler.ShowChoice("您似乎选择了药品但是没有确认推送，确定要结束此次咨询吗？"))
                                {
                                    return false;
                                }
                            }
                        }

                        controler.HideDrugDtailWindow();
                        // The evaluation window runs only while needSave is still true. Declining
                        // it cancels the close.
                        if (needSave)
                        {
                            if (!controler.LoadEvalWindow(tempBusiId, tempBusiType, tempUserFlag, ref needSave))
                            {
                                return false;
                            }
                        }

                        //保存数据如果失败的话退出动作取消，但是保存症状建议列表，不能输入就取消保存。还是取消退出
                        if (!symptonRecord.SaveInfo(needSave))
                        {
                            return false;
                        }

                        //合作方业务需要询问是否计费
                        if (RALTEVEX.Domain.BusinessDmn.Instance.isBramedex)
                        {
                            CommandLog.GetLog().WriteLog("合作方咨询医生关闭页面询问本次咨询是否扣费");
                            isNoticingPay = true;
                            bool result = Controler.GetInstance().ShowConfirmPay("本次咨询是否扣费？");
                            isNoticingPay = false;

                            if (result)
                            {
                                CommandLog.GetLog().WriteLog("医生选择确定再次提示医生是否扣费");
                                isNoticingPay = true;
                                result = Controler.GetInstance().ShowChoice("确定要扣费吗？");
                                isNoticingPay = false;
                            }

                            RALTEVEX.Domain.BusinessDmn.Instance.bramedexIsNormal = result;
                        }
                        //医生关闭页面的时候询问是否计费
                        if (!isNoticingPay)
                        {
                            // The same reference test and 60-second rule as in EndBusiness. Here
                            // there is no separate WeChat path: a non-coupon payment uses the
                            // generic pay ids.
                            if (tempPayId != 0 || tempApptId != 0 || tempUserAppt != null || (tempCouponId != 0 && !string.IsNullOrEmpty(tempCouponCode)))
                            {
                                //小于一分钟的业务中，直接算免费
                                if (duringTime.TotalSeconds >= 60)
                                {
                                    CommandLog.GetLog().WriteLog("医生关闭页面询问本次咨询是否扣费");
                                    isNoticingPay = true;
                                    bool result = Controler.GetInstance().ShowConfirmPay("本次咨询是否扣费？");
                                    isNoticingPay = false;
                                    if (result)
                                    {
                                        CommandLog.GetLog().WriteLog("医生选择确定再次提示医生是否扣费");
                                        isNoticingPay = true;
                                        result = Controler.GetInstance().ShowChoice("确定要扣费吗？");
                                        isNoticingPay = false;
                                    }

                                    if (result)
                                    {
                                        CommandLog.GetLog().WriteLog("医生选再次择确定开始执行扣费");
                                        if (tempUserAppt != null)
                                        {
                                            business.WebConfirmPay(tempBusiId, tempUserAppt.ticketId, tempUserAppt.apptId, result ? 1 : 0, tempUserAppt.sourceType, tempUserAppt.code);
                                        }
                                        else if (tempCouponId != 0 && !string.IsNullOrEmpty(tempCouponCode))
                                        {
                                            business.UpdateWxCoupon(tempBusiId, tempUserId, tempCouponId, tempCouponCode);
                                        }
                                        else
                                        {
                                            business.WebConfirmPay(tempBusiId, tempPayId, tempApptId, result ? 1 : 0, tempSourceType, tempBusiCode);
                                        }
                                    }
                                    // References are cleared after the prompt whether or not a
                                    // charge was made.
                                    tempUserAppt = null;
                                    tempPayId = 0;
                                    tempApptId = 0;
                                    tempCouponId = 0;
                                    tempCouponCode = "";
                                }
                            }
                        }

                        // An active talk is stopped, while a business with no talk is ended. In
                        // both cases the end code is 2 for BravoLor businesses and GalvaRexPres
                        // businesses, and 1 otherwise.
                        if (business.IsTalk())
                        {
                            if (RALTEVEX.Domain.BusinessDmn.Instance.IsBravoLorBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsGalvaRexPres())
                            {
                                business.StopTalk(2);
                            }
                            else
                            {
                                business.StopTalk(1);
                            }

                        }
                        else if (business.IsInBusiness())
                        {
                            if (RALTEVEX.Domain.BusinessDmn.Instance.IsBravoLorBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsGalvaRexPres())
                            {
                                business.EndBusiness(2);
                            }
                            else
                            {
                                business.EndBusiness(1);
                            }


                        }
                        else if (business.IsWaitToEnd())
                        {
                            // With neither a talk nor a business active but the business waiting
                            // to end, busiEndTime is moved 300 seconds back.
                            RALTEVEX.Domain.BusinessDmn.Instance.busiEndTime = DateTime.Now.AddSeconds(-300);
                        }
                        
                        // Clears the chat log before reporting that the page may close.
                        MessageArea.Children.Clear();

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // A task that was offered but not yet accepted blocks closing.
                    if (business.IsAssign())
                    {
                        controler.ShowNotice("您有业务尚未接受，请接受业务", 1.5);
                        return false;
                    }
                    if (business.IsWaitToEnd())
                    {
                        // In the waiting-to-end state the evaluation is asked for only if it was
                        // not already given, and the symptom info is saved before busiEndTime is
                        // moved 300 seconds back.
                        if (!bEvaled)
                        {
                            if (needSave)
                            {
                                if (!controler.LoadEvalWindow(tempBusiId, tempBusiType, tempUserFlag, ref needSave))
                                {
                                    return false;
                                }
                            }
                        }

                        if (!symptonRecord.SaveInfo(needSave))
                        {
                            return false;
                        }
                        RALTEVEX.Domain.BusinessDmn.Instance.busiEndTime = DateTime.Now.AddSeconds(-300);
                        return true;
                    }
                    else if (bCallUser)
                    {
                        controler.ShowNotice("正在呼叫用户不能关闭", 1.5);
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                // Any exception is logged and closing is allowed.
                return true;
            }
        }

        /// <summary>
        /// 在控件内弹出药品推荐窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRecommand_Click(object sender, RoutedEventArgs e)
        {
            controler.LoadDrugWindow(-1, "", "", "");
        }

        /// <summary>
        /// 在控件内弹出症状窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSympton_Click(object sender, RoutedEventArgs e)
        {
            // The symptom window gets the copied business id and type.
            controler.LoadSymptonWindow(tempBusiId, tempBusiType);
        }

        /// <summary>
        /// 当前app用户举报判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAlarm_Click(object sender, RoutedEventArgs e)
        {
            if (Controler.GetInstance().ShowChoice("你确定要举报此用户吗?"))
            {
                //举报不扣费,然后将ID添加到黑名单
               BusinessModule.Business.GetInstance().WebSaveBlackList(userInfo.userFlag, null);
            }
        }

        /// <summary>
        /// 业务通知时
        /// </summary>
        public void OnNewTask()
        {
            // Auto mode accepts a new task at once and shows the video panes.
            if (bAuto)
            {
                business.ReceiveTask();
                NewTask.Visibility = Visibility.Hidden;
                CallUser.Visibility = Visibility.Hidden;
                VideoArea.Visibility = Visibility.Visible;
                winRemote.Visibility = Visibility.Visible;
                winLocal.Visibility = Visibility.Visible;
            }
            else
            {
                isAssign = true;
                // When the doctor was calling a user, the incoming task is treated as that user's
                // answer. It is accepted directly and the call state and countdown are cleared.
                if (bCallUser)
                {
                    //是通过API获取的一笔业务
                    business.ReceiveTask();
                    NewTask.Visibility = Visibility.Hidden;
                    CallUser.Visibility = Visibility.Hidden;
                    VideoArea.Visibility = Visibility.Visible;
                    winRemote.Visibility = Visibility.Visible;
                    winLocal.Visibility = Visibility.Visible;
                    if (tempUserAppt != null)
                    {
                        tempUserAppt = null;
                        bCallUser = false;
                        CountTiemr.Stop();
                    }
                }
                else
                {
                    // Otherwise the accept prompt gets focus so that NewTask_KeyDown can accept
                    // with Enter or Space. The ring loops until BtnRecvTask_Click or CancelTask
                    // stops it.
                    NewTask.Visibility = Visibility.Visible;
                    NewTask.Focus();
                    CallUser.Visibility = Visibility.Hidden;
                    VideoArea.Visibility = Visibility.Hidden;
                    winRemote.Visibility = Visibility.Hidden;
                    VoiceImage.Visibility = Visibility.Hidden;
                    winLocal.Visibility = Visibility.Hidden;
                    ringer = RALTEVEX.Domain.BusinessDmn.Instance.BusiComeSoundPlayer;
                    ringer.PlayLooping();
                }

            }



        }

        /// <summary>
        /// 认领业务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRecvTask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Accepting hands the task to the session layer, switches from the prompt to the
                // video panes and stops the ring.
                business.ReceiveTask();
                NewTask.Visibility = Visibility.Hidden;
                VideoArea.Visibility = Visibility.Visible;
                winRemote.Visibility = Visibility.Visible;
                winLocal.Visibility = Visibility.Visible;
                ringer.Stop();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 拒绝认领
        /// </summary>
        public void CancelTask()
        {
            // Declining hides the prompt, stops the ring and clears the media panes.
            NewTask.Visibility = Visibility.Hidden;
            ringer.Stop();
            CloseVideo(false);
        }

        /// <summary>
        /// 重置界面
        /// </summary>
        public void Reset()
        {
            try
            {
                // Clears the duration, the error text, the drug selector, the symptom record, any
                // partner selections, the chat log and the case page, and hides the archive
                // window. SetUserAppt calls it before a new call.
                UserLog.GetLog().WriteLog("reset");
                duringTime = TimeSpan.Zero;
                DuringTime.Content = "00 : 00 : 00";
                errorInfo.Content = "";

                selectDrugs.Reset();
                symptonRecord.Reset();
                CommandLog.GetLog().WriteLog(" symptonRecord.Reset");
                if (drugPartnerList != null && drugPartnerList.selectPartners != null)
                {
                    drugPartnerList.selectPartners.Reset();
                }

                MessageArea.Children.Clear();

                if (dyUserWindow != null && dyUserWindow.IsVisible)
                {
                    dyUserWindow.Hide();
                }

                if(userCaseControl != null)
                {
                    userCaseControl.Reset();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 业务开始的时候调用
        /// </summary>
        public void TaskStart()
        {
            // Resets the per-task flags and copies the business ids before anything else reads
            // them.
            isAssign = false;

            bInTask = true;
            bTalk = false;
            needSave = true;
            bCallUser = false;
            bEvaled = false;
            isAlert = false;

            // Ends any leftover talk state when the session layer is not in a business.
            if (!business.IsInBusiness())
            {
                EndTalk();
            }

            videoInfo.Visibility = Visibility.Visible;
            errorInfo.Visibility = Visibility.Hidden;

            // Before load, the cached prescription is shown later by UserControl_Loaded.
            if (controler.cachElectPres.Length > 0 && this.IsLoaded)
            {
                if (!IsShowElect)
                {
                    ShowElectPres(controler.cachElectPres);
                }
            }


            tempBusiId = business.GetBusinessId();
            tempBusiCode = RALTEVEX.Domain.BusinessDmn.Instance.code;
            tempBusiType = RALTEVEX.Domain.BusinessDmn.Instance.busiType;
            tempCouponId = RALTEVEX.Domain.BusinessDmn.Instance.couponId;
            tempCouponCode = RALTEVEX.Domain.BusinessDmn.Instance.couponCode;
            try
            {
                // A user ID that cannot be converted leaves tempUserId unchanged.
                tempUserId = Convert.ToInt64(RALTEVEX.Domain.UserDmn.Instance.ID);
            }
            catch { }

            CommandLog.GetLog().WriteLog("tempBusiType = " + RALTEVEX.Domain.BusinessDmn.Instance.busiType);
            tempUserFlag = RALTEVEX.Domain.UserDmn.Instance.UserFlag;

            tempPayId = RALTEVEX.Domain.BusinessDmn.Instance.videoPayId;

            symptonRecord.SetBusiParam(tempBusiId, tempBusiType);

            // The business type sets the payment source and the UI. Types 2, 5 and 7 give source
            // 0, allow editing user info and disable reporting. Type 9 gives source 1 with
            // editable user info. Any other type gives source 1 with user info locked.
            if (tempBusiType != 2 && tempBusiType != 5 && tempBusiType != 7 && tempBusiType != 9)
            {
                tempSourceType = 1;
                symptonRecord.DisableUserInfo();
                btnAlarm.IsEnabled = true;
            }
            else if (tempBusiType == 9)
            {
                tempSourceType = 1;
                symptonRecord.EnableUserInfo();
                btnAlarm.IsEnabled = true;
            }
            else
            {
                tempSourceType = 0;
                symptonRecord.EnableUserInfo();
                btnAlarm.IsEnabled = false;
            }

            if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness())
            {
                Location.Content = "正在获取用户位置...";
            }
            // Every button beyond the two defaults is collected first and then removed, because
            // menuItems cannot change while it is being enumerated.
            List<ButtonListControl> childList = new List<ButtonListControl>();
            foreach (var menu in menuItems)
            {
                if (menu.MenuId > 1)
                {
                    childList.Add(menu);
                }
            }

            foreach (var child in childList)
            {
                if (menuItems.Contains(child))
                {
                    NaviBar.Children.Remove(child);
                    menuItems.Remove(child);
                }
            }

            //线下业务增加搭档
            if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness())
            {

                // Offline businesses hide the user page and, once loaded, select the drug page.
                if (menuItems != null && menuItems.Count >= 2)
                {
                    menuItems[0].Visibility = Visibility.Collapsed;
                    if (this.IsLoaded)
                    {
                        menuItems[1].IsSelected = true;
                    }

                    // A case-record button (MenuId 7) is added once, when the business has an ftId
                    // and the current account is a doctor.
                    if (RALTEVEX.Domain.BusinessDmn.Instance.ftId != "" && RALTEVEX.Domain.DoctorDmn.Instance.IsDoctor)
                    {
                        bool hasMenu = false;
                        foreach (var menu in menuItems)
                        {
                            if (menu.MenuId == 7)
                            {
                                hasMenu = true;
                                break;
                            }
                        }

                        if (!hasMenu)
                        {
                            var drugButton = new ButtonListControl(7, "用户病历");
                            drugButton.ItemSelectedEvent += OnMenuSelected;
                            NaviBar.Children.Add(drugButton);
                            menuItems.Add(drugButton);
                        }
                    }

                    // A store ID of 0 or less removes the partner button. A positive store adds it
                    // only when isHealthMall is 1.
                    if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
                    {
                        if (RALTEVEX.Domain.Business.StoreDmn.Instance.isHealthMall == 1)
                        {
                            bool hasMenu = false;
                            foreach (var menu in menuItems)
                            {
                                if (menu.MenuId == 5)
                                {
                                    hasMenu = true;
                                    break;
                                }
                            }

                            if (!hasMenu)
                            {
                                var partnerButton = new ButtonListControl(5, "用药搭档");
                                partnerButton.ItemSelectedEvent += OnMenuSelected;
                                NaviBar.Children.Add(partnerButton);
                                menuItems.Add(partnerButton);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < menuItems.Count; i++)
                        {
                            var menu = menuItems[i];
                            if (menu.MenuId == 5)
                            {
                                menu.Visibility = Visibility.Collapsed;
                                menuItems.Remove(menu);
                                break;
                            }
                        }
                    }
                }


                // Reselects a page for the new button set, using the null-argument branch of
                // UserControl_Loaded.
                UserControl_Loaded(null, null);
            }

            // When already loaded, the start-type detail and the archive button are handled here.
            // Otherwise UserControl_Loaded handles them.
            if (this.IsLoaded)
            {
                if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 3)
                {
                    business.GetMeasureDetail(RALTEVEX.Domain.BusinessDmn.Instance.measureId);
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 4)
                {
                    business.GetCaseDetail(RALTEVEX.Domain.BusinessDmn.Instance.treatId);
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 7)
                {
                    ShowCheckInfo(RALTEVEX.Domain.BusinessDmn.Instance.checkId);
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 1000)
                {
                    ShowCheckInfo(RALTEVEX.Domain.BusinessDmn.Instance.foxId);
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.startType == 10)
                {
                    business.GetManualMeasureDetail(RALTEVEX.Domain.BusinessDmn.Instance.measureId);
                }

                if (!string.IsNullOrEmpty(RALTEVEX.Domain.BusinessDmn.Instance.dyUserId))
                {
                    ShowDYCheckBtn();
                    dyUserId = RALTEVEX.Domain.BusinessDmn.Instance.dyUserId;
                }
                else
                {
                    HideDYCheckBtn();
                    dyUserId = "";
                }
            }

            // A non-zero origin business id asks for that earlier business's details, passing this
            // control.
            if (RALTEVEX.Domain.BusinessDmn.Instance.originBusiId != 0)
            {
                business.GetPcHistoryBusinessDetail(RALTEVEX.Domain.BusinessDmn.Instance.originBusiId, RALTEVEX.Domain.BusinessDmn.Instance.originBusiCode, this);
            }
            // A WeChat business that arrives with drugs requests their data by on-sale id and then
            // reselects a page. The drug list is read directly from wxParam here.
            if(RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness() && RALTEVEX.Domain.BusinessDmn.Instance.wxParam.drugList != null && RALTEVEX.Domain.BusinessDmn.Instance.wxParam.drugList.Count > 0)
            {
                WxExtendParam<object> wxParam = RALTEVEX.Domain.BusinessDmn.Instance.wxParam;
                List<long> chainSaleIds = new List<long>();
                foreach(var drug in wxParam.drugList)
                {
                    chainSaleIds.Add(drug.onsellId);
                }

                business.WebGetThirdDrugInfos(wxParam.chainId, wxParam.storeId, wxParam.saleFlag, chainSaleIds, this);
                UserControl_Loaded(null, null);
            }
        }

        /// <summary>
        /// 处理第三方传递的原始数据
        /// </summary>
        /// <param name="busi"></param>
        public void ShowOriginalBusiness(HistoryBusiness busi)
        {
            // Only acts once the control is loaded. The symptom fields are filled only when that
            // part is loaded too.
            if (this.IsLoaded)
            {
                if (symptonRecord.IsLoaded)
                {
                    string birthDate = "";
                    // The first ten characters of startTime are passed as the birth-date argument.
                    // If the value is shorter, an empty string is passed.
                    if (busi.startTime != null && busi.startTime.Length >= 10)
                    {
                        birthDate = busi.startTime.Substring(0, 10);
                    }
                    // custPhone is preferred, and phoneNum is used when custPhone is empty.
                    symptonRecord.SetUserInfo(busi.custName, busi.custSex, busi.monthAge, busi.weight, birthDate,string.IsNullOrEmpty(busi.custPhone) ? busi.phoneNum : busi.custPhone, busi.isOwner);
                    symptonRecord.SetSympton(busi.syptmFlag, busi.symptom);
                    symptonRecord.SetRecordInfo(busi.pharmAdvice, busi.guoms, busi.remark);
                }

                // These drugs go in with the existence check turned on.
                ShowOriginalDrugs(busi.rcmds, true);
            }
        }
        
        /// <summary>
        /// 处理第三方传递的药品，脱离药品业务流程
        /// </summary>
        /// <param name="drugs"></param>
        public void ShowOriginalDrugs(List<BusinessDrug> drugs, bool bCheck = false)
        {
            // Needs both this control and the selector to be loaded and a non-null list. Otherwise
            // nothing is added.
            if (this.IsLoaded && selectDrugs.IsLoaded && drugs != null)
            {
                foreach (BusinessDrug busiDrug in drugs)
                {
                    DrugInfo drug = new DrugInfo();
                    drug.drugid = busiDrug.drugId;
                    drug.chainsellid = busiDrug.chainSellId;
                    drug.storesellid = busiDrug.storeSellId;
                    drug.commonName = busiDrug.drugName;
                    drug.companyName = busiDrug.companyName;
                    drug.price = Convert.ToDouble(busiDrug.price);

                    drug.spec = busiDrug.spec;
                    drug.otc = (int)busiDrug.otc;
                    drug.dosage = busiDrug.dosage;
                    drug.oldDosage = busiDrug.dosage;
                    drug.value = busiDrug.drugNum;
                    drug.unit = busiDrug.drugUnit;
                    drug.drugType = busiDrug.drugType;
                    drug.isAdvance = busiDrug.isAdvance;
                    drug.compositionArray = business.GetCompositions(busiDrug.compositionList);
                    drug.compositionList = busiDrug.compositionList;
                    drug.notice = busiDrug.drugTips;


                    // Adding stops at the first drug the selector refuses.
                    if(!selectDrugs.AddDrug(drug, RALTEVEX.Domain.BusinessDmn.Instance.busiType, false))
                    {
                        break;
                    }
                }

                // The selector stays disabled until ShowExistDrugs answers the existence check for
                // the current store.
                if (bCheck)
                {
                    selectDrugs.Disable();
                    business.WebCheckIsDrugsExist(RALTEVEX.Domain.Business.StoreDmn.Instance.ID, drugs, this);
                }
            }
        }

        public void ShowExistDrugs(List<BusinessDrug> drugs)
        {
            try
            {
                // Shows the check result when both controls are loaded. The finally block
                // re-enables the selector even if the result could not be shown.
                if (this.IsLoaded && selectDrugs.IsLoaded)
                {
                    selectDrugs.ShowExistDrugs(drugs);
                }
            }
            catch
            {

            }
            finally
            {
                selectDrugs.Enable();
            }
        }

        /// <summary>
        /// 取消呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelCall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling stops the countdown, offers a new call, clears the pay ids in the
                // session layer and sends the user push code 4.
                CountTiemr.Stop();

                lbTipContent.Content = "你取消了呼叫";
                lbCountDown.Visibility = Visibility.Hidden;

                btnCancelCall.Visibility = Visibility.Collapsed;
                btnReCall.Visibility = Visibility.Visible;
                business.SetPayId(0, 0);
                if (tempUserAppt != null)
                {
                    BusinessModule.Business.GetInstance().WebPushUserMessage
                            (tempUserAppt.phone, tempUserAppt.userId, tempUserAppt.ticketId, tempUserAppt.apptId, 4, this);
                }
                bCallUser = false;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }

        }

        /// <summary>
        /// 任务开始设置预约单
        /// </summary>
        /// <param name="appt"></param>
        public void SetUserAppt(ApptOrder appt)
        {
            // A non-null order switches the control into call mode and resets the UI. A null order
            // only clears the stored order.
            tempUserAppt = appt;
            if (appt != null)
            {
                bCallUser = true;
                Reset();
            }
        }

        /// <summary>
        /// 医生呼叫用户被拒执行
        /// </summary>
        public void ApptUserRefused(int type)
        {
            CountTiemr.Stop();
            bCallUser = false;

            // Type 0 means the user refused, and any other value means the user is busy.
            // tempUserAppt must be set, because its fields are used for the push message.
            lbTipContent.Content = (type == 0) ? "用户拒绝了你的呼叫" : "用户正忙暂时无法接听";
            lbCountDown.Visibility = Visibility.Hidden;

            btnCancelCall.Visibility = Visibility.Collapsed;
            btnReCall.Visibility = Visibility.Visible;
            business.SetPayId(0, 0);

            BusinessModule.Business.GetInstance().WebPushUserMessage
                            (tempUserAppt.phone, tempUserAppt.userId, tempUserAppt.ticketId, tempUserAppt.apptId, 4, this);
        }

        /// <summary>
        /// 重新呼叫用户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReCall_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the call with the same panel setup as UserControl_Loaded. It restores the
            // pay ids from the order and sends push code 3. tempUserAppt must be set.
            NewTask.Visibility = Visibility.Hidden;
            CallUser.Visibility = Visibility.Visible;
            VideoArea.Visibility = Visibility.Hidden;
            winRemote.Visibility = Visibility.Hidden;
            VoiceImage.Visibility = Visibility.Hidden;
            winLocal.Visibility = Visibility.Hidden;
            btnReCall.Visibility = Visibility.Collapsed;
            btnCancelCall.Visibility = Visibility.Visible;
            lbTipContent.Content = "等待用户接收业务...";
            lbCountDown.Content = "60 秒";
            lbCountDown.Visibility = Visibility.Visible;
            countStartTime = DateTime.Now;
            bCallUser = true;

            business.SetPayId(tempUserAppt.ticketId, tempUserAppt.apptId);

            BusinessModule.Business.GetInstance().WebPushUserMessage
                            (tempUserAppt.phone, tempUserAppt.userId, tempUserAppt.ticketId, tempUserAppt.apptId, 3, this);
            CountTiemr.Start();
        }

        /// <summary>
        /// 显示速率
        /// </summary>
        /// <param name="bitrates"></param>
        public void ShowBitrates(double[] bitrates)
        {
            // Index 0 is audio and index 1 is video, each shown with one decimal place. For
            // example, {12.34, 256} shows "A:12.3KB/s,V:256.0KB/s". The array needs at least two
            // entries.
            AVBitrates.Content = string.Format("A:{0:0.0}KB/s,V:{1:0.0}KB/s", bitrates[0], bitrates[1]);
        }

        //2019-12-23 增加新任务窗口逻辑
        private void NewTask_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space accepts the offered task, but only while the prompt is visible.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (NewTask.Visibility == Visibility.Visible)
                {
                    this.BtnRecvTask_Click(this, null);
                }
            }
        }


        public void ShowThirdDrugs(List<DBDrugInfo> thirdDrugs)
        {
            // A null list is ignored. Each drug has its own try, so a bad entry skips only that
            // drug.
            if(thirdDrugs == null)
            {
                return;
            }

            foreach(var thirtDrug in thirdDrugs)
            {
                try
                {
                    DrugInfo drug = new DrugInfo();
                    drug.drugid = thirtDrug.id;
                    drug.compositionArray = business.GetCompositions(thirtDrug.compositionList);
                    drug.compositionList = thirtDrug.compositionList;
                    drug.chainsellid = thirtDrug.chainSellId;
                    drug.storesellid = thirtDrug.storeSellId;
                    drug.showName = thirtDrug.showName;
                    drug.commonName = thirtDrug.commonName;
                    drug.companyName = thirtDrug.companyName;
                    drug.picpath = thirtDrug.pictureUrl;
                    drug.spec = thirtDrug.spec;
                    // A missing or empty price becomes 0.
                    drug.price = (thirtDrug.price?.Length > 0) ? Convert.ToDouble(thirtDrug.price) : 0;
                    drug.rcmd = thirtDrug.rcmdDrug;
                    drug.controllpinType = thirtDrug.controllpinType; //在制品类型标志

                    //当在制品的时候 药品类型设置为在制品类型
                    if (thirtDrug.controllpinType == 1)
                    {
                        drug.drugType = 1;
                    }
                    else
                    {
                        if (thirtDrug.rcmdDrug == 1)
                        {//推荐药并且非在制品
                            drug.drugType = 2;
                        }
                        else
                        {
                            drug.drugType = thirtDrug.drugType;
                        }
                    }

                    drug.isAdvance = thirtDrug.isHighSale;
                    // Dosage text is cut to 100 characters, and the cut text is also stored as
                    // oldDosage.
                    drug.dosage = (thirtDrug.dosage?.Length > 100) ? thirtDrug.dosage.Substring(0, 100) : thirtDrug.dosage; ;
                    drug.oldDosage = drug.dosage;
                    drug.apprcode = thirtDrug.apprNumber;
                    drug.isLocalDrug = thirtDrug.isLocalDrug;
                    try
                    {
                        drug.otc = Convert.ToInt32(thirtDrug.otc);
                    }
                    catch
                    { }
                    try
                    {
                        // A matching entry in the restricted list supplies the drug's limit. If
                        // there is no match, the limit is left as it is.
                        foreach (RestrictedDrug restrictedDrug in systemDmn.Instance.restrictedDrugs)
                        {
                            if (drug.drugid == restrictedDrug.drugId)
                            {
                                drug.limit = restrictedDrug.limitedNum;
                                break;
                            }
                        }

                    }
                    catch
                    { }

                    try
                    {
                        // The quantity comes from the WeChat drug line whose on-sale id matches
                        // the chain sell id. This count is also passed to AddDrug below.
                        foreach (WxDrug drugItem in RALTEVEX.Domain.BusinessDmn.Instance.wxParam.drugList)
                        {
                            if (drug.chainsellid == drugItem.onsellId)
                            {
                                drug.value = drugItem.count;
                                break;
                            }
                        }
                    }
                    catch
                    { }

                    // Non-empty drug tips become the notice.
                    if (!string.IsNullOrEmpty(thirtDrug.drugTips))
                    {
                        drug.notice = thirtDrug.drugTips;
                    }

                    selectDrugs.AddDrug(drug, RALTEVEX.Domain.BusinessDmn.Instance.busiType, true, true, drug.value);
                }
                catch
                {

                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // These must match the registrations made in the constructor. A control loaded again
            // after this registers again in UserControl_Loaded.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<object>(this, "ShowStoreInfo", ShowStoreInfo);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<PhoneUser>(this, "ShowUserInfo", ShowUserInfo);
        }
    }
}
