/*
 * Keeps one reusable tip window per class that business code fills, shows and hides from any
 * thread, and creates that window on the UI thread the first time it is used. Instance creates the
 * window through the application dispatcher. ShowRegionTips and End queue their work on the
 * window's own dispatcher and return at once. Closing the window only hides it, so the same
 * instance can be shown again. BusiTypeTipsWindow has its own static field and Instance, so it is
 * a second, independent window that can be open next to the first.
 */
using System;
using System.Threading;
using System.Windows;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// RegionTipsNoticeWindow.xaml 的交互逻辑
    /// 业务中弹出的提示框(药店区域提示等)，业务结束时 End 关闭
    /// </summary>
    public partial class RegionTipsNoticeWindow : Window
    {
        private static RegionTipsNoticeWindow instance;
        public static RegionTipsNoticeWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    // 窗口只能在UI线程创建
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // If two threads both saw null, each queues a creation; the
                        // compare-exchange keeps the first window stored and leaves the later one
                        // unused.
                        Interlocked.CompareExchange(ref instance, new RegionTipsNoticeWindow(), null);
                    });
                }
                return instance;
            }
        }

        public RegionTipsNoticeWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        public void ShowRegionTips(string title, string tips)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Title = title;
                this.tbTips.Text = tips;
                this.Show();
                this.Activate();
            }));
        }

        /// <summary>
        /// 业务结束，隐藏提示
        /// </summary>
        public void End()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.tbTips.Text = "";
                this.Hide();
            }));
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Unlike End, the OK button leaves the text in place; the next ShowRegionTips call
            // overwrites it.
            this.Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 单例窗口只隐藏不关闭，下次还能再显示
            e.Cancel = true;
            this.Hide();
        }
    }

    /// <summary>
    /// 业务类型/医生专区提示框，与药店区域提示各用一个窗口，可同时显示
    /// </summary>
    public class BusiTypeTipsWindow : RegionTipsNoticeWindow
    {
        private static BusiTypeTipsWindow instance;
        public new static BusiTypeTipsWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Interlocked.CompareExchange(ref instance, new BusiTypeTipsWindow(), null);
                    });
                }
                return instance;
            }
        }
    }
}
