/*
 * Keeps the program open while recorded business videos upload, then exits. The constructor hooks
 * the file checker's per-file and all-done callbacks. Each per-file call decrements the remaining
 * count and re-estimates the minutes from the average time per upload. The all-done call closes
 * the window and exits, and three or more consecutive failures show a notice and exit. Both
 * buttons let the user force an exit after confirming.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// WaitCloseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaitCloseWindow : Window
    {
        private int totalcount = 0;
        private int uploadedcount = 0;

        DateTime dtStart = DateTime.MinValue;
        public WaitCloseWindow(int totalcount)
        {
            InitializeComponent();
            this.totalcount = totalcount;
            BusinessModule.Business.GetInstance().FileChecker.UploadOneVideoCall = OnOneUploaded;
            BusinessModule.Business.GetInstance().FileChecker.UploadAllVideoCall = OnAllUploaded;
        }

        /// <summary>
        /// 获取平均每个文件上传所需时间
        /// </summary>
        /// <returns></returns>
        private double GetAverageUploadTime()
        {
            // Before two uploads have finished there is no interval to measure, so 90 seconds per
            // file is assumed. Four files then give round(4 × 90 / 60) = 6 minutes.
            if (uploadedcount <= 1)
            {
                return 90;
            }

            // Time is measured from the first completed upload, so it covers only the uploads
            // after it. For example, 120 seconds after the first with 3 done gives 60 seconds
            // each.
            return (DateTime.Now-dtStart).TotalSeconds / (uploadedcount - 1);
        }

        private void OnOneUploaded()
        {
            // The work runs through the window's dispatcher, which owns tips and the window
            // itself.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (BusinessModule.Business.GetInstance().FileChecker.failedVideoContinuous >= 3)
                {
                    Controler.GetInstance().ShowManuualCloseNotice("网络异常无法上传视频，点击确定关闭程序", true);
                    this.Close();
                    Controler.GetInstance().Exit();
                }

                if (uploadedcount == 0)
                {
                    dtStart = DateTime.Now;
                }                
                uploadedcount++;

                totalcount--;
                tips.Text = string.Format("正在上传业务录像文件，剩余 {0} 个视频，预计需要 {1} 分钟。", totalcount,(int)Math.Round(totalcount * GetAverageUploadTime() / 60));
            }));
        }

        private void OnAllUploaded()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tips.Text = "所有录像已上传完成";
                this.Close();
                Controler.GetInstance().Exit();
            }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tips.Text = string.Format("正在上传业务录像文件，剩余 {0} 个视频，预计需要 {1} 分钟。", totalcount, (int)Math.Round(totalcount * GetAverageUploadTime() / 60));
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (Controler.GetInstance().ShowChoice("确定要强制退出，不等视频传输完成吗?"))
            {
                this.Close();
                Controler.GetInstance().Exit();
            }
        }

        private void ForceExit_Click(object sender, RoutedEventArgs e)
        {
            if (Controler.GetInstance().ShowChoice("确定要强制退出，不等视频传输完成吗?"))
            {
                this.Close();
                Controler.GetInstance().Exit();
            }
        }
    }
}
