/*
 * Lets a user compose a health plan for one phone user: a name, a brief, a start and end date, and
 * a list of tasks picked one at a time in a separate task window. The two date handlers stop the
 * end date from falling before the start and keep exexDays equal to the inclusive number of days.
 * Submitting sends the plan header to the Business singleton with this window as the receiver, and
 * the answer comes back through ShowResult. On success, ShowResult stamps the returned plan id
 * onto every task still in healthPlanItems and uploads each one. The window then closes.
 */
namespace WorkStation.UI.User
{
    using BusinessModule;
    using global::Common.Tools;
    using RALTEVEX.Domain.WebService;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    public class HealthPlan : Window, IComponentConnector
    {
        /// <summary>
        /// The user the plan is for; only its userid is read, in Submmit_Click.
        /// </summary>
        private PhoneUser userInfo;

        internal Label Title;
        internal Button BtnClose;
        internal TextBox PlanName;
        internal TextBox UserName;
        internal RadioButton RbMale;
        internal RadioButton RbFemale;
        internal TextBox Age;
        internal DatePicker StartDate;
        internal DatePicker EndDate;
        internal TextBox PlanBrief;
        internal Canvas sbAdd;
        internal ScrollViewer TaskScroll;
        internal WrapPanel TaskArea;
        internal Button Submmit;

        /// <summary>
        /// The tasks that will be uploaded. It holds the same items as TaskArea.Children, except
        /// that deleted items stay in the panel but are removed from here, so this list, not the
        /// panel, decides what UploadTaskInfo sends.
        /// </summary>
        private List<HealthPlanItem> healthPlanItems = new List<HealthPlanItem>();

        private bool _contentLoaded;

        /// <summary>
        /// Inclusive length of the plan in days, recomputed by both date handlers and sent with the
        /// plan header. It stays 0 until both pickers hold a date.
        /// </summary>
        private int exexDays;

        public HealthPlan(PhoneUser userInfo)
        {
            this.InitializeComponent();
            this.userInfo = userInfo;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The date is built from year, month and day, which drops the time of day, so the
            // pickers compare at midnight. EndDate is usually still empty here, so the start
            // handler skips its calculation.
            this.StartDate.SelectedDate = new System.DateTime?(new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day));
            // Setting the end date six days ahead fires EndDate_SelectedDateChanged with both
            // dates present, which gives exexDays = (today + 7 days - today).Days = 7, a one-week
            // plan by default.
            this.EndDate.SelectedDate = new System.DateTime?(new System.DateTime(System.DateTime.Now.AddDays(6.0).Year, System.DateTime.Now.AddDays(6.0).Month, System.DateTime.Now.AddDays(6.0).Day));
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sends the plan header only; the tasks follow in UploadTaskInfo once ShowResult reports
        /// success with a plan id. With either date picker empty the click does nothing.
        /// </summary>
        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            if (this.StartDate.SelectedDate == null || this.EndDate.SelectedDate == null)
            {
                return;
            }
            // The creation time is sent with seconds in 24-hour form, while the two plan dates are
            // sent as days only. Convert.ToInt64 throws if userid cannot be converted, and nothing
            // in this method catches it.
            Business.GetInstance().UploadHealthPlan(System.Convert.ToInt64(this.userInfo.userid), System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), this.StartDate.SelectedDate.Value.ToString("yyyy-MM-dd"), this.EndDate.SelectedDate.Value.ToString("yyyy-MM-dd"), this.exexDays, this.PlanName.Text.Trim(), this.PlanBrief.Text.Trim(), this);
        }

        private void AddTaskInfo(JSTaskInfo taskInfo)
        {
            // Each task gets its own row control. Its delete event is what takes the task out of
            // the upload list later.
            HealthPlanItem healthPlanItem = new HealthPlanItem(taskInfo);
            healthPlanItem.Margin = new Thickness(0.0, 0.0, 0.0, 4.0);
            // Giving the item the panel's full current width makes the WrapPanel put each task on
            // its own line, so the tasks form a single column.
            healthPlanItem.Width = this.TaskArea.ActualWidth;
            healthPlanItem.ItemDeleteEvent += new System.EventHandler(this.OnHealthPlanDeleted);
            healthPlanItem.ItemEditEvent += new System.EventHandler(this.OnHealthPlanEdit);
            this.TaskArea.Children.Add(healthPlanItem);
            healthPlanItems.Add(healthPlanItem);
        }

        public void OnHealthPlanDeleted(object sender, object args)
        {
            HealthPlanItem healthPlanItem = sender as HealthPlanItem;
            // The item is only collapsed and stays in TaskArea.Children. Removing it from
            // healthPlanItems is what keeps it out of the upload.
            healthPlanItem.Visibility = Visibility.Collapsed;
            healthPlanItems.Remove(healthPlanItem);
        }

        public void OnHealthPlanEdit(object sender, object args)
        {

        }

        private void sbAdd_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                JSTaskInfo taskInfo;
                // The task is added only when the task window returns true together with a
                // filled-in taskInfo. Any exception from the window is swallowed, and the list
                // stays as it was.
                if (Controler.GetInstance().LoadPlanTaskWindow(out taskInfo))
                {
                    AddTaskInfo(taskInfo);
                }
            }
            catch
            {

            }
        }

        private void sbAdd_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // A fresh brush is made on each hover, so the animation never changes a brush that
                // something else holds. It fades from a light grey at alpha 100 to LightBlue in
                // 0.1 s; sbAdd_MouseLeave plays the same fade in reverse.
                System.Windows.Media.SolidColorBrush solidColorBrush = new System.Windows.Media.SolidColorBrush();
                ColorAnimation colorAnimation = new ColorAnimation(System.Windows.Media.Color.FromArgb(100, 247, 247, 247), System.Windows.Media.Colors.LightBlue, new System.Windows.Duration(System.TimeSpan.FromSeconds(0.1)));
                solidColorBrush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, colorAnimation);
                sbAdd.Background = solidColorBrush;
            }
            catch
            {

            }
        }

        private void sbAdd_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                System.Windows.Media.SolidColorBrush solidColorBrush = new System.Windows.Media.SolidColorBrush();
                ColorAnimation colorAnimation = new ColorAnimation(System.Windows.Media.Colors.LightBlue, System.Windows.Media.Color.FromArgb(100, 247, 247, 247), new System.Windows.Duration(System.TimeSpan.FromSeconds(0.1)));
                solidColorBrush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, colorAnimation);
                sbAdd.Background = solidColorBrush;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Called only after the plan header succeeded, because the tasks need the plan id the
        /// server assigned. Each remaining task is sent in its own call, in the order the tasks
        /// were added.
        /// </summary>
        public void UploadTaskInfo(long planId)
        {
            foreach(HealthPlanItem item in healthPlanItems)
            {
                item.TaskInfo.healthPlanId = planId;            
                Business.GetInstance().UploadTaskInfo(item.TaskInfo, this);
            }
        }

        public void ShowResult(bool br, Exception ex, long planId)
        {
            try
            {
                // On failure the window stays open with its tasks intact and the submit button
                // enabled, so the user can try again. An exception in either branch is swallowed.
                if(br)
                {
                    this.UploadTaskInfo(planId);
                    this.Close();
                }
                else
                {
                    // The notice shows for 1.5 and includes the exception's message after a fixed
                    // prefix.
                    Controler.GetInstance().ShowNotice("提交健康计划失败：" + ex.Message, 1.5);
                    this.Submmit.IsEnabled = true;
                }
            }
            catch (Exception e)
            {
                
            }

        }

        private void StartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if(this.EndDate.SelectedDate != null && this.StartDate.SelectedDate != null)
            {
                // Moving the start past the end pulls the end forward to match. Setting EndDate
                // here fires EndDate_SelectedDateChanged, which computes the count as well before
                // this handler computes it again.
                if(this.EndDate.SelectedDate < this.StartDate.SelectedDate)
                {
                    this.EndDate.SelectedDate = this.StartDate.SelectedDate;
                }

                // The end date plus one day, minus the start, counts both ends. For a start on day
                // 10 and an end on day 12, this gives (day 13 - day 10).Days = 3.
                this.exexDays = (this.EndDate.SelectedDate.Value.AddDays(1) - this.StartDate.SelectedDate.Value).Days;
            }
            
        }

        private void EndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if(this.StartDate.SelectedDate != null && this.EndDate.SelectedDate != null)
            {
                // This mirrors the start handler: an end before the start pulls the start back to
                // it, so the count below is never less than 1 once both dates are set.
                if (this.EndDate.SelectedDate < this.StartDate.SelectedDate)
                {
                    this.StartDate.SelectedDate = this.EndDate.SelectedDate;
                }

                this.exexDays = (this.EndDate.SelectedDate.Value.AddDays(1) - this.StartDate.SelectedDate.Value).Days;
            }
            
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/ServiceTerminal;component/ui/user/healthplan.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Each id is a connection point in the loaded markup, in the order it appears there.
            // The named fields are null until the matching case has run inside
            // InitializeComponent.
            switch (connectionId)
            {
                // Id 1 is the window itself, and it only receives the Loaded handler that sets the
                // default dates.
                case 1:
                    ((HealthPlan)target).Loaded += new RoutedEventHandler(this.Window_Loaded);
                    return;
                case 2:
                    this.Title = (Label)target;
                    return;
                case 3:
                    this.BtnClose = (Button)target;
                    this.BtnClose.Click += new RoutedEventHandler(this.BtnClose_Click);
                    return;
                case 4:
                    this.PlanName = (TextBox)target;
                    return;
                case 5:
                    this.UserName = (TextBox)target;
                    return;
                case 6:
                    this.RbMale = (RadioButton)target;
                    return;
                case 7:
                    this.RbFemale = (RadioButton)target;
                    return;
                case 8:
                    this.Age = (TextBox)target;
                    return;
                case 9:
                    this.StartDate = (DatePicker)target;
                    this.StartDate.SelectedDateChanged += new System.EventHandler<SelectionChangedEventArgs>(this.StartDate_SelectedDateChanged);
                    return;
                case 10:
                    this.EndDate = (DatePicker)target;
                    this.EndDate.SelectedDateChanged += new System.EventHandler<SelectionChangedEventArgs>(this.EndDate_SelectedDateChanged);
                    return;
                case 11:
                    this.PlanBrief = (TextBox)target;
                    return;
                case 12:
                    this.sbAdd = (Canvas)target;
                    this.sbAdd.MouseEnter += new MouseEventHandler(this.sbAdd_MouseEnter);
                    this.sbAdd.MouseLeave += new MouseEventHandler(this.sbAdd_MouseLeave);
                    this.sbAdd.MouseUp += new MouseButtonEventHandler(this.sbAdd_MouseUp);
                    return;
                case 13:
                    this.TaskScroll = (ScrollViewer)target;
                    return;
                case 14:
                    this.TaskArea = (WrapPanel)target;
                    return;
                case 15:
                    this.Submmit = (Button)target;
                    this.Submmit.Click += new RoutedEventHandler(this.Submmit_Click);
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
