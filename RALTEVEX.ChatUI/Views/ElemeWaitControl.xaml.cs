using System.Windows.Controls;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// ElemeWaitControl.xaml 的交互逻辑
    /// 等待遮罩：提交处方等耗时操作期间盖住窗口，显示转圈和提示文字
    /// </summary>
    public partial class ElemeWaitControl : UserControl
    {
        public ElemeWaitControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置提示文字
        /// </summary>
        public void SetMessage(string message)
        {
            this.tbMessage.Text = message;
        }
    }
}
