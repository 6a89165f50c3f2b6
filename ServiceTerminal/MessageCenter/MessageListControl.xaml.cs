/*
 * The message-centre list, with one MessageControl per conversation, keyed by busiId. Loading or
 * refreshing clears the list and requests the unread and ended sessions. These arrive through
 * ShowConsults and ShowEndConsults and are merged without duplicates. Pushed messages update or
 * insert rows through ShowNewMessage, and ShowUnreadSum totals the rows' UnreadCount for this
 * header and for the home page.
 */
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.MessageCenter
{
    /// <summary>
    /// MessageListControl.xaml 的交互逻辑
    /// 消息中心：咨询中和已结束的图文会话，以及推送的新消息，每个会话一个MessageControl
    /// </summary>
    public partial class MessageListControl : UserControl
    {
        private int rows = 20;

        public MessageListControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GetMessages();
        }

        private void GetMessages()
        {
            // Clearing first lets the two responses rebuild the list. Because both add to it, a
            // busiId returned by both requests keeps whichever row was added first, with that
            // response's ended state.
            ListArea.Children.Clear();
            Business.GetInstance().GetUnreadMessages(DoctorDmn.Instance.account, 0, 1, rows, this);
            Business.GetInstance().GetEndedMessages(DoctorDmn.Instance.account, 0, 1, rows, this);
        }

        public void ShowConsults(INTSessionList sessions, MainWindow owner)
        {
            // Only the active sessions refresh the unread total; ended sessions are added without
            // recomputing it.
            AddSessions(sessions, false);
            ShowUnreadSum();
        }

        public void ShowEndConsults(INTSessionList sessions, MainWindow owner)
        {
            AddSessions(sessions, true);
        }

        private void AddSessions(INTSessionList sessions, bool ended)
        {
            if (sessions == null || sessions.list == null)
            {
                return;
            }
            foreach (INTSession session in sessions.list)
            {
                // 同一会话只显示一次
                if (FindMessage(session.busiId) == null)
                {
                    ListArea.Children.Add(new MessageControl(session, ended));
                }
            }
        }

        /// <summary>
        /// 收到推送消息：已有的会话更新最后一条消息，否则在列表最前面新增
        /// </summary>
        public void ShowNewMessage(PushMessage msg)
        {
            if (msg == null)
            {
                return;
            }
            MessageControl control = FindMessage(msg.busiId);
            if (control == null)
            {
                // A session not yet in the list gets a minimal row built from the push data. Its
                // unreadCount starts at 0, so the AddUnread call below makes it 1.
                INTSession session = new INTSession();
                session.busiId = msg.busiId;
                session.title = msg.pushtitle;
                session.lastContent = msg.content;
                session.lastTime = msg.sendTime;
                session.unreadCount = 0;
                control = new MessageControl(session, false);
                // New conversations go to the top, while existing rows keep their position.
                ListArea.Children.Insert(0, control);
            }
            // Neither path here recomputes the total, so the header and home page change only when
            // ShowUnreadSum runs.
            control.AddUnread(msg.content, msg.sendTime);
        }

        /// <summary>
        /// 会话已被处理(回访)后不再计为未读
        /// </summary>
        public void CheckUnread(int busiId)
        {
            // busiId is an int here and widens to the long BusiId for the lookup. An unknown id
            // does nothing.
            MessageControl control = FindMessage(busiId);
            if (control != null)
            {
                control.ClearUnread();
            }
        }

        /// <summary>
        /// 汇总未读数并显示到首页菜单
        /// </summary>
        public void ShowUnreadSum()
        {
            int sum = 0;
            foreach (UIElement element in ListArea.Children)
            {
                MessageControl control = element as MessageControl;
                if (control != null)
                {
                    sum += control.UnreadCount;
                }
            }
            // For example, rows with 2 and 3 unread give "(5条未读)", and a zero total clears the
            // text.
            UnreadSum.Content = sum > 0 ? string.Format("({0}条未读)", sum) : "";
            // The null-conditional call skips this step when there is no home page.
            Controler.GetInstance().HomePage?.ShowUnreadFlag(sum);
        }

        private MessageControl FindMessage(long busiId)
        {
            // Linear scan over the children; any child that is not a MessageControl is ignored.
            foreach (UIElement element in ListArea.Children)
            {
                MessageControl control = element as MessageControl;
                if (control != null && control.BusiId == busiId)
                {
                    return control;
                }
            }
            return null;
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            GetMessages();
        }
    }
}
