/*
 * Builds a borderless, fixed-size 300 by 100 window, centred on its owner, whose only content is
 * one centred line of text asking the user to wait for a signature.
 */
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.Tools
{
    /// <summary>
    /// 等待业务签名的提示窗口(电子处方签名期间显示)
    /// </summary>
    public class WaitForBusiSignWindow : Window
    {
        public WaitForBusiSignWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 300;
            Height = 100;
            Content = new TextBlock() { Text = "正在等待签名，请稍候...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
