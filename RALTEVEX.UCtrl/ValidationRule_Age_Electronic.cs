/*
 * A WPF validation rule for the age box: it converts the age to months with the unit from
 * ValidationRule_AgeUnit, rejects values outside 0 to 1199 months, and otherwise stores the age
 * and unit in PatientInfoDmn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;

namespace RALTEVEX.UCtrl
{
    public class ValidationRule_Age_Electronic : ValidationRule
    {
        public static int ageMonth;

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int age = Convert.ToInt32(value);
            // Example: 5 with unit 岁 gives 60 months; 100 岁 gives 1200 and is rejected.
            ageMonth = "岁".Equals(ValidationRule_AgeUnit.ageUnit) ? age * 12 : age;
            if (ageMonth < 0 || ageMonth >= 1200)
            {
                Messenger.Default.Send<string>("输入的年龄不合理！", "ShowManuualCloseNotice");

                return new ValidationResult(false, "输入超限");
            }

            PatientInfoDmn.Instance.Age = age.ToString();
            PatientInfoDmn.Instance.AgeUnit = ValidationRule_AgeUnit.ageUnit;

            return ValidationResult.ValidResult;
        }
    }
}
