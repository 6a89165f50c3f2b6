/*
 * A dialog that lists one check box per user, pre-ticked for users already in the caller's
 * selection list. Confirm clears that same list object and refills it with the ticked users, so
 * the caller sees the result without a return value. Cancel closes the dialog without touching the
 * list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// UserSelect.xaml 的交互逻辑
    /// 群发消息时选择接收用户；确定时把勾选的用户写回调用方传入的列表(原地修改)，取消时不改变
    /// </summary>
    public partial class UserSelect : Window
    {
        private List<PhoneUser> selectUsers;

        public UserSelect(List<PhoneUser> users, ref List<PhoneUser> selectUsers)
        {
            InitializeComponent();
            if (selectUsers == null)
            {
                // Because selectUsers is passed by ref, a null list is replaced in the caller's
                // variable too, so the confirmed choice still reaches the caller.
                selectUsers = new List<PhoneUser>();
            }
            this.selectUsers = selectUsers;
            foreach (PhoneUser user in users)
            {
                CheckBox cb = new CheckBox();
                // Without a user name only the phone number is shown; otherwise the label is the
                // name, a space, then the phone number.
                cb.Content = string.IsNullOrEmpty(user.userName) ? user.phoneNum : user.userName + " " + user.phoneNum;
                cb.Tag = user;
                // Matching uses List.Contains, so it relies on PhoneUser equality, which is by
                // reference unless the type overrides Equals.
                cb.IsChecked = selectUsers.Contains(user);
                cb.Margin = new Thickness(0, 4, 0, 4);
                ListArea.Children.Add(cb);
            }
        }

        private void cbAll_Click(object sender, RoutedEventArgs e)
        {
            // Assumes ListArea holds only the check boxes added in the constructor; each one takes
            // the state of the select-all box.
            foreach (UIElement element in ListArea.Children)
            {
                (element as CheckBox).IsChecked = cbAll.IsChecked;
            }
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            selectUsers.Clear();
            foreach (UIElement element in ListArea.Children)
            {
                CheckBox cb = element as CheckBox;
                if (cb.IsChecked == true)
                {
                    selectUsers.Add(cb.Tag as PhoneUser);
                }
            }
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
