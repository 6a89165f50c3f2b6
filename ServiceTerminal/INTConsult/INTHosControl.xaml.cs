/*
 * Code-behind for one hospital row; its named child elements are filled in from outside.
 */
using System.Windows.Controls;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTHosControl.xaml 的交互逻辑
    /// </summary>
    public partial class INTHosControl : UserControl
    {
        public INTHosControl()
        {
            InitializeComponent();
        }
    }
}
