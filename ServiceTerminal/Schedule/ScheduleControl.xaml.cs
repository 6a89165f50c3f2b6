/*
 * Shows a per-hour schedule grid for one period and lets the user mark future free hours as
 * overtime, then saves only the differences. Init builds a day-by-hour matrix of ScheduleGridItem
 * cells and subscribes them to the drag broadcast (MouseMoveNotice) and to the item callbacks.
 * Loading the control or clicking refresh clears the grid and requests schedules and overtimes
 * through Business; ShowSchedulings and ShowOverTimes then paint fixed shifts and saved overtime
 * hours onto the matrix. Checked cells are collected in tempSelectedList, and on save they are
 * compared with oldOverTimes to get the added and deleted sets. The add request is sent first and
 * the delete request after it, and each result handler repaints the grid and queries overtimes
 * again.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WorkStation.UI.Schedule
{
    /// <summary>
    /// ScheduleControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleControl : UserControl
    {
        /// <summary>
        /// Columns per row. Because startTime is 0, a column index equals the hour of day, and
        /// scheduleItemMatrix[row, hour] indexing depends on that.
        /// </summary>
        int spanCount = 24;     //一行的时间间隔数量，24小时
        /// <summary>
        /// Number of day rows, set in Init as the whole days from dtStart to dtEnd; it sizes the
        /// first matrix dimension.
        /// </summary>
        int dayCount;
        /// <summary>
        /// First column hour. Loops run from startTime but index the matrix directly with the loop
        /// value, so any value other than 0 would index outside the 24 columns.
        /// </summary>
        int startTime = 0;  //开始时间0点
        int scheduleNum;
        /// <summary>
        /// Selectable (type 1) cells that are currently checked. Save compares this list against
        /// oldOverTimes, so it must mirror the checked state exactly.
        /// </summary>
        List<ScheduleGridItem> tempSelectedList = new List<ScheduleGridItem>();//选择列表
        Point startpt = new Point(0, 0);    //鼠标点击点位置
        public Action<Point, Point, UIElement> MouseMoveNotice;                 //鼠标移动队列通知
        public Action<Point, Point, UIElement> MouseMoveUp;                 //鼠标移动队列通知
        /// <summary>
        /// Data cells indexed [day offset from dtStart, hour]. Header rows are not stored here.
        /// </summary>
        ScheduleGridItem[,] scheduleItemMatrix;                             //Grid元素矩阵
        bool bInit;                                                         //是否已经初始化
        /// <summary>
        /// Set only while UnSelectAllItems runs, so that bulk clearing skips the 24-hour cancel
        /// check in OnItemUnChecked.
        /// </summary>
        bool bUnSelectingAll;                                               //是否正在清空全部选中
        /// <summary>
        /// Set only in Init, so it holds the time of the last grid build, not the live clock; later
        /// checks such as the 24-hour rule use this value.
        /// </summary>
        DateTime dtNow = DateTime.MinValue;                                 //当前时间
        DateTime dtStart = DateTime.MinValue;                               //显示开始时间
        DateTime dtEnd = DateTime.MinValue;                                 //显示结束时间
        /// <summary>
        /// Cells collected during the current drag through each cell's SelectAction and
        /// UnSelectAction; the operate popup applies to these.
        /// </summary>
        List<ScheduleGridItem> tempScheduleItems = new List<ScheduleGridItem>();
        /// <summary>
        /// Last schedule list received, kept so that ResetData and the result handlers can repaint
        /// shifts without a new request.
        /// </summary>
        List<Scheduling> oldSchedules = new List<Scheduling>();         //旧报班

        /// <summary>
        /// Saved overtimes. An entry with overtimedate D and overtime N stands for the hour slot
        /// from (N-1):00 to N:00 on D; for example, N = 15 means 14:00–15:00.
        /// </summary>
        List<OverTime> oldOverTimes = new List<OverTime>();         //旧超时

        /// <summary>
        /// Kept in fields between BtnSave_Click and the asynchronous result handlers, because a
        /// successful add still has to send the pending deletes.
        /// </summary>
        List<OverTime> addedOvertimes;              //添加的超时列表
        List<OverTime> deleteOvertimes;             //删除的超时列表
        public List<OverTime> OldOverTimes
        {
            get { return oldOverTimes; }
            set { oldOverTimes = value; }
        }

        public ScheduleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Records where a left-button press starts, and closes the operate popup when the press
        /// lands outside its rectangle.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;
            // The point (0,0) is used to mean "no drag start recorded". If PreviewMouseMove
            // already set it, the earlier start is kept.
            if (startpt.X == 0 && startpt.Y == 0)
            {
                startpt = e.GetPosition(Scroll);
            }
            // The popup's Canvas position and its size make the hit rectangle, and it is tested
            // against the drag start point.
            if (scheduleOperate.Visibility == Visibility.Visible)
            {
                Rect rect = new Rect((double)scheduleOperate.GetValue(Canvas.LeftProperty), (double)scheduleOperate.GetValue(Canvas.TopProperty),
                    scheduleOperate.Width, scheduleOperate.Height);
                if (!rect.Contains(startpt))
                {
                    scheduleOperate.Visibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Ends a press. A plain click is passed on as a one-pixel drag. A real drag over several
        /// cells opens the popup, and a single collected cell is toggled directly.
        /// </summary>
        private void UserControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;
            Point tpt = e.GetPosition(Scroll);
            // A click with no movement would never reach the cells, because PreviewMouseMove
            // notifies only when the points differ. Shifting the end by one pixel makes the notice
            // cover the clicked spot.
            if (tpt == startpt && scheduleOperate.Visibility == Visibility.Hidden)
            {
                tpt.X += 1;
                tpt.Y += 1;
                if (MouseMoveNotice != null)
                    MouseMoveNotice(startpt, tpt, Scroll);
            }
            // The popup appears only when the pointer moved and more than one cell was gathered.
            // Exactly one gathered cell is toggled without the popup.
            if (startpt != tpt && tempScheduleItems.Count > 1)
            {
                ShowScheduleOperate(tpt);
            }

            else if (tempScheduleItems.Count == 1)
            {
                //操作排班个数为1，直接改变其选中状态
                tempScheduleItems[0].IsSelected = !tempScheduleItems[0].IsSelected;
            }
            // Clears the drag start so the next press records a new one.
            startpt = new Point(0, 0);
        }

        /// <summary>
        /// Shows the operate popup at pt and keeps it inside the scroll area. For example, with
        /// pt.X = 900, a width of 200 and a Scroll width of 1000, the left edge moves to 900 -
        /// (1100 - 1000) = 800.
        /// </summary>
        private void ShowScheduleOperate(Point pt)
        {
            scheduleOperate.Opacity = 0;
            scheduleOperate.Visibility = Visibility.Visible;
            scheduleOperate.SetValue(Canvas.LeftProperty, pt.X);
            scheduleOperate.SetValue(Canvas.TopProperty, pt.Y);

            if (pt.X + scheduleOperate.Width > Scroll.ActualWidth)
            {
                scheduleOperate.SetValue(Canvas.LeftProperty, pt.X - (pt.X + scheduleOperate.Width - Scroll.ActualWidth));
            }
            if (pt.Y + scheduleOperate.Height > Scroll.ActualHeight)
            {
                scheduleOperate.SetValue(Canvas.TopProperty, pt.Y - (pt.Y + scheduleOperate.Height - Scroll.ActualHeight));
            }

            // Starts at opacity 0 and fades in over 400 ms; the opacity is set to 0 above so the
            // popup does not flash before the animation begins.
            DoubleAnimation douAni = new DoubleAnimation(0, 1, new Duration(new TimeSpan(0, 0, 0, 0, 400)));
            scheduleOperate.BeginAnimation(OpacityProperty, douAni);
        }

        /// <summary>
        /// Applies the popup's choice to the dragged cells: 0 checks them all and 1 unchecks them
        /// all. Each cell's check callbacks then update tempSelectedList. Afterwards the drag set
        /// is emptied and the popup is hidden.
        /// </summary>
        private void HandleAllItems(int type)
        {
            if (tempScheduleItems.Count == 0)
            {
                return;
            }
            switch (type)
            {
                case 0:
                    foreach (var item in tempScheduleItems)
                    {
                        item.IsSelected = true;
                    }
                    break;
                case 1:
                    foreach (var item in tempScheduleItems)
                    {
                        item.IsSelected = false;
                    }
                    break;
                case 2:
                    foreach (var item in tempScheduleItems)
                    {
                        item.IsSelected = item.IsSelected;
                    }
                    break;
            }
            // Clearing here stops the next drag from reusing cells from this one.
            tempScheduleItems.Clear();
            scheduleOperate.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// While the left button is down, broadcasts the drag start and the current point, relative
        /// to Scroll, to every subscribed cell. It records a start point if MouseDown did not.
        /// </summary>
        private void UserControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (startpt.X == 0 && startpt.Y == 0)
                    {
                        startpt = e.GetPosition(Scroll);
                    }
                    Point tpt = e.GetPosition(Scroll);
                    // When the pointer has not moved, no notice is sent. This is why
                    // PreviewMouseUp fakes a one-pixel move for clicks.
                    if (tpt != startpt)
                    {
                        if (MouseMoveNotice != null)
                            MouseMoveNotice(startpt, tpt, Scroll);
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Accepts a checked selectable cell into tempSelectedList only if its hour starts between
        /// 8 and 21. Other cell types are ignored.
        /// </summary>
        private void OnItemChecked(ScheduleGridItem item)
        {
            try
            {
                if (item.type == 1)  //正常排班
                {
                    // Example: the 07:00 cell (Hour 7) and the 22:00 cell (Hour 22) are refused,
                    // while 08:00 and 21:00 are accepted.
                    if (item.start.Hour <= 7 || item.start.Hour >= 22)//开始时间小于8或不小于22则不允许
                    {
                        // The uncheck is queued on the dispatcher instead of run inline, so the
                        // cell is not reset inside its own check callback.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Controler.GetInstance().ShowNotice("报班时间范围为8至22点", 1.5);
                            item.IsSelected = false;
                        }));
                        return;
                    }
                    // The Contains guard keeps repeated check events from adding the same cell
                    // twice.
                    if (!tempSelectedList.Contains(item))
                        tempSelectedList.Add(item);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Removes an unchecked cell from tempSelectedList unless the cancel rule below stops it,
        /// in which case the cell is checked again.
        /// </summary>
        private void OnItemUnChecked(ScheduleGridItem item)
        {
            try
            {
                // Type 1 cells include saved overtime cells. Cancelling one is refused when it
                // starts less than 24 hours after dtNow and matches a saved overtime.
                if (item.type == 1 && !bUnSelectingAll)  //超时
                {
                    // dtNow is the time of the last Init, so the 24-hour window is measured from
                    // the grid build, not from the moment of the click.
                    if ((item.start - dtNow).TotalHours < 24)//小于24小时
                    {
                        bool bDel = false;
                        foreach (var overtime in oldOverTimes)
                        {
                            // Rebuilds the saved overtime's hour slot. For example, overtimedate
                            // "2015-01-27" with overtime 10 gives 09:00 to 10:00, and the 09:00
                            // cell matches it.
                            DateTime overStart = Convert.ToDateTime(overtime.overtimedate + string.Format(" {0:00}:00:00", overtime.overtime - 1));
                            DateTime overEnd = Convert.ToDateTime(overtime.overtimedate + string.Format(" {0:00}:00:00", overtime.overtime));
                            if (item.start >= overStart && item.end <= overEnd)
                            {
                                bDel = true;
                                break;
                            }
                        }
                        if (bDel)
                        {
                            // Re-checking through the dispatcher runs after the current uncheck
                            // has finished; the early return leaves tempSelectedList unchanged.
                            Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                Controler.GetInstance().ShowNotice("无法取消，报班需提前24小时以上取消", 1.5);
                                item.IsSelected = true;
                            }));
                            return;
                        }
                    }
                }
                // Reached for cells that may be cancelled, and during bulk clearing.
                if (tempSelectedList.Contains(item))
                    tempSelectedList.Remove(item);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Adds a cell reached by the current drag to the drag set once; duplicate notices are
        /// ignored.
        /// </summary>
        private void OnItemSelected(ScheduleGridItem item)
        {
            try
            {
                if (!tempScheduleItems.Contains(item))
                    tempScheduleItems.Add(item);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Removes a cell from the drag set when the drag leaves it; removing a cell that is absent
        /// has no effect.
        /// </summary>
        private void OnItemUnselected(ScheduleGridItem item)
        {
            try
            {
                tempScheduleItems.Remove(item);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void RefreshGrid()
        {
        }

        /// <summary>
        /// Builds the grid for the shown period and scrolls to the current week. Every cell and
        /// subscription is created again on each call, after the old cells are unsubscribed.
        /// </summary>
        private void Init()
        {
            //首先计算出本时间段周末时间，显示时，会显示整周数据
            try
            {
                // Fixes the reference time used by every later type, scroll and 24-hour decision
                // until the next Init.
                dtNow = DateTime.Now;
                //计算显示开始时间
                if (dtNow.Day >= 26)//比如当前时间2015-1-27，得到2015-1-26
                {
                    dtStart = Convert.ToDateTime(dtNow.AddDays(26 - dtNow.Day).ToString("yyyy-MM-dd") + " 00:00:00");
                }
                else//比如当前时间2015-1-25，得到2014-12-26
                {
                    dtStart = Convert.ToDateTime(dtNow.AddDays(26 - dtNow.Day).AddMonths(-1).ToString("yyyy-MM-dd") + " 00:00:00");
                }
                // The period end is one month after dtStart. For example, a start on the 26th of
                // December ends at 00:00 on the 26th of January, which is the first day not shown.
                dtEnd = Convert.ToDateTime(dtStart.AddMonths(1).ToString("yyyy-MM-dd") + " 00:00:00");   //显示结束时间

                //计算显示结束时间，显示为完整一周
                if (dtNow.DayOfWeek == DayOfWeek.Sunday)//第一天 星期天
                {
                    DateTime dtTemp = Convert.ToDateTime(dtNow.AddDays(8).ToString("yyyy-MM-dd") + " 00:00:00");
                    if (dtTemp > dtEnd)
                        dtEnd = dtTemp;
                }
                else if (dtNow.DayOfWeek >= DayOfWeek.Friday)
                {
                    // On Friday (day 5) this adds 7 - 5 + 1 + 7 = 10 days, and on Saturday (day 6)
                    // it adds 9 days. Both reach the Monday after next, so next week is shown in
                    // full.
                    DateTime dtTemp = Convert.ToDateTime(dtNow.AddDays(7 - (int)dtNow.DayOfWeek + 1 + 7).ToString("yyyy-MM-dd") + " 00:00:00");
                    if (dtTemp > dtEnd)
                        dtEnd = dtTemp;
                }
                // If the last shown day is not a Sunday, the end may be moved to the following
                // Monday. For example, a Tuesday end (day 2) gains 7 - 2 + 1 = 6 days. This
                // happens only when that Monday is less than 7 days from dtNow.
                if (dtEnd.AddSeconds(-1).DayOfWeek != DayOfWeek.Sunday)
                {
                    DateTime temp = dtEnd.AddDays(7 - (int)dtEnd.DayOfWeek + 1);
                    if ((temp - dtNow).TotalDays < 7)
                        dtEnd = temp;
                }
                // All boundaries are at midnight, so this is a whole number. For example, 26
                // December to 26 January gives 31 rows.
                dayCount = (int)(dtEnd - dtStart).TotalDays;
                // Old cells are detached from MouseMoveNotice before the matrix is replaced;
                // otherwise drags would still be sent to cells that are no longer shown.
                if (scheduleItemMatrix != null)
                {
                    foreach (ScheduleGridItem old in scheduleItemMatrix)
                    {
                        if (old != null)
                        {
                            MouseMoveNotice -= old.OnParentMouseMove;
                        }
                    }
                }
                // The new matrix always holds 24 columns; header cells never go into it.
                scheduleItemMatrix = new ScheduleGridItem[dayCount, spanCount];   //初始化grid
                GridRows.Children.Clear();  //清空原来显示
                //计算Grid标题栏宽度
                #region 计算Grid标题栏宽度
                double dayWidth = (Scroll.ActualWidth - 10) / (spanCount + 1);
                double height = 38;
                // The pixels lost to truncating dayWidth are split evenly as margin. For example,
                // a Scroll width of 1020 gives 1010 / 25 = 40.4, truncated to 40, so diff = 10 and
                // the margin is 5.
                double diff = Scroll.ActualWidth - 10 - (spanCount + 1) * (int)dayWidth;
                if (diff > 3)
                {
                    GridRowsBd.Margin = new Thickness((int)diff / 2);
                }
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                // The top header row is a type 0 label cell followed by one "H:00" label for each
                // hour; no callbacks are attached to it.
                ScheduleGridItem titleItem = new ScheduleGridItem(DateTime.MinValue, DateTime.MinValue, "时间", 0);
                titleItem.Width = (int)dayWidth;
                titleItem.Height = height;
                sp.Children.Add(titleItem);
                for (int i = startTime; i < (startTime + spanCount); i++)
                {
                    ScheduleGridItem item = new ScheduleGridItem(DateTime.MinValue, DateTime.MinValue, string.Format("{0}:00", i), 0);
                    item.Width = (int)dayWidth;
                    item.Height = height;
                    sp.Children.Add(item);
                }
                GridRows.Children.Add(sp);
                #endregion
                //初始化Grid内容
                #region 初始化Grid内容
                double topDistance = 0;
                // Counts the rows added so far, including the first header row; it is used to work
                // out the pixel offset of a week.
                int scollTop = 1;   //滚动距离
                for (int j = 0; j < dayCount; j++)
                {
                    if (j != 0)
                    {
                        // A header row is repeated before each Monday except the first row, so
                        // each week gets its own hour labels.
                        if (dtStart.AddDays(j).DayOfWeek == DayOfWeek.Monday)//每周的星期一，显示Grid标题行
                        {
                            sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;
                            titleItem = new ScheduleGridItem(DateTime.MinValue, DateTime.MinValue, "时间", 0);
                            titleItem.Width = (int)dayWidth;
                            titleItem.Height = height;
                            sp.Children.Add(titleItem);
                            for (int i = startTime; i < (startTime + spanCount); i++)
                            {
                                ScheduleGridItem item = new ScheduleGridItem(DateTime.MinValue, DateTime.MinValue, string.Format("{0}:00", i), 0);
                                item.Width = (int)dayWidth;
                                item.Height = height;
                                sp.Children.Add(item);
                            }
                            GridRows.Children.Add(sp);
                            scollTop++;
                        }
                    }

                    StackPanel grid = new StackPanel();
                    grid.Orientation = Orientation.Horizontal;
                    ScheduleGridItem titleItemTime = new ScheduleGridItem(dtStart.AddDays(j));
                    titleItemTime.Width = (int)dayWidth;
                    titleItemTime.Height = height;
                    grid.Children.Add(titleItemTime);
                    for (int i = startTime; i < (startTime + spanCount); i++)
                    {
                        var clickTime = dtStart.AddDays(j);
                        int type = 1;
                        // Type 2 marks past hours and stays read-only; type 1 is selectable. For
                        // example, at 14:30 today's 14:00 cell is type 2 and the 15:00 cell is
                        // type 1.
                        if (clickTime < Convert.ToDateTime(dtNow.ToString("yyyy-MM-dd") + " 00:00:00"))
                            type = 2;
                        else if (clickTime.ToString("yyyy-MM-dd") == dtNow.ToString("yyyy-MM-dd") && i <= dtNow.Hour)
                            type = 2;
                        // At the first Monday whose week has not fully passed, the offset is set
                        // to the rows above it times 38, which places that Monday's header row at
                        // the top of the view.
                        if (clickTime.DayOfWeek == DayOfWeek.Monday && clickTime.AddDays(7) > dtNow && topDistance == 0)//星期一和当前位置很近
                        {
                            topDistance = (scollTop - 1) * height;
                        }
                        // Each cell covers the hour from i:00 to (i+1):00 on its day.
                        DateTime itemStart = Convert.ToDateTime(clickTime.ToString("yyyy-MM-dd") + string.Format(" {0:00}:00:00", i));
                        DateTime itemEnd = DateTime.MinValue;
                        // The 23:00 cell ends at midnight of the next day; hour 24 cannot be
                        // formatted into a time.
                        if (i == 23)
                        {
                            itemEnd = Convert.ToDateTime(clickTime.AddDays(1).ToString("yyyy-MM-dd") + string.Format(" {0:00}:00:00", 0));
                        }
                        else
                        {
                            itemEnd = Convert.ToDateTime(clickTime.ToString("yyyy-MM-dd") + string.Format(" {0:00}:00:00", i + 1));
                        }
                        ScheduleGridItem item = new ScheduleGridItem(itemStart, itemEnd, "", type);
                        item.Width = (int)dayWidth;
                        item.Height = height;
                        // Every data cell reports check changes, including past ones, but
                        // OnItemChecked and OnItemUnChecked act only on type 1.
                        item.CheckedAction += new Action<ScheduleGridItem>(OnItemChecked);
                        item.UnCheckedAction += new Action<ScheduleGridItem>(OnItemUnChecked);

                        // Only selectable cells join drags; past cells never receive
                        // MouseMoveNotice and never enter tempScheduleItems.
                        if (type == 1)  //正常排班时间
                        {
                            item.SelectAction += new Action<ScheduleGridItem>(OnItemSelected);
                            item.UnSelectAction += new Action<ScheduleGridItem>(OnItemUnselected);
                            MouseMoveNotice += new Action<Point, Point, UIElement>(item.OnParentMouseMove);
                        }
                        grid.Children.Add(item);
                        // The row index j is the day offset from dtStart, and i is the hour, as
                        // ShowSchedulings and ShowOverTimes expect.
                        scheduleItemMatrix[j, i] = item;
                    }
                    GridRows.Children.Add(grid);
                    scollTop++;
                }
                // Connects the popup's choice to HandleAllItems.
                scheduleOperate.ItemSelectedAction += new Action<int>(HandleAllItems);
                // The offset assumes every row, header or data, is exactly 38 pixels high.
                Scroll.ScrollToVerticalOffset(topDistance);
                // Marks the grid as built, so UserControl_Loaded rebuilds it only when the date
                // changes.
                bInit = true;
                #endregion
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the grid at most once per calendar day, then clears it and requests fresh
        /// schedules and overtimes for the shown period.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //仅保证每天的第一次显示时初始化表格
                if (!bInit || currentDate.ToString("yyyy-MM-dd") != DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    // Storing the date before Init means a failed Init is not retried until the
                    // next day.
                    currentDate = DateTime.Now;
                    Init();
                }
                // Clears the cells before the cached lists, so nothing is left marked from the
                // last view while the requests run.
                UnSelectAllItems();
                tempSelectedList.Clear();
                oldSchedules.Clear();
                // Both requests end one second before dtEnd, the last second of the final shown
                // day. Overtimes are asked for only from today's midnight.
                oldOverTimes.Clear();

                //获取当前员工本月排班信息列表
                Business.GetInstance().WebGetSchedulingList(dtStart.ToString("yyyy-MM-dd HH:mm:ss"), dtEnd.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"), this);

                //从今天开始，获取所有超时信息
                Business.GetInstance().WebGetQueryOverTimeList(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"), dtEnd.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"), this);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Date of the last Init, compared as yyyy-MM-dd text in UserControl_Loaded.
        /// </summary>
        private DateTime currentDate = DateTime.MinValue;   //当前系统日期（判断是否已经初始化时用到）

        /// <summary>
        /// Paints each shift onto the grid: cells inside a shift are selected, non-past ones become
        /// read-only type 3, and meal or rest periods are marked in 10-minute parts. An empty or
        /// null list only shows a notice when showNotice is set.
        /// </summary>
        public void ShowSchedulings(List<Scheduling> schedules, bool showNotice = true)
        {
            if (schedules == null || schedules.Count == 0)
            {
                if (showNotice)
                    Controler.GetInstance().ShowNotice("没有获取到排班数据", 1.5);
                return;
            }
            // Caches the list for ResetData and the save result handlers.
            oldSchedules = schedules;
            #region
            foreach (var item in schedules)
            {
                try
                {
                    if (item.starttime != null && item.starttime.Length > 8
                        && item.endtime != null && item.endtime.Length > 8)
                    {
                        // Only the last 8 characters (HH:mm:ss) of each time are joined to
                        // schedulingdate, so a date part in starttime is ignored.
                        DateTime shiftStart = Convert.ToDateTime(item.schedulingdate + " " + item.starttime.Substring(item.starttime.Length - 8, 8));
                        DateTime shiftEnd = Convert.ToDateTime(item.schedulingdate + " " + item.endtime.Substring(item.endtime.Length - 8, 8));
                        int colspan = 1;
                        // A type 3 shift passes midnight: its end is moved to the next day and two
                        // rows are scanned.
                        if (item.type == 3)
                        {
                            colspan = 2;
                            shiftEnd = shiftEnd.AddDays(1);
                        }
                        // Unset periods stay MinValue on both ends, so every full or partial test
                        // for them below is false.
                        DateTime lunchStart = DateTime.MinValue;
                        DateTime lunchEnd = DateTime.MinValue;
                        DateTime supperStart = DateTime.MinValue;
                        DateTime supperEnd = DateTime.MinValue;
                        DateTime restStart = DateTime.MinValue;
                        DateTime restEnd = DateTime.MinValue;
                        if (!string.IsNullOrEmpty(item.lunchStartTime) && !string.IsNullOrEmpty(item.lunchEndTime))
                        {
                            lunchStart = Convert.ToDateTime(item.schedulingdate + " " + item.lunchStartTime.Substring(item.lunchStartTime.Length - 8, 8));
                            lunchEnd = Convert.ToDateTime(item.schedulingdate + " " + item.lunchEndTime.Substring(item.lunchEndTime.Length - 8, 8));
                        }
                        if (!string.IsNullOrEmpty(item.supperStartTime) && !string.IsNullOrEmpty(item.supperEndTime))
                        {
                            supperStart = Convert.ToDateTime(item.schedulingdate + " " + item.supperStartTime.Substring(item.supperStartTime.Length - 8, 8));
                            supperEnd = Convert.ToDateTime(item.schedulingdate + " " + item.supperEndTime.Substring(item.supperEndTime.Length - 8, 8));
                        }
                        if (!string.IsNullOrEmpty(item.restStartTime) && !string.IsNullOrEmpty(item.restEndTime))
                        {
                            restStart = Convert.ToDateTime(item.schedulingdate + " " + item.restStartTime.Substring(item.restStartTime.Length - 8, 8));
                            restEnd = Convert.ToDateTime(item.schedulingdate + " " + item.restEndTime.Substring(item.restEndTime.Length - 8, 8));
                        }
                        // The row is the day offset from dtStart. A shift outside the period gives
                        // an out-of-range index, which is caught and logged for that shift alone.
                        int row = (int)(shiftStart - dtStart).TotalDays;
                        for (int i = 0; i < colspan; i++)//跨天报班占两行
                        {
                            for (int j = startTime; j < startTime + spanCount; j++)
                            {
                                ScheduleGridItem gridItem = scheduleItemMatrix[row + i, j];
                                gridItem.ToolTip = null;//清空控件提示
                                // A cell counts only when its whole hour lies inside the shift.
                                // For example, a shift from 08:30 to 17:00 leaves the 08:00 cell
                                // unmarked.
                                if (gridItem.start >= shiftStart && gridItem.end <= shiftEnd)//gridItem是否包含在报班时间中
                                {
                                    // Past cells keep type 2 and only get selected, with no meal
                                    // or rest marks.
                                    if (gridItem.type != 2)
                                    {
                                        gridItem.SetType(3);
                                        gridItem.SetReadOnly();//只读设置
                                        //时间设置
                                        if (lunchStart <= gridItem.start && lunchEnd >= gridItem.end)
                                        {
                                            for (int k = 0; k < 6; k++)
                                            {
                                                gridItem.SetSubTime(k);
                                            }
                                            gridItem.ToolTip = string.Format("午餐时间：{0}-{1}。", lunchStart.ToString("HH:mm"), lunchEnd.ToString("HH:mm"));
                                        }
                                        else if (lunchStart >= gridItem.start && lunchEnd <= gridItem.end
                                            || (lunchStart > gridItem.start && lunchStart < gridItem.end) || (lunchEnd > gridItem.start && lunchEnd < gridItem.end))//部分包含
                                        {
                                            //某gridItem中10分钟为一个单位,判断每个10分钟是否需要上色
                                            for (int k = 0; k < 6; k++)
                                            {
                                                // Each hour is split into six 10-minute parts, and a
                                                // part is coloured only if it lies fully inside the
                                                // period. For example, lunch from 12:30 to 13:00 on
                                                // the 12:00 cell colours parts 3, 4 and 5.
                                                if (gridItem.start.AddMinutes(k * 10) >= lunchStart && gridItem.start.AddMinutes((k + 1) * 10) <= lunchEnd)
                                                {
                                                    gridItem.SetSubTime(k);//实现某个小的时间单位上色
                                                }
                                            }
                                            gridItem.ToolTip = string.Format("午餐时间：{0}-{1}。", lunchStart.ToString("HH:mm"), lunchEnd.ToString("HH:mm"));
                                        }
                                        else if (supperStart <= gridItem.start && supperEnd >= gridItem.end)
                                        {
                                            for (int k = 0; k < 6; k++)
                                            {
                                                gridItem.SetSubTime(k);
                                            }
                                            gridItem.ToolTip = string.Format("晚餐时间：{0}-{1}。", supperStart.ToString("HH:mm"), supperEnd.ToString("HH:mm"));
                                        }
                                        else if (supperStart >= gridItem.start && supperEnd <= gridItem.end
                                            || (supperStart > gridItem.start && supperStart < gridItem.end) || (supperEnd > gridItem.start && supperEnd < gridItem.end))
                                        {
                                            for (int k = 0; k < 6; k++)
                                            {
                                                if (gridItem.start.AddMinutes(k * 10) >= supperStart && gridItem.start.AddMinutes((k + 1) * 10) <= supperEnd)
                                                {
                                                    gridItem.SetSubTime(k);
                                                }
                                            }
                                            gridItem.ToolTip = string.Format("晚餐时间：{0}-{1}。", supperStart.ToString("HH:mm"), supperEnd.ToString("HH:mm"));
                                        }
                                        else if (restStart <= gridItem.start && restEnd >= gridItem.end)
                                        {
                                            for (int k = 0; k < 6; k++)
                                            {
                                                gridItem.SetSubTime(k);
                                            }
                                            gridItem.ToolTip = string.Format("休息时间：{0}-{1}。", restStart.ToString("HH:mm"), restEnd.ToString("HH:mm"));
                                        }
                                        else if (restStart >= gridItem.start && restEnd <= gridItem.end
                                            || (restStart > gridItem.start && restStart < gridItem.end) || (restEnd > gridItem.start && restEnd < gridItem.end))
                                        {
                                            for (int k = 0; k < 6; k++)
                                            {
                                                if (gridItem.start.AddMinutes(k * 10) >= restStart && gridItem.start.AddMinutes((k + 1) * 10) <= restEnd)
                                                {
                                                    gridItem.SetSubTime(k);
                                                }
                                            }
                                            gridItem.ToolTip = string.Format("休息时间：{0}-{1}。", restStart.ToString("HH:mm"), restEnd.ToString("HH:mm"));
                                        }
                                    }
                                    // Every cell inside the shift is selected, past ones too.
                                    gridItem.IsSelected = true;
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
            #endregion
        }

        /// <summary>
        /// Stores the received overtimes as the saved set and selects the hour cell each one stands
        /// for. A null list becomes an empty list, so oldOverTimes is never null.
        /// </summary>
        public void ShowOverTimes(List<OverTime> overTimes)
        {
            if (overTimes == null)
                overTimes = new List<OverTime>();
            oldOverTimes = overTimes;
            foreach (var item in overTimes)
            {
                try
                {
                    if (item.overtime > 0)
                    {
                        // For example, overtime 15 gives the slot 14:00–15:00 on overtimedate,
                        // which matches exactly one cell in that row.
                        DateTime start = Convert.ToDateTime(item.overtimedate + string.Format(" {0:00}:00:00", item.overtime - 1));
                        DateTime end = Convert.ToDateTime(item.overtimedate + string.Format(" {0:00}:00:00", item.overtime));
                        int row = (int)(start - dtStart).TotalDays;
                        // Rows past the end are skipped; a negative row throws, and the empty
                        // catch skips that entry.
                        if (row < dayCount)
                        {
                            for (int i = startTime; i < (startTime + spanCount); i++)
                            {
                                ScheduleGridItem gridItem = scheduleItemMatrix[row, i];
                                if (gridItem.start >= start && gridItem.end <= end)
                                {
                                    gridItem.IsSelected = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// If the pointer leaves while dragging, the popup opens at the exit point and the drag
        /// start is cleared, because no mouse-up arrives here.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Point tpt = e.GetPosition(Scroll);
                if (e.LeftButton == MouseButtonState.Pressed)//拖动时移出当前窗口
                {
                    ShowScheduleOperate(tpt);
                    startpt = new Point(0, 0);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        //清空排班情况
        private void UnSelectAllItems()
        {
            // The flag is set before clearing and reset after it, so OnItemUnChecked does not
            // re-check saved overtimes that are close in time.
            bUnSelectingAll = true;
            for (int i = 0; i < dayCount; i++)
            {
                for (int j = 0; j < spanCount; j++)
                {
                    ScheduleGridItem gridItem = scheduleItemMatrix[i, j];
                    gridItem.ShowContent("");
                    gridItem.IsSelected = false;
                }
            }
            bUnSelectingAll = false;
        }

        /// <summary>
        /// Returns the grid to the last server data. Cells and tempSelectedList are cleared, then
        /// the cached shifts and overtimes are painted again, and their selection callbacks rebuild
        /// tempSelectedList.
        /// </summary>
        public void ResetData()
        {
            UnSelectAllItems();
            tempSelectedList.Clear();
            ShowSchedulings(oldSchedules, false);
            ShowOverTimes(oldOverTimes);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            ResetData();
        }

        /// <summary>
        /// Returns the saved overtimes that start after dtNow and that no checked cell lies inside,
        /// meaning the user unchecked them. It returns null if parsing fails.
        /// </summary>
        private List<OverTime> GetDeletedOverTimes()
        {
            try
            {
                List<OverTime> overTimes = new List<OverTime>();
                foreach (var item in oldOverTimes)
                {
                    DateTime itemStart = Convert.ToDateTime(item.overtimedate + string.Format(" {0:00}:00:00", item.overtime - 1));
                    DateTime itemEnd = Convert.ToDateTime(item.overtimedate + string.Format(" {0:00}:00:00", item.overtime));
                    // Slots that have already started or passed are never reported as deleted,
                    // whatever the grid shows.
                    if (itemStart <= dtNow)
                        continue;
                    bool found = false;
                    foreach (var selected in tempSelectedList)
                    {
                        if (selected.start >= itemStart && selected.end <= itemEnd)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        overTimes.Add(item);
                }
                return overTimes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns one new overtime for each checked cell that no saved overtime covers. It returns
        /// null if parsing fails.
        /// </summary>
        private List<OverTime> GetAddedOverTimes()
        {
            try
            {
                List<OverTime> overTimes = new List<OverTime>();
                foreach (var selected in tempSelectedList)
                {
                    bool found = false;
                    foreach (var item in oldOverTimes)
                    {
                        DateTime itemStart = Convert.ToDateTime(item.overtimedate + string.Format(" {0:00}:00:00", item.overtime - 1));
                        DateTime itemEnd = Convert.ToDateTime(item.overtimedate + string.Format(" {0:00}:00:00", item.overtime));
                        if (selected.start >= itemStart && selected.end <= itemEnd)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        OverTime newOT = new OverTime();
                        // The cell's date and end hour make the slot. For example, the 14:00–15:00
                        // cell on a given day gives overtime 15 on that date.
                        newOT.overtimedate = selected.start.ToString("yyyy-MM-dd");
                        newOT.overtime = selected.end.Hour;
                        overTimes.Add(newOT);
                    }
                }
                return overTimes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            //保存按钮实现的是添加或者删除超时功能
            try
            {
                // Additions and deletions are both worked out from the grid before either request
                // is sent.
                addedOvertimes = GetAddedOverTimes();  //获取新添加的超时
                deleteOvertimes = GetDeletedOverTimes(); //获取删除的超时
                // Adds are sent first, and ShowAddOverTimeResult sends any pending deletes
                // afterwards; deletes are sent directly here only when there is nothing to add.
                if (addedOvertimes != null && addedOvertimes.Count > 0)
                {
                    Business.GetInstance().WebAddOvertime(addedOvertimes, this);
                }
                else if (deleteOvertimes != null && deleteOvertimes.Count > 0)
                {
                    Business.GetInstance().WebDeleteOvertime(deleteOvertimes, this);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Handles the add result. On success the new entries join the saved set and pending
        /// deletes are sent next; otherwise the grid is repainted and overtimes are queried again.
        /// On failure the error is shown and the grid is reset.
        /// </summary>
        public void ShowAddOverTimeResult(bool result, Exception error, List<OverTime> overTimes)
        {
            if (result)
            {
                // Appending keeps the next diff from sending the same hours again.
                oldOverTimes.AddRange(overTimes);
                tempSelectedList.Clear();
                // Rebuilds the checked list from the grid itself: every selectable cell that is
                // still selected.
                tempSelectedList.AddRange(scheduleItemMatrix.Cast<ScheduleGridItem>().Where(c => c.type == 1 && c.IsSelected));

                Controler.GetInstance().ShowNotice("添加新的报班成功", 1.5);
                // The delete result handler repaints and queries again, so this path returns
                // without doing that twice.
                if (deleteOvertimes != null && deleteOvertimes.Count > 0)
                {
                    Business.GetInstance().WebDeleteOvertime(deleteOvertimes, this);
                    return;
                }
                ShowSchedulings(oldSchedules, false);
                //重新获取超时
                Business.GetInstance().WebGetQueryOverTimeList(dtNow.ToString("yyyy-MM-dd 00:00:00"), dtEnd.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"), this);
            }
            else
            {
                //添加错误提示
                Controler.GetInstance().ShowError(error.Message, 1.5);
                ResetData();
            }
        }

        /// <summary>
        /// On success, removes the deleted entries from the saved set by date and hour, repaints
        /// shifts and queries overtimes again. On failure it resets to the last data.
        /// </summary>
        public void ShowDeletedOverTimes(bool result, Exception error, List<OverTime> overTimes)
        {
            if (result)
            {
                for (int i = 0; i < oldOverTimes.Count; i++)
                {
                    foreach (var item in overTimes)
                    {
                        if (oldOverTimes[i].overtimedate == item.overtimedate && oldOverTimes[i].overtime == item.overtime)
                        {
                            // Stepping i back after RemoveAt rechecks the entry that shifted into
                            // this index.
                            oldOverTimes.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
                // Shifts are repainted from the cache; overtime cells are restored when the new
                // overtime query returns.
                ShowSchedulings(oldSchedules, false);
                Business.GetInstance().WebGetQueryOverTimeList(dtNow.ToString("yyyy-MM-dd 00:00:00"), dtEnd.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"), this);
                Controler.GetInstance().ShowNotice("删除旧的报班成功", 1.5);
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
                ResetData();
            }
        }

        /// <summary>
        /// Shows the outcome of a schedule add request: the error message on failure, a notice on
        /// success.
        /// </summary>
        public void ShowAddScheduleResult(bool br, Exception error)
        {
            if (!br)
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
                return;
            }
            Controler.GetInstance().ShowNotice("添加新的报班成功", 1.5);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Border_MouseEnter1(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            SolidColorBrush brush = new SolidColorBrush();
            // Each hover gets a new brush that animates its colour from white to blue over 0.2 s;
            // Border_MouseLeave1 runs the reverse.
            ColorAnimation animation = new ColorAnimation(Colors.White, System.Windows.Media.Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            border.BorderBrush = brush;
        }

        private void Border_MouseLeave1(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            SolidColorBrush brush = new SolidColorBrush();
            ColorAnimation animation = new ColorAnimation(System.Windows.Media.Color.FromRgb(50, 127, 207), Colors.White, new Duration(TimeSpan.FromSeconds(.2)));
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            border.BorderBrush = brush;
        }

        /// <summary>
        /// Same clear and fetch as UserControl_Loaded, but the grid is never rebuilt, so dtNow and
        /// the period stay as they were at the last Init.
        /// </summary>
        private void BorderRefresh_MouseUp1(object sender, MouseButtonEventArgs e)
        {
            UnSelectAllItems();
            tempSelectedList.Clear();
            oldSchedules.Clear();
            oldOverTimes.Clear();

            //获取当前员工本月排班信息列表
            Business.GetInstance().WebGetSchedulingList(dtStart.ToString("yyyy-MM-dd HH:mm:ss"), dtEnd.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"), this);

            //从今天开始，获取所有超时信息
            Business.GetInstance().WebGetQueryOverTimeList(DateTime.Now.ToString("yyyy-MM-dd 00:00:00"), dtEnd.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"), this);
        }
    }
}
