/*
 * Shows a date-picking popup near the mouse cursor and turns the chosen calendar day into a
 * "yyyy-MM-dd 00:00" string. With type 1 it only stores that string in DateString and closes. With
 * any other type it also sends an AddRVPlanReq through the business singleton before closing. The
 * button reads "添加" for type 0 and "修改" for every other type. Clicking the border closes the
 * window without choosing anything.
 */
namespace WorkStation {
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using static BusinessModule.WebService.INTConsultWebService;
    using System.Collections.ObjectModel;

    public partial class RvPlanTimeWin : Window
    {
        private long userId = 0;
        private long busiId = 0;
        private int busiType = 0;
        private int type = 0;
        private int id = 0;
        private ObservableCollection<string> HList;
        private ObservableCollection<string> MList;

        /// <summary>
        /// 获取鼠标当前的位置
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out System.Drawing.Point pt);

        public string DateString = "";

        public RvPlanTimeWin(long userId,long originBusiId,int originBusiType,int type = 0,int id = 0)
        {
            InitializeComponent();

            System.Drawing.Point p = new System.Drawing.Point();
            GetCursorPos(out p);
            // Places the window 220 pixels left of the cursor at the cursor's height, then pulls
            // it up so an assumed 320-pixel height stays on the primary screen; a cursor Y of 900
            // on a 1080-high screen gives Top 760.
            Left = p.X - 220;
            Top = p.Y;
            if (Top + 320 > System.Windows.SystemParameters.PrimaryScreenHeight)
            {
                Top = System.Windows.SystemParameters.PrimaryScreenHeight - 320;
            }

            this.userId = userId;
            this.busiId = originBusiId;
            this.busiType = originBusiType;
            this.type = type;
            if(type == 0)
            {
                this.btn.Content = "添加";
            }
            else
            {
                this.btn.Content = "修改";
            }
            this.id = id;
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clicking without a day picked only shows a notice, and the window stays open.
            if (this.calendar.SelectedDate == null)
            {
                Controler.instance.ShowNotice("请选择日期和时间！", 1.5);
                return;
            }

            DateTime dt = this.calendar.SelectedDate.Value;

            // Month and day are zero-padded and the time is fixed at 00:00, so month 3, day 5 give
            // "-03-05 00:00" after the year.
            string dateString = String.Format("{0}-{1}-{2} {3}:{4}",
                dt.Year,
                dt.Month.ToString().PadLeft(2, '0'),
                dt.Day.ToString().PadLeft(2, '0'),
                "00","00");

            this.DateString = dateString;

            // For type 1 no request is sent, and the chosen string is left only in DateString.
            if(this.type == 1)
            {
                this.Close();
            }
            else
            {
                AddRVPlanReq req = new AddRVPlanReq();
                req.account = RALTEVEX.Domain.DoctorDmn.Instance.account;
                req.planDate = dateString;
                req.type = this.type;
                req.userId = this.userId;
                req.originBusiId = this.busiId;
                req.originType = this.busiType;
                // The id given to the constructor reaches the request here and is used nowhere
                // else in this window.
                req.id = this.id;

                BusinessModule.Business.GetInstance().AddRVPlan(req, null);
                this.Close();
            }

        }

        private void calendar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The Mouse Capture will prevent the Selected Date from being set, so do this when you click on the Calendar.
            if (System.Windows.Input.Mouse.Captured is CalendarItem)
            {
                // Without this release the calendar keeps the mouse, and the first click on the
                // button after picking a day is swallowed.
                System.Windows.Input.Mouse.Capture(null);
            }
        }
    }
}
