/*
 * Shows one user case as a list item. On load it fills the name, time, patient summary, review
 * status and remark from the UserCaseVo it was built with, and colours the status badge by the
 * status code. Clicking or double-clicking opens the case detail window through Controler and
 * passes OnConfrimed as the callback. When that callback runs, the badge is repainted for the new
 * status and the remark is re-read from this item's userCase, so the caller must update that
 * object first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BusinessModule;
using BusinessModule.WebService;

namespace WorkStation.UI.User
{
    /// <summary>
    /// Interaction logic for UserCaseItem.xaml
    /// </summary>
    public partial class UserCaseItem : UserControl
    {
        /// <summary>
        /// Case shown by this item. It is set in the constructor and read by UserControl_Loaded and
        /// OnConfrimed, so a value assigned through UserCase appears only after one of those runs.
        /// </summary>
        private UserCaseVo userCase;

        public UserCaseVo UserCase
        {
            get { return userCase; }
            set { userCase = value; }
        }

        /// <summary>
        /// Only stores the case; the controls are filled later, in UserControl_Loaded.
        /// </summary>
        public UserCaseItem(UserCaseVo userCase)
        {
            InitializeComponent();
            this.userCase = userCase;
        }

        /// <summary>
        /// 获取认证状态
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private string GetAuthStatus(int status)
        {
            // Any status other than 1 or 2, including 0, falls back to the unreviewed text.
            string str = "未审核";
            switch (status)
            {
                case 1:
                    str = "有效病历";
                    break;
                case 2:
                    str = "无效病历";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Callback passed to the detail window. Dispatcher.Invoke applies the update on the
        /// control's UI thread whichever thread calls it, then sets the badge text and colours for
        /// the given status and reloads the remark from userCase.
        /// </summary>
        public void OnConfrimed(int status)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.lbStatus.Content = GetAuthStatus(status);
                this.bdStatus.Background = GetStatusBackColor(status);
                this.lbStatus.Foreground = GetStatusFontColor(status);
                this.tbRemark.Text = userCase.remark;
            }));
        }

        /// <summary>
        /// 得到审核状态对应的背景颜色
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public SolidColorBrush GetStatusBackColor(int status)
        {
            // The grey default covers 0 and unknown codes; 1 and 2 swap in their own tints, using
            // the same cases as GetStatusFontColor.
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(233, 235, 240));
            switch (status)
            {
                case 1:
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(223, 231, 248));
                    break;
                case 2:
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(247, 233, 226));
                    break;
            }
            return brush;
        }

        /// <summary>
        /// 得到审核状态对应的字体颜色
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public SolidColorBrush GetStatusFontColor(int status)
        {
            // Uses the same status cases as the background, so the text colour and badge colour
            // always change together.
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(151, 162, 183));
            switch (status)
            {
                case 1:
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(76, 126, 239));
                    break;
                case 2:
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(228, 41, 42));
                    break;
            }
            return brush;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If any line here throws, for example on a null userCase, the controls after it
                // stay unfilled because the catch is empty.
                this.CaseName.Text = userCase.caseName;
                this.CreateTime.Text = userCase.createTime;
                // Example: an empty patientName gives the PC-user label first, then the sex text
                // for the numeric sex code and the age computed from birthDate, joined by
                // full-width commas.
                this.PatientInfo.Text = string.Format("{0}，{1}，{2}",
                    string.IsNullOrEmpty(userCase.patientName) ? "PC端用户" : userCase.patientName,
                    Business.GetInstance().GetSexStr(userCase.sex.ToString()),
                    Business.GetInstance().GetAgeFromBirth(userCase.birthDate));
                this.lbStatus.Content = GetAuthStatus(userCase.status);
                this.bdStatus.Background = GetStatusBackColor(userCase.status);
                this.lbStatus.Foreground = GetStatusFontColor(userCase.status);
                this.tbRemark.Text = userCase.remark;
            }
            catch
            {
            }
        }

        private void SeeDetail_Click(object sender, RoutedEventArgs e)
        {
            // Passing OnConfrimed lets a review saved in the detail window update this item; the
            // third argument is null.
            Controler.GetInstance().LoadCaseDetailWindow(this.userCase, this.OnConfrimed, null);
        }
        
        /// <summary>
        /// 鼠标双击查看病例详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses the button handler, which does not read its event args, so null is passed.
            SeeDetail_Click(this, null);
        }
    }
}
