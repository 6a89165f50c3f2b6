/*
 * Shows one doctor home-visit record as a row and keeps that row in step with later edits. The
 * constructor and OnVisitEdited both go through SetUiParam, which copies the visit's text fields
 * into the row, picks a status label and colour, and shows either a no-evaluation notice, the
 * client's evaluation or the reply. A double-click opens the edit window with OnVisitEdited as its
 * callback, so the row redraws from the edited visit. The reply button and the evaluation area
 * open dialogs through Controler.
 */
using BusinessModule;
using RALTEVEX.Domain.WebService;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.User
{
    /// <summary>
    /// HomeServiceItem.xaml 的交互逻辑
    /// </summary>
    public partial class HomeServiceItem : UserControl
    {
        PhoneUser userInfo;
        DoctorVisit docVisit;

        public HomeServiceItem(PhoneUser userInfo,DoctorVisit docVisit)
        {
            InitializeComponent();
            // SetUiParam assigns docVisit itself, so calling it before the field assignments below
            // leaves the same object stored. Any exception it hits, such as one from a null visit,
            // is swallowed inside it.
            SetUiParam(docVisit);
            
            this.userInfo = userInfo;
            this.docVisit = docVisit;    
        }

        /// <summary>
        /// 设置相应显示
        /// </summary>
        /// <param name="docVisit">数据对象</param>
        private void SetUiParam(DoctorVisit docVisit)
        {            
            try
            {
                this.docVisit = docVisit;
               
                handler.Text = docVisit.apotTime;
                signCombo.Text = docVisit.contractName;
                custName.Text = docVisit.userName;
                phoneNum.Text = docVisit.userPhone;
                checkItem.Text = docVisit.checkItems;
                docAdvice.Text = docVisit.docAdvice;
                 
                // Status 0 means booked and 1 means cancelled. Every other value is shown as
                // completed. The cancelled branch leaves the foreground as it already was.
                if (docVisit.status == 0)
                {
                    status.Foreground = new SolidColorBrush(Color.FromRgb(251,79,79));
                    status.Text = "预约成功";
                }
                else if (docVisit.status == 1)
                {
                    status.Text = "已取消";
                }
                else
                {
                    status.Foreground = Brushes.DeepSkyBlue;
                    status.Text = "已完成";
                }  

                // The reply button is shown only when there is an evaluation but no reply. Once a
                // reply exists, it is shown in place of the evaluation.
                if (string.IsNullOrEmpty(docVisit.content))
                {
                    evaluation.Text = "对方未评价";
                    
                }
                else if (string.IsNullOrEmpty(docVisit.pharmReply))
                {
                    evaluation.Text = "[评价]:"+docVisit.content;
                    btnRepeat.Visibility = Visibility.Visible;
                }
                else
                {
                    evaluation.Text = "[回复]:"+docVisit.pharmReply;
                   
                }


            }
            catch
            {

            }
        }

        private void btnRepeat_MouseUp(object sender, MouseButtonEventArgs e)
        {
            bool br = false;
            string inputText = "";

            Controler.GetInstance().LoadInputWindow(ref br, "回复评价", ref inputText, 150, null);
            // The reply is sent only when the dialog returns true and text was entered. An empty
            // reply is dropped without notice.
            if (br && !string.IsNullOrEmpty(inputText))
            {
                Business.GetInstance().DocVisitReplyEval(docVisit.id, inputText, this);
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Controler.GetInstance().LoadHomeServiceWindow(userInfo, docVisit,OnVisitEdited);

        }

        public void OnVisitEdited(object sender,VisitEvent args)
        {                                          
            // SetUiParam also replaces docVisit, so later double-clicks and replies use the edited
            // visit rather than the one given to the constructor.
            SetUiParam(args.visit);
        }

        #region 评价回复查看
        /// <summary>
        /// 查看评价或回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {          
            // The viewer opens only when both the evaluation and the reply exist, the same case as
            // the third branch of SetUiParam.
            if (string.IsNullOrEmpty(docVisit.content) 
                || string.IsNullOrEmpty(docVisit.pharmReply))
            {
                return;
            }           

            bool br = false;
            string inputText = "";

            Controler.GetInstance().LoadReplyWindow(ref br,ref inputText,docVisit.pharmReply,docVisit.content, null);                      
        }
        #endregion
    }
}
