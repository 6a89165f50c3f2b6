/*
 * Collects a remark for one user and uploads it through the shared Business instance, passing this
 * window along with the request. Refresh asks the same service for the user's remarks, passing
 * along the parent object given at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.User
{
    /// <summary>
    /// AddUserRemarkWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddUserRemarkWindow : Window
    {
        private long userId = -1;
        private Object parent;

        public AddUserRemarkWindow(long userId, object parent)
        {
            InitializeComponent();
            this.userId = userId;
            this.parent = parent;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Type 1 by default, 0 when the public box is checked.
            int type = 1;
            if (IsPubCB.IsChecked == true)
            {
                type = 0;
            }
            // Empty text leaves the window open and sends nothing.
            if (RemarkTB.Text.Length < 1)
            {
                return;
            }
            BusinessModule.Business.GetInstance().UploadUserRemarkInfo(RALTEVEX.Domain.DoctorDmn.Instance.account, userId, RemarkTB.Text, type, this);
            Close();
        }

        public void Refresh()
        {
            BusinessModule.Business.GetInstance().GetUserRemark(userId, RALTEVEX.Domain.DoctorDmn.Instance.account, parent);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
