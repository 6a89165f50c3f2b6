using System.Windows;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 携带一个数据对象的路由事件参数（如 SearchDiagnosisCtrl 选中的诊断）
    /// </summary>
    public class FtRoutedEventArgs : RoutedEventArgs
    {
        public object data;
    }
}
