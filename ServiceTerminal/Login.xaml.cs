/*
 * Runs the login window: it allows only one running instance, waits for the controller to finish
 * starting up, and then accepts a password login or a fingerprint login. Window_Loaded registers
 * the window with the controller and starts work. ShowInitResult then enables the button, starts a
 * background fingerprint reader and may start an automatic login. A captured fingerprint returns
 * to the UI thread through the dispatcher; the user's enrolled fingers are then fetched and
 * matched locally. ShowLoginResult either re-arms the reader or stores the fingers and opens the
 * main window.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using Finger;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Data;

namespace WorkStation.UI
{
    /// <summary>
    /// login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Target of the dispatcher call that moves a successful capture from the reader thread
        /// back to the UI thread.
        /// </summary>
        delegate void OnFingerGeted();                                     //读指纹回调 

        //business引用
        BusinessModule.Business business = BusinessModule.Business.GetInstance();

        //MainControler引用
        Controler controler = Controler.GetInstance();
 
        /// <summary>
        /// Held in a static field so the named mutex stays referenced while the process runs.
        /// </summary>
        private static Mutex stmutex;
        private static bool createNew;

        /// <summary>
        /// Created lazily by GetUserFinger; the device type is chosen from DeviceConfig.xml.
        /// </summary>
        private FingerSdk mFingerSdk = null;
        private Thread userFingerThread;


        /// <summary>
        /// Read from UpdateConfig.xml on the first password login and reused after that.
        /// </summary>
        String currentVersion;

        /// <summary>
        /// Fetched from the web service once and cached, so repeated login attempts skip the
        /// lookup.
        /// </summary>
        RALTEVEX.Domain.WebService.Version version = null;

        /// <summary>
        /// Filled only by the fingerprint path; on success ShowLoginResult stores it in DoctorDmn,
        /// so a password login stores whatever list was last fetched, possibly empty.
        /// </summary>
        List<FingerVO> tempFingers = new List<FingerVO>();

        public Login()
        {
            // createNew is false when another process already owns the named mutex; that process
            // is noticed and this one exits before any UI is built.
            stmutex = new Mutex(false, "RENTETECServiceHandle", out createNew);
            if (createNew == false)
            {
                controler.ShowManuualCloseNotice("已经有一个相同程序在运行!",true);
                Environment.Exit(0);
            }

            InitializeComponent();

        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            controler.Exit();
        }

        /// <summary>
        /// Order matters: errors are cleared, the input is validated, and the login request is sent
        /// before the button is disabled. The pending fingerprint read is then cancelled so the
        /// reader thread cannot start a second login.
        /// </summary>
        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HideErrorMsg();
                if (!CheckInput())
                {
                    return;
                }

                if (!DoLogin())
                {
                    return;
                }

                ShowMsg("正在登录中...", 0);

                BtnLogin.IsEnabled = false;

                // Null until initialisation succeeds, so the conditional call skips cancelling
                // when no reader exists.
                mFingerSdk?.CancelRead();
            }
            catch
            {
                ShowMsg("", 0);
                BtnLogin.IsEnabled = true;
            }
        }


        private bool DoLogin()
        {
            try
            {
                #region 取密码
                string password = "";
                // After a password change the box is prefilled with app.password, which is sent
                // unchanged. Any other text is turned into a lowercase MD5 hex string, just like a
                // manual login.
                if (bAuto)
                {
                    password = Password.Password;
                    if (password != app.password)
                    {
                        password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Password, "MD5").ToLower();
                    }
                }
                else
                {
                    password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Password, "MD5").ToLower();
                }
                #endregion

                #region 验证版本
                if (string.IsNullOrEmpty(currentVersion))
                {
                    currentVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
                }

                if (version == null)
                {
                    // A failed lookup leaves version null; the compare below then throws, and the
                    // catch shows the message.
                    BusinessModule.WebService.APPMWebService.GetInstance().GetLatestVersion("5", ref version);
                }

                //获取.Net版本号
                string netVersion = "";
                try
                {
                    //如果该项不存在，那么下面的“value”为空
                    var ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full");
                    // Either null-conditional step yields null when the key or value is missing.
                    // String.Format then renders null as empty, giving the current version
                    // followed by empty parentheses.
                    netVersion = ndpKey?.GetValue("Version")?.ToString();

                }
                catch { }



                // A positive result from comparing the server's compatibleVersion with the local
                // version blocks login with a "version too low" message.
                if (VersionHelper.VersionCompare(version.compatibleVersion, currentVersion) > 0)
                {
                    ShowMsg("当前版本太低，无法登录", 1);
                    return false;
                }
                #endregion


                //登录
                business.Login(this.UserName.Text.Trim(), password, String.Format("{0}({1})", currentVersion, netVersion));
                return true;

            }
            catch (Exception x)
            {
                ShowMsg(x.Message, 1);
                return false;
            }
        }

        public void ShowAccountNull()
        {
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image/Login/accout_input_error.png"));
            this.UserName.Background = imageBrush;
        }

        public void ShowPasswordNull()
        {
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image/Login/pass_input_error.png"));
            this.Password.Background = imageBrush;
        }

        private bool CheckInput()
        {
            // The account is checked after trimming and must be 1 to 32 characters; the password
            // is checked untrimmed with the same limits.
            if (this.UserName.Text.Trim().Length == 0)
            {
                ShowAccountNull();
                return false;
            }

            if (this.UserName.Text.Trim().Length > 32)
            {
                ShowMsg("账号输入太长", 1);
                return false;
            }

            if (this.Password.Password.Length == 0)
            {
                ShowPasswordNull();
                return false;
            }

            if (this.Password.Password.Length > 32)
            {
                ShowMsg("密码输入太长", 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called when controller start-up finishes. The fingerprint reader starts only on success,
        /// but the button is re-enabled either way. In auto mode it waits a second and then runs
        /// the same path as clicking the button.
        /// </summary>
        public void ShowInitResult(bool result, Exception error)
        {
            try
            {
                if (result)
                {
                    ShowMsg("", 1);
                    GetUserFinger();
                }
                else
                {
                    ShowMsg("初始化失败", 1);
                }
                if (bAuto)
                {
                    ShowMsg("正在自动登录中", 1);
                    Thread.Sleep(1000);
                    this.BtnLogin.IsEnabled = true;
                    AutoLogin();
                } 
                else
                {
                    this.BtnLogin.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }

        }

        /// <summary>
        /// nType 0 shows progress text in dark green; any other value shows it in red as an error.
        /// </summary>
        public void ShowMsg(string sMsg, int nType = 1)
        {
            if (nType == 0)
            {
                ErrorMsg.Foreground = Brushes.DarkGreen;
            }
            else
            {
                ErrorMsg.Foreground = Brushes.Red;
            }
            ErrorMsg.Content = sMsg;
        }

        /// <summary>
        /// If reading the config throws, the ZZ device is used. The reader thread is started only
        /// when none is alive, so repeated calls after failures never run two readers at once.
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

            if (userFingerThread == null || userFingerThread.IsAlive == false)
            {
                userFingerThread = new Thread(new ThreadStart(this.GetUserFingerFunc));
                userFingerThread.Start();
            }
        }

        /// <summary>
        /// Runs on the reader thread and blocks inside GetFingerForLogin. UI work is posted to the
        /// dispatcher because controls cannot be touched from this thread.
        /// </summary>
        public void GetUserFingerFunc()
        {

            if (mFingerSdk.GetFingerForLogin())
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new OnFingerGeted(OnFingerGetedFunc));
            }
            else
            {
                BusinessLog.GetLog().WriteLog("读取指纹失败");
            }
        }

        /// <summary>
        /// A fingerprint alone is not enough: the account box must hold a name. Otherwise the user
        /// is prompted and the reader is restarted so the next touch is captured.
        /// </summary>
        private void OnFingerGetedFunc()
        {
            string sUser = this.UserName.Text.Trim();
            if (sUser != null && sUser.Length > 0)
            {
                // Passes this window so the enrolled fingers can be delivered to OnFingersReturn.
                business.WebGetPharFingers(sUser, this);
                ShowMsg("正在登录中...", 0);
                this.BtnLogin.IsEnabled = false;
            }
            else
            {
                ShowMsg("请先输入账号再录入指纹", 1);
                GetUserFinger();
            }
        }

        /// <summary>
        /// Tries each enrolled finger in order and logs in with the first one that matches the
        /// captured print. Its fingerNo is turned into bytes with the system default encoding. No
        /// match, or an empty list, re-enables the button and restarts the reader.
        /// </summary>
        public void OnFingersReturn(List<FingerVO> fingers)
        {
            tempFingers = fingers;
            if (fingers == null || fingers.Count == 0)
            {
                ShowMsg("该用户无指纹或获取失败", 1);
                this.BtnLogin.IsEnabled = true;
                GetUserFinger();
                return;
            }

            bool bMatchRet = false;
            foreach (FingerVO item in fingers)
            {
                if (mFingerSdk.MatchFingers(System.Text.Encoding.Default.GetBytes(item.fingerNo)))
                {
                    // The version is read again here and sent without the .NET suffix used by the
                    // password login.
                    string sVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");

                    business.LoginByFinger(this.UserName.Text.Trim(), item.fingerNo, sVersion);
                    bMatchRet = true;
                    break;
                }
            }

            if (!bMatchRet)
            {
                ShowMsg("指纹不匹配", 1);
                this.BtnLogin.IsEnabled = true;
                GetUserFinger();
            }
        }


        public void HideErrorMsg()
        {
            this.ErrorMsg.Content = "";
        }

        /// <summary>
        /// On failure the reader is restarted before the error is shown, so the user can retry with
        /// either method. On success the fetched fingers are handed to DoctorDmn before the main
        /// window loads.
        /// </summary>
        public void ShowLoginResult(bool result, Exception error)
        {
            if (!result)
            {
 
                GetUserFinger();
                ShowMsg(error.Message, 1);
                
                this.BtnLogin.IsEnabled = true;
                
            }
            else
            {
                DoctorDmn.Instance.fingers = tempFingers;
                this.Hide();
                controler.LoadMainWindow();
            }
        }


        private bool bAuto = false;  //是否是密码变更自动登录
        private App app;
        public bool Auto
        {
            get {
                return bAuto;
            }
            set {
                bAuto = value;
            }
        }

        public void AutoLogin()
        {
            // Passes a null event argument; BtnLogin_Click does not read its parameters.
            BtnLogin_Click(this, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            app = Application.Current as App;
            // Credentials left by a password change fill both boxes and switch on auto mode, which
            // changes how DoLogin hashes the password.
            if (!string.IsNullOrEmpty(app.account) && !string.IsNullOrEmpty(app.password))
            {
                this.UserName.Text = app.account;
                this.Password.Password = app.password;
                var im = new ImageBrush();
                im.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image\\Login\\accout_input_notnull.png".Replace("/", "\\"), UriKind.Absolute));
                this.UserName.Background = im;
                im = new ImageBrush();
                im.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image\\Login\\pass_input_notnull.png".Replace("/", "\\"), UriKind.Absolute));
                this.Password.Background = im;
                bAuto = true;
                
            }
            // The controller gets a reference to this window, presumably so it can call
            // ShowInitResult and ShowLoginResult. The button stays disabled until initialisation
            // reports back.
            Login l = this;
            controler.SetLoginWindow(ref l);
            controler.StartWork();

            ShowMsg("正在初始化", 0);
            BtnLogin.IsEnabled = false;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is ignored while the button is disabled, which covers start-up and a login in
            // progress.
            if (e.Key == Key.Enter && this.BtnLogin.IsEnabled)
            {
                this.BtnLogin_Click(null, null);
            }
        }

        private void UserName_GotFocus(object sender, RoutedEventArgs e)
        {
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image/Login/accout_input_notnull.png".Replace("/", "\\")));
            this.UserName.Background = imageBrush;
        }

        private void UserName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.UserName.Text.Length == 0)
            {
                ImageBrush imageBrush = new ImageBrush();
                imageBrush.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image/Login/accout_input_null.png".Replace("/", "\\")));
                this.UserName.Background = imageBrush;
            }
        }

        private void Password_GotFocus(object sender, RoutedEventArgs e)
        {
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image/Login/pass_input_notnull.png".Replace("/", "\\")));
            this.Password.Background = imageBrush;
        }

        private void Password_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Password.Password.Length == 0)
            {
                ImageBrush imageBrush = new ImageBrush();
                imageBrush.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "Image/Login/pass_input_null.png".Replace("/", "\\")));
                this.Password.Background = imageBrush;
            }
        }

        /// <summary>
        /// Stops any blocking read so the reader thread can end, then stops the controller.
        /// BtnClose_Click goes on to call Exit after this runs.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (mFingerSdk != null)
            {
                mFingerSdk.CancelRead();
            }
            
            controler.StopWork();
        }

        private void ResetPass_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UpdatePassword updatePasswordWindow = new UpdatePassword(this.UserName.Text);
            updatePasswordWindow.Owner = this;
            updatePasswordWindow.ShowDialog();
            // An empty account means the dialog gave no new account, so the current text is kept.
            if (!string.IsNullOrEmpty(updatePasswordWindow.account))
            {
                this.UserName.Text = updatePasswordWindow.account;
            }
        }
    }
}
