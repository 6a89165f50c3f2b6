/*
 * A search box that switches the home page to the drug menu. It then runs that page's own search
 * by filling its text box and raising Click on its search button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WorkStation;

namespace RALTEVEX.Domain.Auxiliary
{
    /// <summary>
    /// DrugSearchIpnutControl.xaml 的交互逻辑
    /// 首页顶部的药品搜索框：切换到药品查询页并按输入的名称搜索
    /// </summary>
    public partial class DrugSearchIpnutControl : UserControl
    {
        public DrugSearchIpnutControl()
        {
            InitializeComponent();
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input does nothing, and the page is not switched.
            string keyword = tbKeyword.Text.Trim();
            if (keyword.Length == 0)
            {
                return;
            }
            // The drug control is fetched before the menu switch. Its dispatcher queues the
            // deferred search, which runs after the current handler finishes.
            var drugControl = Controler.GetInstance().DrugControl;
            MenuItemSelectArgs args = new MenuItemSelectArgs();
            args.type = (int)MainMenuType.Drug;
            Controler.GetInstance().HomePage.OnMenuSelected(this, args);
            // 药品页加载后再执行搜索，搜索结果由Controler回调DrugCheckControl
            drugControl.Dispatcher.BeginInvoke((System.Action)delegate
            {
                drugControl.textSearch.Text = keyword;
                drugControl.BtnSearch.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            });
        }

        private void tbKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter reuses the click handler with null arguments; the handler never reads
                // sender or e.
                BtnSearch_Click(null, null);
            }
        }
    }
}
