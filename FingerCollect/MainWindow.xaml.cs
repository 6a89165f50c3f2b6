/*
 * Reads a pharmacist account from a text box and hands it, with one shared Business instance, to a
 * modal collection or verification dialog. Both buttons stop with a message when the account is
 * empty. Collection receives the account and selected finger index as arguments, while
 * verification puts the account on the Business before its dialog opens.
 */
using System.Windows;

namespace FingerCollect
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑: 管理员授权后打开, 为药师账号录入或验证指纹
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Both dialogs receive this one instance by reference, so they share its device and
        /// account state.
        /// </summary>
        private Business m_busi;

        public MainWindow()
        {
            InitializeComponent();
            // Business按app.config的FingerDevice选择指纹仪
            m_busi = new Business();
        }

        //录入指纹: 三次采集合成后上传图片和特征值
        private void CollectBtn_Click(object sender, RoutedEventArgs e)
        {
            string account = Account.Text.Trim();
            // Whitespace-only input trims to empty and is rejected too.
            if (account == "")
            {
                new Message("请输入药师账号").ShowDialog();
                return;
            }
            Fingercollection collection = new Fingercollection(ref m_busi, m_busi.FingerSdk, account, FingerNo.SelectedIndex);
            // Modal, so flag is read only after collection has ended.
            collection.ShowDialog();
            // 录入成功时采集窗口只是隐藏, flag为true
            if (collection.flag)
            {
                collection.Close();
                new Message(account + "指纹录入成功").ShowDialog();
            }
        }

        //验证指纹: 与该账号已保存的指纹比对
        private void VerifyBtn_Click(object sender, RoutedEventArgs e)
        {
            string account = Account.Text.Trim();
            if (account == "")
            {
                new Message("请输入药师账号").ShowDialog();
                return;
            }
            // Set before the dialog opens, because AuthConfirm receives only the Business and not
            // the account.
            m_busi.Account = account;
            AuthConfirm confirm = new AuthConfirm();
            confirm.SetBusiness(ref m_busi);
            confirm.ShowDialog();
        }
    }
}
