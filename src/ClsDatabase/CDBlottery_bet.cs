/*
 * Stores and updates bet slips in the current month's bet table of one bet database, chosen by the
 * connection string given to the constructor. Each method builds a fresh manageDB from that
 * string, binds parameters and takes the table name from CTableName.GetlotteryBetTableName. So
 * every call reads or writes only the month that is current when it runs. addBet inserts a slip as
 * open. settleBet and cancelBet close it only while it is still open. reopenBet reopens only
 * closed slips with a null open_number, which is what cancelBet leaves. The other methods query
 * winners and a user's history, and shared WHERE builders serve each paged list and its count.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 投注记录：当月投注表（CTableName.GetlotteryBetTableName()，lottery_bet_yyyyMM），在用户所在区的投注库中
    /// （连接字符串由 CUser_lottery_pan.GetConnectionString(server_zone) 给出）。
    /// 一行一张注单：lottery_type 为彩种ID，bet_record 为 "彩种|玩法|奖金-返点|单注金额|总金额|号码"，
    /// bet_money 为总金额；status 为 否（未结算）或 是（已结算；open_number 为空时表示已撤单），
    /// 结算后 reward 为中奖金额，account 为盈亏（reward - bet_money）。
    /// </summary>
    public class CDBlottery_bet
    {
        /// <summary>未结算</summary>
        public const string STATUS_OPEN = "否";
        /// <summary>已结算或已撤单</summary>
        public const string STATUS_DONE = "是";
        /// <summary>撤单的注单在 bet_record_bz 前加的标记</summary>
        public const string CANCEL_MARK = "(撤单)";

        /// <summary>
        /// Every query of this instance runs against this connection string. db() makes a new
        /// manageDB from it per call, so no command or parameter list is shared between methods.
        /// </summary>
        private readonly string connString;

        public CDBlottery_bet(string connString)
        {
            this.connString = connString;
        }

        private ssc.system.manageDB db()
        {
            return new ssc.system.manageDB(connString);
        }

        /// <summary>
        /// 新注单（未结算），返回注单号
        /// </summary>
        public string addBet(string user_id, string lottery_pan, int lotteryId, string expect_number, int bet_id, decimal bet_money,
            string bet_content, string bet_record, string bet_record_bz)
        {
            // The order id is created before the insert and returned, so the caller can later pass
            // it to getUserBet, cancelBet or settleBet.
            string order_id = newOrderId();
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id;
            m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            m.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lotteryId;
            m.comm.Parameters.Add("@lottery_pan", SqlDbType.NVarChar, 10).Value = lottery_pan ?? "";
            m.comm.Parameters.Add("@expect_number", SqlDbType.NVarChar, 50).Value = expect_number;
            m.comm.Parameters.Add("@bet_id", SqlDbType.Int).Value = bet_id;
            m.comm.Parameters.Add("@bet_money", SqlDbType.Decimal).Value = bet_money;
            m.comm.Parameters.Add("@bet_content", SqlDbType.NVarChar).Value = bet_content ?? "";
            m.comm.Parameters.Add("@bet_record", SqlDbType.NVarChar).Value = bet_record;
            m.comm.Parameters.Add("@bet_record_bz", SqlDbType.NVarChar).Value = bet_record_bz ?? "";
            m.comm.Parameters.Add("@bet_record_number", SqlDbType.NVarChar, 50).Value = Guid.NewGuid().ToString();
            m.comm.Parameters.Add("@status", SqlDbType.NVarChar, 10).Value = STATUS_OPEN;
            m.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // bet_mode 1 and return_point 0 are written literally in the SQL. reward, account and
            // open_number are not listed, so they stay null until the slip is settled or
            // cancelled.
            m.excuteSQL("INSERT INTO [" + CTableName.GetlotteryBetTableName() + "] ([order_id],[user_id],[lottery_type],[lottery_pan],[expect_number],[bet_id],[bet_mode],[bet_money],[return_point],[bet_content],[bet_record],[bet_record_bz],[bet_record_number],[status],[date_time]) "
                + "VALUES (@order_id,@user_id,@lottery_type,@lottery_pan,@expect_number,@bet_id,1,@bet_money,0,@bet_content,@bet_record,@bet_record_bz,@bet_record_number,@status,@now)");
            return order_id;
        }

        /// <summary>
        /// 注单号：时间 + 4位随机数
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// An order id is the local time as 17 digits down to milliseconds, followed by a random
        /// number from 1000 to 9999: 21 characters in all. The lock serialises use of the one
        /// shared Random instance.
        /// </summary>
        private static string newOrderId()
        {
            lock (random)
            {
                return DateTime.Now.ToString("yyyyMMddHHmmssfff") + random.Next(1000, 10000);
            }
        }

        /// <summary>
        /// 用户在当月投注表中的一张注单，没有时为 null
        /// </summary>
        public DataRow getUserBet(string user_id, string order_id)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            m.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id ?? "";
            // Only the current month's table is searched, so a slip from an earlier month gives
            // null. An order id that belongs to another user also gives null, because both columns
            // must match.
            DataTable dt = m.getDataTable("SELECT * FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE [user_id]=@user_id AND order_id=@order_id");
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>
        /// 撤单：未结算的注单改为已结算、没有开奖号码、奖金和盈亏为0。返回是否撤了（已结算的注单不变）
        /// </summary>
        public bool cancelBet(string order_id, string bet_content)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id;
            m.comm.Parameters.Add("@done", SqlDbType.NVarChar, 10).Value = STATUS_DONE;
            m.comm.Parameters.Add("@open", SqlDbType.NVarChar, 10).Value = STATUS_OPEN;
            m.comm.Parameters.Add("@bz", SqlDbType.NVarChar).Value = CANCEL_MARK + bet_content;
            // The status=@open condition makes this a no-op on a slip that is already settled or
            // cancelled. True is returned only when exactly one row changed. open_number is set to
            // null, and reopenBet later uses that to tell a cancelled slip from a settled one.
            // bet_record_bz becomes the cancel mark followed by bet_content.
            return m.excuteSQL("UPDATE [" + CTableName.GetlotteryBetTableName() + "] SET [status]=@done,open_number=NULL,reward=0,account=0,bet_record_bz=@bz WHERE order_id=@order_id AND [status]=@open") == 1;
        }

        /// <summary>
        /// 结算一张未结算的注单（即开的彩种）：记开奖号码、已结算、中奖金额，盈亏为中奖金额减投注金额
        /// </summary>
        public void settleBet(string order_id, string open_number, decimal reward)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id;
            m.comm.Parameters.Add("@open_number", SqlDbType.NVarChar, 100).Value = open_number;
            m.comm.Parameters.Add("@reward", SqlDbType.Decimal).Value = reward;
            m.comm.Parameters.Add("@done", SqlDbType.NVarChar, 10).Value = STATUS_DONE;
            m.comm.Parameters.Add("@open", SqlDbType.NVarChar, 10).Value = STATUS_OPEN;
            // The database computes account as reward minus bet_money. For example, a 19.5 reward
            // on a 10 stake gives 9.5, and a 0 reward gives -10. Because of the status check, a
            // second settle or a settle after a cancel changes nothing, and nothing is returned to
            // tell these cases apart.
            m.excuteSQL("UPDATE [" + CTableName.GetlotteryBetTableName() + "] SET [status]=@done,open_number=@open_number,reward=@reward,account=@reward-bet_money WHERE order_id=@order_id AND [status]=@open");
        }

        /// <summary>
        /// 恢复撤掉的注单（重新开启的追号）。返回是否恢复了
        /// </summary>
        public bool reopenBet(string order_id)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id;
            m.comm.Parameters.Add("@done", SqlDbType.NVarChar, 10).Value = STATUS_DONE;
            m.comm.Parameters.Add("@open", SqlDbType.NVarChar, 10).Value = STATUS_OPEN;
            // Only a closed slip with a null open_number is matched. reward and account go back to
            // null, and bet_record_bz is copied again from bet_content, which drops the cancel
            // mark that cancelBet added. True only when exactly one row changed.
            return m.excuteSQL("UPDATE [" + CTableName.GetlotteryBetTableName() + "] SET [status]=@open,reward=NULL,account=NULL,bet_record_bz=bet_content WHERE order_id=@order_id AND [status]=@done AND open_number IS NULL") == 1;
        }

        /// <summary>
        /// 最近的大额中奖注单（lottery_type, expect_number, user_id, bet_content, reward）：中奖金额不少于 minReward 的最新 top 张
        /// </summary>
        public DataTable GetTopBetWinner(int top, int minReward)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@done", SqlDbType.NVarChar, 10).Value = STATUS_DONE;
            m.comm.Parameters.Add("@min", SqlDbType.Decimal).Value = (decimal)minReward;
            // top is clamped to at least 0 before being put into TOP, so a negative count gives an
            // empty table. Cancelled slips have reward 0, so they pass the reward filter only when
            // minReward is 0 or less.
            return m.getDataTable("SELECT TOP " + Math.Max(top, 0) + " lottery_type,expect_number,[user_id],bet_content,reward FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE [status]=@done AND reward>=@min ORDER BY date_time DESC");
        }

        /// <summary>
        /// 最新的10张中奖注单（user_id, reward）；lotteryId 为0时不限彩种
        /// </summary>
        public DataTable loadLotterBet4LotteryType(int lotteryId)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@done", SqlDbType.NVarChar, 10).Value = STATUS_DONE;
            // reward>0 leaves out cancelled slips and settled slips that won nothing.
            string where = "[status]=@done AND reward>0";
            if (lotteryId > 0)
            {
                where += " AND lottery_type=@lottery_type";
                m.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = lotteryId;
            }
            return m.getDataTable("SELECT TOP 10 [user_id],reward,lottery_type,expect_number FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE " + where + " ORDER BY date_time DESC");
        }

        /// <summary>
        /// 用户某彩种最近 top 张已开奖的注单（自开奖彩种的开奖记录）：expect_number, open_number, date_time
        /// </summary>
        public DataTable loadUserLotteryBet(string user_id, string lotteryId, string lottery_pan, int top)
        {
            ssc.system.manageDB m = db();
            // openedWhere adds its parameters to m's command, so it must receive the same manageDB
            // that then runs the query.
            string where = openedWhere(m, user_id, lotteryId, lottery_pan);
            return m.getDataTable("SELECT TOP " + Math.Max(top, 0) + " * FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE " + where + " ORDER BY date_time DESC");
        }

        /// <summary>
        /// 用户某彩种一段时间内已开奖的注单，分页（pageIndex 从1开始）
        /// </summary>
        public DataTable loadUserHistoryRecord(string user_id, string lotteryId, string lottery_pan, DateTime start, DateTime end, int pageSize, int pageIndex)
        {
            ssc.system.manageDB m = db();
            // The date filter is appended after the shared filter. BETWEEN includes both start and
            // end.
            string where = openedWhere(m, user_id, lotteryId, lottery_pan) + " AND date_time BETWEEN @start AND @end";
            m.comm.Parameters.Add("@start", SqlDbType.DateTime).Value = start;
            m.comm.Parameters.Add("@end", SqlDbType.DateTime).Value = end;
            // loadUserHistoryRecordCount builds the same filter and parameters, so the total count
            // matches the rows that are paged here.
            return m.GetListByPageByWhere4("[" + CTableName.GetlotteryBetTableName() + "]", "*", pageSize, pageIndex, where, "date_time", "desc");
        }

        /// <summary>
        /// loadUserHistoryRecord 的总行数
        /// </summary>
        public int loadUserHistoryRecordCount(string user_id, string lotteryId, string lottery_pan, DateTime start, DateTime end)
        {
            ssc.system.manageDB m = db();
            string where = openedWhere(m, user_id, lotteryId, lottery_pan) + " AND date_time BETWEEN @start AND @end";
            m.comm.Parameters.Add("@start", SqlDbType.DateTime).Value = start;
            m.comm.Parameters.Add("@end", SqlDbType.DateTime).Value = end;
            return m.getRecordQuantity("SELECT COUNT(id) FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE " + where);
        }

        /// <summary>
        /// Builds the filter for one user, one lottery type and one pan, keeping only slips with a
        /// non-empty open_number. That leaves out open and cancelled slips. lotteryId arrives as
        /// text and is turned into an int by CUtil.string2int. A null user_id or lottery_pan is
        /// bound as an empty string, as addBet also does for lottery_pan.
        /// </summary>
        private static string openedWhere(ssc.system.manageDB m, string user_id, string lotteryId, string lottery_pan)
        {
            m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            m.comm.Parameters.Add("@lottery_type", SqlDbType.Int).Value = Utity.Common.CUtil.string2int(lotteryId);
            m.comm.Parameters.Add("@lottery_pan", SqlDbType.NVarChar, 10).Value = lottery_pan ?? "";
            return "[user_id]=@user_id AND lottery_type=@lottery_type AND lottery_pan=@lottery_pan AND open_number IS NOT NULL AND open_number<>''";
        }

        /// <summary>
        /// 用户一段时间内的注单（全部彩种），分页（pageIndex 从1开始），最新的在前
        /// </summary>
        public DataTable loadUserLetteryBet(string user_id, string lottery_pan, DateTime start, DateTime end, int pageSize, int pageIndex)
        {
            ssc.system.manageDB m = db();
            string where = userWhere(m, user_id, lottery_pan, start, end);
            return m.GetListByPageByWhere4("[" + CTableName.GetlotteryBetTableName() + "]", "*", pageSize, pageIndex, where, "date_time", "desc");
        }

        /// <summary>
        /// loadUserLetteryBet 的总行数
        /// </summary>
        public int loadUserLetteryBetCount(string user_id, string lottery_pan, DateTime start, DateTime end)
        {
            ssc.system.manageDB m = db();
            string where = userWhere(m, user_id, lottery_pan, start, end);
            return m.getRecordQuantity("SELECT COUNT(id) FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE " + where);
        }

        private static string userWhere(ssc.system.manageDB m, string user_id, string lottery_pan, DateTime start, DateTime end)
        {
            m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            m.comm.Parameters.Add("@lottery_pan", SqlDbType.NVarChar, 10).Value = lottery_pan ?? "";
            m.comm.Parameters.Add("@start", SqlDbType.DateTime).Value = start;
            m.comm.Parameters.Add("@end", SqlDbType.DateTime).Value = end;
            return "[user_id]=@user_id AND lottery_pan=@lottery_pan AND date_time BETWEEN @start AND @end";
        }
    }
}
