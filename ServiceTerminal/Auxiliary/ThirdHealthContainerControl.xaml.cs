/*
 * A container that shows a telephone bar above third-party pages only during telephone
 * consultations. When the bar is first needed, it creates an InfoBirdHost and routes its login and
 * incoming-call callbacks to a status text. It then places the host in teleHost and logs in with
 * the customer-service account. Refresh runs on every Load and can be called again when the
 * consultation mode changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Tools;
using WorkStation.UI.CyvaRiaHealth;

namespace RALTEVEX.Domain.Auxiliary
{
    /// <summary>
    /// ThirdHealthContainerControl.xaml 的交互逻辑
    /// 第三方问诊/审方页面(SelnoTo中)的容器；客服电话咨询时(BusinessDmn.IsTelConsult)顶部显示TeleHeight高的电话条
    /// </summary>
    public partial class ThirdHealthContainerControl : UserControl
    {
        /// <summary>
        /// 电话条高度，第三方页面高度需减去它
        /// </summary>
        public double TeleHeight { get { return 51; } }

        private InfoBirdHost infoBird;

        public ThirdHealthContainerControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// 按当前是否电话咨询显示或隐藏电话条，第一次显示时登录坐席
        /// </summary>
        public void Refresh()
        {
            if (!BusinessDmn.Instance.IsTelConsult())
            {
                // A zero-height row hides the bar without removing the host, so it can reappear
                // later.
                rdTele.Height = new GridLength(0);
                return;
            }
            rdTele.Height = new GridLength(TeleHeight);
            // The host is created at most once per control, and not at all when
            // InfoBirdHost.IsOcxRegistered returns false.
            if (infoBird != null || !InfoBirdHost.IsOcxRegistered())
            {
                return;
            }
            try
            {
                infoBird = new InfoBirdHost();
                // The callbacks update the TextBlock through Dispatcher.BeginInvoke, so it is only
                // changed on the UI thread.
                infoBird.loginSuccess = (code) => Dispatcher.BeginInvoke((Action)(() => tbTeleStatus.Text = "坐席已登录"));
                infoBird.loginFaild = (msg) => Dispatcher.BeginInvoke((Action)(() => tbTeleStatus.Text = "坐席登录失败：" + msg));
                infoBird.callDelivered = (caller, called) => Dispatcher.BeginInvoke((Action)(() => tbTeleStatus.Text = "来电：" + caller));
                teleHost.Child = infoBird;
                infoBird.Init();
                infoBird.Login(systemDmn.Instance.KFLoginInfo.account, systemDmn.Instance.KFLoginInfo.password);
            }
            catch (Exception ex)
            {
                // Failures are only logged. If the host was already created, infoBird stays set,
                // so later Refresh calls do not retry.
                UILog.GetLog().WriteLog("ThirdHealthContainerControl 电话坐席初始化失败：" + ex.ToString());
            }
        }

        private void BtnOffHook_Click(object sender, RoutedEventArgs e)
        {
            // The hook buttons do nothing until the host exists.
            infoBird?.OffHook();
        }

        private void BtnOnHook_Click(object sender, RoutedEventArgs e)
        {
            infoBird?.OnHook();
        }
    }
}
