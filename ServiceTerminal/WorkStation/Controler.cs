/*
 * Coordinates the workstation UI. It is a single Window-derived controller whose Dispatcher moves
 * back-end results and server commands onto the UI thread, then hands them to the windows and
 * controls it creates and caches. The private constructor subscribes OperateResultCall to
 * ResultPoster and ServerCommandCall to CommandPoster, and registers Messenger handlers for
 * notices, prompts and prescription windows. Results are queued at Normal priority and server
 * commands at Background priority, and each handler picks its target by the runtime type of
 * args.sender or by a cached field such as chatControl, electPresWindow or misson. Windows live in
 * fields and are reused while IsLoaded is true, and the modal helpers return their outcome through
 * ref or out parameters or a bool. Exit stops any talk and calls StopWork, which unsubscribes both
 * callbacks and uninitialises the business layer; it then logs out and finishes with
 * ProcessDeal.KillProcess on "ServiceTerminal".
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using RALTEVEX.Domain;
using RALTEVEX.Busi.Poster;
using Common.Tools;
using WorkStation.UI;
using System.Windows.Interop;
using BusinessModule.WebService;
using System.Windows.Threading;
using Common;
using System.Diagnostics;
using RALTEVEX.CommonUI.Views;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.Command;
using RALTEVEX.ChatUI.Views;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.IocFactory;
using WorkStation.UI.RvPlan;
using RALTEVEX.Log;

namespace WorkStation
{
    /// <summary>
    /// Derives from Window, which gives the controller a Dispatcher; nothing in this class calls
    /// Show on itself. A WPF Dispatcher belongs to the thread that creates the object, so every
    /// BeginInvoke below targets whichever thread first called GetInstance. That thread must be the
    /// one that owns the windows touched by the handlers.
    /// </summary>
    internal class Controler:Window
    {
        /// <summary>
        /// Public and writable, so code outside this class can read or replace the instance
        /// directly. It stays null until GetInstance runs for the first time.
        /// </summary>
        public static Controler instance;
        /// <summary>
        /// The first call runs the private constructor, and that is also the moment result
        /// callbacks, command callbacks and Messenger handlers start reaching this object. Later
        /// calls return the same instance, and there is no reset path here.
        /// </summary>
        public static Controler GetInstance()
        {
            if (instance == null)
            {
                instance = new Controler();
            }
            return instance;
        }
        /// <summary>
        /// Assigned only by SetLoginWindow. HandleInitResult and HandleLoginResult call through it
        /// without a null check, so a result that arrives before registration throws inside their
        /// try blocks and is only logged.
        /// </summary>
        private WorkStation.UI.Login winLogin;
        /// <summary>
        /// Backing field for winMain. It is filled lazily from ViewIocFactory and never cleared by
        /// this class.
        /// </summary>
        private MainWindow _winMain;
        
        /// <summary>
        /// Window fields from here down are created by the matching Load or Show method and reused
        /// while IsLoaded is true. A closed WPF window reports IsLoaded false, so the next call
        /// builds a fresh instance. A hidden window stays loaded and is reused as is.
        /// </summary>
        private WorkStation.UI.DrugSearch.DrugCheck drugWindow;
        private WorkStation.UI.DrugSearch.DrugHtmlInfo drugDtailWindow;
        private WorkStation.UI.DrugPartner.PartnerHtmlInfo partnerDtailWindow;
        /// <summary>
        /// Mission dialog for a new task. LoadMissionWindow nulls it after its modal loop ends.
        /// HandleUserCancelCommand, ShowLeave and HandleEndBusinessResult close it while it is
        /// loaded, which ends that modal loop.
        /// </summary>
        private WorkStation.UI.Chat.Mission misson;
        /// <summary>
        /// Shared by ShowManuualCloseNotice, ShowChoice, ShowExit and ShowPause. The last three
        /// close whatever is loaded here before opening their own dialog, HandleNewTaskCommand
        /// closes it too, and ShowManuualCloseNotice does nothing while another dialog holds the
        /// field.
        /// </summary>
        private UI.Message message;
        /// <summary>
        /// Replaced on every ShowBusinessCountDownWindow call; the previous instance is closed
        /// first.
        /// </summary>
        private CountDownWindow countDownWindow;
        private WorkStation.UI.CyvaRiaHealth.CyvariaPresNoticeWindow cyvariaPresNoticeWindow;
        private WorkStation.UI.LeaveMessage leaveMessage;
        /// <summary>
        /// One instance serves ShowNotice, ShowWarning and ShowError. It is constructed by
        /// whichever of them runs first and is never set back to null, so later messages are passed
        /// to ShowMessage on the same object.
        /// </summary>
        private WorkStation.UI.FadeMessage fadeMessage;
        private WorkStation.UI.Sympton.SymptonRecord symptonWindow;
        private WorkStation.UI.ElectPres.ElectPresWindow electPresWindow;
        private WorkStation.UI.ElectPres.HisElectPresWindow hisElectPresWindow;
        private WorkStation.UI.Evaluation.EvaluationWindow evalWindow;
        /// <summary>
        /// Used only by ShowUnadoptReason_old, and closed by HandleEndBusinessResult when a
        /// business ends.
        /// </summary>
        private WorkStation.UI.Chat.UnAdoptReason unadoptReason;
        /// <summary>
        /// Used by ShowUnadoptReason; cleared after each modal use.
        /// </summary>
        private PrescriptionNoPassReasonWindow unadoptReason2;
        private FingerAuthWindow fingerAuth;
        private FaceVeryfyWindow faceVeryfyWindow;
        private WorkStation.UI.User.UserSign userSign;
        private WorkStation.UI.Sympton.SymptonSelect symtonSelect;
        private WorkStation.UI.User.BusinessDetail busiDetailWindow;
        private WorkStation.UI.Chat.CheckInfoWindow checkWindow;
        private WorkStation.UI.User.UserInfoWindow userInfoWindow;
        private WorkStation.UI.User.HealthAssess healthAssess;
        private WorkStation.UI.User.DoctorAdvice doctorAdvice;
        private WorkStation.UI.User.DoctorRecommand doctorRec;
        private WorkStation.UI.User.HomeServiceWindow homeServ;
        private WorkStation.UI.User.HealthPlan healthPlan;
        private WorkStation.UI.User.PlanTask planTask;
        /// <summary>
        /// ReplyWindow instance for LoadINTReplyWindow. LoadReplyWindow uses the separate
        /// replyWindow field below, so the two flows never share one window object.
        /// </summary>
        private WorkStation.UI.Consult.ReplyWindow intReply;
        private WorkStation.UI.Consult.ReplyWindow replyWindow;
        private WorkStation.UI.Consult.AppealWindow appealWindow;
        private WorkStation.UI.Common.InputWindow inputWindow;
        private WorkStation.UI.Common.ImageViewWindow imageViewWindow;
        private WorkStation.UI.User.UserCaseWindow userCaseWindow;
        private WorkStation.User.AddUser addUser;
        private WorkStation.UI.SignUser.GroupMessage groupMessage;
        private WorkStation.UI.INTConsult.DailyMessageWindow dailyMessage;
        private WorkStation.UI.DrugSearch.PresPreviewWindow presPrview;
        private WorkStation.UI.DYReport.ReportWindow reportWindow;
        private WorkStation.UI.Sympton.QuickPres quickpresWindow;
        private WorkStation.UI.Main.TrainingNotice trainingNotice;


        /// <summary>
        /// Controls backing the lazy properties. A getter that checks only for null keeps its
        /// control for the controller's lifetime. A getter that also checks IsLoaded rebuilds the
        /// control after it has been unloaded.
        /// </summary>
        private WorkStation.UI.Main.HomePageControl homePage;
        private WorkStation.UI.Chat.ChatControl chatControl;
        private WorkStation.UI.MessageCenter.MessageListControl messageListControl;
 
        private WorkStation.UI.Consult.ConsultListControl consultListControl;
        private WorkStation.UI.Consult.ConsultListControl presListControl;
        private WorkStation.UI.DYReport.ReportListControl reportListControl;
        private WorkStation.UI.INTConsult.INTConsultListControl intconsultListControl;
        /// <summary>
        /// Second instance of the same list type. Results of the INTGetUnreadMessages and
        /// INTGetEndedMessages types are routed by sender type and HomePage.MainMenuItemTag, not by
        /// which of these two fields the sender came from.
        /// </summary>
        private WorkStation.UI.INTConsult.INTConsultListControl intconsultListControl2;
        private WorkStation.UI.SignUser.SignUserListControl signUserListControl;
        private WorkStation.UI.SignUser.SignUserListControl signUserListControl2;
        private WorkStation.UI.RvPlan.RvPlanListControl rvPlanListControl;

        private WorkStation.UI.DrugSearch.DrugCheckControl drugControl;
        private WorkStation.UI.User.SearchUser searchUserControl;
        private WorkStation.UI.Schedule.ScheduleControl schedulControl;
        private WorkStation.UI.ScheduleOld.ScheduleControl oldSchedulControl;
        private WorkStation.UI.Consult.ApptConsultList apptConsultList;
        private WorkStation.UI.Consult.RealConsultList realConsultList;
        private WorkStation.UI.Chat.MeasureInfo measureControl;
        private WorkStation.UI.Chat.TreatInfo treatControl;
        private WorkStation.UI.Chat.CheckInfo checkControl;
        private WorkStation.UI.DrugPartner.DrugPartnerList drugPartnerList;
        private WorkStation.UI.Chat.ChatDrugList chatDrugList;
        private WorkStation.UI.INTConsult.INTDrugList intDrugList;
        private WorkStation.UI.INTConsult.INTDrugList offlineDrugList;
        private WorkStation.UI.INTConsult.INTNearHospital intNearHos;
        private WorkStation.UI.INTConsult.INTChatWindowControl intChat;
        private WorkStation.UI.SignBusiness.SignBuinessListControl signBuinessListControl;
        private WorkStation.UI.Training.TrainingControl trainingControl;
        private WorkStation.UI.User.UserCaseControl userCaseControl;
        /// <summary>
        /// Kept apart from message, so a payment confirmation never closes, or is closed by, the
        /// generic prompt dialogs.
        /// </summary>
        private WorkStation.UI.Message payMessage;
        /// <summary>
        /// Reused by ShowUserCaseNotice and closed by HandleNewTaskCommand.
        /// </summary>
        private WorkStation.UI.User.UserCaseNotice caseMessage;

        /// <summary>
        /// Stored so StopWork can remove the exact delegate instances added in the constructor.
        /// StopWork then sets both to null, and no path in this class subscribes them again.
        /// </summary>
        public EventHandler<ResultEventArgs> resultCall;
        public EventHandler<ServerEventArgs> commandCall;

        /// <summary>
        /// Resolved from ViewIocFactory under the key "MainWindow" on first read. If the factory
        /// returns null or another type, the `as` yields null, the field stays null and the next
        /// read asks again. Meanwhile callers dereference null and their catch blocks only log it.
        /// </summary>
        public MainWindow winMain
        {
            get
            {
                if (_winMain is null)
                    _winMain = ViewIocFactory.GetInstance("MainWindow") as MainWindow;
                return _winMain;
            }
        }

        /// <summary>
        /// Alias for winMain with the same lazy resolution.
        /// </summary>
        public MainWindow WinMain
        {
            get { return winMain; }
        }
        
        /// <summary>
        /// Creates the home page on first read and never replaces it. Checks such as `HomePage !=
        /// null` elsewhere are therefore always true, and reading the property is enough to create
        /// the control.
        /// </summary>
        public WorkStation.UI.Main.HomePageControl HomePage
        {
            get
            {
                if(homePage == null)
                { 
                    homePage = new UI.Main.HomePageControl();
                }
                return homePage;
            }
        }
        /// <summary>
        /// The getter creates the control, but most handlers read the chatControl field instead.
        /// Those handlers do nothing until this property has been read or HandleRequestTalkCommand
        /// has assigned the field itself.
        /// </summary>
        public WorkStation.UI.Chat.ChatControl ChatControl
        {
            get
            {
                if(chatControl == null)
                {
                    chatControl = new WorkStation.UI.Chat.ChatControl();
                }
                return chatControl;
            }
        }
        /// <summary>
        /// Lives for the controller's lifetime. HandlePushMessage reads this property, so a push
        /// can create the control even if the message center was never opened.
        /// </summary>
        public WorkStation.UI.MessageCenter.MessageListControl MessageListControl
        {
            get
            {
                if(messageListControl == null)
                {
                    messageListControl = new UI.MessageCenter.MessageListControl();
                }
                return messageListControl;
            }
        }

        /// <summary>
        /// Same control type as PresListControl but built with 0. WebGetHistoryBusiness results go
        /// to this instance, and WebGetAuditPreses results to the one built with 1.
        /// </summary>
        public WorkStation.UI.Consult.ConsultListControl ConsultListControl
        {
            get
            {
                if (consultListControl == null)
                {
                    consultListControl = new WorkStation.UI.Consult.ConsultListControl(0);
                }
                return consultListControl;
            }
        }
        public WorkStation.UI.Consult.ConsultListControl PresListControl
        {
            get
            {
                if (presListControl == null)
                {
                    presListControl = new WorkStation.UI.Consult.ConsultListControl(1);
                }
                return presListControl;
            }
        }
        /// <summary>
        /// Null-only check, so one report list serves the whole session. WebGetUnAnalyzedReports
        /// results still reach it only when it is the sender.
        /// </summary>
        public WorkStation.UI.DYReport.ReportListControl ReportListControl
        {
            get
            {
                if (reportListControl == null)
                {
                    reportListControl = new WorkStation.UI.DYReport.ReportListControl();
                }
                return reportListControl;
            }
        }
        /// <summary>
        /// First of two independent instances of this type; neither getter ever replaces its
        /// control once built.
        /// </summary>
        public WorkStation.UI.INTConsult.INTConsultListControl INTConsultListControl
        {
            get
            {
                if (intconsultListControl == null)
                {
                    intconsultListControl = new WorkStation.UI.INTConsult.INTConsultListControl();
                }
                return intconsultListControl;
            }
        }
        public WorkStation.UI.INTConsult.INTConsultListControl INTConsultListControl2
        {
            get
            {
                if (intconsultListControl2 == null)
                {
                    intconsultListControl2 = new WorkStation.UI.INTConsult.INTConsultListControl();
                }
                return intconsultListControl2;
            }
        }
        /// <summary>
        /// Receives WebGetMyFans results, which are shown only on success and only while this
        /// control is loaded.
        /// </summary>
        public WorkStation.UI.SignUser.SignUserListControl SignUserListControl
        {
            get
            {
                if (signUserListControl == null)
                {
                    signUserListControl = new WorkStation.UI.SignUser.SignUserListControl();
                }
                return signUserListControl;
            }
        }
        /// <summary>
        /// Separate from SignUserListControl: WebGetSignUserInfo fills this one, while WebGetMyFans
        /// fills the first.
        /// </summary>
        public WorkStation.UI.SignUser.SignUserListControl SignUserListControl2
        {
            get
            {
                if (signUserListControl2 == null)
                {
                    signUserListControl2 = new WorkStation.UI.SignUser.SignUserListControl();
                }
                return signUserListControl2;
            }
        }
        /// <summary>
        /// Null-only lifetime. GetRVPlan results go to whatever RvPlanListControl sent the request,
        /// so this instance gets them only when it issued that request.
        /// </summary>
        public WorkStation.UI.RvPlan.RvPlanListControl RvPlanListControl
        {
            get
            {
                if(rvPlanListControl == null)
                {
                    rvPlanListControl = new WorkStation.UI.RvPlan.RvPlanListControl();
                }
                return rvPlanListControl;
            }
        }


        /// <summary>
        /// Rebuilt when the cached control is null or not loaded. A new control is not loaded until
        /// it joins a visual tree, so two reads before then return two different objects. Callers
        /// should keep the first reference they get.
        /// </summary>
        public WorkStation.UI.DrugSearch.DrugCheckControl DrugControl
        {
            get
            {
                if (drugControl == null || !drugControl.IsLoaded)
                {
                    drugControl = new WorkStation.UI.DrugSearch.DrugCheckControl();
                }
                return drugControl;
            }
        }
        /// <summary>
        /// Same rebuild rule. WebGetUsersByPhone results go to the searchUserControl field, that
        /// is, to whichever instance this getter built last.
        /// </summary>
        public WorkStation.UI.User.SearchUser SearchUserControl
        {
            get 
            {
                if (searchUserControl == null || !searchUserControl.IsLoaded)
                {
                    searchUserControl = new WorkStation.UI.User.SearchUser();
                }
                return searchUserControl;
            }
        }
        /// <summary>
        /// New-style schedule view. Results of the WebGetSchedulingList, WebGetQueryOverTimeList,
        /// WebAddOvertime and WebDeleteOvertime types reach it by sender type.
        /// </summary>
        public WorkStation.UI.Schedule.ScheduleControl ScheduleControl
        {
            get
            {
                if (schedulControl == null || !schedulControl.IsLoaded)
                {
                    schedulControl = new WorkStation.UI.Schedule.ScheduleControl();
                }
                return schedulControl;
            }
        }

        /// <summary>
        /// Older schedule view, a different type from ScheduleControl. It receives WebGetSchedules
        /// and WebAddSchedule results by sender type.
        /// </summary>
        public WorkStation.UI.ScheduleOld.ScheduleControl OldScheduleControl
        {
            get
            {
                if (oldSchedulControl == null || !oldSchedulControl.IsLoaded)
                {
                    oldSchedulControl = new WorkStation.UI.ScheduleOld.ScheduleControl();
                }
                return oldSchedulControl;
            }
        }
        /// <summary>
        /// Rebuilt after unload. It also receives failed WebGetAppointments results, because that
        /// case passes result and error to it without filtering.
        /// </summary>
        public WorkStation.UI.Consult.ApptConsultList ApptConsultList
        {
            get 
            {
                if (apptConsultList == null || !apptConsultList.IsLoaded)
                {
                    apptConsultList = new WorkStation.UI.Consult.ApptConsultList();
                }
                return apptConsultList; 
            }
        }
        /// <summary>
        /// WebGetRealConsults results reach this control through its sender type only.
        /// </summary>
        public WorkStation.UI.Consult.RealConsultList RealConsultList
        {
            get
            {
                if (realConsultList == null || !realConsultList.IsLoaded)
                {
                    realConsultList = new WorkStation.UI.Consult.RealConsultList();
                }
                return realConsultList;
            }
        }
        /// <summary>
        /// A MeasureInfo sender gets WebGetMeasureDetail data only while loaded. An unloaded one
        /// does not fall back to chatControl.
        /// </summary>
        public WorkStation.UI.Chat.MeasureInfo MeasureControl
        {
            get
            {
                if (measureControl == null || !measureControl.IsLoaded)
                {
                    measureControl = new WorkStation.UI.Chat.MeasureInfo();
                }
                return measureControl;
            }
        }
        /// <summary>
        /// TreatInfo follows the same sender-and-loaded rule for WebGetCaseDetail.
        /// </summary>
        public WorkStation.UI.Chat.TreatInfo TreatControl
        {
            get
            {
                if (treatControl == null || !treatControl.IsLoaded)
                {
                    treatControl = new WorkStation.UI.Chat.TreatInfo();
                }
                return treatControl;
            }
        }
        public WorkStation.UI.Chat.CheckInfo CheckControl
        {
            get
            {
                if (checkControl == null || !checkControl.IsLoaded)
                {
                    checkControl = new WorkStation.UI.Chat.CheckInfo();
                }
                return checkControl;
            }
        }

        /// <summary>
        /// Rebuilt after unload. WebGetDrugPartners results reach it through the sender check.
        /// </summary>
        public WorkStation.UI.DrugPartner.DrugPartnerList DrugPartnerList
        {
            get 
            {
                if (drugPartnerList == null || !drugPartnerList.IsLoaded)
                {
                    drugPartnerList = new WorkStation.UI.DrugPartner.DrugPartnerList();
                }
                return drugPartnerList;
            }
        }
        /// <summary>
        /// The chatDrugList field behind this getter receives category and drug lists in
        /// HandleDataOperateResult only while loaded.
        /// </summary>
        public WorkStation.UI.Chat.ChatDrugList ChatDrugList
        {
            get
            {
                if (chatDrugList == null || !chatDrugList.IsLoaded)
                {
                    chatDrugList = new WorkStation.UI.Chat.ChatDrugList();
                }
                return chatDrugList;
            }
        }
        /// <summary>
        /// INTDrugList instance for online consults. DBGetCategorys fills it through the field
        /// while loaded, and DBGetDrugs reaches it only as the sender.
        /// </summary>
        public WorkStation.UI.INTConsult.INTDrugList INTDrugList
        {
            get
            {
                if (intDrugList == null || !intDrugList.IsLoaded)
                {
                    intDrugList = new WorkStation.UI.INTConsult.INTDrugList();
                }
                return intDrugList;
            }
        }

        /// <summary>
        /// Same type as INTDrugList, kept as a separate field, so the two lists hold their own
        /// state and each gets category results independently.
        /// </summary>
        public WorkStation.UI.INTConsult.INTDrugList OfflineDrugList
        {
            get
            {
                if (offlineDrugList == null || !offlineDrugList.IsLoaded)
                {
                    offlineDrugList = new WorkStation.UI.INTConsult.INTDrugList();
                }
                return offlineDrugList;
            }
        }
        /// <summary>
        /// INTGetNearHos results reach this control through its sender type.
        /// </summary>
        public WorkStation.UI.INTConsult.INTNearHospital INTNearHospital
        {
            get
            {
                if (intNearHos == null || !intNearHos.IsLoaded)
                {
                    intNearHos = new WorkStation.UI.INTConsult.INTNearHospital();
                }
                return intNearHos;
            }
        }

        /// <summary>
        /// Rebuilt after unload. INTGetHistoryMsgs, INTSendMessage, INTDeleteDocMessage and
        /// INTEndConsult results reach it as the sender.
        /// </summary>
        public WorkStation.UI.INTConsult.INTChatWindowControl INTChatWindowControl
        {
            get
            {
                if (intChat == null || !intChat.IsLoaded)
                {
                    intChat = new WorkStation.UI.INTConsult.INTChatWindowControl();
                }
                return intChat;
            }
        }
        /// <summary>
        /// Null-only lifetime. WebGetSignBusinesses and WebApplyForSign route back to it by sender
        /// type.
        /// </summary>
        public WorkStation.UI.SignBusiness.SignBuinessListControl SignBuinessListControl
        {
            get
            {
                if(signBuinessListControl == null)
                {
                    signBuinessListControl = new UI.SignBusiness.SignBuinessListControl();
                }
                return signBuinessListControl;
            }
        }

        /// <summary>
        /// Training view created once and kept.
        /// </summary>
        public WorkStation.UI.Training.TrainingControl TrainingControl
        {
            get
            {
                if (trainingControl == null)
                {
                    trainingControl = new UI.Training.TrainingControl();
                }
                return trainingControl;
            }
        }

        /// <summary>
        /// Case list created once and kept. WebGetPcUserCaseInfo results reach it as the sender.
        /// </summary>
        public WorkStation.UI.User.UserCaseControl UserCaseControl
        {
            get
            {
                if (userCaseControl == null)
                {
                    userCaseControl = new UI.User.UserCaseControl();
                }
                return userCaseControl;
            }
        }


        /// <summary>
        /// Business-layer singleton captured when the controller is built. All status checks, talk
        /// control, EndBusiness, Leave, Resume and UnInit calls in this class go through this
        /// reference.
        /// </summary>
        private BusinessModule.Business busi = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Resolved once at construction, then overwritten on every LoadPicturePresWindow call with
        /// whatever the factory returns at that moment.
        /// </summary>
        private PicturePresWindow picturePresWindow = ViewIocFactory.GetInstance("PicturePresWindow") as PicturePresWindow;
        /// <summary>
        /// Created with the controller, before any RTC status arrives. ShowRtcOperateNotice builds
        /// a new one when a status 0 finds this one closed.
        /// </summary>
        private WorkStation.UI.Chat.WaitRtcOperateWindow waitRtcMessage = new WorkStation.UI.Chat.WaitRtcOperateWindow();
        /// <summary>
        /// Holds the last payload from HandleElecPres. HandleEndBusinessResult resets it to an
        /// empty string. It is public so other code can read it while a business is active.
        /// </summary>
        public string cachElectPres = "";

        /// <summary>
        /// Reached only through GetInstance. It subscribes to both posters and then registers
        /// Messenger handlers keyed by string tokens with this object as recipient. Messenger
        /// delivers on the sender's thread. Most notice handlers queue work with BeginInvoke, and
        /// LoadHisElectPresWindow uses a blocking Invoke. RealTimeSendPresInfo and
        /// OnNoticeCyvariaPres run directly on the sender's thread.
        /// </summary>
        private Controler()
        {
            resultCall = new EventHandler<ResultEventArgs>(OperateResultCall);
            commandCall = new EventHandler<ServerEventArgs>(ServerCommandCall);
            // Adds the stored delegates, matched one for one by the removals in StopWork.
            ResultPoster.Instance.ResultCallback += resultCall;
            CommandPoster.Instance.CommandCallback += commandCall;

            // Token payloads: "ShowError", "ShowNotice", "ShowManuualCloseNotice",
            // "ShowNewManuualCloseNotice" and "ShowForceExitNotice" take a string.
            // "ShowNoticeByTime" expects object[] {string, int}. "ShowHisElectPres" takes the
            // dictionary passed to HisElectPresWindow.ShowElectPres.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ShowError", OnShowError);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ShowNotice", OnShowNotice);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object[]>(this, "ShowNoticeByTime", ShowNoticeByTime);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ShowManuualCloseNotice", OnShowManuualCloseNotice);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ShowNewManuualCloseNotice", OnShowNewManuualCloseNotice);
            // HandleDisServerLoginFaild sends on this token from this class, so a duplicate-login
            // signal ends in OnShowForceExitNotice.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ShowForceExitNotice", OnShowForceExitNotice);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Dictionary<string, object>>(this, "ShowHisElectPres", LoadHisElectPresWindow);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "RealTimeSendPresInfo", RealTimeSendPresInfo);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<List<WorkStation.UI.CyvaRiaHealth.CyvariaPres>>(this, "NoticeCyvariaPres", OnNoticeCyvariaPres);
        }
        /// <summary>
        /// Shows the main window if hidden and then always brings it forward. This also covers a
        /// window that is visible but behind others. Any failure, including a null winMain, is
        /// logged and swallowed.
        /// </summary>
        public void LoadMainWindow()
        {
            try
            {
                if (!winMain.IsVisible)
                {
                    winMain.Show();
                }
                // The handle from WindowInteropHelper is the native window handle. It exists once
                // the window has been shown, which the branch above ensures.
                WindowsApi.SetForegroundWindow(new WindowInteropHelper(winMain).Handle);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Chooses an exit path from the business state. An active consult asks first. Assigned but
        /// unaccepted work refuses to exit. A pending history review asks first. Otherwise the app
        /// exits directly. Every path that exits hides the main window, waits for pending local
        /// videos and then calls Exit.
        /// </summary>
        public void CloseMainWindow()
        {
            try
            {
                
                // Active consult: a declined prompt leaves everything untouched and the app keeps
                // running.
                if (busi.IsInBusiness())
                {
                    if (ShowChoice("咨询尚未结束，确定要结束此次咨询吗？"))
                    {
                        // Hiding first means the user sees only the modal WaitCloseWindow while
                        // videos finish. The open e-prescription window is closed too, because the
                        // consult is being abandoned.
                        winMain.Hide();
                        if (electPresWindow != null && electPresWindow.IsLoaded)
                        {
                            electPresWindow.Close();
                        }
                        // A positive LocalVideoCount, for example 2, starts the leave sequence. It
                        // clears the status flags, calls PharmacistToLeave and Heart(2), sets
                        // isWaitToClose so HandleNotHereCommand ignores idle prompts, and blocks
                        // in WaitCloseWindow, which is built with that count. With zero videos
                        // Exit runs at once.
                        if (busi.FileChecker.LocalVideoCount() > 0)
                        {
                            busi.statusdata.isPharLeave = true;
                            busi.statusdata.isInBusiness = false;
                            busi.statusdata.isAssign = false;
                            BusinessModule.ConsultSDK.PharmacistToLeave();
                            BusinessModule.WebService.APPMWebService.GetInstance().Heart(2);
                            busi.statusdata.isWaitToClose = true;
                            WorkStation.UI.Main.WaitCloseWindow wait = new WorkStation.UI.Main.WaitCloseWindow(busi.FileChecker.LocalVideoCount());
                            wait.ShowDialog();
                        }
                        Exit();
                    }
                }
                else
                {
                    // Work that is assigned but not accepted blocks exit entirely. A 1.5 second
                    // notice appears and the method returns with the window still visible.
                    if (busi.IsAssign())
                    {
                        ShowNotice("当前有业务未接收，不能退出", 1.5);
                        return;
                    }
                    // Pending history review: the same prompt-and-leave sequence as an active
                    // consult, but without closing the e-prescription window.
                    if (busi.IsInHisBusiness())
                    {
                        if (ShowChoice("历史审方业务尚未结束，确定要结束此次审方业务吗？"))
                        {
                            winMain.Hide();
                            if (busi.FileChecker.LocalVideoCount() > 0)
                            {
                                busi.statusdata.isPharLeave = true;
                                busi.statusdata.IsInBusiness = false;
                                busi.statusdata.isAssign = false;
                                BusinessModule.ConsultSDK.PharmacistToLeave();
                                BusinessModule.WebService.APPMWebService.GetInstance().Heart(2);
                                busi.statusdata.isWaitToClose = true;
                                WorkStation.UI.Main.WaitCloseWindow wait = new WorkStation.UI.Main.WaitCloseWindow(busi.FileChecker.LocalVideoCount());
                                wait.ShowDialog();
                            }
                            Exit();
                        }
                        // Reached both after Exit and after a declined prompt. In the declined
                        // case nothing was hidden or stopped.
                        return;
                    }
                    // No business, no assignment and no history review: exit without asking, still
                    // waiting for pending videos.
                    winMain.Hide();
                    if (busi.FileChecker.LocalVideoCount() > 0)
                    {
                        busi.statusdata.isPharLeave = true;
                        busi.statusdata.IsInBusiness = false;
                        busi.statusdata.isAssign = false;
                        BusinessModule.ConsultSDK.PharmacistToLeave();
                        BusinessModule.WebService.APPMWebService.GetInstance().Heart(2);
                        busi.statusdata.isWaitToClose = true;
                        WorkStation.UI.Main.WaitCloseWindow wait = new WorkStation.UI.Main.WaitCloseWindow(busi.FileChecker.LocalVideoCount());
                        wait.ShowDialog();
                    }
                    Exit();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the checks above still hides the window, runs the same video
                // wait and calls Exit. A failure during the status queries therefore shuts the app
                // down anyway.
                UILog.GetLog().WriteLog(ex.ToString());
                winMain.Hide();
                if (busi.FileChecker.LocalVideoCount() > 0)
                {
                    busi.statusdata.isPharLeave = true;
                    busi.statusdata.IsInBusiness = false;
                    busi.statusdata.isAssign = false;
                    BusinessModule.ConsultSDK.PharmacistToLeave();
                    BusinessModule.WebService.APPMWebService.GetInstance().Heart(2);
                    busi.statusdata.isWaitToClose = true;
                    WorkStation.UI.Main.WaitCloseWindow wait = new WorkStation.UI.Main.WaitCloseWindow(busi.FileChecker.LocalVideoCount());
                    wait.ShowDialog();
                }
                Exit();
            }
        }
        /// <summary>
        /// The login window must be registered before Init or Login results arrive.
        /// HandleInitResult and HandleLoginResult call it directly, and a null reference there is
        /// only logged.
        /// </summary>
        public void SetLoginWindow(ref WorkStation.UI.Login login)
        {
            // The ref parameter only hands over the current reference. If the caller later assigns
            // a different Login to its variable, winLogin keeps the old one until SetLoginWindow
            // is called again.
            winLogin = login;
        }
        /// <summary>
        /// Owner is chosen only when a new window is built, falling back to winMain. A reused
        /// window keeps its first owner. SetBusiId runs after Show on every call, so an already
        /// open window is switched to the new business and its token, app key and flag id.
        /// </summary>
        public void LoadDrugWindow(long busiId, string tokenId, string appKey, string flegId, Window owner = null)
        {
            try
            {
                if (drugWindow == null || !drugWindow.IsLoaded)
                {
                    drugWindow = new WorkStation.UI.DrugSearch.DrugCheck();
                    drugWindow.Owner = owner == null ? winMain : owner;
                }
                if (!drugWindow.IsVisible)
                {
                    drugWindow.Show();
                }
                drugWindow.SetBusiId(busiId, tokenId, appKey, flegId);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Unlike the other detail windows, Owner is assigned on every call without a winMain
        /// fallback. Passing no owner therefore clears any previous owner.
        /// </summary>
        public void LoadDrugDtailWindow(long drugId, Window owner = null)
        {
            try
            {
                if (drugDtailWindow == null || !drugDtailWindow.IsLoaded)
                {
                    drugDtailWindow = new WorkStation.UI.DrugSearch.DrugHtmlInfo();
                }
                drugDtailWindow.Owner = owner;
                if (!drugDtailWindow.IsVisible)
                {
                    drugDtailWindow.Show();
                }
                // On every call the id is stored first and ShowDrugInfo runs after it. A reused
                // window keeps the old drug until this pair runs.
                drugDtailWindow.SetDrugId(drugId);
                drugDtailWindow.ShowDrugInfo();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Hide, rather than Close, keeps the window loaded. LoadDrugDtailWindow then reuses the
        /// same instance and its state.
        /// </summary>
        public void HideDrugDtailWindow()
        {
            try
            {
                if (drugDtailWindow != null && drugDtailWindow.IsLoaded)
                {
                    drugDtailWindow.Hide();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Owner is refreshed on every call, with winMain as the fallback, and the url is passed to
        /// ShowPartnerInfo after Show each time.
        /// </summary>
        public void LoadPartnerDtailWindow(String url, Window owner = null)
        {
            try
            {
                if (partnerDtailWindow == null || !partnerDtailWindow.IsLoaded)
                {
                    partnerDtailWindow = new WorkStation.UI.DrugPartner.PartnerHtmlInfo();
                }
                partnerDtailWindow.Owner = owner == null ? winMain : owner;
                if (!partnerDtailWindow.IsVisible)
                {
                    partnerDtailWindow.Show();
                }
                partnerDtailWindow.ShowPartnerInfo(url);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Same reuse pattern as the partner window: owner reassigned on every call, and the report
        /// passed to ShowReportInfo after Show.
        /// </summary>
        public void LoadDYReportWindow(RALTEVEX.Domain.WebService.DYReport report, Window owner = null)
        {
            try
            {
                if (reportWindow == null || !reportWindow.IsLoaded)
                {
                    reportWindow = new WorkStation.UI.DYReport.ReportWindow();
                }
                reportWindow.Owner = owner == null ? winMain : owner;
                if (!reportWindow.IsVisible)
                {
                    reportWindow.Show();
                }
                reportWindow.ShowReportInfo(report);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Hides without closing, so the instance survives for the next LoadPartnerDtailWindow.
        /// HandleNewTaskCommand hides it the same way.
        /// </summary>
        public void HidePartnerDtailWindow()
        {
            try
            {
                if (partnerDtailWindow != null && partnerDtailWindow.IsLoaded)
                {
                    partnerDtailWindow.Hide();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        
        /// <summary>
        /// Opens the mission dialog only when none is loaded, then blocks in ShowDialog until it
        /// closes. The field stays set and loaded during the dialog, so a nested call does nothing.
        /// After it closes the field is nulled, so the next task always gets a new window.
        /// </summary>
        public void LoadMissionWindow()
        {
            try
            {
                if (misson == null || !misson.IsLoaded)
                {
                    misson = new WorkStation.UI.Chat.Mission();
                    misson.ShowDialog();
                    misson = null;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Optional parameters default to empty strings and zeros, and they are passed straight to
        /// SetSympton, SetUser and SetAdvice. A reused window therefore has every field
        /// overwritten, even with blanks.
        /// </summary>
        public void LoadSymptonWindow(long busiId, int busiType, object sender = null, string keyword = "", string content = "", string advice = "",
            string userName = "", string userSex = "", int monthAge = 0, double weight = 0.0, string phone ="", int isOwner =0)
        {
            try
            {
                if (symptonWindow == null || !symptonWindow.IsLoaded)
                {
                    symptonWindow = new WorkStation.UI.Sympton.SymptonRecord();
                }
                // Business parameters are set before positioning and showing, so the window never
                // appears with the previous business's id.
                symptonWindow.SetBusiParam(busiId, busiType, sender);
                // Centres on winMain's bounds rather than the work area, using the window's
                // current Width and Height.
                MoveWindowToCenter(symptonWindow, winMain);
                symptonWindow.SetSympton(keyword, content);
                symptonWindow.SetUser(userName, userSex, monthAge, weight, phone,isOwner);
                symptonWindow.SetAdvice(advice);
                if (!symptonWindow.IsVisible)
                {
                    symptonWindow.Show();
                }
                // Brought forward even when already visible, so a window hidden behind others
                // returns to the front.
                WindowsApi.SetForegroundWindow(new WindowInteropHelper(symptonWindow).Handle);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// CenterScreen is set only on a new window. Prepare runs after Show on every call,
        /// including reuse. HandleElecPres relies on this method leaving electPresWindow assigned
        /// before it calls ShowElectPres.
        /// </summary>
        public void LoadElectPresWindow()
        {
            try
            {
                if (electPresWindow == null || !electPresWindow.IsLoaded)
                {
                    electPresWindow = new WorkStation.UI.ElectPres.ElectPresWindow();
                    electPresWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                if (!electPresWindow.IsVisible)
                {
                    electPresWindow.Show();
                }
                WindowsApi.SetForegroundWindow(new WindowInteropHelper(electPresWindow).Handle);
                electPresWindow.Prepare();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Asks ViewIocFactory for the window on every call and writes each step to CommandLog. A
        /// null from the factory shows nothing. The window is centred on screen and brought forward
        /// even when already visible.
        /// </summary>
        public void LoadPicturePresWindow()
        {
            try
            {
                CommandLog.GetLog().WriteLog("LoadPicturePresWindow start");
                picturePresWindow = ViewIocFactory.GetInstance("PicturePresWindow") as PicturePresWindow;
                CommandLog.GetLog().WriteLog(string.Format("LoadPicturePresWindow picturePresWindow == null {0}", picturePresWindow == null));
                if (picturePresWindow != null)
                {
                    picturePresWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    CommandLog.GetLog().WriteLog(string.Format("LoadPicturePresWindow picturePresWindow.IsVisible == {0}", picturePresWindow.IsVisible));
                    if (!picturePresWindow.IsVisible)
                    {
                        CommandLog.GetLog().WriteLog(string.Format("LoadPicturePresWindow picturePresWindow.Show()"));
                        picturePresWindow.Show();
                    }
                    CommandLog.GetLog().WriteLog(string.Format("LoadPicturePresWindow picturePresWindow.SetForegroundWindow"));
                    WindowsApi.SetForegroundWindow(new WindowInteropHelper(picturePresWindow).Handle);
                }
            }
            catch (Exception ex)
            {
                CommandLog.GetLog().WriteLog(string.Format("LoadPicturePresWindow catch exception {0}", ex));
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Resolves a window from the factory on every call and sets winMain as its owner. It calls
        /// Show even if the window is already visible, then loads BusinessDmn.Instance.presUrl into
        /// it. A null from the factory leaves nothing shown.
        /// </summary>
        public void LoadOutPresWindow()
        {
            try
            {
                CommandLog.GetLog().WriteLog("LoadOutPresWindow start");
                var outPresWindow = ViewIocFactory.GetInstance("OutPresWindow") as OutPresWindow;
                CommandLog.GetLog().WriteLog(string.Format("LoadOutPresWindow outPresWindow == null {0}", outPresWindow == null));
                if (outPresWindow != null)
                {
                    outPresWindow.Owner = winMain;
                    CommandLog.GetLog().WriteLog(string.Format("LoadPicturePresWindow picturePresWindow.Show()"));
                    outPresWindow.Show();
                    outPresWindow.ShowOutPres(RALTEVEX.Domain.BusinessDmn.Instance.presUrl);
                }
            }
            catch (Exception ex)
            {
                CommandLog.GetLog().WriteLog(string.Format("LoadOutPresWindow catch exception {0}", ex));
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Messenger handler for "RealTimeSendPresInfo". The payload is ignored, and the call runs
        /// on the sender's thread.
        /// </summary>
        public void RealTimeSendPresInfo(object obj)
        {
            busi.RealTimeSendPresInfo();
        }

        /// <summary>
        /// Invoke is synchronous, so the Messenger sender waits until the window is shown and
        /// filled. Errors here go to PelveNo's log rather than UILog.
        /// </summary>
        public void LoadHisElectPresWindow(Dictionary<string, object> paras)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (hisElectPresWindow == null || !hisElectPresWindow.IsLoaded)
                    {
                        hisElectPresWindow = new WorkStation.UI.ElectPres.HisElectPresWindow();
                        hisElectPresWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    }
                    // Hides the drug detail window and resets and hides the drug search window, so
                    // windows from a live business do not sit over the history prescription.
                    ClearOtherWnd();
                    if (!hisElectPresWindow.IsVisible)
                    {
                        hisElectPresWindow.Show();
                    }
                    WindowsApi.SetForegroundWindow(new WindowInteropHelper(hisElectPresWindow).Handle);
                    hisElectPresWindow.ShowElectPres(paras);
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog(ex.ToString());
                }


            });

        }
        /// <summary>
        /// Hides the drug detail window and resets and hides the drug search window, without
        /// closing either, so both can be reused. Also called by ShowUnadoptReason before its
        /// dialog opens.
        /// </summary>
        private void ClearOtherWnd()
        {
            if (drugDtailWindow != null && drugDtailWindow.IsLoaded)
            {
                drugDtailWindow.Hide();
            }
            if (drugWindow != null && drugWindow.IsLoaded)
            {
                drugWindow.Reset();
                drugWindow.Hide();
            }
        }
        /// <summary>
        /// With an owner the window is centred on the owner's outer bounds, otherwise on
        /// SystemParameters.WorkArea. Width and Height must already be numeric. The window is only
        /// positioned, never shown.
        /// </summary>
        public void MoveWindowToCenter(Window wnd, Window owner = null)
        {
            try
            {
                if (owner != null)
                {
                    // Example: owner Top 100, Height 800 and window Height 400 give Top = 100 +
                    // (800 - 400) / 2 = 300. A window taller than its owner gets a Top above the
                    // owner's.
                    wnd.Top = owner.Top + (owner.Height - wnd.Height) / 2;
                    wnd.Left = owner.Left + (owner.Width - wnd.Width) / 2;
                }
                else
                {
                    // Example: a work area at Top 0, Height 1040 and a window Height 600 give Top
                    // = 0 + 440 / 2 = 220.
                    wnd.Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - wnd.Height) / 2;
                    wnd.Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - wnd.Width) / 2;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        
        /// <summary>
        /// Runs the evaluation dialog modally and returns its flag. forcesave is copied from the
        /// window after it closes. If an evaluation window is already loaded, it returns false at
        /// once and leaves forcesave as the caller passed it. Errors also return false.
        /// </summary>
        public bool LoadEvalWindow(long busiId,int busiType, string userFlag, ref bool forcesave, Window owner = null)
        {
            try
            {
                if (evalWindow == null || !evalWindow.IsLoaded)
                {
                    evalWindow = new WorkStation.UI.Evaluation.EvaluationWindow();
                    evalWindow.Owner = owner == null ? winMain : owner;
                    evalWindow.SetBusiParam(busiId, busiType, userFlag);
                    evalWindow.ShowDialog();
                    forcesave = evalWindow.forcesave;
                    return evalWindow.flag;
                }
                return false;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Modeless variant that also reuses an open window. The handler is added to SubmmitedEvent
        /// on every call, so each caller's handler is subscribed, and SetBusiParam replaces the
        /// parameters of the window already on screen.
        /// </summary>
        public void LoadEvalWindowEx(long busiId, int busiType, string userFlag, Action<string> handler, Window owner = null)
        {
            try
            {
                if (evalWindow == null || !evalWindow.IsLoaded)
                {
                    evalWindow = new WorkStation.UI.Evaluation.EvaluationWindow();
                    evalWindow.Owner = owner == null ? winMain : owner;
                }
                evalWindow.SubmmitedEvent += handler;
                evalWindow.SetBusiParam(busiId, busiType, userFlag);
                evalWindow.Show();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Closes any loaded reason window, then opens a new one modally. reason is written only
        /// when Flag is true. The field is nulled afterwards, so HandleEndBusinessResult finds
        /// nothing to close once this returns.
        /// </summary>
        public void ShowUnadoptReason_old(ref bool flag, ref string reason)
        {
            try
            {
                if (unadoptReason != null && unadoptReason.IsLoaded)
                {
                    unadoptReason.Close();
                }
                unadoptReason = new WorkStation.UI.Chat.UnAdoptReason();
                unadoptReason.ShowDialog();
                flag = unadoptReason.Flag;
                if (flag)
                {
                    reason = unadoptReason.Reason;
                }
                unadoptReason = null;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Closes any open reason window and clears the drug windows before showing a new one
        /// modally. reason is written only when the dialog result is true.
        /// </summary>
        public void ShowUnadoptReason(ref bool flag, ref string reason,UIElement owner)
        {
            try
            {
                if (unadoptReason2 != null && unadoptReason2.IsLoaded)
                {
                    unadoptReason2.Close();
                }
                ClearOtherWnd();
                unadoptReason2 = new PrescriptionNoPassReasonWindow();
                // DialogResult is a nullable bool. If the window closes without setting it, .Value
                // throws; the exception is logged and flag and reason keep the caller's values.
                flag = unadoptReason2.ShowDialog().Value;
                if (flag)
                {
                    reason = unadoptReason2.reason;
                }
                unadoptReason2 = null;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Reuses a loaded window or builds a new one, runs it modally and copies Flag out. Any
        /// exception forces flag to false, so the caller reads a failure rather than a stale value.
        /// </summary>
        public void ShowFingerAuth(ref bool flag)
        {
            try
            {
                if (fingerAuth == null || !fingerAuth.IsLoaded)
                {
                    fingerAuth = new FingerAuthWindow();
                }
                fingerAuth.ShowDialog();
                flag = fingerAuth.Flag;
            }
            catch (Exception ex)
            {
                flag = false;
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Closing a loaded window ends the ShowDialog inside ShowFingerAuth, which then reads
        /// Flag. HandleEndBusinessResult also closes it when an e-prescription review ends with a
        /// code other than 1.
        /// </summary>
        public void CloseFingerAuth( )
        {
            try
            {
                if (fingerAuth != null && fingerAuth.IsLoaded)
                {
                    fingerAuth.Close();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }


        /// <summary>
        /// tilte is used only when a new window is built. A loaded window keeps its original title.
        /// An exception forces flag to false.
        /// </summary>
        public void ShowFaceReCompare(ref bool flag, string tilte = "")
        {
            try
            {
                if (faceVeryfyWindow == null || !faceVeryfyWindow.IsLoaded)
                {
                    faceVeryfyWindow = new FaceVeryfyWindow(tilte);
                }
                faceVeryfyWindow.ShowDialog();
                flag = faceVeryfyWindow.flag;
            }
            catch (Exception ex)
            {
                flag = false;
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Unlike ShowFingerAuth and ShowFaceReCompare, an exception leaves flag unchanged instead
        /// of forcing false.
        /// </summary>
        public void ShowTrainingNotice(ref bool flag)
        {
            try
            {
                if (trainingNotice == null || !trainingNotice.IsLoaded)
                {
                    trainingNotice = new WorkStation.UI.Main.TrainingNotice();
                }
                trainingNotice.ShowDialog();
                flag = trainingNotice.Flag;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Modal tag editor built with the current tags. newTagInfo is written only on a positive
        /// Flag, and the return value is that Flag. An already loaded editor gives false without
        /// touching newTagInfo.
        /// </summary>
        public bool LoadUserTagWindow(long userId,string tagInfo,ref string newTagInfo)
        {
            try
            {
                if (userSign == null || !userSign.IsLoaded)
                {
                    userSign = new WorkStation.UI.User.UserSign(userId,tagInfo);
                    userSign.ShowDialog();
                    if (userSign.Flag)
                    {
                        newTagInfo = userSign.SignText;
                    }
                    return userSign.Flag;
                }
                return false;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// The callback replaces SymptonSelectedEvent rather than adding to it. The dialog runs
        /// modally and its Flag is returned. An already loaded selector gives false and the
        /// callback is not attached.
        /// </summary>
        public bool LoadSymptonSelectWindow(EventHandler<DiagnosisItemSelectArgs> callback)
        {
            try
            {
                if (symtonSelect == null || !symtonSelect.IsLoaded)
                {
                    symtonSelect = new WorkStation.UI.Sympton.SymptonSelect();
                    symtonSelect.SymptonSelectedEvent = callback;
                    symtonSelect.ShowDialog();
                    return symtonSelect.Flag;
                }
                return false;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Routes on the string busiType. "7" opens CheckInfoWindow for dataId. "11" opens
        /// PresPreviewWindow with dataId and dataCode. Any other value opens BusinessDetail with
        /// busiType, dataId and account. Each is modal and skipped while an instance is loaded. For
        /// example, "11" never reaches BusinessDetail.
        /// </summary>
        public void LoadBusiDetailWindow(string busiType,long dataId,string dataCode,string account)
        {
            try
            {
                if (busiType == "7")
                {
                    if (checkWindow == null || !checkWindow.IsLoaded)
                    {
                        checkWindow = new WorkStation.UI.Chat.CheckInfoWindow(dataId);
                        checkWindow.ShowDialog();
                    }
                    return;
                }
                if(busiType == "11")
                {
                    if(presPrview == null || !presPrview.IsLoaded)
                    {
                        presPrview = new WorkStation.UI.DrugSearch.PresPreviewWindow(dataId,dataCode,null);
                        presPrview.ShowDialog();
                    }
                    return;
                }
                if (busiDetailWindow == null || !busiDetailWindow.IsLoaded)
                {
                    busiDetailWindow = new WorkStation.UI.User.BusinessDetail(busiType, dataId, account);
                    busiDetailWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Opens an empty assessment in mode 0. The callback is attached only when a new window is
        /// built, which is always the case when the body runs.
        /// </summary>
        public void LoadHealthAssessWindow(PhoneUser userInfo,EventHandler callback)
        {
            try
            {
                if (healthAssess == null || !healthAssess.IsLoaded)
                {
                    healthAssess = new WorkStation.UI.User.HealthAssess(userInfo, 0);
                    healthAssess.SubmmitedEvent += callback;
                    healthAssess.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Modal doctor-advice form. The callback is attached only when a new form opens; while one
        /// is loaded the call does nothing.
        /// </summary>
        public void LoadDoctoAdviceWindow(PhoneUser userInfo, EventHandler callback)
        {
            try
            {
                if (doctorAdvice == null || !doctorAdvice.IsLoaded)
                {
                    doctorAdvice = new WorkStation.UI.User.DoctorAdvice(userInfo);
                    doctorAdvice.SubmmitedEvent += callback;
                    doctorAdvice.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Same pattern for the recommendation form: the callback is attached only to a newly built
        /// window.
        /// </summary>
        public void LoadDoctoRecommandWindow(PhoneUser userInfo, EventHandler callback)
        {
            try
            {
                if (doctorRec == null || !doctorRec.IsLoaded)
                {
                    doctorRec = new WorkStation.UI.User.DoctorRecommand(userInfo);
                    doctorRec.SubmmitedEvent += callback;
                    doctorRec.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Modal health plan for the user. The WebUploadHealthPlan result reaches it as the sender
        /// and is unboxed as a long.
        /// </summary>
        public void LoadHealthPlanWindow(PhoneUser userInfo)
        {
            try
            {
                if (healthPlan == null || !healthPlan.IsLoaded)
                {
                    healthPlan = new WorkStation.UI.User.HealthPlan(userInfo);
                    healthPlan.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// A contractId of 0 blocks the window with a 1.5 second notice before anything is built,
        /// so the callback is never attached in that case.
        /// </summary>
        public void LoadHomeServiceWindow(PhoneUser userInfo, EventHandler callback)
        {
            try
            {
                if (homeServ == null || !homeServ.IsLoaded)
                {
                    if (userInfo.contractId == 0)
                    {
                        ShowNotice("医生不服务该套餐", 1.5);
                        return;
                    }
                    homeServ = new WorkStation.UI.User.HomeServiceWindow(userInfo);
                    homeServ.SubmmitedEvent += callback;
                    homeServ.ShowDialog();
                }
            }
            catch (Exception ex)
            { 
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Edit path for an existing visit. Unlike the overload above it does not check contractId,
        /// and it wires EditedEvent instead of SubmmitedEvent.
        /// </summary>
        public void LoadHomeServiceWindow(PhoneUser userInfo,DoctorVisit visit,EventHandler<VisitEvent> callback)
        {
            try
            {
                if (homeServ == null || !homeServ.IsLoaded)
                {
                    homeServ = new WorkStation.UI.User.HomeServiceWindow(userInfo);
                    homeServ.SetDoctorVisitInfo(visit);
                    homeServ.EditedEvent += callback;
                    homeServ.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// The out parameter must be assigned on every path, so it is null when a plan window is
        /// already loaded or an exception occurs. In both cases the method returns false.
        /// </summary>
        public bool LoadPlanTaskWindow(out JSTaskInfo taskInfo)
        {
            try
            {
                if (planTask == null || !planTask.IsLoaded)
                {
                    planTask = new WorkStation.UI.User.PlanTask();
                    planTask.ShowDialog();
                    taskInfo = planTask.TaskInfo;
                    return planTask.Flag;
                }
                taskInfo = null;
                return false;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                taskInfo = null;
                return false;
            }
        }
        /// <summary>
        /// Routing example: asmtType 1 or indexColor 0 opens DoctorAdvice preloaded with the
        /// assessment. Anything else, such as asmtType 2 with indexColor 3, opens HealthAssess in
        /// mode 1 with SetHealthAssessInfo.
        /// </summary>
        public void LoadHealthAssessWindow(PhoneUser userInfo, JSHealthAssess assess)
        {
            try
            {
                if(assess.asmtType ==1 || assess.indexColor == 0)
                {
                    if (doctorAdvice == null || !doctorAdvice.IsLoaded)
                    {
                        doctorAdvice = new WorkStation.UI.User.DoctorAdvice(userInfo);
                        doctorAdvice.SetHealthAssess(assess);
                        doctorAdvice.ShowDialog();
                    }
                }
                else
                {
                    if (healthAssess == null || !healthAssess.IsLoaded)
                    {
                        healthAssess = new WorkStation.UI.User.HealthAssess(userInfo, 1);
                        healthAssess.SetHealthAssessInfo(assess);
                        healthAssess.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Shows an existing recommendation in a new modal form; skipped while a form is loaded.
        /// </summary>
        public void LoadDoctoRecommandWindow(PhoneUser userInfo, JSDoctorRecommand recommand)
        {
            try
            {
                if (doctorRec == null || !doctorRec.IsLoaded)
                {
                    doctorRec = new WorkStation.UI.User.DoctorRecommand(userInfo);
                    doctorRec.SetRecommandInfo(recommand);
                    doctorRec.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Reuses one viewer. Owner (defaulting to winMain) and Topmost are reassigned on every
        /// call, then the image is shown.
        /// </summary>
        public void LoadImageViewWindow(string imgUri,bool bTopmost = false,Window owner =null)
        {
            try
            {
                if (imageViewWindow == null || !imageViewWindow.IsLoaded)
                {
                    imageViewWindow = new WorkStation.UI.Common.ImageViewWindow();
                }
                imageViewWindow.Owner = owner == null ? winMain : owner;
                imageViewWindow.Topmost = bTopmost;
                imageViewWindow.Show();
                imageViewWindow.ShowImage(imgUri);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Acts only when no viewer is loaded; a second call while one is open does nothing. The
        /// list is handed over before the owner is set. Topmost is copied from the owner so the
        /// viewer stays above an owner that is itself topmost.
        /// </summary>
        public void LoadImageViewWindow(List<string> imgList,Window window = null)
        {
            try
            {
                if (imageViewWindow == null || !imageViewWindow.IsLoaded)
                {
                    imageViewWindow = new WorkStation.UI.Common.ImageViewWindow();
                    imageViewWindow.ShowImageList(imgList);
                    imageViewWindow.Owner = window == null ? winMain : window;
                    imageViewWindow.Topmost = imageViewWindow.Owner.Topmost;
                    imageViewWindow.Show();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Owner is fixed when the window is built. ShowCaseInfo and the foreground call run on
        /// every call, so an open window is refilled with the new case and callback.
        /// </summary>
        public void LoadCaseDetailWindow(UserCaseVo userCase,Action<int> confirmCallback, Window owner = null)
        {
            try
            {
                if (userCaseWindow == null || !userCaseWindow.IsLoaded)
                {
                    userCaseWindow = new WorkStation.UI.User.UserCaseWindow();
                    userCaseWindow.Owner = owner == null ? winMain : owner;
                }
                userCaseWindow.Show();
                userCaseWindow.ShowCaseInfo(userCase, confirmCallback);
                WindowsApi.SetForegroundWindow(new WindowInteropHelper(userCaseWindow).Handle);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Owner has no winMain fallback here. If a reply window is already open the call does
        /// nothing and both ref values stay as passed. The field is nulled after the modal closes.
        /// </summary>
        public void LoadINTReplyWindow(ref bool flag, ref string content,Window owner)
        {
            try
            {
                if (intReply == null || !intReply.IsLoaded)
                {
                    intReply = new WorkStation.UI.Consult.ReplyWindow();
                    intReply.Owner = owner;
                    intReply.ShowDialog();
                    flag = intReply.Flag;
                    content = intReply.Reply;
                    intReply = null;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// The existing evaluation and old reply are loaded before the modal opens. content takes
        /// the window's Reply even when flag comes back false.
        /// </summary>
        public void LoadReplyWindow(ref bool flag, ref string content,string oldContent,string eva, Window owner = null)
        {
            try
            {
                if (replyWindow == null || !replyWindow.IsLoaded)
                {
                    replyWindow = new WorkStation.UI.Consult.ReplyWindow();
                    replyWindow.Owner = owner == null ? this.WinMain : owner;
                    replyWindow.ShowReply(eva,oldContent);
                    replyWindow.ShowDialog();
                    flag = replyWindow.Flag;
                    content = replyWindow.Reply;
                    replyWindow = null;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Same flow as LoadReplyWindow: the old appeal text is shown first, and content is always
        /// overwritten after the dialog, whatever the flag.
        /// </summary>
        public void LoadAppealWindow(ref bool flag, ref string content, string oldContent, Window owner = null)
        {
            try
            {
                if (appealWindow == null || !appealWindow.IsLoaded)
                {
                    appealWindow = new WorkStation.UI.Consult.AppealWindow();
                    appealWindow.Owner = owner == null ? this.WinMain : owner;
                    appealWindow.ShowAppeal(oldContent);
                    appealWindow.ShowDialog();
                    flag = appealWindow.Flag;
                    content = appealWindow.Appeal;
                    appealWindow = null;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Title and maxLen are fixed when the window is built. Since the field is nulled after
        /// each use, every call that runs builds a new window. content is overwritten even on
        /// cancel.
        /// </summary>
        public void LoadInputWindow(ref bool flag,string title, ref string content, int maxLen, Window owner = null)
        {
            try
            {
                if (inputWindow == null || !inputWindow.IsLoaded)
                {
                    inputWindow = new WorkStation.UI.Common.InputWindow(title,maxLen);
                    inputWindow.Owner = owner == null ? winMain : owner;
                    inputWindow.ShowDialog();
                    flag = inputWindow.Flag;
                    content = inputWindow.InputString;
                    inputWindow = null;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// addUser is shared with LoadEditUserWindow, so only one add or edit window can be open. A
        /// call while one is loaded does nothing, and its callback is not attached.
        /// </summary>
        public void LoadAddUserWindow(EventHandler callback)
        {
            try
            {
                if (addUser == null || !addUser.IsLoaded)
                {
                    addUser = new WorkStation.User.AddUser(null);
                    addUser.AddSuccessEvent += callback;
                    addUser.Show();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Built with the user to edit. The EditSuccessEvent callback is attached only to this new
        /// window.
        /// </summary>
        public void LoadEditUserWindow(PhoneUser user, EventHandler<CommonEvent> callback)
        {
            try
            {
                if (addUser == null || !addUser.IsLoaded)
                {
                    addUser = new WorkStation.User.AddUser(user);
                    addUser.EditSuccessEvent += callback;
                    addUser.Show();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Modeless group-message window. Results of the WebGetSignUserInfo and SendGroupMessage
        /// types return to it as the sender.
        /// </summary>
        public void LoadGroupMessageWindow(string contractCode,int userCount)
        {
            try
            {
                if (groupMessage == null || !groupMessage.IsLoaded)
                {
                    groupMessage = new WorkStation.UI.SignUser.GroupMessage(contractCode,userCount);
                    groupMessage.Show();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Reused while loaded. ItemSelectedAction is replaced on every call, so only the latest
        /// caller's action runs.
        /// </summary>
        public void LoadDailyMessageWindow(Action<DailyMessageVo> action)
        {
            try
            {
                if (dailyMessage == null || !dailyMessage.IsLoaded)
                {
                    dailyMessage = new WorkStation.UI.INTConsult.DailyMessageWindow();
                }
                dailyMessage.ItemSelectedAction = action;
                dailyMessage.Show();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// DrugSelectedEvent is set only when the window is built. A reused window keeps the first
        /// caller's action. SetInitId runs after Show on every call with the new ids and templates.
        /// </summary>
        public  void LoadQuickPresWindow(long storeId,long initId, List<PresTemplateVo> preses, Action<string, List<DBDrugInfo>> action)
        {
            try
            {
                if (quickpresWindow == null || !quickpresWindow.IsLoaded)
                {
                    quickpresWindow = new WorkStation.UI.Sympton.QuickPres();
                    quickpresWindow.DrugSelectedEvent = action;
                }
                quickpresWindow.Show();
                quickpresWindow.SetInitId(initId, storeId, preses);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        #region 公共消息
        /// <summary>
        /// Messenger handler. It queues ShowManuualCloseNotice, which queues its own work again, so
        /// the window appears two dispatcher passes later.
        /// </summary>
        public void OnShowManuualCloseNotice(string notice)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowManuualCloseNotice(notice);
            }));
        }

        /// <summary>
        /// Only sets the text on the ConfirmationErrPromptWindow singleton. No callback is
        /// attached, unlike the force-exit notice.
        /// </summary>
        public void OnShowNewManuualCloseNotice(string notice)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                RALTEVEX.ChatUI.Views.ConfirmationErrPromptWindow.Instance.SetPromptText(notice);
            }));
        }

        /// <summary>
        /// Used for forced exits such as a duplicate login. A confirmed prompt ends the app. A
        /// declined one leaves it running.
        /// </summary>
        public void OnShowForceExitNotice(string notice)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                RALTEVEX.ChatUI.Views.ConfirmationErrPromptWindow.Instance.SetPromptText(notice);
                // The callback is added each time a notice arrives, so two notices leave two
                // subscriptions and a single confirmation runs Exit from each.
                RALTEVEX.ChatUI.Views.ConfirmationErrPromptWindow.Instance.EndCallBack += new Action<bool>((bool result) =>
                {
                    if (result)
                    {
                        // Exit runs on a thread-pool thread, so the prompt's callback returns at
                        // once and the shutdown sequence runs off the dispatcher.
                        ThreadPool.QueueUserWorkItem((obj) =>
                        {
                            Exit();
                        });
                    }

                });
            }));
        }
        /// <summary>
        /// Shown only when the shared message field holds no loaded window. If a choice or exit
        /// prompt is open, the notice is dropped. isModule chooses a modal dialog; otherwise the
        /// window is made topmost and shown modeless.
        /// </summary>
        public void ShowManuualCloseNotice(string notice,bool isModule = false)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (message == null || !message.IsLoaded)
                {
                    message = new WorkStation.UI.Message(notice, MessageType.Notice, false);
                    if (isModule)
                    {
                        message.ShowDialog();
                    }
                    else
                    {
                        message.Topmost = true;
                        message.Show();
                    }
                    
                }
            }));
        }

        
        /// <summary>
        /// Always replaces the previous countdown. The old one is closed, and a new one is built
        /// with the owner, the config keys used for its position, the total seconds and the logo,
        /// then shown.
        /// </summary>
        public void ShowBusinessCountDownWindow(int seconds,string logoUrl,string topConfigKey,string leftConfigKey, Window owner = null)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                countDownWindow?.Close();
                countDownWindow = new CountDownWindow();
                countDownWindow.Owner = owner;
                countDownWindow.LocationTopConfigKey = topConfigKey;
                countDownWindow.LocationLeftConfigKey = leftConfigKey;
                countDownWindow.TotalNumber = seconds;
                countDownWindow.Logo = logoUrl;
                countDownWindow.Show();

            }));
        }

        #endregion
        #region 美团带处方
        /// <summary>
        /// Builds the notice window once and keeps it for later lists. This handler runs on the
        /// Messenger sender's thread, so it must be sent from the thread that owns the window.
        /// </summary>
        public void OnNoticeCyvariaPres(List<WorkStation.UI.CyvaRiaHealth.CyvariaPres> list)
        {
            if (cyvariaPresNoticeWindow == null)
            {
                cyvariaPresNoticeWindow = new WorkStation.UI.CyvaRiaHealth.CyvariaPresNoticeWindow();
            }
            cyvariaPresNoticeWindow.ShowPresList(list);
        }
        #endregion
        /// <summary>
        /// Queues ShowError with its default 1.5 second duration.
        /// </summary>
        public void OnShowError(string errror)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowError(errror);
            }));
        }
        /// <summary>
        /// Example: {"Saved", 3} shows "Saved" for 3 seconds. A double, a missing element or a
        /// wrong type makes the cast throw, and the empty catch drops the message silently.
        /// </summary>
        public void ShowNoticeByTime(object[] paras)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    string msg = (string)paras[0];
                    int durr = (int)paras[1];
                    ShowNotice(msg, durr);
                }
                catch
                {

                }
            }));
            
        }
        /// <summary>
        /// Messenger notices stay for 2.5 seconds, longer than the 1.5 second default of
        /// ShowNotice.
        /// </summary>
        public void OnShowNotice(string notice)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowNotice(notice,2.5);
            }));
        }

        /// <summary>
        /// The first call constructs the shared fade window and shows it. Later calls pass the
        /// text, type and duration to ShowMessage on that instance, so a new notice replaces
        /// whatever is showing.
        /// </summary>
        public void ShowNotice(string notice,double duringTime = 1.5)
        {
            try
            {
                if (fadeMessage == null)
                {
                    fadeMessage = new WorkStation.UI.FadeMessage(notice, MessageType.Notice, duringTime);
                    fadeMessage.Show();
                }
                else
                {
                    fadeMessage.ShowMessage(notice, MessageType.Notice, duringTime);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Same shared window as ShowNotice, with MessageType.Warning.
        /// </summary>
        public void ShowWarning(string message, double duringTime = 1.5)
        {
            try
            {
                if (fadeMessage == null)
                {
                    fadeMessage = new WorkStation.UI.FadeMessage(message, MessageType.Warning, duringTime);
                    fadeMessage.Show();
                }
                else
                {
                    fadeMessage.ShowMessage(message, MessageType.Warning, duringTime);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Same shared window, with MessageType.Error.
        /// </summary>
        public void ShowError(string error, double duringTime = 1.5)
        {
            try
            {
                if (fadeMessage == null)
                {
                    fadeMessage = new WorkStation.UI.FadeMessage(error, MessageType.Error, duringTime);
                    fadeMessage.Show();
                }
                else
                {
                    fadeMessage.ShowMessage(error, MessageType.Error, duringTime);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Always opens a new modal prompt. Any loaded message, including a manual-close notice, is
        /// closed first. Returns the prompt's Flag, or false if anything throws.
        /// </summary>
        public bool ShowChoice(string msg)
        {
            try
            {
                if (message == null || !message.IsLoaded)
                {
                    message = new WorkStation.UI.Message(msg, MessageType.Notice,true);
                }
                else
                {
                    message.Close();
                    message = new WorkStation.UI.Message(msg, MessageType.Notice,true);
                }
                message.ShowDialog();
                return message.Flag;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Same close-then-replace rule, with MessageType.exit. It returns Sign, whose meaning is
        /// set by Message. It has no try block, so exceptions reach the caller. The field is nulled
        /// afterwards.
        /// </summary>
        public int ShowExit(string msg)
        {
            if (message == null || !message.IsLoaded)
            {
                message = new WorkStation.UI.Message(msg, MessageType.exit, false);
            }
            else
            {
                message.Close();
                message = new WorkStation.UI.Message(msg, MessageType.exit,false);
            }
            message.ShowDialog();
            int sign =message.Sign;
            message = null;
            return sign;
        }
        /// <summary>
        /// Modal payment confirmation in its own field. Returns Flag, or false on error.
        /// </summary>
        public bool ShowConfirmPay(string msg)
        {
            try
            {
                if (payMessage == null || !payMessage.IsLoaded)
                {
                    payMessage = new WorkStation.UI.Message(msg, MessageType.ConfirmPay, true);
                }
                else
                {
                    payMessage.Close();
                    payMessage = new WorkStation.UI.Message(msg, MessageType.ConfirmPay, true);
                }
                payMessage.ShowDialog();
                return payMessage.Flag;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Closes the mission dialog and cancels the chat task before the leave dialog opens, so no
        /// half-started business stays on screen. leaveMessage stays set after it returns, which
        /// HandleBack's non-DoctorInfo branch depends on.
        /// </summary>
        public bool ShowLeave(string message)
        {
            try
            {
                if(misson != null && misson.IsLoaded)
                {
                    misson.Close();
                }
                if(chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.CancelTask();
                }
                if (leaveMessage == null || !leaveMessage.IsLoaded)
                {
                    leaveMessage = new WorkStation.UI.LeaveMessage(message);
                }
                else
                {
                    leaveMessage.Close();
                    leaveMessage = new WorkStation.UI.LeaveMessage(message);
                }
                leaveMessage.ShowDialog();
                return leaveMessage.Flag;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Pause prompt of MessageType.Leave, built in the shared message field with the same
        /// close-then-replace rule; it returns Flag.
        /// </summary>
        public bool ShowPause(string puaseMessage)
        {
            try
            {
                if (message == null || !message.IsLoaded)
                {
                    message = new WorkStation.UI.Message(puaseMessage, MessageType.Leave, false);
                }
                else
                {
                    message.Close();
                    message = new WorkStation.UI.Message(puaseMessage, MessageType.Leave, false);
                }
                message.ShowDialog();
                return message.Flag;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reuses a loaded notice, showing it before passing in the text, button caption and case
        /// item.
        /// </summary>
        public void ShowUserCaseNotice(string msgStr,WorkStation.UI.User.UserCaseItem caseItem,string buttonString)
        {
            try
            {
                if(caseMessage == null || !caseMessage.IsLoaded)
                {
                    caseMessage = new WorkStation.UI.User.UserCaseNotice();
                }
                caseMessage.Show();
                caseMessage.ShowMessage(msgStr, buttonString,caseItem);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Status 0 shows the waiting window, rebuilding it if it was closed. Any other status only
        /// updates a window that is already loaded. For example, status 2 with no open window does
        /// nothing.
        /// </summary>
        public void ShowRtcOperateNotice(int rtcStatus)
        {
            try
            {
                if (rtcStatus == 0)
                {
                    if (waitRtcMessage == null || !waitRtcMessage.IsLoaded)
                    {
                        waitRtcMessage = new WorkStation.UI.Chat.WaitRtcOperateWindow();
                    }
                    waitRtcMessage.Show();
                    waitRtcMessage.ShowRtcStatus(rtcStatus);
                }
                else
                {
                    if(waitRtcMessage != null && waitRtcMessage.IsLoaded)
                        waitRtcMessage.ShowRtcStatus(rtcStatus);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Ordered shutdown. Talk is stopped, StopWork unsubscribes and uninitialises, the helper
        /// processes are killed, then logout and SetAppClosed run. The inner finally always ends
        /// with ProcessDeal.KillProcess("ServiceTerminal"), even when the logout throws.
        /// </summary>
        public void Exit()
        {
            try
            {
                PelveNo.Instance.WriteLog("Controler Exit StopTalk 开始执行");
                // Only when a talk is active. Either of the two BusinessDmn kinds stops with code
                // 2, every other business with 1.
                if (busi.IsTalk())
                {
                    if (BusinessDmn.Instance.IsBravoLorBusiness() || BusinessDmn.Instance.IsGalvaRexPres())
                        busi.StopTalk(2);
                    else
                        busi.StopTalk(1);
                }
                PelveNo.Instance.WriteLog("Controler Exit StopWork 开始执行");
                // After this no further results or commands reach the handlers, because both
                // callbacks have been removed.
                StopWork();
                PelveNo.Instance.WriteLog("Controler Updater 退出 开始执行");
                // One snapshot of the running processes is used for both kill loops.
                Process[] myProcesses = Process.GetProcesses();
                foreach (Process myProcess in myProcesses)
                {
                    if (myProcess?.ProcessName == "Updater")
                    {
                        myProcess?.Kill();
                        // Only the first process named Updater is killed.
                        break;
                    }
                }
                PelveNo.Instance.WriteLog("Controler CefSharp.BrowserSubprocess 退出 开始执行");
                // Every browser subprocess in the snapshot is killed, with no break.
                foreach (Process myProcess in myProcesses)
                {
                    if (myProcess?.ProcessName == "CefSharp.BrowserSubprocess")
                    {
                        myProcess?.Kill();
                    }
                }
                
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
            finally
            {
                // Runs even when the steps above threw. Errors from Logout or SetAppClosed are
                // swallowed so the final kill still happens.
                try
                {
                    PelveNo.Instance.WriteLog($"Controler Logout {RALTEVEX.Domain.DoctorDmn.Instance?.account} 开始执行");
                    // The account is read with ?., so a missing DoctorDmn instance passes null to
                    // Logout.
                    BusinessModule.WebService.APPMWebService.GetInstance().Logout(RALTEVEX.Domain.DoctorDmn.Instance?.account);
                    RALTEVEX.Busi.Manager.ProcessMonitor.Instance.SetAppClosed();
                    PelveNo.Instance.WriteLog("Controler Exit CurrentProcess");
                }
                catch
                {
                }
                finally
                {
                    PelveNo.Instance.WriteLog("Controler Kill CurrentProcess");
                    RALTEVEX.Utility.ProcessDeal.KillProcess("ServiceTerminal");
                }
            }
        }

        /// <summary>
        /// Thin wrappers from here on: each forwards to the matching MainWindow method and only
        /// logs failures, including a null winMain.
        /// </summary>
        public void LoadUserDocControl(PhoneUser user,bool showDialog =false)
        {
            try
            {
                winMain.ShowUserDocControl(user, showDialog);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        public void LoadFansInfoControl(PhoneUser user, MyFans myFans)
        {
            try
            {
                winMain.ShowFansInfoControl(user, myFans);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void LoadFansInfoControl(ApptOrder userAppt)
        {
            try
            {
                winMain.ShowFansInfoControl(userAppt);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        public void LoadINTChatControl(long busiId, PhoneUser userInfo, INTSession session, INTQuestion question, int type, int status,object data, EventHandler loadedEvent)
        {
            try
            {
                winMain.ShowIntChatControl(busiId ,userInfo, session, question, type,status,data, loadedEvent);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void LoadOfflineChatControl(PhoneUser user, EventHandler<CommonEvent> editedCallback)
        {
            try
            {
                winMain.ShowOfflineChatControl(user, editedCallback);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void CloseOfflineControl(long userId)
        {
            try
            {
                winMain.CloseOfflineChatControl(userId);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }


        public void LoadChatControl(ApptOrder userAppt)
        {
            try
            {
                winMain.ShowChatControl(userAppt);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Returns true once busi.Init returns without throwing. The init outcome itself arrives as
        /// an OpCommandType.Init result and is shown through HandleInitResult on the login window.
        /// </summary>
        public bool StartWork()
        {
            try
            {
                busi.Init();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the stored callbacks and nulls them, then uninitialises the business layer. Exit
        /// calls it; calling it twice removes nothing the second time, since the fields are already
        /// null.
        /// </summary>
        public void StopWork()
        {
            ResultPoster.Instance.ResultCallback -= resultCall;
            CommandPoster.Instance.CommandCallback -= commandCall;
            resultCall = null;
            commandCall = null;
            busi.UnInit();
        }

        /// <summary>
        /// Signature shared by every result handler, so each can be queued with
        /// Dispatcher.BeginInvoke and the event args.
        /// </summary>
        private delegate void HandleOperateResult(ResultEventArgs e);

        /// <summary>
        /// Runs on whatever thread raises the result. Failures are logged first. Each listed type
        /// is then queued to this object's Dispatcher at Normal priority. A type not listed is
        /// dropped unless its numeric value is 10000 or above, as for DataOperate; those go to
        /// HandleDataOperateResult.
        /// </summary>
        private void OperateResultCall(object sender, ResultEventArgs e)
        {
            try
            {
                // Failures are logged before dispatch. Those with an error go to BusinessLog under
                // the type name, those without one to UILog. The result is still dispatched either
                // way.
                if (e.result==false && e.error!=null)
                {
                    BusinessLog.GetLog().WriteLog(e.type.ToString(), e.error.ToString());
                }
                else if (e.result == false && e.error == null)
                {
                    UILog.GetLog().WriteLog(e.type.ToString() + "failed but error is null");
                }
                switch (e.type)
                {
                    case OpCommandType.Init:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleInitResult), e);
                        break;
                    case OpCommandType.Login:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleLoginResult), e);
                        break;
                    case OpCommandType.Logout:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleLogoutResult), e);
                        break;
                    case OpCommandType.ReceiveTask:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleReceiveTaskResult), e);
                        break;
                    case OpCommandType.ReceiveTalk:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleReceiveTalkResult), e);
                        break;
                    case OpCommandType.EndTalk:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleEndTalkResult), e);
                        break;
                    case OpCommandType.UploadRecommandResult:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleEndUpRecommandResult), e);
                        break;
                    case OpCommandType.UploadPictures:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleEndUpPicResult), e);
                        break;
                    case OpCommandType.UploadRecord:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleEndUpRecordResult), e);
                        break;
                    case OpCommandType.EndBusiness:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleEndBusinessResult), e);
                        break;
                    case OpCommandType.RecommandDurg:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleRecommandDrugResult), e);
                        break;
                    case OpCommandType.AuthPicture:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleConfirmPicture), e);
                        break;
                    case OpCommandType.AuthElectPres:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleConfirmElectPres), e);
                        break;
                    case OpCommandType.Back:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleBack), e);
                        break;
                    case OpCommandType.Pause:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandlePause), e);
                        break;
                    case OpCommandType.Resume:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleResume), e);
                        break;
                    case OpCommandType.FinallyEnd:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleFinallyEnd), e);
                        break;
                    case OpCommandType.SendGroupMessage:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleSendGroupMessage), e);
                        break;
                    // The confirm-pay result goes to the payment handler; the sender decides who
                    // gets the result.
                    case OpCommandType.WebConfirmPay:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleConfirmPay), e);
                        break;
                    case OpCommandType.WebCheckIsDrugsExiest:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleDrugExist), e);
                        break;
                    default:
                        if ((int)e.type >= 10000)
                        {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new HandleOperateResult(HandleDataOperateResult), e);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex?.ToString());
            }
        }

        /// <summary>
        /// Passes the init outcome to the registered login window.
        /// </summary>
        public void HandleInitResult(ResultEventArgs args)
        {
            try
            {
                winLogin.ShowInitResult(args.result, args.error);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Passes the login outcome to the registered login window.
        /// </summary>
        public void HandleLoginResult(ResultEventArgs args)
        {
            try
            {
                winLogin.ShowLoginResult(args.result, args.error);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Uninitialises the business layer whatever the logout result was.
        /// </summary>
        public void HandleLogoutResult(ResultEventArgs args)
        {
            try
            {
                busi.UnInit();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// On success, a business that is not picture-only opens the chat flow. A picture-only
        /// business opens one of three prescription windows. On failure the business is ended with
        /// code 2 and the error is shown.
        /// </summary>
        public void HandleReceiveTaskResult(ResultEventArgs args)
        {
            try
            {
                if (args.result)
                {
                    if (!busi.IsOnlyPicture())
                    {
                        // A leftover symptom window from the previous business is reset and hidden
                        // before the chat control takes over.
                        if (symptonWindow != null && symptonWindow.IsLoaded)
                        {
                            symptonWindow.Reset();
                            symptonWindow.Hide();
                        }
                        // Init and TaskStart go through the chatControl field. If
                        // winMain.ShowChatControl left it unassigned, the null reference is only
                        // logged.
                        winMain.ShowChatControl();
                        chatControl.Init();
                        chatControl.TaskStart();
                        // A DTP secondary business type also adds its drugs to the chat.
                        if (BusinessDmn.Instance.secBusinessType == (int)BusinessType.DTP)
                            chatControl.DTPAddDrug();

                    }
                    else
                    {
                        CommandLog.GetLog().WriteLog(string.Format("HandleReceiveTaskResult BusinessInfoDmn.Instance.busiType={0}, BusinessInfoDmn.Instance.onlyPictureType={1}, BusinessDmn.Instance.pcBusinessType={2}", BusinessDmn.Instance.busiType, BusinessDmn.Instance.onlyPictureType, BusinessDmn.Instance.secBusinessType));

                        // Example: busiType BUS_MODE_WECHAT_PRESCRIBE with onlyPictureType "6"
                        // opens the picture window and returns. With "3" it falls through to the
                        // checks below.
                        if (BusinessDmn.Instance.busiType == (int)BusType.BUS_MODE_WECHAT_PRESCRIBE)
                        {
                            if (BusinessDmn.Instance.onlyPictureType == "2" || BusinessDmn.Instance.onlyPictureType== "6")
                            {
                                LoadPicturePresWindow();
                                return;
                            }
                        }
                        // Out-prescription, WxCMode and GalvaRex businesses use the out window;
                        // every other picture-only business uses the e-prescription window.
                        if(BusinessDmn.Instance.IsOutPres() || BusinessDmn.Instance.IsWxCModePres() || BusinessDmn.Instance.IsGalvaRexPres())
                        {
                            LoadOutPresWindow();
                        }
                        else
                        {
                            LoadElectPresWindow();
                        }
                        

                    }
                }
                else
                {
                    // A failed receive ends the business with code 2 before the error text is
                    // shown. A null error throws here, and only the log records it.
                    busi.EndBusiness(2);
                    ShowError(args.error.Message, 1.5);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// An ElectPresWindow sender is answered through the electPresWindow field, not the sender
        /// object. Any other sender goes to the chat control if one exists.
        /// </summary>
        public void HandleReceiveTalkResult(ResultEventArgs args)
        {
            try
            {
                if (args.sender is UI.ElectPres.ElectPresWindow)
                {
                    electPresWindow.ShowTalkResult(args.result, args.error);
                }
                else
                {
                    if(chatControl != null)
                    {
                        chatControl.ShowTalkResult(args.result, args.error);
                    }else
                    {
                        // With no chat control, the talk is stopped with code 3 and the failure is
                        // reported through the singleton.
                        busi.StopTalk(3);
                        Controler.GetInstance().ShowError("启动对讲失败," + args.error.Message);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Both consumers are notified: the chat control if it exists, and the out-prescription
        /// window when it is loaded.
        /// </summary>
        public void HandleEndTalkResult(ResultEventArgs args)
        {
            try { 
            if (chatControl != null)
            {
                chatControl.EndTalk();
            }
            // Resolved from the factory each time; a null result throws at IsLoaded and is only
            // logged.
            var outPresWindow = ViewIocFactory.GetInstance("OutPresWindow") as OutPresWindow;

            if (outPresWindow.IsLoaded)
            {
                outPresWindow.EndTalk();
            }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Results of the UploadRecommandResult, UploadPictures and UploadRecord types are queued
        /// to these three handlers, and they do nothing with them.
        /// </summary>
        public void HandleEndUpRecommandResult(ResultEventArgs args)
        {
        }
        public void HandleEndUpPicResult(ResultEventArgs args)
        {
        }
        public void HandleEndUpRecordResult(ResultEventArgs args)
        {
        }
        /// <summary>
        /// Tears down one business. The cache is cleared, the mission closed, the end code passed
        /// to the chat control, the drug and reason windows cleared, and both prescription windows
        /// reset. args.data carries the end code as a boxed int.
        /// </summary>
        public void HandleEndBusinessResult(ResultEventArgs args)
        {
            try
            {
                cachElectPres = "";
                if (misson != null && misson.IsLoaded)
                {
                    misson.Close();
                }
                if(chatControl != null)
                {
                    // The unboxing throws if args.data is null or not an int. The catch then skips
                    // every step that follows.
                    chatControl.EndBusiness((int)args.data);
                }
                if (drugDtailWindow != null && drugDtailWindow.IsLoaded)
                {
                    drugDtailWindow.Hide();
                }
                if (drugWindow != null && drugWindow.IsLoaded)
                {
                    drugWindow.Reset();
                    drugWindow.Hide();
                }
                if (unadoptReason != null && unadoptReason.IsLoaded)
                {
                    unadoptReason.Close();
                }
                // Checks IsVisible, not IsLoaded, so a hidden e-prescription window is left as it
                // is.
                if (electPresWindow != null && electPresWindow.IsVisible)
                {
                    electPresWindow.PresUrl = "";
                    electPresWindow.Reset();
                    electPresWindow.Hide();
                    // Code 1 hides the window silently. Any other code, for example 2, also closes
                    // a loaded fingerprint dialog and shows the notice that the user cancelled the
                    // e-prescription review.
                    if ((int)args.data != 1)
                    {
                        if (fingerAuth != null && fingerAuth.IsLoaded)
                        {
                            fingerAuth.Close();
                        }
                        ShowNotice("用户取消了电子处方审核", 1.5);
                    }
                }
                // The out-prescription window is resolved from the factory. When it is loaded and
                // visible, it ends with code 1, is hidden, and the notice that the user cancelled
                // the external prescription review is shown.
                var outPresWindow = ViewIocFactory.GetInstance("OutPresWindow") as OutPresWindow;

                if (outPresWindow.IsLoaded&&outPresWindow.IsVisible)
                {
                    outPresWindow.HandleEndBusiness(1);
                    outPresWindow.Hide();
                    ShowNotice("用户取消了外来处方审核", 1.5);

                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Shows a success notice, or the failure text with the error message appended.
        /// </summary>
        public void HandleRecommandDrugResult(ResultEventArgs args)
        {
            try
            {
                if (args.result)
                {
                    ShowNotice("推荐成功", 1.5);
                }
                else
                {
                    ShowNotice("推荐失败," + args.error.Message, 1.5);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// args.data must be an AuthPictureResponse. Its picture id, type, reason and composite
        /// picture path go to the chatControl field, and a null field throws and is logged.
        /// </summary>
        public void HandleConfirmPicture(ResultEventArgs args)
        {
            try
            {
                RALTEVEX.Domain.Command.AuthPictureResponse res = (RALTEVEX.Domain.Command.AuthPictureResponse)args.data;
                chatControl.ShowPictureConfirmed(args.result,args.error,res.picId,res.type, res.reason, res.comPicPath);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// The cast runs before the null check, so wrong data throws even when no e-prescription
        /// window exists.
        /// </summary>
        public void HandleConfirmElectPres(ResultEventArgs args)
        {
            try
            {
                RALTEVEX.Domain.Command.AuthPictureResponse res = (RALTEVEX.Domain.Command.AuthPictureResponse)args.data;
                if (electPresWindow != null)
                {
                    electPresWindow.ShowAuthResult(args.result, args.error, res.type,res.reason);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Handles Back results. A DoctorInfo sender is touched only on failure, which marks
        /// the doctor offline. Any other sender is treated as the leave dialog, so leaveMessage
        /// must still be set from ShowLeave.
        /// </summary>
        public void HandleBack(ResultEventArgs args)
        {
            try
            {
                if (args.sender is WorkStation.UI.Main.DoctorInfo)
                {
                    
                    if (!args.result)
                    {
                        WorkStation.UI.Main.DoctorInfo info = args.sender as WorkStation.UI.Main.DoctorInfo;
                        UILog.GetLog().WriteLog("Back 执行失败设置医生状态为离线");
                        info.SetDoctorStatus(WorkStation.UI.Main.DoctorStatus.Offiline);
                        ShowError(args.error.Message, 1.5);
                    }
                    
                }else
                {
                    leaveMessage.OnResumeResult(args.result,args.error);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// On success, a DoctorInfo sender is set Online. Any other sender triggers HomePage.Resume
        /// while the home page is loaded. On failure a DoctorInfo keeps its CurrentStatus, and the
        /// error is shown for every sender.
        /// </summary>
        public void HandleResume(ResultEventArgs args)
        {
            try
            {
                if (args.result)
                {
                    if (args.sender is WorkStation.UI.Main.DoctorInfo)
                    {
                        WorkStation.UI.Main.DoctorInfo info = args.sender as WorkStation.UI.Main.DoctorInfo;
                        UILog.GetLog().WriteLog("Resume 执行成功设置医生状态为在线");
                        info.SetDoctorStatus(WorkStation.UI.Main.DoctorStatus.Online);
                    }
                    else if (HomePage != null && HomePage.IsLoaded)
                    {
                        HomePage.Resume();
                    }
                }
                else
                {
                    if (args.sender is WorkStation.UI.Main.DoctorInfo)
                    {
                        WorkStation.UI.Main.DoctorInfo info = args.sender as WorkStation.UI.Main.DoctorInfo;
                        UILog.GetLog().WriteLog("Resume 执行失败设置医生状态为" + info.CurrentStatus.ToString());
                        // Setting CurrentStatus again redraws the status the doctor had before the
                        // failed request.
                        info.SetDoctorStatus(info.CurrentStatus);
                    }
                    ShowError(args.error.Message, 1.5);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Mirrors HandleResume. A successful Pause from any sender other than DoctorInfo changes
        /// nothing here.
        /// </summary>
        public void HandlePause(ResultEventArgs args)
        {
            try
            {
                if (args.result)
                {
                    if (args.sender is WorkStation.UI.Main.DoctorInfo)
                    {
                        WorkStation.UI.Main.DoctorInfo info = args.sender as WorkStation.UI.Main.DoctorInfo;
                        UILog.GetLog().WriteLog("Pause 执行成功设置医生状态为暂离");
                        info.SetDoctorStatus(WorkStation.UI.Main.DoctorStatus.Pause);
                    }
                }
                else
                {
                    if (args.sender is WorkStation.UI.Main.DoctorInfo)
                    {
                        WorkStation.UI.Main.DoctorInfo info = args.sender as WorkStation.UI.Main.DoctorInfo;
                        UILog.GetLog().WriteLog("Pause 执行失败设置医生状态为" + info.CurrentStatus.ToString());
                        info.SetDoctorStatus(info.CurrentStatus);
                    }
                    ShowError(args.error.Message, 1.5);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// A pending pause becomes final only when the wait queue is empty. With waitNum 3, for
        /// example, the count is logged and the pause stays pending.
        /// </summary>
        public void HandleFinallyEnd(ResultEventArgs args)
        {
            try
            {
                if (busi.IsWaitPause() && BusinessDmn.Instance.waitNum == 0)
                {
                    UserLog.GetLog().WriteLog($"Controler HandleFinallyEnd waitNum = 0 FinallyPause");
                    busi.FinallyPause();
                }
                else
                {
                    UserLog.GetLog().WriteLog($"Controler HandleFinallyEnd waitNum:{BusinessDmn.Instance.waitNum}");
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Only a GroupMessage sender gets the result. args.data is cast to List&lt;string&gt;, and
        /// a wrong type throws and is logged.
        /// </summary>
        public void HandleSendGroupMessage(ResultEventArgs args)
        {
            try
            {
                if (args.sender is WorkStation.UI.SignUser.GroupMessage)
                {
                    (args.sender as WorkStation.UI.SignUser.GroupMessage).ShowResult(args.result, args.error,(List<string>)args.data);
                }
            }
            catch(Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// A sender that is neither payment control is not notified; only a failure is shown, as an
        /// error.
        /// </summary>
        public void HandleConfirmPay(ResultEventArgs args)
        {
            try
            {
                if (args.sender is WorkStation.UI.Consult.ConsultControl)
                {
                    (args.sender as WorkStation.UI.Consult.ConsultControl).OnPayResult(args.result, args.error);
                }
                else if(args.sender is WorkStation.UI.Consult.ApptConsultItem)
                {
                    (args.sender as WorkStation.UI.Consult.ApptConsultItem).OnPayResult(args.result, args.error);
                }
                else
                {
                    if (!args.result)
                    {
                        ShowError(args.error.Message,1.5);
                    }
                }
            }
            catch(Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// The sender is only checked for type. The drugs go to the ChatControl property, which
        /// creates the control if none exists yet.
        /// </summary>
        public void HandleDrugExist(ResultEventArgs args)
        {
            try
            {
                if (args.sender is WorkStation.UI.Chat.ChatControl)
                {
                    ChatControl.ShowExistDrugs(args.data as List<BusinessDrug>);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Second-level router for the data types of 10000 and above. Each case picks a target by
        /// sender type, a cached field or a loaded check. An early return when data is null drops
        /// that result for every target, and any exception is logged.
        /// </summary>
        public void HandleDataOperateResult(ResultEventArgs args)
        {
            try
            {
                RALTEVEX.Domain.Command.OpCommandType rep = args.type;
                switch (rep)
                {
                    // The added user comes back in args.data. Only an AddUser sender is told.
                    case OpCommandType.WebUploadMobileUserInfo:
                        if (args.sender is WorkStation.User.AddUser)
                        {
                            (args.sender as WorkStation.User.AddUser).ShowAddResult(args.result, args.error,args.data as PhoneUser);
                        }
                        break;
                    // Not tied to a sender: success and failure both show as a 1.5 second notice.
                    case OpCommandType.WebUPloadBusinessDrugs:
                        if (args.result)
                        {
                            ShowNotice("推荐药品成功",1.5);
                        }
                        else
                        {
                            ShowNotice(args.error.Message,1.5);
                        }
                        break;
                    case OpCommandType.WebModifyMobileUserInfo:
                        if (args.sender is WorkStation.User.AddUser)
                        {
                            (args.sender as WorkStation.User.AddUser).ShowEditResult(args.result, args.error, args.data as PhoneUser);
                        }
                        break;
                    // Both the chat control and a loaded mission dialog receive the user on
                    // success. Failures are dropped here.
                    case OpCommandType.WebGetMobileUserInfo:
                        if (chatControl != null )
                        {
                            if (args.result)
                            {
                                chatControl.ShowUserInfo(args.data as PhoneUser);
                            }
                        }
                        if(misson != null && misson.IsLoaded)
                        {
                            if (args.result)
                            {
                                misson.ShowUserInfo(args.data as PhoneUser);
                            }
                        }
                        break;
                    // Null data is dropped before any sender is checked. The branches differ in
                    // method name: RvPlanControl uses SetMobileUserInfo, and FansInfoControl uses
                    // InitParam with a null second argument.
                    case OpCommandType.WebGetMobileUserInfoById:
                        if (args.data == null) return;
                        if (args.sender is WorkStation.UI.INTConsult.INTConsultControl)
                        {
                            var sender = args.sender as WorkStation.UI.INTConsult.INTConsultControl;
                            if (sender != null) sender.ShowUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.MessageCenter.MessageControl)
                        {
                            var sender = args.sender as WorkStation.UI.MessageCenter.MessageControl;
                            if (sender != null) sender.ShowUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.Consult.ConsultControl)
                        {
                            var sender = args.sender as WorkStation.UI.Consult.ConsultControl;
                            if (sender != null) sender.ShowUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.SignUser.MyFansControl)
                        {
                            var sender = args.sender as WorkStation.UI.SignUser.MyFansControl;
                            if (sender != null) sender.ShowUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            var sender = args.sender as WorkStation.UI.RvPlan.RvPlanControl;
                            if (args.data != null) sender.SetMobileUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.Chat.ChatControl)
                        {
                            var sender = args.sender as WorkStation.UI.Chat.ChatControl;
                            if (args.data != null) sender.ShowUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.User.FansInfoControl)
                        {
                            var sender = args.sender as WorkStation.UI.User.FansInfoControl;
                            if (args.data != null) sender.InitParam(args.data as PhoneUser,null);
                        }
                        break;
                    // The SignUserListControl2 property creates the control when needed, so only
                    // IsLoaded decides. The direct cast throws if data is not a PhoneUserList.
                    case OpCommandType.WebGetSignUserInfo:
                        if (args.sender is WorkStation.UI.SignUser.GroupMessage)
                        {
                            (args.sender as WorkStation.UI.SignUser.GroupMessage).SetUsers(args.data as PhoneUserList);
                        }
                        else if(SignUserListControl2 != null && SignUserListControl2.IsLoaded)
                        {
                            SignUserListControl2.ShowSignUsers((PhoneUserList)args.data);
                        }
                        break;
                    // Uses the searchUserControl field, so a list that was never built is not
                    // created for this result.
                    case OpCommandType.WebGetUsersByPhone:
                        if (searchUserControl != null)
                        {
                            if (args.result)
                            {
                                searchUserControl.ShowUsers(args.data as PhoneUserList);
                            }
                        }
                        break;
                    // Three possible senders all receive the signed user through SetSignUserInfo.
                    case OpCommandType.WebGetSignUserInfoById:
                        if (args.sender is WorkStation.UI.MessageCenter.MessageControl)
                        {
                            (args.sender as WorkStation.UI.MessageCenter.MessageControl).SetSignUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            (args.sender as WorkStation.UI.RvPlan.RvPlanControl).SetSignUserInfo(args.data as PhoneUser);
                        }else if(args.sender is WorkStation.UI.User.FansDetailItem)
                        {
                            (args.sender as WorkStation.UI.User.FansDetailItem).SetSignUserInfo(args.data as PhoneUser);
                        }
                        break;
                    // Reading SignUserListControl creates it if needed, so the null test always
                    // passes and only IsLoaded matters.
                    case OpCommandType.WebGetMyFans:
                        if (SignUserListControl != null && SignUserListControl.IsLoaded)
                        {
                            if (args.result)
                            {
                                SignUserListControl.ShowMyFans(args.data as MyFansList);
                            }
                        }
                        break;
                    // Carries no data. On success the mission dialog and the chat control both
                    // refresh their store display.
                    case OpCommandType.WebGetPcStoreInfo:
                        if (args.result)
                        {
                            if (misson != null)
                            {
                                misson.ShowStoreInfo();
                            }
                            if (chatControl != null)
                            {
                                chatControl.ShowStoreInfo();
                            }
                        }
                        break;
                    // An INTDrugList sender receives the store. Otherwise the chat control only
                    // calls SetNearByStore, without the data.
                    case OpCommandType.WebGetNearByStores:
                        if (args.sender is WorkStation.UI.INTConsult.INTDrugList)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTDrugList).ShowNearByStore(args.data as Store);
                        }
                        else if (chatControl != null)
                        {
                            chatControl.SetNearByStore();
                        }
                        break;
                    case OpCommandType.WebGetPhoneUserStore:
                        if (args.sender is WorkStation.UI.INTConsult.INTChatControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatControl).ShowUserStore(args.data as Store);
                        }
                        break;
                    // On success the list is filled only while it is loaded; otherwise the data is
                    // dropped. A failure shows the error whether or not the list exists.
                    case OpCommandType.WebGetHistoryBusiness:
                        if (consultListControl != null && consultListControl.IsLoaded && args.result)
                        {
                            consultListControl.ShowHistorys(args.data as HistoryBusinessList,false);
                        }
                        else if (!args.result)
                        {
                            ShowError(args.error.Message, 1.5);
                        }
                        break;
                    // After the early return result is always true, so the inner check never
                    // fails. The true flag marks the list as the audit view.
                    case OpCommandType.WebGetAuditPreses:
                        if (!args.result)
                        {
                            ShowError(args.error.Message, 1.5);
                            return;
                        }

                        if (presListControl != null && presListControl.IsLoaded)
                        {
                            if (args.result)
                            {
                                presListControl.ShowHistorys(args.data as HistoryBusinessList, true);
                            }
                        }
                        break;
                    // Three sender types share HistoryBusiness data, the chat control through
                    // ShowOriginalBusiness and both preview windows through ShowBusiness.
                    case OpCommandType.WebGetPcBusinessDetail:
                        if (args.data == null) return;
                        if (args.sender is WorkStation.UI.Chat.ChatControl)
                        {
                            (args.sender as WorkStation.UI.Chat.ChatControl).ShowOriginalBusiness(args.data as HistoryBusiness);
                        }else if(args.sender is WorkStation.UI.DrugSearch.PresPreviewWindow)
                        {
                            (args.sender as WorkStation.UI.DrugSearch.PresPreviewWindow).ShowBusiness(args.data as HistoryBusiness);
                        }
                        else if (args.sender is WorkStation.UI.DrugSearch.TradPresPrevewWindow)
                        {
                            (args.sender as WorkStation.UI.DrugSearch.TradPresPrevewWindow).ShowBusiness(args.data as HistoryBusiness);
                        }
                        break;
                    // Each of the four sender types receives the HistoryBusiness through its own
                    // method name.
                    case OpCommandType.WebGetHistoryBusinessDetail:
                        if (args.data == null) return;
                        if(args.sender is WorkStation.UI.SignUser.MyFansControl)
                        {
                            (args.sender as WorkStation.UI.SignUser.MyFansControl).ShowBusiDetail(args.data as HistoryBusiness);
                        }else if(args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            (args.sender as WorkStation.UI.RvPlan.RvPlanControl).SetBusinessDetalInfo(args.data as HistoryBusiness);
                        }else if(args.sender is WorkStation.UI.MessageCenter.MessageControl)
                        {
                            (args.sender as WorkStation.UI.MessageCenter.MessageControl).SetHistoryBusi(args.data as HistoryBusiness);
                        }else if(args.sender is WorkStation.UI.User.FansDetailItem)
                        {
                            (args.sender as WorkStation.UI.User.FansDetailItem).SetHistoryBusi(args.data as HistoryBusiness);
                        }
                        break;
                    // Two result types share one body, routed to four sender types. INTChatControl
                    // uses ShowDrugs, the others ShowBusinessDrugs.
                    case OpCommandType.WebGetPcBusinessDrugs:
                    case OpCommandType.WebGetBusinessDrugs:
                        if (args.data == null) return;
                        if (args.sender is WorkStation.UI.Consult.ConsultControl)
                        {
                            (args.sender as WorkStation.UI.Consult.ConsultControl).ShowBusinessDrugs(args.data as List<BusinessDrug>);
                        }
                        else if (args.sender is WorkStation.UI.Chat.ConsultInfo)
                        {
                            (args.sender as WorkStation.UI.Chat.ConsultInfo).ShowBusinessDrugs(args.data as List<BusinessDrug>);
                        }
                        else if (args.sender is WorkStation.UI.INTConsult.INTChatControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatControl).ShowDrugs(args.data as List<BusinessDrug>);
                        }
                        else if(args.sender is WorkStation.UI.SignBusiness.SignBusinessControl)
                        {
                            (args.sender as WorkStation.UI.SignBusiness.SignBusinessControl).ShowBusinessDrugs(args.data as List<BusinessDrug>);
                        }
                        break;
                    // Only a ConsultInfo sender gets the record.
                    case OpCommandType.WebGetConsultRecordDetail:
                        if (args.data == null) return;
                        if (args.sender is WorkStation.UI.Chat.ConsultInfo)
                        {
                            (args.sender as WorkStation.UI.Chat.ConsultInfo).ShowConsultRecord(args.data as HistoryBusiness);
                        }
                        break;
                    // Both measure types share this body. A MeasureInfo sender is filled only
                    // while loaded and never falls back. Any other sender sends successful data to
                    // the chat control.
                    case OpCommandType.WebGetMeasureDetail:
                    case OpCommandType.WebGetMeasureDetail2:
                        if (args.data == null) return;
                        if (args.sender != null && args.sender is WorkStation.UI.Chat.MeasureInfo)
                        {
                            var info = (args.sender as WorkStation.UI.Chat.MeasureInfo);
                            if (info.IsLoaded)
                            {
                                info.ShowMeasureInfo(args.data as MeasureDetail);
                            }
                        }
                        else if (chatControl != null)
                        {
                            if (args.result)
                            {
                                chatControl.ShowMeasureInfo(args.data as MeasureDetail);
                            }
                        }
                        break;
                    // Same split as the measure case: a loaded TreatInfo sender, otherwise the
                    // chat control on success.
                    case OpCommandType.WebGetCaseDetail:
                        if (args.data == null) return;
                        if (args.sender != null && args.sender is WorkStation.UI.Chat.TreatInfo)
                        {
                            var info = (args.sender as WorkStation.UI.Chat.TreatInfo);
                            if (info.IsLoaded)
                            {
                                info.ShowTreatInfo(args.data as CaseDetail);
                            }
                        }
                        else if (chatControl != null)
                        {
                            if (args.result)
                            {
                                chatControl.ShowTreatInfo(args.data as CaseDetail);
                            }
                        }
                        break;
                    // Both the type check and the loaded check are needed; an unloaded record view
                    // is skipped.
                    case OpCommandType.WebGetHealthRecord:
                        if (args.sender is WorkStation.UI.User.HealthRecord)
                        {
                            var info = (args.sender as WorkStation.UI.User.HealthRecord);
                            if (info != null && info.IsLoaded)
                            {
                                info.ShowHealthInfo(args.data as List<HealthRecord>);
                            }
                        }
                        break;
                    // The tag list goes to a loaded UserSign sender.
                    case OpCommandType.WebGetUserFlags:
                        if (args.sender is WorkStation.UI.User.UserSign)
                        {
                            var  sender = args.sender as WorkStation.UI.User.UserSign;
                            if (sender != null && sender.IsLoaded)
                            {
                                sender.ShowUserTags(args.data as List<UserTag>);
                            }
                        }
                        break;
                    // This type arrives but nothing is done with it.
                    case OpCommandType.WebGetDiagnosises:
                        break;
                    // Assessments and recommendations both go to a loaded HealthManagement sender.
                    case OpCommandType.WebGetUserHealthAssess:
                        if(args.sender is WorkStation.UI.User.HealthManagement)
                        {
                            var sender = args.sender as WorkStation.UI.User.HealthManagement;
                            if (sender != null && sender.IsLoaded)
                            {
                                sender.ShowAssess(args.data as List<JSHealthAssess>);
                            }
                        }
                        break;
                    case OpCommandType.WebGetDoctorRecommand:
                        if (args.sender is WorkStation.UI.User.HealthManagement)
                        {
                            var sender = args.sender as WorkStation.UI.User.HealthManagement;
                            if (sender != null && sender.IsLoaded)
                            {
                                sender.ShowRecommands(args.data as List<JSDoctorRecommand>);
                            }
                        }
                        break;
                    // Contracts go to the SignUserListControl that asked, whichever of the two
                    // instances that is.
                    case OpCommandType.WebGetContracts:
                        if(args.sender is WorkStation.UI.SignUser.SignUserListControl)
                        {
                            var sender = args.sender as WorkStation.UI.SignUser.SignUserListControl;
                            if(sender != null)
                            {
                                sender.ShowContracts(args.data as List<ContractVo>);
                            }
                        }
                        break;
                    // Article types and articles both return to an ArticleSelect sender.
                    case OpCommandType.WebGetArticleTypes:
                        if(args.sender is WorkStation.UI.SignUser.ArticleSelect)
                        {
                            var sender = args.sender as WorkStation.UI.SignUser.ArticleSelect;
                            if(sender != null)
                            {
                                sender.ShowArticleTypes(args.data as List<ArticleTypeVo>);
                            }
                        }
                        break;
                    case OpCommandType.WebGetArticles:
                        if (args.sender is WorkStation.UI.SignUser.ArticleSelect)
                        {
                            var sender = args.sender as WorkStation.UI.SignUser.ArticleSelect;
                            if (sender != null)
                            {
                                sender.ShowArticles(args.data as List<ArticleVo>);
                            }
                        }
                        break;
                    // args.userdata carries the PresTemplate the request was made for, so
                    // QuickPres can match the drugs to it.
                    case OpCommandType.WebGetKeywordDrugs:
                        if (args.sender is WorkStation.UI.Sympton.QuickPres)
                        {
                            var sender = args.sender as WorkStation.UI.Sympton.QuickPres;
                            if (sender != null)
                            {
                                sender.ShowKeywordDrugs(args.result,args.error,args.userdata as WorkStation.UI.Sympton.PresTemplate,args.data as List<KeywordDrug>);
                            }
                        }
                        break;
                    // Two independent checks, not else-if. Only one can match a given sender, and
                    // each receives result, error and the drug.
                    case OpCommandType.WebGetFirstKeywordDrugs:
                        if (args.sender is WorkStation.UI.Sympton.QuickPres)
                        {
                            var sender = args.sender as WorkStation.UI.Sympton.QuickPres;
                            if (sender != null)
                            {
                                sender.ShowFirstKeywordDrugs(args.result, args.error, args.data as DBDrugInfo);
                            }
                        }
                        if (args.sender is WorkStation.UI.Sympton.SymptonItem)
                        {
                            var sender = args.sender as WorkStation.UI.Sympton.SymptonItem;
                            sender.ShowFirstKeyWordDrugs(args.result, args.error, args.data as DBDrugInfo);
                        }
                        break;
                    // Co-drugs go only to a SymptonItem sender.
                    case OpCommandType.WebGetCoDrugs:
                        if (args.sender is WorkStation.UI.Sympton.SymptonItem)
                        {
                            var sender = args.sender as WorkStation.UI.Sympton.SymptonItem;
                            sender.ShowCoDrugs(args.result, args.error, args.data as List<DBDrugInfo>);
                        }
                        break;
                    // Templates go to QuickPres or to a SymptonItem.
                    case OpCommandType.WebGetPresTemplates:
                        if (args.sender is WorkStation.UI.Sympton.QuickPres)
                        {
                            var sender = args.sender as WorkStation.UI.Sympton.QuickPres;
                            if (sender != null)
                            {
                                sender.ShowPresTemplates(args.data as List<PresTemplateVo>);
                            }
                        }
                        else if(args.sender is WorkStation.UI.Sympton.SymptonItem)
                        {
                            var sender = args.sender as WorkStation.UI.Sympton.SymptonItem;
                            sender?.ShowPresTemplates(args.data as List<PresTemplateVo>);
                        }
                        break;
                    // Only the old-style ScheduleControl handles this type.
                    case OpCommandType.WebGetSchedules:
                        if (args.sender is WorkStation.UI.ScheduleOld.ScheduleControl)
                        {
                            var sender = args.sender as WorkStation.UI.ScheduleOld.ScheduleControl;
                            if (sender != null)
                            {
                                sender.ShowSchedules(args.data as List<Schedule>);
                            }
                        }
                        break;
                    // An ApptConsultList sender receives result and error and decides itself. Any
                    // other sender gets only a failure shown as an error.
                    case OpCommandType.WebGetAppointments:
                        if (args.sender is WorkStation.UI.Consult.ApptConsultList)
                        {
                            var sender = args.sender as WorkStation.UI.Consult.ApptConsultList;
                            sender?.ShowAppts(args.data as ApptOrderList, args.result, args.error);
                        }else
                        {
                            if (!args.result)
                            {
                                ShowError(args.error.Message,1.5);
                            }
                        }
                        break;
                    // Real-time consult orders return only to a RealConsultList sender.
                    case OpCommandType.WebGetRealConsults:
                        if(args.sender is WorkStation.UI.Consult.RealConsultList)
                        {
                            var sender = args.sender as WorkStation.UI.Consult.RealConsultList;
                            if (sender != null)
                            {
                                sender.ShowRealOreders(args.data as ApptOrderList);
                            }
                        }
                        break;
                    // Fingerprints return to the login window or the fingerprint dialog, whichever
                    // asked.
                    case OpCommandType.WebGetPharFingers:
                        if(args.sender is WorkStation.UI.Login)
                        {
                            var sender = args.sender as WorkStation.UI.Login;
                            if(sender != null)
                            {
                                sender.OnFingersReturn(args.data as List<FingerVO>);
                            }
                        }else if(args.sender is FingerAuthWindow)
                        {
                            var sender = args.sender as FingerAuthWindow;
                            if(sender != null)
                            {
                                sender.OnFingersReturn(args.data as List<FingerVO>);
                            }
                        }
                        break;
                    case OpCommandType.WebGetDrugPartners:
                        if(args.sender is WorkStation.UI.DrugPartner.DrugPartnerList)
                        {
                            var sender = args.sender as WorkStation.UI.DrugPartner.DrugPartnerList;
                            if(sender != null)
                            {
                                sender.ShowPartners(args.data as DrugPartnerList);
                            }
                        }
                        break;
                    // A failure shows the error and stops. On success only a ReportListControl
                    // sender is filled.
                    case OpCommandType.WebGetUnAnalyzedReports:
                        if (!args.result)
                        {
                            ShowError(args.error.Message, 1.5);
                            return;
                        }
                        if(args.sender is WorkStation.UI.DYReport.ReportListControl)
                        {
                            var sender = args.sender as WorkStation.UI.DYReport.ReportListControl;
                            if (sender != null)
                            {
                                sender.ShowReports(args.data as DYReportList);
                            }
                        }
                        break;
                    // Businesses return to the sign-business list that asked.
                    case OpCommandType.WebGetSignBusinesses:
                        if (args.sender is WorkStation.UI.SignBusiness.SignBuinessListControl)
                        {
                            var sender = args.sender as WorkStation.UI.SignBusiness.SignBuinessListControl;
                            if (sender != null)
                            {
                                sender.ShowBusinesses(args.data as HistoryBusinessList);
                            }
                        }
                        break;
                    // The false argument is passed with the schedulings to ShowSchedulings.
                    case OpCommandType.WebGetSchedulingList:
                        if(args.sender is WorkStation.UI.Schedule.ScheduleControl)
                        {
                            var sender = args.sender as WorkStation.UI.Schedule.ScheduleControl;
                            if(sender != null)
                            {
                                sender.ShowSchedulings(args.data as List<Scheduling>,false);
                            }
                        }
                        break;
                    case OpCommandType.WebGetQueryOverTimeList:
                        if(args.sender is WorkStation.UI.Schedule.ScheduleControl)
                        {
                            var sender = args.sender as WorkStation.UI.Schedule.ScheduleControl;
                            if (sender != null)
                            {
                                sender.ShowOverTimes(args.data as List<OverTime>);
                            }
                        }
                        break;
                    // The income summary is shown through the sender's consultSummary member, not
                    // the list itself.
                    case OpCommandType.WebGetDoctorIncomeInfo:
                        if (args.sender is WorkStation.UI.Consult.ConsultListControl)
                        {
                            var sender = args.sender as WorkStation.UI.Consult.ConsultListControl;
                            if (sender != null)
                            {
                                sender.consultSummary.ShowSummaryInfo(args.result,args.error,args.data as IncomeSumaryInfo);
                            }
                        }
                        break;
                    // Month prescription counts go to a DoctorIncomeControl sender with result and
                    // error.
                    case OpCommandType.WebGetDoctorCurrentMonthPresCount:
                        if(args.sender is WorkStation.UI.Main.DoctorIncomeControl)
                        {
                            var sender = args.sender as WorkStation.UI.Main.DoctorIncomeControl;
                            if(sender != null)
                            {
                                sender.ShowIncomeInfo(args.result,args.error,args.data as RALTEVEX.Domain.WebService.CurrentMonthPresInfo);
                            }
                        }
                        break;
                    // Adding and deleting overtime both report back to the new-style
                    // ScheduleControl with the updated list.
                    case OpCommandType.WebAddOvertime:
                        if (args.sender is WorkStation.UI.Schedule.ScheduleControl)
                        {
                            var sender = args.sender as WorkStation.UI.Schedule.ScheduleControl;
                            if (sender != null)
                            {
                                sender.ShowAddOverTimeResult(args.result,args.error,args.data as List<OverTime>);
                            }
                        }
                        break;
                    case OpCommandType.WebDeleteOvertime:
                        if (args.sender is WorkStation.UI.Schedule.ScheduleControl)
                        {
                            var sender = args.sender as WorkStation.UI.Schedule.ScheduleControl;
                            if (sender != null)
                            {
                                sender.ShowDeletedOverTimes(args.result, args.error, args.data as List<OverTime>);
                            }
                        }
                        break;
                    // Third-party drug data returns only to a ChatControl sender.
                    case OpCommandType.WebGetDrugInfoForThird:
                        if (args.sender is WorkStation.UI.Chat.ChatControl)
                        {
                            var sender = args.sender as WorkStation.UI.Chat.ChatControl;
                            if(sender != null)
                            {
                                sender.ShowThirdDrugs(args.data as List<DBDrugInfo>);
                            }
                        }
                        break;
                    // Uses ?. on the sender, so a null after the type check does nothing.
                    case OpCommandType.WebAddSchedule:
                        if (args.sender is WorkStation.UI.ScheduleOld.ScheduleControl)
                        {
                            var sender = args.sender as WorkStation.UI.ScheduleOld.ScheduleControl;
                            sender?.ShowAddScheduleResult(args.result, args.error);
                        }
                        break;
                    // Password change results go to an UpdatePassword sender.
                    case OpCommandType.WebUpdatePassword:
                        if (args.sender is UpdatePassword)
                        {
                            var sender = args.sender as UpdatePassword;
                            if(sender != null)
                            {
                                sender.ShowResult(args.result,args.error);
                            }
                        }
                        break;
                    case OpCommandType.WebApplyForSign:
                        if(args.sender is WorkStation.UI.SignBusiness.SignBuinessListControl)
                        {
                            var sender = args.sender as WorkStation.UI.SignBusiness.SignBuinessListControl;
                            if(sender != null)
                            {
                                // This handler runs on the dispatcher thread, so the one second
                                // sleep holds that thread before ShowResult is called.
                                System.Threading.Thread.Sleep(1000);
                                sender.ShowResult(args.result,args.error);
                            }
                        }
                        break;
                    // The call-user result goes to the appointment item that sent it.
                    case OpCommandType.WebPushUserMessage:
                        if (args.sender is WorkStation.UI.Consult.ApptConsultItem)
                        {
                            var sender = args.sender as WorkStation.UI.Consult.ApptConsultItem;
                            if(sender != null)
                            {
                                sender.ShowCallUserResult(args.result,args.error);
                            }
                        }
                        break;
                    // Each loaded drug list, among the four candidates, receives the same category
                    // array, and each shows its own error on failure. With two lists loaded the
                    // error is passed to the shared fade window twice, and the second replaces the
                    // first.
                    case OpCommandType.DBGetCategorys:
                        if (drugWindow != null && drugWindow.IsLoaded)
                        {
                            if (!args.result)
                            {
                                ShowError("获取药品分类失败，"+ args.error.Message,1.5);
                            }
                            drugWindow.CategoryList.ShowDrugCategorys((DrugCategoryInfo[])args.data);
                        }
                        if(intDrugList != null && intDrugList.IsLoaded)
                        {
                            if (!args.result)
                            {
                                ShowError("获取药品分类失败，" + args.error.Message, 1.5);
                            }
                            intDrugList.categoryList.ShowDrugCategorys((DrugCategoryInfo[])args.data);
                        }
                        if (offlineDrugList != null && offlineDrugList.IsLoaded)
                        {
                            if (!args.result)
                            {
                                ShowError("获取药品分类失败，" + args.error.Message, 1.5);
                            }
                            offlineDrugList.categoryList.ShowDrugCategorys((DrugCategoryInfo[])args.data);
                        }
                        if (chatDrugList != null && chatDrugList.IsLoaded)
                        {
                            if (!args.result)
                            {
                                ShowError("获取药品分类失败，" + args.error.Message, 1.5);
                            }
                            chatDrugList.CategoryList.ShowDrugCategorys((DrugCategoryInfo[])args.data);
                        }
                        break;
                    // Both types are handled the same way. An INTDrugList or DrugCheckControl
                    // sender gets the drugs directly; otherwise the loaded drug window and the
                    // loaded chat drug list both get them.
                    case OpCommandType.DBGetCommonHerb:
                    case OpCommandType.DBGetDrugs:
                        if (args.sender is WorkStation.UI.INTConsult.INTDrugList)
                        {
                            var sender = args.sender as WorkStation.UI.INTConsult.INTDrugList;
                            if (!args.result)
                            {
                                ShowError("获取药品失败，" + args.error.Message, 1.5);
                            }
                            sender.ShowDrugs((DrugInfo[])args.data);
                        }
                        else if (args.sender is WorkStation.UI.DrugSearch.DrugCheckControl)
                        {
                            if (!args.result)
                            {
                                ShowError("获取药品失败，" + args.error.Message, 1.5);
                            }
                            (args.sender as WorkStation.UI.DrugSearch.DrugCheckControl).ShowDrugs((DrugInfo[])args.data);
                        }else
                        {
                            if (drugWindow != null && drugWindow.IsLoaded)
                            {
                                if (!args.result)
                                {
                                    ShowError("获取药品失败，" + args.error.Message, 1.5);
                                }
                                drugWindow.ShowDrugs((DrugInfo[])args.data);
                            }
                            if (chatDrugList != null && chatDrugList.IsLoaded)
                            {
                                if (!args.result)
                                {
                                    ShowError("获取药品失败，" + args.error.Message, 1.5);
                                }
                                chatDrugList.ShowDrugs((DrugInfo[])args.data);
                            }
                        }
                        break;
                    // userdata carries the query string and is passed along with the names.
                    // Failures are logged to BusinessLog and never shown.
                    case OpCommandType.DBGetMatchDrugCommonNames:
                        if (args.sender is WorkStation.UI.Chat.ChatDrugList)
                        {
                            if (args.result)
                            {
                                (args.sender as WorkStation.UI.Chat.ChatDrugList).ShowCommonNames(args.data as List<string>, args.userdata as string);
                            }
                            else
                            {
                                BusinessLog.GetLog().WriteLog("DBGetMatchDrugCommonNames Result is False Errror is " + args.error?.ToString());
                            }
                        }
                        else if (args.sender is WorkStation.UI.DrugSearch.DrugCheckControl)
                        {
                            if (args.result)
                            {
                                (args.sender as WorkStation.UI.DrugSearch.DrugCheckControl).ShowCommonNames(args.data as List<string>, args.userdata as string);
                            }
                            else
                            {
                                BusinessLog.GetLog().WriteLog("DBGetMatchDrugCommonNames Result is False Errror is " + args.error?.ToString());
                            }
                        }
                        break;
                    // Evaluation submissions report to the EvalControl that sent them.
                    case OpCommandType.WebUploadBusiEvaluation:
                        if (args.sender is WorkStation.UI.Evaluation.EvalControl)
                        {
                            (args.sender as WorkStation.UI.Evaluation.EvalControl).ShowSubmmitResult(args.result, args.error);
                        }
                        break;
                    // A failure shows the error notice and stops. On success the reply text in
                    // args.data goes to a ConsultControl sender.
                    case OpCommandType.WebUploadBusiReply:
                        if (!args.result)
                        {
                            ShowNotice("提交回复失败，"+args.error.Message, 1.5);
                            return;
                        }
                        if (args.sender is WorkStation.UI.Consult.ConsultControl)
                        {
                            (args.sender as WorkStation.UI.Consult.ConsultControl).ShowReply(args.data as string);
                        }
                        break;
                    // Uses the same failure notice as replies. The appeal text is passed to a
                    // ConsultControl sender.
                    case OpCommandType.WebSaveAppeal:
                        if (!args.result)
                        {
                            ShowNotice("提交回复失败，" + args.error.Message, 1.5);
                            return;
                        }
                        if (args.sender is WorkStation.UI.Consult.ConsultControl)
                        {
                            (args.sender as WorkStation.UI.Consult.ConsultControl).ShowAppeal(args.data as string);
                        }
                        break;
                    // Symptom uploads report to the window or the control variant that sent them.
                    case OpCommandType.WebUploadBusiSympton:
                        if (args.sender is WorkStation.UI.Sympton.SymptonRecord)
                        {
                            (args.sender as WorkStation.UI.Sympton.SymptonRecord).ShowResult(args.result, args.error);
                        }else if(args.sender is WorkStation.UI.Sympton.SymptonRecordControl)
                        {
                            (args.sender as WorkStation.UI.Sympton.SymptonRecordControl).ShowResult(args.result, args.error);
                        }
                        break;
                    // Besides a UserSign sender, the sender may be an object[] of {UserInfo,
                    // SignItem}. The tag result and the tag string from args.data then go to the
                    // UserInfo together with that item.
                    case OpCommandType.WebUploadUserTagInfo:
                        if (args.sender is WorkStation.UI.User.UserSign)
                        {
                            (args.sender as WorkStation.UI.User.UserSign).ShowResult(args.result, args.error);
                        }else if (args.sender is object[])
                        {
                            var objs = args.sender as object[];
                            var info = objs[0] as WorkStation.UI.User.UserInfo;
                            var item = objs[1] as WorkStation.UI.User.SignItem;
                            info.ShowTagResult(args.result,args.error,item,args.data as string);

                        }
                        break;
                    // HealthAssess and DoctorAdvice senders both get result and error.
                    case OpCommandType.WebUploadUserHealthAssess:
                        if (args.sender is WorkStation.UI.User.HealthAssess)
                        {
                            (args.sender as WorkStation.UI.User.HealthAssess).ShowResult(args.result, args.error);
                        }else if(args.sender is WorkStation.UI.User.DoctorAdvice)
                        {
                            (args.sender as WorkStation.UI.User.DoctorAdvice).ShowResult(args.result, args.error);
                        }
                        break;
                    // No type check here. Any other sender makes the `as` yield null, and the call
                    // throws into the catch.
                    case OpCommandType.WebUploadDoctorRecommand:
                        (args.sender as WorkStation.UI.User.DoctorRecommand).ShowResult(args.result, args.error);
                        break;
                    // The new plan id is unboxed from args.data as a long.
                    case OpCommandType.WebUploadHealthPlan:
                        (args.sender as WorkStation.UI.User.HealthPlan).ShowResult(args.result, args.error, (long)args.data);
                        break;
                    // args.data is unboxed as an int and passed with the result to the case
                    // window.
                    case OpCommandType.WebConfirmPcUserCasePic:
                        (args.sender as WorkStation.UI.User.UserCaseWindow).ShowConfirmResult(args.result, args.error, (int)args.data);
                        break;
                    // An INTConsultListControl sender is filled only while
                    // HomePage.MainMenuItemTag is 4. A MessageListControl sender is filled whether
                    // loaded or not, and also receives winMain.
                    case OpCommandType.INTGetUnreadMessages:
                        if (args.sender is WorkStation.UI.INTConsult.INTConsultListControl && HomePage.MainMenuItemTag == 4)
                        {
                            var sender = args.sender as WorkStation.UI.INTConsult.INTConsultListControl;
                            if (sender != null && sender.IsLoaded) sender.ShowConsults(args.data as INTSessionList);
                        }else if (args.sender is WorkStation.UI.MessageCenter.MessageListControl)
                        {
                            var sender = args.sender as WorkStation.UI.MessageCenter.MessageListControl;
                            if (sender != null) sender.ShowConsults(args.data as INTSessionList, winMain);
                        }
                        break;
                    // Ended consults use tag 5. Here the MessageListControl must also be loaded,
                    // unlike the unread case.
                    case OpCommandType.INTGetEndedMessages:
                        if (args.sender is WorkStation.UI.INTConsult.INTConsultListControl && HomePage.MainMenuItemTag == 5)
                        {
                            var sender = args.sender as WorkStation.UI.INTConsult.INTConsultListControl;
                            if (sender != null && sender.IsLoaded) sender.ShowConsults(args.data as INTSessionList);
                        }else if (args.sender is WorkStation.UI.MessageCenter.MessageListControl)
                        {
                            var sender = args.sender as WorkStation.UI.MessageCenter.MessageListControl;
                            if (sender != null && sender.IsLoaded) sender.ShowEndConsults(args.data as INTSessionList, winMain);
                        }
                        break;
                    // Null questions are dropped. The seven sender types receive the question
                    // through their own method names.
                    case OpCommandType.INTGetQuestion:
                        if (args.data == null) return;
                        if (args.sender is WorkStation.UI.INTConsult.INTConsultControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTConsultControl).ShowQuestion(args.data as INTQuestion);
                        }else if(args.sender is WorkStation.UI.MessageCenter.MessageControl)
                        {
                            (args.sender as WorkStation.UI.MessageCenter.MessageControl).SetQuestion(args.data as INTQuestion);
                        }
                        else if (args.sender is WorkStation.UI.User.BusinessDetail)
                        {
                            (args.sender as WorkStation.UI.User.BusinessDetail).ShowIntQuestion(args.data as INTQuestion);
                        }else if(args.sender is WorkStation.UI.SignUser.MyFansControl)
                        {
                            (args.sender as WorkStation.UI.SignUser.MyFansControl).ShowBusiDetail(args.data as INTQuestion);
                        }else if(args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            (args.sender as WorkStation.UI.RvPlan.RvPlanControl).SetINTQuestion(args.data as INTQuestion);
                        }else if(args.sender is WorkStation.UI.INTConsult.INTChatControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatControl).ShowQuestion(args.data as INTQuestion);
                        }else if(args.sender is WorkStation.UI.User.FansDetailItem)
                        {
                            (args.sender as WorkStation.UI.User.FansDetailItem).ShowQuestion(args.data as INTQuestion);
                        }
                        break;
                    // Null message lists are dropped. The rest go to whichever of four controls
                    // asked.
                    case OpCommandType.INTGetHistoryMsgs:
                        if (args.data == null) return;
                        if (args.sender != null && args.sender is WorkStation.UI.INTConsult.INTChatWindowControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatWindowControl).ShowHistoryMessage(args.data as List<INTMessage>);
                        }else if(args.sender != null && args.sender is WorkStation.UI.User.HealthChatControl)
                        {
                            (args.sender as WorkStation.UI.User.HealthChatControl).ShowChatMessage(args.data as List<INTMessage>);
                        }else if(args.sender!= null && args.sender is WorkStation.UI.MessageCenter.MessageControl)
                        {
                            (args.sender as WorkStation.UI.MessageCenter.MessageControl).ShowMessage(args.data as List<INTMessage>);
                        }else if(args.sender != null && args.sender is WorkStation.UI.User.FansDetailItem)
                        {
                            (args.sender as WorkStation.UI.User.FansDetailItem).ShowMessage(args.data as List<INTMessage>);
                        }
                        break;
                    // Daily message lists and their add, edit and delete results each return to
                    // the window or item that sent them.
                    case OpCommandType.INTGetDailyMessages:
                        if (args.sender is WorkStation.UI.INTConsult.DailyMessageWindow)
                        {
                            (args.sender as WorkStation.UI.INTConsult.DailyMessageWindow).ShowDailyMessages(args.data as List<DailyMessageVo>);
                        }
                        break;
                    case OpCommandType.INTAddDailyMessage:
                        if (args.sender is WorkStation.UI.INTConsult.EditDailyMessageWindow)
                        {
                            (args.sender as WorkStation.UI.INTConsult.EditDailyMessageWindow).ShowAddResult(args.result, args.error);
                        }
                        break;
                    case OpCommandType.INTEditDailyMessage:
                        if (args.sender is WorkStation.UI.INTConsult.EditDailyMessageWindow)
                        {
                            (args.sender as WorkStation.UI.INTConsult.EditDailyMessageWindow).ShowEditResult(args.result, args.error);
                        }
                        break;
                    case OpCommandType.INTDeleteDailyMessage:
                        if (args.sender is WorkStation.UI.INTConsult.DailyMessageItem)
                        {
                            (args.sender as WorkStation.UI.INTConsult.DailyMessageItem).ShowDeleteResult(args.result, args.error);
                        }
                        break;
                    // INTChatWindowControl also receives args.data. HealthChatControl gets only
                    // result and error.
                    case OpCommandType.INTSendMessage:
                        if (args.sender is WorkStation.UI.INTConsult.INTChatWindowControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatWindowControl).ShowResult(args.result, args.data, args.error);
                        }
                        else if (args.sender is WorkStation.UI.User.HealthChatControl)
                        {
                            (args.sender as WorkStation.UI.User.HealthChatControl).ShowResult(args.result, args.error);
                        }
                        break;
                    case OpCommandType.INTDeleteDocMessage:
                        if (args.sender is WorkStation.UI.INTConsult.INTChatWindowControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatWindowControl).ShowDeleteResult(args.result, args.data, args.error);
                        }
                        else if (args.sender is WorkStation.UI.User.HealthChatControl)
                        {
                            (args.sender as WorkStation.UI.User.HealthChatControl).ShowResult(args.result, args.error);
                        }
                        break;
                    // Only tells the chat window that the consult ended; result and data are not
                    // examined.
                    case OpCommandType.INTEndConsult:
                        if (args.sender is WorkStation.UI.INTConsult.INTChatWindowControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTChatWindowControl).EndIntConsult();
                        }
                        break;
                    // args.data is the return-visit value as a boxed int. Null skips the call, and
                    // each sender type receives it through its own method.
                    case OpCommandType.ReturnVisit:
                        if(args.sender is WorkStation.UI.INTConsult.INTConsultControl)
                        {
                            var sender =args.sender as WorkStation.UI.INTConsult.INTConsultControl;
                            if(args.data != null) sender.StartReVisit((int)args.data);

                        }else if(args.sender is WorkStation.UI.Consult.ConsultControl)
                        {
                            var sender = args.sender as WorkStation.UI.Consult.ConsultControl;
                            if (args.data != null) sender.StartReturnVisit((int)args.data);

                        }else if(args.sender is WorkStation.UI.INTConsult.INTChatControl)
                        {
                            var sender = args.sender as WorkStation.UI.INTConsult.INTChatControl;
                            if (args.data != null) sender.StartRV((int)args.data);
                        }
                        else if (args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            var sender = args.sender as WorkStation.UI.RvPlan.RvPlanControl;
                            if (args.data != null) sender.StartReturnVisit((int)args.data);
                        }
                        else if(args.sender is WorkStation.UI.User.HealthChatControl)
                        {
                            var sender = args.sender as WorkStation.UI.User.HealthChatControl;
                            if(args.data != null) sender.RVResult((int)args.data);
                        }
                        break;
                    // INTConsultControl and ConsultControl get the raw data. RvPlanControl gets it
                    // as a HasReVisitRsp.
                    case OpCommandType.HasReturnVisit:
                        if(args.sender is WorkStation.UI.INTConsult.INTConsultControl)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTConsultControl).SetHasRevisit(args.data);
                        }else if(args.sender is WorkStation.UI.Consult.ConsultControl)
                        {
                            (args.sender as WorkStation.UI.Consult.ConsultControl).SetHasRevisit(args.data);
                        }
                        else if (args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            (args.sender as WorkStation.UI.RvPlan.RvPlanControl).SetHasRvBusiId(args.data as HasReVisitRsp);
                        }
                        break;
                    case OpCommandType.GetReVisitId:
                        if (args.sender is WorkStation.UI.RvPlan.RvPlanControl)
                        {
                            (args.sender as WorkStation.UI.RvPlan.RvPlanControl).SetReVisitId(args.data);
                        }
                        break;
                    case OpCommandType.HasRVFromSignUserId:
                        if(args.sender is WorkStation.UI.User.HealthChatControl)
                        {
                            (args.sender as WorkStation.UI.User.HealthChatControl).SetRVBusiId(args.data as HasReVisitRsp);
                        }
                        break;
                    case OpCommandType.INTGetNearHos:
                        if(args.sender is WorkStation.UI.INTConsult.INTNearHospital)
                        {
                            (args.sender as WorkStation.UI.INTConsult.INTNearHospital).ShowNearHos(args.data as List<INTNearHos>);
                        }
                        break;
                    // The home page receives the raw data. Online time is shown only when the data
                    // is a CollectInfoVo.
                    case OpCommandType.WebGetDruggistInfo:
                        {
                            var detail = args.data as CollectInfoVo;
                            HomePage.ShowDoctorBusinessDetail(args.data);
                            if (detail != null)
                                winMain.ShowOnlineTime(detail.totalTime, detail.aveTime, detail.consultCount, detail.auditCount);
                        }
                        break;
                    case OpCommandType.WebGetUserRemark:
                        if (args.sender is WorkStation.UI.User.UserDetail)
                        {
                            (args.sender as WorkStation.UI.User.UserDetail).SetUserRemark(args.data as List<UserRemarkVo>);
                        }
                        break;
                    case OpCommandType.WebGetDrugConflicts:
                        if(args.sender is WorkStation.UI.DrugSearch.SelectDrugs)
                        {
                            (args.sender as WorkStation.UI.DrugSearch.SelectDrugs).ShowDrugConflicts(args.data as List<DrugConflict>);
                        }
                        break;
                    case OpCommandType.WebGetDrugDosage:
                        if(args.sender is WorkStation.UI.DrugSearch.DrugItemSelected)
                        {
                            (args.sender as WorkStation.UI.DrugSearch.DrugItemSelected).ShowDrugDosage(args.result, args.error, args.data as DrugDosage);
                        }
                        break;
                    case OpCommandType.WebGetNewTrainingCount:
                        if(args.sender is WorkStation.UI.Main.HomePageControl)
                        {
                            (args.sender as WorkStation.UI.Main.HomePageControl).ShowTrainingCount(args.result, args.error, args.data==null?-1:(int)args.data);
                        }
                        break;
                    case OpCommandType.WebGetPcUserCaseInfo:
                        if(args.sender is WorkStation.UI.User.UserCaseControl)
                        {
                            (args.sender as WorkStation.UI.User.UserCaseControl).ShowCase(args.result, args.error, args.data as List<UserCaseVo>);
                        }
                        break;
                    case OpCommandType.WebUploadUserRemark:
                        if (args.sender is WorkStation.UI.User.AddUserRemarkWindow)
                        {
                            (args.sender as WorkStation.UI.User.AddUserRemarkWindow).Refresh();
                        }
                        break;
                    // A non-AddRVPlanReq payload is taken as a string: "0" shows a notice that
                    // adding failed because the plan may already exist, and any other value is
                    // silent. A request of type 0 shows a success notice. Any other type goes to
                    // the RvPlanControl sender.
                    case OpCommandType.AddRVPlan:
                        if (args.data != null)
                        {
                            var tmp = args.data as AddRVPlanReq;
                            if (tmp == null)
                            {
                                if (args.data as string == "0")
                                    ShowNotice("添加失败，回访计划或已存在", 1.5);
                                return;
                            }
                            if (tmp.type == 0)
                            {
                                ShowNotice("添加回访计划成功", 1.5);
                            }else
                            {
                                if (args.sender != null)
                                    (args.sender as RvPlanControl).ShowResult(tmp);
                            }
                        }
                        break;
                    // The plan list is cast directly to getRVPlanRspList when data is present.
                    case OpCommandType.GetRVPlan:
                        if(args.sender is WorkStation.UI.RvPlan.RvPlanListControl)
                        {
                            var control = args.sender as WorkStation.UI.RvPlan.RvPlanListControl;
                            if (args.data != null)
                                control.ShowPlans((BusinessModule.WebService.INTConsultWebService.getRVPlanRspList)args.data);
                        }
                        break;
                    case OpCommandType.GetConsultRcmdDrugs:
                        if (args.sender is WorkStation.UI.INTConsult.INTChatControl)
                        {
                            var control = args.sender as WorkStation.UI.INTConsult.INTChatControl;
                            if (args.data != null)
                                control.ShowDocConusltDrugs(args.data as List<RcmdDrugsList>);
                        }
                        break;
                    // The null guard returns first, so the inner data checks always pass.
                    // FansInfoControl passes the list to its fansList.
                    case OpCommandType.GetUserRevise:
                        if (args.data == null) return;
                        if (args.sender is WorkStation.UI.User.FansInfoControl)
                        {
                            var sender = args.sender as WorkStation.UI.User.FansInfoControl;
                            if(args.data != null) sender.fansList.GetRvId((args.data as List<UserRvResult>));
                        }
                        else  if(args.sender is WorkStation.UI.User.HealthManagement)
                        {
                            (args.sender as WorkStation.UI.User.HealthManagement).ShowUserRevise(args.data as List<UserRvResult>);
                        }
                        break;
                    case OpCommandType.WebGetUserDocVisitInfos:
                        // Uses break rather than return. Nothing follows the switch, so the effect
                        // is the same.
                        if (args.data == null) break;
                        if(args.sender is WorkStation.UI.User.HealthManagement)
                        {
                            var sender = args.sender as WorkStation.UI.User.HealthManagement;
                            if (args.data != null) sender.ShowDoctorVisit(args.data as DoctorVisitList);
                        }
                        break;
                    // Upload, modify and advice results for visits all report to the
                    // HomeServiceWindow sender.
                    case OpCommandType.WebUploadDocVisitInfo:
                    case OpCommandType.WebModifyDocVisitInfo:
                    case OpCommandType.WebUploadDocVisitAdvice:
                        if (args.sender is WorkStation.UI.User.HomeServiceWindow)
                        {
                            (args.sender as WorkStation.UI.User.HomeServiceWindow).ShowResult(args.result, args.error);
                        }
                        break;
                    // On success the item's repeat button is collapsed and a notice is shown.
                    // Failures are ignored.
                    case OpCommandType.DocVisitReplyEval:
                        if(args.sender is WorkStation.UI.User.HomeServiceItem)
                        {
                            if (args.result)
                            {
                                (args.sender as WorkStation.UI.User.HomeServiceItem).btnRepeat.Visibility = Visibility.Collapsed;
                                GetInstance().ShowNotice("回复评价成功", 1.5);
                            }
                        }
                        break;
                    // The saved business id is unboxed as a long, or -1 when data is null.
                    case OpCommandType.WebUploadOfflineBusiness:
                        if(args.sender is WorkStation.UI.Chat.OfflineChantControl)
                        {
                            (args.sender as WorkStation.UI.Chat.OfflineChantControl).ShowSubmmitResult(args.result, args.error,(args.data == null)? -1:(long)args.data);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Even the logging of the error is guarded, so a failing logger cannot throw out
                // of the dispatcher callback.
                try
                {
                    UILog.GetLog().WriteLog(ex.ToString());
                }
                catch
                {

                }
            }
        }
        
        /// <summary>
        /// Signature for the server-command handlers queued by ServerCommandCall.
        /// </summary>
        private delegate void HandleServerCommand(ServerEventArgs e);

        /// <summary>
        /// Server commands are queued at Background priority. The dispatcher runs higher priorities
        /// first, so an operation result and a command queued together run result first. Unknown
        /// types are ignored.
        /// </summary>
        private void ServerCommandCall(object sender, ServerEventArgs e)
        {
            try
            {
                switch (e.type)
                {
                    case CbCommandType.NewTask:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleNewTaskCommand), e);
                        break;
                    case CbCommandType.RequestTalk:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleRequestTalkCommand), e);
                        break;
                    case CbCommandType.UserPositon:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleUserPositionCommand), e);
                        break;
                    case CbCommandType.UserCancel:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleUserCancelCommand), e);
                        break;
                    case CbCommandType.RecvPicStart:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandlePicStartCommand), e);
                        break;
                    case CbCommandType.RecvPicPercent:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleShowPercentCommand), e);
                        break;
                    case CbCommandType.RecvPicFinish:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandlePicFinishCommand), e);
                        break;
                    case CbCommandType.CloseVideo:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleCloseVideoCommand), e);
                        break;
                    case CbCommandType.OpenVideo:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleOpenVideoCommand), e);
                        break;
                    case CbCommandType.PharmacistLeave:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleLeaveCommand), e);
                        break;
                    case CbCommandType.DisConnect:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleDisConnectCommand), e);
                        break;
                    case CbCommandType.ReConnect:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleReConnectCommand), e);
                        break;
                    case CbCommandType.UserPositonTimeOut:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandlePositionTimeOutCommand), e);
                        break;
                    case CbCommandType.AvDebugInfo:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleAvDebugInfoCommand), e);
                        break;
                    case CbCommandType.PushMessage:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandlePushMessage), e);
                        break;
                    case CbCommandType.ElecPres:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleElecPres), e);
                        break;
                    case CbCommandType.NotHere:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleNotHereCommand), e);
                        break;
                    case CbCommandType.WaitNum:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleWaitNumCommand), e);
                        break;
                    case CbCommandType.RefuseApptCall:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleRefuseApptCall), e);
                        break;
                    case CbCommandType.SaveCurrentInfo:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleSaveInfo), e);
                        break;
                    case CbCommandType.ReportNum:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleReportNum), e);
                        break;
                    case CbCommandType.AVBitrats:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleAVBitrats), e);
                        break;
                    case CbCommandType.EndBusinessStatus:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleEndBusinessStatus), e);
                        break;
                    case CbCommandType.DisServerLoginFailed:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleDisServerLoginFaild), e);
                        break;
                    case CbCommandType.PCBusiLogInfo:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandlePcLogInfo), e);
                        break;
                    case CbCommandType.CreateRtcRoomStatus:
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new HandleServerCommand(HandleRtcRoomStatus), e);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Clears every window tied to the previous business before the new one is shown. Detail
        /// and drug windows are hidden or reset, prompt and detail dialogs are closed, then the
        /// chat control or the mission dialog opens. The main window is restored or brought forward
        /// last.
        /// </summary>
        public void HandleNewTaskCommand(ServerEventArgs args)
        {
            try
            {
                if (drugWindow != null && drugWindow.IsLoaded)
                {
                    drugWindow.Reset();
                    drugWindow.Hide(); 
                }
                if (drugDtailWindow != null && drugDtailWindow.IsLoaded)
                {
                    drugDtailWindow.Hide();
                }
                if(partnerDtailWindow != null && partnerDtailWindow.IsLoaded)
                {
                    partnerDtailWindow.Hide();
                }

                if (reportWindow != null && reportWindow.IsLoaded)
                {
                    reportWindow.Hide();
                }
                if(message != null && message.IsLoaded)
                {
                    message.Close();
                }
                if (evalWindow != null && evalWindow.IsLoaded)
                {
                    evalWindow.Close();
                }
                if(userSign != null && userSign.IsLoaded)
                {
                    userSign.Close();
                }
                if (symtonSelect != null && symtonSelect.IsLoaded)
                {
                    symtonSelect.Close();
                }
                if(busiDetailWindow !=null && busiDetailWindow.IsLoaded)
                {
                    busiDetailWindow.Close();
                }
                if (userInfoWindow != null && userInfoWindow.IsLoaded)
                {
                    userInfoWindow.Close();
                }
                if (checkWindow != null && checkWindow.IsLoaded)
                {
                    checkWindow.Close();
                }
                if (presPrview != null && presPrview.IsLoaded)
                {
                    presPrview.Close();
                }
                if(quickpresWindow != null && quickpresWindow.IsLoaded)
                {
                    quickpresWindow.Reset();
                    quickpresWindow.Hide();
                }
                if (userCaseWindow!= null && userCaseWindow.IsLoaded)
                {
                    userCaseWindow.Close();
                }
                if (caseMessage != null && caseMessage.IsLoaded)
                {
                    caseMessage.Close();
                }
                // A chat control that exists is always reset. Only a loaded one takes the task
                // inline; otherwise the mission dialog is used.
                if (chatControl != null)
                {
                    chatControl.Reset();
                    if (chatControl.IsLoaded)
                    {
                        winMain.ShowChatControl();
                        chatControl.OnNewTask();
                    }
                    else
                    {
                        // LoadMissionWindow is modal, so the restore step below runs only after
                        // the mission dialog closes.
                        LoadMissionWindow();
                    }
                }
                else
                {
                    LoadMissionWindow();
                }


                // A minimised window is restored. Otherwise it is brought forward with
                // SetForegroundWindow.
                if (winMain.WindowState == WindowState.Minimized)
                {
                    winMain.WindowState = WindowState.Normal;
                }
                else
                {
                    WindowsApi.SetForegroundWindow(new WindowInteropHelper(winMain).Handle);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// A picture-only out-prescription business sends the request to the out window, always as
        /// true. Any other picture-only business passes args.data as a bool to the e-prescription
        /// window. Otherwise the chat control, created here if missing, gets the bool.
        /// </summary>
        public void HandleRequestTalkCommand(ServerEventArgs args)
        {
            try
            {
                if(BusinessDmn.Instance.onlyPicture && BusinessDmn.Instance.secBusinessType == (int)PcSecBusiType.PC_OUT_PRESCRIPTION_BUSINESS)
                {
                    var outPresWindow = ViewIocFactory.GetInstance("OutPresWindow") as OutPresWindow;

                    if (outPresWindow.IsLoaded)
                    {
                        outPresWindow.RequestTalk(true);
                    }
                }
                else if (BusinessDmn.Instance.onlyPicture)
                {
                    if (electPresWindow != null )
                    {
                        electPresWindow.RequestTalk((bool)args.data);
                    }
                }
                else
                {

                    if (chatControl == null)
                    {
                        chatControl = new UI.Chat.ChatControl();
                    }
                    chatControl.RequestTalk((bool)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// The position text goes to the chat control if one exists, loaded or not.
        /// </summary>
        public void HandleUserPositionCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null)
                {
                    chatControl.ShowUserPosition((string)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// A loaded mission dialog takes priority. Closing it ends its modal loop, and the chat
        /// task is cancelled only when no mission dialog is open.
        /// </summary>
        public void HandleUserCancelCommand(ServerEventArgs args)
        {
            try
            {
                if(misson!=null && misson.IsLoaded)
                {
                    misson.Close();
                }else if(chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.CancelTask();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Picture start, progress and video open and close act only on a loaded chat control.
        /// </summary>
        public void HandlePicStartCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.ShowPictureStart((string)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        public void HandleShowPercentCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.ShowPicturePercent((PicturePercent)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// args.data is object[] {long id, string path}. A null id ignores the command. The picture
        /// goes to the chat control even when it is not loaded.
        /// </summary>
        public void HandlePicFinishCommand(ServerEventArgs args)
        {
            try
            {
                object[] tmp = (object[])args.data;
                if (tmp[0] == null) return;
                if (chatControl != null)
                {
                    chatControl.ShowPicture((long)tmp[0],(string)tmp[1]);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        public void HandleCloseVideoCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.CloseVideo(true);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        public void HandleOpenVideoCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.OpenVideo();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Ends the assignment in the chat control and both prescription windows, then opens the
        /// leave dialog with args.data or a default text. A declined dialog calls Exit. An accepted
        /// one resumes a pending or active pause.
        /// </summary>
        public void HandleLeaveCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.IsAssign = false;
                }
                if(electPresWindow != null && electPresWindow.IsLoaded)
                {
                    electPresWindow.OnLeave();
                }
                if (hisElectPresWindow != null && hisElectPresWindow.IsLoaded)
                {
                    hisElectPresWindow.OnLeave();
                }
                string msg = args.data as string;
                if (string.IsNullOrEmpty(msg))
                {
                    msg = "你有一笔业务没有接收，已处于离开状态";
                }
                if (!ShowLeave(msg))
                {
                    Exit();
                }
                if (busi.IsWaitPause() || busi.IsPause())
                {
                    busi.Resume();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// HomePage always exists here, so only IsLoaded decides whether the disconnect banner is
        /// shown. The wait count is then reset to 0.
        /// </summary>
        public void HandleDisConnectCommand(ServerEventArgs args)
        {
            try
            {
                if (HomePage != null && HomePage.IsLoaded)
                {
                    HomePage.DisConnect();
                }
                if(WinMain != null)
                {
                    WinMain.ShowWait(0);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Unlike DisConnect, ReConnect is called even when the home page is not loaded.
        /// </summary>
        public void HandleReConnectCommand(ServerEventArgs args)
        {
            try
            {
                if (HomePage != null)
                {
                    HomePage.ReConnect();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Only a Mild_Therapy business shows the position-failure text; other types ignore the
        /// timeout.
        /// </summary>
        public void HandlePositionTimeOutCommand(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null)
                {
                    if(BusinessDmn.Instance.busiType == (int)BusinessType.Mild_Therapy)
                    {
                        chatControl.ShowUserPosition("获取用户位置失败");
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Commands of this type are queued to this handler, which does nothing with them.
        /// </summary>
        public void HandleAvDebugInfoCommand(ServerEventArgs args)
        {
        }

        /// <summary>
        /// Looks up an open consult tab by busiId. Type 8 removes a message from its chat window;
        /// any other type adds one. If the tab is not loaded, its navigation item is highlighted.
        /// Without a tab, the message center or the home page unread count is updated.
        /// </summary>
        public void HandlePushMessage(ServerEventArgs args)
        {
            try
            {
                PushMessage msg = args.data as PushMessage;
                WorkStation.UI.Main.NavigationItem nItem = winMain.FindIntChatControl(msg.busiId);
                if (nItem != null && nItem.ControlObject != null)
                {
                    WorkStation.UI.INTConsult.INTChatControl sender = nItem.ControlObject as WorkStation.UI.INTConsult.INTChatControl;
                    if (msg.type == 8)
                    {
                        sender.intChatWindow.ShowDeleteMessage(msg);
                    }
                    else
                    {
                        sender.intChatWindow.ShowNewMessage(msg);
                    }

                    // The message is delivered even to an unloaded tab, and the highlight tells
                    // the user it has news.
                    if (!sender.IsLoaded)
                    {
                        nItem.HighLight();
                    }
                }
                else if (nItem == null)
                {
                    // Reads the homePage field, not the property. A home page that was never built
                    // throws here, and the error is only logged.
                    if (!homePage.IsLoaded)
                    {
                        winMain.HomePageHighLight();
                    }
                    if (MessageListControl != null && MessageListControl.IsLoaded)
                    {
                        messageListControl.ShowNewMessage(msg);
                        messageListControl.ShowUnreadSum();
                    }
                    else
                    {
                        // Example: a current unread count of 3 becomes 4.
                        HomePage.ShowUnreadFlag(HomePage.GetUnreadCount() + 1);
                    }
                }

                // Every push, routed or not, restores or forwards the main window.
                if (winMain.WindowState == WindowState.Minimized)
                {
                    winMain.WindowState = WindowState.Normal;
                }
                else
                {
                    WindowsApi.SetForegroundWindow(new WindowInteropHelper(winMain).Handle);
                }

            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Ignored once shutdown has set isWaitToClose. A pharmacist with automatic WxCMode review
        /// is never paused. Otherwise the doctor is marked away with Leave(1), and the leave dialog
        /// decides between Exit and Resume.
        /// </summary>
        public void HandleNotHereCommand(ServerEventArgs args)
        {
            try
            {
                
                if (!busi.statusdata.isWaitToClose)
                {
                    if (systemDmn.Instance.AutoDealWxCModePres && DoctorDmn.Instance.IsPharmacist)
                    {
                        PelveNo.Instance.WriteLog("HandleNotHereCommand 如果是机器人自动审方，且是药师，那么一直不操作也不设置暂离");
                        return;
                    }
                    else
                    {
                        busi.Leave(1);
                        if (!ShowLeave("你长时间没有操作电脑，已处于暂停服务状态"))
                        {
                            Exit();
                        }
                        if (busi.IsWaitPause() || busi.IsPause())
                        {
                            busi.Resume();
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
        /// Saves the chat control's symptom record with false, only while the control is loaded.
        /// </summary>
        public void HandleSaveInfo(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null && chatControl.IsLoaded)
                {
                    chatControl.symptonRecord.SaveInfo(false);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Skipped for onlyPictureType "2" and for out-prescription businesses. Otherwise the
        /// payload is cached, the window loaded, and the same string shown in it.
        /// </summary>
        public void HandleElecPres(ServerEventArgs args)
        {
            try
            {
                if (BusinessDmn.Instance.onlyPictureType != "2"&& BusinessDmn.Instance.secBusinessType!=(int)PcSecBusiType.PC_OUT_PRESCRIPTION_BUSINESS)
                {
                    cachElectPres = args.data as string;
                    LoadElectPresWindow();
                    electPresWindow.ShowElectPres((string)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// args.data is the queue length as a boxed int, passed to the main window. Any other type
        /// throws and is logged.
        /// </summary>
        public void HandleWaitNumCommand(ServerEventArgs args)
        {
            try
            {
                int num = (int)args.data;
                if (winMain != null)
                {
                    winMain.ShowWait(num);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        #region 视频咨询拒绝
        /// <summary>
        /// The refusal value is unboxed as an int and handed to the chat control.
        /// </summary>
        public void HandleRefuseApptCall(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null)
                {
                    chatControl.ApptUserRefused((int)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        #endregion
        /// <summary>
        /// Uses the homePage field, so the count is dropped until the home page exists.
        /// </summary>
        public void HandleReportNum(ServerEventArgs args)
        {
            try
            {
                if (homePage != null)
                {
                    homePage.ShowReportCount((int)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Bitrates arrive as a double array and go to the chat control if one exists.
        /// </summary>
        public void HandleAVBitrats(ServerEventArgs args)
        {
            try
            {
                if (chatControl != null)
                {
                    chatControl.ShowBitrates((double[])args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// The end status code is unboxed as an int for the main window.
        /// </summary>
        public void HandleEndBusinessStatus(ServerEventArgs args)
        {
            try
            {   
                if (WinMain != null)
                {
                    WinMain.ShowEndBusiStatus((int)args.data);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Sends the duplicate-login text on "ShowForceExitNotice", which OnShowForceExitNotice
        /// handles. The user's confirmation there leads to Exit.
        /// </summary>
        public void HandleDisServerLoginFaild(ServerEventArgs args)
        {
            try
            {
                PelveNo.Instance.WriteLog("HandleDisServerLoginFaild 信息到达");
                var msg = "检测到重复登录，您可能已在其他电脑登录，请检查后重试。";

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(msg, "ShowForceExitNotice");
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Converts four epoch-second fields to formatted text and uploads them with the request
        /// type, end type and queued flag. The upload is skipped when BusiId is empty, and a
        /// non-numeric BusiId throws in Convert.ToInt64 and is logged.
        /// </summary>
        public void HandlePcLogInfo(ServerEventArgs args)
        {
            try
            {
                var pcLog = args.data as PcLogVo;

                System.DateTime dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Unspecified);
                // Adds a fixed 28800 seconds, eight hours, before formatting. For example, a
                // LoginTime of 3600 becomes 32400 seconds after the epoch start, 09:00:00 on the
                // epoch's first day.
                dtStart = dtStart.AddSeconds(pcLog.LoginTime + 28800);
                string begintime = dtStart.ToString("yyyy-MM-dd HH:mm:ss");

                dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Unspecified);
                dtStart = dtStart.AddSeconds(pcLog.MatchTime + 28800);
                string occurtime = dtStart.ToString("yyyy-MM-dd HH:mm:ss");

                dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Unspecified);
                dtStart = dtStart.AddSeconds(pcLog.RecvTime + 28800);
                string filtertime = dtStart.ToString("yyyy-MM-dd HH:mm:ss");

                dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Unspecified);
                dtStart = dtStart.AddSeconds(pcLog.EndTime + 28800);
                string handletime = dtStart.ToString("yyyy-MM-dd HH:mm:ss");

                // IsNullOrEmpty treats a null and an empty BusiId the same; neither uploads.
                if (!string.IsNullOrEmpty(pcLog.BusiId))
                {
                    BusinessModule.Business.GetInstance().UploadPcLogInfo(Convert.ToInt64(pcLog.BusiId), pcLog.RequestType, begintime, occurtime, filtertime, handletime, pcLog.EndType, pcLog.RequestQueued);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// args.data is the room status as a boxed int. ShowRtcOperateNotice opens the window only
        /// for 0 and otherwise updates an open one.
        /// </summary>
        public void HandleRtcRoomStatus(ServerEventArgs args)
        {
            try
            {
                var code = (int)args.data;
                ShowRtcOperateNotice(code);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
    }
}
