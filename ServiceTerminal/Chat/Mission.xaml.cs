/*
 * Shows a popup that announces an incoming task. On load it starts a looping ring and fills the
 * source labels from the business-domain singletons, according to the kind of business. Accepting
 * the task with the button, Enter or Space hands it to the shared business object and closes the
 * window, and closing stops the ring. When the TestMode setting reads "1", the window accepts the
 * task itself as soon as it loads, without ringing or filling labels. ShowUserInfo queues its
 * label update onto the window's dispatcher, so it can be called from other threads.
 */
namespace WorkStation.UI.Chat {
    using System;
    using System.Windows;
    using System.Media;
    using global::Common.Tools;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.ComponentModel;

    /// <summary>
    /// Mission.xaml 的交互逻辑
    /// </summary>
    public partial class Mission : Window {
        private SoundPlayer ringer;
        private bool bAuto = false;
        /// <summary>
        /// Shared business singleton; both the accept button and the automatic test-mode path call
        /// ReceiveTask on it.
        /// </summary>
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        public Mission() {
            InitializeComponent();

            try {
                // Only the exact string "1" turns auto mode on; any failure reading the config,
                // such as a missing file or key, falls back to manual mode.
                this.bAuto = global::Common.Tools.ConfigHelper.GetXmlConfig("FunctionConfig.xml", "TestMode") == "1";
            } catch {
                this.bAuto = false;
            }
        }

        private void BtnRecvTask_Click(object sender, RoutedEventArgs e) {
            UILog.GetLog().WriteLog("BtnRecvTask_Click");
            business.ReceiveTask();
            UILog.GetLog().WriteLog("business.ReceiveTask Command Added");
            // Closing raises Window_Closing, which stops the looping ring started in
            // Window_Loaded.
            this.Close();
        }

        public void ShowUserInfo(RALTEVEX.Domain.WebService.PhoneUser user) {
            // BeginInvoke queues the update on the window's dispatcher and returns at once, so a
            // caller on another thread does not block and the labels change later on the UI
            // thread.
            Dispatcher.BeginInvoke(new Action(() => {
                if (user != null) {
                    // When IsWxQuickPres() holds, the business source name is shown; otherwise the
                    // user's nickname is shown.
                    string showName = RALTEVEX.Domain.BusinessDmn.Instance.IsWxQuickPres() ? RALTEVEX.Domain.BusinessDmn.Instance.BusinessSourceName : RALTEVEX.Domain.UserDmn.Instance.NickName;
                    // The red paid-user label is chosen when videoPayId is positive, or when
                    // IsWxBusiness() holds and wxParam carries a positive actCouponId; a null
                    // wxParam makes the null-conditional yield null, which compares false, so the
                    // plain black label is used.
                    if (RALTEVEX.Domain.BusinessDmn.Instance.videoPayId > 0 ||
                        (RALTEVEX.Domain.BusinessDmn.Instance.IsWxBusiness() && RALTEVEX.Domain.BusinessDmn.Instance.wxParam?.actCouponId > 0)) {
                        //这里是私域代金券处理
                        this.UserName.Foreground = Brushes.Red;
                        this.UserName.Text = "来自付费用户：" + showName;
                    } else {
                        this.UserName.Foreground = Brushes.Black;
                        this.UserName.Text = "来自：" + showName;
                    }
                } else {
                    UILog.GetLog().WriteLog("Mission ShowUserInfo user==null");
                }
            }));
        }

        public void ShowStoreInfo() {
            // A store ID of zero or less means no store is known, so the label is left as it was
            // and only a log line is written.
            if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0) {
                this.UserName.Text = "来自：" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
            } else {
                UILog.GetLog().WriteLog("Mission ShowStoreInfo StoreDmn.Instance.ID <= 0");
            }
        }

        /// <summary>
        /// Two pairs of package names each map to their own warning text; any other value,
        /// including null, yields the empty string, which Window_Loaded treats as a reason to hide
        /// the app label.
        /// </summary>
        public string GetAppName(string appName) {
            string appBusinessName = "";
            if (appName == "com.valrator.dongya" || appName == "net.DalvaniaApp.DongYa") {
                appBusinessName = "示例甲设备，请勿出现”微问诊”词语";
            } else if (appName == "com.eldenor.app" || appName == "com.garvivio.NORSALOR") {
                appBusinessName = "示例乙设备，请勿出现”微问诊”词语";
            }
            return appBusinessName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                this.lbBusiType.Visibility = Visibility.Hidden;
                this.Activate();
                // In test mode the task is accepted at once and the window closes without ringing
                // or filling any label.
                if (bAuto) {
                    business.ReceiveTask();
                    Close();
                } else {
                    // The player instance comes from the domain singleton and is kept in the
                    // ringer field so Window_Closing can stop the same instance.
                    ringer = RALTEVEX.Domain.BusinessDmn.Instance.BusiComeSoundPlayer;
                    ringer.PlayLooping();
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsAppBusiness()) {
                        if (RALTEVEX.Domain.BusinessDmn.Instance.channel == "fsk") {
                            this.AppName.Text = "示例丙";
                        } else if (RALTEVEX.Domain.BusinessDmn.Instance.channel == "yjb") {
                            this.AppName.Text = "示例丁设备";
                        } else {
                            this.AppName.Text = this.GetAppName(RALTEVEX.Domain.BusinessDmn.Instance.appName);
                        }
                        // The isTaiji flag overrides whatever text the channel or package name
                        // chose above.
                        if (RALTEVEX.Domain.BusinessDmn.Instance.isTaiji) {
                            AppName.Text = "示例戊设备";
                        }
                        // The app label is shown only when some text was chosen; an unrecognised
                        // package name leaves it empty and hidden.
                        if (!string.IsNullOrEmpty(AppName.Text)) {
                            this.lbApp.Visibility = Visibility.Visible;
                        } else {
                            this.lbApp.Visibility = Visibility.Hidden;
                        }
                        this.UserName.Text = "来自：" + RALTEVEX.Domain.UserDmn.Instance.NickName;
                    } else if (RALTEVEX.Domain.BusinessDmn.Instance.IsPcBusiness() || RALTEVEX.Domain.BusinessDmn.Instance.IsGZTBusiness()) {
                        if (RALTEVEX.Domain.BusinessDmn.Instance.secBusinessType > 0) {
                            // The business-type label stays hidden, as set at the start of this
                            // method, unless this lookup returns non-empty text.
                            var desc = RALTEVEX.Domain.Command.PCBusiTypeDic.Instance[RALTEVEX.Domain.BusinessDmn.Instance.secBusinessType];
                            if (!string.IsNullOrEmpty(desc)) {
                                this.lbBusiType.Visibility = Visibility.Visible;
                                this.busiType.Text = string.Format("业务类型：{0}", desc);
                            }
                        }
                        if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0) {
                            this.UserName.Text = "来自：" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
                        } else {
                            UILog.GetLog().WriteLog("Mission Window_Loaded StoreDmn.Instance.ID <= 0");
                        }
                    } else if (RALTEVEX.Domain.BusinessDmn.Instance.onlyPicture) {
                        // onlyPictureType picks the name source: "2" and "6" use picBusinessInfo's
                        // store name, "3" and "4" the store singleton's name, "5" a fixed text,
                        // and any other value leaves the label untouched; a null picBusinessInfo
                        // gives just the prefix.
                        if (RALTEVEX.Domain.BusinessDmn.Instance.onlyPictureType == "2") {
                            this.UserName.Text = "来自：" + RALTEVEX.Domain.BusinessDmn.Instance.picBusinessInfo?.storeName;
                        } else if (RALTEVEX.Domain.BusinessDmn.Instance.onlyPictureType == "3"
                            || RALTEVEX.Domain.BusinessDmn.Instance.onlyPictureType == "4") {
                            this.UserName.Text = "来自：" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
                        } else if (RALTEVEX.Domain.BusinessDmn.Instance.onlyPictureType == "5") {
                            this.UserName.Text = "来自：药房网";
                        }  else if (RALTEVEX.Domain.BusinessDmn.Instance.onlyPictureType == "6") {
                            this.UserName.Text = "来自：" + RALTEVEX.Domain.BusinessDmn.Instance.picBusinessInfo?.storeName;
                        }
                    } else {
                        UILog.GetLog().WriteLog("Mission Window_Loaded 未知业务");
                    }
                }
            } catch (Exception eLoaded) {
                // Any exception while loading is only logged, so the window stays open with
                // whatever labels were set before the failure.
                UILog.GetLog().WriteLog(eLoaded.ToString());
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                if (e.LeftButton == MouseButtonState.Pressed) {
                    // DragMove throws when the left button is not down, which the check and the
                    // catch both guard against.
                    this.DragMove();
                }
            } catch (Exception mouseDownEx) {
                UILog.GetLog().WriteLog(mouseDownEx.ToString());
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            try {
                // In test mode ringer was never assigned, so Stop throws here; the exception is
                // only logged and closing goes ahead either way.
                ringer.Stop();
            } catch (Exception closingEx) {
                UILog.GetLog().WriteLog(closingEx.ToString());
            }
        }

#region 处理微问诊任务
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                // Enter and Space accept the task exactly as the button does; null is passed for
                // the event args, which BtnRecvTask_Click does not read.
                if (e.Key == Key.Return || e.Key == Key.Space) {
                    this.BtnRecvTask_Click(this, null);
                }
            } catch (Exception wxKeyEx) {
                UILog.GetLog().WriteLog(wxKeyEx.ToString());
            }
        }
#endregion

    }
}
