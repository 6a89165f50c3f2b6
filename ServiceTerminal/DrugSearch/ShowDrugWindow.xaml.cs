/*
 * A standalone window that hosts a DrugCheckControl supplied by its creator. The control is added
 * to the DrugControl panel when the window loads. The control must not already sit in another
 * panel, because WPF refuses to add an element that has a parent. Maximize covers the work area
 * with 5 px of overhang on every side and swaps the maximize and restore buttons. Closing hides
 * the window so the control and its state survive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// 独立的药品搜索窗口，通过顶层窗口调出
    /// </summary>
    public partial class ShowDrugWindow : Window
    {
        DrugCheckControl drugControl;
        private string searchCondition;
        private long currentCateId = 0;
        private bool bMax = false;

        private Rect windowOld;
        private double drugOld;

        public ShowDrugWindow(DrugCheckControl drugControl)
        {
            InitializeComponent();
            this.drugControl = drugControl;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.DrugControl.Children.Add(drugControl);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// With a 1920×1040 work area, the window is placed at (-5, -5) and sized 1930×1050.
        /// </summary>
        private void BtnMaxinum_Click(object sender, RoutedEventArgs e)
        {
            if (bMax)
                return;
            windowOld = new Rect(this.Left, this.Top, this.Width, this.Height);
            this.bMax = true;
            this.Left = -5;
            this.Top = -5;
            Rect rc = System.Windows.SystemParameters.WorkArea;
            this.Width = rc.Width + 10;
            this.Height = rc.Height + 10;
            this.BtnMaxinum.Visibility = Visibility.Hidden;
            this.BtnRestore.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// bMax is cleared before the saved bounds are checked, so a later maximize is allowed even
        /// when no bounds were saved.
        /// </summary>
        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (bMax == false)
                return;
            this.bMax = false;
            if (windowOld.Width != 0)
            {
                this.Top = windowOld.Top;
                this.Left = windowOld.Left;
                this.Width = windowOld.Width;
                this.Height = windowOld.Height;
                this.BtnMaxinum.Visibility = Visibility.Visible;
                this.BtnRestore.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Dragging is disabled while maximized, so the window cannot be moved off its full-screen
        /// position.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (bMax == true)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// Only a double click (ClickCount of 2 or more) on the panel toggles maximize and restore;
        /// single clicks are ignored.
        /// </summary>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
                return;
            if (bMax == false)
                BtnMaxinum_Click(this, null);
            else
                BtnRestore_Click(null, null);
        }
    }
}
