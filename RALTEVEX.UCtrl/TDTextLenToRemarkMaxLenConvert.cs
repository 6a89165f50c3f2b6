/*
 * WPF value converter that gives a width for the remark input from the diagnosis name's length,
 * growing as the name gets shorter; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 根据诊断名长度设定提示信息输入框宽度
    /// </summary>
    public class TDTextLenToRemarkMaxLenConvert : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        //起始宽度 + 诊断名称不足18个文字时，每少一个文字增加设定宽度；
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: a 10-character name gives 48 + 14 × 8 = 160, while names of 18 or more
            // characters get the minimum of 48.
            if(((string)value).Length < 18)
            {
                return 48 + 14 * (18 - ((string)value).Length);
            }
            return 48;
        }
    }
}
