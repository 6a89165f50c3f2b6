/*
 * Shows one consultation record (a HistoryBusiness) as a WPF card: customer details, symptom,
 * diagnosis, advice, recommended drugs, payment state, evaluation or feedback, return-visit state,
 * a voice recording and the avatar. The record comes in through the constructor or SetBusinessInfo
 * and is held in m_busi, which every handler reads and several methods write back to.
 * UserControl_Loaded fills the labels and starts requests on the Business singleton, passing this
 * control. The public methods ShowBusinessDrugs, ShowUserInfo, SetHasRevisit, OnPayResult,
 * ShowReply and ShowAppeal take in results and update the fields that later menu actions depend
 * on, such as rcmds, userInfo and hasReturnVisit. A slide-out dockMenu opens on hover or click,
 * and its selections reach OnMenuSelected as integer codes; audit mode (bAudit) keeps the menu
 * closed and hides some details.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using BusinessModule;
using WorkStation.UI.DrugSearch;
using RALTEVEX.Tools;
using RALTEVEX.Log;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.ChatUI.Views;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Busi.Poster.ViewModel;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// ConsultControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultControl : UserControl
    {
        /// <summary>
        /// Stores the record and mode, then wires the dock menu's selection event and a Messenger
        /// subscription. The subscription is registered with this control as the recipient.
        /// </summary>
        public ConsultControl(HistoryBusiness busi, int busiType, bool bAudit = false)
        {
            InitializeComponent();
            m_busi = busi;
            this.busiType = busiType;
            this.bAudit = bAudit;
            dockMenu.ItemSelectedEvent += this.OnMenuSelected;
            // Every card registered for the "ShowPresPreview" token gets each broadcast, so the
            // busiId comparison makes sure only the card showing that record opens its preview.
            // m_busi is read when the message arrives, so after SetBusinessInfo the card matches
            // the new record.
            Messenger.Default.Register<long>(this, "ShowPresPreview", busiId =>
            {
                if (busiId == m_busi.busiId)
                {
                    // Called with null sender and args, which the handler never reads. The same
                    // userType, busiType and drug-list checks as a real click still apply.
                    AuditResult_PreviewMouseUp(null, null);
                }
            });
        }
        /// <summary>
        /// 重新设置当前问诊信息
        /// </summary>
        public void SetBusinessInfo(HistoryBusiness busi, int busiType, bool bAudit = false)
        {
            m_busi = busi;
            this.busiType = busiType;
            this.bAudit = bAudit;
            // The fields above change at once, but the labels change later on the dispatcher.
            // Because the lambda reads m_busi when it runs, two quick calls both show the later
            // record.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AuditResult.Foreground = GetPresStatusColor(m_busi.presStatus);
                AuditResult.Content = BusinessModule.Business.GetInstance().GetPresStatus(m_busi.presStatus);
                DeductReason.Text = m_busi.deductReason;
                isValidPres.Text = m_busi.validType == true ? "是" : "否";
                // The appeal button is only ever made visible here. That happens when the status
                // text is exactly "审核不通过" and the logged-in account is a doctor.
                if (AuditResult.Content?.ToString() == "审核不通过" && DoctorDmn.Instance.IsDoctor == true)
                {
                    SaveAppeal.Visibility = System.Windows.Visibility.Visible;

                    if (string.IsNullOrEmpty(m_busi.appealContent) == false)
                    {
                        SaveAppealText.Text = "(已申诉)";
                    }
                }

                // Recomputes PayStatus for the new record and may enable the deduct menu item.
                ConfirmPayDeal();
            }));
        }

        /// <summary>
        /// The record behind the card. ShowInfo, ShowReply and ShowAppeal update its fields so that
        /// later dialogs open with the edited values.
        /// </summary>
        private RALTEVEX.Domain.WebService.HistoryBusiness m_busi;
        private int busiType;
        /// <summary>
        /// Counts ShowBusinessDrugs calls, including ones with empty results. UserControl_Loaded
        /// asks for drugs again only while the count is below 2, so repeated Loaded events stop
        /// fetching after two replies.
        /// </summary>
        private int CheckDrugCount = 0;
        private Business business = Business.GetInstance();
        /// <summary>
        /// -1 means no return-visit answer has arrived yet, 0 means there is no return visit, and
        /// any other value is the return-visit id. rvStatus stays -1 until an answer comes in; 0
        /// means in progress.
        /// </summary>
        private int hasReturnVisit = -1;
        private int rvStatus = -1;
        /// <summary>
        /// Drugs of this record, converted to DrugInfo. A non-empty list means a prescription
        /// exists; more than 5 entries selects the traditional prescription preview.
        /// </summary>
        private List<DrugInfo> rcmds = new List<DrugInfo>();
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Return-visit actions stay enabled only for userType 0 with a phone number of exactly
            // 11 characters. A 10-character number disables both items.
            if (m_busi.userType != 0 || string.IsNullOrEmpty(m_busi.phoneNum) || m_busi.phoneNum.Length != 11)
            {
                dockMenu.ReturnVisitItem.IsEnabled = false;
                dockMenu.ReturnVisitPlanItem.IsEnabled = false;
            }
            SolidColorBrush brush = new SolidColorBrush();
            // A new brush is built on each entry, and the animation always starts from the fixed
            // grey. Entering again mid-fade therefore restarts from grey rather than from the
            // current colour.
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(220, 224, 226), Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            Edge.BorderBrush = brush;

            SolidColorBrush cvBrush = new SolidColorBrush();
            ColorAnimation cvAni = new ColorAnimation(Colors.White, Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.2)));
            cvBrush.BeginAnimation(SolidColorBrush.ColorProperty, cvAni);
            cvMore.Background = cvBrush;
            imgMore.Source = new BitmapImage(new Uri("/Image/Consult/icon_more_s.png", UriKind.Relative));

            if (bAudit == true)
                return;

            // The menu only opens from fully closed, so entering while it is half-open does not
            // restart it.
            if (dockMenu.ActualWidth == 0)
            {
                DoubleAnimation widthAni = new DoubleAnimation(0, 100, new Duration(TimeSpan.FromSeconds(0.1)));
                dockMenu.BeginAnimation(UserControl.WidthProperty, widthAni);
                // The left margin moves by -100 as the width grows to 100, so the menu widens to
                // the left by the same amount.
                ThicknessAnimation marginAni = new ThicknessAnimation(new Thickness(0), new Thickness(-100, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.1)));
                dockMenu.BeginAnimation(UserControl.MarginProperty, marginAni);
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(50, 127, 207), Color.FromRgb(220, 224, 226), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            Edge.BorderBrush = brush;

            SolidColorBrush cvBrush = new SolidColorBrush();
            ColorAnimation cvAni = new ColorAnimation(Color.FromRgb(50, 127, 207), Colors.White, new Duration(TimeSpan.FromSeconds(0.2)));
            cvBrush.BeginAnimation(SolidColorBrush.ColorProperty, cvAni);
            cvMore.Background = cvBrush;
            imgMore.Source = new BitmapImage(new Uri("/Image/Consult/icon_more.png", UriKind.Relative));

            if (bAudit == true)
                return;

            // With only a target value given, width and margin animate from wherever they are now.
            // Leaving during the opening animation therefore closes smoothly from the partial
            // width.
            DoubleAnimation widthAni = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.2)));
            dockMenu.BeginAnimation(UserControl.WidthProperty, widthAni);
            ThicknessAnimation marginAni = new ThicknessAnimation(new Thickness(0), new Duration(TimeSpan.FromSeconds(0.2)));
            dockMenu.BeginAnimation(UserControl.MarginProperty, marginAni);
        }

        public void OnMenuSelected(object sender, MenuItemSelectArgs args)
        {
            // Any exception from a menu action is swallowed, so a failed action leaves the card as
            // it was without a message.
            try
            {
                switch (args.type)
                {
                    // Code 0 opens the symptom editor with the current values. The phone falls
                    // back to phoneNum when custPhone is empty, and this control is passed along;
                    // ShowInfo takes the same kind of fields back.
                    case 0:
                        Controler.GetInstance().LoadSymptonWindow(m_busi.busiId, busiType, this, m_busi.syptmFlag, m_busi.symptom,
                            m_busi.pharmAdvice, m_busi.custName, m_busi.custSex, m_busi.monthAge, m_busi.weight, (String.IsNullOrEmpty(m_busi.custPhone) == true ? m_busi.phoneNum : m_busi.custPhone), m_busi.isOwner);
                        break;
                    // Code 1 records feedback, except for busiType 7. The second argument is 1 for
                    // userType 0 and 2 otherwise, and OnEvalSubmit receives the result.
                    case 1:
                        if (m_busi.busiType == 7)
                        {
                            Controler.GetInstance().ShowNotice("该业务无需反馈", 1.5);
                            return;
                        }
                        {
                            Controler.GetInstance().LoadEvalWindowEx(m_busi.busiId, m_busi.userType == 0 ? 1 : 2, "", OnEvalSubmit);
                        }
                        break;
                    // Code 2 replies to a user evaluation and does nothing when the evaluation is
                    // null or blank. Label_MouseUp does the same thing.
                    case 2:
                        if (!(m_busi.evaluation != null && m_busi.evaluation.Trim().Length > 0))
                            return;
                        {
                            bool bConfirm = false;
                            String sReply = "";
                            Controler.GetInstance().LoadReplyWindow(ref bConfirm, ref sReply, m_busi.pharmReply, m_busi.evaluation, Window.GetWindow(this));
                            if (bConfirm)
                            {
                                Business.GetInstance().UploadBusiReply(m_busi.busiId, sReply, this);
                            }
                        }
                        break;
                    // Code 3 deducts the fee after confirmation. If couponId and couponCode are
                    // both set, the coupon route is used. A couponId that is not numeric makes
                    // Convert.ToInt64 throw, which the outer catch swallows before the item is
                    // disabled.
                    case 3:
                        if (Controler.GetInstance().ShowChoice("确定要扣费吗？"))
                        {
                            if (!string.IsNullOrEmpty(m_busi.couponId) && !string.IsNullOrEmpty(m_busi.couponCode))
                            {
                                business.UpdateWxCoupon(m_busi.busiId, m_busi.userId, Convert.ToInt64(m_busi.couponId),
                                                    m_busi.couponCode, this);
                            }
                            else
                            {
                                // The fifth argument is 0 for userType 1 and 1 for any other
                                // userType.
                                business.WebConfirmPay(m_busi.busiId, m_busi.ticketId, 0, 1,
                                                   m_busi.userType == 1 ? 0 : 1, m_busi.code, this);
                            }
                            // Disabled as soon as the request is made; OnPayResult enables it
                            // again when the deduction fails.
                            dockMenu.lbConfirmPay.IsEnabled = false;
                        }
                        break;
                    // Code 4 opens the return-visit chat. Both branches make the same call;
                    // hasReturnVisit (0 to start a new visit, otherwise the existing id) and
                    // rvStatus tell the chat which case applies. Nothing happens until
                    // ShowUserInfo has supplied userInfo.
                    case 4:
                        if (hasReturnVisit == -1)//hasReturnVisit初始化为-1
                        {
                            return;
                        }
                        else if (hasReturnVisit == 0)
                        {
                            if (userInfo == null)
                                return;

                            Controler.GetInstance().LoadINTChatControl(hasReturnVisit, userInfo, null, null, 1, this.rvStatus,
                                this.m_busi, WindowLoadedCall);
                        }
                        else
                        {
                            if (userInfo == null)
                                return;

                            Controler.GetInstance().LoadINTChatControl(hasReturnVisit, userInfo, null, null, 1, this.rvStatus,
                                this.m_busi, WindowLoadedCall);
                        }
                        break;
                    case 5:
                        // Code 5 shows the return-visit plan dialog modally, blocking until it
                        // closes.
                        RvPlanTimeWin w = new RvPlanTimeWin(m_busi.userId, m_busi.busiId, 1);
                        w.ShowDialog();
                        break;

                    // Code 6 closes any record window this card opened earlier, so at most one is
                    // kept. The window is told whether the record has drugs, and its handle is
                    // passed to SetForegroundWindow.
                    case 6:
                        {
                            caseWindow?.Close();

                            caseWindow = new BusinessElectronicMedicalRecordWindow();
                            if (rcmds != null && rcmds.Count > 0)
                            {
                                caseWindow.SetBusiId(m_busi.busiId, true);
                            }
                            else
                            {
                                caseWindow.SetBusiId(m_busi.busiId, false);
                            }

                            WindowsApi.SetForegroundWindow(new WindowInteropHelper(caseWindow).Handle);
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called after a reply is saved. It marks the evaluation as mutual and stores the reply,
        /// so a later reply dialog opens with it filled in.
        /// </summary>
        public void ShowReply(string reply)
        {
            this.Evaluation.Text = "已互评";
            this.Evaluation.Foreground = Brushes.DarkGray;
            this.m_busi.pharmReply = reply;
            dockMenu.lbReplyEv.IsEnabled = false;
        }
        /// <summary>
        /// An empty appeal leaves both the label and the record unchanged.
        /// </summary>
        public void ShowAppeal(string appeal)
        {
            if (string.IsNullOrEmpty(appeal) == false)
            {
                SaveAppealText.Text = "(已申诉)";
                m_busi.appealContent = appeal;
            }
        }
        /// <summary>
        /// Applies values returned from the symptom editor. Only symptom, symptom key, advice,
        /// name, age and sex are written back to m_busi; weight, phone and relation are shown but
        /// not stored.
        /// </summary>
        public void ShowInfo(String symptonKey, String sympton, String advice, String UserName, String UserAge, String userSex, String userWeight, String userPhone, String userRelate)
        {
            int p = sympton.IndexOf(Environment.NewLine);
            this.MainAppeal.Text = sympton;
            // The symptom key is parsed into a diagnosis list and then formatted back into the
            // display string.
            diagnosis.Text = DiagnosisHelper.GetDiagnosisesStringFromList(DiagnosisHelper.GetDiagnosisesFromString(symptonKey));
            Advice.Text = advice;
            Customer.Content = business.FormatParam(UserName, ParamType.Name) + "，" +
                                            business.FormatParam(business.GetSexStr(userSex), ParamType.Sex) + "，" +
                                            business.FormatParam(UserAge, ParamType.Age) + "，" +
                                            business.FormatParam(userWeight, ParamType.Weight) + "," +
                                            business.FormatParam(userPhone, ParamType.Phone) + "," +
                                            business.FormatParam(userRelate, ParamType.Relate);

            this.m_busi.symptom = sympton;
            this.m_busi.syptmFlag = symptonKey;
            this.m_busi.pharmAdvice = advice;
            this.m_busi.custName = UserName;
            this.m_busi.custAge = UserAge;
            this.m_busi.custSex = userSex;
        }

        /// <summary>
        /// Clicking the more button toggles the menu. It opens only from width 0 and closes only
        /// from width 100, so clicks during an animation do nothing; audit mode never opens it.
        /// </summary>
        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (bAudit == true)
                return;

            if (m_busi.userType != 0)
            {
                dockMenu.ReturnVisitItem.IsEnabled = false;
                dockMenu.ReturnVisitPlanItem.IsEnabled = false;
            }

            if (dockMenu.ActualWidth == 0)
            {
                DoubleAnimation widthAni = new DoubleAnimation(0, 100, new Duration(TimeSpan.FromSeconds(0.1)));
                dockMenu.BeginAnimation(UserControl.WidthProperty, widthAni);
                ThicknessAnimation marginAni = new ThicknessAnimation(new Thickness(0), new Thickness(-100, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.1)));
                dockMenu.BeginAnimation(UserControl.MarginProperty, marginAni);
            }
            else if (dockMenu.ActualWidth == 100)
            {
                DoubleAnimation widthAni = new DoubleAnimation(100, 0, new Duration(TimeSpan.FromSeconds(0.1)));
                dockMenu.BeginAnimation(UserControl.WidthProperty, widthAni);
                ThicknessAnimation marginAni = new ThicknessAnimation(new Thickness(-100, 0, 0, 0), new Thickness(0), new Duration(TimeSpan.FromSeconds(0.1)));
                dockMenu.BeginAnimation(UserControl.MarginProperty, marginAni);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Drug requests depend on userType: GetBusinessDrugs for 0, GetPCBusinessDrugs for 1,
            // and none for any other value.
            if (CheckDrugCount < 2)
            {
                if (m_busi.userType == 0)
                {
                    BusinessModule.Business.GetInstance().GetBusinessDrugs(m_busi.busiId, this);
                }
                else if (m_busi.userType == 1)
                {
                    BusinessModule.Business.GetInstance().GetPCBusinessDrugs(m_busi.busiId, this);
                }
            }
            // For userType 0 it also requests user info, which fills userInfo through
            // ShowUserInfo. It requests the return-visit state only when phoneNum is not null.
            if (m_busi.userType == 0)
            {
                BusinessModule.Business.GetInstance().WebGetMobileUserInfoById(m_busi.userId, this);
                if (m_busi.phoneNum != null)
                    BusinessModule.Business.GetInstance().HasReturnVisit(m_busi.busiId, 1, this);
            }
            UserName.Text = business.FormatParam(m_busi.userName, ParamType.Name);
            UserName.ToolTip = business.FormatParam(m_busi.userName, ParamType.Name);
            // Weight is shown with one decimal, so 12 becomes "12.0". The relation part is left
            // empty in audit mode.
            Customer.Content = string.Format("{0}，{1}，{2}，{3}，{4}，{5}",
                                    business.FormatParam(m_busi.custName, ParamType.Name),
                                    business.FormatParam(business.GetSexStr(m_busi.custSex), ParamType.Sex),
                                    business.FormatParam(m_busi.custAge, ParamType.Age),
                                    business.FormatParam(string.Format("{0:0.0}", m_busi.weight), ParamType.Weight),
                                    business.FormatParam(String.IsNullOrEmpty(m_busi.custPhone) ? m_busi.phoneNum : m_busi.custPhone, ParamType.Phone),
                                    bAudit == true ? "" : business.FormatParam(m_busi.isOwner.ToString(), ParamType.Relate));

            BusiTime.Content = m_busi.startTime;
            // A symptom with six or more lines uses the two-line layout. For "a\nb\nc\nd\ne\nf"
            // the first line is "a，b" and the second is "c，d，e，f". Shorter symptoms go into one
            // label with line breaks replaced by "，".
            String[] data = m_busi.symptom?.Split('\n');
            if (data != null && data.Length >= 6)
            {
                string result1 = data[0] + "，" + data[1];
                string result2 = "";
                for (int i = 2; i < data.Length; i++)
                {
                    result2 += data[i];
                    if (i != (data.Length - 1))
                        result2 += "，";
                }
                normalLabel.Visibility = Visibility.Collapsed;
                doubleLabel.Visibility = Visibility.Visible;

                MainAppeal1.Text = result1.Replace("\r", "");
                MainAppeal2.Text = result2.Replace("\r", "");
            }
            else
            {
                MainAppeal.Text = m_busi.symptom?.Replace(Environment.NewLine, "，")?.Replace("\r", "");
            }

            this.diagnosis.Text = DiagnosisHelper.GetDiagnosisesStringFromList(DiagnosisHelper.GetDiagnosisesFromString(m_busi.syptmFlag));
            Advice.Text = m_busi.pharmAdvice;
            // busiType 2 shows the feedback grid with the deduct reason and disables replies.
            // Every other type shows the score and evaluation, where a grade of 0 reads "未评分" and
            // 4 reads "4分".
            if (busiType == 2)
            {
                this.FeedBackGrid.Visibility = Visibility.Visible;
                this.EvalGrid.Visibility = Visibility.Collapsed;
                dockMenu.DisableReplyEv();
                this.DeductReason.Text = m_busi.deductReason;
            }
            else
            {
                this.FeedBackGrid.Visibility = Visibility.Collapsed;
                this.EvalGrid.Visibility = Visibility.Visible;
                this.Pts.Content = m_busi.grade == 0 ? "未评分" : m_busi.grade.ToString() + "分";
                // Display priority: both reply and evaluation present gives "已互评", then the reply
                // alone, then the evaluation alone. With neither, the text stays as it was.
                if (m_busi.pharmReply != null && m_busi.pharmReply.Length > 0 && m_busi.evaluation != null && m_busi.evaluation.Length > 0)
                {
                    this.Evaluation.Text = "已互评";
                    this.Evaluation.Foreground = Brushes.DarkGray;
                }
                else if (m_busi.pharmReply != null && m_busi.pharmReply.Length > 0)
                {
                    this.Evaluation.Text = "我的回复：" + m_busi.pharmReply;
                }
                else if (m_busi.evaluation != null && m_busi.evaluation.Length > 0)
                {
                    this.Evaluation.Text = "用户评价：" + m_busi.evaluation;
                }
            }
            isValidPres.Text = m_busi.validType == true ? "是" : "否";
            // Uses the current culture's currency format with two decimals, followed by "元".
            deductAmount.Text = String.Format("{0:C2}元", m_busi.deductMoney);
            ConfirmPayDeal();

            // An empty endTag means no feedback yet. Otherwise endTag is shown and feedback can no
            // longer be given from the menu.
            if (string.IsNullOrEmpty(m_busi.endTag))
            {
                FeedBack.Text = "尚未反馈";
            }
            else
            {
                FeedBack.Text = m_busi.endTag;
                dockMenu.lbFeedBack.IsEnabled = false;
            }
            // Replying is allowed only when an evaluation exists and the text shows it is not yet
            // mutual.
            if (m_busi.evaluation == null || m_busi.evaluation.Trim().Length <= 0 || this.Evaluation.Text == "已互评")
                dockMenu.lbReplyEv.IsEnabled = false;
            // Refill is disabled in audit mode, or when the record's userType is not 0 and the
            // logged-in account is a doctor.
            if ((m_busi.userType != 0 && DoctorDmn.Instance.IsDoctor == true) || bAudit)
            {
                dockMenu.DisableRefill();
            }

            // These subscriptions are removed in UserControl_Unloaded, so each Loaded and Unloaded
            // pair leaves one handler each.
            miniPlayer.Mp3MediaEnded += new EventHandler(PlayEnded);
            miniPlayer.Mp3MediaError += new EventHandler(PlayError);

            try
            {
                if (m_busi.avatar != null)
                {
                    // The avatar loads asynchronously, and DownloadCompleted sets it when the
                    // download finishes. If the image is already available after EndInit, it is
                    // set right away. A bad URI throws and is swallowed, leaving the avatar
                    // unchanged.
                    BitmapImage bi = new BitmapImage();
                    bi.DownloadCompleted += new EventHandler(bi_DownloadCompleted);//异步加载，完成后处理
                    bi.BeginInit();
                    bi.UriSource = new Uri(m_busi.avatar);
                    bi.EndInit();
                    if (!bi.IsDownloading)
                    {//已加载
                        this.Avatar.Source = bi;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets PayStatus and may enable the deduct item; it never disables it. Coupon records use
        /// deductType: 0 means pending and 1 means done, and any other value leaves the text
        /// unchanged. Other records go by busiType: 2, 4 and 7 are deducted automatically, 3 and 5
        /// need a manual deduction, and the rest need none.
        /// </summary>
        private void ConfirmPayDeal()
        {
            // 微信预约单，购买 && 取消
            if (string.IsNullOrEmpty(m_busi.couponId) == false && string.IsNullOrEmpty(m_busi.couponCode) == false)
            {
                if (m_busi.deductType == 0)
                {
                    dockMenu.lbConfirmPay.IsEnabled = true;
                    PayStatus.Text = "尚未扣费";
                }
                else if (m_busi.deductType == 1)
                {
                    PayStatus.Text = "扣费成功";
                }
            }
            else
            {
                if (m_busi.busiType == 2 || m_busi.busiType == 4 || m_busi.busiType == 7)//咨询费自动扣费
                {
                    PayStatus.Text = "扣费成功";
                }
                else if (m_busi.busiType == 3 || m_busi.busiType == 5)//处方费需要手动扣费
                {
                    // 线上处方审核类型，并且登陆的账号是药师资质的账号，则为已扣便；其他情况按照原有逻辑不变
                    if (!string.IsNullOrEmpty(m_busi.endTag) && m_busi.endTag.Trim() == "线上处方审核" && RALTEVEX.Domain.DoctorDmn.Instance.IsPharmacist)
                    {
                        PayStatus.Text = "无需扣费";
                    }
                    else
                    {
                        dockMenu.lbConfirmPay.IsEnabled = true;
                        PayStatus.Text = "尚未扣费";
                    }
                }
                else
                {
                    PayStatus.Text = "无需扣费";
                }
            }
        }

        /// <summary>
        /// Runs when the asynchronous avatar download finishes; the sender is the BitmapImage
        /// started in UserControl_Loaded.
        /// </summary>
        private void bi_DownloadCompleted(object sender, EventArgs e)
        {
            this.Avatar.Source = (BitmapImage)sender;
        }

        /// <summary>
        /// Status 1 is shown in green, 2 in red, and any other value in black.
        /// </summary>
        public Brush GetPresStatusColor(int status)
        {
            Brush brush = Brushes.Black;
            switch (status)
            {
                case 1:
                    brush = Brushes.Green;
                    break;
                case 2:
                    brush = Brushes.Red;
                    break;
            }
            return brush;
        }

        /// <summary>
        /// The call is counted even when the result is empty. An empty result leaves rcmds and the
        /// labels as they were, without clearing them.
        /// </summary>
        public void ShowBusinessDrugs(List<BusinessDrug> drugs)
        {
            CheckDrugCount++;
            if (drugs == null || drugs.Count == 0)
            {
                return;
            }
            string drugString = "";
            rcmds.Clear();
            foreach (BusinessDrug drug in drugs)
            {
                DrugInfo d = new DrugInfo();
                d.drugid = drug.drugId;
                d.commonName = drug.drugName;
                d.companyName = drug.companyName;
                d.dosage = drug.dosage;
                d.spec = drug.spec;
                d.value = drug.drugNum;
                d.unit = drug.drugUnit;
                d.drugType = drug.drugType;
                d.otc = drug.otc;
                rcmds.Add(d);
                // Each name is followed by "，", and the last separator is cut off below. Drugs A
                // and B therefore show "A，B".
                drugString = drugString + drug.drugName + "，";
            }
            try
            {
                if (drugString.Length > 0)
                {
                    try
                    {
                        this.Recommand.Text = drugString.Substring(0, drugString.Length - 1);
                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog(string.Format("ShowBusinessDrugs ex1:{0}", ex.Message));
                    }
                    // Once drugs are known, the audit status is shown, coloured, and may offer the
                    // appeal button under the same rule as SetBusinessInfo.
                    this.AuditResult.Visibility = Visibility.Visible;
                    AuditResult.Content = BusinessModule.Business.GetInstance().GetPresStatus(m_busi.presStatus);
                    if (AuditResult.Content?.ToString() == "审核不通过" && DoctorDmn.Instance.IsDoctor == true)
                    {
                        SaveAppeal.Visibility = System.Windows.Visibility.Visible;

                        if (string.IsNullOrEmpty(m_busi.appealContent) == false)
                        {
                            SaveAppealText.Text = "(已申诉)";
                        }
                    }

                    AuditResult.Foreground = GetPresStatusColor(m_busi.presStatus);
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("ShowBusinessDrugs drugString.Length:{0}", drugString.Length));
                }
            }
            catch (Exception tempEx)
            {
                PelveNo.Instance.WriteLog("ShowBusinessDrugs tempEx:" + tempEx.Message);
            }
        }

        /// <summary>
        /// Does the same as menu code 2 when the evaluation label is clicked.
        /// </summary>
        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!(m_busi.evaluation != null && m_busi.evaluation.Trim().Length > 0))
                return;
            bool bConfirm = false;
            String sReply = "";
            Controler.GetInstance().LoadReplyWindow(ref bConfirm, ref sReply, m_busi.pharmReply, m_busi.evaluation, Window.GetWindow(this));
            if (bConfirm)
            {
                Business.GetInstance().UploadBusiReply(m_busi.busiId, sReply, this);
            }
        }

        /// <summary>
        /// A null result is ignored, leaving hasReturnVisit at -1 so menu code 4 stays inert. An id
        /// of 0 means no return visit. Otherwise the id and status are kept, and status 0 reads
        /// "回访中" while any other value reads "已结束".
        /// </summary>
        public void SetHasRevisit(object rtv)
        {
            HasReVisitRsp rvObj = null;
            if (rtv != null)
            {
                rvObj = rtv as HasReVisitRsp;
            }
            else
            {
                return;
            }
            if (rvObj.id == 0)
            {
                this.hasReturnVisit = 0;
                ReturnVisitTB.Text = "无";
            }
            else
            {
                this.hasReturnVisit = rvObj.id;
                this.rvStatus = rvObj.status;
                if (rvObj.status == 0)
                {
                    ReturnVisitTB.Text = "回访中";
                }
                else
                {
                    ReturnVisitTB.Text = "已结束";
                }
            }
        }

        /// <summary>
        /// Runs when the chat window reports back. data 1 marks the visit ended; data 0 marks it in
        /// progress and disables planning. Unread counts are then refreshed for hasReturnVisit
        /// either way.
        /// </summary>
        public void WindowLoadedCall(object sender, EventArgs args)
        {
            if (args != null)
            {
                var argsObj = args as RVArgs;
                if (argsObj != null)
                {
                    if (argsObj.data == 1)
                    {
                        ReturnVisitTB.Text = "已结束";
                    }
                    else if (argsObj.data == 0)
                    {
                        ReturnVisitTB.Text = "回访中";
                        this.dockMenu.ReturnVisitPlanItem.IsEnabled = false;
                    }
                }
            }

            Controler.GetInstance().MessageListControl.CheckUnread(this.hasReturnVisit);
            Controler.GetInstance().MessageListControl.ShowUnreadSum();
        }

        /// <summary>
        /// Records a newly started return visit as in progress, so menu code 4 then opens it by id.
        /// </summary>
        public void StartReturnVisit(int busiId)
        {
            this.hasReturnVisit = busiId;
            this.rvStatus = 0;
        }
        /// <summary>
        /// Filled by ShowUserInfo; menu code 4 does nothing while it is null.
        /// </summary>
        private PhoneUser userInfo;
        public void ShowUserInfo(PhoneUser userInfo)
        {
            this.userInfo = userInfo;
        }
        /// <summary>
        /// Kept so that menu code 6 can close the previous window before opening another.
        /// </summary>
        BusinessElectronicMedicalRecordWindow caseWindow;
        /// <summary>
        /// Audit mode keeps the menu closed, hides the relation and disables refill.
        /// </summary>
        private bool bAudit = false;
        #region
        /// <summary>
        /// True while the recording is playing, so UserControl_Unloaded knows to stop it.
        /// </summary>
        private bool bPlay = false;
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // With no record, the click is ignored. Otherwise the play button is swapped for the
            // mini player, which loads m_busi.record.
            if (m_busi == null)
                return;

            bPlay = true;
            this.btnPlay.Visibility = Visibility.Collapsed;
            this.miniPlayer.Visibility = Visibility.Visible;
            this.miniPlayer.OpenMp3(m_busi.record);
            this.miniPlayer.PlayMp3();
        }

        /// <summary>
        /// Playback ended: show the play button again and hide the player.
        /// </summary>
        private void PlayEnded(object sender, object data)
        {
            bPlay = false;
            this.btnPlay.Visibility = Visibility.Visible;
            this.miniPlayer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same reset as PlayEnded, plus an error notice.
        /// </summary>
        private void PlayError(object sender, object data)
        {
            bPlay = false;
            this.btnPlay.Visibility = Visibility.Visible;
            this.miniPlayer.Visibility = Visibility.Collapsed;
            Controler.GetInstance().ShowError("播放音频失败", 1.5);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (bPlay)
            {
                this.miniPlayer.StopPlay();
            }
            // A new EventHandler on the same target and method compares equal to the one added in
            // UserControl_Loaded, so these lines remove that subscription.
            this.miniPlayer.Mp3MediaEnded -= new EventHandler(PlayEnded);
            this.miniPlayer.Mp3MediaError -= new EventHandler(PlayError);
        }
        /// <summary>
        /// Callback from the feedback window opened by menu code 1. It shows the text and blocks a
        /// second feedback.
        /// </summary>
        public void OnEvalSubmit(String eval)
        {
            FeedBack.Text = eval;
            dockMenu.lbFeedBack.IsEnabled = false;
        }
        /// <summary>
        /// On success the status reads as deducted. On failure the error message is shown and the
        /// deduct item is enabled again for a retry.
        /// </summary>
        public void OnPayResult(bool result, Exception error)
        {
            if (result)
            {
                PayStatus.Text = "扣费成功";
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
                dockMenu.lbConfirmPay.IsEnabled = true;
            }
        }
        #endregion
        /// <summary>
        /// Preview windows from the last click. They are kept so a new click can close them before
        /// opening another.
        /// </summary>
        PresPreviewWindow preview;
        TradPresPrevewWindow tradPreview;

        private void AuditResult_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Previews are offered only for userType 1, not for busiType 7, and only once drugs
            // are known.
            if (m_busi.userType != 1 || m_busi.busiType == 7)
                return;

            if (rcmds == null || rcmds.Count == 0)
                return;
            if (preview != null)
            {
                if (preview.IsLoaded)
                    preview.Close();
            }
            if (tradPreview != null)
            {
                if (tradPreview.IsLoaded)
                    tradPreview.Close();
            }

            // More than 5 drugs opens the traditional prescription preview; 6 drugs go there, and
            // 5 use the standard one. Either way, jobType is copied onto the audit data first when
            // audit data exists.
            if (rcmds.Count > 5)
            {
                if (m_busi.audit != null)
                    m_busi.audit.jobType = m_busi.jobType;
                tradPreview = new TradPresPrevewWindow(m_busi.busiId, m_busi.code, m_busi.audit);
                tradPreview.Show();
            }
            else
            {
                if (m_busi.audit != null)
                    m_busi.audit.jobType = m_busi.jobType;
                preview = new PresPreviewWindow(m_busi.busiId, m_busi.code, m_busi.audit);
                preview.Show();
            }
        }

        /// <summary>
        /// Opens the appeal dialog pre-filled with any earlier appeal. On confirm, it saves the
        /// appeal with the doctor's account and full name, both null if ConvertToDoctor returns
        /// null.
        /// </summary>
        private void SaveAppeal_MouseUp(object sender, MouseButtonEventArgs e)
        {
            bool bConfirm = false;
            String sReply = "";
            Controler.GetInstance().LoadAppealWindow(ref bConfirm, ref sReply, m_busi.appealContent, Window.GetWindow(this));
            if (bConfirm)
            {
                var dr = DoctorDmn.Instance.ConvertToDoctor();
                Business.GetInstance().SavePresAppeal(m_busi.busiId, sReply, dr?.account, dr?.fullName, this);
            }
        }
    }
}
