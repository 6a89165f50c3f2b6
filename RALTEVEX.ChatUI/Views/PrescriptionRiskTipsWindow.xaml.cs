/*
 * Gates pushing a prescription behind a modal risk-tips dialog. The static checks show this window
 * only when PresInfoChecker has tips, and return true when the user confirms or when there is
 * nothing to show. CanPush also skips the dialog when the tentative diagnosis is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// PrescriptionRiskTipsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrescriptionRiskTipsWindow : Window
    {
        /// <summary>
        /// Holds the dialog only while ShowDialog blocks, then is reset to null.
        /// </summary>
        private static PrescriptionRiskTipsWindow instance;

        /// <summary>
        /// Invoked with null after the continue button confirms.
        /// </summary>
        public Action<string> GoToAlterCallBack;

        public static bool CanPush()
        {
            // With no tentative diagnosis, pushing is allowed without showing any tips.
            if (string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString))
            {
                return true;
            }
            // A null AllTips makes the comparison false, so it counts as having no tips.
            if (PresInfoChecker.Instance.AllTips?.Count > 0)
            {
                instance = new PrescriptionRiskTipsWindow();
                var result = instance.ShowDialog();
                instance = null;
                return result == true;
            }
            return true;
        }

        public static bool CommonCanPush()
        {
            if (PresInfoChecker.Instance.AllTips?.Count > 0)
            {
                instance = new PrescriptionRiskTipsWindow();
                var result = instance.ShowDialog();
                instance = null;
                return result == true;
            }
            return true;
        }

        public PrescriptionRiskTipsWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 取消并返回处方修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancleBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // refuses the push.
            Close();
        }
        /// <summary>
        /// 继续开方
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void continueBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes the caller return true.
            DialogResult = true;
            GoToAlterCallBack?.Invoke(null);
        }
        /// <summary>
        /// 已修改处方
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
