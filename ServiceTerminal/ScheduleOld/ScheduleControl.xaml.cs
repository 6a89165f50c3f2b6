/*
 * Builds and edits a two-week schedule grid, with one row per day starting on Monday of the
 * current week and one column per hour from 8:00 to 22:00, each cell a ScheduleGridItem. Cell
 * check events write '1' or '0' into matrix, which holds one lazily created 24-character row per
 * day. GetChangedSchedules turns that matrix into Schedule records for saving, and GetAllSchedules
 * turns it into the new baseline. Dragging with the left button broadcasts a rectangle through
 * MouseMoveNotice to every editable cell, and each cell adds itself to or removes itself from
 * tempScheduleItems; on release a single cell is toggled, or the scheduleOperate popup is shown
 * and HandleAllItems applies its choice. UserControl_Loaded builds the cells, computes dtStart and
 * requests both weeks, and ShowSchedules paints fetched records and appends them to oldSchedules,
 * the baseline that saves are compared against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.ScheduleOld
{
    /// <summary>
    /// ScheduleControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleControl : UserControl
    {
        /// <summary>
        /// Used both as the number of day rows (14) and as the hour span after startTime, so the
        /// hour columns run from 8 through 22, fifteen in all.
        /// </summary>
        private int spanCount = 14;

        /// <summary>
        /// Hour of the first hour column; the column index k in scheduleItemMatrix is the hour
        /// itself, not an offset from this value.
        /// </summary>
        private int startTime = 8;

        /// <summary>
        /// Drag start in GridRows coordinates, where (0,0) means no drag is in progress; the first
        /// press or move fills it, and it is reset to (0,0) on release or when the pointer leaves
        /// with the button held.
        /// </summary>
        private Point startpt = new Point(0, 0);

        /// <summary>
        /// One entry per day row, null until a cell in that row is checked or unchecked, then a
        /// 24-character array of '0'/'1' indexed by hour; only non-null rows become Schedule
        /// records.
        /// </summary>
        private char[][] matrix = new char[14][];

        private DateTime dtNow = DateTime.MinValue;

        /// <summary>
        /// Monday of the week containing dtNow, keeping dtNow's time of day; row j shows
        /// dtStart.AddDays(j).
        /// </summary>
        private DateTime dtStart = DateTime.MinValue;

        /// <summary>
        /// Cells currently touched by the drag rectangle, kept by OnItemSelected and
        /// OnItemUnselected and emptied by HandleAllItems.
        /// </summary>
        private List<ScheduleGridItem> tempScheduleItems = new List<ScheduleGridItem>();

        private int scheduleNum;

        /// <summary>
        /// Indexed [day row, hour]; only hours 8 to 22 are filled and other slots stay null, which
        /// is why the loops over 24 hours skip null items.
        /// </summary>
        private ScheduleGridItem[,] scheduleItemMatrix = new ScheduleGridItem[14, 24];

        /// <summary>
        /// Baseline records from the server; saves skip days whose status matches the baseline and
        /// carry its scheduleId.
        /// </summary>
        private List<RALTEVEX.Domain.WebService.Schedule> oldSchedules = new List<RALTEVEX.Domain.WebService.Schedule>();

        public List<RALTEVEX.Domain.WebService.Schedule> OldSchedules
        {
            get { return oldSchedules; }
            set { oldSchedules = value; }
        }


        // 鼠标动作通知委托
        public Action<Point, Point, UIElement> MouseMoveNotice;

        public Action<Point, Point, UIElement> MouseMoveUp;

        public ScheduleControl()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // A press records the start point only while startpt still holds the (0,0) sentinel.
            if (startpt.X == 0 && startpt.Y == 0)
            {
                startpt = e.GetPosition(GridRows);
            }

            if (this.scheduleOperate.Visibility == System.Windows.Visibility.Visible)
            {
                // The popup's bounds come from its Canvas.Left/Top and Width/Height, and a press
                // outside them dismisses it without applying any choice.
                System.Windows.Rect nrect = new Rect((double)scheduleOperate.GetValue(Canvas.LeftProperty),
                    (double)scheduleOperate.GetValue(Canvas.TopProperty),
                    scheduleOperate.Width,
                    scheduleOperate.Height);

                if (!nrect.Contains(startpt))
                {
                    this.scheduleOperate.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void UserControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            Point pt = e.GetPosition(GridRows);

            // A click without movement has produced no move notice, so a one-pixel rectangle from
            // the start point is broadcast to let the cell under the pointer add itself to
            // tempScheduleItems.
            if (pt == startpt && this.scheduleOperate.Visibility == System.Windows.Visibility.Hidden)
            {
                pt.X += 1;
                pt.Y += 1;
                MouseMoveNotice?.Invoke(startpt, pt, GridRows);
            }

            // The branch above shifts pt by one pixel, so this comparison sees it as different
            // from startpt even after a plain click; a multi-cell selection opens the popup, while
            // a single touched cell is toggled directly.
            if (startpt != pt && tempScheduleItems.Count > 1)
            {
                ShowScheduleOperate(pt);
            }
            else if (tempScheduleItems.Count == 1)
            {
                tempScheduleItems[0].IsSelected = !tempScheduleItems[0].IsSelected;
            }

            // Restores the sentinel so the next press starts a new drag.
            startpt = new Point(0, 0);
        }

        /// <summary>
        /// Places the popup at pt but pulls it back inside GridRows: with pt.X 900, popup width 200
        /// and grid width 1000, Left becomes 900 - (1100 - 1000) = 800, so its right edge meets the
        /// grid's; the same is done vertically, then opacity animates from 0 to 1 over 400 ms.
        /// </summary>
        private void ShowScheduleOperate(Point pt)
        {
            scheduleOperate.Opacity = 0.0;
            scheduleOperate.Visibility = System.Windows.Visibility.Visible;
            scheduleOperate.SetValue(Canvas.LeftProperty, pt.X);
            scheduleOperate.SetValue(Canvas.TopProperty, pt.Y);

            if (pt.X + scheduleOperate.Width > GridRows.ActualWidth)
            {
                scheduleOperate.SetValue(Canvas.LeftProperty,
                    pt.X - (pt.X + scheduleOperate.Width - GridRows.ActualWidth));
            }

            if (pt.Y + scheduleOperate.Height > GridRows.ActualHeight)
            {
                scheduleOperate.SetValue(Canvas.TopProperty,
                    pt.Y - (pt.Y + scheduleOperate.Height - GridRows.ActualHeight));
            }

            System.Windows.Media.Animation.DoubleAnimation myDoubleAni =
                new System.Windows.Media.Animation.DoubleAnimation(0.0, 1, new TimeSpan(0, 0, 0, 0, 400));

            this.scheduleOperate.BeginAnimation(Canvas.OpacityProperty, myDoubleAni);
        }

        // 点击选择
        private void HandleAllItems(int type)
        {
            // With nothing touched, the popup is left as it is.
            if (this.tempScheduleItems.Count == 0)
            {
                return;
            }

            // Each change goes through IsSelected, so the matching matrix cells are rewritten
            // through CheckedAction or UnCheckedAction.
            switch (type)
            {
                case 0: // 全选
                    foreach (ScheduleGridItem item in this.tempScheduleItems)
                    {
                        item.IsSelected = true;
                    }

                    break;
                case 1: // 全不选
                    foreach (ScheduleGridItem item in this.tempScheduleItems)
                    {
                        item.IsSelected = false;
                    }

                    break;
                case 2: // 反选
                    foreach (ScheduleGridItem item in this.tempScheduleItems)
                    {
                        item.IsSelected = !item.IsSelected;
                    }

                    break;
            }

            // Clearing ends this selection, so the next drag starts from an empty set.
            tempScheduleItems.Clear();

            scheduleOperate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // While the left button is down, each move broadcasts the rectangle from the drag
            // start to the pointer, and every editable cell re-decides whether it is inside.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (startpt.X == 0 && startpt.Y == 0)
                {
                    startpt = e.GetPosition(GridRows);
                }

                Point pt = e.GetPosition(GridRows);

                // No broadcast is sent for a zero-size rectangle at the start point.
                if (pt != startpt)
                {
                    MouseMoveNotice.Invoke(startpt, pt, GridRows);
                }
            }
        }

        public void ShowSuccess()
        {
            // After a successful save the current grid becomes the new baseline, so an immediate
            // second save finds nothing changed.
            this.oldSchedules = GetAllSchedules();

            Controler.GetInstance().ShowNotice("排班提交成功", 1.5);
        }

        /// <summary>
        /// Builds one Schedule for each edited day whose 24-character status differs from the
        /// baseline; a matching date with a different status carries the old scheduleId, and a date
        /// absent from the baseline gets none. Checking the 9:00 cell on the first Tuesday sets
        /// matrix[1][9] to '1', giving scheduleTime dtStart+1 as yyyy-MM-dd and a status with '1'
        /// at index 9.
        /// </summary>
        public List<RALTEVEX.Domain.WebService.Schedule> GetChangedSchedules()
        {
            List<RALTEVEX.Domain.WebService.Schedule> results = new List<RALTEVEX.Domain.WebService.Schedule>();

            for (int i = 0; i < spanCount; i++)
            {
                // Rows never touched stay null and produce no record.
                if (matrix[i] != null)
                {
                    String day = dtStart.AddDays(i).ToString("yyyy-MM-dd");

                    String row = new String(matrix[i]);

                    if (row != null)
                    {
                        RALTEVEX.Domain.WebService.Schedule result = new RALTEVEX.Domain.WebService.Schedule();

                        result.scheduleStatus = row;
                        result.scheduleTime = day;

                        // 如果跟旧记录比较，没有变化就不添加
                        bool iSame = false;

                        if (oldSchedules != null)
                        {
                            foreach (RALTEVEX.Domain.WebService.Schedule sch in oldSchedules)
                            {
                                // Only the first baseline record for a date is compared.
                                if (sch.scheduleTime == day)
                                {
                                    if (sch.scheduleStatus == row)
                                    {
                                        iSame = true;
                                    }
                                    else
                                    {
                                        result.scheduleId = sch.scheduleId;
                                    }

                                    break;
                                }
                            }

                            if (iSame)
                            {
                                continue;
                            }
                        }

                        results.Add(result);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Same conversion as GetChangedSchedules but without skipping unchanged days; each record
        /// takes the scheduleId of the first baseline record with its date, if there is one.
        /// </summary>
        public List<RALTEVEX.Domain.WebService.Schedule> GetAllSchedules()
        {
            List<RALTEVEX.Domain.WebService.Schedule> results = new List<RALTEVEX.Domain.WebService.Schedule>();

            for (int i = 0; i < spanCount; i++)
            {
                if (matrix[i] != null)
                {
                    String day = dtStart.AddDays(i).ToString("yyyy-MM-dd");

                    String row = new String(matrix[i]);

                    if (row != null)
                    {
                        RALTEVEX.Domain.WebService.Schedule result = new RALTEVEX.Domain.WebService.Schedule();

                        result.scheduleStatus = row;
                        result.scheduleTime = day;

                        // 查找旧记录的id
                        if (oldSchedules != null)
                        {
                            foreach (RALTEVEX.Domain.WebService.Schedule sch in oldSchedules)
                            {
                                if (sch.scheduleTime == day)
                                {
                                    result.scheduleId = sch.scheduleId;
                                    break;
                                }
                            }
                        }

                        results.Add(result);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// matrixId is {day row, hour}; the row is created as 24 '0' characters on first use, so
        /// untouched hours of an edited day are saved as '0'.
        /// </summary>
        private void OnItemChecked(int[] matrixId)
        {
            if (matrix[matrixId[0]] == null)
            {
                matrix[matrixId[0]] = Enumerable.Repeat('0', 24).ToArray();
            }

            matrix[matrixId[0]][matrixId[1]] = '1';
        }

        /// <summary>
        /// Mirrors OnItemChecked but writes '0'.
        /// </summary>
        private void OnItemUnChecked(int[] matrixId)
        {
            if (matrix[matrixId[0]] == null)
            {
                matrix[matrixId[0]] = Enumerable.Repeat('0', 24).ToArray();
            }

            matrix[matrixId[0]][matrixId[1]] = '0';
        }

        private void OnItemSelected(ScheduleGridItem item)
        {
            // Move notices arrive repeatedly during a drag, so a cell already in the list is not
            // added twice.
            if (!tempScheduleItems.Contains(item))
            {
                tempScheduleItems.Add(item);
            }
        }

        private void OnItemUnselected(ScheduleGridItem item)
        {
            tempScheduleItems.Remove(item);
        }

        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {
            try
            {
                // Acts on the cells from a previous load, writing '0' into matrix for their
                // editable hours before the grid is rebuilt.
                UnSelectAllItems();

                scheduleNum = DoctorDmn.Instance.scheduleNum;

                ScheduleNumber.Content = string.Format("每小时可预约数：{0} 个", scheduleNum);

                GridRows.Children.Clear();

                // Old cells are detached from MouseMoveNotice so discarded controls no longer
                // receive drag rectangles.
                foreach (ScheduleGridItem old in scheduleItemMatrix)
                {
                    if (old != null)
                    {
                        this.MouseMoveNotice -= old.OnParentMouseMove;
                    }
                }

                scheduleItemMatrix = new ScheduleGridItem[14, 24];

                // One header column plus spanCount + 1 hour columns; the height splits 16 ways for the
                // header, 14 day rows and the week separator.
                double width = GridRows.ActualWidth / (spanCount + 2);
                double height = GridRows.ActualHeight / 16;

                // Header row: a label cell followed by one label per hour from startTime to
                // startTime + spanCount.
                StackPanel row1 = new StackPanel();
                row1.Orientation = Orientation.Horizontal;

                ScheduleGridItem firstColumn = new ScheduleGridItem(new int[] { -1, -1 }, "时间");
                firstColumn.Width = width;
                firstColumn.Height = height;
                row1.Children.Add(firstColumn);

                for (int i = startTime; i <= (startTime + spanCount); i++)
                {
                    ScheduleGridItem abc = new ScheduleGridItem(new int[] { -1, -1 }, i + ":00");
                    abc.Width = width;
                    abc.Height = height;
                    row1.Children.Add(abc);
                }

                GridRows.Children.Add(row1);

                dtNow = DateTime.Now;

                // DayOfWeek numbers Sunday as 0, so from Monday to Saturday the offset is 1 - n
                // (Wednesday, n = 3, gives AddDays(-2)), and on Sunday it is six days back.
                if (dtNow.DayOfWeek != DayOfWeek.Sunday)
                {
                    dtStart = dtNow.AddDays(1 - (int) dtNow.DayOfWeek);
                }
                else
                {
                    dtStart = dtNow.AddDays(-6);
                }

                for (int j = 0; j < 14; j++)
                {
                    // A full-width empty separator goes between the first and second week.
                    if (j == 7)
                    {
                        ScheduleGridItem kkk =
                            new ScheduleGridItem(new int[] { -1, -1 }, "", 0);
                        kkk.Width = ActualWidth;
                        kkk.Height = height;
                        GridRows.Children.Add(kkk);
                    }

                    StackPanel rowj = new StackPanel();
                    rowj.Orientation = Orientation.Horizontal;
                    // Row header cell showing the day's date and weekday.
                    ScheduleGridItem rowjcombox = new ScheduleGridItem(dtStart.AddDays(j));
                    rowjcombox.Width = width;
                    rowjcombox.Height = height;
                    rowj.Children.Add(rowjcombox);
                    for (int k = startTime; k <= (startTime + spanCount); k++)
                    {
                        // Type 1 is editable and type 2 marks the past. Since dtStart.AddDays(j)
                        // keeps dtNow's time, only earlier days compare as less; on today every
                        // hour up to the current one is type 2. At 10:30, columns 8, 9 and 10 are
                        // type 2 and 11 onward are type 1.
                        int type = 1;
                        if (dtStart.AddDays(j) < dtNow)
                        {
                            type = 2;
                        }
                        else if (
                            dtStart.AddDays(j).ToString("yyyy-MM-dd") == dtNow.ToString("yyyy-MM-dd") &&
                            k <= dtNow.Hour
                            )
                        {
                            type = 2;
                        }

                        ScheduleGridItem ro =
                            new ScheduleGridItem(new int[] { j, k }, "", type);
                        ro.Width = width;
                        ro.Height = height;

                        // Every cell reports its check state, so loaded past hours are also
                        // recorded in matrix, but only editable cells take part in drag selection.
                        ro.CheckedAction += OnItemChecked;
                        ro.UnCheckedAction += OnItemUnChecked;

                        if (type == 1)
                        {
                            ro.SelectAction += OnItemSelected;
                            ro.UnSelectAction += OnItemUnselected;
                            this.MouseMoveNotice += ro.OnParentMouseMove;
                        }

                        rowj.Children.Add(ro);
                        scheduleItemMatrix[j, k] = ro;
                    }
                    GridRows.Children.Add(rowj);
                }

                scheduleOperate.ItemSelectedAction += OnOperateSelected;

                // Cleared before both weeks are requested, because ShowSchedules appends to this
                // list.
                oldSchedules.Clear();
                // One request per week, each starting on that week's Monday.
                BusinessModule.Business.GetInstance().WebGetSchedules(dtStart.ToString("yyyy-MM-dd"), this);
                BusinessModule.Business.GetInstance().WebGetSchedules(dtStart.AddDays(7).ToString("yyyy-MM-dd"), this);
            }
            catch
            {
            }
        }

        private void OnOperateSelected(int type)
        {
            this.HandleAllItems(type);
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Point pp = e.GetPosition(GridRows);

            // Leaving with the button held ends the drag at the exit point and offers the popup
            // for the cells touched so far.
            if ( e.LeftButton == MouseButtonState.Pressed )
            {
                ShowScheduleOperate(pp);
                startpt = new Point(0, 0);
            }
        }

        // 获取预约数量
        private int GetApptCount(int idx, RALTEVEX.Domain.WebService.Schedule schedule)
        {
            // Maps an hour column to the count field one hour higher: column 8 reads hour9 and
            // column 13 reads hour14. Columns outside 8 to 21, including 22, give 0.
            int apptCount = 0;

            switch (idx)
            {
                case 8:
                    apptCount = schedule.hour9;
                    break;
                case 9:
                    apptCount = schedule.hour10;
                    break;
                case 10:
                    apptCount = schedule.hour11;
                    break;
                case 11:
                    apptCount = schedule.hour12;
                    break;
                case 12:
                    apptCount = schedule.hour13;
                    break;
                case 13:
                    apptCount = schedule.hour14;
                    break;
                case 14:
                    apptCount = schedule.hour15;
                    break;
                case 15:
                    apptCount = schedule.hour16;
                    break;
                case 16:
                    apptCount = schedule.hour17;
                    break;
                case 17:
                    apptCount = schedule.hour18;
                    break;
                case 18:
                    apptCount = schedule.hour19;
                    break;
                case 19:
                    apptCount = schedule.hour20;
                    break;
                case 20:
                    apptCount = schedule.hour21;
                    break;
                case 21:
                    apptCount = schedule.hour22;
                    break;
            }

            return apptCount;
        }

        public void ShowSchedules(List<RALTEVEX.Domain.WebService.Schedule> schedules)
        {
            // Fetched records join the baseline, then are painted. The date string picks the day
            // row, and records outside the two weeks or with fewer than 24 status characters are
            // ignored.
            this.oldSchedules.AddRange(schedules);

            foreach (RALTEVEX.Domain.WebService.Schedule schedule in schedules)
            {
                if (schedule.scheduleStatus != null)
                {
                    char[] sstatus = schedule.scheduleStatus.ToCharArray();

                    if (sstatus.Length >= 24)
                    {
                        // 定位当天的是第几行
                        int row = -1;
                        for (int i = 0; i < 14; i++)
                        {
                            if (dtStart.AddDays(i).ToString("yyyy-MM-dd") == schedule.scheduleTime)
                            {
                                row = i;
                                break;
                            }
                        }

                        if (row != -1)
                        {
                            for (int i = 0; i < 24; i++)
                            {
                                ScheduleGridItem item = scheduleItemMatrix[row, i];
                                if (item != null)
                                {
                                    // Selecting goes through IsSelected, which writes '1' into
                                    // matrix through CheckedAction; a '0' leaves the cell
                                    // unchanged rather than clearing it.
                                    if (sstatus[i] == '1')
                                    {
                                        item.IsSelected = true;
                                    }

                                    // Index i is the hour, which is the column numbering
                                    // GetApptCount expects.
                                    int apptCount = GetApptCount(i, schedule);
                                    item.ShowApptCount(apptCount);
                                }
                            }
                        }
                    }
                }
            }
        }

        // 全不选
        private void UnSelectAllItems()
        {
            // Clears only editable cells, each through IsSelected, so their matrix entries become
            // '0' while past cells keep theirs; spanCount serves here as the day count.
            for (int i = 0; i < spanCount; i++)
            {
                for (int j = 0; j < 24; j++)
                {
                    ScheduleGridItem item = scheduleItemMatrix[i, j];
                    if (item != null && item.type == 1)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        // 显示旧数据
        public void ShowOldSchedules()
        {
            try
            {
                // Restores the grid to the baseline: editable cells are cleared, then every
                // baseline record is painted as ShowSchedules paints fetched ones, without
                // appending to the list.
                UnSelectAllItems();

                foreach (RALTEVEX.Domain.WebService.Schedule schedule in oldSchedules)
                {
                    if (schedule.scheduleStatus != null)
                    {
                        char[] sstatus = schedule.scheduleStatus.ToCharArray();

                        if (sstatus.Length >= 24)
                        {
                            // 定位当天的是第几行
                            int row = -1;
                            for (int i = 0; i < 14; i++)
                            {
                                if (dtStart.AddDays(i).ToString("yyyy-MM-dd") == schedule.scheduleTime)
                                {
                                    row = i;
                                    break;
                                }
                            }

                            if (row != -1)
                            {
                                for (int i = 0; i < 24; i++)
                                {
                                    ScheduleGridItem item = scheduleItemMatrix[row, i];
                                    if (item != null)
                                    {
                                        if (sstatus[i] == '1')
                                        {
                                            item.IsSelected = true;
                                        }

                                        int apptCount = this.GetApptCount(i, schedule);
                                        item.ShowApptCount(apptCount);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling discards edits by repainting the baseline.
            ShowOldSchedules();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only days that differ from the baseline are sent.
            List<RALTEVEX.Domain.WebService.Schedule> results = GetChangedSchedules();

            if (results != null && results.Count > 0)
            {
                BusinessModule.Business.GetInstance()
                    .WebAddOrUpdateSchedules(DoctorDmn.Instance.account, results, this);
                // Save stays disabled until ShowAddScheduleResult reports back.
                this.BtnSave.IsEnabled = false;
            }else
            {
                Controler.GetInstance().ShowNotice("数据没有变化无需保存", 1.5);
            }
        }

        /// <summary>
        /// Reports a save's outcome: success refreshes the baseline through ShowSuccess, failure
        /// shows the exception's message, and in both cases the save button is enabled again.
        /// </summary>
        public void ShowAddScheduleResult(bool br, Exception error)
        {
            if (!br)
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }
            else
            {
                ShowSuccess();
            }

            this.BtnSave.IsEnabled = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
