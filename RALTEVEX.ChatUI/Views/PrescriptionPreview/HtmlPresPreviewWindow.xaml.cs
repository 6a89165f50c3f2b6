/*
 * Shows a prescription page from a URL in the Html browser, with an error label for failed
 * navigation. Maximize, restore, drag, grid sizing and close-by-hiding work as in
 * DrugDetailWindow. Maximizing saves the bounds and fills the work area, and dragging works only
 * while not maximized.
 */
using System;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using RALTEVEX.Domain;
using System.Windows.Navigation;

namespace RALTEVEX.ChatUI.Views.PrescriptionPreview
{
	/// <summary>
	/// HtmlPresPreviewWindow.xaml 的交互逻辑
	/// </summary>

    
    public partial class HtmlPresPreviewWindow : Window
	{

		private bool bMax = false;
		private Rect windowOld;
		public HtmlPresPreviewWindow()
		{
			this.InitializeComponent();
			this.Html.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
			this.Html.NavigationFailed += Html_NavigationFailed;
		}

		//显示错误提示
		private void ShowErrorTips(string error)
		{
			// BeginInvoke lets this be called from any thread; the label updates later on the UI
			// thread.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				this.errTips.Content = error;
			}));
		}
		/// <summary>
		/// Shows the exception message in errTips and sets Handled so WPF treats the failure as
		/// dealt with.
		/// </summary>
		private void Html_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
		{
			ShowErrorTips(e.Exception.Message);
			e.Handled = true;
		}

        /// <summary>
        /// The old error is cleared first so a tip from an earlier failure does not stay over the
        /// new page. A malformed url throws in the Uri constructor and is ignored, leaving the
        /// previous page in place.
        /// </summary>
        public void ShowPresInfo(string url)
        {
            try
            {
                ShowErrorTips("");

                Uri presUrl = new Uri(url);
                this.Html.Source = presUrl;
                this.Html.Refresh();

            }
            catch (Exception)
            {
            }
        }

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{

			if (e.LeftButton == MouseButtonState.Pressed && bMax == false)
			{
				DragMove();
			}
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.ShowGird.Width = this.Width - 2;
			this.ShowGird.Height = this.Height - 30;
		}

		private void BtnMax_Click(object sender, RoutedEventArgs e)
		{
			if (bMax)
				return;
			windowOld = new Rect(this.Left, this.Top, this.Width, this.Height);

			this.Left = 0;
			this.Top = 0;
			Rect area = SystemParameters.WorkArea;
			this.Width = area.Width;
			this.Height = area.Height;
			bMax = true;
		}

		private void BtnRestore_Click(object sender, RoutedEventArgs e)
		{
			if (!bMax) return;
			// A zero width means no bounds were saved, so restore leaves the window and bMax
			// unchanged.
			if (windowOld.Width != 0)
			{
				this.Top = windowOld.Top;
				this.Left = windowOld.Left;
				this.Width = windowOld.Width;
				this.Height = windowOld.Height;
				bMax = false;
			}
		}
		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Hide();
		}

		private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (bMax == false)
			{
				BtnMax_Click(this, null);
			}
			else
			{
				BtnRestore_Click(null, null);
			}
		}
	}
}
