/*
 * Draws one cell of the schedule grid, which serves as a header label, a date row header or an
 * hour cell depending on type and the constructor used. For hour cells, the IsSelected setter
 * paints the cell and reports its matrixId through CheckedAction or UnCheckedAction.
 * OnParentMouseMove tests the cell against the parent's drag rectangle and reports the cell
 * through SelectAction or UnSelectAction.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WorkStation.UI.ScheduleOld
{
    /// <summary>
    /// ScheduleGridItem.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleGridItem : UserControl
    {
        /// <summary>
        /// 0 marks label and date cells, 1 editable hour cells and 2 past hour cells; the value
        /// decides the colours and which callbacks fire.
        /// </summary>
        public int type;

        /// <summary>
        /// Last non-zero appointment count, put back into the label whenever an editable cell is
        /// selected or cleared.
        /// </summary>
        private int schduleNum;

        private bool isSelected = false;

        public Action<int[]> CheckedAction;

        public Action<int[]> UnCheckedAction;

        public Action<ScheduleGridItem> SelectAction;

        public Action<ScheduleGridItem> UnSelectAction;

        private String content = "";

        private DateTime dateTime = DateTime.MinValue;

        private int[] matrixId = new int[2];

        public int[] MatrixId
        {
            get { return matrixId; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            // Clearing repaints and reports only editable cells, while selecting reports through
            // CheckedAction for every type and turns past cells grey.
            set
            {
                if (!value)
                {
                    if (type == 1)
                    {
                        this.Background = Brushes.White;
                        DisplayContent.Foreground = Brushes.Black;

                        if (schduleNum != 0)
                        {
                            DisplayContent.Content = schduleNum.ToString();
                        }

                        UnCheckedAction?.Invoke(matrixId);
                    }
                }
                else
                {
                    if (type == 1)
                    {
                        this.Background = new SolidColorBrush(Color.FromRgb(39, 106, 176));

                        DisplayContent.Foreground = Brushes.White;

                        if (schduleNum != 0)
                        {
                            DisplayContent.Content = schduleNum.ToString();
                        }
                    }
                    else if (type == 2)
                    {
                        this.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                    }

                    CheckedAction?.Invoke(matrixId);
                }

                isSelected = value;
            }
        }

        public ScheduleGridItem(int[] matrixId, String content, int type = 0)
        {
            InitializeComponent();
            this.matrixId = matrixId;
            this.type = type;
            this.content = content;
        }

        /// <summary>
        /// Date row header: type is 0 and matrixId keeps its default {0,0}.
        /// </summary>
        public ScheduleGridItem(DateTime date)
        {
            InitializeComponent();
            this.dateTime = date;
            this.type = 0;
        }

        /// <summary>
        /// A zero count leaves any number shown earlier in place.
        /// </summary>
        public void ShowApptCount(int count)
        {
            if (IsSelected && this.type == 2)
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
        /// Rect(p1, p2) spans both points in any drag direction, and the cell's own rectangle is
        /// its top-left corner in parent coordinates plus Width and Height. On overlap the cell
        /// paints a preview (gray if selected, light gray otherwise) and reports itself; with no
        /// overlap it restores its normal colours and withdraws itself.
        /// </summary>
        public void OnParentMouseMove(Point p1, Point p2, UIElement parent)
        {
            Point pA = this.TranslatePoint(new Point(0, 0), parent);
            Point pC = pA;
            pC.X += this.Width;
            pC.Y += this.Height;

            Rect nRect1 = new Rect(p1, p2);
            Rect nRect2 = new Rect(pA, pC);

            if (nRect1.Contains(nRect2) || nRect1.IntersectsWith(nRect2) || nRect2.Contains(nRect1))
            {
                if (this.IsSelected)
                {
                    this.Background = Brushes.Gray;
                }
                else
                {
                    this.Background = Brushes.LightGray;
                }

                SelectAction?.Invoke(this);
            }
            else
            {
                if (this.IsSelected)
                {
                    this.Background = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                }
                else
                {
                    this.Background = Brushes.White;
                }

                UnSelectAction?.Invoke(this);
            }
        }

        /// <summary>
        /// Type 1 cells keep their XAML background. Non-empty content shows as text; otherwise a
        /// set date shows as MM-dd with the current culture's day name, with weekends in red.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (type == 0)
            {
                this.Background = new SolidColorBrush(Color.FromRgb(247, 249, 248));
            }
            else if (type == 2)
            {
                this.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
            }

            if (content != null && content.Length > 0)
            {
                this.DisplayContent.Content = this.content;
            }
            else if (dateTime != DateTime.MinValue)
            {
                DisplayContent.Visibility = System.Windows.Visibility.Hidden;
                DateGrid.Visibility = System.Windows.Visibility.Visible;

                Date.Content = dateTime.ToString("MM-dd");
                DayofWeek.Content = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dateTime.DayOfWeek);

                if (dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday)
                {
                    DayofWeek.Foreground = Brushes.Red;
                }
            }
        }
    }
}
