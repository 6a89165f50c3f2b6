/*
 * Shows one image in a draggable window where the wheel zooms, a button rotates in 90-degree steps
 * and dragging pans once zoomed. ShowImage starts loading into the shared bi field; if the
 * download is still running, a loading animation plays until bi_DownloadCompleted puts the image
 * in place, otherwise it is shown at once. Pan, zoom and rotation live in the translate, transform
 * and rotate objects that the handlers read and write, and a zoom label is shown briefly through a
 * timer made on first use.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// ImageViewWindow.xaml 的交互逻辑
    /// </summary>
    /// <Content>图片查看窗口</Content>
    public partial class ImageViewWindow : Window
    {
        /// <summary>
        /// Kept as a field so bi_DownloadCompleted can assign the same bitmap when an asynchronous
        /// download finishes.
        /// </summary>
        private BitmapImage bi;
        //拖动的开始点
        private Point dragStart;
        /// <summary>
        /// Created on the first zoom in ShowZoomTxt and reused afterwards.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;

        public ImageViewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示大图
        /// </summary>
        /// <param name="imgUri">图片源</param>
        public void ShowImage(string imgUri)
        {
            // Any exception while setting up the load, such as from a malformed URI, is caught and
            // ignored, so the window keeps what it showed before.
            try
            {
                bi = new BitmapImage();
                //图片开始初始化
                bi.BeginInit();
                bi.UriSource = new Uri(imgUri);
                bi.DownloadCompleted += new EventHandler(bi_DownloadCompleted);
                // A failed download only stops the animation; no image is assigned.
                bi.DownloadFailed += (s, ev) => loading.Stop();
                //图片加载完成
                bi.EndInit();
                // IsDownloading is true only while the source is still being fetched; a source
                // that is ready after EndInit takes the else branch.
                if (bi.IsDownloading)
                {
                    //显示加载等待动画
                    loading.Start();
                }
                else
                {
                    // Each new image starts unpanned, unzoomed and unrotated.
                    img.Source = bi;
                    translate.X = 0.0;
                    translate.Y = 0.0;
                    transform.ScaleX = 1.0;
                    transform.ScaleY = 1.0;
                    rotate.Angle = 0.0;
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// 显示图片列表
        /// </summary>
        public void ShowImageList(List<string> imgList)
        {

        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be moved by pressing the left button anywhere on it.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        //##################################################################
        #region 图片操作事件
        //##################################################################

        //图片加载完成
        private void bi_DownloadCompleted(object sender, EventArgs e)
        {
            //停止加载动画
            loading.Stop();
            img.Source = bi;
            translate.X = 0.0;
            translate.Y = 0.0;
            transform.ScaleX = 1.0;
            transform.ScaleY = 1.0;
            rotate.Angle = 0.0;
        }

        //图片移动开始
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the press on the image does not bubble to Window_MouseDown and
            // move the window instead.
            e.Handled = true;
            //只有当图片的缩放比例不等于1时才能移动
            if (transform.ScaleX != 1.0 && transform.ScaleY != 1.0)
                //鼠标拖动开始的位置
                dragStart = e.GetPosition(root);
        }

        //图片移动
        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            //只有当图片的缩放比例不等于1时才能移动
            if (transform.ScaleX == 1.0 && transform.ScaleY == 1.0)
                return;

            // The position is taken relative to root, and only the change since dragStart is
            // applied, so each move event adds a small increment.
            var moveVector = e.GetPosition(root);
            if (rotate.Angle == 0 || rotate.Angle == 360)
            {
                //鼠标向右移动时translate.X变大，向左移动时translate.x变小
                //鼠标向下移动translate.Y变大，向上移动translate.Y变小
                //translate.X和translate.Y为相对坐标
                //鼠标移动时图片不缩放
                translate.X += (moveVector.X - dragStart.X) / transform.ScaleX;
                // Dividing by the scale converts pointer distance into translate units; at scale 2
                // a 10-pixel move to the right adds 5 to X.
                translate.Y += (moveVector.Y - dragStart.Y) / transform.ScaleY;
            }
            else if (rotate.Angle == 90)
            {
                // At 90 degrees the image's axes are turned, so vertical pointer motion drives X
                // and horizontal motion drives Y with its sign flipped.
                translate.X += (moveVector.Y - dragStart.Y) / transform.ScaleY;
                translate.Y += -(moveVector.X - dragStart.X) / transform.ScaleX;
            }
            else if (rotate.Angle == 180)
            {
                // At 180 degrees both directions are reversed.
                translate.X += -(moveVector.X - dragStart.X) / transform.ScaleX;
                translate.Y += -(moveVector.Y - dragStart.Y) / transform.ScaleY;
            }
            else if (rotate.Angle == 270)
            {
                // At 270 degrees the mapping is the 90-degree one with both signs swapped.
                translate.X += -(moveVector.Y - dragStart.Y) / transform.ScaleY;
                translate.Y += (moveVector.X - dragStart.X) / transform.ScaleX;
            }

            // The new point becomes the base for the next move event.
            dragStart = moveVector;
        }

        //图片缩放
        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //保存滚动起始点
            Point origImage = e.GetPosition(img);

            //求得滚动量(0.2-16.0)
            double scaleDegree = transform.ScaleX * (e.Delta > 0 ? 1.2 : 1 / 1.2);
            // Each wheel step multiplies or divides by 1.2, e.g. 1.0 becomes 1.2 or about 0.833;
            // steps past the limits are dropped rather than clamped, so from 14.0 a step up gives
            // 16.8 and the scale stays 14.0.
            if (scaleDegree.CompareTo(16.0) > 0 || scaleDegree.CompareTo(0.2) < 0)
                return;

            //计算缩放值
            transform.ScaleX = scaleDegree;
            transform.ScaleY = scaleDegree;

            ShowZoomTxt(scaleDegree);

            // Coming back to exactly 1 recentres the image, matching the no-pan rule in the move
            // handler.
            if (scaleDegree == 1)
            {
                //重置translat
                translate.X = 0;
                translate.Y = 0;
            }
            else
            {
                //给图片添加MouseMove事件
                img.MouseMove += image_MouseMove;
                //保存滚动结束后的点，与起始点做比较，用于位置的迁移
                Point origMouse = e.GetPosition(img);
                // The point under the pointer is read before and after the scale change, and their
                // difference shifts the translation.
                translate.X += origMouse.X - origImage.X;
                translate.Y += origMouse.Y - origImage.Y;
            }
        }

        private void ShowZoomTxt(double scale)
        {
            if (zoomtxt.Visibility != Visibility.Visible)
            {
                zoomtxt.Visibility = Visibility.Visible;
            }

            // P0 formats the scale as a whole percentage, e.g. 1.2 shows as "120%".
            zoomtxt.Text = string.Format("{0:P0}", scale);
            if (timer == null)
            {
                timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(2);
                timer.Tick += timer_Tick;
            }
            // A running timer is not restarted, so after a later zoom the label may hide in less
            // than two seconds.
            if (!timer.IsEnabled)
                timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // The first tick hides the label and the next one stops the timer, leaving it ready to
            // be started by the next zoom.
            if (zoomtxt.Visibility == Visibility.Visible)
            {
                zoomtxt.Visibility = Visibility.Hidden;
            }
            else
                timer.Stop();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hiding rather than closing keeps the window usable for later ShowImage calls, since
            // a closed WPF window cannot be shown again.
            this.Hide();
        }

        private void rotateBtn_Click(object sender, RoutedEventArgs e)
        {
            // The angle cycles 90, 180, 270, 360, then restarts at 90; 360 stays until the next
            // click, which is why the move handler treats it like 0.
            if (rotate.Angle == 360)
                rotate.Angle = 0;
            // Zoom and pan are cleared before each turn, so a rotated image always starts
            // unzoomed.
            ImageReset();
            rotate.Angle += 90;
        }

        private void ImageReset()
        {
            transform.ScaleX = 1.0;
            transform.ScaleY = 1.0;
            translate.X = 0;
            translate.Y = 0;
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // The strip is only slid in when it is collapsed, so entering again while it is open
            // does nothing.
            if (btnStack.Height == 0)
            {
                // Over 0.1 seconds the strip grows to 50 high while its top margin goes to -50,
                // shifting it up by its own height.
                DoubleAnimation heightAn = new DoubleAnimation(0, 50, new Duration(TimeSpan.FromSeconds(0.1)));
                btnStack.BeginAnimation(StackPanel.HeightProperty, heightAn);
                ThicknessAnimation marginAn = new ThicknessAnimation(new Thickness(0), new Thickness(0, -50, 0, 0), new Duration(TimeSpan.FromSeconds(0.1)));
                btnStack.BeginAnimation(StackPanel.MarginProperty, marginAn);
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // Animations given only a target start from the current animated value, so the strip
            // shrinks back smoothly even if it was still opening.
            DoubleAnimation heightAn = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.1)));
            btnStack.BeginAnimation(StackPanel.HeightProperty, heightAn);
            ThicknessAnimation marginAn = new ThicknessAnimation(new Thickness(0), new Duration(TimeSpan.FromSeconds(0.1)));
            btnStack.BeginAnimation(StackPanel.MarginProperty, marginAn);
        }


        #endregion
    }
}
