using System.Windows.Controls;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// CircleLoadBar.xaml 的交互逻辑
    /// </summary>
    /// <content>
    /// 圆形加载进度条,进度条形状可以在CircleLoadBar.xaml中设置
    /// </content>
    public partial class CircleLoadBar : UserControl
    {
        /// <summary>
        /// The arc is fixed at a quarter circle in XAML. Nothing here changes it.
        /// </summary>
        public CircleLoadBar()
        {
            InitializeComponent();
        }
    }
}
