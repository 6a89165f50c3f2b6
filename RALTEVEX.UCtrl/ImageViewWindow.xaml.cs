/*
 * Shows one image in a draggable window and lets the user zoom with the wheel, pan while zoomed,
 * and turn the image in 90-degree steps. The image comes either from a URI through a BitmapImage
 * or from a ready ImageSource. Every handler shares three transforms: translate, transform (the
 * scale) and rotate. Loading an image sets all three back to identity, and rotating resets scale
 * and offset before adding 90 degrees. While the window is visible, a failed download is retried
 * on the dispatcher up to five times, with the loading control running meanwhile.
 */
namespace RALTEVEX.UCtrl
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Imaging;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using RALTEVEX.Log;

    /// <summary>
    /// 图片查看器
    /// </summary>
    public partial class ImageViewWindow : Window
    {
        /// <summary>
        /// Kept so that a failed download can reload the same URI.
        /// </summary>
        private string imageUrl = "";//网络图片
        /// <summary>
        /// The bitmap being loaded. bi_DownloadCompleted assigns whichever bitmap this field holds
        /// at that moment.
        /// </summary>
        BitmapImage bi = null;
        /// <summary>
        /// Last pointer position relative to root. Each move updates it, so every MouseMove adds
        /// only the distance moved since the previous event.
        /// </summary>
        Point dragStart;
        DispatcherTimer timer = null;
        /// <summary>
        /// Reset to 0 when a download completes or when retrying stops.
        /// </summary>
        int tryCount = 0;//尝试次数

        public ImageViewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For a remote URI, IsDownloading is still true after EndInit, so the image is shown later
        /// in bi_DownloadCompleted. Otherwise it is shown at once. Any exception is swallowed, for
        /// example from a string that is not an absolute URI, and img stays empty because its
        /// Source was already cleared.
        /// </summary>
        public void ShowImage(string imgUri)
        {
            imageUrl = imgUri;
            try
            {
                img.Source = null;
                bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(imgUri);
                // Handlers are attached before EndInit because the download can start during
                // EndInit.
                bi.DownloadCompleted += new EventHandler(bi_DownloadCompleted);
                bi.DownloadFailed += new EventHandler<ExceptionEventArgs>(bitmap_DownloadFaild);
                bi.EndInit();
                if (bi.IsDownloading)
                {
                    loading.Start();
                }
                else
                {
                    img.Source = bi;
                    SetImageTransform();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 显示图片
        /// </summary>
        /// <param name="source">图片源</param>
        public void ShowImageByImageSource(ImageSource source)
        {
            try
            {
                img.Source = null;
                img.Source = source;
                SetImageTransform();
            }
            catch
            {

            }
        }

        /// <summary>
        /// 设置图片位置
        /// </summary>
        private void SetImageTransform()
        {
            try
            {
                translate.X = 0;
                translate.Y = 0;
                transform.ScaleX = 1;
                transform.ScaleY = 1;
                rotate.Angle = 0;
            }
            catch { }
        }

        /// <summary>
        /// Each retry calls ShowImage, which builds a new BitmapImage with its own handlers.
        /// tryCount is incremented inside the log call, so the first retry logs 1. After five
        /// retries, the next failure stops the loading animation and resets the count.
        /// </summary>
        private void bitmap_DownloadFaild(object sender, object data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //重新加载图片
                if (Visibility == System.Windows.Visibility.Visible && tryCount < 5)
                {
                    ShowImage(imageUrl);
                    PelveNo.Instance.WriteLog(string.Format("加载图片失败，重新加载第{0}次", tryCount += 1), PelveNoTypeEnum.None);
                }
                else
                {
                    loading.Stop();
                    tryCount = 0;
                }
            }));
        }


        public void ShowImageList(List<string> imgList)
        { }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Does the same reset as SetImageTransform and also clears the retry count.
        /// </summary>
        void bi_DownloadCompleted(object sender, EventArgs e)
        {
            loading.Stop();
            img.Source = bi;
            translate.X = 0;
            translate.Y = 0;
            transform.ScaleX = 1;
            transform.ScaleY = 1;
            rotate.Angle = 0;
            tryCount = 0;
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling on to Window_MouseDown, so pressing
            // on the image does not drag the window.
            e.Handled = true;
            // The wheel always sets both scales to the same value, so this holds exactly when the
            // image is zoomed.
            if (transform.ScaleX != 1 && transform.ScaleY != 1)//只有当图片大于容器时才能按住拖动
            {
                dragStart = e.GetPosition(root);
            }
        }

        /// <summary>
        /// The screen delta is divided by the scale, which suggests translate is applied in
        /// unscaled units. For a rotated image, the screen axes map onto swapped or negated
        /// translate axes. Example: at 90 degrees and scale 2, dragging 20 px right changes
        /// translate.Y by -10. Other angles leave the offset unchanged but still advance dragStart.
        /// </summary>
        private void image_MouseMove(object sender, MouseEventArgs e) //鼠标移动
        {
            if (e.LeftButton != MouseButtonState.Pressed)//只允许按住鼠标左键拖动
            {
                return;
            }
            if (transform.ScaleX == 1 && transform.ScaleY == 1)//只有当图片大于容器时才能按住拖动
            {
                return;
            }
            Point dragEnd = e.GetPosition(root);
            // rotateBtn_Click can leave the angle at 360, which is the same view as 0.
            if (rotate.Angle == 0 || rotate.Angle == 360) //正常
            {
                translate.X += (dragEnd.X - dragStart.X) / transform.ScaleX;
                translate.Y += (dragEnd.Y - dragStart.Y) / transform.ScaleY;

            }
            else if (rotate.Angle == 90) //旋转90
            {
                translate.X += (dragEnd.Y - dragStart.Y) / transform.ScaleY;
                translate.Y += -(dragEnd.X - dragStart.X) / transform.ScaleX;
            }
            else if (rotate.Angle == 180) //旋转180
            {
                translate.X += -(dragEnd.X - dragStart.X) / transform.ScaleX;
                translate.Y += -(dragEnd.Y - dragStart.Y) / transform.ScaleY;
            }
            else if (rotate.Angle == 270) //旋转270
            {
                translate.X += -(dragEnd.Y - dragStart.Y) / transform.ScaleY;
                translate.Y += (dragEnd.X - dragStart.X) / transform.ScaleX;
            }

            dragStart = dragEnd;

        }

        /// <summary>
        /// Each notch multiplies the current scale by 1.2 or by 1/1.2. From 1, three notches up
        /// give 1.728. A result above 16 or below 0.2 is ignored. The position under the pointer is
        /// read before and after rescaling, and the difference is added to translate.
        /// </summary>
        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //当前鼠标位置
            Point curPonit = e.GetPosition(img);
            //定义缩放步进值
            double step = e.Delta > 0 ? (1.2) : (1 / 1.2);
            //当前相对于原始大小的放缩倍数
            double scalNum = transform.ScaleX * step;
            if (scalNum.CompareTo(16) > 0 || scalNum.CompareTo(0.2) < 0)
                return;

            transform.ScaleX = scalNum;
            transform.ScaleY = scalNum;

            ShowZoomTxt(scalNum);
            if (scalNum == 1) //缩放大小为1时，图片要回到原先的位置
            {
                translate.X = 0;
                translate.Y = 0;
                return;
            }
            // Removing before adding keeps image_MouseMove attached at most once from here.
            img.MouseMove -= new MouseEventHandler(image_MouseMove);
            img.MouseMove += new MouseEventHandler(image_MouseMove);//当图片缩放后才添加鼠标拖动事件
            Point mouseposition = e.GetPosition(img);
            translate.X += mouseposition.X - curPonit.X;
            translate.Y += mouseposition.Y - curPonit.Y;
        }

        /// <summary>
        /// 缩放显示
        /// </summary>
        /// <param name="scale"></param>
        private void ShowZoomTxt(double scale)
        {
            // P0 formats the scale as a whole percentage, so 1.44 shows as 144 percent (the exact
            // form depends on culture). The timer is created once and started only if it is idle.
            if (zoomtxt.Visibility != System.Windows.Visibility.Visible)
                zoomtxt.Visibility = System.Windows.Visibility.Visible;
            zoomtxt.Text = string.Format("{0:P0}", scale);
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(2);
                timer.Tick += new EventHandler(timer_Tick);
            }
            if (!timer.IsEnabled)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// The first tick after the label is shown hides it, and the next tick stops the timer. A
        /// zoom made while the timer is already running can therefore hide the label in under two
        /// seconds.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (zoomtxt.Visibility == Visibility.Visible)
            {
                zoomtxt.Visibility = Visibility.Hidden;
            }
            else
                timer.Stop();
        }

        #region 图片操作

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing, so the same instance can still be used by later ShowImage
            // calls.
            this.Hide();
        }
     
        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rotateBtn_Click(object sender, RoutedEventArgs e)
        {
            // The angle cycles through 90, 180, 270 and 360. A press at 360 drops it to 0 before
            // adding, giving 90 again.
            if (rotate.Angle == 360) //每转一圈，置为0
                rotate.Angle = 0;

            ImageReset();

            rotate.Angle = rotate.Angle + 90;

        }

        private void ImageReset()
        {
            transform.ScaleX = transform.ScaleY = 1;
            translate.X = 0;
            translate.Y = 0;
        }

  

        #endregion


        #region 动画效果
        /// <summary>
        /// Animations hold their end value, so this Height check sees 50 after an enter animation
        /// and 0 after a leave animation. The strip opens to 50 high with a -50 top margin over 0.1
        /// s.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (btnStack.Height == 0)
            {
                DoubleAnimation heightAnimation = new DoubleAnimation(0, 50, new Duration(TimeSpan.FromSeconds(0.1)));
                btnStack.BeginAnimation(StackPanel.HeightProperty, heightAnimation);

                ThicknessAnimation thiknessAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, -50, 0, 0), new Duration(TimeSpan.FromSeconds(0.1)));
                btnStack.BeginAnimation(StackPanel.MarginProperty, thiknessAnimation);
            }
        }

        /// <summary>
        /// Animates from whatever the current values are back to zero height and zero margin.
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            DoubleAnimation heightAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.1)));
            btnStack.BeginAnimation(StackPanel.HeightProperty, heightAnimation);

            ThicknessAnimation thiknessAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.1)));
            btnStack.BeginAnimation(StackPanel.MarginProperty, thiknessAnimation);
        }

        #endregion
    }

}
