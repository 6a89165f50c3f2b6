using System;
using System.Security.Cryptography;
using System.Text;

namespace Common.Tools
{
    /// <summary>
    /// 请求签名: 请求体的MD5摘要(小写十六进制), 作为_SIGN_头发给服务器
    /// </summary>
    public static class EncryptHelper
    {
        /// <summary>
        /// 计算数据的MD5, 返回32位小写十六进制串
        /// </summary>
        public static string Compute(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(data);
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    // "x2" gives two lowercase digits per byte, keeping leading zeros; 16 hash
                    // bytes give 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
