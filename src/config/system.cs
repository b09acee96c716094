using System;
using System.Configuration;

namespace config
{
    public static class system
    {
        /// <summary>
        /// 加密token Cookie 的密钥：Web.config appSettings 的 bet_record_encodeKey
        /// </summary>
        public static string bet_record_encodeKey
        {
            get
            {
                string key = ConfigurationManager.AppSettings["bet_record_encodeKey"];
                if (string.IsNullOrEmpty(key))
                {
                    throw new ConfigurationErrorsException("appSettings bet_record_encodeKey is not set");
                }
                return key;
            }
        }
    }
}
