/*
 * A WPF chat panel for one consultation: it shows the message history and sends the doctor's text,
 * picture, common-phrase and end requests. History is requested through
 * Business.GetInstance().GetHistoryMessages with this control passed along, and lists of
 * INTMessage handed to ShowHistoryMessage are appended to MessageArea as bubbles and centred grey
 * system lines. The shared fields busiId, question, phoneUser and status decide what may be sent,
 * so InitParam and SetChatQuestion must run first; ShowHistoryMessage returns early while question
 * is null. Whenever status is set to ConsultEnd the change is also raised through
 * StatusChangedEvent.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common.Tools;
using System.Windows.Input;
using System.Windows.Media;
using WorkStation.UI.INTConsult;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTChatWindowControl.xaml 的交互逻辑
    /// </summary>
    public partial class INTChatWindowControl : UserControl
    {
        /// <summary>
        /// Raised with null args after each history batch is rendered, and with RVArgs whose data
        /// is 1 after the end button succeeds; it is also handed to evaluation bubbles.
        /// </summary>
        public EventHandler loadedEvent;
        /// <summary>
        /// Raised by the send button instead of sending when busiId is not positive, carrying the
        /// trimmed input text in RVArgs.content.
        /// </summary>
        public EventHandler rvEvent;
        /// <summary>
        /// Raised with ConsultEnd each time this control switches status to ConsultEnd.
        /// </summary>
        public EventHandler<INTStatusArgs> StatusChangedEvent;


        private PhoneUser phoneUser;
        public int BusiType { get; set; }

        /// <summary>
        /// Compared with INTConsultStatus.Consulting before sending text, pictures, common phrases,
        /// recalling a message or ending the consultation.
        /// </summary>
        private int status;
        /// <summary>
        /// Supplies tokenId, appKey and flegId to every server call, and its createDate seeds the
        /// first time divider.
        /// </summary>
        private INTQuestion question;
        /// <summary>
        /// Created once for BusiType 0; once non-null, the question card is not added again on
        /// later history batches.
        /// </summary>
        private INTQuestionItem questionItem;
        private TextBlock sysInfo;

        /// <summary>
        /// Timestamp string of the last time divider shown; CheckMsgTime compares it with each
        /// message to decide whether a new divider is needed.
        /// </summary>
        private string StartTime;
        /// <summary>
        /// Last evaluation bubble shown; it is disabled once a later non-evaluation message
        /// arrives.
        /// </summary>
        private MessageBubble evalBlock;
        /// <summary>
        /// Time of the last button send, used to drop clicks that come within 1000 ms of it.
        /// </summary>
        private DateTime sendTime;
        private bool bInit = false;

        public long BusiId
        {
            get { return busiId; }
            set { busiId = value; }
        }
        /// <summary>
        /// Stays -1 until InitParam; any value of 0 or less makes the send button raise rvEvent
        /// instead of sending.
        /// </summary>
        private long busiId = -1;

        private long rvBusiId = -1;

        /// <summary>
        /// Send time of the last evaluation message; MinValue means none has been seen.
        /// </summary>
        private DateTime evalTime = DateTime.MinValue;

        public INTChatWindowControl()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Without a valid account nothing is fetched and bInit stays false.
            if (!DoctorDmn.Instance.IsAccountValid)
            {
                return;
            }
            // Asks for up to 100 messages of this business, passing the control itself so the
            // request can report back to it.
            Business.GetInstance().GetHistoryMessages(DoctorDmn.Instance.account, busiId, "", 100, this);
            bInit = true;
        }

        public void GetHistoryMessage()
        {
            Business.GetInstance().GetHistoryMessages(DoctorDmn.Instance.account, busiId, "", 100, this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Stores the business, user and status, then fetches history; an exception is swallowed,
        /// so fields set before it stay set.
        /// </summary>
        public void InitParam(long busiId,PhoneUser phoneUser, int status)
        {
            try
            {
                this.busiId = busiId;
                this.phoneUser = phoneUser;
                this.status = status;
                GetHistoryMessage();
            }
            catch (Exception) { }
        }

        public void SetChatQuestion(INTQuestion question)
        {
            try
            {
                this.question = question;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Matches bubbles by their Tag cast to long; bubbles with a null Tag never match.
        /// </summary>
        private Boolean ContainsMessage(long busiId)
        {
            foreach (UIElement ui in this.MessageArea.Children)
            {
                if (ui is MessageBubble)
                {
                    MessageBubble mb = ui as MessageBubble;
                    if (mb.Tag != null && (long)mb.Tag == busiId) return true;
                }
            }
            return false;
        }

        public void EndIntConsult()
        {
            status = (int)INTConsultStatus.ConsultEnd;
            StatusChangedEvent(this, new INTStatusArgs() { status = (int)INTConsultStatus.ConsultEnd });
            // Adds a system line of the current time followed by a line saying the business ended.
            ShowSysInfo(DateTime.Now.ToString() + "\n\r业务结束");
        }


        /// <summary>
        /// Returns true only when both strings are present and the end lies more than 180 seconds
        /// after the start: 10:00:00 to 10:03:01 is 181 s and gives true, while exactly 180 s gives
        /// false. An unparsable string makes Convert.ToDateTime throw.
        /// </summary>
        public Boolean CheckMsgTime(string SMsgTime,string EMsgTime)
        {
            if (SMsgTime == null || EMsgTime == null)
                return false;

            DateTime StartTime = Convert.ToDateTime(SMsgTime);
            DateTime EndTime = Convert.ToDateTime(EMsgTime);
            if (Convert.ToInt32((EndTime - StartTime).TotalSeconds) > 180)
                return true;

            return false;
        }

        public void ShowHistoryMessage(List<INTMessage> messages)
        {
            if (messages == null || this.question == null) return;

            // BusiType 0 gets the question card as a received-side bubble, followed by the first
            // time divider.
            if (BusiType == 0)
            {
                if (this.questionItem == null)
                {
                    this.questionItem = new INTQuestionItem(this.question);
                    this.StartTime = this.question.createDate;
                    MessageBubble msg = new MessageBubble();
                    msg.SetMessage(0, null);
                    msg.userAvatar = this.phoneUser.avatar;
                    msg.ShowUserControl(this.questionItem, this.question.createDate);
                    msg.Margin = new Thickness(5);
                    this.MessageArea.Children.Add(msg);

                    // The timestamp is split on a space; if its date part equals today's
                    // yyyy-MM-dd only the time part is shown, otherwise the whole string. A value
                    // without a space makes sList[1] throw.
                    string[] sList = this.StartTime.Split(' ');
                    DateTime dt = DateTime.Now;
                    if (dt.ToString("yyyy-MM-dd") == sList[0])
                        ShowSysInfo(sList[1]);
                    else
                        ShowSysInfo(this.StartTime);
                }
            }
            else if (BusiType == 2 || BusiType == 1 || BusiType == 4)
            {
                // Types 1, 2 and 4 show no question card, only the opening time divider, and only
                // the first time StartTime is still null.
                if (this.StartTime == null && this.question != null)
                {
                    this.StartTime = this.question.createDate;
                    string[] sList = this.StartTime.Split(' ');
                    DateTime dt = DateTime.Now;
                    if (dt.ToString("yyyy-MM-dd") == sList[0])
                        ShowSysInfo(sList[1]);
                    else
                        ShowSysInfo(this.StartTime);
                }
            }

            for (int i = 0; i < messages.Count; i++)
            {
                MessageBubble msg = new MessageBubble();
                INTMessage message = messages[i];
                // A new divider is inserted when a message comes more than 180 s after the last
                // divider, except for timeout messages (type 4) and system messages (sendType 2).
                // The check runs before the duplicate test, so a message that is skipped below can
                // still move StartTime and add a divider.
                if (message.type != 4 && message.sendType != 2 && CheckMsgTime(this.StartTime, messages[i].sendTime))
                {
                    this.StartTime = messages[i].sendTime;
                    string[] sList1 = messages[i].sendTime.Split(' ');
                    DateTime dt1 = DateTime.Now;
                    if (dt1.ToString("yyyy-MM-dd") == sList1[0])
                        ShowSysInfo(sList1[1]);
                    else
                        ShowSysInfo(messages[i].sendTime);
                }

                // Messages already on screen are skipped, which lets a one-message fetch after a
                // push be appended without repeats.
                if (ContainsMessage(message.id)) continue;

                // A recalled message shows only a line naming whether the doctor (sendType 1) or
                // the user recalled it.
                if (message.isDeleted == 1)
                {
                    ShowSysInfo((message.sendType == 1? "医生": "用户") + "撤回一条消息");
                    continue;
                }

                // Types handled: 1 text, 2 image, 3 drug recommendation, 4 timeout, 5 evaluation,
                // 7 voice; side 0 is the other party and side 1 the doctor.
                if(message.type == 1)
                {
                    //普通消息
                    if(message.sendType == 0)
                    {
                        //收到对方的消息
                        msg.SetMessage(0, message);
                        msg.ShowTextMessage(message.content,message.sendTime);
                    }
                    else if(message.sendType == 1)
                    {
                        //医生的消息
                        msg.SetMessage(1, message);
                        // Only the doctor's own bubbles get the recall handler.
                        msg.OnDeleteMessage += OnMessageDeleted;
                        msg.ShowTextMessage(message.content, message.sendTime);
                    }
                    else if( message.sendType == 2)
                    {
                        //系统提示
                        ShowSysInfo(message.content);
                        // System text is shown as a plain line, so no bubble is added for it.
                        continue;
                    }
                }
                else if(message.type == 2) 
                {
                    //图片
                    if (message.sendType == 0 )
                    {
                        //收到对方的消息
                        msg.SetMessage(0, message);
                        // The image content is used as an address with "?type=1" appended before
                        // loading.
                        msg.ShowImage(message.content+"?type=1", message.sendTime);
                    }
                    else
                    {
                        //我方的消息
                        msg.SetMessage(1, message);
                        msg.OnDeleteMessage += OnMessageDeleted;
                        msg.ShowImage(message.content+"?type=1", message.sendTime);
                    }
                }
                else if(message.type == 3)
                {
                    //药品
                    msg.SetMessage(1, message);
                    msg.OnDeleteMessage += OnMessageDeleted;

                    JSSimpleRecommendDrug rd = new JSSimpleRecommendDrug();
                    // The JSON content is read into rd; when rd or its drugInfos ends up null no
                    // drug panel is attached.
                    JsonHelper.ReadObjectFromStringUtf8<JSSimpleRecommendDrug>(message.content, ref rd);
                    if (rd != null && rd.drugInfos != null)
                    {
                        INTDrugRecommand drugRecommand = new INTDrugRecommand();
                        drugRecommand.ShowDrugs(rd.drugInfos);
                        msg.DoctorArea.Background = new SolidColorBrush(Colors.White);
                        msg.ShowUserControl(drugRecommand, message.sendTime);
                    }
                }
                else if(message.type == 4)
                {
                    //超时
                    string[] sList1 = message.sendTime.Split(' ');
                    DateTime dt1 = DateTime.Now;
                    if (dt1.ToString("yyyy-MM-dd") == sList1[0])
                        ShowSysInfo(sList1[1]);
                    else
                        ShowSysInfo(messages[i].sendTime);
                    if (message.content.Contains("[系统]"))
                        ShowSysInfo("咨询超时，系统已自动结束业务");
                    else
                        ShowSysInfo(message.content);
                    // A timeout ends the consultation locally, and no bubble is added for it.
                    status = (int)INTConsultStatus.ConsultEnd;
                    StatusChangedEvent(this, new INTStatusArgs() { status = (int)INTConsultStatus.ConsultEnd });
                    continue;
                }
                else if(message.type == 5)
                {
                    //评价
                    if(message.sendType == 0)
                    {
                        msg.SetMessage(0, message);
                        msg.ShowTextMessage("评价了业务",message.sendTime);
                        // Content is expected as "score|text"; with fewer than two parts no
                        // evaluation panel is shown, and a non-numeric score makes Convert.ToInt32
                        // throw.
                        string[] sInfo = message.content.Split('|');
                        if (sInfo.Length >= 2)
                        {
                            msg.ShowINTEvaluation(this.busiId, Convert.ToInt32(sInfo[0]), sInfo[1],this.question,loadedEvent);
                        }
                        // Remembering this bubble and its time lets later messages disable its
                        // evaluation.
                        this.evalTime = Convert.ToDateTime(message.sendTime);
                        this.evalBlock = msg;
                    }
                }
                else if(message.type == 7) //语音消息
                {
                    // Voice messages use the same AudioMsg player on either side, differing only
                    // in the side given to SetMessage.
                    if(message.sendType == 0)
                    {
                        msg.SetMessage(0, message);
                        AudioMsg audio = new AudioMsg(message.content);
                        msg.ShowUserControl(audio, message.sendTime);
                    }
                    else
                    {
                        msg.SetMessage(1, message);
                        AudioMsg audio = new AudioMsg(message.content);
                        msg.ShowUserControl(audio, message.sendTime);
                    }

                }

                // The bubble is added only when its Message is non-null; branches that call
                // continue never reach this point.
                if (msg != null && msg.Message != null) {
                    msg.Margin = new Thickness(5);
                    msg.userAvatar = this.phoneUser.avatar;
                    this.MessageArea.Children.Add(msg);
                }

                // Any later non-evaluation message disables the last evaluation; with an
                // evaluation at 10:05, a text sent at 10:06 triggers DisableEval, one sent at
                // 10:04 does not.
                if (message.type != 5 && this.evalTime != DateTime.MinValue && Convert.ToDateTime(message.sendTime) > this.evalTime
                    && this.evalBlock != null)
                {
                    this.evalBlock.DisableEval();
                }
            }
            if (this.loadedEvent != null) this.loadedEvent(this, null);
            // Scrolls to the bottom after each batch so the newest message stays visible.
            Scroll.ScrollToBottom();
        }

        private void OnMessageDeleted(INTMessage message)
        {
            // Recall is refused with a notice once the consultation is no longer active.
            if (status != (int)INTConsultStatus.Consulting)
            {
                Controler.GetInstance().ShowNotice("业务已结束，不能撤回消息", 1.5);
                return;
            }
            Business.GetInstance().DeleteINTMessage(message.id, busiId, question.tokenId, question.appKey, question.flegId, this);
        }

        private void ShowSysInfo(string msg)
        {
            sysInfo = new TextBlock();
            sysInfo.Width = 200;
            sysInfo.TextWrapping = TextWrapping.Wrap;
            sysInfo.TextAlignment = TextAlignment.Center;
            sysInfo.HorizontalAlignment = HorizontalAlignment.Center;
            sysInfo.Foreground = Brushes.DimGray;
            sysInfo.Text = msg;
            sysInfo.Margin = new Thickness(10);
            MessageArea.Children.Add(sysInfo);
        }

        public void ShowNewMessage(PushMessage message)
        {
            // Fetches just the newest message of the pushed business id, which may differ from
            // this control's busiId; duplicates are dropped by ContainsMessage.
            Business.GetInstance().GetHistoryMessages(DoctorDmn.Instance.account, message.busiId, "", 1, this);
        }

        public void ShowDeleteMessage(PushMessage message)
        {
            try
            {
                // The recalled bubble is replaced in place, so the recall notice keeps the
                // bubble's position and the child count stays the same during the loop.
                for (int i = 0; i < MessageArea.Children.Count; i++)
                {
                    UIElement ui = MessageArea.Children[i];
                    if (ui is MessageBubble)
                    {
                        MessageBubble mb = ui as MessageBubble;
                        if (mb.Message != null && mb.Message.id == message.id)
                        {
                            int sendType = mb.Message.sendType;
                            MessageArea.Children.RemoveAt(i);

                            TextBlock txtBlock = new TextBlock();
                            txtBlock.Width = 200;
                            txtBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                            txtBlock.TextAlignment = TextAlignment.Center;
                            txtBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            txtBlock.Foreground = System.Windows.Media.Brushes.DimGray;
                            txtBlock.Text = (sendType == 1? "医生": "用户") + "撤回一条消息";
                            txtBlock.Margin = new System.Windows.Thickness(10);
                            MessageArea.Children.Insert(i, txtBlock);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// On success the input box is cleared; a non-null data result is taken as the consultation
        /// having ended. On failure the error text is shown.
        /// </summary>
        public void ShowResult(bool result, object data, Exception error)
        {
            if (result)
            {
                this.InputArea.Text = "";
                if(data != null)
                {
                    status = (int)INTConsultStatus.ConsultEnd;
                    StatusChangedEvent(this, new INTStatusArgs() { status = (int)INTConsultStatus.ConsultEnd });

                    return;
                }
            }
            else
            {
                //发送失败
                Controler.GetInstance().ShowError("发送消息失败 " + error.Message, 1.5);
            }
        }

        public void ShowDeleteResult(bool result, object data, Exception error)
        {
            if (!result)
            {
                // Only failures are reported; a successful recall changes nothing here.
                Controler.GetInstance().ShowError("撤回消息失败： " + error.Message, 1.5);
            }
        }


        public void ReVisitSuccess(int rvBusiId)
        {
            // Stores the business id passed in; no other code in this control reads it.
            this.rvBusiId = rvBusiId;
        }


        /// <summary>
        /// Sends trimmed text as type 1; blank text, a missing business or a missing question send
        /// nothing. The last flag is 1 when phoneUser.IsZenvobex() holds, otherwise 0.
        /// </summary>
        public void SendINTMessage(String content)
        {
            if (content.Trim().Length == 0) return;
            if (busiId <= 0) return;
            if (this.question == null) return;
            Business.GetInstance().SendINTMessage(busiId, 1, content.Trim(), this.question.tokenId, this.question.appKey, this.question.flegId, 0, null,(this.phoneUser.IsZenvobex()? 1:0), this);
        }

        private void Btn_Send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicks within one second of the last send are ignored; sendTime is set only once
                // the send goes through below.
                if ((DateTime.Now - this.sendTime).TotalMilliseconds < 1000)
                    return;
                if (InputArea.Text.Trim().Length == 0)
                {
                    Controler.GetInstance().ShowNotice("请输入文字消息", 1.5);
                    return;
                }
                if(status != (int)INTConsultStatus.Consulting)
                {
                    Controler.GetInstance().ShowNotice("业务已结束，不能发送消息",1.5);
                    return;
                }
                // With no business id, the text goes out through rvEvent for a second consultation
                // instead of being sent.
                if(busiId <= 0)
                {
                    //二次咨询
                    RVArgs inputArgs = new RVArgs();
                    inputArgs.content = InputArea.Text.Trim();
                    rvEvent(this, inputArgs);
                    return;
                }
                this.sendTime = DateTime.Now;
                Business.GetInstance().SendINTMessage(busiId, 1, InputArea.Text.Trim(), this.question.tokenId, this.question.appKey, this.question.flegId, 0, null, (this.phoneUser.IsZenvobex() ? 1 : 0), this);
            }
            catch(Exception)
            {

            }
        }

        private void InputArea_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Enter adds a "\r" and moves the caret to the end; Enter alone triggers a send.
            if(Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Return)
            {
                this.InputArea.Text += "\r";
                this.InputArea.SelectionStart = this.InputArea.Text.Length;
                return;
            }
            if (e.Key == Key.Return)
                this.Btn_Send_Click(sender,e);
        }

        private void btnPic_Click(object sender, RoutedEventArgs e)
        {
            if (status != (int)INTConsultStatus.Consulting)
            {
                Controler.GetInstance().ShowNotice("业务已结束，不能发送图片", 1.5);
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            // Restricts the dialog to jpg, png, gif and bmp files.
            dialog.Filter = "图片文件|*.jpg;*.png;*.gif;*.bmp";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                // Sends type 2 with the chosen file path as content.
                Business.GetInstance().SendINTMessage(busiId, 2, dialog.FileName, this.question.tokenId, this.question.appKey, this.question.flegId, 0, null, (this.phoneUser.IsZenvobex() ? 1 : 0), this);
            }
        }

        private void Btn_End_Click(object sender, RoutedEventArgs e)
        {
            if (status != (int)INTConsultStatus.Consulting)
            {
                Controler.GetInstance().ShowNotice("业务已结束", 1.5);
                return;
            }
            if (this.question == null) return;
            if (!Controler.GetInstance().ShowChoice("确认结束？")) return;
            // Status is set and raised before the server call, so the panel counts as ended
            // whatever the server result.
            status = (int)INTConsultStatus.ConsultEnd;
            StatusChangedEvent(this, new INTStatusArgs() { status = (int)INTConsultStatus.ConsultEnd });
            Business.GetInstance().EndINTConsult(busiId, DoctorDmn.Instance.account, (this.phoneUser.IsZenvobex() ? 1 : 0), this.question.tokenId, this.question.appKey, this.question.flegId, this);
            if (this.loadedEvent != null)
            {
                RVArgs args = new RVArgs();
                args.data = 1;
                this.loadedEvent(this, args);
            }
        }

        private void btnAudio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AudioRecordControl recordControl = new AudioRecordControl();
                // When recording ends the recorder is removed and the audio button is enabled
                // again.
                recordControl.RecordEnded += RecoredEndedFunc;
                recordControl.SetBusiId(busiId,this.phoneUser.IsZenvobex()? 1:0);
                recordControl.SetQuestion(this.question);
                // The message area shrinks to one row so the recorder panel can be shown;
                // RecoredEndedFunc sets it back to two rows.
                MessageAreaBorder.SetValue(Grid.RowSpanProperty, 1);
                spAudioRecorder.Visibility = Visibility.Visible;
                spAudioRecorder.Children.Add(recordControl);
                btnAudio.IsEnabled = false;
            }
            catch(Exception) { }
        }

        public void RecoredEndedFunc(object sender, CommonEvent args)
        {
            try
            {
                // Undoes btnAudio_Click: restores the row span, removes the recorder and enables
                // the audio button again.
                MessageAreaBorder.SetValue(Grid.RowSpanProperty, 2);
                spAudioRecorder.Children.Clear();
                spAudioRecorder.Visibility = Visibility.Collapsed;
                btnAudio.IsEnabled = true;
            }
            catch(Exception) { }
        }

        private void BtnCommon_Click(object sender, RoutedEventArgs e)
        {
            // Opens the common-phrase window and sends the chosen phrase through
            // DailyMessageSelected.
            Controler.GetInstance().LoadDailyMessageWindow(DailyMessageSelected);
        }

        private void DailyMessageSelected(DailyMessageVo msg)
        {
            if (status != (int)INTConsultStatus.Consulting)
            {
                Controler.GetInstance().ShowNotice("业务已结束，不能发送消息", 1.5);
                return;
            }
            if (msg != null)
            {
                // The phrase's briefWord is sent as a type 1 text message; a null selection sends
                // nothing.
                Business.GetInstance().SendINTMessage(busiId, 1, msg.briefWord, question.tokenId, question.appKey,
                    question.flegId, 0, null, (this.phoneUser.IsZenvobex() ? 1 : 0),this);
            }
        }
    }
}
