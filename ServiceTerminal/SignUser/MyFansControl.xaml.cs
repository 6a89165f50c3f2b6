/*
 * One follower row in the fans list. It first shows the raw userId, then on first load requests
 * the user info and, depending on dataType, either the video-consult business or the INT question.
 * Business answers through ShowUserInfo and the matching ShowBusiDetail overload. Clicking hands
 * the loaded user and the MyFans record to the main window once the user info has arrived.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// MyFansControl.xaml 的交互逻辑
    /// 我的粉丝中的一个用户；dataType 1为视频咨询关注(原业务用GetHistoryBusinessDetail)，2为图文咨询关注(GetINTQuestion)
    /// </summary>
    public partial class MyFansControl : UserControl
    {
        private MyFans fans;
        private PhoneUser phoneUser;
        private bool bInit = false;

        public MyFansControl(MyFans fans)
        {
            InitializeComponent();
            this.fans = fans;
            // Placeholder until ShowUserInfo replaces it with the nickname or the phone number.
            UserName.Text = fans.userId.ToString();
            FocusTime.Text = fans.time;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bInit)
            {
                return;
            }
            bInit = true;
            Business.GetInstance().WebGetMobileUserInfoById(fans.userId, this);
            // dataType values other than 1 and 2 request no detail, so BusiInfo keeps its XAML
            // text.
            if (fans.dataType == 1)
            {
                Business.GetInstance().GetHistoryBusinessDetail(fans.busiId, this);
            }
            else if (fans.dataType == 2)
            {
                Business.GetInstance().GetINTQuestion(DoctorDmn.Instance.account, fans.busiId, this);
            }
        }

        public void ShowUserInfo(PhoneUser phoneUser)
        {
            if (phoneUser == null)
            {
                return;
            }
            this.phoneUser = phoneUser;
            // An empty nickname falls back to the phone number.
            UserName.Text = string.IsNullOrEmpty(phoneUser.nickName) ? phoneUser.phoneNum : phoneUser.nickName;
        }

        public void ShowBusiDetail(HistoryBusiness busi)
        {
            // A null result leaves BusiInfo unchanged; the same holds for the question overload
            // below.
            if (busi != null)
            {
                BusiInfo.Text = "视频咨询：" + busi.symptom;
            }
        }

        public void ShowBusiDetail(INTQuestion question)
        {
            if (question != null)
            {
                BusiInfo.Text = "图文咨询：" + question.question;
            }
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Until the user info arrives, a click only shows a wait notice.
            if (phoneUser == null)
            {
                Controler.GetInstance().ShowNotice("正在获取用户信息，请稍后", 1.5);
                return;
            }
            Controler.GetInstance().WinMain.ShowFansInfoControl(phoneUser, fans);
        }
    }
}
