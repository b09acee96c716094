/*
 * Reads and updates PT game rows in pt_setting. loadFrontPTSetting builds a WHERE clause from the
 * optional menu and the new/hot flags, counts the matches, then pages with ROW_NUMBER over pt_sort
 * and click count on the same command, copying rows into Pt_setting_model. The other methods
 * return hot games or all games, look up pt_code by play_code, and raise a game's click count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalviDor.Models;

namespace ClsDatabase
{
    /// <summary>
    /// PT游戏设置 pt_setting。is_new / is_hot are '1' for new / hot games; only games whose
    /// status is '是' are shown on the front pages.
    /// </summary>
    public class CDBPT_setting
    {
        private const string FIELDS = "[pt_id],[pt_code],[pt_url],[pt_name],[pt_language],[pt_menu_code],[play_code],[play_name],[is_new],[is_hot],[status],[pt_sort],[click_count]";

        /// <summary>
        /// 最热的前 top 个游戏
        /// </summary>
        public DataTable loadPTHot(int top)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // top is an int, so only digits go into the SQL; TOP 0 returns no rows.
            string sql = "SELECT TOP " + top + " " + FIELDS + " FROM [pt_setting] WHERE [is_hot]='1' AND [status]='是' ORDER BY [pt_sort] ASC,[click_count] DESC";
            return db.getDataTable(sql);
        }

        /// <summary>
        /// 所有游戏
        /// </summary>
        public DataTable LoadAll()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Unlike the front-page queries there is no status filter here, so games not marked
            // '是' are included.
            string sql = "SELECT " + FIELDS + " FROM [pt_setting] ORDER BY [pt_sort] ASC";
            return db.getDataTable(sql);
        }

        /// <summary>
        /// 前台游戏列表，按菜单/最新/最热筛选后分页
        /// </summary>
        /// <param name="menuCode">菜单代码，空为不限</param>
        /// <param name="isNew">"1" 只取新游戏</param>
        /// <param name="isHot">"1" 只取热门游戏</param>
        /// <param name="pageSize">每页个数</param>
        /// <param name="pageIndex">页码，从1开始</param>
        public PTSettingPage loadFrontPTSetting(string menuCode, string isNew, string isHot, int pageSize, int pageIndex)
        {
            // Values below 1 are clamped to 1, so the row window starts at row 1 or later.
            if (pageSize < 1)
            {
                pageSize = 1;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            string where = "[status]='是'";
            if (!string.IsNullOrEmpty(menuCode))
            {
                where += " AND [pt_menu_code]=@pt_menu_code";
                // The filter parameter is added once. The same command runs the count and then the
                // page query, so both queries see it.
                db.comm.Parameters.Add("@pt_menu_code", SqlDbType.VarChar, 50).Value = menuCode;
            }
            // Only the exact string "1" adds the flag filter.
            if ("1".Equals(isNew))
            {
                where += " AND [is_new]='1'";
            }
            if ("1".Equals(isHot))
            {
                where += " AND [is_hot]='1'";
            }
            PTSettingPage page = new PTSettingPage();
            page.page = pageIndex;
            page.records = db.getRecordQuantity("SELECT COUNT(*) FROM [pt_setting] WHERE " + where);
            // Ceiling division: 21 records at 10 per page give 3 pages.
            page.total = (page.records + pageSize - 1) / pageSize;
            page.rows = new List<Pt_setting_model>();

            // These are added after the count query has run, and that query does not use them.
            // Page 2 of size 10 selects rows 11 to 20.
            db.comm.Parameters.Add("@start", SqlDbType.Int).Value = (pageIndex - 1) * pageSize + 1;
            db.comm.Parameters.Add("@end", SqlDbType.Int).Value = pageIndex * pageSize;
            string sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [pt_sort] ASC,[click_count] DESC) AS rowId," + FIELDS + " FROM [pt_setting] WHERE " + where + ") AS c WHERE c.rowId BETWEEN @start AND @end ORDER BY c.rowId";
            DataTable dt = db.getDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                Pt_setting_model pm = new Pt_setting_model();
                // ToString on a DBNull value gives an empty string, so the fields are never null.
                pm.pt_id = row["pt_id"].ToString();
                pm.pt_code = row["pt_code"].ToString();
                pm.pt_url = row["pt_url"].ToString();
                pm.pt_name = row["pt_name"].ToString();
                pm.pt_language = row["pt_language"].ToString();
                pm.pt_menu_code = row["pt_menu_code"].ToString();
                pm.play_code = row["play_code"].ToString();
                pm.play_name = row["play_name"].ToString();
                pm.is_new = row["is_new"].ToString();
                pm.is_hot = row["is_hot"].ToString();
                pm.status = row["status"].ToString();
                pm.pt_sort = row["pt_sort"].ToString();
                pm.click_count = row["click_count"].ToString();
                page.rows.Add(pm);
            }
            return page;
        }

        /// <summary>
        /// 按游戏代码取PT游戏ID（pt_code），没有时为空字符串
        /// </summary>
        public string loadPTCode4PlayCode(string playCode)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@play_code", SqlDbType.VarChar, 50).Value = playCode ?? "";
            object obj = db.GetScalar("SELECT TOP 1 [pt_code] FROM [pt_setting] WHERE [play_code]=@play_code");
            // An unknown play code gives an empty string, not null.
            if (obj == null)
            {
                return "";
            }
            return obj.ToString();
        }

        /// <summary>
        /// 游戏点击数加1
        /// </summary>
        public void addClickCount4PlayCode(string playCode)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@play_code", SqlDbType.VarChar, 50).Value = playCode ?? "";
            // ISNULL makes a null click count start at 1. Every row with this play code is
            // incremented.
            db.excuteSQL("UPDATE [pt_setting] SET [click_count]=ISNULL([click_count],0)+1 WHERE [play_code]=@play_code");
        }
    }
}
