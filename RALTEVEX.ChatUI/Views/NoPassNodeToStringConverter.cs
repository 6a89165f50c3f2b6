/*
 * Turns a no-pass reason node into the one-way display text "Index、Reason". Any value that is not
 * such a node shows as an empty string, and converting back is refused.
 */
using RALTEVEX.ChatUI.Models;
using System;
using System.Windows.Data;

namespace RALTEVEX.ChatUI.Views
{
    public class NoPassNodeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PrescriptionNoPassNode node = value as PrescriptionNoPassNode;
            String reason = "";
            if (node != null)
            {
                // For example, Index 3 and Reason "dose too high" give "3、dose too high".
                reason = node.Index + "、" + node.Reason;
            }
            return reason;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
