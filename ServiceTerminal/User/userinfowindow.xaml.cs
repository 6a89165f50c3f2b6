/*
 * Shows one user's records in a borderless, draggable window sized to cover the screen's work
 * area. The caller creates the window and then passes the user to SetUserInfo, which sets the
 * title and fills the embedded info view and the health management view.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoWindow : Window
    {
        public UserInfoWindow()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove is only called while the left button is held; any exception it
                    // raises is discarded.
                    this.DragMove();
                }
            }
            catch { }
        }

        public void SetUserInfo(PhoneUser user)
        {
            // A null user leaves the title and both views unchanged.
            if (user != null)
            {
                // For example, an empty nickName with phoneNum 13800000000 gives the title
                // "13800000000的病历资料".
                WindowTitle.Text = (string.IsNullOrEmpty(user.nickName) ? user.phoneNum : user.nickName) + "的病历资料";
                // The defaults apply here: no edit callback and a read-only view.
                userInfo.ShowUserInfo(user);

                healthManagement.SetUserInfo(user);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 无边框窗体最大化时，得考虑系统工作区，其他程序很显然，是需要考虑的。
            Left = -5;
            Top = -5;
            var r = System.Windows.SystemParameters.WorkArea;
            // For a 1920×1040 work area, the window becomes 1930×1050 at (-5, -5) and so overhangs
            // each edge by 5 pixels.
            Width = r.Width + 10;
            Height = r.Height + 10;
        }
    }
}
