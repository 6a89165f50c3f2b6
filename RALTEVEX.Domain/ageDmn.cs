/*
 * Keeps a patient's age both as text plus a unit and as a month count, and converts the text form
 * into months.
 */
using System;
using Common.Tools;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// 病人年龄: Age是按AgeUnit(岁/月)计的数值文本, AgeMonth是月龄(-1表示没有设置)
    /// </summary>
    public class ageDmn
    {
        public string Age { get; set; } = "";

        public string AgeUnit { get; set; } = "岁";

        public int AgeMonth { get; set; } = -1;

        /// <summary>
        /// 带单位的年龄, 如"35岁", "8月"; 没有年龄时为空串
        /// </summary>
        public string DisplayAge
        {
            get
            {
                if (string.IsNullOrEmpty(Age))
                {
                    return "";
                }
                return Age + AgeUnit;
            }
        }

        /// <summary>
        /// 按当前的AgeUnit把年龄文本(可含全角数字)换算成月龄, 岁数可以有小数(1.5岁为18个月)。
        /// 岁数正是当前月龄的整岁数时返回当前月龄, 所以30个月显示为2岁后月龄仍是30; 不是数字时返回-1
        /// </summary>
        public int GetAgeMonth(string age)
        {
            string text = ConvertHelper.NarrowToSmall(age)?.Trim();
            if (!ConvertHelper.IsNumberic(text))
            {
                return -1;
            }
            double value = Convert.ToDouble(text);
            // For months, Convert.ToInt32 rounds half to even, so "2.5" becomes 2.
            if (AgeUnit == "月")
            {
                return Convert.ToInt32(value);
            }
            // AgeMonth / 12 is integer division. Example: with AgeMonth 30, age "2" gives 30 / 12
            // = 2, so 30 is kept. Age "2.5" falls through to 2.5 * 12 = 30.
            if (AgeMonth > 0 && value == AgeMonth / 12)
            {
                return AgeMonth;
            }
            return Convert.ToInt32(value * 12);
        }
    }
}
