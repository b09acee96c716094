/*
 * Maps numbers 1 to 49 to their zodiac sign and colour. Colours come from the lottery settings
 * table, fetched per colour and kept in HttpRuntime.Cache for one minute. Zodiacs are computed
 * from the Chinese lunisolar year of a given day, so they change at lunar new year rather than on
 * January 1. The colour properties and getColour share only that cache; nothing else is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Caching;

namespace paul.Util
{
    /// <summary>
    /// 六合彩号码的生肖与波色。
    /// 波色取自六合彩（类别4）玩法设置中名为 红、蓝、绿 的行的 bet_bz（号码表，如 "01,02,07"），缓存一分钟。
    /// 生肖按农历年：当年生肖为 01,13,25,37,49，前一年的生肖为 02,14,26,38，依此类推。
    /// 号码一律写成两位（"07"）。
    /// </summary>
    public static class LHCUtil
    {
        /// <summary>
        /// 生肖，从鼠开始
        /// </summary>
        public static readonly string[] Zodiacs = new string[] { "鼠", "牛", "虎", "兔", "龙", "蛇", "马", "羊", "猴", "鸡", "狗", "猪" };

        private const string CACHE_PREFIX = "LHCUtil_colour_";
        private static readonly TimeSpan CACHE_TIME = TimeSpan.FromMinutes(1);

        /// <summary>红波号码</summary>
        public static string redNo
        {
            get { return colourNos("红"); }
        }

        /// <summary>蓝波号码</summary>
        public static string blueNo
        {
            get { return colourNos("蓝"); }
        }

        /// <summary>绿波号码</summary>
        public static string greenNo
        {
            get { return colourNos("绿"); }
        }

        /// <summary>
        /// 号码的波色（"红"/"蓝"/"绿"），不在任何波色中时为空字符串
        /// </summary>
        public static string getColour(string no)
        {
            string key = format(no);
            foreach (string colour in new string[] { "红", "蓝", "绿" })
            {
                // The stored list needs two-digit entries without spaces to match; format pads the
                // input, so "7" or " 7" become "07".
                if (Array.IndexOf(colourNos(colour).Split(','), key) >= 0)
                {
                    return colour;
                }
            }
            return "";
        }

        /// <summary>
        /// 今天所在农历年的生肖号码：生肖 → "01,13,25,37,49"（每次返回新的字典，调用方可以往里加）
        /// </summary>
        public static Dictionary<string, string> getZodiacNo()
        {
            return getZodiacNo(DateTime.Now);
        }

        /// <summary>
        /// 某一天所在农历年的生肖号码
        /// </summary>
        public static Dictionary<string, string> getZodiacNo(DateTime day)
        {
            Dictionary<string, List<string>> nos = new Dictionary<string, List<string>>();
            foreach (string z in Zodiacs)
            {
                nos[z] = new List<string>();
            }
            // Since 49 = 4×12 + 1, the current year's sign gets five numbers and each other sign
            // four.
            for (int n = 1; n <= 49; n++)
            {
                nos[zodiacOf(n, day)].Add(n.ToString("00"));
            }
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string z in Zodiacs)
            {
                // Keys follow the Zodiacs order, and each value lists its numbers in ascending
                // order.
                result.Add(z, string.Join(",", nos[z].ToArray()));
            }
            return result;
        }

        /// <summary>
        /// 号码 → 生肖（键为两位号码 "01"…"49"，也可用 "1"…"9"）
        /// </summary>
        public static Dictionary<string, string> getNo4Zodiac()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            DateTime day = DateTime.Now;
            for (int n = 1; n <= 49; n++)
            {
                string z = zodiacOf(n, day);
                result[n.ToString("00")] = z;
                // For 10 and up both keys are the same string, so the map holds 58 entries: 49
                // padded plus 9 single-digit.
                result[n.ToString()] = z;
            }
            return result;
        }

        /// <summary>
        /// 号码在某一天所在农历年的生肖
        /// </summary>
        public static string zodiacOf(int no, DateTime day)
        {
            ChineseLunisolarCalendar cal = new ChineseLunisolarCalendar();
            // 地支 1..12，1 为子（鼠）
            int yearIndex = cal.GetTerrestrialBranch(cal.GetSexagenaryYear(day)) - 1;
            // Counting back from the year's sign: in a dragon year (index 4) number 2 gives 3,
            // rabbit, and 13 gives (4 - 12) mod 12 = 4, dragon again; the double modulo keeps
            // 0..11.
            int index = ((yearIndex - (no - 1)) % 12 + 12) % 12;
            return Zodiacs[index];
        }

        /// <summary>
        /// Non-numeric input is only trimmed, and null becomes an empty string.
        /// </summary>
        private static string format(string no)
        {
            int n;
            if (int.TryParse((no ?? "").Trim(), out n))
            {
                return n.ToString("00");
            }
            return (no ?? "").Trim();
        }

        private static string colourNos(string colour)
        {
            // An empty list is cached too, so a missing setting is queried again only after
            // expiry.
            string cached = HttpRuntime.Cache[CACHE_PREFIX + colour] as string;
            if (cached != null)
            {
                return cached;
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@bet_name", SqlDbType.NVarChar, 100).Value = colour;
            // If several rows share the colour name, the one with the lowest id wins.
            object obj = db.GetScalar("SELECT TOP 1 [bet_bz] FROM [lottery_setting] WHERE [lottery_type]='4' AND [bet_name]=@bet_name AND [bet_bz] IS NOT NULL ORDER BY [id]");
            string nos = obj == null ? "" : obj.ToString().Trim();
            // Absolute expiry: the value is refreshed one minute after it was stored, however
            // often it is read.
            HttpRuntime.Cache.Insert(CACHE_PREFIX + colour, nos, null, DateTime.Now.Add(CACHE_TIME), Cache.NoSlidingExpiration);
            return nos;
        }
    }
}
