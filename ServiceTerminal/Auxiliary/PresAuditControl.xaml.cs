/*
 * Shows the server-configured prescription-audit page in an embedded browser, which is created on
 * the first load. When no address is configured, a centered notice is shown instead.
 */
using System.Windows;
using System.Windows.Controls;
using CefSharpControl;

namespace RALTEVEX.Domain.Auxiliary
{
    /// <summary>
    /// PresAuditControl.xaml 的交互逻辑
    /// 后台审方：在首页中打开服务端配置的处方审核网页(ServerConfig.recipe_check_url)
    /// </summary>
    public partial class PresAuditControl : UserControl
    {
        public PresAuditControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 只在第一次显示时创建网页
            if (WebArea.Children.Count > 0)
            {
                return;
            }
            // The null-conditional operator makes a missing ServerConfig count as an unconfigured
            // address.
            string url = systemDmn.Instance.ServerConfig?.recipe_check_url;
            if (string.IsNullOrEmpty(url))
            {
                // The notice is also a child, so later loads keep showing it instead of checking
                // the configuration again.
                WebArea.Children.Add(new TextBlock() { Text = "未配置处方审核地址", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
                return;
            }
            WebArea.Children.Add(new CefSharpBrowserControl(url));
        }
    }
}
