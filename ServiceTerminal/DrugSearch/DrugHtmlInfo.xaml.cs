/*
 * A window that shows an online drug detail page in its Html element and has its own maximize,
 * restore and drag behaviour. SetDrugId reads the base address from NetConfig.xml and stores the
 * id. ShowDrugInfo then appends "drugByCode.jsp?drugid=" and the id, so the two must be called in
 * that order. Both methods swallow exceptions. Closing only hides the window, so the same instance
 * can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Tools;
using System.Windows.Navigation;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// 联网药品查询
    /// </summary>
    public partial class DrugHtmlInfo : Window
    {
        /// <summary>
        /// True while maximized. In that state dragging and maximizing are blocked, and windowOld
        /// holds the bounds to restore.
        /// </summary>
        private bool bMax = false;
        private Rect windowOld;
        private string sUrlBase = "";
        private long drugId = -1;
        public DrugHtmlInfo()
        {
            InitializeComponent();
            this.Html.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }
        public void SetDrugId(long drugId)
        {
            try
            {
                this.sUrlBase = ConfigHelper.GetXmlConfig("NetConfig.xml", "DrugDetailUrl");
                this.drugId = drugId;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// With drugId 42 the address is the configured base followed by
        /// "drugByCode.jsp?drugid=42". With the default empty base the string is relative, the Uri
        /// constructor throws, the exception is swallowed, and nothing is loaded.
        /// </summary>
        public void ShowDrugInfo()
        {
            try
            {
                Uri url = new Uri(this.sUrlBase + "drugByCode.jsp?drugid=" + this.drugId.ToString());
                Html.Source = url;
            }
            catch (Exception e)
            {
            }
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (bMax == false)
                    this.DragMove();
            }
        }
        /// <summary>
        /// Keeps the content grid 2 px narrower and 30 px shorter than the window. An 800×600
        /// window gives a 798×570 grid.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ShowGird.Width = this.Width - 2;
            ShowGird.Height = this.Height - 30;
        }


        /// <summary>
        /// Saves the current bounds and then fills the work area from its top-left corner.
        /// </summary>
        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            if (bMax == true)
                return;
            windowOld = new Rect(this.Left, this.Top, this.Width, this.Height);
            this.Left = 0;
            this.Top = 0;
            Rect rc = System.Windows.SystemParameters.WorkArea;//获取工作区大小
            this.Width = rc.Width;
            this.Height = rc.Height;
            this.bMax = true;

        }

        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (bMax == false)
                return;
            // A Rect that was never saved has width 0, so restore does nothing until a maximize
            // has stored real bounds.
            if (windowOld.Width != 0)
            {
                this.Top = windowOld.Top;
                this.Left = windowOld.Left;
                this.Width = windowOld.Width;
                this.Height = windowOld.Height;
                this.bMax = false;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Double-clicking anywhere on the window toggles between maximized and restored.
        /// </summary>
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.bMax == false)
                BtnMax_Click(this, null);
            else
                BtnRestore_Click(null, null);
        }
    }
}
