/*
 * Manages the per-issue rows of a chase task. When an issue is closed or reopened, it keeps four
 * things in step: the chase row status, the matching order in the user's zone betting table, the
 * user's frozen funds, and the task's cancel and bet totals. Status moves only through setStatus,
 * a conditional update that succeeds once, so two concurrent closes cannot both release money.
 * closeChase handles a close request, cancelChase follows an order cancelled elsewhere, and
 * openChase reverses a close.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 追号明细 lottery_chase：追号任务的每一期一行，对应一张注单（order_id，注单在用户所在区的当月投注表中）。
    /// status：否 进行中、是 已完成（该期已结算）、关 已关闭（注单已撤掉，金额已解冻）。
    /// </summary>
    public class CDBLotteryChase
    {
        /// <summary>
        /// Status of an open issue, and also the value written by addLotteryChase.
        /// </summary>
        public const string STATUS_OPEN = "否";
        /// <summary>
        /// Closed issue. setStatus only moves rows between this value and STATUS_OPEN; this class
        /// never writes the completed value 是.
        /// </summary>
        public const string STATUS_CLOSED = "关";

        /// <summary>
        /// 追号的一期
        /// </summary>
        public void addLotteryChase(string order_id, string task_id, string user_id, int lottery_type, string expect_number, decimal bet_money, string bet_record, string bet_content)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id;
            db.comm.Parameters.Add("@task_id", SqlDbType.NVarChar, 50).Value = task_id ?? "";
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            db.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lottery_type;
            db.comm.Parameters.Add("@expect_number", SqlDbType.NVarChar, 50).Value = expect_number;
            db.comm.Parameters.Add("@bet_money", SqlDbType.Decimal).Value = bet_money;
            db.comm.Parameters.Add("@bet_record", SqlDbType.NVarChar).Value = bet_record;
            db.comm.Parameters.Add("@bet_content", SqlDbType.NVarChar).Value = bet_content ?? "";
            db.comm.Parameters.Add("@status", SqlDbType.NVarChar, 10).Value = STATUS_OPEN;
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // date_time records the insert time from the web server clock.
            db.excuteSQL("INSERT INTO [lottery_chase] ([order_id],[task_id],[user_id],[lottery_type],[expect_number],[bet_money],[bet_record],[bet_content],[status],[date_time]) "
                + "VALUES (@order_id,@task_id,@user_id,@lottery_type,@expect_number,@bet_money,@bet_record,@bet_content,@status,@now)");
        }

        /// <summary>
        /// 一期追号，没有时为 null
        /// </summary>
        public DataRow getLotteryChase(string order_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id ?? "";
            DataTable dt = db.getDataTable("SELECT * FROM [lottery_chase] WHERE order_id=@order_id");
            // order_id is treated as unique. If several rows match, only the first is used.
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>
        /// 一个追号任务的各期，按期号排序，分页（pageIndex 从1开始）
        /// </summary>
        public DataTable loadLotteryChase(string task_id, int pageSize, int pageIndex)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@task_id", SqlDbType.NVarChar, 50).Value = task_id ?? "";
            // Ordered by expect_number as text, which matches issue order only while all issue
            // numbers have the same length.
            return db.GetListByPageByWhere4("[lottery_chase]", "*", pageSize, pageIndex, "task_id=@task_id", "expect_number", "asc");
        }

        /// <summary>
        /// 一个追号任务的期数
        /// </summary>
        public int loadLotteryChaseCount(string task_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@task_id", SqlDbType.NVarChar, 50).Value = task_id ?? "";
            // Counts every issue of the task, whatever its status.
            return db.getRecordQuantity("SELECT COUNT(id) FROM [lottery_chase] WHERE task_id=@task_id");
        }

        /// <summary>
        /// 关闭一期：撤掉该期的注单并解冻其金额
        /// </summary>
        public void closeChase(string order_id)
        {
            DataRow row = getLotteryChase(order_id);
            // The status is flipped before any money moves. If the row is missing or not open,
            // nothing else happens, so a second closeChase changes nothing.
            if (row == null || !setStatus(order_id, STATUS_OPEN, STATUS_CLOSED))
            {
                return;
            }
            paul.user.userClass user = new paul.user.userClass(row["user_id"].ToString());
            decimal money = Convert.ToDecimal(row["bet_money"]);
            // Funds are released and the bet report is reduced only when the order itself was
            // cancelled. If cancelBet returns false, the row still stays closed.
            if (new CDBlottery_bet(paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone)).cancelBet(order_id, row["bet_content"].ToString()))
            {
                paul.services.serverLottery.unfreeze(user.user_id, money);
                CDBReport.addReport(user.user_id, "bet", -(double)money);
            }
            // Runs whether or not cancelBet succeeded. Closing a 10.00 issue adds 10 to
            // lottery_cancel_money and subtracts 10 from lottery_bet_money.
            new CDBLotteryChaseTask().moveCancelMoney(row["task_id"].ToString(), money);
        }

        /// <summary>
        /// 重新开启关闭的一期：恢复注单并重新冻结金额（可用金额不够时不开启）
        /// </summary>
        public void openChase(string order_id)
        {
            DataRow row = getLotteryChase(order_id);
            // Only closed rows can be reopened. Trim allows status values padded with spaces.
            if (row == null || row["status"].ToString().Trim() != STATUS_CLOSED)
            {
                return;
            }
            paul.user.userClass user = new paul.user.userClass(row["user_id"].ToString());
            decimal money = Convert.ToDecimal(row["bet_money"]);
            // Freezing comes first, so a user without enough available money is refused before the
            // order or the row is touched.
            if (!paul.services.serverLottery.freeze(user.user_id, money))
            {
                return;
            }
            // If the order cannot be restored, or another call has already reopened the row, the
            // freeze just taken is released again so the money is not held twice.
            if (!new CDBlottery_bet(paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone)).reopenBet(order_id)
                || !setStatus(order_id, STATUS_CLOSED, STATUS_OPEN))
            {
                paul.services.serverLottery.unfreeze(user.user_id, money);
                return;
            }
            // The report and the task totals change only after all three steps have succeeded. The
            // negative amount moves the money from the cancel total back to the bet total.
            CDBReport.addReport(user.user_id, "bet", (double)money);
            new CDBLotteryChaseTask().moveCancelMoney(row["task_id"].ToString(), -money);
        }

        /// <summary>
        /// 注单被撤掉时关闭对应的一期（不是追号的注单时什么也不做）
        /// </summary>
        public void cancelChase(string order_id)
        {
            DataRow row = getLotteryChase(order_id);
            // Only the chase row and the task totals change here; the order and the user's funds
            // are left as the cancelling code left them.
            if (row != null && setStatus(order_id, STATUS_OPEN, STATUS_CLOSED))
            {
                new CDBLotteryChaseTask().moveCancelMoney(row["task_id"].ToString(), Convert.ToDecimal(row["bet_money"]));
            }
        }

        private static bool setStatus(string order_id, string from, string to)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id;
            db.comm.Parameters.Add("@from", SqlDbType.NVarChar, 10).Value = from;
            db.comm.Parameters.Add("@to", SqlDbType.NVarChar, 10).Value = to;
            // Returns true only when exactly one row moved from the expected status. This makes
            // the check and the update a single statement.
            return db.excuteSQL("UPDATE [lottery_chase] SET [status]=@to WHERE order_id=@order_id AND [status]=@from") == 1;
        }
    }
}
