using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Tools;
using RALTEVEX.Utility;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 输入验证规则，诊断
    /// </summary>
    public class ValidationRule_TentativeDiagnosis : ValidationRule
    {
        /// <summary>
        /// Apart from the null check, the bound value is ignored: the result comes from the shared
        /// PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString, not from the text passed
        /// in.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null value passes at once, before the shared diagnosis field is read.
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }

            if (string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString))
            {
                return new ValidationResult(false, "不能为空");
            }

            return ValidationResult.ValidResult;
        }
    }
    /// <summary>
    /// 输入验证规则，身份证验证
    /// </summary>
    public class ValidationRule_IdNumber : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string validStr = value as string;
            // A non-string value becomes null through the as cast, so it passes along with empty
            // text and the field stays optional; only non-empty text goes to
            // IDCardNoCheckImp.CheckIDCardNo.
            if (string.IsNullOrEmpty(validStr))
            {
                return ValidationResult.ValidResult;
            }

            bool isValidate = IDCardNoCheckImp.CheckIDCardNo(validStr);
            if (isValidate)
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, "身份证号格式不正确");
            }       
        }
    }

    /// <summary>
    /// 输入验证规则，是否数字
    /// </summary>
    public class ValidationRule_IsNumber : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string validStr = value as string;

            // Unlike the ID rule, empty or whitespace-only text fails here.
            if (string.IsNullOrEmpty(validStr) || string.IsNullOrWhiteSpace(validStr))
            {
                return new ValidationResult(false, "不能为空");
            }

            // The text is trimmed before NarrowToSmall and IsNumberic, so leading and trailing
            // spaces are removed before the check.
            if (!ConvertHelper.IsNumberic(ConvertHelper.NarrowToSmall(validStr.Trim())))
            {
                return new ValidationResult(false, "必须数字");
            }

            return ValidationResult.ValidResult;     
        }       

    }


    /// <summary>
    /// 输入验证规则，体温验证
    /// </summary>
    public class ValidationRule_BodyTemperature : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                double d = Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value));

                // Only an upper bound applies: 45 passes, 45.1 fails, and negative values pass
                // this rule.
                if (d > 45d)
                {
                    return new ValidationResult(false, "输入超限");
                }


            }
            catch
            {
                return new ValidationResult(false, "输入非法");
            }

            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// 输入验证规则，心率验证
    /// </summary>
    public class ValidationRule_HeatRate : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double d;
            try
            {
                d = Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value));
            }
            catch
            {
                return new ValidationResult(false, "输入非法");
            }

            // The bounds are inclusive: 0 and 200 pass, while -1 and 200.5 fail.
            if (d > 200d || d < 0)
            {
                return new ValidationResult(false, "输入超限");
            }

            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// 输入验证规则，高压验证
    /// </summary>
    public class ValidationRule_SystolicPressure : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double d;
            try
            {
                d = Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value));
            }
            catch
            {
                return new ValidationResult(false, "输入非法");
            }

            // This is the same inclusive 0–200 range as the heart-rate rule.
            if (d > 200d || d < 0)
            {
                return new ValidationResult(false, "输入超限");
            }

            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// 输入验证规则，低压验证
    /// </summary>
    public class ValidationRule_DiastolicPressure : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double d;
            try
            {
                d = Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value));
            }
            catch
            {
                return new ValidationResult(false, "输入非法");
            }

            // This is the same inclusive 0–200 range as the systolic rule.
            if (d > 200d || d < 0)
            {
                return new ValidationResult(false, "输入超限");
            }

            return ValidationResult.ValidResult;
        }
    }


    /// <summary>
    /// 输入验证规则，性别
    /// </summary>
    public class ValidationRule_Sex : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Non-null values are compared through ToString(), so both the integer 1 and the
            // string "1" pass; anything other than "1" or "2" fails.
            string strInfo = value !=null?value.ToString(): null;

            if (string.IsNullOrEmpty(strInfo) || (!strInfo.Equals("1") && !strInfo.Equals("2")) )
            {
                return new ValidationResult(false, "请选择");
            }


            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// 输入验证规则，验证是否为int型
    /// </summary>
    public class ValidationRule_IsInt : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            
            try
            {
                int iValue = 0;
                // A null value throws on ToString(), and the empty catch swallows that. So null,
                // like "3.5" or a number beyond int range, ends in the integer-only error.
                if(int.TryParse(value.ToString(), out iValue))
                {
                    return ValidationResult.ValidResult; 
                }
                                      
            }
            catch
            {
            }

            return new ValidationResult(false, "只能输入整数");
        }
    }

    /// <summary>
    ///体重输入规则，验证体重信息是否符合常模范围
    /// </summary>
    public class ValidationRule_Weight_Electronic : ValidationRule_Weight
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;

            // Null or empty text skips every check and returns ValidResult.
            if (!string.IsNullOrEmpty((string)value))
            {
                double d;
                try
                {
                    d = Convert.ToDouble(ConvertHelper.NarrowToSmall((string)value));
                }
                catch
                {
                    return new ValidationResult(false, "输入非法");
                }

                // Negative weights fail, while zero passes.
                if (d < 0 )
                {
                    result = new ValidationResult(false, "输入超限");
                }

                // result still refers to the static ValidResult instance only if the sign check
                // passed, so this reference comparison decides whether CheckWeight runs.
                if (result == ValidationResult.ValidResult)
                {
                    // The value already parsed from the narrowed text is reused here.
                    var s = CheckWeight(d);
                    if (!string.IsNullOrEmpty(s))
                    {
                        result = new ValidationResult(false, s);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An empty string means there is no range message, so only the parse and sign checks can
        /// reject a weight here. A non-empty return would become the error text.
        /// </summary>
        public override string CheckWeight(double weight)
        {
            return "";
        }
    }
}
