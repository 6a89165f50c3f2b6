/*
 * Shows a message window where the user either resumes the session or leaves. Resume may first
 * require a face re-comparison, then calls busi.Back(null) and waits, with both buttons disabled,
 * until OnResumeResult reports the outcome. Success sets Flag true and closes the window. Failure
 * shows the error in red and re-enables the buttons. Exit and close set Flag false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RALTEVEX.Domain;
using Common.Tools;

namespace WorkStation.UI
{
    /// <summary>
    /// LeaveMessage.xaml 的交互逻辑
    /// </summary>
    public partial class LeaveMessage : Window
    {
        private bool flag = false;
        public bool Flag
        {
            set { flag = value; }
            get { return flag; }
        }

        /// <summary>
        /// 登出的标志性质，为1是查询退出
        /// </summary>
        public int Sign { get; set; }

        BusinessModule.Business busi = BusinessModule.Business.GetInstance();
        string message = "";

        public LeaveMessage(string message)
        {
            InitializeComponent();
            this.message = message;
        }

        private void btnResume_Click(object sender, RoutedEventArgs e)
        {
            // Face re-comparison applies only to login types 2 and 3; if it does not match, the
            // method returns with both buttons still enabled.
            if (RALTEVEX.Domain.DoctorDmn.Instance.loginType == 2 || RALTEVEX.Domain.DoctorDmn.Instance.loginType == 3)
            {
                bool iscompare = false;
                CommandLog.GetLog().WriteLog("LeaveMessage Controler.GetInstance().ShowFaceReCompare");
                Controler.GetInstance().ShowFaceReCompare(ref iscompare, "");
                if (!iscompare)
                {
                    return;
                }
            }
            busi.Back(null);
            // Both buttons stay disabled until OnResumeResult runs, so Back cannot be triggered
            // twice and the window cannot be exited mid-login.
            this.btnResume.IsEnabled = false;
            bntExit.IsEnabled = false;
            this.errMsg.Foreground = Brushes.Green;
            errMsg.Content = "正在登录中...";
        }


        private void bntExit_Click(object sender, RoutedEventArgs e)
        {
            flag = false;
            this.Close();
        }

        /// <summary>
        /// On failure error.Message is read, so a false result must come with a non-null error.
        /// </summary>
        public void OnResumeResult(bool result, Exception error)
        {
            if (result)
            {
                flag = true;
                this.Close();
            }
            else
            {
                flag = false;
                this.errMsg.Foreground = Brushes.Red;
                errMsg.Content = error.Message;
                btnResume.IsEnabled = true;
                bntExit.IsEnabled = true;
            }
        }




        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            flag = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the text passed to the constructor.
            Msg.Text = message;
        }
    }
}
