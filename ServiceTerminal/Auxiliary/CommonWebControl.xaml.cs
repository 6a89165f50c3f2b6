/*
 * Hosts one embedded browser page, whose address is set through WebUrl.
 */
using System.Windows.Controls;
using CefSharpControl;

namespace RALTEVEX.Domain.Auxiliary
{
    /// <summary>
    /// CommonWebControl.xaml 的交互逻辑
    /// 首页中显示一个网页(如临床路径指南)，设置WebUrl时打开
    /// </summary>
    public partial class CommonWebControl : UserControl
    {
        private string webUrl;

        public string WebUrl
        {
            get { return webUrl; }
            set
            {
                webUrl = value;
                // Every assignment discards the previous browser first. Setting the same URL again
                // therefore builds a fresh browser, and null or empty leaves the area blank.
                WebArea.Children.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    WebArea.Children.Add(new CefSharpBrowserControl(value));
                }
            }
        }

        public CommonWebControl()
        {
            InitializeComponent();
        }
    }
}
