using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ssc.system
{
    /// <summary>
    /// 字符串加密/解密（DES CBC，密钥与IV取密钥串MD5的前8个字符），密文为大写十六进制。
    /// default_key 为Web.config appSettings 的 SAFE_DEFAULT_KEY。
    /// </summary>
    public static class SafeClass
    {
        /// <summary>
        /// 默认密钥（页面加密的用户信息由 MainHub 用同一密钥解密）
        /// </summary>
        public static string default_key
        {
            get
            {
                // Read on every access; a missing or empty setting throws instead of encrypting
                // with an empty key.
                string key = ConfigurationManager.AppSettings["SAFE_DEFAULT_KEY"];
                if (string.IsNullOrEmpty(key))
                {
                    throw new ConfigurationErrorsException("appSettings SAFE_DEFAULT_KEY is not set");
                }
                return key;
            }
        }

        private static byte[] keyBytes(string sKey)
        {
            using (MD5 md = MD5.Create())
            {
                byte[] hash = md.ComputeHash(Encoding.UTF8.GetBytes(sKey ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                // Eight ASCII hex characters give the 8-byte key DES needs, so each key byte is
                // one of 16 characters.
                return Encoding.ASCII.GetBytes(sb.ToString().Substring(0, 8));
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        public static string Encrypt(string Text, string sKey)
        {
            // Decrypt derives the same bytes from the same string, so both sides must pass the
            // same key text.
            return Encrypt(Text, keyBytes(sKey));
        }

        /// <summary>
        /// 以8字节密钥（同为IV）加密，结果为大写十六进制
        /// </summary>
        internal static string Encrypt(string Text, byte[] key)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                byte[] inputByteArray = Encoding.UTF8.GetBytes(Text ?? "");
                des.Key = key;
                des.IV = key;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(inputByteArray, 0, inputByteArray.Length);
                        // Padding makes the output a multiple of 8 bytes: 5 bytes of text give 8
                        // bytes, or 16 hex characters.
                        cs.FlushFinalBlock();
                    }
                    StringBuilder ret = new StringBuilder();
                    foreach (byte b in ms.ToArray())
                    {
                        ret.AppendFormat("{0:X2}", b);
                    }
                    return ret.ToString();
                }
            }
        }

        /// <summary>
        /// 解密；密文格式不对或密钥不符时返回空字符串
        /// </summary>
        public static string Decrypt(string Text, string sKey)
        {
            // Each byte needs two hex characters, so an odd length cannot be valid.
            if (string.IsNullOrEmpty(Text) || Text.Length % 2 != 0)
            {
                return "";
            }
            byte[] inputByteArray = new byte[Text.Length / 2];
            for (int i = 0; i < inputByteArray.Length; i++)
            {
                int x;
                // Lowercase hex is accepted as well.
                if (!int.TryParse(Text.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out x))
                {
                    return "";
                }
                inputByteArray[i] = (byte)x;
            }
            try
            {
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    des.Key = keyBytes(sKey);
                    des.IV = keyBytes(sKey);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(inputByteArray, 0, inputByteArray.Length);
                            cs.FlushFinalBlock();
                        }
                        return Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
            }
            catch (CryptographicException)
            {
                return "";
            }
        }
    }
}
