/*
 * A popup window shows a message and a button caption, and remembers a case item. On load it
 * resizes itself to fill the desktop work area. Confirming opens the case detail window for that
 * item through the Controler singleton, then hides the popup. Both buttons hide the window rather
 * than close it, so the same instance stays alive and can be filled again.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace WorkStation.UI.User
{
    /// <summary>
    /// 新病历弹出提示
    /// </summary>
    public partial class UserCaseNotice : Window
    {
        /// <summary>
        /// Set by ShowMessage and null until then; while it is null, confirming only hides the
        /// window.
        /// </summary>
        private UserCaseItem caseItem = null;

        public UserCaseNotice()
        {
            InitializeComponent();
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps the WPF window usable, whereas a closed window cannot be shown again.
            this.Hide();
        }

        /// <summary>
        /// 显示
        /// </summary>
        public void ShowMessage(string message, string button, UserCaseItem caseItem)
        {
            // Only fills the controls and stores the item; nothing here makes the window visible,
            // so the caller must show it separately.
            this.tbNotice.Text = message;
            this.BtnConfirm.Content = button;
            this.caseItem = caseItem;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Places the window at the top-left and sizes it to WorkArea, which excludes the
                // taskbar. Any exception is swallowed, leaving the window at its XAML size.
                this.Left = 0;
                this.Top = 0;
                var desktopWorkingArea = SystemParameters.WorkArea;
                this.Width = desktopWorkingArea.Width;
                this.Height = desktopWorkingArea.Height;
            }
            catch
            { }

        }

        /// <summary>
        /// 确认病历
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (caseItem != null)
            {
                // Passes the case and its confirmation callback on. The third argument is left
                // null.
                Controler.GetInstance().LoadCaseDetailWindow(caseItem.UserCase, caseItem.OnConfrimed, null);
            }
            // Runs whether or not an item was set.
            Hide();
        }
    }
}
