/*
 * Drives a full-screen prescription consult window whose view model is read from DataContext as
 * ModeCConsultViewModel. The constructor subscribes to tokened Messenger messages. These show or
 * hide a wait mask, and end the business by hiding the window and posting a notice. Button
 * handlers hand confirm or cancel to the view model. LostFocus handlers copy text typed into
 * editable combo boxes back onto the matching drug item, or onto the herbal dosage. Two
 * int-to-Visibility converters show opposite sections for prescription type 0 and type 1.
 */
using RALTEVEX.ChatUI.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// ModeCConsultWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ModeCConsultWindow : Window
    {
        #region 构造函数

        public ModeCConsultWindow()
        {
            // Named elements used below, such as waitMask and refusePannel, are only assigned
            // after InitializeComponent runs, so the message handlers are registered after it.
            InitializeComponent();

            #region 关联消息

            //接收业务结束消息
            Messenger.Default.Register<int>(this, "ModeCBusinessEnd", OnBusinessEnd);

            //接收显示/隐藏Wait消息
            Messenger.Default.Register<string>(this, "ModeCShowWait", OnShowWait);
            // Hide-wait carries no meaningful payload, so any object type is accepted and ignored.
            Messenger.Default.Register<object>(this, "ModeCHideWait", OnHideWait);

            #endregion
        }

        #endregion

        #region 响应事件

        /// <summary>
        /// 对话框加载
        /// </summary>
        /// <param name="sender">窗口对象</param>
        /// <param name="e">传递的参数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SystemParameters.WorkArea is the primary screen area excluding the taskbar, so the
            // window fills the usable desktop rather than the whole monitor.
            Rect workingArea = SystemParameters.WorkArea;
            Width = workingArea.Width;
            Height = workingArea.Height;
        }

        /// <summary>
        /// 接收业务结束消息
        /// </summary>
        /// <param name="code"></param>
        private void OnBusinessEnd(int code)
        {
            // Messenger handlers may be invoked off the UI thread, so every control change is
            // queued onto the window's dispatcher.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The mask and the refuse panel are reset before hiding, so a later Show starts
                // from a clean state.
                waitMask.Visibility = Visibility.Collapsed;
                refusePannel.Reset();
                refusePannel.Visibility = Visibility.Collapsed;

                ConfirmModuleWindow.End();
                Hide();

                //无异常结束业务提示消息
                if (code != 1)
                {
                    string message = "业务已结束";
                    if (code == 0)
                    {
                        message = "用户已结束业务";
                    }
                    else
                    {
                        message = "出现异常业务已结束";
                    }
                    Messenger.Default.Send(message, "ShowNotice");
                }
            }));
        }

        /// <summary>
        /// 拒绝开具
        /// </summary>
        /// <param name="sender">响应请求对象</param>
        /// <param name="e">事件参数</param>
        private void BtnRefuse_Click(object sender, RoutedEventArgs e)
        {
            // Only reveals the refuse panel; it is collapsed and reset again when the business
            // ends.
            refusePannel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 确定开具
        /// </summary>
        /// <param name="sender">响应请求对象</param>
        /// <param name="e">事件参数</param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // ConfirmBusiness runs only when DoModule returns false; the two trailing strings are
            // the dialog's button captions.
            if (!ConfirmModuleWindow.DoModule("确定要开具此处方吗？", "处方开具后不可修改撤回，请检查确认", ImageType.doubt, "取消", "开具"))
            {
                // The `as` cast with ?. makes this a no-op when DataContext is not a
                // ModeCConsultViewModel.
                ModeCConsultViewModel viewModel = DataContext as ModeCConsultViewModel;
                viewModel?.ConfirmBusiness();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender">响应请求对象</param>
        /// <param name="e">事件参数</param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            ModeCConsultViewModel viewModel = DataContext as ModeCConsultViewModel;
            // Cancel is sent to the view model before hiding, so the business is cancelled even
            // though the window object stays alive for reuse.
            viewModel?.CancelBusiness();
            Hide();
        }

        /// <summary>
        /// 业务数据尚未就绪时显示等待蒙版
        /// </summary>
        public void DoNew()
        {
            // Public entry point for showing the window on new business; when the view model or
            // its FastPresData is missing, the mask stays until a hide-wait or business-end
            // message arrives.
            ModeCConsultViewModel viewModel = DataContext as ModeCConsultViewModel;
            if (viewModel?.FastPresData == null)
            {
                ShowWait("正在获取业务数据，请稍等...");
            }
        }

        /// <summary>
        /// 显示等待蒙版
        /// </summary>
        /// <param name="message"></param>
        private void OnShowWait(string message)
        {
            ShowWait(message);
        }

        /// <summary>
        /// 隐藏等待蒙版
        /// </summary>
        /// <param name="obj"></param>
        private void OnHideWait(object obj)
        {
            HideWait();
        }

        /// <summary>
        /// 等待蒙版
        /// </summary>
        /// <param name="message"></param>
        private void ShowWait(string message)
        {
            // BeginInvoke queues asynchronously. A ShowWait followed by HideWait therefore applies
            // in queue order, leaving the mask collapsed.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                this.waitMask.SetMessage(message);
                this.waitMask.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 隐藏等待蒙版
        /// </summary>
        private void HideWait()
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                this.waitMask.Visibility = Visibility.Collapsed;
            }));
        }

        private void DrugBookPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // sender must be a Label whose Tag holds a boxed long drug id. A different sender or
            // Tag type throws on the cast.
            long id = (long)((sender as Label).Tag);
            // The owning window travels with the id so the receiver of "ShowDrugDetail" has a
            // window to relate its detail view to.
            Messenger.Default.Send(new KeyValuePair<long, Window>(id, Window.GetWindow(this)), "ShowDrugDetail");
        }

        /// <summary>
        /// 用法文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxUsage_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles from the editable ComboBox's inner TextBox; focus leaving any
            // other element of the combo is ignored.
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) { return; }
            // The ComboBox Tag holds the drug Id used to find the row being edited.
            long tagId = (long)((sender as ComboBox).Tag);
            ModeCConsultViewModel viewModel = this.DataContext as ModeCConsultViewModel;
            if (viewModel?.Drugs != null)
            {
                // Only the first item with a matching Id is updated; if none matches, the typed
                // text is discarded.
                foreach (CDrugItem drugItem in viewModel?.Drugs)
                {
                    if (drugItem.Id == tagId)
                    {
                        drugItem.Usage = textBox.Text;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 频次文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxFrequency_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) { return; }
            // Same lookup as the usage handler, writing the text to Frequency instead.
            long tagId = (long)((sender as ComboBox).Tag);
            ModeCConsultViewModel viewModel = this.DataContext as ModeCConsultViewModel;
            if (viewModel?.Drugs != null)
            {
                foreach (CDrugItem drugItem in viewModel?.Drugs)
                {
                    if (drugItem.Id == tagId)
                    {
                        drugItem.Frequency = textBox.Text;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 剂量单位文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxDosageUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) { return; }
            // Same lookup by Tag id, writing the text to DosageUnit.
            long tagId = (long)((sender as ComboBox).Tag);
            ModeCConsultViewModel viewModel = this.DataContext as ModeCConsultViewModel;
            if (viewModel?.Drugs != null)
            {
                foreach (CDrugItem drugItem in viewModel?.Drugs)
                {
                    if (drugItem.Id == tagId)
                    {
                        drugItem.DosageUnit = textBox.Text;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 设置剂量单位文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) { return; }
            // Same lookup by Tag id, writing the text to Unit.
            long tagId = (long)((sender as ComboBox).Tag);
            ModeCConsultViewModel viewModel = this.DataContext as ModeCConsultViewModel;
            if (viewModel?.Drugs != null)
            {
                foreach (CDrugItem drugItem in viewModel?.Drugs)
                {
                    if (drugItem.Id == tagId)
                    {
                        drugItem.Unit = textBox.Text;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 设置饮片剂量文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTradDosage_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox == null) { return; }
            ModeCConsultViewModel viewModel = this.DataContext as ModeCConsultViewModel;
            // Dosage text is written only for prescription type 1, the type for which
            // PresTypeToVisibilityReverse shows its content; a null view model fails this check.
            if (viewModel?.Type == 1)
            {
                viewModel.TradDosage = textBox.Text;
            }
        }

        #endregion

    }

    #region 转换器

    /// <summary>
    /// 处方类型对应的显示与隐藏
    /// </summary>
    public class PresTypeToVisibility : IValueConverter
    {
        /// <summary>
        /// 当值从绑定源(数据模型)传播给绑定目标时，调用方法Convert
        /// </summary>
        /// <param name="value">处方类型</param>
        /// <param name="targetType">绑定目标的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域性</param>
        /// <returns>返回Visibility类型</returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int; null or another type makes the unboxing cast throw. Type
            // 0 gives Visible, any other value gives Collapsed.
            if ((int)value == 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 当值更新的时候调用的方法
        /// </summary>
        /// <param name="value">绑定目标的值</param>
        /// <param name="targetType">绑定源的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域性</param>
        /// <returns>不做任何处理</returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning Binding.DoNothing leaves the source unchanged, so the binding is
            // effectively one-way.
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// 处方类型对应的显示与隐藏取反处理
    /// </summary>
    public class PresTypeToVisibilityReverse : IValueConverter
    {
        /// <summary>
        /// 当值从绑定源(数据模型)传播给绑定目标时，调用方法Convert
        /// </summary>
        /// <param name="value">处方类型</param>
        /// <param name="targetType">绑定目标的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域性</param>
        /// <returns>返回Visibility类型</returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mirror of PresTypeToVisibility: type 1 gives Visible and every other value,
            // including 0, gives Collapsed.
            if ((int)value == 1)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 当值更新的时候调用的方法
        /// </summary>
        /// <param name="value">绑定目标的值</param>
        /// <param name="targetType">绑定源的类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域性</param>
        /// <returns>不做任何处理</returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Target-to-source updates are likewise ignored.
            return Binding.DoNothing;
        }
    }

    #endregion
}
