/*
 * A review panel whose work is done through delegates set by the host. Check clears earlier
 * results and awaits the page's prescription. It then asks for risks and either lists them in red
 * and blocks sending, or shows a pass and unblocks sending. Shrink only calls the host's
 * ShrinkAction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RALTEVEX.Log;
using RALTEVEX.Trade.OldWebService;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// HtmlPresCheckControl.xaml 的交互逻辑
    /// 第三方问诊网页旁的处方审核面板：取网页处方(GetPresInfoFunc)和审核风险(GetPresRisksFunc)，
    /// 有风险时禁止网页开方(DisableSendFunc(true))，没有风险时恢复(DisableSendFunc(false))
    /// </summary>
    public partial class HtmlPresCheckControl : UserControl
    {
        public Action ShrinkAction;

        public Func<Task<HtmlPresInfo>> GetPresInfoFunc;

        public Func<List<RecipeCheckInfo>> GetPresRisksFunc;

        public Action<bool> DisableSendFunc;

        public HtmlPresCheckControl()
        {
            InitializeComponent();
        }

        private async void BtnCheck_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first means an empty or failed check leaves no stale results on screen.
            RiskArea.Children.Clear();
            try
            {
                HtmlPresInfo presInfo = GetPresInfoFunc == null ? null : await GetPresInfoFunc();
                // With no prescription or no drugs, sending is neither blocked nor unblocked, so
                // the earlier DisableSendFunc state stays.
                if (presInfo == null || presInfo.drugs == null || presInfo.drugs.Count == 0)
                {
                    RiskArea.Children.Add(new TextBlock() { Text = "未获取到处方药品", TextWrapping = TextWrapping.Wrap });
                    return;
                }
                // A missing GetPresRisksFunc yields null, which counts as passing and unblocks
                // sending.
                List<RecipeCheckInfo> risks = GetPresRisksFunc?.Invoke();
                if (risks == null || risks.Count == 0)
                {
                    RiskArea.Children.Add(new TextBlock() { Text = "审核通过", Foreground = Brushes.Green });
                    DisableSendFunc?.Invoke(false);
                    return;
                }
                foreach (RecipeCheckInfo risk in risks)
                {
                    // Each risk shows as item：msg; for example, item A with msg B reads A：B.
                    RiskArea.Children.Add(new TextBlock() { Text = risk.item + "：" + risk.msg, Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 2) });
                }
                DisableSendFunc?.Invoke(true);
            }
            catch (Exception ex)
            {
                // Exceptions, including ones from the awaited page call, are only logged. Because
                // the handler is async void, nothing reaches its caller.
                PelveNo.Instance.WriteLog("HtmlPresCheckControl 处方审核失败：" + ex.ToString(), PelveNoTypeEnum.None);
            }
        }

        private void BtnShrink_Click(object sender, RoutedEventArgs e)
        {
            ShrinkAction?.Invoke();
        }
    }
}
