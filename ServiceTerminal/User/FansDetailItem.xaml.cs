/*
 * Shows a summary card for one UserRvResult: the question, the latest message and, depending on
 * orignalBusiType, extra data used to open a chat. The constructor issues requests to Business
 * with this control as the argument, and ShowQuestion, ShowMessage, SetHistoryBusi and
 * SetSignUserInfo store or display the results. A double-click opens the chat through Controler
 * only once the data that record's type requires has been stored, and does nothing until then.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WorkStation.UI.User
{
    /// <summary>
    /// FansDetailItem.xaml 的交互逻辑
    /// </summary>
    public partial class FansDetailItem : UserControl
    {
        private Business business = Business.GetInstance();
        private Controler controler = Controler.GetInstance();
        private UserRvResult result;
        /// <summary>
        /// Set by SetHistoryBusi; needed to open type 1 records.
        /// </summary>
        private HistoryBusiness historyBusi;
        private INTQuestion question;
        /// <summary>
        /// Set by SetSignUserInfo; needed to open type 4 records.
        /// </summary>
        private PhoneUser signUserInfo;
        private PhoneUser phoneUser;
        public FansDetailItem(UserRvResult result, PhoneUser phoneUser)
        {
            InitializeComponent();
            this.phoneUser = phoneUser;
            this.result = result;
            business.GetINTQuestion(DoctorDmn.Instance.account, result.id, this);
            // The question and history messages are requested for every record; the extra request
            // below depends on the type, and types 2 and 3 get none.
            business.GetHistoryMessages(DoctorDmn.Instance.account, result.id, "", 1, this);

            if (result.orignalBusiType == 1)
            {
                business.GetHistoryBusinessDetail(result.orignalBusiId, this);
            }
            else if (result.orignalBusiType == 4)
            {
                // Convert.ToInt64 throws here if phoneUser.userid is not a whole number.
                business.WebGetSignUserInfoById(Convert.ToInt64(phoneUser.userid), this);
            }
        }

        public void ShowQuestion(INTQuestion question)
        {
            if (question == null)
            {
                return;
            }

            this.question = question;
            // Any failure while filling the fields is swallowed, and fields not yet reached keep
            // their previous text.
            try
            {
                this.time.Text = question.createDate;
                this.content.Text = question.question;
                this.docName.Text = DoctorDmn.Instance.fullName;
            }
            catch
            {
            }
        }

        public void ShowMessage(List<INTMessage> message)
        {
            if (message == null)
            {
                return;
            }
            try
            {
                // Only the first list entry is shown; an empty list throws here, and the catch
                // below leaves the previous text in place.
                if (message[0].sendType == 1)
                {
                    // Blue when sendType is 1, black for any other value.
                    this.lastMsg.Foreground = new SolidColorBrush(Color.FromRgb(4, 164, 255));
                }
                else
                {
                    this.lastMsg.Foreground = Brushes.Black;
                }
                switch (message[0].type)
                {
                    case 1:
                        this.lastMsg.Text = message[0].sendTime + " [文字消息]\t" + message[0].content;
                        break;
                    case 2:
                        this.lastMsg.Text = message[0].sendTime + " [图片消息]";
                        break;
                    case 3:
                        this.lastMsg.Text = message[0].sendTime + " [药品消息]\t" + ParseDrugJson(message[0].content);
                        break;
                    case 4:
                        this.lastMsg.Text = message[0].sendTime + " [已结束]";
                        break;
                    case 5:
                        // Each '|' becomes '分  ', so content like "5|good" shows as "5分  good".
                        this.lastMsg.Text = message[0].sendTime + " [评价消息]\t" + message[0].content.Replace("|", "分  ");
                        break;
                    default:
                        // Unknown types show the time and content joined with no separator.
                        this.lastMsg.Text = (message[0].sendTime + message[0].content);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deserializes a drug list and returns the cnName of each drug followed by a tab; for
        /// example, drugs A and B give "A\tB\t", and an empty list gives an empty string. Parse
        /// errors propagate to ShowMessage's catch.
        /// </summary>
        private string ParseDrugJson(string jsonstr)
        {
            RcmdDrugsList rcmdDrugList = new RcmdDrugsList();
            System.Runtime.Serialization.Json.DataContractJsonSerializer rcmdDrugList_Json = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(RcmdDrugsList));

            // Encoding.Unicode writes UTF-16, which is one of the encodings the JSON serializer
            // detects when reading.
            System.IO.MemoryStream rcmdDrugList_Stream = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(jsonstr));
            rcmdDrugList = (RcmdDrugsList)rcmdDrugList_Json.ReadObject(rcmdDrugList_Stream);
            rcmdDrugList_Stream.Close();
            string result = "";
            foreach (RcmdDrug item in rcmdDrugList.drugInfos)
            {
                result += item.cnName + "\t";
            }
            return result;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new brush each time makes the fade always start from the fixed grey rather than
            // the current colour, running to blue over 0.2 seconds; MouseLeave runs the reverse.
            SolidColorBrush temp = new SolidColorBrush();
            ColorAnimation myColorAnimation = new ColorAnimation(Color.FromRgb(220, 224, 226), Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.2)));
            temp.BeginAnimation(SolidColorBrush.ColorProperty, myColorAnimation);
            Edge.BorderBrush = temp;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            SolidColorBrush temp = new SolidColorBrush();
            ColorAnimation myColorAnimation = new ColorAnimation(Color.FromRgb(50, 127, 207), Color.FromRgb(220, 224, 226), new Duration(TimeSpan.FromSeconds(0.2)));
            temp.BeginAnimation(SolidColorBrush.ColorProperty, myColorAnimation);
            Edge.BorderBrush = temp;
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (result == null || phoneUser == null)
            {
                return;
            }
            // The last argument carries the type-specific payload: historyBusi for 1, question for
            // 2, signUserInfo for 4 and null for 3; any other type opens nothing.
            if (result.orignalBusiType == 1)
            {
                if (historyBusi == null)
                {
                    return;
                }
                controler.LoadINTChatControl(result.id, phoneUser, null, null, result.orignalBusiType, result.status, historyBusi, null);
            }
            else if (result.orignalBusiType == 2)
            {
                if (question == null)
                {
                    return;
                }
                controler.LoadINTChatControl(result.id, phoneUser, null, null, result.orignalBusiType, result.status, question, null);
            }
            else if (result.orignalBusiType == 4)
            {
                if (signUserInfo == null)
                {
                    return;
                }
                controler.LoadINTChatControl(result.id, phoneUser, null, null, result.orignalBusiType, result.status, signUserInfo, null);
            }
            else if (result.orignalBusiType == 3)
            {
                if (phoneUser == null)
                {
                    return;
                }
                controler.LoadINTChatControl(result.id, phoneUser, null, null, result.orignalBusiType, result.status, null, null);
            }
        }

        internal void SetHistoryBusi(HistoryBusiness historyBusiness)
        {
            // A null result is ignored, so an earlier value is kept.
            if (historyBusiness == null)
            {
                return;
            }
            this.historyBusi = historyBusiness;
        }

        internal void SetSignUserInfo(PhoneUser phoneUser)
        {
            // Null is stored as well, and in that case a double-click on a type 4 record does
            // nothing.
            this.signUserInfo = phoneUser;
        }
    }
}
