/*
 * Turns a prescription's integer review state, compared against RecipeBase.AuthStateEnum, into
 * display values for WPF bindings: a status label, a button visibility and a hex color string. All
 * three converters are one-way; ConvertBack throws NotSupportedException, so any binding that uses
 * them must not write back to the source.
 */
using RALTEVEX.Domain;
using System;
using System.Windows;
using System.Windows.Data;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// 处方审核状态到名称转换器
    /// </summary>
    public class PicPresStatusConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is unboxed straight to int, so the source must supply a boxed int;
            // null or another type throws instead of falling through to the empty label.
            if ((int)value == (int)RecipeBase.AuthStateEnum.WaitAuth)
            {
                return "待审核";
            }
            else if ((int)value == (int)RecipeBase.AuthStateEnum.NomalAuth)
            {
                return "通过";
            }
            else if ((int)value == (int)RecipeBase.AuthStateEnum.AbnomalAuth)
            {
                return "不通过";
            }
            // Any state outside the three known ones gives an empty label rather than an error.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// 处方审核状态到按钮显示转换器
    /// </summary>
    public class PicPresStatusToButtonVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == (int)RecipeBase.AuthStateEnum.WaitAuth)
            {
                return System.Windows.Visibility.Visible;
            }
            // Hidden rather than Collapsed keeps the button's layout space, so nearby elements do
            // not shift when the state changes.
            return System.Windows.Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 处方审核状态到颜色名称转换器
    /// </summary>
    public class PicStatusColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == (int)RecipeBase.AuthStateEnum.NomalAuth)
            {
                return "#3399ff";
            }
            else if ((int)value == (int)RecipeBase.AuthStateEnum.AbnomalAuth)
            {
                return "#ff445d";
            }
            // Waiting and any unknown state share this fallback color.
            return "#15293e";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
