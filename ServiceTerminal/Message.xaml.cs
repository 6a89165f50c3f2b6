/*
 * A prompt window whose buttons record the user's choice in Flag and Sign and then close it. The
 * constructor sets the title and button texts from the MessageType and decides which extra buttons
 * are shown. OK gives Flag true and Sign 1, the second button gives Flag true and Sign 2, and
 * cancel or the close button give Flag false and Sign 0. The caller reads these values once the
 * window has closed.
 */
using System.Windows;
using System.Windows.Input;

namespace WorkStation.UI
{
    /// <summary>
    /// Message.xaml 的交互逻辑
    /// 通用提示框：提示/确认(Flag)、退出选择(Sign 1关闭当前页面 2退出程序 0取消)、暂离、收款确认
    /// </summary>
    public partial class Message : Window
    {
        private bool flag = false;
        /// <summary>
        /// 点击确定为true，取消或关闭为false
        /// </summary>
        public bool Flag { get { return flag; } set { flag = value; } }

        /// <summary>
        /// 退出选择的结果
        /// </summary>
        public int Sign { get; set; }

        private MessageType type;

        /// <summary>
        /// showCancel为true时显示取消按钮(选择框)
        /// </summary>
        public Message(string message, MessageType type, bool showCancel)
        {
            InitializeComponent();
            this.type = type;
            Msg.Text = message;
            // Types not listed here keep the title and button texts from the XAML.
            switch (type)
            {
                case MessageType.Warning:
                    Title.Content = "警告";
                    break;
                case MessageType.Error:
                    Title.Content = "错误";
                    break;
                case MessageType.exit:
                    // 退出时可选择关闭当前页面或退出程序
                    BtnOk.Content = "关闭页面";
                    BtnOther.Visibility = Visibility.Visible;
                    // The exit case shows cancel whatever the caller passed, so the user can back
                    // out of both close choices.
                    showCancel = true;
                    break;
                case MessageType.Leave:
                    Title.Content = "暂离";
                    BtnOk.Content = "继续服务";
                    break;
                case MessageType.ConfirmPay:
                    Title.Content = "收款提示";
                    BtnOk.Content = "确认收款";
                    break;
            }
            if (showCancel)
            {
                BtnCancel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sign 1 is shared by every type; for exit it means close the current page, while a plain
        /// confirmation reads only Flag.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            flag = true;
            Sign = 1;
            this.Close();
        }

        private void BtnOther_Click(object sender, RoutedEventArgs e)
        {
            flag = true;
            Sign = 2;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            flag = false;
            Sign = 0;
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            flag = false;
            Sign = 0;
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, hence the state check. Any other
                // exception is swallowed, so a failed drag leaves the window where it is.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch { }
        }
    }
}
