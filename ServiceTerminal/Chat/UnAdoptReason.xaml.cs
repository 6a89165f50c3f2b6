/*
 * Collects a reason typed into a text box. After the window closes, Flag is true and Reason holds
 * the trimmed text only if Confirm was clicked with non-blank input. Cancel and Close set Flag to
 * false.
 */
using System.Windows;
using System.Windows.Input;

namespace WorkStation.UI.Chat {
    /// <summary>
    /// UnAdoptReason.xaml 的交互逻辑
    /// </summary>
    public partial class UnAdoptReason : Window {

        private string reason = "";
        public string Reason { get { return reason; } set { reason = value; } }

        private bool flag = false;
        public bool Flag { get { return flag; } set { flag = value; } }


        public UnAdoptReason() {
            InitializeComponent();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            flag = false;
            this.Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e) {
            // Blank or whitespace-only text shows a notice and keeps the window open.
            if (string.IsNullOrEmpty(this.tbReason.Text.Trim())) {
                Controler.GetInstance().ShowNotice("请输入不通过理由", 1.5);
                return;
            }

            flag = true;
            reason = this.tbReason.Text.Trim();
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e) {
            flag = false;
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                // DragMove throws unless the left button is down, so it is checked first and any
                // exception is ignored.
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                    this.DragMove();
                }
            } catch { }
        }
    }
}
