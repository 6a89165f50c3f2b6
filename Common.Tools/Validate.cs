/*
 * Checks strings against fixed regular expressions, building a new Regex on each call.
 */
using System.Text.RegularExpressions;

namespace Common.Tools
{
    /// <summary>
    /// 字符串校验器
    /// </summary>
    public class Validate
    {
        /// <summary>
        /// 字符正向匹配正整数
        /// </summary>
        /// <param name="str">待匹配字符串</param>
        /// <returns>返回匹配值，true表示匹配，false表示不匹配</returns>
        public static bool IsInteger(string str)
        {
            // Requires one ASCII digit followed by any digits and nothing else, so "0" and "007"
            // pass while "", "-1" and "1.5" fail. A null argument makes IsMatch throw.
            Regex rxInt = new Regex(@"^[0-9]\d*$");
            return rxInt.IsMatch(str);
        }

        /// <summary>
        /// 字符正向匹配字母与数字组合
        /// </summary>
        /// <param name="str">待匹配字符串</param>
        /// <returns>返回匹配值，true表示匹配，false表示不匹配</returns>
        public static bool IsNumberNCharactor(string str)
        {
            Regex rxInt = new Regex(@"^[A-Za-z0-9]+$");
            return rxInt.IsMatch(str);
        }

        /// <summary>
        /// 判断Ip是否合法
        /// </summary>
        /// <param name="sIP">Ip地址</param>
        /// <returns>true表示合法，false表示不合法</returns>
        public static bool IsIPAdress(string sIP)
        {
            // Each octet must be 250–255, 200–249, 100–199, or one or two digits with no leading
            // zero. So "255" and "7" pass, while "256" and "07" fail.
            Regex rxInt = new Regex(@"^(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$");
            if (!rxInt.IsMatch(sIP)) return false;
            return true;
        }

        /// <summary>
        /// 判断手机号码是否规范
        /// </summary>
        /// <param name="phoneNumber">手机号码</param>
        /// <returns>true表示符合，false表示不符合</returns>
        public static bool IsMobilePhone(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber)) return false;
            // Null or empty input returns false. The pattern has no end anchor, so a string only
            // needs to start with 1, then the class characters, then nine digits; any trailing
            // text still matches.
            return Regex.IsMatch(phoneNumber, @"^[1]+[3,5,7,8]+\d{9}");
        }
    }
}
