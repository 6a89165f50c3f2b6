/*
 * Format checks for an 18-character ID number and an 11-digit mobile number. Both use regular
 * expressions; the ID check also parses a date and verifies a weighted checksum.
 */
using System;
using System.Text.RegularExpressions;

namespace RALTEVEX.Utility
{
    /// <summary>
    /// 身份证号、手机号格式校验
    /// </summary>
    public static class IDCardNoCheckImp
    {
        private static readonly int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        private const string checkCodes = "10X98765432";

        /// <summary>
        /// 18位身份证号: 前17位数字, 出生日期有效, 末位校验码正确(x不区分大小写)
        /// </summary>
        public static bool CheckIDCardNo(string idCardNo)
        {
            if (string.IsNullOrEmpty(idCardNo) || !Regex.IsMatch(idCardNo, @"^\d{17}[\dXx]$"))
            {
                return false;
            }
            DateTime birthday;
            // Characters 6 to 13 must form a real yyyyMMdd date, so an ID containing 19990230
            // fails here even though it passed the regex.
            if (!DateTime.TryParseExact(idCardNo.Substring(6, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out birthday))
            {
                return false;
            }
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                // The regex has already ensured that the first 17 characters are digits, so
                // subtracting '0' gives each digit's value.
                sum += (idCardNo[i] - '0') * weights[i];
            }
            // sum % 11 picks the expected last character from checkCodes; for example, a remainder
            // of 2 requires X. ToUpper lets a lowercase x match.
            return char.ToUpper(idCardNo[17]) == checkCodes[sum % 11];
        }

        /// <summary>
        /// 11位手机号, 1开头
        /// </summary>
        public static bool CheckPhoneNo(string phoneNo)
        {
            return !string.IsNullOrEmpty(phoneNo) && Regex.IsMatch(phoneNo, @"^1\d{10}$");
        }
    }
}
