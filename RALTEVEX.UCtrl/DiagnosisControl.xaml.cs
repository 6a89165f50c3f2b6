using System.Windows.Controls;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// DiagnosisControl.xaml 的交互逻辑
    /// 诊断列表（只显示与删除），新增诊断由旁边的 SearchDiagnosisCtrl 完成
    /// </summary>
    public partial class DiagnosisControl : UserControl
    {
        public DiagnosisControl()
        {
            InitializeComponent();
        }
    }
}
