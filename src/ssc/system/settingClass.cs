using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Caching;

namespace ssc.system
{
    /// <summary>
    /// 彩种设置。
    /// lotteryNamerray[lottery_id - 1] is the name of a lottery (table lottery_type).
    /// A lottery belongs to a lottery class, given by its template; the class numbers are those
    /// of the desktop betting views (betting{class}), of lottery_setting.lottery_type and of the
    /// draw-record pages:
    /// 1 时时彩 (SSC), 2 11选5 (11X5), 3 3D, 4 六合彩 (HK6), 5 快3 (K3),
    /// 6 快乐8 / 幸运28 (KL8, PCEGG), 10 PK拾 (PK10); 0 when the lottery or template is unknown.
    /// </summary>
    public class settingClass
    {
        private const string CACHE_KEY = "settingClass_lottery_type";
        private static readonly TimeSpan CACHE_TIME = TimeSpan.FromMinutes(1);

        /// <summary>
        /// 彩种名称，下标为 lottery_id - 1（没有该ID时为空字符串）
        /// </summary>
        public string[] lotteryNamerray;

        /// <summary>
        /// 彩种类别名称，下标为类别 - 1
        /// </summary>
        public string[] lotteryClassArray = new string[] { "时时彩", "11选5", "3D", "六合彩", "快3", "快乐8", "", "", "", "PK拾" };

        /// <summary>
        /// 玩法名称，键为 bet_id（只有用 settingClass(lotteryId, lottery_pan) 构造时才有内容）
        /// </summary>
        public Hashtable betNameArray = new Hashtable();

        public settingClass()
        {
            DataTable dt = loadLotteryTypes();
            int max = 0;
            foreach (DataRow row in dt.Rows)
            {
                int id = Convert.ToInt32(row["lottery_id"]);
                if (id > max)
                {
                    max = id;
                }
            }
            lotteryNamerray = new string[max];
            for (int i = 0; i < max; i++)
            {
                lotteryNamerray[i] = "";
            }
            foreach (DataRow row in dt.Rows)
            {
                int id = Convert.ToInt32(row["lottery_id"]);
                if (id > 0)
                {
                    lotteryNamerray[id - 1] = row["lottery_name"].ToString().Trim();
                }
            }
        }

        /// <summary>
        /// 同时读取该彩种在该盘口的玩法名称（betNameArray）
        /// </summary>
        public settingClass(int lotteryId, string lottery_pan)
            : this()
        {
            manageDB db = new manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = toLotteryClass(lotteryId).ToString();
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan ?? "";
            DataTable dt = db.getDataTable("SELECT [bet_id],[bet_name] FROM [lottery_setting] WHERE [lottery_type]=@lottery_type AND [lottery_pan]=@lottery_pan");
            foreach (DataRow row in dt.Rows)
            {
                betNameArray[row["bet_id"].ToString()] = row["bet_name"].ToString().Trim();
            }
        }

        /// <summary>
        /// 彩种的类别（按其 template）
        /// </summary>
        public static int toLotteryClass(int lotteryId)
        {
            foreach (DataRow row in loadLotteryTypes().Rows)
            {
                if (Convert.ToInt32(row["lottery_id"]) == lotteryId)
                {
                    return toLotteryClass(row["template"].ToString());
                }
            }
            return 0;
        }

        /// <summary>
        /// 模板对应的彩种类别
        /// </summary>
        public static int toLotteryClass(string template)
        {
            switch ((template ?? "").Trim().ToUpper())
            {
                case "SSC":
                    return 1;
                case "11X5":
                    return 2;
                case "3D":
                    return 3;
                case "HK6":
                    return 4;
                case "K3":
                    return 5;
                case "KL8":
                case "PCEGG":
                    return 6;
                case "PK10":
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// lottery_type 表（lottery_id, lottery_name, template），缓存一分钟
        /// </summary>
        private static DataTable loadLotteryTypes()
        {
            DataTable dt = HttpRuntime.Cache[CACHE_KEY] as DataTable;
            if (dt == null)
            {
                manageDB db = new manageDB();
                dt = db.getDataTable("SELECT [lottery_id],[lottery_name],[template] FROM [lottery_type] ORDER BY [lottery_id]");
                HttpRuntime.Cache.Insert(CACHE_KEY, dt, null, DateTime.Now.Add(CACHE_TIME), Cache.NoSlidingExpiration);
            }
            return dt;
        }
    }
}
