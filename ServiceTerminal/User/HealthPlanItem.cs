/*
 * Shows one task of a health plan as a row with its name and time, plus delete and edit buttons.
 * It does not act on either button itself; each one only raises an event with this item as the
 * sender and null arguments, and the owner decides what happens. The labels are filled from the
 * task when the control loads, not when it is constructed.
 */
namespace WorkStation.UI.User
{
    using RALTEVEX.Domain.WebService;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class HealthPlanItem : UserControl, IComponentConnector
    {
        private JSTaskInfo taskInfo;

        internal Label lbPlanName;
        internal Label lbTime;
        internal Button btnDelete;
        internal Button btnEdit;

        private bool _contentLoaded;

        /// <summary>
        /// Setting a new task after the control has loaded does not refresh the labels, since they
        /// are filled only in UserControl_Loaded.
        /// </summary>
        public JSTaskInfo TaskInfo
        {
            get { return this.taskInfo; }
            set { this.taskInfo = value; }
        }

        public event EventHandler ItemDeleteEvent;

        public event EventHandler ItemEditEvent;

        public HealthPlanItem( JSTaskInfo taskInfo)
        {
            this.InitializeComponent();
            this.taskInfo = taskInfo;
        }

        /// <summary>
        /// The value 24 is treated as a whole-day marker and gets a fixed label. Any other value
        /// becomes a whole hour, for example 7 gives "7:00" with no leading zero.
        /// </summary>
        private string GetPlanTime(int time)
        {
            string ret = "";
            if (time == 24)
            {
                ret = "全天";
            }
            else
            {
                ret = time.ToString() + ":00";
            }
            return ret;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The task is read here, at load time, so the task passed to the constructor must be
            // set by then.
            this.lbPlanName.Content = this.taskInfo.taskName;
            this.lbTime.Content = GetPlanTime(this.taskInfo.execClock);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, a click does nothing.
            if(this.ItemDeleteEvent != null)
            {
                ItemDeleteEvent(this, null);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (this.ItemEditEvent != null)
            {
                ItemEditEvent(this, null);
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
            Uri resourceLocator = new Uri("/ServiceTerminal;component/ui/user/healthplanitem.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((HealthPlanItem)target).Loaded += new RoutedEventHandler(this.UserControl_Loaded);
                    return;
                case 2:
                    this.lbPlanName = (Label)target;
                    return;
                case 3:
                    this.lbTime = (Label)target;
                    return;
                case 4:
                    this.btnDelete = (Button)target;
                    this.btnDelete.Click += new RoutedEventHandler(this.btnDelete_Click);
                    return;
                case 5:
                    this.btnEdit = (Button)target;
                    this.btnEdit.Click += new RoutedEventHandler(this.btnEdit_Click);
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
