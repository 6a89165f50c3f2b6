/*
 * Shows one return-visit plan as a card. The constructor fills the origin-type label and creation
 * date from the plan, then asks the shared Business instance for the user, the origin detail and
 * the visit state, passing this control along. The public Set methods store what they receive in
 * fields and write the user and detail text. SetHasRvBusiId and SetReVisitId store the visit state
 * in ReVR and redraw the plan date with its status tag. Hovering slides out a dock menu whose
 * choices start a visit, reschedule the plan or delete it, and ShowResult then updates the date or
 * removes the card from its list.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WorkStation.UI.RvPlan
{
    /// <summary>
    /// RvPlanControl.xaml 的交互逻辑
    /// </summary>
    public partial class RvPlanControl : UserControl
    {
        /// <summary>
        /// The plan this card shows. It is set once in the constructor and read by almost every
        /// later step.
        /// </summary>
        private BusinessModule.WebService.INTConsultWebService.getRVPlanRsp rvPlan;
        /// <summary>
        /// Consultation detail for origin type 1. StartRV needs it before it opens a chat for that
        /// type.
        /// </summary>
        private HistoryBusiness historyBusi;
        /// <summary>
        /// Question detail for origin type 2, which StartRV needs for that type.
        /// </summary>
        private BusinessModule.WebService.INTConsultWebService.INTQuestion question;
        /// <summary>
        /// User record that StartRV requires for every origin type. It is null until
        /// SetMobileUserInfo receives a non-null user.
        /// </summary>
        private PhoneUser phoneUser;
        /// <summary>
        /// Visit state for the plan's origin, null until SetHasRvBusiId or SetReVisitId runs. An id
        /// above 0 means a visit exists, and status 0 marks it as ongoing, which changes the date
        /// tag and blocks deletion.
        /// </summary>
        private BusinessModule.WebService.INTConsultWebService.HasReVisitRsp ReVR;
        /// <summary>
        /// Signed-user record for origin type 4. StartRV needs it along with phoneUser.
        /// </summary>
        private PhoneUser signUserInfo;

        /// <summary>
        /// rvPlan must not be null, and its createTime must contain a space, because the displayed
        /// date is cut at the first space. Without a space, IndexOf returns -1 and Substring
        /// throws.
        /// </summary>
        public RvPlanControl(BusinessModule.WebService.INTConsultWebService.getRVPlanRsp rvPlan)
        {
            this.InitializeComponent();
            // Hooked up before any data arrives, so a menu pick always reaches OnMenuSelected.
            this.rvDockMenu.ItemSelectedEvent += OnMenuSelected;

            this.rvPlan = rvPlan;

            //获取用户信息
            BusinessModule.Business.GetInstance().WebGetMobileUserInfoById(rvPlan.userId, this);

            // originType picks which detail request goes out and which label is shown. Type 3
            // sends no detail request; its user text comes from SetMobileUserInfo instead. Any
            // other value leaves the label unchanged.
            if (rvPlan.originType == 1)
            {
                BusinessModule.Business.GetInstance().GetHistoryBusinessDetail(rvPlan.originBusiId, this);//I获取疾病详情
                this.rvTypeTB.Text = "视频咨询用户";
            }
            else if (rvPlan.originType == 2)
            {
                BusinessModule.Business.GetInstance().GetINTQuestion(DoctorDmn.Instance.account, rvPlan.originBusiId, this);
                this.rvTypeTB.Text = "图文咨询用户";
            }
            else if (rvPlan.originType == 4)
            {
                this.rvTypeTB.Text = "签约用户";

                BusinessModule.Business.GetInstance().WebGetSignUserInfoById(rvPlan.userId, this);
            }
            else if (rvPlan.originType == 3)
            {
                this.rvTypeTB.Text = "关注用户";
            }
            // For a createTime shaped like "yyyy-MM-dd HH:mm:ss", only the "yyyy-MM-dd" part is
            // shown.
            this.TBrvCreateTimeTB.Text = rvPlan.createTime.Substring(0, rvPlan.createTime.IndexOf(' '));
            // This first draw runs while ReVR is still null, so only the today or expired tag can
            // appear. The visit tag shows once the visit state is stored and CheckPlanTime runs
            // again.
            CheckPlanTime(rvPlan.planTime);

            // Requests the visit state for this origin. ReVR stays null until one of the two visit
            // setters below stores a value.
            BusinessModule.Business.GetInstance().HasReturnVisit(rvPlan.originBusiId, rvPlan.originType, this);
        }

        /// <summary>
        /// Rebuilds the plan-date text from scratch, so it can safely run again after each change.
        /// It shows the date part and then at most one coloured tag.
        /// </summary>
        private void CheckPlanTime(string planTime)
        {
            this.rvPlanTimeTB.Inlines.Clear();

            int start = planTime.IndexOf(' ');
            string timeStr = "";
            // Without a space the whole string is taken as the date. The date is then split on
            // '-', and when it has at least three parts they are read as year, month and day.
            if (start == -1)
            {
                timeStr = planTime;
            }
            else
            {
                timeStr = planTime.Substring(0, start);
            }
            var times = timeStr.Split('-');
            Run timeInline = new Run();
            timeInline.Text = timeStr;
            this.rvPlanTimeTB.Inlines.Add(timeInline);

            // When a visit exists (id > 0), its ongoing or finished tag wins and the date is not
            // checked. With id 0, the same today/expired checks as the null branch apply.
            if (this.ReVR != null)
            {
                if (this.ReVR.id > 0)
                {
                    Run run = new Run();
                    run.Foreground = Brushes.Blue;
                    if (ReVR.status == 0)
                    {
                        run.Text = "(回访中)";
                    }
                    else
                    {
                        run.Text = "(已结束)";
                    }
                    this.rvPlanTimeTB.Inlines.Add(run);
                    return;
                }

                if (times.Length >= 3)
                {
                    // Parts beyond the third are ignored, so dt is midnight of the planned day.
                    DateTime dt = new DateTime(Convert.ToInt32(times[0]), Convert.ToInt32(times[1]), Convert.ToInt32(times[2]));
                    // Today is checked first because dt is midnight and would otherwise compare as
                    // earlier than Now and be tagged expired. So a plan for today at any hour gets
                    // the green tag, one for yesterday gets the red tag, and a future one gets no
                    // tag.
                    if (dt.Year == DateTime.Now.Year && dt.Month == DateTime.Now.Month && dt.Day == DateTime.Now.Day)
                    {
                        Run run = new Run();
                        run.Text = "(今日计划)";
                        run.Foreground = new SolidColorBrush(Colors.Green);
                        this.rvPlanTimeTB.Inlines.Add(run);
                        return;
                    }
                    if (dt.CompareTo(DateTime.Now) < 0)
                    {
                        Run run = new Run();
                        run.Text = "(过期计划)";
                        run.Foreground = new SolidColorBrush(Colors.Red);
                        this.rvPlanTimeTB.Inlines.Add(run);
                        return;
                    }
                }
            }
            else
            {
                // Visit state not yet known: the date alone decides the tag.
                if (times.Length >= 3)
                {
                    DateTime dt = new DateTime(Convert.ToInt32(times[0]), Convert.ToInt32(times[1]), Convert.ToInt32(times[2]));
                    if (dt.Year == DateTime.Now.Year && dt.Month == DateTime.Now.Month && dt.Day == DateTime.Now.Day)
                    {
                        Run run = new Run();
                        run.Text = "(今日计划)";
                        run.Foreground = new SolidColorBrush(Colors.Green);
                        this.rvPlanTimeTB.Inlines.Add(run);
                        return;
                    }
                    if (dt.CompareTo(DateTime.Now) < 0)
                    {
                        Run run = new Run();
                        run.Text = "(过期计划)";
                        run.Foreground = new SolidColorBrush(Colors.Red);
                        this.rvPlanTimeTB.Inlines.Add(run);
                    }
                }
            }
        }

        /// <summary>
        /// Each hover builds new brushes and animates them from the resting colours to the
        /// highlight blue over 0.2 s, and swaps the "more" icon for its selected version.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(220, 224, 226), Color.FromRgb(50, 127, 207),
            new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            this.Edge.BorderBrush = brush;

            SolidColorBrush brush2 = new SolidColorBrush();
            ColorAnimation animation2 = new ColorAnimation(Colors.White, Color.FromRgb(50, 127, 207),
            new Duration(TimeSpan.FromSeconds(0.2)));
            brush2.BeginAnimation(SolidColorBrush.ColorProperty, animation2);
            this.cvMore.Background = brush2;

            this.imgMore.Source = new BitmapImage(new Uri("/Image/Consult/icon_more_s.png", UriKind.Relative));

            // The menu opens only when it is fully closed, so re-entering while it is open does
            // not restart it from zero. Its width grows to 100 while its left margin moves to
            // -100, so it slides out to the left by its own width.
            if (this.rvDockMenu.ActualWidth == 0)
            {
                DoubleAnimation animation3 = new DoubleAnimation(0, 100, new Duration(TimeSpan.FromSeconds(0.1)));
                this.rvDockMenu.BeginAnimation(WidthProperty, animation3);

                ThicknessAnimation animation4 = new ThicknessAnimation(new Thickness(0), new Thickness(-100, 0, 0, 0),
                new Duration(TimeSpan.FromSeconds(0.1)));
                this.rvDockMenu.BeginAnimation(MarginProperty, animation4);
            }
        }

        /// <summary>
        /// Reverses the hover colours and icon.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(Color.FromRgb(50, 127, 207), Color.FromRgb(220, 224, 226),
            new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            this.Edge.BorderBrush = brush;

            SolidColorBrush brush2 = new SolidColorBrush();
            ColorAnimation animation2 = new ColorAnimation(Color.FromRgb(50, 127, 207), Colors.White,
            new Duration(TimeSpan.FromSeconds(0.2)));
            brush2.BeginAnimation(SolidColorBrush.ColorProperty, animation2);
            this.cvMore.Background = brush2;

            this.imgMore.Source = new BitmapImage(new Uri("/Image/Consult/icon_more.png", UriKind.Relative));

            // These animations have no start value, so the menu shrinks from whatever width and
            // margin it has reached and a half-open menu does not jump.
            DoubleAnimation animation3 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.2)));
            this.rvDockMenu.BeginAnimation(WidthProperty, animation3);

            ThicknessAnimation animation4 = new ThicknessAnimation(new Thickness(0), new Duration(TimeSpan.FromSeconds(0.2)));
            this.rvDockMenu.BeginAnimation(MarginProperty, animation4);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A null argument is ignored, so an earlier value stays.
        /// </summary>
        public void SetSignUserInfo(PhoneUser signUserInfo)
        {
            if (signUserInfo == null)
            {
                return;
            }
            this.signUserInfo = signUserInfo;

            var name = signUserInfo.nickName == null ? "未知姓名" : signUserInfo.nickName;
            // The converted sex string is also written back into signUserInfo.sex, so the stored
            // object holds the converted value afterwards.
            var sex = signUserInfo.sex = Business.GetInstance().GetSexStr(signUserInfo.sex);
            var age = signUserInfo.age == null ? "未知年龄" : string.Format("{0}岁", signUserInfo.age);
            this.rvUserDetailTB.Text = string.Format("{0}, {1}, {2}", name, sex, age);
        }
        /// <summary>
        /// Used for origin type 1. Missing name, sex or age get placeholder text, and missing
        /// symptom fields become empty text.
        /// </summary>
        public void SetBusinessDetalInfo(HistoryBusiness business)
        {
            if (business == null)
            {
                return;
            }
            this.historyBusi = business;

            var name = historyBusi.custName == null ? "未知姓名" : historyBusi.custName;
            var sex = historyBusi.custSex == null ? "未知性别" : Business.GetInstance().GetSexStr(historyBusi.custSex) ;
            var age = historyBusi.custAge == null ? "未知年龄" : string.Format("{0}岁", historyBusi.custAge);
            this.rvUserDetailTB.Text = string.Format("{0}, {1}, {2}", name, sex, age);
            this.rvBusiDetailTB.Text = string.Format("咨询问题: {0};  病症: {1};", historyBusi.symptom == null ? "" : historyBusi.symptom,
                historyBusi.syptmFlag == null ? "" : historyBusi.syptmFlag);
        }
        /// <summary>
        /// Same layout as SetBusinessDetalInfo, filled from the question record used for origin
        /// type 2.
        /// </summary>
        public void SetINTQuestion(BusinessModule.WebService.INTConsultWebService.INTQuestion question)
        {
            if (question == null)
            {
                return;
            }
            this.question = question;

            var name = question.patientName == null ? "未知姓名": question.patientName;
            var sex = question.patientSex == null ? "未知性别" : Business.GetInstance().GetSexStr(question.patientSex);
            var age = question.patientAge == null ? "未知年龄" : string.Format("{0}岁", question.patientAge);
            this.rvUserDetailTB.Text = string.Format("{0}, {1}, {2}", name, sex, age);
            this.rvBusiDetailTB.Text = string.Format("咨询问题: {0};  病症: {1};", question.question == null ? "" : question.question, 
                question.diagnose == null ? "" : question.diagnose);
        }
        /// <summary>
        /// Stores the user that StartRV needs and loads the avatar. For origin type 3 it also
        /// writes the user line, since no other request supplies one for that type.
        /// </summary>
        public void SetMobileUserInfo(PhoneUser phoneUser)
        {
            if (phoneUser == null)
            {
                return;
            }
            this.phoneUser = phoneUser;

            //加载图片
            try
            {
                if (phoneUser.avatar != null)
                {
                    // If the image is already loaded after EndInit, it is shown at once; otherwise
                    // bi_DownloadCompleted sets it when the download ends. Any failure, such as an
                    // avatar that is not an absolute URI, is swallowed and leaves the avatar
                    // unchanged.
                    BitmapImage bi = new BitmapImage();
                    bi.DownloadCompleted += bi_DownloadCompleted;
                    bi.BeginInit();
                    bi.UriSource = new Uri(phoneUser.avatar);
                    bi.EndInit();
                    if (!bi.IsDownloading)
                    {
                        this.Avatar.Source = bi;
                    }
                }
            }
            catch
            {
            }

            if (this.rvPlan.originType == 3)
            {
                // IsNullOrEmpty is used here, so an empty field also gets the placeholder.
                var name = string.IsNullOrEmpty(phoneUser.userName) ? "未知姓名" : phoneUser.userName;
                var sex = string.IsNullOrEmpty(phoneUser.sex) ? "未知性别" : Business.GetInstance().GetSexStr(phoneUser.sex);
                var age = string.IsNullOrEmpty(phoneUser.age) ? "未知年龄" : string.Format("{0}岁", phoneUser.age);
                this.rvUserDetailTB.Text = string.Format("{0}, {1}, {2}", name, sex, age);
            }
        }

        /// <summary>
        /// Runs when a delayed avatar download finishes and shows the finished image.
        /// </summary>
        void bi_DownloadCompleted(object sender, EventArgs e)
        {
            this.Avatar.Source = sender as BitmapImage;
        }

        /// <summary>
        /// Type 1 redraws the date from req.planDate. rvPlan.planTime is not updated, so a later
        /// CheckPlanTime call from a visit setter draws planTime again.
        /// </summary>
        public void ShowResult(BusinessModule.WebService.INTConsultWebService.AddRVPlanReq req)
        {
            if (req.type == 1)
            {
                CheckPlanTime(req.planDate);
                Controler.GetInstance().ShowNotice("修改回访计划成功", 1.5);
            }
            else
            {
                // Any type other than 1 removes this card from the list panel and then refreshes
                // the list.
                Controler.GetInstance().RvPlanListControl.ListArea.Children.Remove(this);
                Controler.GetInstance().RvPlanListControl.Refresh();
                Controler.GetInstance().ShowNotice("删除回访计划成功", 1.5);
            }
        }

        /// <summary>
        /// Closes the menu first, then acts on args.type: 0 starts the visit, 1 reschedules, 2
        /// deletes. Any exception inside is swallowed, which leaves the menu closed.
        /// </summary>
        public void OnMenuSelected(object sender, MenuItemSelectArgs args)
        {
            try
            {
                DoubleAnimation animation = new DoubleAnimation(100, 0, new Duration(TimeSpan.FromSeconds(0.2)));
                this.rvDockMenu.BeginAnimation(WidthProperty, animation);

                ThicknessAnimation animation2 = new ThicknessAnimation(new Thickness(-100, 0, 0, 0), new Thickness(0),
                new Duration(TimeSpan.FromSeconds(0.2)));
                this.rvDockMenu.BeginAnimation(MarginProperty, animation2);

                switch (args.type)
                {
                    case 0://开始回访
                        // ReVR may still be null here, in which case StartRV logs it and returns.
                        StartRV(this.ReVR);
                        break;
                    case 1://修改计划
                        // ShowDialog blocks until the window closes, and the request is only sent
                        // when a DateString was chosen. The answer arrives in ShowResult with type
                        // 1.
                        RvPlanTimeWin planWin = new RvPlanTimeWin(rvPlan.userId, rvPlan.originBusiId, rvPlan.originType, 1, rvPlan.id);
                        planWin.ShowDialog();
                        if (string.IsNullOrEmpty(planWin.DateString))
                        {
                            break;
                        }

                        var req = new BusinessModule.WebService.INTConsultWebService.AddRVPlanReq();
                        req.originType = rvPlan.originType;
                        req.originBusiId = rvPlan.originBusiId;
                        req.account = DoctorDmn.Instance.account;
                        req.userId = rvPlan.userId;
                        req.id = rvPlan.id;
                        req.planDate = planWin.DateString;
                        req.type = 1;

                        BusinessModule.Business.GetInstance().AddRVPlan(req, this);
                        break;
                    case 2://删除计划
                        // Deletion waits until the visit state is known; with no state, it returns
                        // quietly.
                        if (ReVR == null)
                        {
                            return;
                        }
                        // Deletion is refused only for an ongoing visit (id > 0, status 0). A
                        // finished visit, or none (id 0), lets it go ahead.
                        if (ReVR.id > 0 && ReVR.status == 0)
                        {
                            Controler.GetInstance().ShowNotice("回访中无法删除计划", 1.5);
                            return;
                        }
                        var req2 = new BusinessModule.WebService.INTConsultWebService.AddRVPlanReq();
                        req2.originType = rvPlan.originType;
                        req2.originBusiId = rvPlan.originBusiId;
                        req2.account = DoctorDmn.Instance.account;
                        req2.userId = rvPlan.userId;
                        req2.id = rvPlan.id;
                        // A type other than 1 sends ShowResult down the removal path.
                        req2.type = 2;

                        BusinessModule.Business.GetInstance().AddRVPlan(req2, this);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the chat for the plan's origin type with rsp's visit id and status. Each type
        /// needs phoneUser plus its own detail object, and returns without notice if they are not
        /// set yet. An originType outside 1–4 does nothing.
        /// </summary>
        public void StartRV(BusinessModule.WebService.INTConsultWebService.HasReVisitRsp rsp)
        {
            if (rsp == null)
            {
                BusinessLog.GetLog().WriteLog("未获取到HasReVisitRsp对象");
                return;
            }
            if (this.rvPlan.originType == 1)
            {
                if (this.phoneUser == null || this.historyBusi == null)
                {
                    return;
                }
                Controler.GetInstance().LoadINTChatControl(rsp.id, this.phoneUser, null, null
                    , this.rvPlan.originType, rsp.status, this.historyBusi, null);
            }
            else if (this.rvPlan.originType == 2)
            {
                if (this.phoneUser == null || this.question == null)
                {
                    return;
                }
                Controler.GetInstance().LoadINTChatControl(rsp.id, this.phoneUser, null, null
                    , this.rvPlan.originType, rsp.status, this.question, null);
            }
            else if (this.rvPlan.originType == 3)
            {
                if (this.phoneUser == null)
                {
                    return;
                }
                // For types 3 and 4, the origin business id is written into the user object's
                // revisitId before that object is passed on.
                this.phoneUser.revisitId = this.rvPlan.originBusiId;
                Controler.GetInstance().LoadINTChatControl(rsp.id, this.phoneUser, null, null
                    , this.rvPlan.originType, rsp.status, null, null);
            }
            else if (this.rvPlan.originType == 4)
            {
                if (this.phoneUser == null || this.signUserInfo == null)
                {
                    return;
                }
                this.signUserInfo.revisitId = this.rvPlan.originBusiId;
                Controler.GetInstance().LoadINTChatControl(rsp.id, this.phoneUser, null, null
                    , this.rvPlan.originType, rsp.status, this.signUserInfo, null);
            }
        }

        /// <summary>
        /// Stores the visit state and redraws the date so its tag matches. A null rsp is stored too
        /// and redrawn with date-only tags.
        /// </summary>
        public void SetHasRvBusiId(BusinessModule.WebService.INTConsultWebService.HasReVisitRsp rsp)
        {
            this.ReVR = rsp;
            CheckPlanTime(this.rvPlan.planTime);
        }
        /// <summary>
        /// rtv must be a boxed int visit id. It is recorded as an ongoing visit (status 0), so the
        /// date then shows the ongoing tag and deletion is blocked.
        /// </summary>
        public void SetReVisitId(object rtv)
        {
            if (rtv == null)
            {
                return;
            }
            this.ReVR = new BusinessModule.WebService.INTConsultWebService.HasReVisitRsp();
            this.ReVR.id = (int)rtv;
            this.ReVR.status = 0;
            CheckPlanTime(this.rvPlan.planTime);
        }

        public void StartReturnVisit(int busiId)
        {
        }
    }
}
