/*
 * Reads plays and odds from lottery_setting and per-option bonuses from lottery_setting_sub. Each
 * method opens its own manageDB on the default connection and binds its values as parameters.
 * Every query except getLHCNos returns only rows with is_open=1. The mark six methods rely on
 * bet_id being numbered as menu × 100 + index. They select a whole menu with a BETWEEN range, and
 * getLHCRates joins the following menus by adding multiples of 100 to bet_id.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 玩法与赔率 lottery_setting：每个盘口（lottery_pan）每个彩种类别（lottery_type，见 settingClass）的每个玩法
    /// （bet_id）一行。奖金按会员返点计算：begin_bonus + 返点 / 0.005 × bonus_distance；
    /// bet_peilv 为返点 0.05 时的赔率，返点每少 0.005 减一个 bet_peilv_distance。
    /// 六合彩（类别4）的玩法编号为 菜单 × 100 + 序号：1 特码、2 正码（序号为号码），
    /// 30 两面/波色/五行号码组（bet_bz 为号码表），40 特肖（号码见 LHCUtil）。
    /// </summary>
    public class CDBlottery_setting
    {
        /// <summary>
        /// 六合彩的类别号
        /// </summary>
        public const string LHC_CLASS = "4";

        /// <summary>
        /// 六合彩号码组的菜单（两面、波色、五行）
        /// </summary>
        public const int LHC_NOS_MENU = 30;

        /// <summary>
        /// 多奖金玩法（如 牛牛、斗牛大小单双）各选项的奖金：lottery_setting_sub 中该类别、该玩法、
        /// 该玩法名称下的行（bet_name, begin_bonus, bonus_distance）
        /// </summary>
        public DataTable GetBonusByBetId(int bet_id, int lottery_type, string bet_group)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lottery_type;
            db.comm.Parameters.Add("@bet_id", SqlDbType.Int).Value = bet_id;
            db.comm.Parameters.Add("@bet_group", SqlDbType.NVarChar, 100).Value = bet_group ?? "";
            // A null bet_group is bound as an empty string, so it matches only rows whose
            // bet_group is empty. The options come back ordered by id.
            return db.getDataTable("SELECT [bet_id],[bet_name],[begin_bonus],[bonus_distance] FROM [lottery_setting_sub] WHERE [lottery_type]=@lottery_type AND [bet_id]=@bet_id AND [bet_group]=@bet_group AND [is_open]=1 ORDER BY [id]");
        }

        /// <summary>
        /// 某盘口某类别的一个开放的玩法
        /// </summary>
        public DataView GetByBet_id(int bet_id, int lottery_type, string lottery_pan)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Here lottery_type is bound as text, while GetBonusByBetId binds it as an int.
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = lottery_type.ToString();
            db.comm.Parameters.Add("@bet_id", SqlDbType.Int).Value = bet_id;
            // NChar(10) pads lottery_pan to 10 characters. SQL Server ignores trailing spaces when
            // comparing with =, so the match still works.
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan ?? "";
            DataTable dt = db.getDataTable("SELECT [id],[lottery_type],[bet_id],[bet_name],[bet_peilv],[bet_peilv_distance],[bet_peilv_free],[begin_bonus],[bonus_distance],[bet_bz] FROM [lottery_setting] WHERE [lottery_type]=@lottery_type AND [bet_id]=@bet_id AND [lottery_pan]=@lottery_pan AND [is_open]=1");
            // An empty view means the play is missing, closed or not set up for this pan.
            return dt.DefaultView;
        }

        /// <summary>
        /// 某盘口某类别的全部开放玩法（bet_id, bet_name, bet_peilv …），按 sort_id、bet_id 排序
        /// </summary>
        public DataView GetByLottery_class(int lottery_type, string lottery_pan)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = lottery_type.ToString();
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan ?? "";
            DataTable dt = db.getDataTable("SELECT [id],[lottery_type],[bet_id],[bet_name],[bet_peilv],[bet_peilv_distance],[begin_bonus],[bonus_distance],[bet_bz] FROM [lottery_setting] WHERE [lottery_type]=@lottery_type AND [lottery_pan]=@lottery_pan AND [is_open]=1 ORDER BY [sort_id],[bet_id]");
            return dt.DefaultView;
        }

        /// <summary>
        /// 六合彩号码组（大、小、单、双、红、蓝、绿、金、木、水、火、土、和大、和小、和单、和双）：bet_name, bet_bz
        /// </summary>
        public DataTable getLHCNos(string lottery_pan)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = LHC_CLASS;
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan ?? "";
            // Menu 30 covers bet_id 3000 to 3099. This query has no is_open condition, so closed
            // groups are returned as well.
            db.comm.Parameters.Add("@bet_from", SqlDbType.Int).Value = LHC_NOS_MENU * 100;
            db.comm.Parameters.Add("@bet_to", SqlDbType.Int).Value = LHC_NOS_MENU * 100 + 99;
            return db.getDataTable("SELECT [bet_id],[bet_name],[bet_bz] FROM [lottery_setting] WHERE [lottery_type]=@lottery_type AND [lottery_pan]=@lottery_pan AND [bet_id] BETWEEN @bet_from AND @bet_to ORDER BY [bet_id]");
        }

        /// <summary>
        /// 六合彩一个玩法的赔率（bet_peilv）
        /// </summary>
        public DataTable getLHCRate(int bet_id, string lottery_pan)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = LHC_CLASS;
            db.comm.Parameters.Add("@bet_id", SqlDbType.Int).Value = bet_id;
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan ?? "";
            return db.getDataTable("SELECT [bet_id],[bet_name],[bet_peilv] FROM [lottery_setting] WHERE [lottery_type]=@lottery_type AND [bet_id]=@bet_id AND [lottery_pan]=@lottery_pan AND [is_open]=1");
        }

        /// <summary>
        /// 六合彩一个菜单（玩法编号 菜单×100+序号）的各玩法：betId, betName, betNo（号码表）, betRate, betRateMore；
        /// hasMore 时每行另有后面六个菜单同一序号的玩法 betId1..betId6 / betRate1..betRate6（没有时为0）
        /// </summary>
        public DataTable getLHCRates(int menuBetTypeId, string lottery_pan, bool hasMore)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = LHC_CLASS;
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar, 10).Value = lottery_pan ?? "";
            // For example, menu 1 selects bet_id 100 to 199.
            db.comm.Parameters.Add("@bet_from", SqlDbType.Int).Value = menuBetTypeId * 100;
            db.comm.Parameters.Add("@bet_to", SqlDbType.Int).Value = menuBetTypeId * 100 + 99;
            string fields = "a.[bet_id] AS betId,a.[bet_name] AS betName,ISNULL(a.[bet_bz],'') AS betNo,a.[bet_peilv] AS betRate,a.[bet_peilv_free] AS betRateMore";
            string joins = "";
            if (hasMore)
            {
                // For a row with bet_id b, join i looks up b + i × 100, so betId1..betId6 are the
                // same index in the next six menus. For example, 105 joins 205, 305 and so on up
                // to 705. LEFT JOIN keeps the base row, and ISNULL turns a missing or closed match
                // into 0.
                for (int i = 1; i <= 6; i++)
                {
                    fields += ",ISNULL(m" + i + ".[bet_id],0) AS betId" + i + ",ISNULL(m" + i + ".[bet_peilv],0) AS betRate" + i;
                    joins += " LEFT JOIN [lottery_setting] AS m" + i + " ON m" + i + ".[lottery_type]=a.[lottery_type] AND m" + i + ".[lottery_pan]=a.[lottery_pan] AND m" + i + ".[bet_id]=a.[bet_id]+" + (i * 100) + " AND m" + i + ".[is_open]=1";
                }
            }
            // The base row must itself be open. Rows are ordered by sort_id, then by bet_id.
            return db.getDataTable("SELECT " + fields + " FROM [lottery_setting] AS a" + joins + " WHERE a.[lottery_type]=@lottery_type AND a.[lottery_pan]=@lottery_pan AND a.[is_open]=1 AND a.[bet_id] BETWEEN @bet_from AND @bet_to ORDER BY a.[sort_id],a.[bet_id]");
        }
    }
}
