/*
 * Loads and lists the case records of one patient, identified by a string id, and shows a notice
 * that depends on their review state. Three ids are kept: currentFtId is the patient whose answer
 * was last applied, tempFtId is the patient now wanted, and sentFtId is the patient whose request
 * is in flight. SetFtId and UserControl_Loaded set tempFtId and call SendRequest. ShowCase, the
 * callback, accepts the answer only if it matches tempFtId; otherwise it requests tempFtId again.
 * Reset clears the list and both the current and wanted ids.
 */
namespace WorkStation.UI.User
{
    using BusinessModule.WebService;
    using global::Common.Tools;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class UserCaseControl : UserControl, IComponentConnector
    {
        /// <summary>
        /// Set only in ShowCase, so it changes only when an answer has arrived for the patient
        /// wanted at that time.
        /// </summary>
        private string currentFtId = "";

        /// <summary>
        /// Empty when no request is waiting; cleared again once a matching answer has been applied.
        /// </summary>
        private string tempFtId = "";

        /// <summary>
        /// The patient of the request in flight, "" when none. A second request is refused while
        /// one is in flight, so the next answer belongs to this patient.
        /// </summary>
        private string sentFtId = "";

        internal StackPanel ListArea;

        private bool _contentLoaded;

        public UserCaseControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This reloads the patient whose records are not on screen, for example after a failed
            // request, which clears the list but still sets currentFtId.
            if (!string.IsNullOrEmpty(this.currentFtId))
            {
                if (this.ListArea.Children.Count == 0)
                {
                    this.tempFtId = this.currentFtId;
                    this.SendRequest();
                }
            }
        }

        public void SetFtId(string ftId)
        {
            // Asking for the patient already shown does nothing. Asking for anyone else overwrites
            // tempFtId, so only the latest id is kept.
            if (this.currentFtId != ftId)
            {
                try
                {
                    this.tempFtId = ftId;
                    this.SendRequest();
                }
                catch
                {

                }
            }           
        }

        private void SendRequest()
        {
            // sentFtId is set only when the call returns 0. For example, after SetFtId("A") is
            // sent, SetFtId("B") is refused and sentFtId stays "A"; when A's answer arrives,
            // ShowCase sees "A" differ from "B" and sends B's request instead.
            if (BusinessModule.Business.GetInstance().GetPcUserCaseInfo(this.tempFtId, this) == 0)
            {
                this.sentFtId = this.tempFtId;
            }
        }

        public void Reset()
        {
            // Dispatcher.Invoke runs the clearing on the UI thread, so Reset can be called from
            // another thread. sentFtId is left as it is, so a late answer then differs from the
            // empty tempFtId and is dropped without a new request.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.ListArea.Children.Clear();
                this.currentFtId = "";
                this.tempFtId = "";
                
            }));
        }

        public void ShowCase(bool result, Exception error, List<UserCaseVo> userCases)
        {
            try
            {
                // The pending id becomes current even when the request failed, so SetFtId with the
                // same id will not retry.
                // An answer for another patient than the one now wanted is not shown; the wanted
                // one is asked for instead.
                string answeredFtId = this.sentFtId;
                this.sentFtId = "";
                if (answeredFtId != this.tempFtId)
                {
                    if (answeredFtId.Length > 0 && this.tempFtId.Length > 0)
                    {
                        this.SendRequest();
                    }
                    return;
                }
                // From here on, the answer is applied: the list is rebuilt from scratch for this
                // patient.
                this.currentFtId = answeredFtId;
                this.tempFtId = "";
                this.ListArea.Children.Clear();

                if (!result)
                {
                    // A null error gives a null message to ShowError.
                    Controler.GetInstance().ShowError(error == null ? null : error.Message, 1.5);
                    return;
                }

                if (null == userCases || userCases.Count == 0)
                {
                    Controler.GetInstance().ShowUserCaseNotice("该患者还未上传病历证明，请提醒患者上传病历证明。", null, "确定");
                    return;
                }
                int acceptedCount = 0;
                int uncheckedCount = 0;
                int deniedCount = 0;
                UserCaseItem uncheckedItem = null;

                foreach (UserCaseVo item in userCases)
                {
                    UserCaseItem userCaseItem = new UserCaseItem(item);
                    userCaseItem.Margin = new Thickness(0.0, 0.0, 0.0, 1.0);
                    this.ListArea.Children.Add(userCaseItem);

                    // Status 0 is unreviewed, 1 accepted and 2 denied; any other value is listed
                    // but counted nowhere. The first unreviewed item is kept so the review notice
                    // can refer to it.
                    if (item.status == 0)
                    {
                        if (null == uncheckedItem)
                        {
                            uncheckedItem = userCaseItem;
                        }
                        uncheckedCount++;
                    }
                    else if (item.status == 1) //已通过
                    {
                        acceptedCount++;
                    }
                    else  if (item.status == 2) //已拒绝
                    {
                        deniedCount++;
                    }
                }
                // The review notice appears only when something is unreviewed and nothing is
                // accepted. For example, statuses 2 and 0 give the review notice with the status-0
                // item; statuses 1 and 0 give no notice.
                if (uncheckedCount > 0 && acceptedCount == 0)
                {
                    Controler.GetInstance().ShowUserCaseNotice("该患者上传的病历证明还未审核，请医生完成病历证明审核，并确认病历证明有效后进行服务。", uncheckedItem, "立即审核");
                }
                else if (deniedCount > 0 && acceptedCount == 0 && uncheckedCount == 0)
                {
                    Controler.GetInstance().ShowUserCaseNotice("该患者上传的病历证明无效，请提醒用户重新上传病历证明", null, "确定");
                }

            }
            catch (Exception ex)
            {
                // Any exception while building the list is written to the UI log; the items added
                // before it stay on screen.
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/ServiceTerminal;component/ui/user/usercasecontrol.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((UserCaseControl)target).Loaded += new RoutedEventHandler(this.UserControl_Loaded);
                    return;
                case 2:
                    this.ListArea = (StackPanel)target;
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
