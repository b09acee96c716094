/*
 * Hashes text to a lowercase hexadecimal MD5 string; null is treated as an empty string before
 * UTF-8 encoding.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace paul.validator
{
    public static class md5
    {
        /// <summary>
        /// 字符串（UTF-8）的MD5，32位小写十六进制
        /// </summary>
        public static string getMd5(string str)
        {
            using (MD5 md = MD5.Create())
            {
                byte[] hash = md.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Each of the 16 hash bytes becomes two hex digits, giving 32 characters; "x2"
                    // keeps leading zeros, so 0x0A becomes "0a".
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
