/*
 * Shows a user's rating and comment for a consultation and lets the doctor reply once. ShowEval
 * stores the business id and question and shows the reply button only when a question exists. The
 * reply button asks for text through Controler.LoadINTReplyWindow, sends it with the question's
 * token data to Business.ReplyINTEvaluation, hides the button and raises replyEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BusinessModule;
using RALTEVEX.Domain;
using static BusinessModule.WebService.INTConsultWebService;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTConsultEval.xaml 的交互逻辑
    /// 图文咨询的用户评价；有咨询问题时可以回复评价(ReplyINTEvaluation)，回复后通知replyEvent
    /// </summary>
    public partial class INTConsultEval : UserControl
    {
        public event EventHandler replyEvent;

        private long busiId;
        private INTQuestion question;

        public INTConsultEval()
        {
            InitializeComponent();
        }

        /// <summary>
        /// grade为1到5的星级；question为null时不能回复
        /// </summary>
        public void ShowEval(long busiId, int grade, string content, INTQuestion question)
        {
            this.busiId = busiId;
            this.question = question;
            // Grade is clamped to 0–5: grade 3 gives ★★★☆☆, 7 gives five filled stars, and a
            // negative grade gives five empty ones.
            Grade.Text = new string('★', Math.Max(0, Math.Min(grade, 5))) + new string('☆', 5 - Math.Max(0, Math.Min(grade, 5)));
            Content.Text = content;
            BtnReply.Visibility = question == null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 已回复过评价
        /// </summary>
        public void DisableEval()
        {
            BtnReply.Visibility = Visibility.Collapsed;
        }

        private void BtnReply_Click(object sender, RoutedEventArgs e)
        {
            bool flag = false;
            string reply = "";
            // flag and reply come back through ref; an unconfirmed input or an empty reply sends
            // nothing.
            Controler.GetInstance().LoadINTReplyWindow(ref flag, ref reply, Window.GetWindow(this));
            if (!flag || string.IsNullOrEmpty(reply))
            {
                return;
            }
            // Reads the question's fields; ShowEval hides this button when question is null.
            Business.GetInstance().ReplyINTEvaluation(busiId, reply, DoctorDmn.Instance.account, question.tokenId, question.appKey, question.flegId, this);
            // The button is hidden and replyEvent raised right after the send call, without
            // waiting for its result.
            BtnReply.Visibility = Visibility.Collapsed;
            replyEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
