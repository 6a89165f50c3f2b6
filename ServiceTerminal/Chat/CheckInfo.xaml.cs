/*
 * Hosts an embedded CefSharp browser that shows either a check report page or any given URL.
 * SetCheckId must run before ShowCheckInfo, because it supplies both the base address read from
 * NetConfig.xml and the id. Each show call builds a new browser, replaces the control's Content
 * with it and sizes it to the control's current actual size.
 */
using CefSharpControl;
using Common.Tools;
using System.Web;
using System.Windows.Controls;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// 检查详情
    /// </summary>
    public partial class CheckInfo : UserControl
    {
        CefSharpBrowserControl browser;
        private string sUrlBase = "";
        private long checkId = -1;

        public CheckInfo()
        {
            InitializeComponent();
        }
        public void SetCheckId(long checkId)
        {
            try
            {
                // If reading the config throws, the empty catch leaves sUrlBase as it was (empty
                // on first use) and checkId is not updated either.
                sUrlBase = ConfigHelper.GetXmlConfig("NetConfig.xml", "DrugDetailUrl");
                this.checkId = checkId;
            }
            catch
            {
            }
        }
        public void ShowCheckInfo()
        {
            try
            {
                // With base B and id 42 this opens B + "pcreportInfo.jsp?id=42"; without a prior
                // SetCheckId the address is just the page name with id -1.
                browser = new CefSharpBrowserControl(sUrlBase + "pcreportInfo.jsp?id="+checkId.ToString());

                this.Content = browser;
                browser.Height = this.ActualHeight;
                browser.Width = this.ActualWidth;


            }
            catch
            {
            }
        }
        public void ShowUrl(string url)
        {
            try
            {
                browser = new CefSharpBrowserControl(url);

                this.Content = browser;
                browser.Height = this.ActualHeight;
                browser.Width = this.ActualWidth;
            }
            catch
            {
            }
        }
    }
}
