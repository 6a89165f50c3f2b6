/*
 * Builds the workstation home page: a side menu whose entries depend on the signed-in account's
 * role and permission flags, a doctor info panel, a drug search box, an income panel and a central
 * MainArea that normally shows one page at a time. Init is queued on the dispatcher from the
 * Loaded handler. It fills the menu, picks a starting page, sizes the income rows and may require
 * accepting a service notice before continuing. Every page change goes through OnMenuSelected,
 * whether it comes from a click, from Init, from the training prompt or from SelectMainMenu. That
 * method maps a MainMenuType value to a page, gets the page from Controler.GetInstance() or
 * creates it with new, and keeps it in a field for reuse. The third-party consult and audit pages
 * share one ThirdHealthContainerControl and are tracked in healthes so that only the selected one
 * keeps full size, while the remaining public methods are callbacks that update status, badges,
 * the training prompt and collected income data.
 */
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Auxiliary;
using RALTEVEX.Domain.WebService;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using WorkStation.UI.About;
using WorkStation.UI.Consult;
using WorkStation.UI.DYReport;
using WorkStation.UI.MessageCenter;
using WorkStation.UI.RvPlan;
using WorkStation.UI.Schedule;
using WorkStation.UI.ScheduleOld;
using WorkStation.UI.SignBusiness;
using WorkStation.UI.SignUser;
using WorkStation.UI.Training;
using WorkStation.UI.User;
using WorkStation.UI.INTConsult;
using BusinessModule;
using WorkStation.UI.SelnoTo;
using WorkStation.UI.Eleme;
using WorkStation.UI.CyvaRiaHealth;
using WorkStation.UI.VelvibexHealth;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// HomePageControl.xaml 的交互逻辑
    /// </summary>
    public partial class HomePageControl : UserControl
    {
        /// <summary>
        /// Filled from Controler.GetInstance().ConsultListControl the first time ConsultInWorking
        /// is selected, then reused while it stays loaded.
        /// </summary>
        private ConsultListControl consultListControl;
        /// <summary>
        /// Same control type as consultListControl but taken from Controler's PresListControl
        /// property and shown for the PerConsult entry.
        /// </summary>
        private ConsultListControl presListControl;
        /// <summary>
        /// Overwritten on every MyFan or Contract selection with SignUserListControl or
        /// SignUserListControl2, so it refers to whichever of the two lists was shown last.
        /// </summary>
        private SignUserListControl signUserListControl;
        /// <summary>
        /// Overwritten on every PhotoConsultInworking or PhotoConsultOver selection with
        /// INTConsultListControl or INTConsultListControl2, so it always holds the list shown last.
        /// </summary>
        private INTConsultListControl intconsultListControl;
        private MessageListControl messageListControl;
        /// <summary>
        /// Fetched from Controler the first time the Drug case runs and kept afterwards.
        /// </summary>
        private DrugSearch.DrugCheckControl drugControl;
        private RvPlanListControl rvPlanListControl;
        /// <summary>
        /// Created with new on the first About selection and reused after that.
        /// </summary>
        private AboutPage aboutPage;
        private SearchUser searchUser;
        /// <summary>
        /// Two ScheduleControl classes from different namespaces: this one serves MySchedule and
        /// the next serves OldschedulManage.
        /// </summary>
        private Schedule.ScheduleControl scheduleControl; 
        private ScheduleOld.ScheduleControl oldScheduleControl;
        private ApptConsultList apptContsultListControl;
        private RealConsultList realContsultListControl;
        private ReportListControl reportListControl;
        private SignBuinessListControl signBusinessListContorl;
        private TrainingControl trainingControl;
        private SelnoToControl selnoToControl;
        /// <summary>
        /// The third-party pages from here to velvibexHealthControl are created with new on first
        /// use, placed in healthContainerControl.SelnoTo and then recorded in healthes.
        /// </summary>
        private AliPresControl aliPresControl;
        private CyvaRiaHealthControl cyvaRiaHealthControl;
        private ElemeHealthControl elemeHealthControl;
        private CyvariaPresControl cyvariaPresControl;
        private VelvibexHealthControl velvibexHealthControl;
        /// <summary>
        /// One container shared by every third-party case; it is sized from MainArea only when
        /// first created, and later selections resize the page inside it but not the container.
        /// </summary>
        private ThirdHealthContainerControl healthContainerControl;
        /// <summary>
        /// Unlike the third-party pages, this audit page goes straight into MainArea and is never
        /// added to healthes.
        /// </summary>
        private PresAuditControl presAuditControl;
        //临床路径指南
        private CommonWebControl clinicalPathControl;
        
        /// <summary>
        /// Created inside Init and placed in the drugSearchInput panel; it is not read anywhere
        /// else here.
        /// </summary>
        private DrugSearchIpnutControl searchInput;
        /// <summary>
        /// Becomes true only at the end of a successful Init delegate. It stays false if the
        /// delegate throws or the service notice is declined, so a later Loaded event runs Init
        /// again.
        /// </summary>
        private bool bInit = false;
        /// <summary>
        /// True from the moment Init is called until its queued delegate finishes, covering the
        /// time the delegate waits in the dispatcher queue.
        /// </summary>
        private bool isIniting = false;
        /// <summary>
        /// Every third-party page that has ever been shown; HideOtherHealthes walks this list, and
        /// entries are only ever added, never removed.
        /// </summary>
        private List<UserControl> healthes = new List<UserControl>();
        public HomePageControl()
        {
            // Creates the XAML elements (mainMenu, MainArea, doctorInfo and the income rows) that
            // Init and OnMenuSelected use later.
            InitializeComponent();
        }

        /// <summary>
        /// Returns at once: the real work is queued with BeginInvoke and runs later on the
        /// control's UI thread, so callers cannot rely on the menu existing when Init returns.
        /// </summary>
        public void Init()
        {
            // Set before queuing, so a Loaded event that arrives while the delegate is still
            // waiting does not queue a second initialisation.
            isIniting = true;
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                // An exception anywhere in the block is swallowed by the empty catch. The finally
                // still clears isIniting, so a failed run leaves bInit false and a later Loaded
                // event can retry.
                try
                {
                    // Hooks menu clicks and refresh requests to this control before any entry is
                    // added.
                    mainMenu.ItemSelectedEvent += OnMenuSelected;
                    mainMenu.RefreshAction = OnMenuRefresh;
                    // The income panel calls these delegates to show or hide incomeTip.
                    doctorIncome.ShowTipEvent = OnShowIncomeTip;
                    doctorIncome.HideTipEvent = OnHideIncomeTip;
                    #region 添加菜单
                    // The first slot depends on role. Doctors may get the Ali consult entry and
                    // non-doctors the Cyvaria prescription-audit entry. The same split is repeated
                    // in the next block for the Cyvaria consult and Velvibex audit entries.
                    if (DoctorDmn.Instance.IsDoctor)
                    {
                        //咨询
                        if (DoctorDmn.Instance.permissionDmn.HasSelnoToPermission())
                        {
                            // Top-level entries pass -1 as their first argument, and child entries
                            // pass their group's MainMenuType value instead, as the VideoConsult,
                            // GraphicConsult and My groups below do.
                            mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.SelnoTo), false, "阿里问诊", "/Image/Main/selnoto.png", "/Image/Main/selnoto_w.png", true, true);
                        }
                    }
                    else
                    {
                        // Non-doctors skip the doctor-only consult entry and can get an audit
                        // entry instead, subject to HasCyvariaWebPresAudit.
                        if (DoctorDmn.Instance.permissionDmn.HasCyvariaWebPresAudit())
                        {
                            // The last argument, !mainMenu.HasItem(), is true only while nothing
                            // has been added yet, so it is true only for whichever conditional
                            // entry happens to come first.
                            mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.CyvariaWebPresAudit), false, "美团审方", "/Image/Main/selnoto.png", "/Image/Main/selnoto_w.png", true, !mainMenu.HasItem());
                        }
                    }

                    // The second role split; as in the block above, the doctor branch checks a
                    // consult permission and the other branch checks an audit permission.
                    if (DoctorDmn.Instance.IsDoctor)
                    {
                        //咨询
                        if (DoctorDmn.Instance.permissionDmn.HasCyvariaPermission())
                        {
                            // The doctor consult entries all use the same pair of icon paths, so
                            // only the label tells them apart in the menu.
                            mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.CyvaRiaHealth), false, "美团问诊", "/Image/Main/selnoto.png", "/Image/Main/selnoto_w.png", true, !mainMenu.HasItem());
                        }
                    }
                    else
                    {
                        // Checks HasPinganWebPresAudit, which is the same permission the
                        // default-page logic further down tests for its second pharmacist choice.
                        if (DoctorDmn.Instance.permissionDmn.HasPinganWebPresAudit())
                        {
                            mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.CyvariaWebPresAudit2), false, "泰康审方", "/Image/Main/selnoto.png", "/Image/Main/selnoto_w.png", true, !mainMenu.HasItem());
                        }
                    }
                    
                    // Both this entry and the next require IsDoctor together with their own
                    // permission; there is no non-doctor alternative for them.
                    if (DoctorDmn.Instance.IsDoctor && DoctorDmn.Instance.permissionDmn.HasELeMeThirdDataModePermission())
                    {
                        mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.ElemeHealth), false, "饿了么问诊", "/Image/Main/selnoto.png", "/Image/Main/selnoto_w.png", true, !mainMenu.HasItem());
                    }

                    if (DoctorDmn.Instance.IsDoctor && DoctorDmn.Instance.permissionDmn.HasPinDuoDuoPermission())
                    {
                        mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.PddHealth), false, "拼多多问诊", "/Image/Main/selnoto.png",
                            "/Image/Main/selnoto_w.png", true, !mainMenu.HasItem());
                    }

                    // The same empty-menu expression sits in an earlier argument here; it is true
                    // only if none of the conditional entries above was added.
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.MessageCenter), false, "消息中心", "/Image/Main/msg.png", "/Image/Main/msg_w.png", !mainMenu.HasItem());
                    // isAnalyzesReport, isVillage and isSchedu are compared with 1, so any other
                    // value leaves the related entry out of the menu.
                    if (DoctorDmn.Instance.isAnalyzesReport == 1)
                    {
                        mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.Report), false, "健康报告", "/Image/Main/checkreport.png", "/Image/Main/checkreport_s.png");
                    }
                    /**
                     * 菜单1 视频咨询
                     */
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.VideoConsult), true, "视频咨询", "/Image/Main/consult_icon.png", "/Image/Main/consult_icon_s.png");
                    // These three children go under the VideoConsult entry; selecting a child
                    // reaches OnMenuSelected with its own MainMenuType value.
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.VideoConsult), Convert.ToInt32(MainMenuType.RealConsult), false, "实时咨询订单");
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.VideoConsult), Convert.ToInt32(MainMenuType.ApptConsult), false, "预约咨询订单");
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.VideoConsult), Convert.ToInt32(MainMenuType.ConsultInWorking), false, "电子病历");
                    // Prescription review is added as a child of VideoConsult only when the
                    // account is a pharmacist.
                    if (DoctorDmn.Instance.IsPharmacist)
                    {
                        mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.VideoConsult), Convert.ToInt32(MainMenuType.PerConsult), false, "处方审核");
                    }

                    /**
                    * 菜单2 图文咨询
                    */
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.GraphicConsult), true, "图文咨询", "/Image/Main/intconsult_icon.png", "/Image/Main/intconsult_icon_s.png");
                    // The two GraphicConsult children map to PhotoConsultInworking and
                    // PhotoConsultOver, which reload their list every time they are selected.
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.GraphicConsult), Convert.ToInt32(MainMenuType.PhotoConsultInworking), false, "咨询中");
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.GraphicConsult), Convert.ToInt32(MainMenuType.PhotoConsultOver), false, "已结束");
                    /**
                     * 菜单3 我的用户
                     */
                    if (DoctorDmn.Instance.IsPharmacist && DoctorDmn.Instance.permissionDmn.HasWebPresAudit())
                    {
                        // Needs both the pharmacist role and the HasWebPresAudit permission.
                        mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.WebPresAudit), false, "后台审方", "/Image/Main/pres_audit.png", "/Image/Main/pres_audit_s.png");
                    }
                    // RevisitPlan is always added at top level, after the optional audit entry and
                    // before the My group.
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.RevisitPlan), false, "回访计划", "/Image/Main/rvPlan_b.png", "/Image/Main/rvPlan_w.png");
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.My), true, "我的用户", "/Image/Main/signuser_icon.png", "/Image/Main/signuser_icon_s.png");
                    if (DoctorDmn.Instance.isVillage == 1)
                    {
                        // Added only when isVillage is 1, so it comes first among the My children
                        // when present.
                        mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.My), Convert.ToInt32(MainMenuType.VillageClinicUser), false, "门诊用户");
                    }
                    // MyFan and Contract are always added, and each shows one of two separate
                    // SignUserListControl instances.
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.My), Convert.ToInt32(MainMenuType.MyFan), false, "我的粉丝");
                    mainMenu.AddMenuItem(Convert.ToInt32(MainMenuType.My), Convert.ToInt32(MainMenuType.Contract), false, "签约用户");
                    /**
                     * 菜单6 我的排班
                     */
                    if (DoctorDmn.Instance.isSchedu == 1)
                    {
                        // The two schedule entries share icons: MySchedule needs isSchedu equal to
                        // 1, while OldschedulManage below is always added.
                        mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.MySchedule), false, "排班管理(预约)", "/Image/Main/schedule_icon.png", "/Image/Main/schedule_icon_s.png");
                    }
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.OldschedulManage), false, "排班管理", "/Image/Main/schedule_icon.png", "/Image/Main/schedule_icon_s.png");
                    /**
                     * 菜单7 培训学习
                     */
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.Training), false, "培训学习", "/Image/Main/training_icon.png", "/Image/Main/training_icon_s.png");
                    // The clinical path guide entry depends on HasClinicalPathwayPermission and
                    // opens a web page whose address comes from the server configuration.
                    if (DoctorDmn.Instance.permissionDmn.HasClinicalPathwayPermission())
                    {
                        mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.ClinicalPathGuide), false, "临床路径指南", "/Image/Main/pres_audit.png", "/Image/Main/pres_audit_s.png");
                    }

                    /**
                     * 菜单8 关于软件
                     */
                    mainMenu.AddMenuItem(-1, Convert.ToInt32(MainMenuType.About), false, "关于软件", "/Image/Main/about_icon.png", "/Image/Main/about_icon_s.png");
                    #endregion

                    // The doctor panel is filled before the default page is chosen, from the
                    // converted DoctorDmn data.
                    doctorInfo.SetDoctorInfo(DoctorDmn.Instance.ConvertToDoctor());
                    #region 切换到默认菜单
                    // The default page follows a fixed priority. For pharmacists it is Cyvaria
                    // audit, then Velvibex audit, and otherwise no page is chosen. For everyone
                    // else it is Ali consult, then Cyvaria consult, then the message center.
                    if (DoctorDmn.Instance.IsPharmacist)
                    {
                        if (DoctorDmn.Instance.permissionDmn.HasCyvariaWebPresAudit())
                        {
                            // Each branch builds MenuItemSelectArgs with only type set and passes
                            // a null sender, the same way SelectMainMenu does.
                            var arg = new MenuItemSelectArgs();
                            // The numeric types here go straight into OnMenuSelected's switch, so
                            // they show a page only if they equal one of its MainMenuType cases;
                            // any other value falls to the default branch and leaves MainArea
                            // unchanged.
                            arg.type = 24;
                            // OnMenuSelected queues another dispatcher operation, so the chosen
                            // page is not shown at this point. It is shown only once the
                            // dispatcher gets to that queued work.
                            OnMenuSelected(null, arg);
                        }
                        else if (DoctorDmn.Instance.permissionDmn.HasPinganWebPresAudit()) //泰康审方
                        {
                            var arg = new MenuItemSelectArgs();
                            arg.type = 25;
                            OnMenuSelected(null, arg);
                        }
                    }else if(DoctorDmn.Instance.permissionDmn.HasSelnoToPermission())
                    {
                        var arg = new MenuItemSelectArgs();
                        arg.type = 21;
                        OnMenuSelected(null, arg);
                    }
                    else if (DoctorDmn.Instance.permissionDmn.HasCyvariaPermission())
                    {
                        var arg = new MenuItemSelectArgs();
                        arg.type = 22;
                        OnMenuSelected(null, arg);
                    }
                    else
                    {
                        var arg = new MenuItemSelectArgs();
                        arg.type = 6;
                        OnMenuSelected(null, arg);
                    }
                    // 获取服务类别和收益信息
                    Business.GetInstance().GetDoctorCollectInfo();
                    // The null-conditional combined with != true treats a null Instance the same
                    // as a non-cooperating account and collapses the income rows.
                    if (DoctorDmn.Instance?.IsCooperateDoctor() != true)
                    {
                        // Rows with height 0 take no space, so the income panel and its separator
                        // disappear from the layout.
                        rdIncomeInfo.Height = new GridLength(0);
                        rdIncomeSep.Height = new GridLength(0);
                    }
                    else
                    {
                        // Cooperating accounts get a 160-pixel income row and a 1-pixel separator
                        // line.
                        rdIncomeInfo.Height = new GridLength(160);
                        rdIncomeSep.Height = new GridLength(1);
                    }
                    #endregion

                    /*药品搜索框*/
                    searchInput = new DrugSearchIpnutControl();
                    // A new input is created on every run of the delegate and added to
                    // drugSearchInput.
                    drugSearchInput.Children.Add(searchInput);

                    // The notice appears only when serviceNoticeUrl is non-empty; a null Instance
                    // also skips it.
                    if (!string.IsNullOrEmpty(DoctorDmn.Instance?.serviceNoticeUrl))
                    {
                        // 弹窗提示服务合同
                        ServiceNoticeWindow window = new ServiceNoticeWindow();
                        // ShowDialog blocks this delegate until the window closes and then reads
                        // its Flag.
                        window.ShowDialog();
                        // When Flag is false the main window is closed, and the return skips the
                        // training query, so bInit stays false.
                        if (!window.Flag)
                        {
                            Controler.GetInstance().CloseMainWindow();
                            return;
                        }
                    }

                    //查询未完成的培训
                    Business.GetInstance().GetNewTrainingCount(DoctorDmn.Instance.account, this);
                    // Reached only when nothing above threw and the notice, if it was shown, was
                    // accepted. The training query just before this line is the last step of
                    // initialisation.
                    bInit = true;
                }
                catch
                {

                }
                finally
                {
                    // Runs on success, on a swallowed exception and on the early return after a
                    // declined notice, so isIniting never stays true.
                    isIniting = false;
                }

            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs Init only when initialisation has neither finished nor been queued, so
                // loading the control into the visual tree again does not rebuild the menu.
                if (!bInit && !isIniting)
                {
                    this.Init();
                }
            }
            catch (Exception ex)
            {
                // Only failures while queuing can land here; exceptions inside the queued delegate
                // are swallowed by Init's own catch.
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void OnShowIncomeTip()
        {
            // Visible and Hidden switch only the tip's visibility; with Hidden it keeps its layout
            // space.
            incomeTip.Visibility = Visibility.Visible;
        }

        private void OnHideIncomeTip()
        {
            incomeTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set by OnMenuSelected to the type of each request, including types that match no case.
        /// </summary>
        public int MainMenuItemTag { get; set; }

        /// <summary>
        /// 菜单刷新（方便打开界面时需要从接口取数据时）
        /// </summary>
        /// <param name="menuId"></param>
        public void OnMenuRefresh(int menuId)
        {
            // menuId is never read: every refresh request refreshes the shared third-party
            // container, and it does nothing until the first third-party page has created that
            // container.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                this.healthContainerControl?.Refresh();

            });

        }

        /// <summary>
        /// Central page switch. Every case either changes child-menu state or replaces MainArea's
        /// content with one page.
        /// </summary>
        public void OnMenuSelected(object sender, MenuItemSelectArgs args)
        {
            // The switch is queued instead of run inline, so it happens on the UI thread after the
            // caller returns, even when the caller is itself running in a dispatcher operation.
            this.Dispatcher.BeginInvoke((Action)
                delegate
                {
                    // Any exception inside the switch is swallowed, leaving MainArea in whatever
                    // state the failing case had reached.
                    try
                    {
                        // A null args makes this cast throw, and the catch below absorbs it, so
                        // nothing on screen changes.
                        MainMenuItemTag = (int)args?.type;
                        switch (args?.type)
                        {
                            case (int)MainMenuType.VideoConsult:
                                // When expand is 1, ShowChildMenu gets 99; any other value passes
                                // the group's own number (0 here, 1 for GraphicConsult, 2 for My).
                                // Unlike the other two groups, this one leaves MainArea untouched.
                                if (args.expand == 1)
                                {
                                    mainMenu.ShowChildMenu(99);
                                }
                                else
                                {
                                    mainMenu.ShowChildMenu(0);
                                }

                                break;
                            case (int)MainMenuType.GraphicConsult:
                                // GraphicConsult and My empty MainArea when their group is
                                // toggled, so no page stays visible until a child is chosen.
                                MainArea.Children.Clear();
                                if (args.expand == 1)
                                {
                                    mainMenu.ShowChildMenu(99);
                                }
                                else
                                {
                                    mainMenu.ShowChildMenu(1);
                                }

                                break;
                            case (int)MainMenuType.My:
                                MainArea.Children.Clear();
                                if (args.expand == 1)
                                {
                                    mainMenu.ShowChildMenu(99);
                                }
                                else
                                {
                                    mainMenu.ShowChildMenu(2);
                                }

                                break;
                            case (int)MainMenuType.Drug://已经是在医院，则不需要检测了
                                // Cached-page pattern used by most list cases. If the field holds
                                // a page that is already loaded, the selection does nothing, so
                                // clicking the current page again keeps it and its data. Otherwise
                                // MainArea is cleared, the page is fetched only if the field is
                                // null, sized to MainArea's current actual size and added.
                                if (drugControl == null || !drugControl.IsLoaded)
                                {
                                    // Clearing before adding keeps MainArea to a single child,
                                    // which is also what makes the previously shown page report
                                    // IsLoaded false next time.
                                    MainArea.Children.Clear();
                                    if (drugControl == null)
                                    {
                                        drugControl = Controler.GetInstance().DrugControl;
                                    }
                                    drugControl.Width = MainArea.ActualWidth;
                                    drugControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(drugControl);
                                }
                                break;
                            case (int)MainMenuType.PhotoConsultInworking://图文
                                // Unlike the cached cases, the two consult lists always rebuild:
                                // their items are cleared and reloaded on every selection, even
                                // when the same entry is chosen again.
                                MainArea.Children.Clear();
                                intconsultListControl = Controler.GetInstance().INTConsultListControl;
                                intconsultListControl.Width = MainArea.ActualWidth;
                                intconsultListControl.Height = MainArea.ActualHeight;
                                // Tag and title mark the variant on the control; PhotoConsultOver
                                // below does the same with a separate Controler instance and
                                // GetEndConsults.
                                intconsultListControl.Tag = (int)MainMenuType.PhotoConsultInworking;
                                intconsultListControl.title.Content = "图文咨询 - 咨询中";
                                intconsultListControl.ListArea.Children.Clear();
                                intconsultListControl.GetConsults();
                                MainArea.Children.Add(intconsultListControl);
                                break;
                            case (int)MainMenuType.PhotoConsultOver:
                                MainArea.Children.Clear();
                                // INTConsultListControl2 is a separate property, so the
                                // in-progress and finished lists are different objects that both
                                // pass through intconsultListControl.
                                intconsultListControl = Controler.GetInstance().INTConsultListControl2;
                                intconsultListControl.Width = MainArea.ActualWidth;
                                intconsultListControl.Height = MainArea.ActualHeight;
                                intconsultListControl.Tag = (int)MainMenuType.PhotoConsultOver;
                                intconsultListControl.title.Content = "图文咨询 - 已结束";
                                intconsultListControl.ListArea.Children.Clear();
                                intconsultListControl.GetEndConsults();
                                MainArea.Children.Add(intconsultListControl);
                                break;
                            case (int)MainMenuType.MessageCenter:
                                // Follows the cached-page pattern, but the list items are cleared
                                // after the page is re-added and nothing here reloads them.
                                if (messageListControl == null || !messageListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (messageListControl == null)
                                    {
                                        messageListControl = Controler.GetInstance().MessageListControl;
                                    }
                                    messageListControl.Width = MainArea.ActualWidth;
                                    messageListControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(messageListControl);
                                    messageListControl.ListArea.Children.Clear();
                                }
                                break;
                            case (int)MainMenuType.MyFan:
                                MainArea.Children.Clear();
                                // MyFan and Contract also skip the IsLoaded check, so each
                                // selection re-adds the page and calls Refresh again.
                                signUserListControl = Controler.GetInstance().SignUserListControl;
                                signUserListControl.Width = MainArea.ActualWidth;
                                signUserListControl.Height = MainArea.ActualHeight;
                                signUserListControl.Tag = (int)MainMenuType.MyFan;
                                signUserListControl.title.Content = "我的用户 - 我的粉丝";
                                MainArea.Children.Add(signUserListControl);
                                // Refresh runs after the page is already in MainArea; the revisit
                                // plan case below refreshes before adding instead.
                                signUserListControl.Refresh();
                                break;
                            case (int)MainMenuType.Contract:
                                MainArea.Children.Clear();
                                signUserListControl = Controler.GetInstance().SignUserListControl2;
                                signUserListControl.Width = MainArea.ActualWidth;
                                signUserListControl.Height = MainArea.ActualHeight;
                                signUserListControl.Tag = (int)MainMenuType.Contract;
                                signUserListControl.title.Content = "我的用户 - 签约用户";
                                MainArea.Children.Add(signUserListControl);
                                signUserListControl.Refresh();
                                break;
                            case (int)MainMenuType.RevisitPlan:
                                if (rvPlanListControl == null || !rvPlanListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (rvPlanListControl == null)
                                    {
                                        rvPlanListControl = Controler.GetInstance().RvPlanListControl;
                                    }
                                    rvPlanListControl.Width = MainArea.ActualWidth;
                                    rvPlanListControl.Height = MainArea.ActualHeight;
                                    // Refresh is called only when the page is being re-added, not
                                    // when it is already showing.
                                    rvPlanListControl.Refresh();
                                    MainArea.Children.Add(rvPlanListControl);
                                }
                                break;
                            case (int)MainMenuType.About:
                                if (aboutPage == null || !aboutPage.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (aboutPage == null)
                                    {
                                        aboutPage = new AboutPage();
                                    }
                                    aboutPage.Width = MainArea.ActualWidth;
                                    aboutPage.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(aboutPage);
                                }
                                break;
                            case (int)MainMenuType.VillageClinicUser:
                                // Same cached pattern as above, with Refresh called after the page
                                // is added.
                                if (searchUser == null || !searchUser.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (searchUser == null)
                                    {
                                        searchUser = Controler.GetInstance().SearchUserControl;
                                    }
                                    searchUser.Width = MainArea.ActualWidth;
                                    searchUser.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(searchUser);
                                    searchUser.Refresh();
                                }
                                break;
                            case (int)MainMenuType.ConsultInWorking:
                                // ConsultInWorking, ApptConsult, MySchedule, RealConsult,
                                // PerConsult, Report, Business and OldschedulManage all use the
                                // cached pattern unchanged, with no refresh call.
                                if (consultListControl == null || !consultListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (consultListControl == null)
                                    {
                                        consultListControl = Controler.GetInstance().ConsultListControl;
                                    }
                                    consultListControl.Width = MainArea.ActualWidth;
                                    consultListControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(consultListControl);
                                }
                                break;
                            case (int)MainMenuType.ApptConsult://预约咨询
                                if (apptContsultListControl == null || !apptContsultListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (apptContsultListControl == null)
                                    {
                                        apptContsultListControl = Controler.GetInstance().ApptConsultList;
                                    }
                                    apptContsultListControl.Width = MainArea.ActualWidth;
                                    apptContsultListControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(apptContsultListControl);
                                }
                                break;
                            case (int)MainMenuType.MySchedule://新排班
                                if (scheduleControl == null || !scheduleControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (scheduleControl == null)
                                    {
                                        scheduleControl = Controler.GetInstance().ScheduleControl;
                                    }
                                    scheduleControl.Width = MainArea.ActualWidth;
                                    scheduleControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(scheduleControl);
                                }
                                break;
                            case (int)MainMenuType.RealConsult:
                                if (realContsultListControl == null || !realContsultListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (realContsultListControl == null)
                                    {
                                        realContsultListControl = Controler.GetInstance().RealConsultList;
                                    }
                                    realContsultListControl.Width = MainArea.ActualWidth;
                                    realContsultListControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(realContsultListControl);
                                }

                                break;
                            case (int)MainMenuType.PerConsult:
                                if (presListControl == null || !presListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (presListControl == null)
                                    {
                                        presListControl = Controler.GetInstance().PresListControl;
                                    }
                                    presListControl.Width = MainArea.ActualWidth;
                                    presListControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(presListControl);
                                }

                                break;
                            case (int)MainMenuType.Report:
                                if (reportListControl == null || !reportListControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (reportListControl == null)
                                    {
                                        reportListControl = Controler.GetInstance().ReportListControl;
                                    }
                                    reportListControl.Width = MainArea.ActualWidth;
                                    reportListControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(reportListControl);
                                }
                                break;
                            case (int)MainMenuType.Business:
                                if (signBusinessListContorl == null || !signBusinessListContorl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (signBusinessListContorl == null)
                                    {
                                        signBusinessListContorl = Controler.GetInstance().SignBuinessListControl;
                                    }
                                    signBusinessListContorl.Width = MainArea.ActualWidth;
                                    signBusinessListContorl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(signBusinessListContorl);
                                }
                                break;
                            case (int)MainMenuType.OldschedulManage:
                                if (oldScheduleControl == null || !oldScheduleControl.IsLoaded)
                                {
                                    MainArea.Children.Clear();
                                    if (oldScheduleControl == null)
                                    {
                                        oldScheduleControl = Controler.GetInstance().OldScheduleControl;
                                    }
                                    oldScheduleControl.Width = MainArea.ActualWidth;
                                    oldScheduleControl.Height = MainArea.ActualHeight;
                                    MainArea.Children.Add(oldScheduleControl);
                                }
                                break;
                            case (int)MainMenuType.Training:
                                // Training is allowed only while the service is paused, as
                                // reported by Business.IsPause().
                                if (!Business.GetInstance().IsPause())
                                {
                                    // When not paused, a notice is shown and the menu item that
                                    // raised the event is deselected through sender, so the
                                    // current page in MainArea stays.
                                    Controler.GetInstance().ShowNotice("只有暂停服务状态下可以进行培训", 1.5);
                                    (sender as WorkStation.UI.Chat.MainMenuItem).IsSelected = false;
                                }
                                else
                                {
                                    // Inside the paused branch the usual cached-page pattern
                                    // applies.
                                    if (trainingControl == null || !trainingControl.IsLoaded)
                                    {
                                        MainArea.Children.Clear();
                                        if (trainingControl == null)
                                        {
                                            trainingControl = Controler.GetInstance().TrainingControl;
                                        }
                                        trainingControl.Width = MainArea.ActualWidth;
                                        trainingControl.Height = MainArea.ActualHeight;
                                        MainArea.Children.Add(trainingControl);
                                        // ShowInfo is called with the account each time the page
                                        // is re-added, and the training badge is reset to 0 right
                                        // after.
                                        trainingControl.ShowInfo(DoctorDmn.Instance.account);
                                        mainMenu.ShowUnreadFlag((int)MainMenuType.Training, 0);

                                    }

                                }

                                break;
                            case (int)MainMenuType.SelnoTo:
                                // Every third-party case follows the same steps: clear MainArea,
                                // create the shared container once, put it back into MainArea,
                                // create its page once and add it to the container's SelnoTo
                                // panel, size the page, record it in healthes and shrink the
                                // others.
                                MainArea.Children.Clear();
                                if (healthContainerControl == null)
                                {
                                    healthContainerControl = new ThirdHealthContainerControl();
                                    // The container takes MainArea's size only at creation; a
                                    // later resize of MainArea is not applied to it by these
                                    // cases.
                                    healthContainerControl.Width = MainArea.ActualWidth;
                                    healthContainerControl.Height = MainArea.ActualHeight;
                                }
                                if (!MainArea.Children.Contains(healthContainerControl))
                                {
                                    MainArea.Children.Add(healthContainerControl);
                                }
                                if (selnoToControl == null)
                                {
                                    selnoToControl = new SelnoToControl();
                                }
                                // SelnoTo keeps every third-party page ever added, so one
                                // container can hold several pages at once, with only the current
                                // one at full size.
                                if (!healthContainerControl.SelnoTo.Children.Contains(selnoToControl))
                                {
                                    healthContainerControl.SelnoTo.Children.Add(selnoToControl);
                                }
                                // Width follows MainArea each time. When IsTelConsult is true the
                                // height is cut by a fixed 51, so a MainArea 800 high gives a page
                                // 749 high.
                                selnoToControl.Width = MainArea.ActualWidth;
                                if (BusinessDmn.Instance.IsTelConsult())
                                {
                                    selnoToControl.Height = MainArea.ActualHeight - 51;
                                }
                                else
                                {
                                    selnoToControl.Height = MainArea.ActualHeight;
                                }

                                // Adds the page only once, so healthes never holds duplicates
                                // however often the entry is selected.
                                if (!healthes.Contains(selnoToControl))
                                {
                                    healthes.Add(selnoToControl);
                                }

                                // Must run after the sizing above, because it leaves the current
                                // page as sized here and shrinks every other recorded page.
                                HideOtherHealthes(selnoToControl);
                                break;

                            case (int)MainMenuType.CyvaRiaHealth:
                                MainArea.Children.Clear();
                                if (healthContainerControl == null)
                                {
                                    healthContainerControl = new ThirdHealthContainerControl();
                                    healthContainerControl.Width = MainArea.ActualWidth;
                                    healthContainerControl.Height = MainArea.ActualHeight;
                                }
                                if (!MainArea.Children.Contains(healthContainerControl))
                                {
                                    MainArea.Children.Add(healthContainerControl);
                                }
                                if (cyvaRiaHealthControl == null)
                                {
                                    cyvaRiaHealthControl = new CyvaRiaHealthControl();
                                }
                                if (!healthContainerControl.SelnoTo.Children.Contains(cyvaRiaHealthControl))
                                {
                                    healthContainerControl.SelnoTo.Children.Add(cyvaRiaHealthControl);
                                }
                                cyvaRiaHealthControl.Width = MainArea.ActualWidth;
                                if (BusinessDmn.Instance.IsTelConsult())
                                {
                                    // This case subtracts healthContainerControl.TeleHeight rather
                                    // than the fixed 51, so the cut follows whatever value the
                                    // container holds.
                                    cyvaRiaHealthControl.Height = MainArea.ActualHeight - healthContainerControl.TeleHeight;
                                }
                                else
                                {
                                    cyvaRiaHealthControl.Height = MainArea.ActualHeight;
                                }

                                if (!healthes.Contains(cyvaRiaHealthControl))
                                {
                                    healthes.Add(cyvaRiaHealthControl);
                                }

                                HideOtherHealthes(cyvaRiaHealthControl);
                                break;
                            //后台审方
                            case (int)MainMenuType.WebPresAudit:
                                // The audit page is placed directly in MainArea and sized only
                                // when first created; healthes is not touched, so third-party
                                // pages keep their last sizes while it is shown.
                                MainArea.Children.Clear();
                                if (presAuditControl == null)
                                {
                                    presAuditControl = new PresAuditControl();
                                    presAuditControl.Width = MainArea.ActualWidth;
                                    presAuditControl.Height = MainArea.ActualHeight;
                                }
                                if (MainArea.Children.Contains(presAuditControl))
                                {
                                    return;
                                }
                                MainArea.Children.Add(presAuditControl);
                                break;
                            case (int)MainMenuType.CyvariaWebPresAudit://美团审方
                                MainArea.Children.Clear();
                                if (healthContainerControl == null)
                                {
                                    healthContainerControl = new ThirdHealthContainerControl();
                                    healthContainerControl.Width = MainArea.ActualWidth;
                                    healthContainerControl.Height = MainArea.ActualHeight;
                                }
                                // Here the page is created before the container is re-added, but
                                // the result is the same as in the other third-party cases.
                                if (cyvariaPresControl == null)
                                {
                                    cyvariaPresControl = new CyvariaPresControl();
                                }
                                if (!MainArea.Children.Contains(healthContainerControl))
                                {
                                    MainArea.Children.Add(healthContainerControl);
                                }
                                if (!healthContainerControl.SelnoTo.Children.Contains(cyvariaPresControl))
                                {
                                    healthContainerControl.SelnoTo.Children.Add(cyvariaPresControl);
                                }
                                cyvariaPresControl.Width = MainArea.ActualWidth;
                                if (BusinessDmn.Instance.IsTelConsult())
                                {
                                    // Uses the fixed 51 cut, like the SelnoTo case.
                                    cyvariaPresControl.Height = MainArea.ActualHeight - 51;
                                }
                                else
                                {
                                    cyvariaPresControl.Height = MainArea.ActualHeight;
                                }

                                if (!healthes.Contains(cyvariaPresControl))
                                {
                                    healthes.Add(cyvariaPresControl);
                                }

                                HideOtherHealthes(cyvariaPresControl);
                                break;
                            case (int)MainMenuType.CyvariaWebPresAudit2://泰康审方
                                MainArea.Children.Clear();
                                if (healthContainerControl == null)
                                {
                                    healthContainerControl = new ThirdHealthContainerControl();
                                    healthContainerControl.Width = MainArea.ActualWidth;
                                    healthContainerControl.Height = MainArea.ActualHeight;
                                }
                                if (!MainArea.Children.Contains(healthContainerControl))
                                {
                                    MainArea.Children.Add(healthContainerControl);
                                }
                                // Hosts aliPresControl and otherwise repeats the steps of the
                                // other third-party cases.
                                if (aliPresControl == null)
                                {
                                    aliPresControl = new AliPresControl();
                                }
                                if (!healthContainerControl.SelnoTo.Children.Contains(aliPresControl))
                                {
                                    healthContainerControl.SelnoTo.Children.Add(aliPresControl);
                                }
                                aliPresControl.Width = MainArea.ActualWidth;
                                if (BusinessDmn.Instance.IsTelConsult())
                                {
                                    aliPresControl.Height = MainArea.ActualHeight - 51;
                                }
                                else
                                {
                                    aliPresControl.Height = MainArea.ActualHeight;
                                }

                                if (!healthes.Contains(aliPresControl))
                                {
                                    healthes.Add(aliPresControl);
                                }

                                HideOtherHealthes(aliPresControl);
                                break;

                            case (int)MainMenuType.PddHealth://拼多多问诊
                                MainArea.Children.Clear();
                                if (healthContainerControl == null)
                                {
                                    healthContainerControl = new ThirdHealthContainerControl();
                                    healthContainerControl.Width = MainArea.ActualWidth;
                                    healthContainerControl.Height = MainArea.ActualHeight;
                                }
                                if (!MainArea.Children.Contains(healthContainerControl))
                                {
                                    MainArea.Children.Add(healthContainerControl);
                                }

                                // This case hosts velvibexHealthControl in the shared container.
                                if (velvibexHealthControl == null)
                                {
                                    velvibexHealthControl = new VelvibexHealthControl();
                                }
                                if (!healthContainerControl.SelnoTo.Children.Contains(velvibexHealthControl))
                                {
                                    healthContainerControl.SelnoTo.Children.Add(velvibexHealthControl);
                                }
                                velvibexHealthControl.Width = MainArea.ActualWidth;
                                if (BusinessDmn.Instance.IsTelConsult())
                                {
                                    velvibexHealthControl.Height = MainArea.ActualHeight - 51;
                                }
                                else
                                {
                                    velvibexHealthControl.Height = MainArea.ActualHeight;
                                }

                                if (!healthes.Contains(velvibexHealthControl))
                                {
                                    healthes.Add(velvibexHealthControl);
                                }

                                HideOtherHealthes(velvibexHealthControl);
                                break;
                            case (int)(MainMenuType.ElemeHealth)://饿了么问诊
                                MainArea.Children.Clear();
                                if (healthContainerControl == null)
                                {
                                    healthContainerControl = new ThirdHealthContainerControl();
                                    healthContainerControl.Width = MainArea.ActualWidth;
                                    healthContainerControl.Height = MainArea.ActualHeight;
                                }
                                if (!MainArea.Children.Contains(healthContainerControl))
                                {
                                    MainArea.Children.Add(healthContainerControl);
                                }
                                if (elemeHealthControl == null)
                                {
                                    elemeHealthControl = new ElemeHealthControl();
                                }
                                if (!healthContainerControl.SelnoTo.Children.Contains(elemeHealthControl))
                                {
                                    healthContainerControl.SelnoTo.Children.Add(elemeHealthControl);
                                }
                                elemeHealthControl.Width = MainArea.ActualWidth;
                                if (BusinessDmn.Instance.IsTelConsult())
                                {
                                    // Subtracts TeleHeight, as the CyvaRiaHealth case does.
                                    elemeHealthControl.Height = MainArea.ActualHeight - healthContainerControl.TeleHeight;
                                }
                                else
                                {
                                    elemeHealthControl.Height = MainArea.ActualHeight;
                                }

                                if (!healthes.Contains(elemeHealthControl))
                                {
                                    healthes.Add(elemeHealthControl);
                                }

                                HideOtherHealthes(elemeHealthControl);
                                break;
                            case (int)MainMenuType.ClinicalPathGuide:
                                // The clinical path page is handled by a helper rather than
                                // inline.
                                AddClinicalPathCtrl();
                                break;
                            default:

                                // Unmatched types change nothing apart from MainMenuItemTag, which
                                // was already set.
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                );
        }

        /// <summary>
        /// 增加临床路径指南控件
        /// </summary>
        private void AddClinicalPathCtrl()
        {
            // Clears MainArea first, so the guide page replaces whatever was shown.
            MainArea.Children.Clear();
            if (clinicalPathControl == null)
            {
                clinicalPathControl = new CommonWebControl();
                // The address is read from the server configuration only when the control is first
                // created, so a later configuration change does not reach the existing control.
                clinicalPathControl.WebUrl = systemDmn.Instance.ServerConfig.clinical_pathway_url;
                clinicalPathControl.Width = MainArea.ActualWidth;
                clinicalPathControl.Height = MainArea.ActualHeight;
            }
            if (!MainArea.Children.Contains(clinicalPathControl))
            {
                MainArea.Children.Add(clinicalPathControl);
            }
        }

        private void HideOtherHealthes(UserControl current)
        {
            // Only pages already recorded in healthes are touched, and the current page keeps the
            // size the caller set.
            foreach (UserControl uc in healthes)
            {
                if (uc != current)
                {
                    // Pages that are not current are shrunk to 1x1 instead of removed, so they
                    // stay children of SelnoTo in the visual tree.
                    uc.Width = 1;
                    uc.Height = 1;
                }
            }
        }

        public void ShowChat()
        {

        }

        // 断网回调
        public void DisConnect()
        {
            // Sets the offline status on any disconnect, whatever the pause state.
            doctorInfo.SetDoctorStatus(DoctorStatus.Offiline);
        }

        public void ReConnect()
        {
            // Being paused or waiting to pause both map to the Pause status after reconnecting;
            // any other state becomes Online.
            if (Business.GetInstance().IsWaitPause() || Business.GetInstance().IsPause())
            {
                UILog.GetLog().WriteLog("ReConnect 执行成功设置医生状态为暂离");
                doctorInfo.SetDoctorStatus(DoctorStatus.Pause);
            }
            else
            {
                UILog.GetLog().WriteLog("ReConnect 执行成功设置医生状态为在线");
                doctorInfo.SetDoctorStatus(DoctorStatus.Online);
            }
        }

        public void Resume()
        {
            // Unlike ReConnect, this sets Online without checking the pause state.
            UILog.GetLog().WriteLog("Resume 执行成功设置医生状态为在线");
            doctorInfo.SetDoctorStatus(DoctorStatus.Online);
        }

        public void ShowUnreadFlag(int count)
        {
            // The badge count goes to the MessageCenter entry; GetUnreadCount reads it back from
            // the same entry.
            mainMenu.ShowUnreadFlag((int)MainMenuType.MessageCenter, count);
        }

        public void ShowReportCount(int count)
        {
            // Report badge updates target the Report entry, which Init adds only when
            // isAnalyzesReport is 1.
            mainMenu.ShowUnreadFlag((int)MainMenuType.Report, count);
        }

        public int GetUnreadCount()
        {
            // Returns the count held by the menu, not a value stored in this control.
            return mainMenu.GetUnreadCount((int)MainMenuType.MessageCenter);
        }

        public void ShowTrainingCount(bool result, Exception error, int count)
        {
            // result reports whether the query worked. For example, with result true and count 3
            // the Training entry shows 3 and the user is asked whether to train now. Confirming
            // keeps the paused state and opens Training; any other outcome calls Resume.
            if (result)
            {
                if (count > 0)
                {
                    CommandLog.GetLog().WriteLog("用户有未完成的培训，提示用户");
                    mainMenu.ShowUnreadFlag((int)MainMenuType.Training, count);
                    bool confirm = false;
                    // The dialog reports the user's choice through the ref argument, so confirm
                    // stays false unless it sets it.
                    Controler.GetInstance().ShowTrainingNotice(ref confirm);
                    if (confirm)
                    {
                        CommandLog.GetLog().WriteLog("用户选择“现在去培训”保持暂离状态");
                        // The account stays paused here, so the Training case's IsPause check lets
                        // the page open.
                        Controler.GetInstance().ShowManuualCloseNotice("当前暂离中，不会有业务接进来，完成培训后请手动切换回空闲状态", false);
                        //自动切换到培训界面：培训学习
                        var arg = new MenuItemSelectArgs();
                        arg.type = (int)MainMenuType.Training;
                        // Passes a null sender, the same way Init and SelectMainMenu select pages.
                        OnMenuSelected(null, arg);
                    }
                    else
                    {
                        CommandLog.GetLog().WriteLog("用户选择“下次再说”恢复在线状态");
                        // Resume receives null both here and in the two branches below.
                        Business.GetInstance().Resume(null);
                    }
                }
                else
                {
                    CommandLog.GetLog().WriteLog("用户没有未完成的培训，恢复在线状态");
                    Business.GetInstance().Resume(null);
                }

            }
            else
            {
                CommandLog.GetLog().WriteLog("查询用户未完成培训失败，恢复在线状态");
                Business.GetInstance().Resume(null);
                // On failure the account is resumed first and then the error message is shown.
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }
        }


        public void ShowDoctorBusinessDetail(object data)
        {
            // A null argument is ignored and the panel keeps its previous data.
            if (data == null) return;
            // A non-null object of another type becomes null through the as cast and is still
            // passed on to the panel.
            var collectInfo = data as CollectInfoVo;
            this.doctorInfo.SetDoctorCollectInfo(collectInfo);
        }

        //设置选中的menu
        public void SelectMainMenu(int menuId)
        {
            // Builds arguments with only type set and goes through the same queued switch as a
            // click, with a null sender.
            MenuItemSelectArgs args = new MenuItemSelectArgs();
            args.type = menuId;
            OnMenuSelected(null, args);
        }
    }
}
