/*
 * One-way WPF value converter from a string to Visibility that collapses the element for null or
 * empty text; ConvertBack always throws, so it cannot serve a binding that writes back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 将String转为Visibility  
    ///     将空或者NULL值转为Collapsed,其余的转为Visible
    /// </summary>
    public class StringToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Whitespace counts as text here, so a string of spaces still gives Visible.
            if(string.IsNullOrEmpty((string)value))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception();
        }

           
    }
}
