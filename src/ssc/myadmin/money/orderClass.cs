using System;
using System.Data;
using ClsDatabase;

namespace ssc.myadmin.money
{
    /// <summary>
    /// 资金明细（账变订单）：每次余额变动记一笔到当月的 money_order_yyyyMM，
    /// 并把充值、提现金额累加到用户当天的报表行 report。
    /// </summary>
    public class orderClass
    {
        /// <summary>
        /// 新的订单号（时间加序号，同一进程内不重复）
        /// </summary>
        public string make_order_id()
        {
            return paul.Util.DateUtil.getDateTimeUUID();
        }

        /// <summary>
        /// 记录一笔账变
        /// </summary>
        /// <param name="is_xuxian">用户是否虚线（测试）账号</param>
        /// <param name="order_id">订单号</param>
        /// <param name="order_type">类型：1 提现，2 盈亏，3 返水，5 转账，6 充值，7 彩金</param>
        /// <param name="user_id">用户名</param>
        /// <param name="order_money">金额，支出为负</param>
        /// <param name="user_money">账变后的余额</param>
        /// <param name="money_from">来源，如 充值、提现、转账、下注</param>
        /// <param name="order_bz">备注</param>
        /// <param name="bet_order_id">关联的订单号</param>
        /// <param name="status">是：已结算；否：待处理</param>
        public void add(string is_xuxian, string order_id, string order_type, string user_id, double order_money, double user_money, string money_from, string order_bz, string bet_order_id, string status)
        {
            // The table name is pasted into the SQL text and comes only from CTableName.
            string table = CTableName.money_order();
            // Written through the money connection string, not the default one.
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            // Null strings are stored as empty rather than NULL.
            db.comm.Parameters.Add("@order_id", SqlDbType.NVarChar, 50).Value = order_id ?? "";
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            db.comm.Parameters.Add("@order_type", SqlDbType.Int).Value = Utity.Common.CUtil.string2int(order_type);
            db.comm.Parameters.Add("@bet_order_id", SqlDbType.NVarChar, 50).Value = bet_order_id ?? "";
            db.comm.Parameters.Add("@order_money", SqlDbType.Decimal).Value = Convert.ToDecimal(order_money);
            db.comm.Parameters.Add("@user_money", SqlDbType.Decimal).Value = Convert.ToDecimal(user_money);
            db.comm.Parameters.Add("@money_from", SqlDbType.NVarChar, 50).Value = money_from ?? "";
            db.comm.Parameters.Add("@order_bz", SqlDbType.NVarChar, 500).Value = order_bz ?? "";
            db.comm.Parameters.Add("@is_xuxian", SqlDbType.NVarChar, 10).Value = is_xuxian ?? "";
            // A null or empty status is stored as 是 (settled).
            db.comm.Parameters.Add("@status", SqlDbType.NVarChar, 10).Value = string.IsNullOrEmpty(status) ? "是" : status;
            // Stamped with the web server's local time at insert.
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            db.excuteSQL("INSERT INTO [" + table + "] ([order_id],[user_id],[order_type],[bet_order_id],[order_money],[user_money],[money_from],[order_bz],[is_xuxian],[status],[date_time]) "
                + "VALUES (@order_id,@user_id,@order_type,@bet_order_id,@order_money,@user_money,@money_from,@order_bz,@is_xuxian,@status,@now)");
        }

        /// <summary>
        /// 把金额加到用户当天报表行的某一列（chongzhi 充值，tixian 提现），并加到本人和各级上级的团队列（见 CDBReport.addReport）
        /// </summary>
        public static void addReport(string user_id, string column, double money)
        {
            // The column name is passed on to CDBReport, so only these two are allowed. Anything
            // else, null included, throws.
            if (column != "chongzhi" && column != "tixian")
            {
                throw new ArgumentException("报表列无效: " + column);
            }
            CDBReport.addReport(user_id, column, money);
        }
    }
}
