/*
 * A status window for video-room operations, driven by ShowRtcStatus. Hiding rather than closing
 * keeps the same instance usable for the next operation.
 */
using System.Windows;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// WaitRtcOperateWindow.xaml 的交互逻辑
    /// 视频房间操作等待提示：0 正在处理，1 完成后隐藏，其他值为失败码，可手动关闭
    /// </summary>
    public partial class WaitRtcOperateWindow : Window
    {
        public WaitRtcOperateWindow()
        {
            InitializeComponent();
        }

        public void ShowRtcStatus(int rtcStatus)
        {
            switch (rtcStatus)
            {
                case 0:
                    tbMessage.Text = "正在处理视频房间，请稍候...";
                    // While processing, the close button is hidden, so the user cannot dismiss the
                    // window.
                    BtnClose.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    this.Hide();
                    break;
                default:
                    // The code is shown in the message; for example, status 5 appears in
                    // parentheses as (5).
                    tbMessage.Text = string.Format("视频房间操作失败({0})", rtcStatus);
                    BtnClose.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
    }
}
