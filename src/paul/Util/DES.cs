/*
 * Encrypts strings with a DES key read once from configuration, leaving the cipher work to
 * SafeClass.Encrypt.
 */
using System;
using System.Configuration;
using System.Text;

namespace paul.Util
{
    /// <summary>
    /// DES加密（CBC，PKCS7，密钥与IV相同），结果为大写十六进制，可直接放入URL。
    /// 密钥为Web.config appSettings 的 DES_KEY（8个字符，与接收方约定）。
    /// </summary>
    public class DES
    {
        private readonly string sKey;

        public DES()
        {
            sKey = ConfigurationManager.AppSettings["DES_KEY"];
            // A missing or short key fails at construction, before any encryption; longer keys are
            // cut to eight characters.
            if (string.IsNullOrEmpty(sKey) || sKey.Length < 8)
            {
                throw new ConfigurationErrorsException("appSettings DES_KEY must hold an 8-character key");
            }
            sKey = sKey.Substring(0, 8);
        }

        /// <summary>
        /// 加密
        /// </summary>
        public string DESEnCode(string pToEncrypt)
        {
            // Non-ASCII key characters become '?' bytes under Encoding.ASCII.
            return ssc.system.SafeClass.Encrypt(pToEncrypt, Encoding.ASCII.GetBytes(sKey));
        }
    }
}
