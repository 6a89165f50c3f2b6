/*
 * Shows a service notice page in an embedded CefSharp browser and records the user's answer. The
 * page address comes from DoctorDmn.Instance.serviceNoticeUrl when the window loads. Accept sets
 * Flag to true, while Refuse and the close button set it to false, and each of them closes the
 * window. Flag starts false, so the caller can read it after closing to learn whether the notice
 * was accepted.
 */
namespace WorkStation.UI.Main
{
    using RALTEVEX.Domain;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ServiceNoticeWindow : Window
    {
        private CefSharpControl.CefSharpBrowserControl browser;
        private bool flag;

        public bool Flag
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }

        public ServiceNoticeWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Accept is the only handler that sets the flag to true.
        /// </summary>
        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            this.flag = true;
            base.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.flag = false;
            base.Close();
        }

        private void Refuse_Click(object sender, RoutedEventArgs e)
        {
            this.flag = false;
            base.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check means the browser is created and added only once, even if Loaded
            // fires again.
            if (this.browser == null)
            {
                this.browser = new CefSharpControl.CefSharpBrowserControl(DoctorDmn.Instance.serviceNoticeUrl);
                this.Html.Children.Add(this.browser);
                // The browser is sized once to the Html panel's rendered size at load time. That
                // size is not updated later.
                this.browser.Width = this.Html.ActualWidth;
                this.browser.Height = this.Html.ActualHeight;
            }
        }
    }
}
