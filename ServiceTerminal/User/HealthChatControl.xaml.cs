/*
 * Shows a chat thread with one phone user for a return visit and lets the doctor send text
 * messages into it. SetPhoneUser stores the user and asks the business layer whether a return
 * visit already exists. SetRVBusiId takes such a response and either starts a new visit through
 * StartRV, or records the visit id and status, sets up the drug panel and requests history.
 * RVResult records a newly created visit. ShowChatMessage renders message lists into MessageArea
 * and skips duplicates by the message id kept in each bubble's Tag, and ShowDeleteMessage replaces
 * a bubble with a recall notice. phoneUser must be set before a visit is started, a message is
 * sent or one is deleted, and sending also needs rvBusiId and status set.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using WorkStation.UI;
using WorkStation.UI.Chat;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WorkStation.UI.INTConsult;
using WorkStation.UI.DrugSearch;
using WorkStation.UI.Util;
using static BusinessModule.WebService.INTConsultWebService;
using Common.Tools;

namespace WorkStation.UI.User
{
    /// <summary>
    /// HealthChatControl.xaml 的交互逻辑
    /// </summary>
    public partial class HealthChatControl : UserControl
    {
        private TextBlock SysInfo;
        private PhoneUser phoneUser;
        /// <summary>
        /// Stays -1 until a visit is known; it becomes 0 when SetRVBusiId finds no existing visit
        /// and keeps that value until RVResult supplies the new id.
        /// </summary>
        private long rvBusiId = -1;
        private bool bInit = false;
        /// <summary>
        /// Send time of the last timestamp divider shown; ShowChatMessage compares each later
        /// message against it.
        /// </summary>
        private string startTime = null;
        /// <summary>
        /// Sending is allowed only while this is 0; it stays -1 until SetRVBusiId copies a status
        /// or RVResult sets 0.
        /// </summary>
        private int status = -1;
        private BitmapImage userAvtar;
        private BitmapImage doctorAvtar;

        public long RVBusiId { get { return rvBusiId; } }
        public HealthChatControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        public void SetPhoneUser(PhoneUser userInfo)
        {
            // A null user is ignored, and any earlier user stays in place.
            if (userInfo == null)
            {
                return;
            }
            // The user is stored before the request because later handlers read its id, token, app
            // key and flegId.
            this.phoneUser = userInfo;
            //获取是否存在回访信息
            BusinessModule.Business.GetInstance().HasRVSignUser(DoctorDmn.Instance.account, Convert.ToInt64(phoneUser.userid), this);
            
        }

        /// <summary>
        /// Returns true only when EMsgTime is more than 180 seconds after SMsgTime; null input
        /// gives false, and an end time earlier than the start gives a negative count and false.
        /// </summary>
        public bool CheckMsgTime(string SMsgTime,string EMsgTime)
        {
            if (SMsgTime == null || EMsgTime == null)
                return false;
            DateTime SD = DateTime.Parse(SMsgTime);
            // Convert.ToInt32 rounds the seconds to the nearest integer, so a gap of 180.4 s
            // becomes 180 and returns false, while 180.6 s becomes 181 and returns true.
            int num = Convert.ToInt32((DateTime.Parse(EMsgTime) - SD).TotalSeconds);
            if (num > 180)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public void ShowChatMessage(List<INTMessage> messages)
        {
            {
               
                foreach (var msg in messages)
                {
                    // Messages already on screen are skipped, so the same list or an overlapping
                    // history reply can be passed again without showing duplicates.
                    if (ContainsMessage(msg.id))
                    {
                        continue;
                    }

                    MessageBubble bubble = new MessageBubble();

                    //系统消息
                    if (msg.type != 4 && msg.sendType != 2)
                    {
                        //刚开始时间
                        if (startTime == null)
                        {
                            startTime = msg.sendTime;
                            ShowSysInfo(msg.sendTime);
                        }
                        else
                        {
                            if (CheckMsgTime(startTime, msg.sendTime))
                            {
                                startTime = msg.sendTime;
                                ShowSysInfo(msg.sendTime);
                            }
                        }
                    }

                    if (msg.type == (int)MsgType.Normal)
                    {
                        // sendType 0 is drawn grey with no delete handler, sendType 1 is drawn
                        // blue and can be deleted, and normal messages with sendType 2 are not
                        // shown at all.
                        if (msg.sendType == 0)
                        {
                            bubble.SetMessage(0, msg);
                            bubble.ShowTextMessageLeft(msg.content, Color.FromRgb(240, 240, 240));
                        }
                        else if (msg.sendType == 1)
                        {
                            bubble.SetMessage(1, msg);
                            bubble.OnDeleteMessage += OnMessageDeleted;
                            bubble.ShowTextMessageLeft(msg.content, Color.FromRgb(178, 210, 242));
                        }
                        else if (msg.sendType == 2)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (msg.type == (int)MsgType.Image)
                        {
                            if (msg.sendType == 0)
                            {
                                bubble.SetMessage(0, msg);
                                // The content string is passed with "?type=1" appended, and the
                                // same suffix is used for both senders.
                                bubble.ShowImage(msg.content + "?type=1", msg.sendTime);
                            }
                            else
                            {
                                bubble.SetMessage(1, msg);
                                bubble.OnDeleteMessage += OnMessageDeleted;
                                bubble.ShowImage(msg.content + "?type=1", msg.sendTime);
                            }

                        }
                        else if (msg.type == (int)MsgType.DrigReommond)
                        {
                            // Drug recommendations are always set up as sendType 1 bubbles with a
                            // delete handler, whatever the message's own sendType is.
                            bubble.SetMessage(1, msg);
                            bubble.OnDeleteMessage += OnMessageDeleted;
                            JSSimpleRecommendDrug recommend = new JSSimpleRecommendDrug();
                            // The content is parsed as JSON into the recommendation, and the drug
                            // panel is built only when parsing yields a drug list.
                            JsonHelper.ReadObjectFromStringUtf8<JSSimpleRecommendDrug>(msg.content, ref recommend);

                            if (recommend != null && recommend.drugInfos != null)
                            {

                                INTDrugRecommand drugRecommand = new INTDrugRecommand();
                                drugRecommand.ShowDrugs(recommend.drugInfos);
                                bubble.UserArea.Background = new SolidColorBrush(Colors.White);
                                bubble.ShowUserControl(drugRecommand, msg.sendTime);
                            }

                        }
                        else
                        {
                            // An unknown message type is skipped; later messages in the list are
                            // still shown.
                            continue;
                        }
                    }

                    // ContainsMessage and ShowDeleteMessage both match against the message id
                    // stored in Tag.
                    bubble.Tag = msg.id;
                    bubble.Margin = new Thickness(5);
                    MessageArea.Children.Add(bubble);
                }
            }
            // Runs after every call, even when every message was skipped.
            Scroll.ScrollToBottom();

        }
        private void OnMessageDeleted(INTMessage message)
        {
            // Only bubbles wired to OnDeleteMessage reach here. This sends the delete request with
            // the current visit id and the user's credentials; the bubble stays on screen, since
            // removal is done in ShowDeleteMessage.
            BusinessModule.Business.GetInstance().DeleteINTMessage(message.id, rvBusiId , phoneUser.tokenId, phoneUser.appKey, phoneUser.flegId, this);
        }
        public void ShowNewMessage()
        {
            // Makes the same history request as SetRVBusiId for the current rvBusiId, but with 1
            // in place of 100.
            BusinessModule.Business.GetInstance().GetHistoryMessages(DoctorDmn.Instance.account, rvBusiId, "", 1, this);
        }
        public void ShowDeleteMessage(PushMessage message)
        {
            try
            {
                for (int i = 0; i < MessageArea.Children.Count; i++)
                {
                    UIElement uiElment = MessageArea.Children[i];

                    if (uiElment is MessageBubble)
                    {
                        MessageBubble bubble = uiElment as MessageBubble;

                        // The unboxing cast relies on every bubble Tag being a long message id, as
                        // ShowChatMessage sets it.
                        if (bubble.Tag != null && (long)bubble.Tag == message.id)
                        {
                            int sendType = bubble.Message.sendType;
                            //移除掉
                            MessageArea.Children.RemoveAt(i);

                            TextBlock tbRv = new TextBlock();
                            tbRv.Width = 200;
                            tbRv.TextWrapping = TextWrapping.Wrap;
                            tbRv.TextAlignment = TextAlignment.Center;
                            tbRv.HorizontalAlignment = HorizontalAlignment.Center;
                            tbRv.Foreground = Brushes.DimGray;
                            tbRv.Text = (sendType == 1 ? "医生" : "用户") + "已撤回一条消息";
                            tbRv.Margin = new Thickness(10);
                            MessageArea.Children.Insert(i, tbRv);
                        }
                    }
                }
            }
            catch
            {

            }
        }
        private bool ContainsMessage(long busiId)
        {
            foreach (var child in MessageArea.Children)
            {
                if (child is MessageBubble)
                {
                    MessageBubble bubble = child as MessageBubble;

                    if (bubble.Tag != null && (long)bubble.Tag == busiId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private void ShowSysInfo(string msg)
        {
            // Each call makes a new block and adds it at the end, and the field refers only to the
            // latest one.
            SysInfo = new TextBlock();
            SysInfo.Width = 200;
            SysInfo.TextWrapping = TextWrapping.Wrap;
            SysInfo.TextAlignment = TextAlignment.Center;
            SysInfo.HorizontalAlignment = HorizontalAlignment.Center;
            SysInfo.Foreground = System.Windows.Media.Brushes.DimGray;
            SysInfo.Text = msg ;
            SysInfo.Margin = new Thickness(10);
            MessageArea.Children.Add(SysInfo);
        }

        
        public void SetRVBusiId(HasReVisitRsp rsp)
        {
            if (rsp == null)
            {
                return;
            }

            // An id of 0 means no visit exists yet, so a new one is requested. rvBusiId is set to
            // 0 meanwhile, and status is left unchanged.
            if (rsp.id == 0)
            {
                rvBusiId = 0;
                StartRV();
            }
            else
            {
                rvBusiId = rsp.id;
                status = rsp.status;
                // IsZenvobex maps to 1/0 for the drug panel. The same mapping is used when sending.
                selectDrugs.SetBusiId(rvBusiId, phoneUser.IsZenvobex() ? 1 : 0 , phoneUser.tokenId, phoneUser.appKey, phoneUser.flegId);

                // The drug panel is told the current status with type 4, the same type RVResult
                // passes.
                INTStatusArgs args = new INTStatusArgs();
                args.status = status;
                args.type = 4 ;
                selectDrugs.OnStatusChanged(this,args);

                // Requests history for the found visit with 100, where ShowNewMessage passes 1.
                BusinessModule.Business.GetInstance().GetHistoryMessages(DoctorDmn.Instance.account, rvBusiId, "", 100, this);
            }
        }

        public void StartRV()
        {
            // Builds the new visit request from the logged-in doctor's profile and the stored
            // phone user, so phoneUser must already be set.
            ReVisitParam param = new ReVisitParam();
            var doctor = RALTEVEX.Domain.DoctorDmn.Instance.ConvertToDoctor();
            param.account = doctor.account;
            param.docName = doctor.fullName;
            param.dpmtName = doctor.dpmtName;
            param.title = doctor.title;
            param.hospitalId = doctor.hospitalId;
            param.hospitalName = doctor.cnName;
            param.orignalBusiId = 0;
            param.orignalBusiType = 4;
            param.patientSex = BusinessModule.Business.GetInstance().ConvertSex(phoneUser.sex);
            param.question = "";
            param.userId = phoneUser.userid;
            param.appKey = phoneUser.appKey;
            param.flegId = phoneUser.flegId;
            param.userTokenId = phoneUser.tokenId;
            param.docIcon = RALTEVEX.Domain.DoctorDmn.Instance.avatar;
            param.icon = phoneUser.avatar;
            BusinessModule.Business.GetInstance().ReturnVisit(param, this);
        }

        /// <summary>
        /// Marks the visit open (status 0) under the new id and repeats the drug panel setup done
        /// in SetRVBusiId, which lets Btn_Send_Click send.
        /// </summary>
        public void RVResult( int busiId)
        {
            status = 0;
            rvBusiId = busiId;
            selectDrugs.SetBusiId(rvBusiId, phoneUser.IsZenvobex() ? 1 : 0, phoneUser.tokenId, phoneUser.appKey, phoneUser.flegId);
            INTStatusArgs args = new INTStatusArgs();
            args.status = status;
            args.type = 4;
            selectDrugs.OnStatusChanged(this, args);
        }

        public void ShowResult(bool result, Exception ex)
        {
            if (result)
            {
                // The input is cleared only on success, so the text stays for a retry after a
                // failure. The failure branch reads ex.Message, so ex must be set whenever result
                // is false.
                InputArea.Text = "";
            }
            else
            {
                Controler.GetInstance().ShowError("发送消息失败 " + ex.Message, 1.5);
            }

        }


        private void Btn_Send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks run in order: a closed or unknown visit blocks sending before the
                // empty-text check is reached.
                if (status != 0)
                {
                    Controler.GetInstance().ShowNotice("对话已结束", 1.5);
                    return;
                }
                if (InputArea.Text.Trim().Length == 0)
                {
                    Controler.GetInstance().ShowNotice("请输入消息", 1.5);
                    return;
                }
                
                // The trimmed text is sent as a normal message; the input box is cleared later by
                // ShowResult, not here.
                BusinessModule.Business.GetInstance().SendINTMessage(rvBusiId, (int)MsgType.Normal, InputArea.Text.Trim(), phoneUser.tokenId, phoneUser.appKey, phoneUser.flegId, 0, null , phoneUser.IsZenvobex() ? 1 : 0, this);
            }
            catch (Exception)
            {

            }
        }

        private void InputArea_KeyUp(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Enter sends while Ctrl+Shift+Enter or
            // plain Enter does not.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.Return)
                {
                    Btn_Send_Click(sender, e);
                }
            }
        }
    }
}
