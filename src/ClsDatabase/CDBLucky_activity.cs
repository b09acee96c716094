/*
 * Lists every row of lucky_activity, newest id first, with the image and link columns; no filter
 * is applied.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 幸运活动 lucky_activity
    /// </summary>
    public class CDBLucky_activity
    {
        /// <summary>
        /// 所有活动，新的在前
        /// </summary>
        public DataTable loadAllActivity()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "SELECT [id],[title_image_url],[content_image_url],[forward_url] FROM [lucky_activity] ORDER BY [id] DESC";
            return db.getDataTable(sql);
        }
    }
}
