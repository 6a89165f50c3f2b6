/*
 * Redirects mouse-wheel input from an inner element to the element's ancestors. The preview
 * handler marks the event handled and raises a new bubbling MouseWheel event on the visual parent,
 * so an outer ScrollViewer can scroll.
 */
using System.Windows;
using System.Windows.Input;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 内层控件（列表等）不吞掉鼠标滚轮，滚轮交给外层 ScrollViewer 滚动
    /// </summary>
    public static class ScrollViewerScrollHelper
    {
        public static void UseTheScrollViewerScrolling(UIElement element)
        {
            element.PreviewMouseWheel += (sender, e) =>
            {
                // An event already handled by another handler is left alone, so it is not
                // forwarded a second time.
                if (e.Handled)
                {
                    return;
                }
                // 转发到父元素，由外层 ScrollViewer 处理
                e.Handled = true;
                var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                args.RoutedEvent = UIElement.MouseWheelEvent;
                args.Source = sender;
                var parent = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
                parent?.RaiseEvent(args);
            };
        }
    }
}
