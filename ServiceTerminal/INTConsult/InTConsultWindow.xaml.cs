/*
 * Runs one consultation window, showing the patient and question, a chat panel, a clock and a tab
 * strip whose buttons swap the SwitchPage panel between user details, nearby hospitals and a drug
 * list. The constructor stores the ids, user, status and type and picks an editable or a read-only
 * diagnosis field. Init, run from Loaded, sizes the window, wires the chat panel to selectDrugs
 * and builds the menu. It then shows the question directly for type 0 or requests it from Business
 * for other types. Drugs picked in the drug list go to selectDrugs, and an edited diagnosis is
 * sent through Business while status is 0.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using PixelLab.Wpf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WorkStation.UI.DrugSearch;
using WorkStation.UI.User;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTConsultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class INTConsultWindow : Window
    {
        private Controler controler = Controler.GetInstance();
        BitmapImage bi = new BitmapImage();

        /// <summary>
        /// -1 until the constructor stores the business id, which is then passed to the chat panel,
        /// selectDrugs and every Business call.
        /// </summary>
        private long busiId = -1;
        private RALTEVEX.Domain.WebService.PhoneUser phoneUser;
        private INTSession session;
        private INTQuestion question;
        /// <summary>
        /// Only 0 allows saving the diagnosis; the value is also forwarded to the chat panel and to
        /// selectDrugs.
        /// </summary>
        private int status = -1;
        private ReVisitParam rvParam;
        public long BusiId
        {
            get { return busiId; }
        }

        System.Windows.Threading.DispatcherTimer timer;

        public EventHandler loadedEvent;

        /// <summary>
        /// Chooses the layout: 0 gets the editable diagnosis, the nearby-hospital tab and the
        /// question from the constructor, while other values fetch the question in Init.
        /// </summary>
        int type = 0;
        public int BusiType
        {
            get { return type; }
        }

        public INTDrugList intDrugList;
        public INTNearHospital intNearHos;
        public UserInfoControl userInfoControl;

        /// <summary>
        /// Kept in creation order so that OnMenuSelected can clear the previous selection and
        /// InitMenuItems can size the buttons evenly.
        /// </summary>
        List<ButtonListControl> menuItems = new List<ButtonListControl>();

        public event EventHandler<DrugSelectArgs> ItemSelectedEvent;
        double itemWith;

        public INTConsultWindow(long busiId, RALTEVEX.Domain.WebService.PhoneUser userInfo, INTSession session, INTQuestion question, int type, int status)
        {
            InitializeComponent();
            this.busiId = busiId;
            this.type = type;
            intChatWindow.BusiType = type;
            this.phoneUser = userInfo;
            this.status = status;
            // With type 1 the passed session and question are dropped, and question stays null
            // until ShowQuestion supplies one.
            if (type != 1)
            {
                this.session = session;
                this.question = question;
            }

            if (type == 0)
            {
                DiagnoseInfoEdit.Visibility = System.Windows.Visibility.Visible;
                DiagnoseInfoEdit.LostFocus += new RoutedEventHandler(DiagnoseInfoEdit_LostFocus);
                // For type 0, row 4 of the patient grid collapses to zero height and the edit box
                // takes the place of the read-only diagnosis.
                this.PatientInfoRec.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Pixel);
            }
            else
            {
                DiagnoseInfo.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public void Init()
        {
            SetWindowMax();
            ShowUserInfo();

            ShowTime();

            // The handlers are attached before InitParam so they are already in place when the
            // chat panel is initialised.
            intChatWindow.StatusChangedEvent += selectDrugs.OnStatusChanged;
            intChatWindow.loadedEvent += loadedEvent;
            intChatWindow.InitParam(busiId, phoneUser, this.status);

            InitMenuItems();
            // Type 0 already holds its question; other types ask Business for it and pass this
            // window.
            if (type == 0)//进行中
            {
                ShowQuestion(question);
            }
            else
            {
                Business.GetInstance().GetINTQuestion(RALTEVEX.Domain.DoctorDmn.Instance.account, busiId, this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        /// <summary>
        /// 显示时间
        /// </summary>
        private void ShowTime()
        {
            // A new timer is made each time Init runs, and the clock text first updates one second
            // after Start.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += GetCurrentTime;
            timer.Start();
        }


        private void GetCurrentTime(object sender, EventArgs e)
        {
            // The day name comes from the current culture and Today, while the date and the
            // 24-hour time come from Now. The parts are joined with two spaces each.
            string weekDay = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(System.DateTime.Today.DayOfWeek).ToString();
            DateTime now = System.DateTime.Now;
            CurrentTime.Text = now.ToString("yyyy年MM月dd日") + "  " + weekDay + "  " + now.ToString("HH:mm");
        }


        private void btnClose_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each hover builds a fresh brush and animates its colour over 0.2 seconds, so
            // entering and leaving share no animation state.
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation ca = new ColorAnimation(Color.FromRgb(0x27, 0x6A, 0xB0), Color.FromRgb(0xFF, 0x55, 0x34), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, ca);
            btnClose.Background = brush;
        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation ca = new ColorAnimation(Color.FromRgb(0xFF, 0x55, 0x34), Color.FromRgb(0x32, 0x6A, 0xB0), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, ca);
            btnClose.Background = brush;
        }

        private void btnMinimize_MouseEnter(object sender, MouseEventArgs e)
        {
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation ca = new ColorAnimation(Color.FromRgb(0x27, 0x6A, 0xB0), Color.FromRgb(0x32, 0x7F, 0xCF), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, ca);
            btnMinimize.Background = brush;
        }

        private void btnMinimize_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation ca = new ColorAnimation(Color.FromRgb(0x32, 0x7F, 0xCF), Color.FromRgb(0x27, 0x6A, 0xB0), new Duration(TimeSpan.FromSeconds(0.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, ca);
            btnMinimize.Background = brush;
        }

        private void btnMinimize_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        public void showINTDrugList()
        {
            // The control is taken from Controler and wired only once, so repeated menu clicks add
            // no extra OnDrugSelected handlers. Its size is fixed from the panel's size at that
            // first call.
            if (intDrugList == null)
            {
                intDrugList = controler.INTDrugList;
                intDrugList.Width = SwitchPage.ActualWidth;
                intDrugList.Height = SwitchPage.ActualHeight;
                intDrugList.ItemSelectedEvent += OnDrugSelected;
            }
            SwitchPage.Children.Clear();
            SwitchPage.Children.Add(intDrugList);
        }

        public void showUserInfoControl(RALTEVEX.Domain.WebService.PhoneUser phoneUser)
        {
            // A control that is still loaded is the one on screen, so nothing happens. After
            // another tab has replaced it, it is no longer loaded and a new one is built.
            if (userInfoControl == null || userInfoControl.IsLoaded == false)
            {
                userInfoControl = new UserInfoControl();
                userInfoControl.Width = SwitchPage.ActualWidth;
                userInfoControl.Height = SwitchPage.ActualHeight;
                userInfoControl.ShowUserInfo(phoneUser, null, false);
                SwitchPage.Children.Clear();
                SwitchPage.Children.Add(userInfoControl);
            }
        }

        private void ShowNearHos()
        {
            // Follows the same reuse rule as the user-info tab and passes the question's token and
            // coordinates. This tab exists only for type 0, which keeps the constructor's
            // question.
            if (intNearHos == null || intNearHos.IsLoaded == false)
            {
                intNearHos = controler.INTNearHospital;
                intNearHos.tokenId = question.tokenId;
                intNearHos.longitude = question.longitude;
                intNearHos.latitude = question.latitude;
                intNearHos.Width = SwitchPage.ActualWidth;
                intNearHos.Height = SwitchPage.ActualHeight;
                SwitchPage.Children.Clear();
                SwitchPage.Children.Add(intNearHos);
            }
        }

        private void ShowUserInfo()
        {
            // Any failure while filling the fields or loading the avatar is swallowed, and the
            // fields set so far stay on screen.
            try
            {
                if (phoneUser != null)
                {
                    UserName.Text = phoneUser.nickName;
                    // Any sex other than "M" displays as female.
                    Sex.Text = (phoneUser.sex == "M" ? "男" : "女");
                    Age.Text = phoneUser.age;
                    // Appending "" turns the values into text.
                    Weight.Text = phoneUser.weight + "";
                    BodyHeight.Text = phoneUser.height + "";

                    try
                    {
                        if (phoneUser.avatar != null)
                        {
                            bi.DownloadCompleted += new EventHandler(bi_DownloadCompleted);

                            bi.BeginInit();
                            bi.UriSource = new Uri(phoneUser.avatar);
                            bi.EndInit();
                            // An image that is not still downloading is shown at once; otherwise
                            // bi_DownloadCompleted shows it when the download ends.
                            if (!bi.IsDownloading)
                                Avatar.Source = bi;
                        }
                    }
                    catch { }
                }
            }
            catch { }

        }

        void bi_DownloadCompleted(object sender, EventArgs e)
        {
            Avatar.Source = (BitmapImage)sender;
        }

        /// <summary>
        /// A null question is ignored, leaving earlier values on screen. phoneUser must not be null
        /// here, since IsZenvobex is called on it.
        /// </summary>
        public void ShowQuestion(INTQuestion question)
        {
            if (question != null)
            {
                this.question = question;

                selectDrugs.SetBusiId(busiId, phoneUser.IsZenvobex() ? 1 : 0, question.tokenId, question.appKey, question.flegId);

                intChatWindow.SetChatQuestion(question);

                patientName.Text = question.patientName;
                // A null or empty address shows a placeholder.
                if (question.custAddr != null && !question.custAddr.Equals(""))
                {
                    Location.Text = question.custAddr;
                }
                else
                {
                    Location.Text = "暂无定位地址";
                }
                // Only "2" maps to female; any other value, including null, shows male.
                patientSex.Text = (question.patientSex == "2" ? "女" : "男");

                // The age may carry months after a dot. "3.5" shows 3 with 5 months, "30" shows 30
                // and leaves the month label as it was, and null shows an empty age.
                String[] age = question.patientAge == null ? new string[] { "" } : question.patientAge.Split('.');
                patientAge.Text = age[0];
                if (age.Length > 1)
                {
                    month.Visibility = Visibility.Visible;
                    monthOfAge.Text = age[1];
                }

                MainInfo.Text = question.question;
                Sickness.Text = question.diseaseName;
                // Non-zero types show the diagnosis read-only. Type 0 puts it in the edit box, or
                // shows a hint when it is empty.
                if (type != 0)
                {
                    DiagnoseInfo.Text = question.diagnose;
                }
                else
                {
                    if (question.diagnose == null || "".Equals(question.diagnose))
                    {
                        DiagnoseInfoEdit.TextBoxInfo = "请输入诊断信息";
                    }
                    else
                    {
                        DiagnoseInfoEdit.Text = question.diagnose;
                    }
                }
            }
        }

        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            // The selected drug's value is set to 1 before it goes to selectDrugs.
            args.Drug.value = 1;
            selectDrugs.AddDrug(args.Drug, 3, false, false, 1);
        }

        private void SetWindowMax()
        {
            // Starting at -1 and adding 2 pushes the window one pixel past each edge. For a 1920
            // by 1040 work area at the screen's top-left, the window is 1922 by 1042 at (-1, -1).
            Left = -1;
            Top = -1;
            Rect rect = SystemParameters.WorkArea;
            this.Height = rect.Height + 2;
            this.Width = rect.Width + 2;
        }

        //菜单选择相应事件
        public void OnMenuSelected(object sender, object args)
        {
            // A sender that is not a ButtonListControl, or any error from the tab views, ends in
            // the empty catch.
            try
            {
                // The drug push area is hidden for every tab, and only menu 2 shows it again.
                DrugPush.Visibility = System.Windows.Visibility.Hidden;
                ButtonListControl btn = sender as ButtonListControl;
                int menuId = btn.MenuId;
                switch (menuId)
                {
                    case 0:
                        showUserInfoControl(phoneUser);
                        break;
                    case 1:
                        ShowNearHos();
                        break;
                    case 2:
                        DrugPush.Visibility = System.Windows.Visibility.Visible;
                        showINTDrugList();
                        // Opening the drug tab also sends the window's status and type to
                        // selectDrugs, through the same handler the chat panel's status changes
                        // reach.
                        INTStatusArgs INTsArgs = new INTStatusArgs();
                        INTsArgs.status = status;
                        INTsArgs.type = type;
                        selectDrugs.OnStatusChanged(this, INTsArgs);
                        break;
                }
                // Deselects the first other selected button and stops, which covers the case where
                // at most one other button is selected.
                foreach (ButtonListControl item in menuItems)
                {
                    if (item.IsSelected && item.MenuId != btn.MenuId)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 加载菜单项目
        /// </summary>
        private void InitMenuItems()
        {
            // The buttons are built only once, so later Init calls leave the menu as it is.
            if (SwitchButton.Children.Count == 0)
            {
                ButtonListControl item = new ButtonListControl(0, "用户信息");
                SwitchButton.Children.Add(item);
                menuItems.Add(item);
                item.IsSelected = true;

                showUserInfoControl(phoneUser);

                if (type == 0)
                {
                    item = new ButtonListControl(1, "附近医院");
                    SwitchButton.Children.Add(item);
                    menuItems.Add(item);
                }

                item = new ButtonListControl(2, "推荐药品");
                SwitchButton.Children.Add(item);
                menuItems.Add(item);

                // The buttons share the strip width evenly: 600 pixels gives 200 each for three
                // buttons and 300 each for two. This reads ActualWidth, so the strip must already
                // be laid out, as it is after Loaded.
                itemWith = SwitchButton.ActualWidth / menuItems.Count;
                foreach (ButtonListControl m in menuItems)
                {
                    m.Width = itemWith;
                    m.ItemSelectedEvent += OnMenuSelected;
                }
            }
        }



        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Once status leaves 0 the button only shows a notice, passing 1.5 to ShowNotice.
            if (status != 0)
            {
                Controler.GetInstance().ShowNotice("业务已结束", 1.5);
                return;
            }
            // Saves only when a question is loaded and the edited text differs from its diagnosis.
            // question.diagnose is not updated here, so the comparison is always against the
            // loaded text.
            if (question != null && !DiagnoseInfoEdit.Text.Equals(question.diagnose))
            {
                Business.GetInstance().INTSaveDiagnose(this.busiId, RALTEVEX.Domain.DoctorDmn.Instance.account, DiagnoseInfoEdit.Text, this);
            }
        }

        void DiagnoseInfoEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Controler.GetInstance().LoadSymptonSelectWindow(null);
        }

        void DiagnoseInfoEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            // Attached only for type 0, this applies the same status and change checks as the save
            // button, but shows no notice.
            if (status != 0)
            {
                return;
            }
            if (question != null && !DiagnoseInfoEdit.Text.Equals(question.diagnose))
            {
                Business.GetInstance().INTSaveDiagnose(this.busiId, RALTEVEX.Domain.DoctorDmn.Instance.account, DiagnoseInfoEdit.Text, this);
            }
        }
    }
}
