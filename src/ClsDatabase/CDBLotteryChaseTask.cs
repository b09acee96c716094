/*
 * Stores chase tasks and keeps their money split. At creation the whole total counts as still
 * being chased. Each closed or reopened issue then moves its amount between lottery_bet_money and
 * lottery_cancel_money through moveCancelMoney, so their sum stays at lottery_total as long as
 * only that method changes them. The list and count queries share one filter builder, so pages and
 * totals agree.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 追号任务 lottery_chase_task：一次追号一行（各期的注单见 CDBLotteryChase）。
    /// task_status：否 进行中、是 已完成、关 已关闭；is_continue 为 "1" 时中奖后停止追号（由结算处理）。
    /// lottery_num 为追号期数，lottery_total 为追号总金额，lottery_bet_money 为仍在追的金额，lottery_cancel_money 为已关闭各期的金额。
    /// </summary>
    public class CDBLotteryChaseTask
    {
        /// <summary>
        /// 新的追号任务
        /// </summary>
        public void addLotteryChaseTask(string task_id, string user_id, int lottery_num, decimal lottery_total, int lottery_type,
            string lottery_start_number, string lottery_stop_number, int lottery_play, string lottery_content, string is_continue, string is_xuxian)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@task_id", SqlDbType.NVarChar, 50).Value = task_id;
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            db.comm.Parameters.Add("@lottery_num", SqlDbType.Int).Value = lottery_num;
            db.comm.Parameters.Add("@lottery_total", SqlDbType.Decimal).Value = lottery_total;
            db.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lottery_type;
            db.comm.Parameters.Add("@start", SqlDbType.NVarChar, 50).Value = lottery_start_number ?? "";
            db.comm.Parameters.Add("@stop", SqlDbType.NVarChar, 50).Value = lottery_stop_number ?? "";
            db.comm.Parameters.Add("@lottery_play", SqlDbType.Int).Value = lottery_play;
            db.comm.Parameters.Add("@lottery_content", SqlDbType.NVarChar).Value = lottery_content ?? "";
            // Normalises the flag: "1" or any casing of "true" stores "1", and everything else,
            // including null, stores "0".
            db.comm.Parameters.Add("@is_continue", SqlDbType.NVarChar, 10).Value = "1".Equals(is_continue) || "true".Equals(is_continue, StringComparison.OrdinalIgnoreCase) ? "1" : "0";
            db.comm.Parameters.Add("@is_xuxian", SqlDbType.NVarChar, 10).Value = is_xuxian ?? "";
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // lottery_total is bound twice, so it also fills lottery_bet_money.
            // lottery_cancel_money starts at 0 and the task starts with status 否.
            db.excuteSQL("INSERT INTO [lottery_chase_task] ([task_id],[user_id],[lottery_num],[lottery_total],[lottery_bet_money],[lottery_cancel_money],[lottery_type],[lottery_start_number],[lottery_stop_number],[lottery_play],[lottery_content],[is_continue],[is_xuxian],[task_status],[task_time]) "
                + "VALUES (@task_id,@user_id,@lottery_num,@lottery_total,@lottery_total,0,@lottery_type,@start,@stop,@lottery_play,@lottery_content,@is_continue,@is_xuxian,N'否',@now)");
        }

        /// <summary>
        /// 一个追号任务，没有时为 null
        /// </summary>
        public DataRow getLotteryChaseTask(string task_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@task_id", SqlDbType.NVarChar, 50).Value = task_id ?? "";
            DataTable dt = db.getDataTable("SELECT * FROM [lottery_chase_task] WHERE task_id=@task_id");
            // When task_id repeats, only the first match is returned.
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>
        /// 用户的追号任务，最新的在前，分页（pageIndex 从1开始）；lottery_type、task_status 为空（或彩种为 "0"）时不限
        /// </summary>
        public DataTable loadLotteryChaseTask(string user_id, string lottery_type, string task_status, int pageSize, int pageIndex)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // filter must run on this same db, because it adds the parameters that its where text
            // refers to.
            string where = filter(db, user_id, lottery_type, task_status);
            // Sorting by id descending puts the newest task first.
            return db.GetListByPageByWhere4("[lottery_chase_task]", "*", pageSize, pageIndex, where, "id", "desc");
        }

        /// <summary>
        /// loadLotteryChaseTask 的总行数
        /// </summary>
        public int loadLotteryChaseTaskCount(string user_id, string lottery_type, string task_status)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Uses the same filter as the list, so for the same arguments the count matches the
            // pages.
            return db.getRecordQuantity("SELECT COUNT(id) FROM [lottery_chase_task] WHERE " + filter(db, user_id, lottery_type, task_status));
        }

        private static string filter(ssc.system.manageDB db, string user_id, string lottery_type, string task_status)
        {
            // A null user id becomes empty and then matches only rows with an empty user_id.
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            string where = "[user_id]=@user_id";
            int type;
            // Non-numeric, zero or negative lottery types add no condition. For example, "0" or ""
            // lists every type, while "3" adds lottery_type=3.
            if (int.TryParse(lottery_type, out type) && type > 0)
            {
                where += " AND lottery_type=@lottery_type";
                db.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = type;
            }
            // An empty status lists every status. Any other text is matched exactly, so a value
            // other than 否, 是 or 关 gives an empty result.
            if (!string.IsNullOrEmpty(task_status))
            {
                where += " AND task_status=@task_status";
                db.comm.Parameters.Add("@task_status", SqlDbType.NVarChar, 10).Value = task_status;
            }
            return where;
        }

        /// <summary>
        /// 任务中关闭（money 为正）或重新开启（money 为负）一期的金额
        /// </summary>
        public void moveCancelMoney(string task_id, decimal money)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@task_id", SqlDbType.NVarChar, 50).Value = task_id ?? "";
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = money;
            // Both columns change in one statement. Closing 20 adds 20 to the cancel total and
            // subtracts 20 from the bet total, and passing -20 reverses it. An unknown task_id
            // updates nothing and raises no error.
            db.excuteSQL("UPDATE [lottery_chase_task] SET lottery_cancel_money=lottery_cancel_money+@money,lottery_bet_money=lottery_bet_money-@money WHERE task_id=@task_id");
        }
    }
}
