/*
 * Numbers an item by its place in a list for a multi-binding, resolving both bound values at run
 * time through dynamic.
 */
using System;
using System.Windows.Data;

namespace RALTEVEX.ChatUI.Views
{
    public class RiskTipConverter : IMultiValueConverter 
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                dynamic displayName = values[0];
                dynamic data = values[1];
                // IndexOf is zero-based, so item "B" in ["A","B"] gives 1 + 1 = 2 and the text
                // "2.B". An item not in the list gives "0.B", and any failure falls through to
                // "0".
                return data.IndexOf(displayName) + 1 + "." + displayName;
            }
            catch (Exception ex)
            {
            }
            return 0.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
