/*
 * Validates the age-unit choice. The value goes into the static ageUnit before the check, so the
 * field also holds an empty or failed selection. Empty input fails with a prompt to choose.
 */
using System.Windows.Controls;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 输入验证规则，年龄单位（岁/月）；记下所选单位，供 ValidationRule_Age_Electronic 换算月龄
    /// </summary>
    public class ValidationRule_AgeUnit : ValidationRule
    {
        public static string ageUnit;

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ageUnit = value as string;
            if (string.IsNullOrEmpty(ageUnit))
            {
                return new ValidationResult(false, "请选择");
            }
            return ValidationResult.ValidResult;
        }
    }
}
