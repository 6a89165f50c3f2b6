/*
 * Runs the "waiting" storyboard from the control's resources on the inner image as a busy
 * indicator. Start makes the control visible and begins the storyboard. Stop hides the image at
 * once, then on a later dispatcher pass pauses the storyboard and collapses the control, ignoring
 * any error.
 */
namespace RALTEVEX.UCtrl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    public partial class Loading : UserControl
    {

        Storyboard story;

        public Loading()
        {
            InitializeComponent();

            //动画资源
            story = this.Resources["waiting"] as Storyboard;

        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 开始动画
        /// </summary>
        public void Start()
        {
            Visibility = System.Windows.Visibility.Visible;
            image.Visibility = System.Windows.Visibility.Visible;
            // Beginning the storyboard as controllable is what lets Stop pause it by the same
            // image.
            story.Begin(image, true);
        }

        /// <summary>
        /// 取消动画
        /// </summary>
        public void Stop()
        {
            image.Visibility = System.Windows.Visibility.Hidden;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    story.Pause(image);
                    Visibility = System.Windows.Visibility.Collapsed;
                }
                catch
                {
                }
            }));
        }
    }
}
