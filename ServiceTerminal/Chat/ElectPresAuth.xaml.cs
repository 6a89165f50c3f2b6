/*
 * Panel for auditing one electronic prescription. The constructor shows the prescription link and
 * takes the audit id from its end, clicking the link opens it, and the adopt and reject actions
 * send the audit result through the Business singleton with that id. Confirmed hides the operation
 * area.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// 电子处方审核
    /// </summary>
    public partial class ElectPresAuth : UserControl
    {
        private long auditId = -1;
        private string presUrl = "";
        private Business business = Business.GetInstance();

        public ElectPresAuth(string presUrl)
        {
            InitializeComponent();
            this.presUrl = presUrl;
            PresUrl.Text = presUrl;
            try
            {
                // 审核ID取链接最后一个等号之后的内容
                int index = presUrl.LastIndexOf('=');
                string idText = presUrl.Substring(index + 1, presUrl.Length - index - 1);
                auditId = Convert.ToInt64(idText);
            }
            catch
            {
            }
        }
        /// <summary>
        /// 已确认，隐藏操作区
        /// </summary>
        public void Confirmed()
        {
            OperatePanel.Visibility = Visibility.Collapsed;
        }
        // 打开处方链接
        private void PresUrl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Uri uri;
                // Only absolute http or https addresses reach Process.Start, which opens them with
                // the system's default handler; anything else is ignored.
                if (Uri.TryCreate(presUrl, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(uri.AbsoluteUri);
                }
            }
            catch
            {
            }
        }
        // 采纳
        private void Adopt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Status 1 marks the prescription adopted and carries an empty reason; status 2 is
            // used below with the reason the user typed.
            business.AuthElectPres(auditId, business.GetBusinessId().ToString(), 1, "");
        }
        // 不采纳
        private void UnAdopt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            bool confirmed = false;
            string reason = "";
            // The dialog reports back through the ref arguments; nothing is sent unless the user
            // confirmed.
            Controler.GetInstance().ShowUnadoptReason(ref confirmed, ref reason, this);
            if (confirmed)
            {
                business.AuthElectPres(auditId, business.GetBusinessId().ToString(), 2, reason);
            }
        }
    }
}
