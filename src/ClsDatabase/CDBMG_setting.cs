/*
 * Builds one page of MG games for the front end. A WHERE clause is put together from the platform,
 * an optional menu and the new/hot flags, and the filter parameters are added once to a single
 * command. That command first counts the matching rows, then fetches the page numbered by
 * ROW_NUMBER over mg_sort and click count. Each fetched row is copied into an Mg_setting_model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalviDor.Models;

namespace ClsDatabase
{
    /// <summary>
    /// MG游戏设置 mg_setting。mg_type 为游戏平台（Flash 电脑版, html5 手机版）；is_new / is_hot 为 '1'
    /// 的是新游戏 / 热门游戏；前台只显示 status 为 '是' 的游戏。
    /// </summary>
    public class CDBMG_setting
    {
        private const string FIELDS = "[mg_id],[mg_type],[item_id],[app_id],[mg_name],[mg_url],[mg_menu_code],[is_new],[is_hot],[status],[mg_sort],[click_count]";

        /// <summary>
        /// 前台游戏列表，按平台、菜单、最新、最热筛选后分页
        /// </summary>
        /// <param name="mgType">游戏平台 Flash / html5</param>
        /// <param name="menuCode">菜单代码，空为不限</param>
        /// <param name="isNew">"1" 只取新游戏</param>
        /// <param name="isHot">"1" 只取热门游戏</param>
        /// <param name="pageSize">每页个数</param>
        /// <param name="pageIndex">页码，从1开始</param>
        public MGSettingPage loadFrontMGSetting(string mgType, string menuCode, string isNew, string isHot, int pageSize, int pageIndex)
        {
            // Sizes and indexes below 1 are clamped to 1, so the start/end arithmetic below never
            // gives a zero or negative window.
            if (pageSize < 1)
            {
                pageSize = 1;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Only games with status '是' are listed. The platform must match exactly, and a null
            // mgType becomes an empty string.
            string where = "[status]='是' AND [mg_type]=@mg_type";
            db.comm.Parameters.Add("@mg_type", SqlDbType.VarChar, 20).Value = mgType ?? "";
            if (!string.IsNullOrEmpty(menuCode))
            {
                where += " AND [mg_menu_code]=@mg_menu_code";
                db.comm.Parameters.Add("@mg_menu_code", SqlDbType.VarChar, 50).Value = menuCode;
            }
            // Any value other than exactly "1" leaves the flag unfiltered.
            if ("1".Equals(isNew))
            {
                where += " AND [is_new]='1'";
            }
            if ("1".Equals(isHot))
            {
                where += " AND [is_hot]='1'";
            }
            MGSettingPage page = new MGSettingPage();
            page.page = pageIndex;
            page.records = db.getRecordQuantity("SELECT COUNT(*) FROM [mg_setting] WHERE " + where);
            // Ceiling division: 25 records at 10 per page give (25+9)/10 = 3 pages, and 0 records
            // give 0.
            page.total = (page.records + pageSize - 1) / pageSize;
            page.rows = new List<Mg_setting_model>();

            // Row numbers start at 1 and the range is inclusive, so page 2 of size 10 covers rows
            // 11 to 20. A page past the end returns no rows, while page.page keeps the requested
            // index.
            db.comm.Parameters.Add("@start", SqlDbType.Int).Value = (pageIndex - 1) * pageSize + 1;
            db.comm.Parameters.Add("@end", SqlDbType.Int).Value = pageIndex * pageSize;
            string sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [mg_sort] ASC,[click_count] DESC) AS rowId," + FIELDS + " FROM [mg_setting] WHERE " + where + ") AS c WHERE c.rowId BETWEEN @start AND @end ORDER BY c.rowId";
            DataTable dt = db.getDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                Mg_setting_model m = new Mg_setting_model();
                // ToString turns a DBNull column into an empty string, so every model field is a
                // string and never null.
                m.mg_id = row["mg_id"].ToString();
                m.mg_type = row["mg_type"].ToString();
                m.item_id = row["item_id"].ToString();
                m.app_id = row["app_id"].ToString();
                m.mg_name = row["mg_name"].ToString();
                m.mg_url = row["mg_url"].ToString();
                m.mg_menu_code = row["mg_menu_code"].ToString();
                m.is_new = row["is_new"].ToString();
                m.is_hot = row["is_hot"].ToString();
                m.status = row["status"].ToString();
                m.mg_sort = row["mg_sort"].ToString();
                m.click_count = row["click_count"].ToString();
                page.rows.Add(m);
            }
            return page;
        }
    }
}
