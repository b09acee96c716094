/*
 * Keeps every lottery_type row in the ASP.NET HttpRuntime cache as a list of models. The list is
 * rebuilt from the database whenever the entry is missing or has expired. getAll hands each caller
 * a new copy of the list, and getById scans that copy by lottery_id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;
using ClsDatabase;
using paul.Services.db;

namespace paul.system
{
    /// <summary>
    /// 彩种缓存（lottery_type 全表，缓存一分钟）
    /// </summary>
    public static class Lottery_type_Cache
    {
        private const string CACHE_KEY = "Lottery_type_Cache_all";
        private static readonly TimeSpan CACHE_TIME = TimeSpan.FromMinutes(1);

        /// <summary>
        /// 所有彩种，按 SortId 排序
        /// </summary>
        public static List<Lottery_Type_Model> getAll()
        {
            // A missing or expired entry comes back as null through the as cast, which triggers
            // the reload below.
            List<Lottery_Type_Model> list = HttpRuntime.Cache[CACHE_KEY] as List<Lottery_Type_Model>;
            if (list == null)
            {
                list = new List<Lottery_Type_Model>();
                foreach (DataRow row in new CDBLottery_type().GetAll().Rows)
                {
                    // Text columns are trimmed, and the 是 flag columns become booleans; any other
                    // value, including an empty one, gives false.
                    list.Add(new Lottery_Type_Model
                    {
                        lottery_id = Convert.ToInt32(row["lottery_id"]),
                        lottery_code = Convert.ToString(row["lottery_code"]).Trim(),
                        lottery_name = Convert.ToString(row["lottery_name"]).Trim(),
                        template = Convert.ToString(row["template"]).Trim(),
                        SortId = Convert.ToInt32(row["SortId"]),
                        isOpen = "是".Equals(Convert.ToString(row["is_open"]).Trim()),
                        IS_StopBet = "是".Equals(Convert.ToString(row["IS_StopBet"]).Trim())
                    });
                }
                // The expiration is absolute, so the list is dropped one minute after insertion
                // however often it is read; table changes show up within about a minute.
                HttpRuntime.Cache.Insert(CACHE_KEY, list, null, DateTime.Now.Add(CACHE_TIME), Cache.NoSlidingExpiration);
            }
            // Callers get a copy, so they can sort or remove entries without touching the cached
            // list, though the model objects themselves are shared.
            return new List<Lottery_Type_Model>(list);
        }

        /// <summary>
        /// 按ID取彩种，没有时为null
        /// </summary>
        public static Lottery_Type_Model getById(int id)
        {
            // Returns the first model with a matching id, or null when there is none.
            foreach (Lottery_Type_Model m in getAll())
            {
                if (m.lottery_id == id)
                {
                    return m;
                }
            }
            return null;
        }
    }
}
