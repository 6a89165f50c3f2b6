/*
 * Turns Chinese text into full pinyin or its initials through the NPinyin library, and returns an
 * empty string whenever the library throws.
 */
using NPinyin;
using System;

namespace Common.Tools
{
    /// <summary>
    /// 汉字转拼音转化类
    /// </summary>
    public class PinyingHelper
    {
        /// <summary>
        /// 获取汉字转化后的拼音
        /// </summary>
        /// <param name="chineseStr">待转拼音串</param>
        /// <returns>拼音</returns>
        public static string GetAllSpell(string chineseStr)
        {
            try
            {
                return Pinyin.GetPinyin(chineseStr);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取汉字串首字母
        /// </summary>
        /// <param name="chineseStr">汉字串简拼</param>
        /// <returns>转化后的简拼字符串</returns>
        public static string GetInitials(string chineseStr)
        {
            try
            {
                // The initials are lowercased with the current culture before they are returned.
                return Pinyin.GetInitials(chineseStr).ToLower();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
