/*
 * Reads a user's money movements across monthly tables on the money connection. Table names must
 * be money_order_ followed by six digits. TableExists probes a table with a query that returns no
 * rows, and remembers only the names it finds in a process-wide set, so missing tables are probed
 * again on each call. Range queries turn the date span into month table names, keep the ones that
 * exist, join their filtered rows with UNION ALL, and then either count them or number them by
 * date_time and id to cut out one page. CheckTable creates a month table from CREATE_SQL when it
 * is not there yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace ClsDatabase
{
    /// <summary>
    /// 资金明细（账变订单），按月分表 money_order_yyyyMM（CTableName.money_order() 为当月表），
    /// 在资金数据库（CConnString.connString_money）中。每月的表在第一次使用时建立，列与 db/schema.sql
    /// 的 money_order 相同。order_type：1 提现，2 盈亏，3 返水，5 转账，6 充值，7 彩金；
    /// order_money 带符号，user_money 是该笔之后的余额。
    /// </summary>
    public class CDBMoney_order
    {
        /// <summary>
        /// The pattern allows only digits after the fixed prefix, which is what lets the name be
        /// placed inside brackets in SQL text.
        /// </summary>
        private static readonly Regex monthTable = new Regex("^money_order_[0-9]{6}$");
        /// <summary>
        /// This set is shared by all threads and only ever grows, so every access to it is under a
        /// lock on the set itself.
        /// </summary>
        private static readonly HashSet<string> existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private const string CREATE_SQL = "CREATE TABLE [dbo].[{0}] ("
            + "[id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,"
            + "[order_id] NVARCHAR(50) NOT NULL,"
            + "[user_id] NVARCHAR(50) NOT NULL,"
            + "[order_type] INT NOT NULL,"
            + "[bet_order_id] NVARCHAR(50) NULL,"
            + "[order_money] DECIMAL(18,4) NOT NULL DEFAULT 0,"
            + "[user_money] DECIMAL(18,4) NOT NULL DEFAULT 0,"
            + "[money_from] NVARCHAR(50) NULL,"
            + "[order_bz] NVARCHAR(500) NULL,"
            + "[is_xuxian] NVARCHAR(10) NULL,"
            + "[status] NVARCHAR(10) NOT NULL DEFAULT N'是',"
            + "[date_time] DATETIME NOT NULL DEFAULT GETDATE())";

        /// <summary>
        /// 月表是否存在（只接受 money_order_yyyyMM 形式的表名）
        /// </summary>
        public static bool TableExists(string tableName)
        {
            if (tableName == null || !monthTable.IsMatch(tableName))
            {
                return false;
            }
            lock (existing)
            {
                if (existing.Contains(tableName))
                {
                    return true;
                }
            }
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            try
            {
                // WHERE 1=0 returns no rows, but the query still fails with SqlException when the
                // table does not exist. Any other SqlException is also read as a missing table.
                db.GetScalar("SELECT COUNT(*) FROM [" + tableName + "] WHERE 1=0");
            }
            catch (SqlException)
            {
                return false;
            }
            // The lock is not held during the probe, so two threads may probe the same name;
            // adding it to the set twice is harmless.
            lock (existing)
            {
                existing.Add(tableName);
            }
            return true;
        }

        /// <summary>
        /// 月表不存在时建立
        /// </summary>
        public static void CheckTable(string tableName)
        {
            if (tableName == null || !monthTable.IsMatch(tableName))
            {
                throw new ArgumentException("资金明细表名无效: " + tableName);
            }
            if (TableExists(tableName))
            {
                return;
            }
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            try
            {
                // {0} is filled with the name already checked against the month pattern.
                db.excuteSQL(string.Format(CREATE_SQL, tableName));
            }
            catch (SqlException)
            {
                // 同时有另一个请求建了表
                if (!TableExists(tableName))
                {
                    // The error is rethrown only when the table still cannot be found, so failures
                    // other than a concurrent create still surface.
                    throw;
                }
            }
            lock (existing)
            {
                existing.Add(tableName);
            }
        }

        /// <summary>
        /// 用户在某个月表中一段时间内的账变，按时间倒序分页（pageIndex 从1开始）；表不存在时为空表
        /// </summary>
        public DataTable GetOrderByUserIDAndPeriod(string user_id, string tableName, DateTime beginDate, DateTime endDate, int pageIndex, int pageSize)
        {
            // A name that does not fit the month pattern counts as missing, so this returns an
            // empty table, and the count method returns 0, instead of throwing.
            return page(new string[] { tableName }, user_id, beginDate, endDate, pageIndex, pageSize);
        }

        /// <summary>
        /// 用户在某个月表中一段时间内的账变数
        /// </summary>
        public int GetOrderCountByUserIDandPeriod(string user_id, string tableName, DateTime beginDate, DateTime endDate)
        {
            return count(new string[] { tableName }, user_id, beginDate, endDate);
        }

        /// <summary>
        /// 用户一段时间内的账变（跨越的各月表合并），按时间倒序分页
        /// </summary>
        public DataTable loadUserMoneyOrder(string user_id, DateTime beginDate, DateTime endDate, int pageSize, int pageIndex)
        {
            return page(monthTables(beginDate, endDate), user_id, beginDate, endDate, pageIndex, pageSize);
        }

        /// <summary>
        /// 用户一段时间内的账变数（跨越的各月表合并）
        /// </summary>
        public int loadUserMoneyOrderCount(string user_id, DateTime beginDate, DateTime endDate)
        {
            return count(monthTables(beginDate, endDate), user_id, beginDate, endDate);
        }

        /// <summary>
        /// 时间段跨越的月表名（最多12个月，从结束月往前）
        /// </summary>
        private static string[] monthTables(DateTime beginDate, DateTime endDate)
        {
            List<string> names = new List<string>();
            DateTime first = new DateTime(beginDate.Year, beginDate.Month, 1);
            // Walks back from endDate's month to beginDate's month. A span touching three calendar
            // months gives three names, newest first. A span over 14 months keeps only the 12
            // ending at endDate's month. If beginDate falls after endDate, the loop never runs.
            for (DateTime m = new DateTime(endDate.Year, endDate.Month, 1); m >= first && names.Count < 12; m = m.AddMonths(-1))
            {
                names.Add("money_order_" + m.ToString("yyyyMM"));
            }
            return names.ToArray();
        }

        /// <summary>
        /// 存在的表各取符合条件的行，UNION ALL 合并；没有表时返回 null
        /// </summary>
        private static string union(string[] tables, ssc.system.manageDB db, string user_id, DateTime beginDate, DateTime endDate)
        {
            string sql = null;
            foreach (string t in tables)
            {
                if (!TableExists(t))
                {
                    continue;
                }
                // Every part selects * and reuses the same three parameters, so UNION ALL needs
                // all month tables to share the CREATE_SQL column list.
                string part = "SELECT * FROM [" + t + "] WHERE [user_id]=@user_id AND date_time BETWEEN @beginDate AND @endDate";
                sql = sql == null ? part : sql + " UNION ALL " + part;
            }
            // Parameters are added even when no table exists; callers check for null before
            // running any query.
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            db.comm.Parameters.Add("@beginDate", SqlDbType.DateTime).Value = beginDate;
            db.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            return sql;
        }

        private static DataTable page(string[] tables, string user_id, DateTime beginDate, DateTime endDate, int pageIndex, int pageSize)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            string rows = union(tables, db, user_id, beginDate, endDate);
            if (rows == null)
            {
                // When no table exists, including when the month list is empty, the result is an
                // empty DataTable with no columns.
                return new DataTable();
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            if (pageSize < 1)
            {
                pageSize = 1;
            }
            // Row numbers start at 1 and the range is inclusive: page 3 of size 20 covers rows 41
            // to 60 of the merged, date-descending list.
            db.comm.Parameters.Add("@start", SqlDbType.Int).Value = (pageIndex - 1) * pageSize + 1;
            db.comm.Parameters.Add("@end", SqlDbType.Int).Value = pageIndex * pageSize;
            return db.getDataTable("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY date_time DESC, id DESC) AS rowId, u.* FROM (" + rows + ") AS u) AS c WHERE c.rowId BETWEEN @start AND @end ORDER BY c.rowId");
        }

        private static int count(string[] tables, string user_id, DateTime beginDate, DateTime endDate)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            string rows = union(tables, db, user_id, beginDate, endDate);
            if (rows == null)
            {
                return 0;
            }
            // Counts across all existing month tables in one query; with no table the result is 0.
            return db.getRecordQuantity("SELECT COUNT(*) AS cnt FROM (" + rows + ") AS u");
        }
    }
}
