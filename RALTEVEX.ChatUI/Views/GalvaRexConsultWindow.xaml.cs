/*
 * Code-behind for a consultation window where a prescription is reviewed, confirmed or refused,
 * and where drug instructions and uploaded images can be viewed, plus one-way value converters
 * that format prescription fields for its bindings. The window listens on the default MVVM Light
 * messenger for business-end, wait-mask and image messages, and it sends notices and chosen
 * diagnoses back through the same messenger. Most UI changes are queued on the dispatcher with
 * BeginInvoke, so the message handlers can be reached from any thread. The window is hidden rather
 * than closed, so its image viewer and instruction-request flag persist between businesses.
 * HideWindow clears both viewer windows and that flag before refuse, confirm or business end goes
 * on.
 */
using RALTEVEX.ChatUI.ViewModels;
using RALTEVEX.ChatUI.Views.DrugControls;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Log;
using RALTEVEX.Trade.OldWebService;
using RALTEVEX.UCtrl;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// GalvaRexConsultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GalvaRexConsultWindow : Window
    {
        /// <summary>
        /// One viewer is created with the window and reused for every image; HideWindow hides it
        /// but never replaces it.
        /// </summary>
        private ImageViewWindow imageViewWindow = new ImageViewWindow();
        /// <summary>
        /// Set while a drug instruction is being fetched or shown, so repeated clicks do not start
        /// parallel requests; HideWindow and every path of the click handler clear it.
        /// </summary>
        private bool isGetInstruction = false;
        public GalvaRexConsultWindow()
        {
            InitializeComponent();

            // Each registration is keyed by a string token, so only messages sent with that exact
            // token reach these handlers.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register <int>(this, "YaoFangWBusinessEnd", OnBusinessEnd);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "YaoFangWShowWait", OnShowWait);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "YaoFangWHideWait", OnHideWait); 
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ShowUpLoadImageByUrl", ShowUpLoadImageByUrl);
            video.parentWindowName = "GalvaRexConsultWindow";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // WorkArea is the primary screen minus the taskbar, so the window fills the usable
            // desktop without covering it.
            Rect areaRect = SystemParameters.WorkArea;

            Width = areaRect.Width;
            Height = areaRect.Height;
        }

        /// <summary>
        /// 业务结束
        /// </summary>
        private void OnBusinessEnd(int code)
        {
            // BeginInvoke queues the work on the window's thread, so senders on other threads
            // neither block nor touch controls directly.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Teardown runs only when the window is showing; a hidden window is left as it
                    // is, but the finally block below still runs.
                    if (Visibility == Visibility.Visible)
                    {
                        waitMask.Visibility = Visibility.Collapsed;

                        refusePannel.Reset();
                        refusePannel.Visibility = Visibility.Collapsed;

                        // Ends any confirm dialog still open before the window hides.
                        ConfirmModuleWindow.End();

                        HideWindow();

                        this.Hide();

                        // Code 0 ends quietly; 1 reports a user cancel; any other value reports an
                        // abnormal end. For example, code 2 sends the abnormal-end notice.
                        if (code != 0)
                        {
                            string reason = "业务已结束";
                            if (code == 1)
                            {
                                reason = "用户已取消业务";
                            }
                            else
                            { 
                                reason = "出现异常业务已结束";
                            }

                            // 通知显示
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(reason, "ShowNotice");
                        }
                    }
                }
                finally
                { 
                    // Runs whether or not the window was visible and even if a step above throws,
                    // so the worker's end step is always reached.
                    Busi.Manager.CommandWorker.Instance.FinallyEndImp();
                }
               
            }));
        }

        private void BtnRefuse_Click(object sender, RoutedEventArgs e)
        {
            // Viewer windows are hidden even when authorization fails and the refuse panel stays
            // closed.
            HideWindow();

            if (!DoctorDmn.Instance.IsYWXAuthorizationSuccess())
            {
                return;
            }

            // 显示拒绝诊疗界面
            this.refusePannel.Visibility =  Visibility.Visible;
        }

        /// <summary>
        /// Order matters: prescription validity is checked first, then authorization, then the
        /// final confirmation dialog, and the business is confirmed only after all three pass.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            HideWindow();

            // 首先检查处方信息是否合法
            var vm = (DataContext as RHYaoFangConsultViewModel);
            // A missing view model is only logged; the checks below are then skipped, and vm?.
            // makes the final confirm a no-op.
            if (vm == null)
            {
                PelveNo.Instance.WriteLog("GalvaRexConsultWindow BtnConfirm_Click vm==null");
            }

            string checkMessage;
            if (vm != null && !vm.CheckPrescription(out checkMessage))
            {
                ConfirmModuleWindow.DoModule("处方信息不合法，禁止开方",
                    checkMessage,
                    ImageType.warn,
                    "确定",
                    null);

                return;
            }

            if (!DoctorDmn.Instance.IsYWXAuthorizationSuccess())
            {
                return;
            }

            // 提示：处方开出后不可修改撤回！请检查确认
            if (!ConfirmModuleWindow.DoModule("确定要开具此处方吗？", 
                    "处方开具后不可修改撤回，请检查确认", 
                    ImageType.doubt, 
                    "取消", 
                    "开具"))
            {
                // 执行业务
                vm?.ConfirmBusiness();
            }

        }

        /// <summary>
        /// Returns true, after posting a notice, when no diagnosis is chosen or more than three
        /// are; for example two diagnoses return false and four return true. A DataContext of
        /// another type throws instead.
        /// </summary>
        private bool IsDiagnosisCountOutOfLimit()
        {
            var vm = (DataContext as RHYaoFangConsultViewModel);
            if (vm == null)
            {
                throw new Exception("GalvaRexConsultWindow IsDiagnosisCountOutOfLimit vm==null");
            }

            if (vm.Diagnosis == null || vm.Diagnosis.Count <= 0)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("请选择诊断", "ShowNotice");
                return true;
            }

            if (vm.Diagnosis.Count > 3)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("最多只能选择三种诊断", "ShowNotice");
                return true;
            }

            return false;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as RHYaoFangConsultViewModel)?.CancelBusiness();
            this.Hide();
        }

        /// <summary>
        /// 通知界面进行处理
        /// 在此进行UI更新
        /// </summary>
        public void DoNew()
        {
            // Video use depends on the business type; for other businesses the wait mask stays up
            // until PresData has arrived.
            var vm = (DataContext as RHYaoFangConsultViewModel);
            if (!BusinessDmn.Instance.IsWxAudioOrVideoBusiness)
            {
                vm.IsUseVideo = false;
                if (vm?.PresData == null)
                {
                    ShowWait("正在获取业务数据，请稍等...");
                    return;
                }
            }
            else
            {
                vm.IsUseVideo = true;
            }
        }

        /// <summary>
        /// 显示等待遮罩
        /// </summary>
        private void OnShowWait(string message)
        {
            ShowWait(message);
        }

        /// <summary>
        /// 隐藏等待遮罩
        /// </summary>
        private void OnHideWait(object obj)
        {
            HideWait();
        }

        /// <summary>
        /// 显示等待遮罩
        /// </summary>
        private void ShowWait(string message)
        {
            // Both the message and the visibility are set inside one queued action, so the mask
            // never appears with a stale message.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                waitMask.SetMessage(message);
                waitMask.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 隐藏等待遮罩
        /// </summary>
        private void HideWait()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                waitMask.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// 不修改 医生诊断
        /// </summary>
        private void Diagnosis_UnchangeAble(object sender, RoutedEventArgs e)
        {
            DiagnosisChangeableArea.Visibility = Visibility.Collapsed;
            DiagnosisUnchangeableArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 修改 医生诊断
        /// </summary>
        private void Diagnosis_ChangeAble(object sender, RoutedEventArgs e)
        {
            DiagnosisChangeableArea.Visibility = Visibility.Visible;
            DiagnosisUnchangeableArea.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 搜索诊断结果
        /// </summary>
        private void SearchDiagnosisCtrl_OnSelectDiagnos(object sender, RoutedEventArgs e)
        {
            // The selected diagnosis comes in the custom event args' data; either cast failing is
            // logged and the selection is dropped.
            Tools.FtRoutedEventArgs args = e as Tools.FtRoutedEventArgs;
            if (args == null)
            {
                PelveNo.Instance.WriteLog("GalvaRexConsultWindow SearchDiagnosisCtrl_OnSelectDiagnos args == null");
                return;
            }

            TentativeDiagnosis diagnosis = args.data as TentativeDiagnosis;
            if (diagnosis == null)
            {
                PelveNo.Instance.WriteLog("GalvaRexConsultWindow SearchDiagnosisCtrl_OnSelectDiagnos diagnosis == null");
                return;
            }

            // The window does not change the diagnosis list itself; the view model listening on
            // this token adds it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<TentativeDiagnosis>(diagnosis, "AddDiagnosisToYaoFangVM");
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var image = sender as Image;
            if(image == null)
            {
                return;
            }
            // Swaps a broken image for the packaged load-failed icon from the images resource
            // assembly.
            image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/32px/图片加载失败@2x.png", UriKind.RelativeOrAbsolute));
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string imageUrl = null;

            var imageElement = sender as FrameworkElement;
            if(imageElement == null)
            {
                PelveNo.Instance.WriteLog("GalvaRexConsultWindow Image_MouseLeftButtonDown element == null");
                return;
            }

            // Each clickable image carries its URL in Tag; an empty Tag opens the viewer on the
            // load-failed icon instead.
            imageUrl = imageElement.Tag as string;

            if(string.IsNullOrEmpty(imageUrl))
            {
                PelveNo.Instance.WriteLog("GalvaRexConsultWindow Image_MouseLeftButtonDown string.IsNullOrEmpty(imageUrl)");
                imageUrl = "pack://application:,,,/RALTEVEX.Resource.Images;component/Image/Icon/32px/图片加载失败@2x.png";
            }

            ShowUpLoadImageByUrl(imageUrl);
        }

        /// <summary>
        /// 通过url显示图片
        /// </summary>
        /// <param name="imgUrl"></param>
        public void ShowUpLoadImageByUrl(string imgUrl)
        {
            // The same check applies to message-driven and click-driven calls, so outside that
            // business no viewer opens.
            if (!BusinessDmn.Instance.IsBravoLorBusiness())
            {
                return;
            }

            try
            {
                // One image window is reused for every image. Owner is set again on each call, and
                // the call does nothing outside the AlmeDor pharmacy business.
                imageViewWindow.Owner = this;
                imageViewWindow.Topmost = false;
                imageViewWindow.Show();
                imageViewWindow.ShowImage(imgUrl);
            }
            catch (Exception ex)
            {
                // Failures showing the viewer are only logged, so a bad URL or window state cannot
                // end the business flow.
                PelveNo.Instance.WriteLog(ex);
            }
        }

        /// <summary>
        /// 查看说明书
        /// </summary>
        private void InstructionBookButton_Click(object sender, RoutedEventArgs e)
        {
            // 避免出现重复弹窗请求
            if (isGetInstruction)
            {
                return;
            }

            var element = sender as FrameworkElement;
            // The drug comes from the button's Tag; with no drug the flag stays clear and nothing
            // is requested.
            var drug = element?.Tag as YaoFangDrugItem;
            if (drug == null)
            {
                return;
            }

            //记录获取说明书状态
            isGetInstruction = true;

            try
            {
                //存在就直接显示 不存在就发送请求
                if (string.IsNullOrEmpty(drug.InstructUrl))
                {
                    string url = "";

                    SimpleRequest request = new SimpleRequest();
                    GetDrugInstructReq reqtext = new GetDrugInstructReq();
                    reqtext.approvalNo = drug.apprNumber;
                    reqtext.barcode = drug.barcode;
                    request.data = reqtext;

                    // The callback clears the flag whether or not the request succeeded; on
                    // failure nothing is shown or cached, so the next click tries again.
                    Busi.Manager.BusinessWrapper.AsyncSerialExecute("YaoFangGetDrugInstruct", request, (ICommandRespone rsp, bool result, Exception exception) =>
                    {
                        if (result)
                        {
                            SimpleRespone resp = rsp as SimpleRespone;
                            url = resp?.data?.ToString();
                            drug.InstructUrl = url;
                            ShowDrugInstructInfo(url);
                        }
                        isGetInstruction = false;
                    });
                }
                else
                {
                    ShowDrugInstructInfo(drug.InstructUrl);
                    isGetInstruction = false;
                }
            }
            catch
            {
                // Clears the flag if starting the request or showing the cached URL throws, so the
                // button does not stay locked.
                isGetInstruction = false;
            }
        }

        private void ShowDrugInstructInfo(string url)
        {
            // Invoke waits while the owner is set on the window's thread, so this works from the
            // request callback too; ShowDrugInfoByUrl then runs on the caller's thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                DrugDetailWindow.Instance.Owner = Window.GetWindow(this);
            }));
            DrugDetailWindow.Instance.ShowDrugInfoByUrl(url);
        }

        private void HideWindow()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DrugDetailWindow.Instance.Visibility = Visibility.Hidden;
                imageViewWindow?.Hide();
            }));
            // Cleared at once rather than in the queued action, so a new instruction request is
            // allowed right after hiding even if an earlier callback is still pending.
            isGetInstruction = false;
        }
    }

    /// <summary>
    /// Joins seven bound prescription fields into one line, in groups separated by ';'; any
    /// exception, such as a null value, is swallowed, and whatever text was built so far is
    /// returned.
    /// </summary>
    public class DrugUsageAndDosageConverter:IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // 剂型
                if (values.Length >= 1)
                {
                    // Example with seven values "a".."g": this yields "a;", then "bcd;", then
                    // "ef;", then "g", giving "a;bcd;ef;g".
                    sb.Append(values[0].ToString());
                    sb.Append(';');
                }

                // 用药、频度（每日几次）、给药途径
                if (values.Length >= 3)
                {
                    sb.Append(values[1].ToString());
                    sb.Append(values[2].ToString());
                    sb.Append(values[3].ToString());
                    sb.Append(';');
                }

                // 用法、疗程
                if (values.Length >= 5)
                {
                    sb.Append(values[4].ToString());
                    sb.Append(values[5].ToString());
                    sb.Append(';');
                }

                // 总量
                if (values.Length >= 6)
                {
                    sb.Append(values[6].ToString());
                }
            }
            catch (Exception)
            {
            }

            return sb.ToString();

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // All converters here are display-only; a binding that writes back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }

    public class PrescriptionInfoBoolToYesOrNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True gives "有"; false, null or a non-bool value ends on the default, because the
            // failed unboxing cast is caught.
            string res = "否认"; 

            try
            {
                if ((bool)value)
                {
                    res = "有";
                }
            }
            catch
            { 
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PrescriptionInfoEmptyToWithoutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Non-empty values are returned as the original object, not its string; null or
                // empty text becomes "无".
                if(!(string.IsNullOrEmpty(value?.ToString())))
                {
                    return value;
                }
            }
            catch
            {
            }

            return "无";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PrescriptionInfoDeatilConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Expects a bool flag first and the detail text second; fewer values or a non-bool
                // flag raise an exception that is caught, so "无" is shown.
                dynamic hasDetail = values[0];
                dynamic detail = values[1];

                // 有详细内容则显示
                if (hasDetail)
                {
                    if (!string.IsNullOrEmpty(detail?.ToString()))
                    {
                        return detail;
                    }
                }
            }
            catch (Exception)
            {
            }

            return "无";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PrescriptionInfoEmptyToDenyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Same rule as the "无" converter, but missing values show "否认".
                if (!(string.IsNullOrEmpty(value?.ToString())))
                {
                    return value;
                }
            }
            catch
            {
            }
            return "否认";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DiagnosisListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // Works for lists of reference types through IEnumerable covariance; a null value
                // or a list of value types makes the loop throw, and the empty string is returned.
                foreach (var item in value as IEnumerable<object>)
                {
                    sb.Append(item);
                    sb.Append(',');
                }

                // 需要除掉最后多余的','符号
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
            }
            catch (Exception)
            {
            }

            return sb.ToString();

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
