/*
 * Shows one fan's profile and return-visit list. InitParam hands the user and fan to the userInfo
 * and fansList child controls, then asks the shared business singleton for revisit records,
 * passing this control as the receiver. The string overload instead requests the mobile user's
 * details by id, with this control again as the receiver.
 */
using BusinessModule;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using BusinessModule.WebService;
using System;
using RALTEVEX.Domain.Common;
using WorkStation.UI.Chat;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.User
{
    /// <summary>
    /// FansInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class FansInfoControl : UserControl
    {
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        public FansInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The revisit list is requested only when fan data is present; otherwise the list area
        /// stays empty.
        /// </summary>
        public void InitParam(PhoneUser phoneUser, MyFans myfans) 
        {
            userInfo.ShowUserInfo(phoneUser, null, false);
            // The list control only stores these values; it uses them later, when its menus act or
            // records arrive.
            fansList.InitParam(phoneUser,myfans);
            if(myfans != null)
                this.business.GetUserRevise(DoctorDmn.Instance.account, myfans.userId, this);
        }

        public void InitParam(string userId)
        {
            // userId must be a decimal integer string; non-numeric text throws FormatException
            // before any request is sent.
            this.business.WebGetMobileUserInfoById(Convert.ToInt64(userId), this);
        }


    }
}
