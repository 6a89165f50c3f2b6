/*
 * Provides one shared window that shows a drug detail page in its Html browser. The page comes
 * either from a drug id appended to a configured base URL or from a full URL. Both show methods
 * run on the window's dispatcher, restore the window first if it is maximized, and log failures
 * instead of throwing. Buttons or a double click maximize the window to the work area or restore
 * it, and it can be dragged only while not maximized. Closing only hides it, so Instance keeps
 * returning the same window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace RALTEVEX.ChatUI.Views.DrugControls
{
	/// <summary>
	/// DrugDetailWindow.xaml 的交互逻辑
	/// </summary>
	public partial class DrugDetailWindow : Window
	{
		private static object SyncRoot = new Object();//加锁用的参数
		private static DrugDetailWindow instance = null;

		public static DrugDetailWindow Instance
		{
			get
			{
				// The outer null test skips the lock once the window exists. The inner test under
				// the lock stops two threads from each building a window.
				if (instance == null)
				{
					lock (SyncRoot)
					{
						if (instance == null)
							Interlocked.CompareExchange<DrugDetailWindow>(ref instance, new DrugDetailWindow(), null);
					}
				}
				return instance;
			}
		}
        /*
          * bMax 是否是最大化窗口 
          * windowOld 是最大化之前的窗口位置和大小
         */
        private bool bMax = false;
        /// <summary>
        /// Bounds saved before maximizing. A zero width means none has been saved yet, which
        /// BtnRestore_Click checks.
        /// </summary>
        private Rect windowOld;

        private string sUrlBase = "";
        public DrugDetailWindow()
        {
            this.InitializeComponent();
            this.Html.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            
        }

		//显示药品详情
		public void ShowDrugInfo(long drugId)
		{
			// BeginInvoke returns at once, so the caller is not blocked and the page loads later
			// on the UI thread.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					BtnRestore_Click(null, null);
					// The base URL is read from NetConfig.xml on every call. For drugId 42 the
					// page is that base followed by "drugByCode.jsp?drugid=42".
					sUrlBase = Common.Tools.ConfigHelper.GetXmlConfig("NetConfig.xml", "DrugDetailUrl");
                    var presUrl = new Uri(sUrlBase + "drugByCode.jsp?drugid=" + drugId.ToString());
					this.Html.Source = presUrl;
					this.Visibility = Visibility.Visible;
				}
				catch (Exception ex)
				{
					RALTEVEX.Log.PelveNo.Instance.WriteLog("DrugDetailWindow.xaml.cs ShowDrugInfo", ex,  Log.PelveNoTypeEnum.None);
				}
			}));
		}

        public void ShowDrugInfoByUrl(string url)
        {
            // Unlike ShowDrugInfo this uses Invoke, so the caller waits for the UI thread. A
            // malformed url makes the Uri constructor throw, which is logged and leaves Source
            // unchanged.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    BtnRestore_Click(null, null);
                    var presUrl = new Uri(url);
                    this.Html.Source = presUrl;
                    this.Visibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    RALTEVEX.Log.PelveNo.Instance.WriteLog(string.Format("DrugDetailWindow.xaml.cs ShowDrugInfo {0}",url), ex, Log.PelveNoTypeEnum.None);
                }
            }));
        }

		public void HideDrugInfo()
		{
			this.Hide();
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
            // Keeps the content grid 2 units narrower and 30 shorter than the window, so 800 by
            // 600 gives 798 by 570.
            this.ShowGird.Width = this.Width - 2;
            this.ShowGird.Height = this.Height - 30;
        }

        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            if (bMax)
                return;
            windowOld = new Rect(this.Left, this.Top, this.Width, this.Height);

            // Placed at 0,0 and sized to the work area, which leaves out the taskbar.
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
			// Hiding rather than closing keeps the shared instance usable, since a closed WPF
			// window cannot be shown again.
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
