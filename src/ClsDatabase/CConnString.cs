using System;
using System.Configuration;

namespace ClsDatabase
{
    /// <summary>
    /// Connection strings from Web.config (connectionStrings section).
    /// "ssc" is the main database; "ssc_money" is the money database and falls back to "ssc"
    /// when it is not configured (both may live in the same database).
    /// </summary>
    public static class CConnString
    {
        /// <summary>
        /// 主数据库
        /// </summary>
        public static string connString
        {
            get { return GetConnectionString("ssc"); }
        }

        /// <summary>
        /// 资金数据库
        /// </summary>
        public static string connString_money
        {
            get
            {
                string conn = GetConnectionString("ssc_money");
                if (string.IsNullOrEmpty(conn))
                {
                    conn = connString;
                }
                return conn;
            }
        }

        /// <summary>
        /// 按名称读取Web.config中的连接字符串，不存在时返回空字符串
        /// </summary>
        private static string GetConnectionString(string name)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[name];
            if (setting == null)
            {
                return "";
            }
            return setting.ConnectionString;
        }
    }
}
