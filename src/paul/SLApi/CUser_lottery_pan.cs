/*
 * Resolves connection strings for the bet databases from the application's connectionStrings
 * section, falling back step by step to the main database. GetConnectionString picks one database
 * for a zone, while GetAllConnectionString lists every distinct one for code that must visit all
 * of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace paul.SLApi
{
    /// <summary>
    /// 投注数据库（按用户的 server_zone 分区）的连接字符串。
    /// Web.config connectionStrings 中名为 "ssc_bet_{zone}" 的连接是该区的投注库，"ssc_bet" 是默认投注库；
    /// 都没有配置时投注表与主数据库在同一个库（CConnString.connString）。
    /// </summary>
    public static class CUser_lottery_pan
    {
        private const string PREFIX = "ssc_bet";

        /// <summary>
        /// 某个区的投注库连接字符串
        /// </summary>
        public static string GetConnectionString(string server_zone)
        {
            string conn = "";
            if (!string.IsNullOrEmpty(server_zone))
            {
                // Example: zone " 3 " is trimmed and looked up as "ssc_bet_3".
                conn = read(PREFIX + "_" + server_zone.Trim());
            }
            if (string.IsNullOrEmpty(conn))
            {
                conn = read(PREFIX);
            }
            if (string.IsNullOrEmpty(conn))
            {
                conn = ClsDatabase.CConnString.connString;
            }
            return conn;
        }

        /// <summary>
        /// 全部投注库：键为连接名，值为连接字符串（相同的连接字符串只出现一次）
        /// </summary>
        public static IDictionary GetAllConnectionString()
        {
            Hashtable all = new Hashtable();
            HashSet<string> seen = new HashSet<string>();
            foreach (ConnectionStringSettings setting in ConfigurationManager.ConnectionStrings)
            {
                // The name match ignores case and also accepts names such as "ssc_betX"; seen.Add
                // returns false for a repeated connection string, so the first name listed keeps
                // it.
                if (setting.Name.StartsWith(PREFIX, StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(setting.ConnectionString) && seen.Add(setting.ConnectionString))
                {
                    all[setting.Name] = setting.ConnectionString;
                }
            }
            if (all.Count == 0)
            {
                // With no bet entries at all, the main database is the single bet database.
                all[PREFIX] = ClsDatabase.CConnString.connString;
            }
            return all;
        }

        private static string read(string name)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[name];
            // A missing entry reads as an empty string, which drives the fallbacks in
            // GetConnectionString.
            return setting == null ? "" : setting.ConnectionString;
        }
    }
}
