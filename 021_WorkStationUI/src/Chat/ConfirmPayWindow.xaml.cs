using System.Windows;
using System.Windows.Controls;
using Finger;
using WKService.Platform.DataAccess;
using BusinessModule;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Busi.Manager.MQClient;
using RALTEVEX.Busi.Manager.BusiInteractive;
using RALTEVEX.Busi.Manager.WKSInteractive;
using RALTEVEX.ExtDpd.SDK.ExtChannel;
using WKService.Platform.CommHelper;
using RALTEVEX.Busi.Manager.WKSData;
using Business.Windows;
using Find = Business.Windows.Find;
using TaskbarNotifier = Business.Windows.TaskbarNotifier;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// ConfirmPayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmPayWindow : System.Windows.Window
    {
        /// <summary>
        /// Window with an empty grid; construction only loads the XAML and attaches no handlers or
        /// data.
        /// </summary>
        public ConfirmPayWindow()
        {
            InitializeComponent();
        }
    }
}
