/*
 * Shows a rotating arrow by running the "waiting" storyboard from the control's resources; Start
 * makes the control visible and begins it, while Stop hides the image at once and pauses the
 * storyboard afterwards on the dispatcher.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    /// <content>加载效果旋转箭头</content>
    public partial class Loading : UserControl
    {
        //动画
        private System.Windows.Media.Animation.Storyboard story;
        public Loading()
        {
            InitializeComponent();
            story = this.Resources["waiting"] as System.Windows.Media.Animation.Storyboard;
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 开始动画
        /// </summary>
        public void Start()
        {
            this.Visibility = Visibility.Visible;
            image.Visibility = Visibility.Visible;
            // Passing true makes the storyboard controllable, which the Pause(image) call in Stop
            // relies on.
            story.Begin(image, true);
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void Stop()
        {
            image.Visibility = Visibility.Hidden;
            // Pausing and collapsing are queued on the dispatcher, and any exception raised there
            // is ignored.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    story.Pause(image);
                    this.Visibility = Visibility.Collapsed;
                }
                catch 
                { }
            }));
            
        }
    }
}
