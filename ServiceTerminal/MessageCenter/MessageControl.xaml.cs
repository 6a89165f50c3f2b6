/*
 * One conversation row in the message centre, built from an INTSession and filled in later by
 * callbacks. On first load it asks Business for the user, the question and, depending on
 * orignalBusiType, either the original business or the sign-up user data. Business answers through
 * ShowUserInfo, SetQuestion, SetHistoryBusi, SetSignUserInfo and ShowMessage. UnreadCount is kept
 * here and summed by MessageListControl. Clicking opens the chat page through Controler once the
 * user info has arrived.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.MessageCenter
{
    /// <summary>
    /// MessageControl.xaml 的交互逻辑
    /// 消息中心的一个会话；用户、签约信息、原业务、咨询问题和历史消息由Controler回调，点击后打开图文咨询页
    /// </summary>
    public partial class MessageControl : UserControl
    {
        private INTSession session;
        private bool ended;
        private PhoneUser phoneUser;
        private PhoneUser signUserInfo;
        private HistoryBusiness historyBusi;
        private INTQuestion question;
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, and this flag keeps
        /// the requests to one set per control.
        /// </summary>
        private bool bInit = false;

        public long BusiId { get { return session.busiId; } }

        public int UnreadCount { get; private set; }

        public MessageControl(INTSession session, bool ended)
        {
            InitializeComponent();
            this.session = session;
            this.ended = ended;
            UserName.Text = session.title;
            LastMsg.Text = session.lastContent;
            LastTime.Text = session.lastTime;
            Status.Text = ended ? "已结束" : "咨询中";
            UnreadCount = session.unreadCount;
            ShowUnread();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bInit)
            {
                return;
            }
            bInit = true;
            long userId = 0;
            // userId arrives as a string. If it does not parse, the user request is skipped and
            // userId stays 0, which also rules out the type 4 request below.
            if (long.TryParse(session.userId, out userId))
            {
                Business.GetInstance().WebGetMobileUserInfoById(userId, this);
            }
            // The question is requested for every session, whatever its orignalBusiType.
            Business.GetInstance().GetINTQuestion(DoctorDmn.Instance.account, session.busiId, this);
            // 回访会话需要原业务信息
            if (session.orignalBusiType == 1)
            {
                Business.GetInstance().GetHistoryBusinessDetail(session.orignalBusiId, this);
            }
            else if (session.orignalBusiType == 4 && userId > 0)
            {
                Business.GetInstance().WebGetSignUserInfoById(userId, this);
            }
        }

        public void AddUnread(string content, string time)
        {
            // Each push adds one; for example, a row showing 2 shows 3 after the next push.
            UnreadCount++;
            LastMsg.Text = content;
            LastTime.Text = time;
            ShowUnread();
        }

        public void ClearUnread()
        {
            UnreadCount = 0;
            ShowUnread();
        }

        private void ShowUnread()
        {
            // A zero count shows an empty badge rather than "0".
            Unread.Text = UnreadCount > 0 ? UnreadCount.ToString() : "";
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

        public void SetSignUserInfo(PhoneUser signUserInfo)
        {
            this.signUserInfo = signUserInfo;
        }

        public void SetHistoryBusi(HistoryBusiness busi)
        {
            this.historyBusi = busi;
        }

        public void SetQuestion(INTQuestion question)
        {
            if (question == null)
            {
                return;
            }
            this.question = question;
            Detail.Text = question.question;
        }

        public void ShowMessage(List<INTMessage> messages)
        {
            if (messages == null || messages.Count == 0)
            {
                return;
            }
            // Only the first message in the list is used. Type 1 shows its content, and other
            // types show the type number in brackets; for example, type 3 shows "[3]".
            LastMsg.Text = messages[0].type == 1 ? messages[0].content : "[" + messages[0].type + "]";
            LastTime.Text = messages[0].sendTime;
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (phoneUser == null)
            {
                Controler.GetInstance().ShowNotice("正在获取用户信息，请稍后", 1.5);
                return;
            }
            // 原业务为视频咨询时附带咨询记录，签约用户附带签约信息，其余附带咨询问题
            object data = question;
            // The chat page receives one extra data object: the history business for type 1, the
            // sign-up user for type 4, and the question otherwise. Any of these may still be null
            // if its callback has not arrived yet.
            if (session.orignalBusiType == 1)
            {
                data = historyBusi;
            }
            else if (session.orignalBusiType == 4)
            {
                data = signUserInfo;
            }
            // Unread is cleared before the list recomputes its sum, so this row no longer counts
            // toward the total.
            ClearUnread();
            Controler.GetInstance().MessageListControl.ShowUnreadSum();
            // An ended row passes status 1 in place of session.status. The question is passed as
            // its own argument as well as possibly being the data object.
            Controler.GetInstance().LoadINTChatControl(session.busiId, phoneUser, session, question, session.orignalBusiType, ended ? 1 : session.status, data, null);
        }
    }
}
