using System.Windows;

namespace RALTEVEX.Busi.Manager
{
    /// <summary>
    /// 携带一个对象的路由事件参数
    /// </summary>
    public class MyRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Untyped payload; receivers must cast it to the type the sender stored.
        /// </summary>
        public object myObj;
    }
}
