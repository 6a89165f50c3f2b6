/*
 * Uses the same level-to-colour mapping as the opaque converter but with alpha 34, about 13
 * percent opacity (34/255), which gives a faint tint of each colour. Levels other than 0, 1 or 2
 * yield null, and ConvertBack throws.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;

namespace WorkStation.UI.Common
{
    public class RiskLevel2BgConvert : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush color = null;
            // The value must be a boxed int; null or another type makes this unboxing cast throw.
            switch ((int)value)
            {
                case 0:
                    color = new SolidColorBrush(Color.FromArgb(34, 11, 219, 0));
                    break;
                case 1:
                    color = new SolidColorBrush(Color.FromArgb(34, 255, 181, 35));
                    break;
                case 2:
                    color = new SolidColorBrush(Color.FromArgb(34, 255, 68, 93));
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
