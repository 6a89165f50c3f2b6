/*
 * One image-text consultation session in the list. The constructor shows the session's title, last
 * message, time and unread count. On first load it asks Business for the user info, the question
 * and whether a return visit exists, passing itself so that ShowUserInfo, ShowQuestion and
 * SetHasRevisit can fill in the results. Clicking opens the chat through
 * Controler.LoadINTChatControl, which needs phoneUser, and StartReVisit opens a return-visit chat
 * the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTConsultControl.xaml 的交互逻辑
    /// 图文咨询列表中的一个会话；用户信息和咨询问题由Controler回调ShowUserInfo/ShowQuestion，
    /// 点击后在主窗口打开图文咨询页
    /// </summary>
    public partial class INTConsultControl : UserControl
    {
        private INTSession session;
        private PhoneUser phoneUser;
        private INTQuestion question;
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; this flag keeps the
        /// three requests from being sent twice.
        /// </summary>
        private bool bInit = false;

        public INTConsultControl(INTSession session)
        {
            InitializeComponent();
            this.session = session;
            UserName.Text = session.title;
            LastContent.Text = session.lastContent;
            LastTime.Text = session.lastTime;
            // Zero unread shows an empty badge rather than "0".
            UnreadCount.Text = session.unreadCount > 0 ? session.unreadCount.ToString() : "";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bInit)
            {
                return;
            }
            bInit = true;
            long userId = 0;
            // userId is a string; if it does not parse as a long, no user info is requested,
            // phoneUser stays null, and the session cannot be opened.
            if (long.TryParse(session.userId, out userId))
            {
                Business.GetInstance().WebGetMobileUserInfoById(userId, this);
            }
            Business.GetInstance().GetINTQuestion(DoctorDmn.Instance.account, session.busiId, this);
            Business.GetInstance().HasReturnVisit(session.busiId, 2, this);
        }

        public void ShowUserInfo(PhoneUser phoneUser)
        {
            if (phoneUser == null)
            {
                return;
            }
            this.phoneUser = phoneUser;
            // Falls back to the phone number when the nickname is empty.
            UserName.Text = string.IsNullOrEmpty(phoneUser.nickName) ? phoneUser.phoneNum : phoneUser.nickName;
        }

        public void ShowQuestion(INTQuestion question)
        {
            if (question == null)
            {
                return;
            }
            this.question = question;
            QuestionText.Text = question.question;
        }

        /// <summary>
        /// 发起回访成功后打开回访会话(busiId为回访ID)
        /// </summary>
        public void StartReVisit(int busiId)
        {
            // Does nothing until the user info has arrived.
            if (phoneUser == null)
            {
                return;
            }
            Controler.GetInstance().LoadINTChatControl(busiId, phoneUser, null, null, 2, 0, question, null);
        }

        public void SetHasRevisit(object data)
        {
            HasReVisitRsp rsp = data as HasReVisitRsp;
            // Only a positive id means a return visit exists; status 0 shows as in progress, any
            // other status as done.
            if (rsp != null && rsp.id > 0)
            {
                RevisitInfo.Text = rsp.status == 0 ? "(回访中)" : "(已回访)";
            }
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 用户信息未返回时无法打开会话
            if (phoneUser == null)
            {
                // Shows the notice for 1.5 and keeps the unread badge.
                Controler.GetInstance().ShowNotice("正在获取用户信息，请稍后", 1.5);
                return;
            }
            // The unread badge is cleared here before the chat opens.
            UnreadCount.Text = "";
            Controler.GetInstance().LoadINTChatControl(session.busiId, phoneUser, session, question, 0, session.status, null, null);
        }
    }
}
