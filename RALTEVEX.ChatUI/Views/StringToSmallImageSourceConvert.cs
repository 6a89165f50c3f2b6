/*
 * Turns a URL string into a thumbnail BitmapImage for the small image list, decoding it at 200
 * pixels wide to limit memory while WPF keeps the aspect ratio for the height.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RALTEVEX.ChatUI.Views
{
    //小图列表Url转换
    public class StringToSmallImageSourceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null, empty or non-string value, or a URL that fails to parse, gives an empty
                // BitmapImage instead of an exception, so the list item shows nothing.
                if (value == null)
                    return new BitmapImage();
                var url = value as string;
                var bi = new BitmapImage();
                if (!string.IsNullOrEmpty(url))
                {
                    bi.BeginInit();
                    // RelativeOrAbsolute accepts both full URLs and relative paths.
                    bi.UriSource = new Uri(url, UriKind.RelativeOrAbsolute);
                    bi.DecodePixelWidth = 200;
                    bi.EndInit();
                }
                else
                {
                    bi = new BitmapImage();
                }
                return bi;
            }
            catch
            {
                return new BitmapImage();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
