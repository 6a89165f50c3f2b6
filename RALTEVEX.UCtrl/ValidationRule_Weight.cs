/*
 * Validates weight text in two stages. First it narrows the characters, requires a number and caps
 * the value at 500. It then checks the weight against age-dependent ranges read from
 * ageweight.json in the application base directory. The ranges sit in a static list that is loaded
 * on first use and read again whenever it is still empty. Any text the age check returns becomes
 * the validation error message.
 */
using Common.Tools;
using RALTEVEX.Domain;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Controls;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// One age range from the JSON file. Ages are in months when unit is "月" and in years
    /// otherwise. A positive alarmweight sets a single ceiling. Otherwise, baseweight plus increase
    /// per month or year gives an expected weight, and underweight and overweight widen it either
    /// by an absolute amount or by a percentage ending in "%".
    /// </summary>
    [DataContract]
    class AgeWeightConfig
    {
        [DataMember]
        public int fromage { get; set; }
        [DataMember]
        public int toage { get; set; }
        [DataMember]
        public string unit { get; set; }
        [DataMember]
        public double baseweight { get; set; }
        [DataMember]
        public double increase { get; set; }
        [DataMember]
        public string underweight { get; set; }
        [DataMember]
        public string overweight { get; set; }
        [DataMember]
        public double alarmweight { get; set; }
    }
    public class ValidationRule_Weight : ValidationRule
    {
        /// <summary>
        /// 验证体重格式
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;
            // Null or empty input passes without any check.
            if (!string.IsNullOrEmpty((string)value))
            {
                //输入体重为
                if (!ConvertHelper.IsNumberic(ConvertHelper.NarrowToSmall((string)value)))
                {
                    result = new ValidationResult(false, "必须数字");
                }
                else if (Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value)) > 500)
                {
                    result = new ValidationResult(false, "输入超限");
                }
                //体重校验
                if (result == ValidationResult.ValidResult)
                {
                    // Converts the narrowed text, matching the checks above.
                    string weight = CheckWeight(Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value)));
                    if (!string.IsNullOrEmpty(weight))
                    {
                        result = new ValidationResult(false, weight);
                    }
                }
            }

            if (result != ValidationResult.ValidResult)
            {
                try
                {
                    PatientInfoDmn.Instance.Weight = Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value));
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Virtual so a derived rule can substitute its own check. By default it uses the patient's
        /// current AgeMonth.
        /// </summary>
        public virtual string CheckWeight(double weight)
        {
            return PatientWeightCheck.CheckAgeWeight(weight, PatientDmn.Instance.AgeObj.AgeMonth);
        }
    }

    public class PatientWeightCheck
    {
        /// <summary>
        /// Static cache shared by every caller; null until the first successful load.
        /// </summary>
        static List<AgeWeightConfig> AgeWeightConfigs;
        /// <summary>
        /// 按年龄校验体重
        /// </summary>
        /// <param name="weight"></param>
        /// <param name="ageMonth"></param>
        /// <returns></returns>
        public static string CheckAgeWeight(double weight, int ageMonth)
        {
            try
            {
                string result = "";
                // A missing or empty file leaves the list empty, so the file is read again on the
                // next call.
                if (!(AgeWeightConfigs?.Count > 0))
                {
                    string fileName = System.AppDomain.CurrentDomain.BaseDirectory + "ageweight.json";
                    Common.Tools.JsonHelper.ReadObjectFromFile(fileName, ref AgeWeightConfigs);
                }
                // A zero age or zero weight skips all ranges and returns "", meaning no complaint.
                if (AgeWeightConfigs?.Count > 0 && ageMonth > 0 && weight > 0)
                {
                    // Every matching range is evaluated, and a later match can overwrite an
                    // earlier result. Bounds are inclusive, so a boundary month can match two
                    // ranges. Only the alarm ceiling stops the loop.
                    foreach (var item in AgeWeightConfigs)
                    {
                        int fromAge = item.fromage;
                        int toAge = item.toage;
                        if (item.unit != "月")
                        {
                            // For example, a year-based range of 1 to 3 becomes 12 to 36 months.
                            fromAge = fromAge * 12;
                            toAge = toAge * 12;
                        }
                        if (ageMonth >= fromAge && ageMonth <= toAge)
                        {
                            // With a positive alarm weight, only the ceiling applies; any lighter
                            // weight passes for this range.
                            if (item.alarmweight > 0)
                            {
                                if (weight >= item.alarmweight)
                                {
                                    result = "体重过重";
                                    break;
                                }
                            }
                            else
                            {
                                double defaultWeight = 0;
                                if (item.unit == "月")
                                {
                                    defaultWeight = item.baseweight + ageMonth * item.increase;
                                }
                                else
                                {
                                    // Integer division: 30 months counts as 2 years, so with
                                    // baseweight 8 and increase 2 the expected weight is 12.
                                    defaultWeight = item.baseweight + ageMonth / 12 * item.increase;
                                }
                                double minWeight = defaultWeight;
                                double maxWeight = defaultWeight;
                                // With an expected weight of 12, underweight "2" gives a minimum
                                // of 10, and "10%" gives 10.8. A null value leaves the minimum at
                                // the expected weight.
                                if (ConvertHelper.IsNumberic(item.underweight) && Convert.ToDouble(item.underweight) > 0)
                                {
                                    minWeight = minWeight - Convert.ToDouble(item.underweight);
                                }
                                else if (item.underweight?.Trim().Substring(item.underweight.Length - 1, 1) == "%")
                                {
                                    string strUnderWeight = item.underweight?.Trim().Substring(0, item.underweight.Length - 1);
                                    if (ConvertHelper.IsNumberic(strUnderWeight))
                                    {
                                        double bWeight = Convert.ToDouble(strUnderWeight);
                                        minWeight = defaultWeight - (defaultWeight * bWeight / 100);
                                    }
                                }
                                if (ConvertHelper.IsNumberic(item.overweight) && Convert.ToDouble(item.overweight) > 0)
                                {
                                    maxWeight = maxWeight + Convert.ToDouble(item.overweight);
                                }
                                else if (item.overweight?.Trim().Substring(item.overweight.Length - 1, 1) == "%")
                                {
                                    string strOverWeight = item.overweight?.Trim().Substring(0, item.overweight.Length - 1);
                                    if (ConvertHelper.IsNumberic(strOverWeight))
                                    {
                                        double bWeight = Convert.ToDouble(strOverWeight);
                                        maxWeight = defaultWeight + (defaultWeight * bWeight / 100);
                                    }
                                }
                                // The bounds are rounded to four decimals, so floating-point
                                // residue from the percentage arithmetic does not decide a
                                // boundary case. A bound of zero or less disables that side.
                                if (minWeight > 0 && weight < Math.Round(minWeight, 4))
                                {
                                    result = "体重过轻";
                                }
                                else if (maxWeight > 0 && weight > Math.Round(maxWeight, 4))
                                {
                                    result = "体重过重";
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch
            {
                // Any exception, such as an unreadable file or a non-numeric setting, yields "",
                // so the weight passes.
                return "";
            }
        }
    }
}
