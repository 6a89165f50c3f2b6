/*
 * Dialog that shows a customer evaluation with an editable reply and reports back through Flag and
 * Reply. ShowReply fills the fields before display. Confirming a non-blank reply stores its
 * trimmed text, sets Flag to true and closes. Every other way of closing leaves Flag false and
 * Reply unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// ReplyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReplyWindow : Window
    {
        /// <summary>
        /// Only BtnConfirm_Click sets this to true, so callers can read it after the window closes
        /// to know whether a new reply was given.
        /// </summary>
        private bool flag = false;
        public bool Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        private string reply = "";
        public string Reply
        {
            get { return reply; }
            set { reply = value; }
        }
        public ReplyWindow()
        {
            InitializeComponent();
        }

        //显示回复
        public void ShowReply(string evaluation, string reply)
        {
            this.Evaluation.Text = "客户评价：" + evaluation;
            this.ReplyInput.Text = reply;

            //如果原先有回复，隐藏确认按钮
            if (reply != null && reply.Trim().Length > 0)
            {
                this.BtnConfirm.Visibility = Visibility.Hidden;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so right or middle clicks are
            // filtered out.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty: a notice is shown and the window stays open.
            if (this.ReplyInput.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入回复内容", 1.5);
                return;
            }
            this.reply = this.ReplyInput.Text.Trim();
            this.flag = true;
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
