/*
 * Shows a dialog for composing an article recommendation for one phone user, or for viewing an
 * existing one. The constructor stores the user, and SetRecommandInfo switches the window into
 * view mode before it loads. Window_Loaded then fills the user header and, in view mode, copies
 * the article fields and hides the submit button. Submitting validates the four fields, sends them
 * through Business and disables the button. ShowResult then either raises SubmmitedEvent and
 * closes the window, or shows the error and re-enables submission.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALTEVEX.Domain;
using PixelLab.Wpf;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text.RegularExpressions;
using RALTEVEX.Domain.WebService;
using BusinessModule;
using Common;

namespace WorkStation.UI.User
{ 
	/// <summary>
	///DoctorRecommand.xaml 的交互逻辑
	/// </summary>
	public partial class DoctorRecommand : Window
	{
        /// <summary>
        /// Raised with a null EventArgs just before the window closes after a successful
        /// submission.
        /// </summary>
        public EventHandler SubmmitedEvent;
        private PhoneUser userInfo;
        private JSDoctorRecommand recommand;

        /// <summary>
        /// 类型 0：Add  1：编辑
        /// </summary>
        private int type;

		public DoctorRecommand(PhoneUser userInfo)
		{
			this.InitializeComponent();

            this.userInfo = userInfo;
		}

        /// <summary>
        /// 设置编辑数据
        /// </summary>
        /// <param name="recommand"></param>
        public void SetRecommandInfo(JSDoctorRecommand recommand)
        {
            this.recommand = recommand;

            // Call this before the window is shown, because Window_Loaded reads type and recommand
            // only once, when it loads.
            this.type = 1;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserName.Content = this.userInfo.nickName;
            // Only the code "W" shows as female; any other value, including null, shows as male.
            this.Sex.Content = this.userInfo.sex == "W" ? "女" : "男";
            this.Age.Content = this.userInfo.age;

           if (this.type == 1)
            {
                // With the button hidden there is no way to submit from view mode, so the copied
                // fields are for display.
                this.Submmit.Visibility = Visibility.Hidden;
                this.DocTitle.Text = this.recommand.titleName;
                this.DocTag.Text = this.recommand.articleTag;
                this.DocSummary.Text = this.recommand.brief;
                this.DocUrl.Text = this.recommand.articleUrl;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
           this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove lets the user drag the window from any point. It throws when the
                    // left button is not down, and the empty catch absorbs that.
                    this.DragMove();
                }

            }
            catch (Exception)
            {
            } 
          
        }

      
        /// <summary>
        /// Checks the fields in display order and stops at the first one that is empty or only
        /// whitespace, showing a notice for it. For example, a filled title with a blank tag
        /// reports only the tag.
        /// </summary>
        public bool CheckInput()
        {
            if (this.DocTitle.Text.Trim().Length == 0)
            {
               Controler.GetInstance().ShowNotice("请输入标题", 1.5);
               return false;
            }
            if (this.DocTag.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入标签", 1.5);
                return false;
            }
            if (this.DocSummary.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入导语", 1.5);
                return false;
            }
            if (this.DocUrl.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入文章地址", 1.5);
                return false;
            }
            return true;
        }

        private void Submmit_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckInput())
            {
                return;
            }
            // Values are trimmed again here. The argument order is title, a single space, summary,
            // URL and tag, with the window itself passed last. The button is disabled only after
            // the call returns, and stays disabled until ShowResult reports a failure.
            Business.GetInstance().UploadDoctorRecommand(Convert.ToInt64(this.userInfo.userid), this.DocTitle.Text.Trim(), " ",this.DocSummary.Text.Trim(), this.DocUrl.Text.Trim(),this.DocTag.Text.Trim(),this);
            this.Submmit.IsEnabled = false;
        }

        /// <summary>
        /// 显示提交结果
        /// </summary>
        /// <param name="br"></param>
        /// <param name="ex"></param>
        public void ShowResult(bool br, Exception ex)
        {
            // Any exception from a subscriber or from closing is swallowed, so the window stays in
            // whatever state it had reached.
            try{
            if (br)
            {
                if (SubmmitedEvent != null)
                    SubmmitedEvent(this, null);
                this.Close();
            }
            else
            {
                Controler.GetInstance().ShowNotice("提交推荐失败：" + ex.Message, 1.5);
                    this.Submmit.IsEnabled = true;
            }
            }catch(Exception){}
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            if (this.DocUrl.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("输入为空", 1.5);
                return;
            }

            string url = this.DocUrl.Text.Trim();

            // Reads the default value of the http open command under HKEY_CLASSES_ROOT, which
            // holds the default browser's command line.
            string regedit = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command\").GetValue("").ToString();

            // Takes the first double-quoted part of that command as the executable. For example,
            // from "C:\B\browser.exe" -- "%1" it gets C:\B\browser.exe. If the command has no
            // quotes, nothing is started.
            Regex reg = new Regex("\"([^\"]+)\"");
            MatchCollection matches = reg.Matches(regedit);

            if (matches.Count > 0)
            {
                // The URL is wrapped in quotes, and any quotes inside it become %22 so they cannot
                // end the argument early.
                Process.Start(matches[0].Groups[1].Value, "\"" + url.Replace("\"", "%22") + "\"");
            }
        }
	}
}
