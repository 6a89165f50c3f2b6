/*
 * A window that shows a user's health page in an embedded browser for the signed-in doctor.
 * ShowUserInfo fetches a doctor token, builds a sign string from the request path, the query
 * values and the channel secret, signs it, and navigates Html to the matching URL with the sign in
 * a header. The server address and the secret are read from DYConfig.xml when the window is
 * created. The other handlers maximize and restore the window by hand, with bMax and windowOld
 * holding the state, and the window opens maximized.
 */
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using System;
using System.Windows;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// DYUserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DYUserWindow : Window
    {
        /// <summary>
        /// Whether the window fills the work area; windowOld keeps the bounds to return to.
        /// </summary>
        private bool bMax = false;
        private Rect windowOld;
        private DYService dyService = DYService.GetInstance();

        /// <summary>
        /// Last user shown; a repeat call for the same id is skipped.
        /// </summary>
        private string userId = "";
        private string baseUrl = ConfigHelper.GetXmlConfig("DYConfig.xml", "ServerAddr");
        private string channelSecret = ConfigHelper.GetXmlConfig("DYConfig.xml", "ChannelSecret");

        public DYUserWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any exception is swallowed and leaves the page as it was. Because the id is stored
        /// before the URL is built, an exception after that point makes the same id be skipped on
        /// the next call.
        /// </summary>
        public void ShowUserInfo(string userId)
        {
            try
            {
                if (userId == this.userId) return;

                string token = "";

                int ret = dyService.GetDoctorToken(RALTEVEX.Domain.DoctorDmn.Instance.account, ref token);

                // A non-zero return or an empty token stops here with an error shown for 1.5 s;
                // the user id is not stored yet, so the same user can be asked for again.
                if (ret != 0 || string.IsNullOrEmpty(token))
                {
                    Controler.GetInstance().ShowError("获取token失败", 1.5);
                    return;
                }

                this.userId = userId;

                // Method and path, then the query pairs in alphabetical key order with no
                // separators, then the channel secret. user_id is -1 both here and in the URL.
                string stringForSign =
                    $"GET/open/p/doctor/user/health/app_id={dyService.GetAppId(BusinessDmn.Instance.appName)}phone={BusinessDmn.Instance.dyUserId}token={token}user_id={-1}{channelSecret}";

                string sign = dyService.CreateSign(stringForSign);

                string newUrl = baseUrl + $"/open/p/doctor/user/health/?app_id={dyService.GetAppId(BusinessDmn.Instance.appName)}&user_id={-1}&phone={BusinessDmn.Instance.dyUserId}&token={token}";

                // The sign travels as a request header in the form "sign:" followed by the value.
                string headers = string.Format("sign:{0}", sign);

                Html.Navigate(newUrl, null, null, headers);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Dragging is allowed only while the window is not maximized.
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !bMax)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Keeps the browser 2 units narrower and 30 units shorter than the window; for example,
        /// 800 by 600 gives 798 by 570.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Html.Width = this.Width - 2;
            this.Html.Height = this.Height - 30;
        }

        /// <summary>
        /// Does nothing when already maximized. Otherwise it saves the current bounds and then
        /// fills SystemParameters.WorkArea from the top-left corner.
        /// </summary>
        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            if (this.bMax) return;

            this.windowOld = new Rect(this.Left, this.Top, this.Width, this.Height);

            this.Left = 0;
            this.Top = 0;
            Rect area = SystemParameters.WorkArea;
            this.Width = area.Width;
            this.Height = area.Height;
            this.bMax = true;
        }

        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (!this.bMax) return;

            // A zero width means no bounds were saved, so the window stays maximized.
            if (this.windowOld.Width != 0)
            {
                this.Top = this.windowOld.Top;
                this.Left = this.windowOld.Left;
                this.Width = this.windowOld.Width;
                this.Height = this.windowOld.Height;
                this.bMax = false;
            }
        }

        /// <summary>
        /// Hides rather than closes, so the instance and its stored userId remain for the next
        /// ShowUserInfo.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Toggles between maximized and restored.
        /// </summary>
        private void Window_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!this.bMax)
            {
                BtnMax_Click(this, null);
            }
            else
            {
                BtnRestore_Click(null, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.bMax)
            {
                BtnMax_Click(this, null);
            }
        }
    }
}
