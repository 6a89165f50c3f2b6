/*
 * Shows one report's user, phone, creation and completion details in a draggable window whose
 * close button only hides it, so the same instance can be shown again with ShowReportInfo.
 */
using System.Windows;
using System.Windows.Input;

namespace WorkStation.UI.DYReport
{
    /// <summary>
    /// ReportWindow.xaml 的交互逻辑
    /// 健康报告信息，关闭时只隐藏，由Controler.LoadDYReportWindow重复使用
    /// </summary>
    public partial class ReportWindow : Window
    {
        public ReportWindow()
        {
            InitializeComponent();
        }

        public void ShowReportInfo(RALTEVEX.Domain.WebService.DYReport report)
        {
            if (report == null)
            {
                return;
            }
            UserInfo.Text = string.Format("用户：{0}  {1}  {2}岁", report.userName, report.userSex, report.userAge);
            Tel.Text = "电话：" + report.tel;
            CreateTime.Text = "创建时间：" + report.createTime;
            // Only isFinish equal to 1 shows the finish time; any other value shows the
            // not-finished text.
            FinishInfo.Text = report.isFinish == 1 ? "完成时间：" + report.finishTime : "未完成";
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws if the left button is no longer down; the empty catch
                    // ignores that.
                    this.DragMove();
                }
            }
            catch { }
        }
    }
}
