/*
 * Hosts the video consultation window and reacts to application-wide MvvmLight messages that
 * start, end and annotate a consultation. Each handler is registered in the constructor under a
 * string token and moves its UI work onto this window's dispatcher. Tip and error handlers open
 * shared singleton windows and also forward the text on the "ShowInteractionError" token.
 * PrepareEndTask and PrepareRecommandDurgs check the patient info control and answer on "…Over"
 * tokens. The remaining code persists and applies one of three arrangements of ContentGrid1..3
 * inside GridParent1..3.
 */
using BusinessModule;
using CefSharp;
using RALTEVEX.ChatUI.Views;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Utility;
using RALTEVEX.UCtrl;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Resources;

namespace RALTEVEX.ChatUI
{
    /// <summary>
    /// VideoConsultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoConsultWindow : Window
    {
        /// <summary>
        /// Tracks which of the three arrangements is currently applied. It starts at 1, so choosing
        /// layout 1 before any other only unchecks the other two boxes.
        /// </summary>
        private int LayoutIndex = 1;
        /// <summary>
        /// A single image viewer is created with the window and reused: it is shown or hidden,
        /// never recreated.
        /// </summary>
        private ImageViewWindow imageViewWindow = new ImageViewWindow();
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        Window window2;
        Window window3;
        public VideoConsultWindow()
        {
            InitializeComponent();
            // The recipient is this window and each token selects one handler. Handlers may run on
            // the sender's thread, which is why each one touches controls only through the
            // dispatcher.
            Messenger.Default.Register<bool>(this, "PrepareEndTask", PrepareEndTask);
            Messenger.Default.Register<bool>(this, "PrepareRecommandDurgs", PrepareRecommandDurgs);
            Messenger.Default.Register<string>(this, "ShowUpLoadImageByUrl", ShowUpLoadImageByUrl);
            Messenger.Default.Register<bool>(this, "ConfirmWindowHide", HideConfirmWindow);

            // A new task resets the view: it closes leftover image and drug detail popups, shows
            // the speed panel again and clears the status text that EndBusiness left visible.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    imageViewWindow.Hide();
                    Views.DrugControls.DrugDetailWindow.Instance.Visibility = System.Windows.Visibility.Collapsed;
                    AAndVSpeedContainer.Visibility = System.Windows.Visibility.Visible;
                    ConsultStatusPrompt.Text = "";
                    ConsultStatusPrompt.Visibility = System.Windows.Visibility.Hidden;
                });
            });

            Messenger.Default.Register<ResultEventArgs>(this, "EndBusiness", EndBusiness);
            // ReceiveTask puts the exception message, if the payload is one, into
            // ConsultStatusPrompt. EndBusiness later checks that text before overwriting it. A
            // non-exception payload sets the text to null.
            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", (error) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // For these two business kinds the video window is not used, so it is hidden
                    // as soon as the task is received.
                    if (BusinessDmn.Instance.IsBravoLorBusiness() || BusinessDmn.Instance.IsModeCBusiness())
                    {
                        PelveNo.Instance.WriteLog("ReceiveTask 药房网或者C模式业务，隐藏VideoConsultWindow");
                        this.Hide();
                    }
                    ConsultStatusPrompt.Text = (error.data as Exception)?.Message;
                });
            });
            Messenger.Default.Register<string>(this, "ShowSexOrDiagnosisError", ShowSexOrDiagnosisError);

            Messenger.Default.Register<string>(this, "ShowRegionTips", ShowRegionTips);
            Messenger.Default.Register<string>(this, "ShowBusiTypeTips", ShowBusiTypeTips);
            Messenger.Default.Register<string>(this, "ShowDoctZoneTips", ShowDoctZoneTips);

            video.parentWindowName = "VideoConsultWindow";
        }

        private void ShowSexOrDiagnosisError(string errorStr)
        {
            // Invoke is synchronous, so the caller waits until the warning prompt has been
            // configured and made visible.
            this.Dispatcher.Invoke(() =>
            {
                ConfirmationPromptWindow.Instance.SetProperty(errorStr, true, Views.ImageType.warn, true);
                ConfirmationPromptWindow.Instance.Visible();
            });
        }
        /// <summary>
        /// 弹框提示 药店区域提示
        /// </summary>
        /// <param name="regionTips"></param>
        private void ShowRegionTips(string regionTips)
        {
            PelveNo.Instance.WriteLog($"VM ShowRegionTipscallback showRetionTips:{regionTips}");
            // The text is first forwarded as an interaction message and then shown in the region
            // notice dialog on the UI thread.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>($"药店区域提示信息: {regionTips}", "ShowInteractionError");
            this.Dispatcher.Invoke(() =>
            {
                RegionTipsNoticeWindow.Instance.ShowRegionTips("药店区域提示信息", regionTips);
                PelveNo.Instance.WriteLog($"RegionTipsNoticeWindow showRetionTips:{regionTips}");


            });
        }

        /// <summary>
        /// Each condition is checked on its own, so one call can raise several notices. For
        /// example, IsNeedShowBusiTypeDiag and IsMInsuranceBusiness both true send regionTips twice
        /// on "ShowInteractionError" but open the dialog only once.
        /// </summary>
        private void ShowBusiTypeTips(string regionTips)
        {
            PelveNo.Instance.WriteLog($"VM ShowBusiTypeTips进入，IsNeedShowBusiTypeDiag : {BusinessDmn.Instance.IsNeedShowBusiTypeDiag}");
            // With presAuditType 1 a fixed business notice is only forwarded as a message; no
            // dialog opens because isShowDialog is false.
            if (BusinessDmn.Instance.presAuditType == 1)
            {
                string str = "本业务是" + "华东远景" + "业务！";
                ShowBusiNoticeInfo(str, false);
            }

            if (BusinessDmn.Instance.IsNeedShowBusiTypeDiag)
            {
                ShowBusiNoticeInfo(regionTips);
            }
            if (BusinessDmn.Instance.IsMInsuranceBusiness)
            {
                ShowBusiNoticeInfo(regionTips, false);
            }
            //取药公告提示
            if (RALTEVEX.Domain.Business.StoreDmn.Instance.IsNotice && !string.IsNullOrEmpty(RALTEVEX.Domain.Business.StoreDmn.Instance.notice))
            {
                PelveNo.Instance.WriteLog($"ShowBusiTypeTips进入 StoreDmn.Instance.IsNotice = true");
                ShowBusiNoticeInfo(RALTEVEX.Domain.Business.StoreDmn.Instance.notice);
            }
        }
        /// <summary>
        /// The message is always sent. The dialog is opened synchronously on the UI thread only
        /// when isShowDialog is true, which is the default.
        /// </summary>
        public void ShowBusiNoticeInfo(string strTips, bool isShowDialog=true)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>($"业务类型提示信息: {strTips}", "ShowInteractionError");
            if (isShowDialog)
            {
                this.Dispatcher.Invoke(() =>
                {
                    BusiTypeTipsWindow.Instance.ShowRegionTips("业务类型提示信息", strTips);
                    PelveNo.Instance.WriteLog($"ShowBusiTypeTips进入 showRetionTips:{strTips}");
                });
            }
        }
        /// <summary>
        /// 医生专区提示信息
        /// </summary>
        /// <param name="regionTips"></param>
        private void ShowDoctZoneTips(string regionTips)
        {
            PelveNo.Instance.WriteLog($"VM ShowDoctZoneTips:{regionTips}");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>($"业务提示信息: {regionTips}", "ShowInteractionError");
            this.Dispatcher.Invoke(() =>
            {
                RALTEVEX.ChatUI.Views.BusiTypeTipsWindow.Instance.ShowRegionTips("医生专区提示信息", regionTips);
            });
        }
        /// <summary>
        /// Sizes the window to the desktop work area, which excludes the taskbar, then restores the
        /// saved layout choice.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (doctorStatus != null && doctorStatus.ItemsSource != null)
            {
                doctorStatus.SelectedIndex = 0;
            }
            Rect rect = SystemParameters.WorkArea;
            this.Width = rect.Width;
            this.Height = rect.Height;


            // Only 2 and 3 change the layout. Setting IsChecked raises the box's Checked event,
            // which applies that arrangement. A parsed 1 or any other number, such as 5, is logged
            // and leaves the default; a missing or non-numeric value logs the default.
            if (int.TryParse(FunctionConfigHelper.GetValue("VideoConsultLayout"), out int index))
            {
                PelveNo.Instance.WriteLog($"VideoConsultWindow.xaml.cs  VideoConsultLayout=={index}");
                if (index==2)
                {
                    chebox2.IsChecked = true;
                }
                else if (index == 3)
                {
                    chebox3.IsChecked = true;
                }


            }
            else
            {
                PelveNo.Instance.WriteLog($"VideoConsultWindow.xaml.cs  VideoConsultLayout==1(default)");
            }

        }


        /// <summary>
        /// Declared with new, so it runs only when called through a VideoConsultWindow reference. A
        /// call through a plain Window reference skips WindowsHiden. The popup cleanup is queued
        /// and runs after the window itself is hidden.
        /// </summary>
        public new void Hide()
        {
            WindowsHiden();
            base.Hide();
        }

        /// <summary>
        /// Works only while a business is active or waiting to end; otherwise a notice is sent.
        /// SaveDrugCheck returns an array whose first element means the check passed and whose
        /// second means the region age limit blocked it. Any other result asks for complete patient
        /// info.
        /// </summary>
        private void PrepareRecommandDurgs(bool isSave = false)
        {
            BusinessModule.Business businessMoudle = BusinessModule.Business.GetInstance();
            if (businessMoudle != null && (businessMoudle.IsInBusiness() || businessMoudle.IsWaitToEnd()))
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow PrepareRecommandDurgs begin");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    object[] objs = myPatientInfoCtrl.SaveDrugCheck();
                    if ((bool)objs[0])
                    {
                        Messenger.Default.Send<bool>(true, "PrepareRecommandDurgsOver");
                    }
                    else if ((bool)objs[1]) //年龄限制
                    {
                        Messenger.Default.Send<string>("此区域超过年龄限制不可推药!", "ShowError");
                    }
                    else
                    {
                        Messenger.Default.Send<string>("请完善患者信息!", "ShowError");
                    }
                }));
            }
            else
            {
                Messenger.Default.Send<string>("不在业务中,不能推荐药品", "ShowNotice");
            }
        }

        /// <summary>
        /// 视频窗口中。结束当前的问诊业务。
        /// </summary>
        private void PrepareEndTask(bool isSave = false)
        {
            PelveNo.Instance.WriteLog("VideoConsultWindow PrepareEndTask begin");
            // All steps run later on the UI thread. Popups are closed first, even on paths that
            // return without hiding the window.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                WindowsHiden();
            // Without saving, the window hides and the int 1 is sent on "PrepareEndTaskOver".
            if (!isSave)
            {
                Hide();
                Messenger.Default.Send<int>(1, "PrepareEndTaskOver");
            }
            else
            {
                // When drugs were pushed and the risk check refuses, the end is abandoned: the
                // window stays and no "Over" message is sent.
                if (BusinessDmn.Instance.IsHavePostDrugs && !RALTEVEX.ChatUI.Views.PrescriptionRiskTipsWindow.CanPush())
                {
                    PelveNo.Instance.WriteLog("VideoConsultWindow PrepareEndTask HavePostDrugs，CanPush == false ");
                    return;
                }
                EvalWindow evalWindow = new EvalWindow();
                evalWindow.Owner = this;
                // For an assigned task the window is hidden without showing the evaluation dialog
                // or sending "PrepareEndTaskOver".
                if (StatusInfoDmn.Instance.isAssign)
                {
                    Hide();
                    return;
                }
                // ShowDialog blocks until the modal evaluation window closes. Only an explicit
                // true result continues; false or null leaves the consultation open.
                bool? r = evalWindow.ShowDialog();
                if (r != null && r == true)
                {
                    if (evalWindow.IsSave || BusinessDmn.Instance.IsHavePostDrugs) //IsHavePostDrugs 为true，表示病历自动保存
                    {
                        // If saving fails, the window stays visible and no "Over" message is sent,
                        // so the user can complete the patient info and try again.
                        if (myPatientInfoCtrl.Save())
                        {
                            Hide();
                            Messenger.Default.Send<bool>(evalWindow.IsSave, "PrepareEndTaskOver");
                        }
                        else
                        {
                            Messenger.Default.Send<string>("请完善患者信息!", "ShowError");
                        }
                    }
                    else
                    {
                        Hide();
                        Messenger.Default.Send<bool>(evalWindow.IsSave, "PrepareEndTaskOver");
                    }
                }
            }
            }));
        }



        /// <summary>
        /// 视频窗口卸载时，通知关闭视频并隐藏确认窗口。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // A null payload is sent; the token alone tells listeners to close the video.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(null, "NewUICloseVideo");
            HideConfirmWindow(true);
        }

        private void DoctorStatus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked Grid carries its DoctorStatusItem in Tag. Anything else yields null and
            // sends nothing.
            DoctorStatusItem item = (sender as Grid)?.Tag as DoctorStatusItem;
            if (item != null)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(item.Status, "DoctorStatusSelect");
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void drugControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click as handled so it does not bubble to parent elements and trigger
            // their mouse handlers.
            e.Handled = true;
        }

        public void ShowUpLoadImageByUrl(string imgUrl)
        {
            try
            {
                // Images are shown only when the consultation view handles them; otherwise the
                // request is ignored.
                if (!BusinessDmn.Instance.IsVideoConsultViewDeal)
                {
                    return;
                }
                // Owning the viewer ties it to this window. Topmost false keeps it from floating
                // above other applications. Any failure is logged and swallowed.
                imageViewWindow.Owner = this;
                imageViewWindow.Topmost = false;
                imageViewWindow.Show();
                imageViewWindow.ShowImage(imgUrl);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex);
            }
        }



        public void WindowsHiden()
        {
            // Queued with BeginInvoke, so it returns at once and the popups close once the
            // dispatcher reaches this work.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                imageViewWindow.Hide();
                RALTEVEX.ChatUI.Views.DrugControls.DrugDetailWindow.Instance.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// 三个单选  切换显示模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The index guard makes re-checking the current layout a no-op. Unchecking the
                // other boxes raises Unchecked, not Checked, so this handler does not run again.
                if (LayoutIndex != 1)
                {
                    PelveNo.Instance.WriteLog($"VideoConsultWindow.xaml.cs  VideoConsultLayout=={LayoutIndex} RadioButton_Checked");
                    // The choice is saved before the elements move, so UserControl_Loaded restores
                    // it next time. Layout 1 places ContentGrid1, 2 and 3 into GridParent1, 2 and
                    // 3 in order.
                    FunctionConfigHelper.SetValue("VideoConsultLayout", "1");
                    Layout();
                    ParentAddContent(ContentGrid1, ContentGrid2, ContentGrid3);
                    this.UpdateLayout();
                    LayoutIndex = 1;
                }


                chebox2.IsChecked = false;
                chebox3.IsChecked = false;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow.xaml.cs  RadioButton_Checked() ", ex);
            }
        }

        private void RadioButton_Checked2(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LayoutIndex != 2)
                {
                    PelveNo.Instance.WriteLog($"VideoConsultWindow.xaml.cs  VideoConsultLayout=={LayoutIndex} RadioButton_Checked2");
                    FunctionConfigHelper.SetValue("VideoConsultLayout", "2");
                    Layout();
                    // Layout 2 places ContentGrid3, ContentGrid1 and ContentGrid2 into
                    // GridParent1, 2 and 3.
                    ParentAddContent(ContentGrid3, ContentGrid1, ContentGrid2);
                    this.UpdateLayout();
                    LayoutIndex = 2;
                }


                chebox1.IsChecked = false;
                chebox3.IsChecked = false;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow.xaml.cs  RadioButton_Checked2() ", ex);
            }
        }

        private void RadioButton_Checked3(object sender, RoutedEventArgs e) 
        {
            try
            {
                if (LayoutIndex != 3)
                {
                    PelveNo.Instance.WriteLog($"VideoConsultWindow.xaml.cs  VideoConsultLayout=={LayoutIndex} RadioButton_Checked3");
                    FunctionConfigHelper.SetValue("VideoConsultLayout", "3");
                    Layout();
                    // Layout 3 places ContentGrid3, ContentGrid2 and ContentGrid1 into
                    // GridParent1, 2 and 3, reversing layout 1.
                    ParentAddContent(ContentGrid3, ContentGrid2, ContentGrid1);
                    this.UpdateLayout();
                    LayoutIndex = 3;
                }

                chebox1.IsChecked = false;
                chebox2.IsChecked = false;
            }
            catch (Exception ex) 
            {

                PelveNo.Instance.WriteLog("VideoConsultWindow.xaml.cs  RadioButton_Checked3() ", ex);
            }

        }

        /// <summary>
        /// Must run before ParentAddContent. A WPF element can have only one parent, and adding a
        /// content grid still held by another parent panel throws.
        /// </summary>
        private void Layout()
        {
            try
            {
                if (GridParent1.Children.Count > 0)
                {
                    GridParent1.Children.Clear();
                }
                if (GridParent2.Children.Count > 0)
                {
                    GridParent2.Children.Clear();
                }
                if (GridParent3.Children.Count > 0)
                {
                    GridParent3.Children.Clear();
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow.xaml.cs  Layout() ", ex);
            }
        }

        /// <summary>
        /// Expects all three parents to be empty. Any exception is logged here and not rethrown, so
        /// the caller still records the new LayoutIndex.
        /// </summary>
        private void ParentAddContent(UIElement element1, UIElement element2, UIElement element3)
        {
            try
            {

                GridParent1.Children.Add(element1);
                GridParent2.Children.Add(element2);
                GridParent3.Children.Add(element3);

            }
            catch (Exception ex) 
            {
                PelveNo.Instance.WriteLog("VideoConsultWindow.xaml.cs  ParentAddContent() ", ex);
            }
        }


        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The Grid's Tag holds the ToggleButton it stands for, so a click anywhere on the
                // grid toggles it. A null IsChecked stays null. A wrong sender or Tag throws, and
                // the exception is logged.
                ToggleButton button = (sender as Grid).Tag as ToggleButton;
                button.IsChecked = !button.IsChecked;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"VideoConsultWindow Grid_MouseLeftButtonDown_1", ex);
            }
        }

        /// <summary>
        /// The flag is not consulted: any message on "ConfirmWindowHide" hides the shared
        /// confirmation window.
        /// </summary>
        void HideConfirmWindow(bool isHide)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                RALTEVEX.ChatUI.Views.ConfirmationPromptWindow.Instance.Hide();
            }));
        }
        private void EndBusiness(ResultEventArgs eventArgs)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

              
                int status = -1;
                try
                {
                    // The unboxing cast throws for null or non-int data, leaving status at -1 and
                    // the generic message. For example, boxed 2 selects the exception text, while
                    // 7 or a string payload gives the general ended text.
                    status = (int)eventArgs.data;
                }
                catch (Exception) { }
     
                string statusStr = "";
                if (status == 0)
                {
                    statusStr = "用户结束了业务";
                }
                else if (status == 1)
                {
                    statusStr = "您结束了业务";
                }
                else if (status == 2)
                {
                    statusStr = "出现异常结束了业务";
                }
                else
                {
                    statusStr = "业务结束了";
                }

                //实时提示类-开发错误提示事件-跳转
                if (!ConsultStatusPrompt.Text.Contains("用户已被禁用") && !ConsultStatusPrompt.Text.Contains("用户所使用的卷无效") && !ConsultStatusPrompt.Text.Contains("优惠券已失效") && !ConsultStatusPrompt.Text.Contains("优惠券使用次数不足"))
                {
                    ConsultStatusPrompt.Text = statusStr;
                }

                // The speed panel is swapped for the status text, and the end button is
                // re-enabled. The NewTask handler reverses these changes for the next task.
                AAndVSpeedContainer.Visibility = System.Windows.Visibility.Hidden;
                ConsultStatusPrompt.Visibility = System.Windows.Visibility.Visible;
                EndConsult.IsEnabled = true;
            }));
        }

    }

}
