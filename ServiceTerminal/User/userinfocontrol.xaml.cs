/*
 * Fills a user control's two child views with one user's data: an editable-or-not info view and a
 * health record view that is reset afterwards.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.CommonUI;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.User
{
    /// <summary>
    /// UserInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoControl : UserControl
    {
        public UserInfoControl()
        {
            InitializeComponent();
        }

        public void ShowUserInfo(PhoneUser user, EventHandler<CommonEvent> editedCallback = null, bool canEdit = false)
        {
            try
            {
                ucUserInfo.SetUserInfo(user, canEdit);
                // Each call adds the callback again, so repeated calls on the same control make it
                // fire once per call; a null callback adds nothing.
                ucUserInfo.EditedEvent += editedCallback;

                ucHealthRecord.SetUserInfo(user);
                // Reset runs after the user is set, so the health record view starts clean for
                // that user.
                ucHealthRecord.Reset();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
