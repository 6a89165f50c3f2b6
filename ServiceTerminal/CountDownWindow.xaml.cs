/*
 * A small countdown window that shows an image and a seconds counter, closes itself when the
 * counter reaches zero, and remembers where the user dragged it. The caller sets the two config
 * key names, TotalNumber and Logo before the window loads, because Window_Loaded reads them once
 * to place the window, load the image and start a one-second DispatcherTimer. Timer_Tick counts
 * down and closes the window, Window_Closed stops the timer, and Window_MouseDown writes the new
 * position back under the same two keys.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RALTEVEX.Tools;

namespace WorkStation.UI
{
    /// <summary>
    /// CountDownWindow.xaml 的交互逻辑
    /// 第三方业务提醒倒计时小窗：显示业务图标和剩余秒数，到0关闭；拖动后的位置保存到两个配置项，下次在原位置打开
    /// </summary>
    public partial class CountDownWindow : Window
    {
        /// <summary>
        /// Config key for the saved top coordinate; if it or LocationLeftConfigKey is empty, the
        /// position is neither restored nor saved.
        /// </summary>
        public string LocationTopConfigKey { get; set; }

        public string LocationLeftConfigKey { get; set; }

        /// <summary>
        /// 倒计时秒数
        /// </summary>
        public int TotalNumber { get; set; }

        /// <summary>
        /// 图标地址
        /// </summary>
        public string Logo { get; set; }

        private DispatcherTimer timer;
        private int leftNumber;

        public CountDownWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int top = 0;
            int left = 0;
            // 没有保存过位置时放在屏幕右下角
            if (!string.IsNullOrEmpty(LocationTopConfigKey) && FunctionConfigHelper.TryGetIntValue(LocationTopConfigKey, ref top)
                && !string.IsNullOrEmpty(LocationLeftConfigKey) && FunctionConfigHelper.TryGetIntValue(LocationLeftConfigKey, ref left))
            {
                // Restored only when both keys are set and both values parse; if either fails, the
                // window falls back to the bottom-right corner even if one value was read.
                Top = top;
                Left = left;
            }
            else
            {
                // 20 units in from the work area's bottom-right: a work area bottom of 1040 and
                // Height 120 gives Top = 900.
                Top = SystemParameters.WorkArea.Bottom - Height - 20;
                Left = SystemParameters.WorkArea.Right - Width - 20;
            }
            try
            {
                if (!string.IsNullOrEmpty(Logo))
                {
                    // new Uri(Logo) needs an absolute URI; a bad value throws, the empty catch
                    // ignores it, and the image stays unset.
                    LogoImage.Source = new BitmapImage(new Uri(Logo));
                }
            }
            catch
            {
            }
            // With TotalNumber 0 or less, that value is shown first and the window closes on the
            // first tick one second later, since 0 - 1 = -1 <= 0.
            leftNumber = TotalNumber;
            tbNumber.Text = leftNumber + "秒";
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            leftNumber--;
            tbNumber.Text = leftNumber + "秒";
            if (leftNumber <= 0)
            {
                this.Close();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // timer is only created in Window_Loaded, so it may still be null here.
            timer?.Stop();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove returns only after the button is released, so Top and Left read
                    // afterwards are the final position; they are truncated to int before saving.
                    this.DragMove();
                    if (!string.IsNullOrEmpty(LocationTopConfigKey) && !string.IsNullOrEmpty(LocationLeftConfigKey))
                    {
                        FunctionConfigHelper.SetValue(LocationTopConfigKey, ((int)Top).ToString());
                        FunctionConfigHelper.SetValue(LocationLeftConfigKey, ((int)Left).ToString());
                    }
                }
            }
            catch { }
        }
    }
}
