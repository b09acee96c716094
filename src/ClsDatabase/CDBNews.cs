/*
 * Loads published news rows (status '是'), newest first by date_time then id, and maps each one
 * into a News entity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraveNo.Entity;

namespace ClsDatabase
{
    /// <summary>
    /// 公告 news（news_type, news_title, news_content, status 是/否, date_time）
    /// </summary>
    public class CDBNews
    {
        /// <summary>
        /// 所有已发布（status='是'）的公告，新的在前
        /// </summary>
        public List<News> GetAllNews()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // The N prefix makes '是' a Unicode literal for the comparison.
            string sql = "SELECT [id],[news_type],[news_title],[news_content],[date_time] FROM [news] WHERE [status]=N'是' ORDER BY [date_time] DESC,[id] DESC";
            DataTable dt = db.getDataTable(sql);
            List<News> list = new List<News>();
            foreach (DataRow dr in dt.Rows)
            {
                News n = new News();
                n.id = Convert.ToInt32(dr["id"]);
                // A null news_type becomes 0 instead of making Convert.ToInt32 throw.
                n.news_type = dr["news_type"] == DBNull.Value ? 0 : Convert.ToInt32(dr["news_type"]);
                // Convert.ToString returns an empty string for DBNull, so title and content are
                // never null.
                n.news_title = Convert.ToString(dr["news_title"]);
                n.news_content = Convert.ToString(dr["news_content"]);
                n.date_time = Convert.ToDateTime(dr["date_time"]);
                list.Add(n);
            }
            return list;
        }
    }
}
