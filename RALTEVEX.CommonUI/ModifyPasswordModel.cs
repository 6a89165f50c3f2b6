/*
 * View model for a password-change form. It holds the account, the old password and two
 * new-password entries as bindable properties. When confirmCommand runs, it checks these in a
 * fixed order, hashes both passwords with MD5 and sends them under the command name
 * "WebUpdatePassword" through BusinessWrapper.AsyncExecute. CanLogin goes false once the request
 * is dispatched and returns to true only if the request fails. On success the account is broadcast
 * on the default Messenger. Load clears every field, so it belongs at the start of each use of the
 * one shared instance.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using RALTEVEX.CommonUI;

namespace RALTEVEX.CommonUI
{
    public class ModifyPasswordModel : ViewModelBase
    {
        private string oldPassword;
        private string newPassword1;
        private string newPassword2;
        private string account;

        private string errorTips = "";
        /// <summary>
        /// CanLogin works as a busy flag: it is false from dispatch until a failed reply, and a
        /// successful reply leaves it false.
        /// </summary>
        private bool canLogin = true;

        public ModifyPasswordModel()
        {
            // Both commands are built without a CanExecute predicate, so confirmCommand can run
            // whatever CanLogin says.
            this.confirmCommand = new GalaSoft.MvvmLight.Command.RelayCommand(new Action(ModifyPasswordMethod));
            this.LoadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(new Action(this.Load));
        }

        public string OldPassword
        {
            get
            {
                return this.oldPassword;
            }
            set
            {
                Set<string>("OldPassword", ref this.oldPassword, value);
            }
        }
        public string NewPassword1
        {
            get
            {
                return this.newPassword1;
            }
            set
            {
                Set<string>("NewPassword1", ref this.newPassword1, value);
            }
        }
        public string NewPassword2
        {
            get
            {
                return this.newPassword2;
            }
            set
            {
                Set<string>("NewPassword2", ref this.newPassword2, value);
            }
        }
        public string Account
        {
            get
            {
                return this.account;
            }
            set
            {
                Set<string>("Account", ref this.account, value);
            }
        }
        public string ErrorTips
        {
            get
            {
                return this.errorTips;
            }
            set
            {
                Set<string>("ErrorTips", ref this.errorTips, value);
            }
        }
        public bool CanLogin
        {
            get
            {
                return this.canLogin;
            }
            set
            {
                Set<bool>("CanLogin", ref this.canLogin, value);
            }
        }

        #region 命令
        public RelayCommand confirmCommand { get; private set; }
        public RelayCommand LoadCommand { get; private set; }
        #endregion

        /// <summary>
        /// Resets the form to a fresh state. Set raises PropertyChanged only for values that
        /// actually change.
        /// </summary>
        public void Load()
        {
            this.OldPassword = null;
            this.Account = null;
            this.NewPassword1 = null;
            this.NewPassword2 = null;
            this.ErrorTips = null;
            this.CanLogin = true;
        }

        /// <summary>
        /// Each check returns at the first failure, so only one message shows at a time. For
        /// example, with an empty account and an empty old password, only the account message
        /// appears.
        /// </summary>
        private void ModifyPasswordMethod()
        {

            //账号不能为空
            if (string.IsNullOrEmpty(account))
            {
                ErrorTips = "用户名不能为空";
                return;
            }
            //旧密码不能为空
            if (string.IsNullOrEmpty(oldPassword))
            {
                ErrorTips = "旧密码不能为空";
                return;
            }
            //新密码不能为空
            if (string.IsNullOrEmpty(newPassword1))
            {
                ErrorTips = "新密码不能为空";
                return;
            }
            //新密码需要输入确认
            if (string.IsNullOrEmpty(newPassword2))
            {
                ErrorTips = "新密码需要再输入一次进行确认";
                return;
            }
            //两次输入的新密码不一致
            if (!string.Equals(newPassword1, newPassword2))
            {
                ErrorTips = "两次输入的新密码不一致";
                return;
            }

            //对密码加密
            string encryOldPass = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(oldPassword, "MD5").ToLower();
            //对密码加密
            string encryNewPass = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword1, "MD5").ToLower();

            //组织指令器
            RALTEVEX.Domain.Command.SimpleRequest request = new RALTEVEX.Domain.Command.SimpleRequest();
            // These keys are the parameter names the "WebUpdatePassword" request carries.
            request.paras.Add("account", account);//用户账号
            request.paras.Add("oldPass", encryOldPass);
            request.paras.Add("newPass", encryNewPass);

            //发送指令
            BusinessWrapper.AsyncExecute("WebUpdatePassword", request, ShowResult);

            // Set only after the request has been handed off. ShowResult's failure branch is the
            // one path that sets it back to true.
            this.CanLogin = false;
        }
        /// <summary>
        /// Callback given to AsyncExecute. It branches only on res and does not read rsp. On
        /// success it sends the account string with token "Login_ModifyPasswordmMsg" to any
        /// registered listener. On failure it shows error.Message and sets CanLogin back to true.
        /// </summary>
        public void ShowResult(RALTEVEX.Domain.Command.ICommandRespone rsp, bool res, Exception error)
        {
            if (res)
            {
                Messenger.Default.Send<string>(this.account, "Login_ModifyPasswordmMsg");
            }
            else
            {
                //错误信息
                ErrorTips = error.Message;
                this.CanLogin = true;
            }
        }
    }
}
