using System;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using System.Web.Security;

namespace FingerCollect
{
    /// <summary>
    /// AdminAuthorize.xaml 的交互逻辑
    /// </summary>
    public partial class AdminAuthorize : Window
    {
        private FingerWebService m_fws;

        public AdminAuthorize()
        {
            InitializeComponent();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                meserr.Content = "";

                string username = UserName.Text;
                // Hashes the typed password as MD5 hex and lowercases it, so the service receives
                // a lowercase digest rather than the plain password.
                string password = FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Password,"MD5").ToLower();

                m_fws = FingerWebService.GetInstance();
                // A result of 0 means the administrator is authorized; any other code is passed to
                // ShowError.
                int res = m_fws.AdminAuthorize(username,password);
                if (res == 0)
                {
                    //验证通过
                    MainWindow main = new MainWindow();
                    main.Show();
                    // The main window is shown before this dialog closes, so the application still
                    // has an open window.
                    this.Close();
                }
                else
                {
                    ShowError(res);
                }
            }
            catch (Exception ex)
            {
                // Any exception from hashing or the service call is shown in the label instead of
                // ending the dialog.
                meserr.Content = ex.Message;
            }
        }


        private void ShowError(int nr)
        {
            // -18 means the account is missing, -19 a wrong password; any other code shows a
            // generic unknown-error message.
            switch (nr)
            {
                case -18:
                    meserr.Content = "管理员账号不存在";
                    break;
                case -19:
                    meserr.Content = "密码错误";
                    break;
                default:
                    meserr.Content = "未知错误";
                    break;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
