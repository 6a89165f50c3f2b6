/*
 * Converts a risk level of 0, 1 or 2 into a fully opaque solid brush (alpha 0xFF), with a
 * different RGB colour for each level. Any other level yields null, so the target gets no brush.
 * Binding is one-way only, because ConvertBack throws.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;

namespace WorkStation.UI.Common
{
    public class RiskLevel2Bg2Convert : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush color = null;
            // The value must be a boxed int; null or any other type makes this unboxing cast
            // throw.
            switch ((int)value)
            {
                case 0:
                    color = new SolidColorBrush(Color.FromArgb(0xFF, 11, 219, 0));
                    break;
                case 1:
                    color = new SolidColorBrush(Color.FromArgb(0xFF, 255, 181, 35));
                    break;
                case 2:
                    color = new SolidColorBrush(Color.FromArgb(0xFF, 255, 68, 93));
                    break;
            }
            return color;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
