/*
 * Passes the string and key unchanged to ssc.system.SafeClass.Encrypt and returns its result.
 */
using System;

namespace ClsDatabase
{
    public static class StringUtil
    {
        /// <summary>
        /// 用给定密钥加密字符串（同 ssc.system.SafeClass.Encrypt）
        /// </summary>
        public static string encrypt(string str, string key)
        {
            return ssc.system.SafeClass.Encrypt(str, key);
        }
    }
}
