/*
 * A dialog for sending one article and a text message to the users of a contract. On load it
 * requests the contract's sign users, which arrive through SetUsers. Users with status 1 become
 * the starting recipients, UserSelect can change that list, and ArticleSelect supplies the article
 * through OnArticleSelect. SendMessage_Click checks recipients, article and text, then starts the
 * send with the spinner on and the buttons disabled. ShowResult either closes the window or
 * re-enables the buttons after a failure.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// GroupMessage.xaml 的交互逻辑
    /// </summary>
    public partial class GroupMessage : Window
    {
        private ArticleSelect articleDlg;
        private UserSelect userDlg;

        /// <summary>
        /// Every user returned for the contract; it stays null until SetUsers succeeds, and that
        /// null blocks opening the user picker.
        /// </summary>
        private List<PhoneUser> users;
        /// <summary>
        /// Current recipients, created in SetUsers and passed by ref to the UserSelect constructor;
        /// its Count is read again after the dialog closes.
        /// </summary>
        private List<PhoneUser> selectUsers;
        private ArticleVo article;

        private string contractCode = "";
        /// <summary>
        /// Handed to WebGetSignUserInfo together with contractCode when the window loads.
        /// </summary>
        private int userCount = -1;
        
        public GroupMessage(string contractCode, int userCount)
        {
            InitializeComponent();
            this.contractCode = contractCode;
            this.userCount = userCount;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BusinessModule.Business.GetInstance().WebGetSignUserInfo(1, userCount, 0, contractCode, this);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 发送群消息
        /// </summary>
        private void SendMessage_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order (recipients, article, text), and each stops at the first
            // failure with a notice.
            if (selectUsers.Count == 0)
            {
                Controler.GetInstance().ShowNotice("请选择接收用户", 1.5);
                return;
            }

            if (article == null)
            {
                Controler.GetInstance().ShowNotice("请选择文章", 1.5);
                return;
            }

            // The length test uses the untrimmed text, while the trimmed text is what gets sent.
            if (TextMessage.Text.Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入文字消息", 1.5);
                return;
            }
            BusinessModule.Business.GetInstance().SendGroupMessage(selectUsers, article, TextMessage.Text.Trim(), this);
            // The spinner stays on and both buttons stay disabled until ShowResult reports back.
            loadRing.IsActive = true;
            SendMessage.IsEnabled = false;
            BtnClose.IsEnabled = false;
        }

        private void AcceptUsers_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (users == null) { return; }

            userDlg = new UserSelect(users, ref selectUsers);
            userDlg.ShowDialog();
            // The label reflects the picker's outcome: 5 of 5 selected reads as all package users,
            // 3 of 5 as some, and 0 as none selected.
            if (selectUsers.Count != 0)
            {
                if (users.Count == selectUsers.Count)
                {
                    AcceptUsers.Text = "套餐全部用户";
                }
                else
                {
                    AcceptUsers.Text = "套餐部分用户";
                }
            }
            else
            {
                AcceptUsers.Text = "没有选择用户";
            }
            // Cleared so that Window_Closed does not try to close a dialog that has already
            // finished.
            userDlg = null;
        }

        /// <summary>
        /// 设置用户
        /// </summary>
        public void SetUsers(PhoneUserList users)
        {
            // With no users there is nothing to send to, so the window closes right after the
            // notice.
            if (users == null || users.result == null || users.result.Count == 0)
            {
                Controler.GetInstance().ShowNotice("没有获取到用户，无法发送群消息", 1.5);
                Close();
                return;
            }

            this.users = users.result;
            selectUsers = new List<PhoneUser>();
            foreach (PhoneUser i in this.users)
            {
                // Only users with status 1 are preselected; for example, 4 of 6 with status 1
                // gives the partial-users label.
                if (i.status == 1)
                {
                    selectUsers.Add(i);
                }
            }

            // Sending is enabled only once users have arrived.
            SendMessage.IsEnabled = true;

            if (selectUsers.Count == this.users.Count)
            {
                AcceptUsers.Text = "套餐全部用户";
            }
            else
            {
                AcceptUsers.Text = "套餐部分用户";
            }
        }

        /// <summary>
        /// 选择文章
        /// </summary>
        private void Article_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            articleDlg = new ArticleSelect();
            articleDlg.ArticleSelected += OnArticleSelect;
            articleDlg.ShowDialog();
            // Cleared so that Window_Closed skips this dialog.
            articleDlg = null;
        }

        /// <summary>
        /// 选择文章的回调
        /// </summary>
        public void OnArticleSelect(object sender, ArticleEventArgs args)
        {
            if (args != null && args.article != null)
            {
                // Shows the title and the link on two lines; a null result leaves any earlier
                // choice in place.
                Article.Text = args.article.title + "\n" + args.article.url;
                article = args.article;
            }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 显示发送结果
        /// </summary>
        public void ShowResult(bool result, Exception ex, List<string> faildUsers)
        {
            loadRing.IsActive = false;
            // Three outcomes. Full success closes silently. Success with failures lists the failed
            // users separated by commas, e.g. "a,b", then closes. Anything else keeps the window
            // open and re-enables the buttons so the user can retry.
            if (result && faildUsers.Count == 0)
            {
                Close();
                return;
            }
            
            if (result && faildUsers.Count > 0)
            {
                string userString = "发送完成，有部分用户没有发送成功，";
                foreach(string i in faildUsers)
                {
                    userString += i;
                    if (i != faildUsers.Last())
                    {
                        userString += ",";
                    }
                }
                Controler.GetInstance().ShowNotice(userString, 1.5);
                Close();
                return;
            }
            Controler.GetInstance().ShowNotice("发送失败", 1.5);
            SendMessage.IsEnabled = true;
            BtnClose.IsEnabled = true;
        }
        
        /// <summary>
        /// Closes any picker dialog that is still open when this window goes away.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (userDlg != null && userDlg.IsLoaded)
            {
                userDlg.Close();
            }

            if (articleDlg != null && articleDlg.IsLoaded)
            {
                articleDlg.Close();
            }
        }
    }
}
