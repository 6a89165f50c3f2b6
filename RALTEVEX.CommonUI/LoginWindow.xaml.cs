/*
 * Code-behind for the login window, driven mostly by string-token messages from MvvmLight's
 * default Messenger rather than by direct calls. The view model sends those messages, and each
 * handler swaps which page or controls are visible inside whichever login panel is showing:
 * FaceLogin, FingerLogin or FaceFingerLogin. When face comparison starts, the handle of `remote`
 * or `remote2` is passed back to the view model. A successful "Login" message hides this window
 * and shows the main window resolved from IocFactory. The file also fetches a QR-code image with
 * retries and defines two one-way value converters for bindings.
 */
using RALTEVEX.CommonUI.Views;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using Common.Tools;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RALTEVEX.CommonUI
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        #region PasswordBox

        /// <summary>
        /// Calls PasswordBox's non-public `Select` method through reflection, with both arguments
        /// set to the current password length, so the selection is placed at the end of the text
        /// after each change.
        /// </summary>
        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            passwordBox.GetType()
                       .GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                       .Invoke(passwordBox, new object[] { passwordBox.Password.Length, passwordBox.Password.Length });
        }

        #endregion

        #region Window

        /// <summary>
        /// Kept between calls so that ShowVerifyPasswordResult can close a registration dialog that
        /// is still active before it opens a new one.
        /// </summary>
        FaceRegister faceRegister;
        /// <summary>
        /// Reused by ShowYiWangXinQrcode, which closes any previous instance before it creates and
        /// shows a new dialog.
        /// </summary>
        YiWangXinQrcodeAuthorizationWindow authorizationQrcodeWindow;

        public LoginWindow()
        {
            InitializeComponent();

            // Each registration pairs a token with a handler on this window. A message is received
            // only when both its payload type and its token match, so a send with the right token
            // but a different type reaches no handler here.
            Messenger.Default.Register<bool>(this, "IsFaceExist", IsFaceExist);
            Messenger.Default.Register<bool>(this, "VerifyPassword", ShowVerifyPasswordResult);
            Messenger.Default.Register<LoginViewModel>(this, "StartFaceCompare", StartFaceCompare);
            Messenger.Default.Register<Object>(this, "FaceComparePass", FaceComparePass);
            Messenger.Default.Register<Object>(this, "FaceCompareCancel", FaceCompareCancel);
            Messenger.Default.Register<string>(this, "FaceCompareError", FaceCompareError);
            Messenger.Default.Register<LoginViewModel>(this, "StartFingerCompare", StartFingerCompare);
            Messenger.Default.Register<Object>(this, "FingerCompareCancel", FingerCompareCancel);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered here, not in the constructor, so a "Login" message sent before the window
            // has loaded is not received.
            Messenger.Default.Register<bool>(this, "Login", OnLoginSuccessed);
            verifyPasswordBtnsContainer.Visibility = Visibility.Hidden;
            // Any failure while loading either image is swallowed. The window then keeps whatever
            // sources the XAML set. Each file is applied only if it exists, so a missing logo does
            // not stop the background from being replaced.
            try
            {
                //启动时修改启动背景图片
                string logoFilePath = AppDomain.CurrentDomain.BaseDirectory + "Image/Login/logo.png";
                string backgroundFilePath = AppDomain.CurrentDomain.BaseDirectory + "Image/Login/background.png";
                if (System.IO.File.Exists(logoFilePath))
                {
                    logoImage.Source = new BitmapImage(new Uri(logoFilePath, UriKind.Absolute));
                }
                if (System.IO.File.Exists(backgroundFilePath))
                {
                    backgroundImage.Source = new BitmapImage(new Uri(backgroundFilePath, UriKind.Absolute));
                }
            }
            catch
            {
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when `result` is false. A failed login leaves the window as it is.
        /// </summary>
        private void OnLoginSuccessed(bool result)
        {
            Common.Tools.CommandLog.GetLog().WriteLog(string.Format("LoginWindow OnLogin result={0}", result));
            if (result)
            {
                // BeginInvoke queues the work on the UI thread, because the message may arrive
                // from another thread. The login window is hidden rather than closed, so it stays
                // alive after the main window appears.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Common.Tools.CommandLog.GetLog().WriteLog("LoginWindow Hide");
                    this.Hide();
                    Window mainWindow = IocFactory.ViewIocFactory.GetInstance("MainWindow", false) as Window;
                    Common.Tools.CommandLog.GetLog().WriteLog("MainWindow start to show");
                    mainWindow.Show();
                    // Only resolves the VideoPromptWindow view from the factory. The returned
                    // instance is not kept or shown here.
                    IocFactory.ViewIocFactory.GetInstance("VideoPromptWindow", false);
                }));
            }
        }

        /// <summary>
        /// Blocks the calling thread until the authorization dialog closes. CheckBeginInvokeOnUI
        /// runs the action directly when already on the UI thread, and otherwise queues it. Either
        /// way, the latch is released in `finally` once ShowDialog returns or throws.
        /// </summary>
        private void ShowYiWangXinQrcode(object obj)
        {
            string imageBase64String = null;
            string message = null;
            // Can block for several seconds, because GetQrcodeInfo sleeps between retries. This
            // runs before any UI work is queued.
            GetImageBase64StringAndMessage(ref imageBase64String, ref message);

            System.Threading.CountdownEvent latch = new System.Threading.CountdownEvent(1);
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    PelveNo.Instance.WriteLog(string.Format("LoginWindow YiWangXinQrcodeAuthorizationWindow start to show"));
                    authorizationQrcodeWindow?.Close();
                    authorizationQrcodeWindow = new YiWangXinQrcodeAuthorizationWindow();
                    authorizationQrcodeWindow.Owner = this;
                    authorizationQrcodeWindow.ShowDialog();
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog(string.Format("LoginWindow ShowYWXAuthorizationQrcode  exception.message={0}", ex.Message));
                }
                finally
                {
                    latch.Signal();
                }
            }));
            latch.Wait();
        }

        /// <summary>
        /// Starts from the default failure message, and only a status of "0" supplies image data.
        /// Example: if rtv is 0 and status is "2" with message "busy", `imageBase64String` keeps
        /// the caller's value and `message` becomes "busy". If status is "2" and the message is
        /// empty, the default message stays and the case is only logged.
        /// </summary>
        private void GetImageBase64StringAndMessage(ref string imageBase64String, ref string message)
        {
            message = "获取“自动授权二维码”失败，请联系管理员，或手动授权。";
            CaSelfSignPic data = null;
            int rtv = GetQrcodeInfo(ref data);
            if (rtv != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("LoginWindow GetImageBase64StringOrMessage rtv=={0}", rtv));
            }
            else if (data == null)
            {
                PelveNo.Instance.WriteLog("LoginWindow GetImageBase64StringOrMessage data==null");
            }
            else if (data.status == "0")
            {
                imageBase64String = data.data;
            }
            else if (!string.IsNullOrEmpty(data.message))
            {
                message = data.message;
            }
            else
            {
                PelveNo.Instance.WriteLog("LoginWindow GetImageBase64StringOrMessage (data.status != 0 &&string.IsNullOrEmpty(data.message))");
            }
        }

        /// <summary>
        /// 失败重试3次
        /// </summary>
        private int GetQrcodeInfo(ref CaSelfSignPic data)
        {
            GetCaSelfSignPicParam param = new GetCaSelfSignPicParam();
            param.account = RALTEVEX.Domain.DoctorDmn.Instance.account;
            int rtv = -1;
            // The account comes from DoctorDmn at call time, so every attempt sends the same
            // parameter.
            for (int i = 0; i < 3; ++i)
            {
                try
                {
                    // If the call throws, `rtv` keeps its earlier value: -1 on the first attempt,
                    // or the previous attempt's result after that. A thrown call is therefore
                    // counted as a failure.
                    rtv = BusinessModule.WebService.APPMWebService.GetInstance().GetCaSelfSignPic(param, ref data);
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog(string.Format("LoginWindow GetQrcodeInfo exception.message={0}", ex.Message));
                }
                // Only a return value of 0 ends the retries early. Any other code, or an
                // exception, leads to a one-second sleep and another try.
                if (rtv == 0) { break; }
                Thread.Sleep(1000);
            }
            return rtv;
        }

        #endregion

        #region Finger

        /// <summary>
        /// Moves to the finger-comparison page of whichever panel is visible. FingerLogin is
        /// checked first. If neither panel is visible, nothing changes, and any UI exception is
        /// swallowed.
        /// </summary>
        private void StartFingerCompare(LoginViewModel loginVM)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    if (FingerLogin.Visibility == Visibility.Visible)
                    {
                        FingerPage1.Visibility = Visibility.Hidden;
                        FingerPage2.Visibility = Visibility.Visible;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        FaceFingerPage1.Visibility = Visibility.Hidden;
                        FaceFingerPage2.Visibility = Visibility.Hidden;
                        FaceFingerPage3.Visibility = Visibility.Visible;
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// Reverses StartFingerCompare by returning the visible panel to its first page.
        /// </summary>
        private void FingerCompareCancel(object obj)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    if (FingerLogin.Visibility == Visibility.Visible)
                    {
                        FingerPage1.Visibility = Visibility.Visible;
                        FingerPage2.Visibility = Visibility.Hidden;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        FaceFingerPage1.Visibility = Visibility.Visible;
                        FaceFingerPage2.Visibility = Visibility.Hidden;
                        FaceFingerPage3.Visibility = Visibility.Hidden;
                    }
                }
                catch { }
            }));
        }

        #endregion

        #region Face

        /// <summary>
        /// A true payload does nothing. False means no face is enrolled for the account, so the
        /// face panel switches from the account field and start button to the password field and
        /// its verify buttons. ShowVerifyPasswordResult later undoes this.
        /// </summary>
        private void IsFaceExist(bool isExist)
        {
            if (!isExist)
            {
                // Uses the synchronous Dispatcher.Invoke, unlike the other handlers, so the sender
                // waits until the controls have been switched.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (FaceLogin.Visibility == Visibility.Visible)
                    {
                        faceAccount.Visibility = Visibility.Hidden;
                        facePassword.Visibility = Visibility.Visible;
                        verifyPasswordBtnsContainer.Visibility = Visibility.Visible;
                        faceStartBtn.Visibility = Visibility.Hidden;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        faceFingerAccount.Visibility = Visibility.Hidden;
                        faceFingerPassword.Visibility = Visibility.Visible;
                        verifyPasswordBtnsContainer2.Visibility = Visibility.Visible;
                        faceStartBtn2.Visibility = Visibility.Hidden;
                    }
                }));
            }
        }

        /// <summary>
        /// Shows the comparing page and hands the view model the handle of the matching host
        /// control, `remote` for the face panel and `remote2` for the face-and-finger panel. Error
        /// tips are cleared after either branch, even when neither panel is visible.
        /// </summary>
        private void StartFaceCompare(LoginViewModel loginVM)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    if (FaceLogin.Visibility == Visibility.Visible)
                    {
                        FacePage1.Visibility = Visibility.Hidden;
                        FacePage2.Visibility = Visibility.Visible;
                        FacePage3.Visibility = Visibility.Hidden;

                        loginVM.StartFaceCompare(this.remote.Handle);
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        FaceFingerPage1.Visibility = Visibility.Hidden;
                        FaceFingerPage2.Visibility = Visibility.Visible;
                        FaceFingerPage3.Visibility = Visibility.Hidden;

                        loginVM.StartFaceCompare(this.remote2.Handle);
                    }
                    loginVM.ErrorTips = "";
                    loginVM.FaceErrorTips = "";
                }
                catch { }
            }));
        }

        /// <summary>
        /// In the face panel, a pass shows the third page. In the face-and-finger panel, all three
        /// pages are hidden and the view model's ChangeFingerLoginCommand runs, but only if the
        /// payload is a LoginViewModel whose command is set.
        /// </summary>
        private void FaceComparePass(Object obj)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    if (FaceLogin.Visibility == Visibility.Visible)
                    {
                        FacePage1.Visibility = Visibility.Hidden;
                        FacePage2.Visibility = Visibility.Hidden;
                        FacePage3.Visibility = Visibility.Visible;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        FaceFingerPage1.Visibility = Visibility.Hidden;
                        FaceFingerPage2.Visibility = Visibility.Hidden;
                        FaceFingerPage3.Visibility = Visibility.Hidden;
                        (obj as LoginViewModel)?.ChangeFingerLoginCommand?.Execute(null);
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// Returns the visible panel to its first page, hiding the comparing and result pages.
        /// </summary>
        private void FaceCompareCancel(Object obj)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    if (FaceLogin.Visibility == Visibility.Visible)
                    {
                        FacePage1.Visibility = Visibility.Visible;
                        FacePage2.Visibility = Visibility.Hidden;
                        FacePage3.Visibility = Visibility.Hidden;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        FaceFingerPage1.Visibility = Visibility.Visible;
                        FaceFingerPage2.Visibility = Visibility.Hidden;
                        FaceFingerPage3.Visibility = Visibility.Hidden;
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// Resets the visible panel to its first page and shows the error text in faceErrortips for
        /// either panel. In the face-and-finger branch, FaceFingerPage3 is not changed.
        /// </summary>
        private void FaceCompareError(string error)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                try
                {
                    if (FaceLogin.Visibility == Visibility.Visible)
                    {
                        FacePage1.Visibility = Visibility.Visible;
                        FacePage2.Visibility = Visibility.Hidden;
                        FacePage3.Visibility = Visibility.Hidden;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        FaceFingerPage1.Visibility = Visibility.Visible;
                        FaceFingerPage2.Visibility = Visibility.Hidden;
                    }
                    faceErrortips.Text = error;
                }
                catch { }
            }));
        }

        #endregion

        /// <summary>
        /// Opens the password-change window without a modal wait and without setting an owner.
        /// </summary>
        private void modifyPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            ModifyPasswordWindow modifyPasswordWindow = new ModifyPasswordWindow();
            modifyPasswordWindow.Show();
        }

        private void minBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Only a true result has any effect. On true, it opens a modal FaceRegister for the text
        /// in faceAccount, and restores the start button only if the dialog returns true.
        /// </summary>
        private void ShowVerifyPasswordResult(bool result)
        {
            if (result)
            {
                // Closes an earlier registration dialog only while it is the active window, before
                // the field is overwritten.
                if (faceRegister != null && faceRegister.IsActive)
                    faceRegister.Close();
                faceRegister = new FaceRegister(faceAccount.Text);
                if (faceRegister.ShowDialog() == true)
                {
                    if (FaceLogin.Visibility == Visibility.Visible)
                    {
                        verifyPasswordBtnsContainer.Visibility = Visibility.Hidden;
                        faceStartBtn.Visibility = Visibility.Visible;
                    }
                    else if (FaceFingerLogin.Visibility == Visibility.Visible)
                    {
                        verifyPasswordBtnsContainer2.Visibility = Visibility.Hidden;
                        faceFingerAccount.Visibility = Visibility.Visible;
                        faceFingerPassword.Visibility = Visibility.Hidden;
                        faceStartBtn2.Visibility = Visibility.Visible;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Restores the face panel to its account-entry state, reversing what IsFaceExist set when
        /// no face was found.
        /// </summary>
        private void faceCancleBtn_Click(object sender, RoutedEventArgs e)
        {
            faceErrortips.Text = "";
            faceAccount.Visibility = Visibility.Visible;
            facePassword.Visibility = Visibility.Hidden;
            verifyPasswordBtnsContainer.Visibility = Visibility.Hidden;
            faceStartBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Does the same as faceCancleBtn_Click, but for the controls of the face-and-finger panel.
        /// </summary>
        private void FaceCancleBtn2_Click(object sender, RoutedEventArgs e)
        {
            faceFingerErrorTips.Text = "";
            faceFingerAccount.Visibility = Visibility.Visible;
            faceFingerPassword.Visibility = Visibility.Hidden;
            verifyPasswordBtnsContainer2.Visibility = Visibility.Hidden;
            faceStartBtn2.Visibility = Visibility.Visible;
        }
    }

    #region Converter

    /// <summary>
    /// One-way converter that turns a non-empty string into its characters. For example, "abc"
    /// becomes a char array of 'a', 'b' and 'c'. Null, non-string values and empty strings all give
    /// null.
    /// </summary>
    public class StringToIEnumerableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            string str = value as string;
            if (string.IsNullOrEmpty(str))
                return null;

            // ToArray comes from LINQ over the string's characters and produces a new char array.
            return str.ToArray();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back to the source is not supported, so this converter is only usable in
            // one-way bindings.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// One-way converter from a Base64 string to an image. Null, non-string or empty input gives
    /// null, and so does any exception thrown by ConvertHelper, which lets a bad string leave the
    /// image empty instead of failing the binding.
    /// </summary>
    public class Base64StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string base64str = value as string;
                if (!string.IsNullOrEmpty(base64str))
                    return ConvertHelper.ConvertBase64ToImage(base64str);
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Throws for the same reason as the string converter: only source-to-target binding is
        /// supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    #endregion
}
