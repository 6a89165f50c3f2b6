/*
 * Draws one cell of a schedule grid as a WPF user control. A cell shows one of three things: a
 * text label, a date header (month-day and a weekday name, with weekends in red), or a count. The
 * integer type chooses the colours used when the cell loads and when IsSelected changes. Setting
 * IsSelected recolours the cell and can call back to the owner. OnParentMouseMove tests a drag
 * rectangle against the cell inside a ScrollViewer and fires SelectAction or UnSelectAction.
 * ShowApptCount stores the count that IsSelected later writes back into the label.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace WorkStation.UI.Schedule
{
    /// <summary>
    /// Interaction logic for ScheduleGridItem.xaml
    /// </summary>
    public partial class ScheduleGridItem : UserControl
    {
        /// <summary>
        /// The constructor only stores its values; the Loaded handler reads content and type later
        /// to paint the cell.
        /// </summary>
        public ScheduleGridItem(DateTime start, DateTime end, String content, int type = 0)
        {
            InitializeComponent();
            this.type = type;
            this.content = content;
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Any exception from setting the label is swallowed, so a failed update leaves the old
        /// text.
        /// </summary>
        public void ShowContent(String content)
        {
            try
            {
                this.DisplayContent.Content = content;
            }
            catch
            { }
        }

        /// <summary>
        /// This constructor is for date header cells. It leaves content empty so the Loaded handler
        /// does not return before the date grid is shown. start and end keep their MinValue and
        /// MaxValue defaults.
        /// </summary>
        public ScheduleGridItem(DateTime date)
        {
            InitializeComponent();
            this.dateTime = date;
            this.type = 0;
        }

        String content = "";
        DateTime dateTime = DateTime.MinValue;
        public DateTime start = DateTime.MinValue;
        public DateTime end = DateTime.MaxValue;

        public int type = 0;
        /// <summary>
        /// Holds the last nonzero count from ShowApptCount. When IsSelected changes, this value is
        /// written back to the label, replacing any text set by ShowContent.
        /// </summary>
        int schduleNum = 0;
        bool isReadOnly = false;//表示当前单元格是否为只读状态，只读状态下无法点击该单元格

        /// <summary>
        /// The owner assigns these callbacks; each one is null-checked before it is invoked.
        /// </summary>
        public Action<ScheduleGridItem> CheckedAction = null;
        public Action<ScheduleGridItem> UnCheckedAction = null;
        public Action<ScheduleGridItem> SelectAction = null;
        public Action<ScheduleGridItem> UnSelectAction = null;

        bool isSelected = false;
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // On deselect, types 1 and 3 turn white, get their count back, lose their sub-slot
                // highlights and fire UnCheckedAction. Type 2 turns light gray. Type 0 is left as
                // it is.
                if (value == false)
                {
                    if (type == 1 || type == 3)//独放号源
                    {
                        //unchecked
                        this.Background = Brushes.White;
                        this.DisplayContent.Foreground = Brushes.Black;
                        if (schduleNum != 0)
                        {
                            this.DisplayContent.Content = schduleNum.ToString();
                        }

                        this.ClearSubTimes();
                        if (UnCheckedAction != null)
                        {
                            this.UnCheckedAction(this);
                        }
                    }
                    else if (this.type == 2)//占用
                    {
                        this.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                        this.DisplayContent.Foreground = Brushes.Black;
                    }

                }
                else
                {
                    if (this.isReadOnly == false)//非只读状态下才进行相应的状态置换
                    {
                        // Type 1 turns green and type 2 turns gray. Types 0 and 3 get no colour
                        // change but still reach CheckedAction below.
                        if (type == 1)
                        {
                            //checked        
                            this.Background = new SolidColorBrush(Color.FromRgb(19, 181, 11));
                            this.DisplayContent.Foreground = Brushes.White;
                            if (schduleNum != 0)
                            {
                                this.DisplayContent.Content = schduleNum.ToString();
                            }
                        }
                        else if (this.type == 2)
                        {
                            this.DisplayContent.Foreground = Brushes.White;
                            this.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                        }

                        // This fires for every type once the cell is not read-only, including type
                        // 0 and type 3 cells.
                        if (this.CheckedAction != null)
                        {
                            this.CheckedAction(this);
                        }
                    }
                    else
                    {
                        // Read-only cells are recoloured (gray for type 2, blue for all others)
                        // but fire no callback.
                        if (this.type == 2)
                        {
                            this.DisplayContent.Foreground = Brushes.White;
                            this.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                        }
                        else
                        {
                            this.DisplayContent.Foreground = Brushes.White;
                            this.Background = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                        }
                        
                    }
                  
                }
                // The flag is stored in every branch, including read-only cells, so IsSelected
                // always reports the last value assigned.
                this.isSelected = value;
            }
        }

        /// <summary>
        /// Nothing is repainted here; the new type only shows at the next Loaded event or the next
        /// IsSelected assignment.
        /// </summary>
        public void SetType(int type)
        {
            this.type = type;
        }

        /// <summary>
        /// There is no method to undo this. From then on, OnParentMouseMove returns at once and
        /// selecting the cell fires no CheckedAction.
        /// </summary>
        public void SetReadOnly()
        {
            this.isReadOnly = true;
        }

        public void ClearSubTimes()
        {
            this.subtime1.Background = null;
            this.subtime2.Background = null;
            this.subtime3.Background = null;
            this.subtime4.Background = null;
            this.subtime5.Background = null;
            this.subtime6.Background = null;
        }

        /// <summary>
        /// Index 0 to 5 maps to subtime1 to subtime6; any other index is ignored. Highlights add up
        /// across calls and are only removed by ClearSubTimes.
        /// </summary>
        public void SetSubTime(int timeIndex)
        {
            switch (timeIndex)
            {
                case 0:
                    this.subtime1.Background = Brushes.SkyBlue;
                    break;
                case 1:
                    this.subtime2.Background = Brushes.SkyBlue;
                    break;
                case 2:
                    this.subtime3.Background = Brushes.SkyBlue;
                    break;
                case 3:
                    this.subtime4.Background = Brushes.SkyBlue;
                    break;
                case 4:
                    this.subtime5.Background = Brushes.SkyBlue;
                    break;
                case 5:
                    this.subtime6.Background = Brushes.SkyBlue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A zero count changes neither the label nor the stored count. For example,
        /// ShowApptCount(3) followed by ShowApptCount(0) still shows "3".
        /// </summary>
        public void ShowApptCount(int count)
        {
            if (this.IsSelected && this.type == 2)
            {
                this.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            }
            if (count != 0)
            {
                this.DisplayContent.Content = count.ToString();
                this.schduleNum = count;
            }

        }

        /// <summary>
        /// Type 0 and type 2 get a fixed background. Non-empty content then wins and the method
        /// returns before the date header logic runs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {


            if (this.type == 0)//时间说明
            {
                this.Background = new SolidColorBrush(Color.FromRgb(247, 249, 248));
            }
            else if (this.type == 2)//约满&超时
            {
                this.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
            }
            if (this.content != null && this.content.Length != 0)
            {
                this.DisplayContent.Content = content;
                return;
            }

            // Only cells built with the date constructor reach this point with a date. The label
            // is hidden and the date grid takes its place.
            if (dateTime != DateTime.MinValue)//第一行的日期说明
            {
                this.DisplayContent.Visibility = Visibility.Hidden;
                this.DateGrid.Visibility = Visibility.Visible;
                // "MM-dd" turns, for example, 5 March into "03-05". The weekday name follows the
                // current culture.
                this.Date.Content = this.dateTime.ToString("MM-dd");
                this.DayofWeek.Content = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dateTime.DayOfWeek);
                if (dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday)
                {
                    this.DayofWeek.Foreground = Brushes.Red;
                }
            }
        }

        /// <summary>
        /// p1 and p2 are opposite corners of the drag rectangle, in the parent's coordinates. The
        /// code casts parent to a ScrollViewer to get the visible area.
        /// </summary>
        public void OnParentMouseMove(Point p1, Point p2, UIElement parent)
        {
            if (this.isReadOnly == true)
            {
                return;
            }
            // The cell bounds come from its translated top-left corner plus its Width and Height,
            // not ActualWidth and ActualHeight.
            Point topLeft = this.TranslatePoint(new Point(0, 0), parent);

            Point rightBottom = topLeft;
            rightBottom.X += this.Width;
            rightBottom.Y += this.Height;

            Rect selectRect = new Rect(p1, p2);

            Rect gridRect = new Rect(topLeft, rightBottom);

            ScrollViewer sv = parent as ScrollViewer;
            // The visible area runs from the viewer's origin to its ActualWidth and ActualHeight.
            Rect viewRect = new Rect(new Point(0,0), new Point(sv.ActualWidth,sv.ActualHeight));


            // A hit needs the cell and the drag rectangle to both touch the visible area and to
            // overlap each other. WPF's IntersectsWith also counts containment and shared edges.
            if (viewRect.IntersectsWith(gridRect) || viewRect.Contains(gridRect))
            {
                if (viewRect.IntersectsWith(selectRect) || viewRect.Contains(selectRect))
                {
                    if (gridRect.Contains(selectRect) || gridRect.IntersectsWith(selectRect) || selectRect.Contains(gridRect))
                    {
                        // A hit gives a hover shade: Gray if the cell is selected, LightGray if
                        // not. The cell then fires SelectAction and returns without changing
                        // IsSelected.
                        if (this.IsSelected)
                        {
                            this.Background = Brushes.Gray;
                        }
                        else
                        {
                            this.Background = Brushes.LightGray;
                        }

                        if (this.SelectAction != null)
                        {
                            this.SelectAction(this); 
                        }
                        

                        return;
                    }
                }
            }

            // A cell that is not hit goes back to green or white whatever its type, so a type 2
            // cell outside the rectangle turns white.
            if (this.IsSelected)
            {
                this.Background = new SolidColorBrush(Color.FromRgb(19, 181, 11));
            }
            else
            {
                this.Background = Brushes.White;
            }

            // This runs on every call for each cell the rectangle misses, so the owner gets
            // repeated UnSelectAction calls while the drag goes on.
            if (this.UnSelectAction != null)
            {
                this.UnSelectAction(this);
            }
          
        }
    }
}
