/*
 * Computes a keyed HMAC-MD5 signature of a string and returns it as hex text.
 */
using System.Security.Cryptography;
using System.Text;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 接口签名
    /// </summary>
    public static class SecurityHelper
    {
        /// <summary>
        /// 以key对text(均按UTF-8)做HMAC-MD5, 结果为32位小写十六进制
        /// </summary>
        public static string HMacMD5(string text, string key)
        {
            using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(key)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    // HMAC-MD5 yields 16 bytes, each written as two lowercase hex digits, which
                    // gives 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
