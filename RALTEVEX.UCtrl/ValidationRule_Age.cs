/*
 * Validates age text for a WPF binding. It writes the raw text to PatientInfoDmn before any check,
 * then rejects empty input, non-numeric input and ages of 1200 months or more. When a store is
 * active (ID not negative), it compares whole years against that store's age limits, where -1
 * means no limit on that side.
 */
using Common.Tools;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;

namespace RALTEVEX.UCtrl
{
    public class ValidationRule_Age:ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The text is stored before validation, so the patient info holds even rejected input.
            PatientInfoDmn.Instance.Age = (string)value;
            if (string.IsNullOrEmpty((string)value))
            {
                return new ValidationResult(false, "不能为空");
            }
            int ageMonths = PatientDmn.Instance.AgeObj.GetAgeMonth((string)value);
            if (!ConvertHelper.IsNumberic(ConvertHelper.NarrowToSmall((string)value)))
            {
                return new ValidationResult(false, "必须数字");
            }
            else if (ageMonths >= 1200)
            {
                // Besides failing, it broadcasts a notice string through the MvvmLight Messenger
                // with the token "ShowManuualCloseNotice" to any registered recipient.
                Messenger.Default.Send<string>("输入的年龄不合理！", "ShowManuualCloseNotice");
                return new ValidationResult(false, "输入超限");
            }
            else if (StoreDmn.Instance.ID < 0)//门诊主界面不比较年龄
            {
                return ValidationResult.ValidResult;
            }
            else if ((StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && ageMonths / 12 < StoreDmn.Instance.NearStoreSpecial.ageMin) || (StoreDmn.Instance.NearStoreSpecial.ageMax != -1 && ageMonths / 12 >= StoreDmn.Instance.NearStoreSpecial.ageMax))
            {
                // All three branches return the same message, so every limit violation reads
                // alike.
                if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                {
                    return new ValidationResult(false, "年龄超限");
                }
                else if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1)
                {
                    return new ValidationResult(false, "年龄超限");
                }
                else if (StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                {
                    return new ValidationResult(false, "年龄超限");
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}
