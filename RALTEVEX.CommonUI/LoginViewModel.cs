/*
 * Drives a WPF login screen that signs a user in by password, fingerprint, face, or face followed
 * by fingerprint, and keeps the bound tip texts and mode flags in step. CurrentMode picks the
 * active method. Its setter stops whatever face or finger capture the old mode used and sets the
 * single matching Is*Login flag; turning on IsFingerLogin starts a finger capture. Before a method
 * proceeds, the account's permitted login type is fetched with WebGetDoctorLoginType and cached in
 * accLoginType, and a mismatch switches the mode instead of logging in. Face results arrive
 * through FTFaceImp.faceOprateResult, finger captures run on a background thread, and login
 * attempts finish in ShowLoginResult, with progress told to views through MvvmLight Messenger
 * tokens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Busi.Manager;
using System.Security.Cryptography.X509Certificates;
using System.Web.Security;
using RALTEVEX.Log;
using RALTEVEX.ExtDpd.SDK;
using System.Security.Cryptography;
using Common.Tools;
using Finger;
using Microsoft.Win32;
using RALTEVEX.Tools;


namespace RALTEVEX.CommonUI
{
    /// <summary>
    /// Its state is written from the UI dispatcher, from the face result event and from the finger
    /// capture thread, and several handlers marshal back with DispatcherHelper before touching mode
    /// state.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private string wsVersion;
        private string account;
        private string password;
        private bool canLogin;
        /// <summary>
        /// Besides errors, ErrorTips also carries progress texts such as the initializing and
        /// logging-in messages.
        /// </summary>
        private string errorTips = "";
        public string WSVersion { get => wsVersion; set => Set(ref wsVersion, value); }   
        public string Account { get => account; set => Set(ref account, value); }
        public string Password { get => password; set => Set(ref password, value); }
        public bool CanLogin { get => canLogin; set => Set(ref canLogin, value); }

        public string ErrorTips { get => errorTips; set => Set(ref errorTips, value); }

        private string faceErrorTips = "";
        public string FaceErrorTips { get => faceErrorTips; set => Set(ref faceErrorTips, value); }

        private int fingerCheckResult;//值范围：0没有验证 1验证通过 2验证失败
        public int FingerCheckResult { get => fingerCheckResult; set => Set(ref fingerCheckResult, value); }

        private bool initResult;
        public bool InitResult { get => initResult; set => Set(ref initResult, value); }

        private string fingerErrorTips = "";
        public string FingerErrorTips { get => fingerErrorTips; set => Set(ref fingerErrorTips, value); }

        /// <summary>
        /// Starts true so password mode is shown before CurrentMode is ever assigned.
        /// </summary>
        private bool isPwdLogin = true;
        public bool IsPwdLogin { get => isPwdLogin; set => Set(ref isPwdLogin, value); }

        private bool isFingerLogin = false;
        /// <summary>
        /// The setter ignores whether Set reported a change, so assigning true runs
        /// ChangeFingerLogin even when the flag was already true; assigning false only notifies.
        /// </summary>
        public bool IsFingerLogin
        {
            get => isFingerLogin;
            set
            {
                Set(ref isFingerLogin, value);
                if (value)
                {
                    // CheckBeginInvokeOnUI runs the action at once when already on the UI thread
                    // and otherwise queues it, so an assignment from another thread still starts
                    // capture on the dispatcher.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ChangeFingerLogin();
                    });
                }
            }
        }
        private bool isFaceLogin = false;
        public bool IsFaceLogin { get => isFaceLogin; set => Set(ref isFaceLogin, value); }

        private bool isFaceFingerLogin = false;
        public bool IsFaceFingerLogin { get => isFaceFingerLogin; set => Set(ref isFaceFingerLogin, value); }

        private bool isInitSuccess;
        public bool IsInitSuccess { get => isInitSuccess; set => Set(ref isInitSuccess, value); }

        /// <summary>
        /// The initializer takes the last login type saved in statusdata, or 0 when there is none.
        /// Because it bypasses the setter, the Is*Login flags keep their field defaults until
        /// CurrentMode is first assigned.
        /// </summary>
        private int currentMode = (BusinessModule.Business.GetInstance().statusdata == null) ? 0 : BusinessModule.Business.GetInstance().statusdata.lastLoginType;
        public int CurrentMode
        {
            get => currentMode;
            //0密码1指纹2人脸+账号密码3人脸+账号+指纹
            set
            {
                // Only the first matching branch runs. Example: 2 to 3 matches the first branch
                // and stops only the face compare; 3 to 1 matches the second and stops both; 0 to
                // 1 stops any finger read left running before the new one starts. Reassigning the
                // same value matches no branch, yet the rest of the setter still runs, and for 1
                // that restarts the finger check.
                if (currentMode == 2 && value != 2)
                {
                    StopFaceCompare();
                }
                else if (currentMode == 3 && value != 3)
                {
                    StopFaceCompare();
                    StopFingerCompare();
                }
                else if (currentMode == 1 && value != 1)
                {
                    StopFingerCompare();
                }
                else if (currentMode != 1 && value == 1)
                {
                    StopFingerCompare();
                }
                else if (currentMode != 3 && value == 3)
                {
                    StopFingerCompare();
                }

                Set(ref currentMode, value);

                FaceErrorTips = "";
                // ErrorTips is cleared only after Init succeeded, so an initialization failure
                // message stays visible while the user switches modes.
                if (InitResult)
                {
                    ErrorTips = "";
                }
                FingerErrorTips = "";

                // All four flags are cleared before the matching one is set, so a value outside 0
                // to 3 leaves every flag false. Setting IsFingerLogin here also starts
                // ChangeFingerLogin.
                IsPwdLogin = false;
                IsFingerLogin = false;
                IsFaceLogin = false;
                IsFaceFingerLogin = false;
                if (value == 0)
                {
                    IsPwdLogin = true;
                }
                else if (value == 1)
                {
                    IsFingerLogin = true;
                }
                else if (value == 2)
                {
                    IsFaceLogin = true;
                }
                else if (value == 3)
                {
                    IsFaceFingerLogin = true;
                }
            }
        }
        #region Command
        #region 
        public RelayCommand LoginCommand { get; private set; }
        public RelayCommand LoginCloseCommand { get; private set; }
        public RelayCommand LoadCommand { get; private set; }
        public RelayCommand UnLoadCommand { get; private set; }
        
        public RelayCommand ChangeFingerLoginCommand { get; private set; }
        public RelayCommand ClearAccoutCommand { get; private set; }

        public RelayCommand FaceRecognitionCommand { get; private set; }
        public RelayCommand FaceRecognitionOKCommand { get; private set; }

        public RelayCommand VerifyPasswordCommand { get; private set; }
       
        #endregion
        #endregion

        /// <summary>
        /// Holds the doctor JSON from a successful face compare in face-plus-finger mode. It is
        /// sent as the json field of the finger login that follows, and it stays empty until a face
        /// compare succeeds.
        /// </summary>
        private string tempLoginJosn = "";

        /// <summary>
        /// The Messenger registrations match on token text and payload type (string, object, int),
        /// so senders must use both. FaceInit runs here so face support may be ready before the
        /// first FaceRecognition. The faceOprateResult handler is removed only after a successful
        /// login in ShowLoginResult.
        /// </summary>
        public LoginViewModel()
        {
            LoginCommand = new RelayCommand(Login);
            LoginCloseCommand = new RelayCommand(Close);
            LoadCommand = new RelayCommand(Load);
            UnLoadCommand = new RelayCommand(UnLoad);
            ChangeFingerLoginCommand = new RelayCommand(ChangeFingerLogin);
            ClearAccoutCommand = new RelayCommand(() => { Account = ""; });

            FaceRecognitionCommand = new RelayCommand(FaceRecognition);
            FaceRecognitionOKCommand = new RelayCommand(OnFaceRecognitionOK);
            VerifyPasswordCommand = new RelayCommand(VerifyPassword);

            Messenger.Default.Register<string>(this, "Login_ModifyPasswordmMsg", ModifyPasswordmMsg);
            Messenger.Default.Register<object>(this, "DisServerLoginFailed", DisServerLoginFailed);
            Messenger.Default.Register<int>(this, "SwitchLoginMethod", SwitchLoginMethod);

            FaceInit();
            FTFaceImp.faceOprateResult += FaceOprateResultEvent;
        }

        /// <summary>
        /// Checks the typed password against the server without logging in. The password is sent as
        /// the lowercase hex MD5 digest from FormsAuthentication, the same form Login sends. An
        /// empty password only sets a tip and sends no request.
        /// </summary>
        private void VerifyPassword()
        {
            if (!string.IsNullOrEmpty(password))
            {
                var req = new SimpleRequest();
                req.paras.Add("account", account);
                string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5").ToLower();
                req.paras.Add("password", pwd);
                BusinessWrapper.AsyncExecute("Verify", req, VerifyPasswordResult);
            }
            else
            {
                ErrorTips = "请输入密码";
            }
        }

        /// <summary>
        /// On success it clears the tip and broadcasts true on the "VerifyPassword" token. On
        /// failure it shows the exception's message, or a generic wrong account or password text
        /// when there is no message.
        /// </summary>
        private void VerifyPasswordResult(ICommandRespone rsp, bool res, Exception error)
        {
            if (res)
            {
                ErrorTips = "";
                Messenger.Default.Send(res, "VerifyPassword");
            }
            else
            {
                if (error != null && error.Message != null)
                {
                    ErrorTips = error.Message;
                }
                else
                {
                    ErrorTips = "用户名或密码错误";
                }
            }
        }

        /// <summary>
        /// Needs both FaceIp and FacePort configured and the port parsing as an int; otherwise it
        /// returns with IsFaceInit still false, which FaceRecognition reports as an initialization
        /// failure. Any exception is logged and likewise leaves IsFaceInit false.
        /// </summary>
        private void FaceInit()
        {
            try
            {
                string ip = FunctionConfigHelper.GetValue("FaceIp");
                string port = FunctionConfigHelper.GetValue("FacePort");
                int nPort;
                if (!string.IsNullOrEmpty(port) && !string.IsNullOrEmpty(ip)
                    && int.TryParse(port, out nPort))
                {
                    // WSVersion can still be empty here because the constructor calls FaceInit
                    // before Load reads the version.
                    if (string.IsNullOrEmpty(WSVersion))
                    {
                        WSVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
                    }
                    string ffversion = "";
                    try
                    {
                        // A missing registry key yields null through the ?. chain, and the inner
                        // catch hides access errors. In those cases the version text becomes
                        // "{WSVersion}()", since interpolating null gives an empty string.
                        ffversion = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")?.GetValue("Version")?.ToString();
                    }
                    catch
                    {
                    }
                    // IsFaceInit turns true only after InitFace returns without throwing.
                    FTFaceImp.InitFace(ip, nPort, $"{WSVersion}({ffversion})", NetHelper.GetIpAddress());
                    IsFaceInit = true;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LoginWindow LoginWindow()", ex, PelveNoTypeEnum.None);
            }
        }
        /// <summary>
        /// Handles a duplicate-login notice from the server. It shows the notice, writes a
        /// regulator log line naming DoctorDmn's account, and forwards the same text on
        /// "ShowForceExitNotice".
        /// </summary>
        private void DisServerLoginFailed(object obj)
        {
            PelveNo.Instance.WriteLog("新版本登录窗口 DisServerLoginFailed 信息到达", PelveNoTypeEnum.None);
            ErrorTips = "检测到重复登录，您可能已在其他电脑登录，请检查后重试。";
            RegulatorLog.GetLog().WriteLog($"账号\"{DoctorDmn.Instance.account}\"检测到重复登录，已被服务器强制离线。");
            Messenger.Default.Send(ErrorTips, "ShowForceExitNotice");
        }
        /// <summary>
        /// Runs after a password change. It fills the account field with the changed account when
        /// one is given, and it always shows the success tip.
        /// </summary>
        private void ModifyPasswordmMsg(string strAccount)
        {
            if (!string.IsNullOrEmpty(strAccount))
                Account = strAccount;
            ErrorTips = "修改密码成功";
        }
        /// <summary>
        /// Starts the asynchronous "Init" command, whose result in ShowInitResult sets InitResult,
        /// IsInitSuccess and CanLogin. WSVersion is read here for the version check there, which
        /// rereads it if it is still empty.
        /// </summary>
        public void Load()
        {
            BusinessWrapper.AsyncExecute("Init", null, ShowInitResult);
            WSVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
            ErrorTips = "正在初始化...";
        }

        /// <summary>
        /// Does the same as Load: it reruns Init, rereads the version and shows the initializing
        /// tip.
        /// </summary>
        public void UnLoad()
        {
            BusinessWrapper.AsyncExecute("Init", null, ShowInitResult);
            WSVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
            ErrorTips = "正在初始化...";
        }

        /// <summary>
        /// Caches the last looked-up account with its server login type: 0 all, 1 password, 2
        /// finger, 3 face, 4 face plus finger. It is reused only while Key equals the current
        /// Account, and a changed account triggers a fresh WebGetDoctorLoginType query.
        /// </summary>
        KeyValuePair<string, int> accLoginType;

        /// <summary>
        /// Starts finger capture for finger or face-plus-finger mode after checking the account's
        /// type. Finger mode accepts types 0 and 2; face-plus-finger accepts 0 and 4. Example: a
        /// cached type 3 in finger mode sets bValid false, posts a notice and switches CurrentMode
        /// to GetLoginType(3) = 2. With an empty account only the account tip is shown.
        /// </summary>
        private void ChangeFingerLogin()
        {
            if (!string.IsNullOrEmpty(Account))
            {
                bool bValid = true;
                if (accLoginType.Key == Account)
                {
                     if (IsFingerLogin)
                    {
                        //允许指纹 
                        if (accLoginType.Value == 1 || accLoginType.Value == 3 || accLoginType.Value == 4)
                        {
                            //不允许指纹 
                            bValid = false;
                        }
                    }
                    else
                    {
                        //account status_fc 人脸指纹 账号密码
                        if (IsFaceFingerLogin)
                        {
                            if (accLoginType.Value == 1 || accLoginType.Value == 2 || accLoginType.Value == 3)
                            {
                                //不允许人脸指纹 
                                bValid = false;
                            }
                        }
                    }
                }
                else
                {
                    SimpleRequest request = new SimpleRequest();
                    request.paras.Add("account", Account);
                    // The callback fills the cache and decides bValid. bValid is read right after
                    // this call, so the callback's decision counts only if it has run by then. A
                    // failed lookup leaves bValid true and the cache unchanged, so capture goes
                    // ahead.
                    BusinessWrapper.SyncExecute("WebGetDoctorLoginType", request, (ICommandRespone rsp, bool result, Exception error) =>
                    {
                        if (result)
                        {
                            accLoginType = new KeyValuePair<string, int>(Account, (int)((SimpleRespone)rsp).data);
                            if (IsFingerLogin)
                            {
                                //允许指纹 
                                if (accLoginType.Value == 1 || accLoginType.Value == 3 || accLoginType.Value == 4)
                                {
                                    //不允许指纹 
                                    bValid = false;
                                }
                            }
                            else
                            {
                                //account status_fc 人脸指纹 账号密码
                                if (IsFaceFingerLogin)
                                {
                                    if (accLoginType.Value == 1 || accLoginType.Value == 2 || accLoginType.Value == 3)
                                    {
                                        //不允许人脸指纹 
                                        bValid = false;
                                    }
                                }
                            }
                        }
                    });
                }
                if (!bValid)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Both placeholders get the account's own type label, because the mode
                        // switched to is the one the account allows.
                        Messenger.Default.Send(string.Format("该账号只支持{0}方式，自动切换到{1}方式", GetLoginTypeStr(accLoginType.Value), GetLoginTypeStr(accLoginType.Value)), "ShowNotice");
                        // Assigning CurrentMode reruns the setter, which stops the old capture
                        // and, when the new mode is finger, calls ChangeFingerLogin again through
                        // IsFingerLogin.
                        CurrentMode = GetLoginType(accLoginType.Value);
                    });
                    return;
                }

                try
                {
                    // Password and face modes skip this block. Until Init has succeeded, nothing
                    // is started and no tip is set.
                    if (isFingerLogin || IsFaceFingerLogin)
                    {
                        if (isInitSuccess)
                        {
                            if (mFingerSdk == null)
                            {
                                // FingerDevice "1" selects WEFingerSdk and any other value selects
                                // ZZFingerSdk. The instance is created once and reused by later
                                // captures.
                                if (ConfigHelper.GetXmlConfig("DeviceConfig.xml", "FingerDevice") == "1")
                                {
                                    mFingerSdk = new WEFingerSdk();
                                }
                                else
                                {
                                    mFingerSdk = new ZZFingerSdk();
                                }
                            }
                            // Without a device, both the finger tip and the main tip show the
                            // connect message, and capture is not started.
                            if (!mFingerSdk.HasDevice())
                            {
                                FingerErrorTips = "没有指纹仪，请连接指纹仪后重试";
                                ErrorTips = "没有指纹仪，请连接指纹仪后重试";
                                return;
                            }
                            // isFingerComparing tells StopFingerCompare that a read is pending,
                            // and the count reset gives ReGetUserFinger a fresh set of attempts.
                            isFingerComparing = true;
                            fingerCompareCount = 0;
                            FingerErrorTips = "请在指纹仪上验证登录";
                            Messenger.Default.Send(this, "StartFingerCompare");
                            GetUserFinger();
                        }
                    }
                }
                catch (Exception e)
                {
                    FingerErrorTips = e.Message;
                }
            }
            else
            {
                FingerErrorTips = "请输入账号";
            }
        }

        /// <summary>
        /// Maps a server login type to its display label; values outside 0 to 4 give an empty
        /// string.
        /// </summary>
        private string GetLoginTypeStr(int type)
        {
            string res = "";
            switch (type)
            {
                case 0:
                    res = "所有登录";
                    break;
                case 1:
                    res = "账号密码登录";
                    break;
                case 2:
                    res = "指纹识别登录";
                    break;
                case 3:
                    res = "面部识别登录";
                    break;
                case 4:
                    res = "面部+指纹识别登录";
                    break;
            }

            return res;
        }

        /// <summary>
        /// Converts a server login type to a CurrentMode value by subtracting one for 1 to 4, so 4
        /// becomes 3, face plus finger. Type 0 and unknown values fall back to password mode 0.
        /// </summary>
        private int GetLoginType(int databaseLoginType)
        {
            switch (databaseLoginType)
            {
                case 1:
                    return 0;
                case 2:
                    return 1;
                case 3:
                    return 2;
                case 4:
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// Does the face path's work in a dispatcher callback, so the outer try covers only the
        /// logging and the queuing. Inside the callback, only the IsFaceExist call has its own
        /// handler. Face mode accepts types 0 and 3 and face-plus-finger accepts 0 and 4, using the
        /// same cache and lookup as ChangeFingerLogin.
        /// </summary>
        private void FaceRecognition()
        {
            try
            {
                PelveNo.Instance.WriteLog("LoginViewModel FaceRecognition", PelveNoTypeEnum.None);
                ErrorTips = "";
                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    // Face setup is tried again when the constructor's attempt did not set
                    // IsFaceInit.
                    if (!IsFaceInit)
                    {
                        FaceInit();
                    }
                    if (IsFaceInit)
                    {
                        if (!string.IsNullOrEmpty(Account))
                        {
                            bool bValid = true;

                            if (accLoginType.Key == Account)
                            {
                                if (isFaceLogin)
                                {
                                    //允许人脸 
                                    if (accLoginType.Value == 1 || accLoginType.Value == 2 || accLoginType.Value == 4)
                                    {
                                        //不允许人脸 
                                        bValid = false;
                                    }
                                }
                                else
                                {
                                    //asp_account status_fc 人脸指纹 账号密码
                                    if (IsFaceFingerLogin)
                                    {
                                        if (accLoginType.Value == 1 || accLoginType.Value == 2 || accLoginType.Value == 3)
                                        {
                                            //不允许人脸指纹 
                                            bValid = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                SimpleRequest request = new SimpleRequest();
                                request.paras.Add("account", Account);
                                BusinessWrapper.SyncExecute("WebGetDoctorLoginType", request, (ICommandRespone rsp, bool result, Exception error) =>
                                {
                                    if (result)
                                    {
                                        //0所有 1密码 2指纹 3人脸 4人脸+指纹
                                        accLoginType = new KeyValuePair<string, int>(Account, (int)((SimpleRespone)rsp).data);
                                        if (IsFaceLogin)
                                        {
                                            //允许人脸 
                                            if (accLoginType.Value == 1 || accLoginType.Value == 2 || accLoginType.Value == 4)
                                            {
                                                //不允许人脸 
                                                bValid = false;
                                            }
                                        }
                                        else
                                        {
                                            //asp_account status_fc 人脸指纹 账号密码
                                            if (IsFaceFingerLogin)
                                            {
                                                if (accLoginType.Value == 1 || accLoginType.Value == 2 || accLoginType.Value == 3)
                                                {
                                                    //不允许人脸指纹 
                                                    bValid = false;
                                                }
                                            }
                                        }
                                    }
                                });
                            }
                            if (!bValid)
                            {
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    Messenger.Default.Send(string.Format("该账号只支持{0}方式，自动切换到{1}方式", GetLoginTypeStr(accLoginType.Value), GetLoginTypeStr(accLoginType.Value)), "ShowNotice");
                                    CurrentMode = GetLoginType(accLoginType.Value);
                                });
                                return;
                            }
                            // In face-plus-finger mode the finger device is required before the
                            // face step, because the finger step follows a successful face
                            // compare. The SDK is chosen the same way as in ChangeFingerLogin.
                            if (IsFaceFingerLogin)
                            {
                                if (mFingerSdk == null)
                                {
                                    if (ConfigHelper.GetXmlConfig("DeviceConfig.xml", "FingerDevice") == "1")
                                    {
                                        mFingerSdk = new WEFingerSdk();
                                    }
                                    else
                                    {
                                        mFingerSdk = new ZZFingerSdk();
                                    }
                                }
                                if (!mFingerSdk.HasDevice())
                                {
                                    ErrorTips = "没有指纹仪，请连接指纹仪后重试";
                                    return;
                                }
                            }
                            bool isFaceExist = false;
                            try
                            {
                                // IsFaceExist chooses between enrolment and comparison. With no
                                // stored face, the user is told a password check is needed first
                                // and false is sent on "IsFaceExist". Otherwise the view model
                                // itself is sent on "StartFaceCompare".
                                isFaceExist = FTFaceImp.IsFaceExist(Account);
                                if (!isFaceExist)
                                {
                                    FaceErrorTips = "\"" + account + "\"尚未录入面部信息";
                                    ErrorTips = "首次录入面部信息，需要密码验证";
                                    Messenger.Default.Send(isFaceExist, "IsFaceExist");
                                }
                                else
                                {
                                    FaceErrorTips = "";
                                    ErrorTips = "";
                                    Messenger.Default.Send(this, "StartFaceCompare");
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorTips = ex.Message;
                            }
                        }
                        else
                        {
                            ErrorTips = "请输入账号";
                        }
                    }
                    else
                    {
                        ErrorTips = "人脸识别初始化失败";
                    }
                }));
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LoginViewModel FaceRecognition ", ex, PelveNoTypeEnum.None);
            }
        }

        /// <summary>
        /// Clears both the face tip and the main tip once the face step is acknowledged.
        /// </summary>
        private void OnFaceRecognitionOK()
        {
            FaceErrorTips = "";
            ErrorTips = "";
        }

        /// <summary>
        /// InitResult is recorded before the version check. After a version rejection, InitResult
        /// is therefore true while IsInitSuccess and CanLogin stay as they were. Mode changes clear
        /// ErrorTips only when InitResult is true.
        /// </summary>
        private void ShowInitResult(ICommandRespone rsp, bool res, Exception error)
        {
            InitResult = res;
            if (res)
            {
                if (string.IsNullOrEmpty(this.WSVersion)) this.WSVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
                bool isTooOld = false;
                try
                {
                    // version starts null, so GetLatestVersion with "5" is always called. Any
                    // exception from it or from the comparison is swallowed and counts as not too
                    // old.
                    RALTEVEX.Domain.WebService.Version version = null;
                    if (version == null)
                        BusinessModule.WebService.APPMWebService.GetInstance().GetLatestVersion("5", ref version);
                    // A version still null after the call also counts as not too old.
                    isTooOld = (version != null) && this.IsVersionTooOld(version.compatibleVersion, this.WSVersion);
                }
                catch
                {
                }
                // A too-old version stops here. Login stays disabled and finger capture stays
                // blocked, because IsInitSuccess is not set.
                if (isTooOld)
                {
                    ErrorTips = "初始化失败，当前版本太低";
                    return;
                }

                ErrorTips = "";
                IsInitSuccess = true;
                CanLogin = true;
            }
            else
            {
                // Falls back to a generic init failure text when there is no error or its message
                // is empty.
                ErrorTips = string.IsNullOrEmpty(error != null ? error.Message : null) ? "初始化失败" : error.Message;
                IsInitSuccess = false;
            }
        }

        /// <summary>
        /// Returns true when VersionHelper.VersionCompare(limit, current) is positive for the
        /// server's compatible version and the running version.
        /// </summary>
        private bool IsVersionTooOld(string limitVersion, string currentVersion)
        {
            if (VersionHelper.VersionCompare(limitVersion, currentVersion) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared completion for password, finger and face logins; isHandling is released first so
        /// another password login can start. Success broadcasts true on "Login" and stops listening
        /// to face results. Failure re-enables login. In finger mode it also marks the check failed
        /// and starts another capture, while face modes report the error on "FaceCompareError".
        /// </summary>
        private void ShowLoginResult(ICommandRespone rsp, bool res, Exception error)
        {
            isHandling = false;
            if (res)
            {
                Messenger.Default.Send(true, "Login");
                FTFaceImp.faceOprateResult -= FaceOprateResultEvent;
            }
            else
            {
                ErrorTips = error.Message;
                CanLogin = true;
                if (isFingerLogin)
                {
                    FingerCheckResult = 2;
                    FingerErrorTips = "登录失败: " + error.Message;
                    // This retry goes straight to GetUserFinger. The new capture still raises
                    // fingerCompareCount, but the limit is checked only when a later fingerprint
                    // fails in OnFingersReturn.
                    GetUserFinger();
                }
                else if (IsFaceLogin || IsFaceFingerLogin)
                {
                    Messenger.Default.Send(string.Format("登录失败，{0}", error.Message), "FaceCompareError");
                }
            }
        }

        /// <summary>
        /// 获取医生的平台权限
        /// </summary>
        public void GetDoctorPermissionList()
        {
            // The account field supplies the account, and OnGetDoctorPermissionList handles the
            // result.
            SimpleRequest req = new SimpleRequest();
            req.paras.Add("account", account);
            BusinessWrapper.SyncExecute("GetDoctorPermissionList", req, OnGetDoctorPermissionList);
        }
        /// <summary>
        /// 获取医生的平台权限
        /// </summary>
        public void OnGetDoctorPermissionList(ICommandRespone rsp, bool res, Exception error)
        {
            try
            {
                if (res)
                {
                    // A non-empty list replaces DoctorPermissionList. Permission 100 also fetches
                    // the AliPlatform address, and the break means it is fetched once even if 100
                    // appears more than once.
                    List<int> permissionList = (List<int>)((SimpleRespone)rsp).data;
                    if (permissionList != null && permissionList.Count > 0)
                    {
                        DoctorDmn.Instance.permissionDmn.DoctorPermissionList = permissionList;
                        foreach (int item in permissionList)
                        {
                            if (item == 100)
                            {
                                GetAliPlatformUrl();
                                break;
                            }
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog($"OnGetDoctorPermissionList 获取医生平台权限失败 permissionList == null || permissionList.Count = 0", PelveNoTypeEnum.None);
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog($"OnGetDoctorPermissionList 获取医生平台权限失败 error==" + error, PelveNoTypeEnum.None);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"OnGetDoctorPermissionList 获取医生平台权限失败 ", ex, PelveNoTypeEnum.None);
            }
            // IsGetPermissions mirrors the command result, so it is true even when the list was
            // empty or the cast threw.
            DoctorDmn.Instance.permissionDmn.IsGetPermissions = res;
        }


        /// <summary>
        /// 获取ali平台
        /// </summary>
        public void GetAliPlatformUrl()
        {
            SimpleRequest req = new SimpleRequest();
            BusinessWrapper.SyncExecute("GetAliPlatformUrl", req, OnGetAliPlatformUrl);
        }
        /// <summary>
        /// 获取ali平台
        /// </summary>
        public void OnGetAliPlatformUrl(ICommandRespone rsp, bool res, Exception error)
        {
            try
            {
                // The old entry is removed first, so a failed fetch leaves no earlier address
                // behind and the Add below does not meet an existing key.
                string keyName = "AliPlatform";
                if (ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.ContainsKey(keyName))
                {
                    ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Remove(keyName);
                }

                if (res)
                {
                    string AliPlatformUrl = (string)((SimpleRespone)rsp).data;
                    ThirdPartyAddressDmn.Instance.ThirdPartyAddresses.Add(keyName, AliPlatformUrl);

                    
                }
                else
                {
                    // The log text reuses the permission list wording.
                    PelveNo.Instance.WriteLog($"OnGetDoctorPermissionList 获取医生平台权限失败 error.Message==" + error.Message, PelveNoTypeEnum.None);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"OnGetDoctorPermissionList 获取医生平台权限失败 ", ex, PelveNoTypeEnum.None);
            }
            
        }

        /// <summary>
        /// Checks in order that the account is present and at most 32 characters, then that the
        /// password is present and at most 32. The first failure sets its tip and returns false.
        /// Example: a 33-character account fails on length even when the password is empty.
        /// </summary>
        private bool CheckInput()
        {
            if (string.IsNullOrEmpty(account))
            {
                ErrorTips = "账号不能为空";
                return false;
            }
            else
            {
                if (account.Length > 32)
                {
                    ErrorTips = "账号输入太长";
                    return false;
                }
            }

            if (string.IsNullOrEmpty(password))
            {
                ErrorTips = "密码不能为空";
                return false;
            }
            else
            {
                if (password.Length > 32)
                {
                    ErrorTips = "密码输入太长";
                    return false;
                }
            }
            return true;
        }

        private bool isHandling;
        /// <summary>
        /// Handles password login only. It returns silently before Init succeeded, outside password
        /// mode, or while a previous attempt is pending. The account's type must be 0 or 1: a
        /// cached 2, 3 or 4 switches the mode, and any other case, including a cached allowed type,
        /// queries the server again. With an empty account the type check is skipped and CheckInput
        /// reports the empty account.
        /// </summary>
        private void Login()
        {
            try
            {
                if (!InitResult)
                {
                    return;
                }
                if (!IsPwdLogin)
                {
                    return;
                }
                if (isHandling)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(Account))
                {
                    bool bValid = true;
                    //account status_fc 人脸指纹 账号密码
                    if (accLoginType.Key == Account && (accLoginType.Value == 2 || accLoginType.Value == 3 || accLoginType.Value == 4))
                    {
                        //不允许账号密码验证
                        bValid = false;
                    }
                    else
                    {
                        SimpleRequest request = new SimpleRequest();
                        request.paras.Add("account", Account);
                        BusinessWrapper.SyncExecute("WebGetDoctorLoginType", request, (ICommandRespone rsp, bool result, Exception error) =>
                        {
                            if (result)
                            {
                                accLoginType = new KeyValuePair<string, int>(Account, (int)((SimpleRespone)rsp).data);
                                if (accLoginType.Value == 2 || accLoginType.Value == 3 || accLoginType.Value == 4)
                                {
                                    //不允许账号密码验证
                                    bValid = false;
                                }
                            }
                        });
                    }
                    if (!bValid)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Messenger.Default.Send(string.Format("该账号只支持{0}方式，自动切换到{1}方式", GetLoginTypeStr(accLoginType.Value), GetLoginTypeStr(accLoginType.Value)), "ShowNotice");
                            CurrentMode = GetLoginType(accLoginType.Value);
                        });
                        return;
                    }
                }
                // isHandling is set before validation. It is cleared here when validation fails,
                // or by ShowLoginResult once the server answers.
                isHandling = true;
                if (!CheckInput())
                {
                    isHandling = false;
                    return;
                }
                
                var req = new PharmacistLoginRequest();
                req.account = account;
                // Both the lowercase MD5 hex and the plain password, in oriPassword, go into the
                // request.
                string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5").ToLower();
                req.password = pwd;
                req.oriPassword = password;
                req.netAddr = systemDmn.Instance.netaddr;
                string ffversion = "";
                try
                {
                    ffversion = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")?.GetValue("Version")?.ToString();
                }
                catch
                {
                }
                req.version = $"{WSVersion}({ffversion})";
                req.netIp = systemDmn.Instance.netip;
                req.netName = systemDmn.Instance.netname;
                // CanLogin stays false while the request is pending, and ShowLoginResult turns it
                // back on only when the login fails.
                BusinessWrapper.AsyncExecute("Login", req, ShowLoginResult);
                ErrorTips = "正在登录中...";
                CanLogin = false;
            }
            catch { }
        }

        /// <summary>
        /// Releases the business module and then ends the whole process with exit code 0.
        /// </summary>
        private void Close()
        {
            BusinessModule.Business.GetInstance().UnInit();
            Environment.Exit(0);
        }
        /// <summary>
        /// Always resets the finger tip and the result. The device read is cancelled and
        /// "FingerCompareCancel" sent only when a capture is marked active, so a second call only
        /// resets the tip and the result.
        /// </summary>
        public void StopFingerCompare()
        {
            FingerErrorTips = "";
            FingerCheckResult = 0;
            if (isFingerComparing)
            {
                mFingerSdk?.CancelRead();
                Messenger.Default.Send((object)null, "FingerCompareCancel");
                isFingerComparing = false;
            }
        }

        /// <summary>
        /// Becomes true only after FTFaceImp.InitFace completed in FaceInit.
        /// </summary>
        private bool IsFaceInit;

        /// <summary>
        /// Created lazily by ChangeFingerLogin, FaceRecognition or GetUserFinger, whichever runs
        /// first, then shared by all of them.
        /// </summary>
        private Finger.FingerSdk mFingerSdk;

        private bool isFingerComparing;

        /// <summary>
        /// Only one capture thread runs at a time. GetUserFinger starts a new one only when there
        /// is none yet or the last has finished.
        /// </summary>
        Thread userFingerThread;
        /// <summary>
        /// Creates the SDK if needed, falling back to ZZFingerSdk when reading DeviceConfig.xml
        /// throws. It then resets the result field directly, which raises no change notification. A
        /// call while a capture thread is still alive starts nothing new.
        /// </summary>
        public void GetUserFinger()
        {
            try
            {
                if (mFingerSdk == null)
                {
                    if (ConfigHelper.GetXmlConfig("DeviceConfig.xml", "FingerDevice") == "1")
                    {
                        mFingerSdk = new WEFingerSdk();
                    }
                    else
                    {
                        mFingerSdk = new ZZFingerSdk();
                    }
                }
            }
            catch
            {
                if (mFingerSdk == null)
                {
                    mFingerSdk = new ZZFingerSdk();
                }
            }
            fingerCheckResult = 0;
            if (userFingerThread == null || !userFingerThread.IsAlive)
            {
                userFingerThread = new Thread(GetUserFingerFunc);
                userFingerThread.Start();
            }
        }
        /// <summary>
        /// Runs on the capture thread, and each run counts as one attempt. A capture returning true
        /// continues on the UI thread. One returning false ends the capture in the finger modes and
        /// logs that no device was detected.
        /// </summary>
        public void GetUserFingerFunc()
        {
            fingerCompareCount++;
            if (mFingerSdk.GetFingerForLogin())
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => { OnFingerGetedFunc(); });
            }
            else
            {
                if (isFingerLogin || IsFaceFingerLogin)
                {
                    StopFingerCompare();
                    PelveNo.Instance.WriteLog($"GetUserFingerFunc 未检测到指纹仪", PelveNoTypeEnum.None);
                }
            }
        }

        /// <summary>
        /// After a capture, it fetches the account's stored fingerprints with WebGetPharFingers,
        /// passing the account in data rather than paras. Without an account, it asks for one and
        /// waits for another capture.
        /// </summary>
        private void OnFingerGetedFunc()
        {
            if (account != null && account.Length > 0)
            {
                var req = new SimpleRequest();
                req.data = account;
                BusinessWrapper.AsyncExecute("WebGetPharFingers", req, OnFingersReturn);
                FingerErrorTips = "正在登录中...";
            }
            else
            {
                FingerErrorTips = "请先输入账号再录入指纹";
                GetUserFinger();
            }
        }

        /// <summary>
        /// Counts capture attempts since ChangeFingerLogin last reset it; ReGetUserFinger compares
        /// it with 2.
        /// </summary>
        private ushort fingerCompareCount;
        /// <summary>
        /// Allows three captures per session, because the count is raised at the start of each
        /// capture. Attempts 1 and 2 failing leave the count at 1 and 2, so a retry follows. When
        /// attempt 3 fails, 3 &gt; 2 stops the capture with the too-many-failures tip. Each retry
        /// re-enables CanLogin.
        /// </summary>
        private void ReGetUserFinger()
        {
            if (fingerCompareCount > 2)
            {
                StopFingerCompare();
                FingerErrorTips = "识别失败次数过多，请重新验证";
                ErrorTips = "识别失败次数过多，请重新验证";
                PelveNo.Instance.WriteLog($"ReGetUserFinger 识别失败次数过多", PelveNoTypeEnum.None);
            }
            else
            {
                CanLogin = true;
                GetUserFinger();
            }
        }
        /// <summary>
        /// Compares the captured fingerprint with each stored template until one matches, turning
        /// templates into bytes with Encoding.Default. A missing response, a failed call or an
        /// empty list counts as a failed attempt, just like a mismatch.
        /// </summary>
        public void OnFingersReturn(ICommandRespone rsp, bool res, Exception error)
        {
            SimpleRespone resp = rsp as SimpleRespone;
            if (resp == null || !res)
            {
                FingerErrorTips = "该用户无指纹或获取失败";
                ReGetUserFinger();
                return;
            }
            List<FingerVO> fingerList = resp.data as List<FingerVO>;
            if (fingerList == null || fingerList.Count == 0)
            {;
                FingerErrorTips = "该用户无指纹或获取失败";
                ReGetUserFinger();
                return;
            }
            bool output = false;
            foreach (var item in fingerList)
            {
                if (mFingerSdk.MatchFingers(Encoding.Default.GetBytes(item.fingerNo)))
                {
                    // The matching template is sent as fingerCode. Finger mode adds the account
                    // and version, and face-plus-finger also sends the doctor JSON kept from the
                    // face step.
                    var req = new PharmacistLoginRequest();
                    req.fingerCode = item.fingerNo;
                    if (IsFingerLogin)
                    {
                        //指纹登录信息
                        req.account = account;
                        string ffversion = "";
                        try
                        {
                            ffversion = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")?.GetValue("Version")?.ToString();
                        }
                        catch
                        {
                        }
                        req.version = $"{WSVersion}({ffversion})";
                        BusinessWrapper.AsyncExecute("Login", req, ShowLoginResult);
                    }
                    else if (IsFaceFingerLogin)
                    {
                        //指纹登录信息
                        req.account = account;
                        string ffversion = "";
                        try
                        {
                            ffversion = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")?.GetValue("Version")?.ToString();
                        }
                        catch
                        {
                        }
                        req.version = $"{WSVersion}({ffversion})";
                        req.json = tempLoginJosn;
                        BusinessWrapper.AsyncExecute("Login", req, ShowLoginResult);
                    }
                    // The pass state is shown as soon as a template matches, before the server
                    // answers. If neither finger flag is set, no request is sent, but the pass
                    // state is still shown.
                    output = true;
                    FingerErrorTips = "指纹验证通过";
                    FingerCheckResult = 1;
                    break;
                }
            }
            if (!output)
            {
                FingerErrorTips = "指纹不匹配";
                FingerCheckResult = 2;
                ReGetUserFinger();
            }
        }

        #region 人脸识别登录
        /// <summary>
        /// Set by StartFaceCompare and cleared on the UI thread after a successful compare;
        /// StopFaceCompare reads it but leaves it set.
        /// </summary>
        public bool isFaceComparing; //只能有一方调起，stop不一定生效
        /// <summary>
        /// Counts failed compare callbacks since the last start or stop.
        /// </summary>
        int errorcount;
        /// <summary>
        /// Tries face setup again if needed, then starts comparison against Account in the window
        /// with the given handle. StartFaceComparison is called even when that retry did not set
        /// IsFaceInit.
        /// </summary>
        public void StartFaceCompare(IntPtr hwnd)
        {
            if (!IsFaceInit)
            {
                FaceInit();
            }
            isFaceComparing = true;
            errorcount = 0;
            FTFaceImp.StartFaceComparison(hwnd, Account);
        }
        /// <summary>
        /// Stops the camera and sends "FaceCompareCancel" only while a compare is marked active;
        /// errorcount is reset either way.
        /// </summary>
        public void StopFaceCompare()
        {
            if (isFaceComparing)
            {
                FTFaceImp.Stop();
                Messenger.Default.Send((object)null, "FaceCompareCancel");
            }
            errorcount = 0;
        }
        /// <summary>
        /// Acts only on opType 2. On success, strErr holds data rather than an error text: face
        /// mode sends it at once as the login's json field, and face-plus-finger mode keeps it for
        /// the finger step. A failure is counted, and either the exact mismatch text or reaching
        /// the 60 limit stops the compare.
        /// </summary>
        private void FaceOprateResultEvent(int opType, bool result, string strErr)
        {
            //2、Compare:人脸对比回调，result为回调结果，string为返回数据，

            //服务器返回数据:
            //登录模式的，返回医生对象的josn串
            //密码验证的，返回账号
            //学习模式的，返回准备入库人脸的name（医生工号）
            if (opType == 2)
            {
                if (result)
                {
                    CommandLog.GetLog().WriteLog($"比对人脸照片成功starthandle");
                    PelveNo.Instance.WriteLog($"{DateTime.Now.ToLongTimeString()} {Account}" + " 比对人脸照片成功", PelveNoTypeEnum.None);
                    // The pass message goes out before the camera is stopped, and the stop itself
                    // is queued onto the UI thread.
                    Messenger.Default.Send((object)this, "FaceComparePass");
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        isFaceComparing = false;
                        FTFaceImp.Stop();
                    });
                    if (!string.IsNullOrEmpty(strErr))
                    {
                        //先关掉摄像头，防止影响登录时间
                        if (IsFaceLogin)
                        {
                            //doctorjosn 简易登录
                            System.Threading.Thread.Sleep(500);
                            var req = new PharmacistLoginRequest();
                            req.account = account;
                            string ffversion = "";
                            try
                            {
                                ffversion = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")?.GetValue("Version")?.ToString();
                            }
                            catch
                            {
                            }
                            req.version = $"{WSVersion}({ffversion})";
                            req.json = strErr;
                            BusinessWrapper.AsyncExecute("Login", req, ShowLoginResult);
                        }
                        else if (IsFaceFingerLogin)
                        {
                            // No login is sent here; OnFingersReturn sends this JSON once a
                            // fingerprint matches.
                            tempLoginJosn = strErr;
                            CommandLog.GetLog().WriteLog($"比对人脸照片成功,doctorjosn:{tempLoginJosn}");
                        }
                    }
                    else
                    {
                        // A successful compare with an empty payload is only reported as a bad
                        // server response; the camera stop was already queued above.
                        Messenger.Default.Send(string.Format("人脸登录失败，服务器返回数据错误"), "FaceCompareError");
                        return;
                    }
                }
                else
                {
                    // Only this exact failure text ends the compare at once as a different person.
                    // Any other failure text is counted and retried.
                    if (strErr == "比对失败")
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            StopFaceCompare();
                        });
                        Messenger.Default.Send(string.Format("检测到非本人登录，请重试"), "FaceCompareError");
                        PelveNo.Instance.WriteLog($"{DateTime.Now.ToLongTimeString()} {Account} 比对人脸照片异常，不是同一人，结束此次人脸识别", PelveNoTypeEnum.None);
                    }
                    else if (errorcount >= 60)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            StopFaceCompare();
                        });
                        Messenger.Default.Send(string.Format("人脸登录超时，请重试"), "FaceCompareError");
                        PelveNo.Instance.WriteLog($"{DateTime.Now.ToLongTimeString()} {Account} 比对人脸照片异常超过60次，结束此次人脸识别", PelveNoTypeEnum.None);
                    }
                    else
                    {
                        // Example: starting from 0, failures 1 to 60 raise errorcount to 60, and
                        // the 61st failure takes the timeout branch, which stops the compare.
                        // StopFaceCompare then sets the count back to 0.
                        errorcount++;
                    }
                    // Every failed callback is logged, including the ones that end the compare.
                    PelveNo.Instance.WriteLog($"{DateTime.Now.ToLongTimeString()} {Account} 比对人脸照片异常：{strErr}", PelveNoTypeEnum.None);
                }
            }
        }

        #endregion

        /// <summary>
        /// Applies a mode number received on "SwitchLoginMethod" through the CurrentMode setter on
        /// the UI thread. Any exception the setter throws is swallowed.
        /// </summary>
        private void SwitchLoginMethod(int method)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    CurrentMode = method;
                }
                catch { }
            });
        }
    }
}
