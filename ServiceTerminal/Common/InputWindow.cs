/*
 * Text prompt: the caller passes a title and a maximum length, shows the window, then reads Flag
 * and InputString after it closes. Flag becomes true only through the confirm button; closing any
 * other way leaves it false and InputString empty.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows;

namespace WorkStation.UI.Common
{
    /// <Content>文本输入窗口</Content>
    public partial class InputWindow : Window
    {
        //插入成功
        private bool flag = false;

        private int maxLen = 1;
        private string inputString = "";
        private string title = "";

        public InputWindow(string title, int maxLen)
        {
            InitializeComponent();
            // Title and length are only stored here and applied in Window_Loaded to the element
            // named Title and to ReplyInput.
            this.title = title;
            this.maxLen = maxLen;
        }

        /// <summary>
        /// 插入成功返回true,否则返回false
        /// </summary>
        public bool Flag
        {
            get { return this.flag; }
            set { this.flag = value; }
        }

        /// <summary>
        /// 输入内容
        /// </summary>
        public string InputString
        {
            get { return this.inputString; }
            set { this.inputString = value; }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title.Content = title;
            ReplyInput.MaxLength = maxLen;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Surrounding whitespace is trimmed, so an all-space entry yields an empty string with
            // Flag still set to true.
            this.InputString = this.ReplyInput.Text.Trim();
            this.flag = true;
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
