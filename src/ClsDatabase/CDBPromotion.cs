/*
 * Reads promotion rows for display. LoadAllPromotion returns every row whose status is N'是',
 * ordered by sort_id and then by id with newest first. GetByID applies the same status filter, so
 * an offline promotion reads as an empty table.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 优惠活动 promotion
    /// </summary>
    public class CDBPromotion
    {
        /// <summary>
        /// Both queries use this column list, so their tables have the same columns, and a column
        /// added here appears in both.
        /// </summary>
        private const string FIELDS = "[id],[title],[small_pic_url],[big_pic_url],[active_time],[active_object],[profile],[detail],[jump_url]";

        /// <summary>
        /// 所有上线（status='是'）的优惠活动，按 sort_id、新的在前
        /// </summary>
        public DataTable LoadAllPromotion()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "SELECT " + FIELDS + " FROM [promotion] WHERE [status]=N'是' ORDER BY [sort_id],[id] DESC";
            return db.getDataTable(sql);
        }

        /// <summary>
        /// 按ID取一条上线的优惠活动（没有时为空表）
        /// </summary>
        public DataTable GetByID(int id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@id", SqlDbType.Int).Value = id;
            string sql = "SELECT " + FIELDS + " FROM [promotion] WHERE [id]=@id AND [status]=N'是'";
            return db.getDataTable(sql);
        }
    }
}
