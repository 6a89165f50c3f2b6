/*
 * A panel that only loads its XAML content.
 */
using System.Windows.Controls;

namespace WorkStation.UI.Main
{
    /// <summary>
    /// IncomeTip.xaml 的交互逻辑
    /// 首页收益说明浮层，由DoctorIncomeControl的提示图标显示/隐藏
    /// </summary>
    public partial class IncomeTip : UserControl
    {
        public IncomeTip()
        {
            InitializeComponent();
        }
    }
}
