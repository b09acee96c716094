/*
 * Reads the per-day period plan for a lottery type from lottery_plan on the default manageDB
 * connection. It returns either the full list ordered by start time, or the single period that is
 * still open for betting right now.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 奖期计划 lottery_plan（lottery_type, issueorder, startTime, EndTime, EndTimeHour）。
    /// 这些行由开奖服务维护：每个彩种当天的每一期一行，EndTimeHour 为停止投注的时刻 "HH:mm:ss"。
    /// </summary>
    public class CDBLottery_plan
    {
        /// <summary>
        /// 彩种的全部奖期，按开始时间排序
        /// </summary>
        public DataTable GetByLottery_type(int lottery_type)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lottery_type;
            // Ties on startTime fall back to id, so the order is the same from call to call.
            return db.getDataTable("SELECT [id],[lottery_type],[issueorder],[startTime],[EndTime],[EndTimeHour] FROM [lottery_plan] WHERE [lottery_type]=@lottery_type ORDER BY [startTime],[id]");
        }

        /// <summary>
        /// 今天还没停止投注的第一期（列 IssueOrder、EndTimeHour），今天已无奖期时为null
        /// </summary>
        public DataRow getCurrentIssueNumber(string lottery_type)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = lottery_type ?? "";
            // The time is zero-padded 24-hour text, so comparing it as a string with EndTimeHour
            // follows clock order. At 09:05:00, a row ending 09:00:00 is skipped and one ending
            // 09:10:00 is returned first.
            db.comm.Parameters.Add("@now", SqlDbType.VarChar, 8).Value = DateTime.Now.ToString("HH:mm:ss");
            DataTable dt = db.getDataTable("SELECT TOP 1 [id],[issueorder] AS IssueOrder,[EndTimeHour] FROM [lottery_plan] WHERE [lottery_type]=@lottery_type AND [EndTimeHour]>@now ORDER BY [EndTimeHour]");
            if (dt.Rows.Count == 0)
            {
                // After the day's last stop time no EndTimeHour is greater than now, so callers
                // get null.
                return null;
            }
            return dt.Rows[0];
        }
    }
}
