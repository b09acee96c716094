/*
 * Queries the lottery_type table on the default connection. It returns all types or those with a
 * given is_open value, both sorted by SortId then lottery_id, and can check whether one id is
 * open.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 彩种 lottery_type（lottery_id, lottery_code, lottery_name, template, SortId, is_open, IS_StopBet）
    /// </summary>
    public class CDBLottery_type
    {
        /// <summary>
        /// is_open 为 status 的彩种，按 SortId 排序
        /// </summary>
        public DataTable GetByStatusOrderBySortId(string status)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // A null status becomes an empty string, which only matches rows whose is_open is
            // empty.
            db.comm.Parameters.Add("@is_open", SqlDbType.NVarChar, 10).Value = status ?? "";
            return db.getDataTable("SELECT [lottery_id],[lottery_code],[lottery_name],[template],[SortId],[is_open],[IS_StopBet] FROM [lottery_type] WHERE [is_open]=@is_open ORDER BY [SortId],[lottery_id]");
        }

        /// <summary>
        /// 所有彩种，按 SortId 排序
        /// </summary>
        public DataTable GetAll()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            return db.getDataTable("SELECT [lottery_id],[lottery_code],[lottery_name],[template],[SortId],[is_open],[IS_StopBet] FROM [lottery_type] ORDER BY [SortId],[lottery_id]");
        }

        /// <summary>
        /// 开放中的彩种返回其ID，没有或未开放时返回0
        /// </summary>
        public int GetByLotteryId(int id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_id", SqlDbType.Int).Value = id;
            // The is_open='是' filter makes a closed type look the same as a missing one.
            object obj = db.GetScalar("SELECT [lottery_id] FROM [lottery_type] WHERE [lottery_id]=@lottery_id AND [is_open]='是'");
            // When no row matches, the null result maps to 0, so callers test the return against 0
            // rather than against the id they passed in.
            return obj == null ? 0 : Convert.ToInt32(obj);
        }
    }
}
