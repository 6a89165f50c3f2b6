/*
 * Mirrors a PasswordBox's text into a bound attached property in both directions. A class-wide
 * PasswordChanged handler pushes typed text to the binding, and the property's change callback
 * pushes view-model values into the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RALTEVEX.CommonUI
{
    /// <summary>
    /// PasswordBox.Password 不能绑定，用附加属性把输入的密码同步到视图模型
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));

        static PasswordBoxHelper()
        {
            // Registered once for the PasswordBox class, so every box in the application reports
            // here without wiring each box.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnPasswordChanged));
        }

        public static string GetPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        // 视图模型清空或改写密码时同步到输入框
        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;
            string value = (string)e.NewValue ?? "";
            // Setting Password raises PasswordChanged, which writes the same value back; the
            // inequality checks here and in OnPasswordChanged stop that round trip. A null value
            // empties the box.
            if (box != null && box.Password != value)
            {
                box.Password = value;
            }
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = sender as PasswordBox;
            if (box != null && BindingOperations.IsDataBound(box, PasswordProperty) && GetPassword(box) != box.Password)
            {
                SetPassword(box, box.Password);
            }
        }
    }
}
