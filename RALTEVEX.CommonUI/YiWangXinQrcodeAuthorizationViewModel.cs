/*
 * Drives a QR-code authorization flow for the account in DoctorDmn.Instance. A
 * "ShowYiWangXinQrcode" message triggers a fetch from APPMWebService. The reply either supplies a
 * Base64 image for QrcodeBase64String, marks the account as already authorized and broadcasts
 * "YiWangXinAuthorizationSuccess", or leaves an error message. Unless the account is authorized, a
 * modal window then opens on the UI thread while the caller waits for it to close. Two commands
 * rerun the same fetch on background tasks, one to refresh the code and one to check whether it
 * was scanned, and they report through ShowFlag. DoctorDmn.Instance.IsYiWangXinAuthorization is
 * shared state that every fetch resets.
 */
using System;
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Threading;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using RALTEVEX.Domain.WebService;
using BusinessModule.WebService;
using GalaSoft.MvvmLight.Threading;
using System.Threading.Tasks;
using RALTEVEX.Domain;
namespace RALTEVEX.CommonUI
{
    public class YiWangXinQrcodeAuthorizationViewModel : ViewModelBase
    {
        private string errorMessage;
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set { Set(() => this.ErrorMessage, ref this.errorMessage, value); }
        }

        private YiWangXinShowEnum showFlag;
        public YiWangXinShowEnum ShowFlag
        {
            get { return this.showFlag; }
            set { Set(() => this.ShowFlag, ref this.showFlag, value); }
        }

        private string qrcodeBase64String;
        public string QrcodeBase64String
        {
            get { return this.qrcodeBase64String; }
            set { Set(() => this.QrcodeBase64String, ref this.qrcodeBase64String, value); }
        }

        /// <summary>
        /// 医生账号
        /// </summary>
        public string Account
        {
            get { return DoctorDmn.Instance.account; }
        }

        /// <summary>
        /// Holds only the most recently opened window. ShowWindow closes it before opening a new
        /// one.
        /// </summary>
        private YiWangXinQrcodeAuthorizationWindow authorizationQrcodeWindow = null;

        public YiWangXinQrcodeAuthorizationViewModel()
        {
            // MvvmLight's Messenger invokes the handler on the sender's thread. That thread then
            // blocks in ShowWindow until the dialog closes.
            Messenger.Default.Register<object>(this, "ShowYiWangXinQrcode", this.ShowYiWangXinQrcode);

            GetQrcodeCommand = new RelayCommand(GetQrcode);
            VerifyAuthorizationCommand = new RelayCommand(VerifyAuthorization);
        }


        private void ShowYiWangXinQrcode(object obj)
        {
            // ShowFlag is set before the window opens, so the dialog starts out showing the fetch
            // result.
            bool rtv = GetQrcodeAndAuthorizationStatus();
            ShowFlag = rtv ? YiWangXinShowEnum.GetSuccess : YiWangXinShowEnum.GetFailed;

            if (DoctorDmn.Instance.IsYiWangXinAuthorization)
            {
                return;
            }
            this.ShowWindow();
        }

        /// <summary>
        /// A CountdownEvent with count 1 blocks the caller until the UI-thread delegate finishes,
        /// which means until ShowDialog returns. Signal sits in finally, so an exception still
        /// releases the wait. When called on the UI thread, CheckBeginInvokeOnUI runs the delegate
        /// inline, so the latch is already signalled when Wait is reached.
        /// </summary>
        private void ShowWindow()
        {
            CountdownEvent latch = new CountdownEvent(1);

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    PelveNo.Instance.WriteLog("YiWangXinQrcodeAuthorizationViewModel YiWangXinQrcodeAuthorizationWindow start to show", PelveNoTypeEnum.None);
                    if (null != this.authorizationQrcodeWindow)
                    {
                        this.authorizationQrcodeWindow.Close();
                    }
                    this.authorizationQrcodeWindow = new YiWangXinQrcodeAuthorizationWindow();
                    this.authorizationQrcodeWindow.ShowDialog();
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog(string.Format("YiWangXinQrcodeAuthorizationViewModel ShowYWXAuthorizationQrcode  exception.message={0}",
                            ex.Message), PelveNoTypeEnum.None);
                }
                finally
                {
                    latch.Signal();
                }
            });

            latch.Wait();
        }


        /// <summary>
        /// 获取授权二维码及授权状态
        /// </summary>
        /// <returns></returns>
        private bool GetQrcodeAndAuthorizationStatus()
        {
            try
            {
                // Every call starts out unauthorized. Only the matching-message branch below sets
                // the flag back to true.
                DoctorDmn.Instance.IsYiWangXinAuthorization = false;
                CaSelfSignPic data = null;
                int rtv = GetQrcodeInfo(ref data);
                // A nonzero return code or a null reply fails without setting a message here. The
                // fallback at the end supplies the generic text.
                if (rtv != 0 || data == null)
                {
                    PelveNo.Instance.WriteLog("YiWangXinQrcodeAuthorizationViewModel GetQrcodeAndAuthorizationStatus (rtv != 0 || data == null)", PelveNoTypeEnum.None);
                    return false;
                }
                // Status "0" counts as success even when data is empty. That case is only logged,
                // and QrcodeBase64String becomes empty.
                if (data.status == "0")
                {
                    if (string.IsNullOrEmpty(data.data))
                    {
                        PelveNo.Instance.WriteLog("YiWangXinQrcodeAuthorizationViewModel GetQrcodeAndAuthorizationStatus string.IsNullOrEmpty(data.data)", PelveNoTypeEnum.None);
                    }
                    QrcodeBase64String = data.data;
                    return true;
                }
                else if ("用户已存在自动签名授权，请退出后重新发起" == data.message)
                {
                    DoctorDmn.Instance.IsYiWangXinAuthorization = true;
                    Messenger.Default.Send<object>(null, "YiWangXinAuthorizationSuccess");
                    return true;
                }
                else
                {
                    if (string.IsNullOrEmpty(data.message))
                    {
                        PelveNo.Instance.WriteLog("YiWangXinQrcodeAuthorizationViewModel GetQrcodeAndAuthorizationStatus (data.status != 0&&string.IsNullOrEmpty(data.message))", PelveNoTypeEnum.None);
                    }
                    else
                    {
                        this.ErrorMessage = data.message;
                    } 
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("YiWangXinQrcodeAuthorizationViewModel GetQrcodeAndAuthorizationStatus exception.message={0}",
                    ex.Message), PelveNoTypeEnum.None);
            }
            // Reached on every failure. ErrorMessage is never cleared in this class, so text from
            // an earlier call is kept and the generic text appears only if it was still empty.
            if (string.IsNullOrEmpty(this.ErrorMessage))
            {
                this.ErrorMessage = "网络传输失败请重试";
            }
            return false;
        }

        /// <summary>
        /// The caller treats a return code of 0 as success. The reply arrives through the ref
        /// parameter.
        /// </summary>
        private int GetQrcodeInfo(ref CaSelfSignPic data)
        {
            GetCaSelfSignPicParam para = new GetCaSelfSignPicParam();
            para.account = DoctorDmn.Instance.account;
            return APPMWebService.GetInstance().GetCaSelfSignPic(para, ref data);
        }


        #region 命令
        /// <summary>
        /// 重新获取授权二维码
        /// </summary>
        private void GetQrcode()
        {
            // ShowFlag is set to None while the fetch runs on a thread-pool task, and the task
            // then replaces it with the result. The change notifications are raised off the UI
            // thread.
            this.ShowFlag = YiWangXinShowEnum.None;
            Task.Factory.StartNew(() =>
            {
                this.ShowFlag = GetQrcodeAndAuthorizationStatus() ? YiWangXinShowEnum.GetSuccess : YiWangXinShowEnum.GetFailed;
            });
        }

        /// <summary>
        /// 验证是否已扫码
        /// </summary>
        private void VerifyAuthorization()
        {
            // If the fetch authorizes the account, ShowFlag stays at Authenticating, because
            // success is signalled by the message the fetch sends. Otherwise it becomes
            // Unauthorized. A status "0" reply also replaces the QR code.
            this.ShowFlag = YiWangXinShowEnum.Authenticating;
            Task.Factory.StartNew(() =>
            {
                GetQrcodeAndAuthorizationStatus();
                if (!DoctorDmn.Instance.IsYiWangXinAuthorization)
                {
                    this.ShowFlag = YiWangXinShowEnum.Unauthorized;
                }
            });
        }

        public RelayCommand GetQrcodeCommand { get; private set; }

        public RelayCommand VerifyAuthorizationCommand { get; private set; }

        #endregion
    }
}
