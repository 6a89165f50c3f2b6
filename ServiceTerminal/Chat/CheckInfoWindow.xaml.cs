/*
 * Window that shows one check's report. It keeps the id from its constructor and, once loaded,
 * hands it to the embedded checkInfo control and has it load the page; the other handlers let the
 * user drag the window and keep the content sized to it.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// 检查详情窗体
    /// </summary>
    public partial class CheckInfoWindow : Window
    {
        private long checkId = -1;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="checkId"></param>
        public CheckInfoWindow(long checkId)
        {
            InitializeComponent();
            this.checkId = checkId;
        }
        // 加载
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SetCheckId must come first, because ShowCheckInfo builds its URL from the base and
            // id that this call stores.
            checkInfo.SetCheckId(checkId);
            checkInfo.ShowCheckInfo();
        }
        // 拖动窗体
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws unless the left button is down; the check and the empty
                    // catch keep that from escaping the handler.
                    this.DragMove();
                }
            }
            catch (Exception)
            {
            }
        }
        // 点击关闭按钮
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //大小变化时改变内容大小
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example an 800 by 600 window gives the content 798 by 570.
            checkInfo.Width = this.Width-2;
            checkInfo.Height = this.Height - 30;
        }
    }
}
