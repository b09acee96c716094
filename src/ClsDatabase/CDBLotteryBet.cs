/*
 * Reads one user's bets from the current betting table in the database of that user's server zone.
 * A private helper opens that connection and pre-binds @user_id and @lottery_pan, so both queries
 * share them.
 */
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 一个用户的投注记录（当月投注表，用户所在区的投注库）
    /// </summary>
    public class CDBLotteryBet
    {
        private readonly paul.user.userClass user;

        public CDBLotteryBet(paul.user.userClass user)
        {
            this.user = user;
        }

        private ssc.system.manageDB db()
        {
            // The connection string is chosen by user.server_zone, so each zone's bets are read
            // from that zone's own database.
            ssc.system.manageDB m = new ssc.system.manageDB(paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone));
            m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            // Pre-bound for where clauses passed to GetBettingRecord4Where. GetBettingRecordDetail
            // does not use it.
            m.comm.Parameters.Add("@lottery_pan", SqlDbType.NVarChar, 10).Value = user.lottery_pan ?? "";
            return m;
        }

        /// <summary>
        /// 用户的一张注单（整行）
        /// </summary>
        public DataView GetBettingRecordDetail(string order_id)
        {
            ssc.system.manageDB m = db();
            m.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id ?? "";
            // Filtering by user_id as well as order_id means that another user's order number
            // returns an empty view.
            return m.getDataTable("SELECT * FROM [" + CTableName.GetlotteryBetTableName() + "] WHERE [user_id]=@user_id AND order_id=@order_id").DefaultView;
        }

        /// <summary>
        /// 用户的注单，最新的在前。where 为 "where ..." 条件，表别名为 a，可用参数 @user_id、@lottery_pan（当前用户的）
        /// </summary>
        public DataView GetBettingRecord4Where(string where)
        {
            // The where text is spliced in as it is given, so it must be empty or begin with WHERE
            // and refer to the table as a. Results come newest id first.
            return db().getDataTable("SELECT a.* FROM [" + CTableName.GetlotteryBetTableName() + "] AS a " + where + " ORDER BY a.id DESC").DefaultView;
        }
    }
}
