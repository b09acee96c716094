using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;

namespace ClsDatabase
{
    /// <summary>
    /// 系统参数 system_config（config_key, config_value）。
    /// A value read with the cache allowed is kept in the ASP.NET cache for one minute; reading
    /// with isCache=false always goes to the database (for switches such as LOTTERYOFF).
    /// A key that does not exist reads as an empty string.
    /// </summary>
    public class CDBSystem_config
    {
        private const string CACHE_PREFIX = "system_config_";
        private static readonly TimeSpan CACHE_TIME = TimeSpan.FromMinutes(1);

        /// <summary>
        /// 读取参数值（允许缓存）
        /// </summary>
        public string GetInfo(string key)
        {
            return GetInfo(key, true);
        }

        /// <summary>
        /// 读取参数值
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="isCache">是否允许从缓存读取</param>
        public string GetInfo(string key, bool isCache)
        {
            Dictionary<string, string> values = GetInfo(isCache, new string[] { key });
            return values[key];
        }

        /// <summary>
        /// 一次读取多个参数值，按参数名取值
        /// </summary>
        /// <param name="isCache">是否允许从缓存读取</param>
        /// <param name="keys">参数名</param>
        public Dictionary<string, string> GetInfo(bool isCache, string[] keys)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> toRead = new List<string>();
            foreach (string key in keys)
            {
                if (values.ContainsKey(key))
                {
                    continue;
                }
                string cached = isCache ? HttpRuntime.Cache[CACHE_PREFIX + key.ToLower()] as string : null;
                if (cached != null)
                {
                    values[key] = cached;
                }
                else
                {
                    values[key] = "";
                    toRead.Add(key);
                }
            }
            if (toRead.Count == 0)
            {
                return values;
            }

            ssc.system.manageDB db = new ssc.system.manageDB();
            string names = "";
            for (int i = 0; i < toRead.Count; i++)
            {
                string name = "@key" + i;
                db.comm.Parameters.Add(name, SqlDbType.VarChar, 100).Value = toRead[i];
                names += (i > 0 ? "," : "") + name;
            }
            string sql = "SELECT [config_key],[config_value] FROM [system_config] WHERE [config_key] IN (" + names + ")";
            DataTable dt = db.getDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                string key = row["config_key"].ToString().Trim();
                string value = row["config_value"].ToString();
                if (values.ContainsKey(key))
                {
                    values[key] = value;
                }
                HttpRuntime.Cache.Insert(CACHE_PREFIX + key.ToLower(), value, null, DateTime.Now.Add(CACHE_TIME), Cache.NoSlidingExpiration);
            }
            return values;
        }

        /// <summary>
        /// 新开下级的默认等级（DEFAULT_DOWN_USER_LEVEL），未设置时为0
        /// </summary>
        public int GetDefault_down_user_level()
        {
            int level = 0;
            int.TryParse(GetInfo("DEFAULT_DOWN_USER_LEVEL", false), out level);
            return level;
        }
    }
}
