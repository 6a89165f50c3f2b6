using System;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;

namespace Common.Tools
{
    /// <summary>
    /// 输入文本的转换和检查: 全角转半角, 数字检查, base64图片解码
    /// </summary>
    public static class ConvertHelper
    {
        /// <summary>
        /// 全角字符转半角(全角空格转普通空格, 其余全角ASCII字符减0xFEE0), 其它字符不变; null原样返回
        /// </summary>
        public static string NarrowToSmall(this string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\u3000')
                {
                    sb.Append(' ');
                }
                else if (c >= '\uFF01' && c <= '\uFF5E')
                {
                    // U+FF01..U+FF5E map one to one onto ASCII 0x21..0x7E; for example U+FF21
                    // minus 0xFEE0 gives 0x41, 'A'.
                    sb.Append((char)(c - 0xFEE0));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 能转换成double即为数字(含小数和负数); null和空串不是数字
        /// </summary>
        public static bool IsNumberic(string value)
        {
            try
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }
                // Parsing follows the current culture, so decimal and group separators depend on
                // the machine's regional settings.
                Convert.ToDouble(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// base64编码的图片转成界面可用的图片; 不是base64时抛出FormatException
        /// </summary>
        public static BitmapImage ConvertBase64ToImage(string base64)
        {
            byte[] bytes = Convert.FromBase64String(base64);
            BitmapImage image = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, which lets the MemoryStream be
                // disposed right after.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
            }
            // A frozen image can be used on threads other than the one that created it.
            image.Freeze();
            return image;
        }
    }
}
