/*
 * A WPF control that displays one health assessment for a user. SetAssess fills the title, grade
 * label, summary, doctor and date from the assessment and colors the grade label by its indexColor
 * code. SetUser stores the user. On double-click, both stored values go to Controler to open a
 * detail window, so both setters should run first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


using RALTEVEX.Domain.WebService;
using System.Drawing.Imaging;
using System.Security.Principal;
using System.Web.UI;

using RALTEVEX.Tasks.BgTimeTask;
using System.Windows.Threading;
namespace WorkStation.UI.User
{
    /// <summary>
    /// AssessItem.xaml 的交互逻辑
    /// </summary>
    public partial class AssessItem : System.Windows.Controls.UserControl
    {
        private PhoneUser userInfo;
        private JSHealthAssess healthAssess;
        public AssessItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps a grade code to foreground and background brushes through ref parameters. For codes
        /// outside 0 to 3, both brushes keep the values passed in, so SetAssess assigns null to the
        /// label's brushes.
        /// </summary>
        public void GetGradeColor(int color, ref Brush fontColor, ref Brush backColor)
        {
            switch (color)
            {
                
                case 0://empty
                    fontColor = Brushes.White;
                    backColor = Brushes.Black;
                    break;
                case 1://health
                    fontColor = Brushes.Black;
                    backColor = Brushes.LightGreen;
                    break;
                case 2://sub health
                    fontColor = Brushes.Black;
                    backColor = Brushes.Orange;
                    break;
                case 3://sick
                    fontColor = Brushes.Black;
                    backColor = Brushes.Pink;
                    break;
                default:
                    break;
            }
        }

        public void SetUser(PhoneUser userInfo)
        {
            this.userInfo = userInfo;
        }

        public void SetAssess(JSHealthAssess assess)
        {
            try
            {
                // The assessment is stored before the null check, so a null argument clears the
                // double-click target but leaves the earlier display values on screen.
                this.healthAssess = assess;
                if (assess == null)
                    return;
                Title.Content = assess.asmtName;
                IndexTitle.Content = assess.indexTag;
                IndexLable.Content = assess.indexGrade;
                Brush fontColor = null;
                Brush backColor = null;
                GetGradeColor(assess.indexColor, ref fontColor, ref backColor);
                IndexLable.Foreground = fontColor;
                IndexLable.Background = backColor;

                Summery.Text = assess.resultCtnt;

                DoctorName.Content = assess.doctorName;
                ReportDate.Content = assess.createTime;

                // Type 1 assessments, and those with color code 0, show the advice icon instead of
                // the assessment icon and hide the index title and grade.
                if (assess.asmtType == 1 || assess.indexColor == 0)
                {
                    IconAdv.Visibility = System.Windows.Visibility.Visible;
                    IconAss.Visibility = System.Windows.Visibility.Hidden;
                    IndexTitle.Visibility = System.Windows.Visibility.Hidden;
                    IndexLable.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch
            {
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Passes whatever the setters last stored, which is null for any setter not yet
            // called.
            Controler.GetInstance().LoadHealthAssessWindow(this.userInfo, this.healthAssess);
        }
    }
}
