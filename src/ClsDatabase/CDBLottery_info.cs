/*
 * Reads draw results for the history pages, the trend views and the home page. Most queries bind
 * lottery_type as a varchar string and sort by open_time, newest first. The Hong Kong mark six
 * queries share one where builder, so the page and the count use the same filter.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 开奖结果 lottery_info（lottery_type 为彩种ID，expect_number 期号，open_number 逗号分隔的开奖号码，
    /// open_time 开奖时间）。结果由开奖服务写入。
    /// </summary>
    public class CDBLottery_info
    {
        /// <summary>
        /// 不指定日期时开奖记录页最多列出的期数
        /// </summary>
        public const int MAX_RECORDS = 200;

        /// <summary>
        /// 香港六合彩的彩种ID
        /// </summary>
        public const int LHC_LOTTERY_TYPE = 12;

        /// <summary>
        /// Column list shared by the detail queries, so every result table has the same shape.
        /// </summary>
        private const string FIELDS = "[id],[lottery_type],[expect_number],[open_number],[fenxi],[open_time],[accountTimes],[accountTime]";

        /// <summary>
        /// 有开奖的日期（列 open_time，"yyyy-MM-dd"），新的在前
        /// </summary>
        public DataTable GetBylottery_type(int lottery_type)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = lottery_type.ToString();
            // Style 120 yields yyyy-mm-dd hh:mi:ss, and VARCHAR(10) keeps only the first ten
            // characters, the date, so draws are grouped into one row per day.
            return db.getDataTable("SELECT CONVERT(VARCHAR(10),open_time,120) AS open_time FROM lottery_info WHERE lottery_type=@lottery_type GROUP BY CONVERT(VARCHAR(10),open_time,120) ORDER BY open_time DESC");
        }

        /// <summary>
        /// 彩种最近的开奖（最多 MAX_RECORDS 期），新的在前
        /// </summary>
        public DataTable GetDataBy_lottery_type(int lottery_type)
        {
            // Same as loadHistory, capped at MAX_RECORDS (200).
            return loadHistory(lottery_type.ToString(), MAX_RECORDS);
        }

        /// <summary>
        /// 彩种在 [startTime, endTime) 之间的开奖，新的在前
        /// </summary>
        public DataTable GetDataBylottery_opentime(int lottery_type, DateTime startTime, DateTime endTime)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = lottery_type.ToString();
            db.comm.Parameters.Add("@startTime", SqlDbType.DateTime).Value = startTime;
            db.comm.Parameters.Add("@endTime", SqlDbType.DateTime).Value = endTime;
            // Half-open range: a draw exactly at endTime is excluded, so passing midnight of the
            // next day covers exactly one whole day.
            return db.getDataTable("SELECT " + FIELDS + " FROM lottery_info WHERE lottery_type=@lottery_type AND open_time>=@startTime AND open_time<@endTime ORDER BY open_time DESC");
        }

        /// <summary>
        /// 各开放彩种的最新一期开奖（lottery_type, expect_number, open_number），按彩种排序
        /// </summary>
        public DataTable GetPopularLottery()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // row_number numbers each type's draws newest first, so rownum=1 picks the latest draw
            // per type. The inner join drops types that are not open (is_open 是) and types with no
            // draws at all.
            string sql = "SELECT b.[lottery_type],b.[expect_number],b.[open_number],b.[open_time] FROM lottery_type AS a INNER JOIN "
                + "(SELECT [lottery_type],[expect_number],[open_number],[open_time],row_number() over(partition by [lottery_type] order by open_time desc) AS rownum FROM lottery_info) AS b "
                + "ON a.lottery_id=b.lottery_type WHERE b.rownum=1 AND a.is_open='是' ORDER BY a.SortId,a.lottery_id";
            return db.getDataTable(sql);
        }

        /// <summary>
        /// 彩种最近 pageSize 期开奖，新的在前
        /// </summary>
        public DataTable loadHistory(string lotteryId, int pageSize)
        {
            // Zero or negative sizes are raised to 1, so TOP always gets a count of at least one.
            if (pageSize < 1)
            {
                pageSize = 1;
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = lotteryId ?? "";
            // The row count is spliced into the SQL as an int for TOP, while the type id stays a
            // parameter.
            return db.getDataTable("SELECT TOP " + pageSize + " " + FIELDS + " FROM lottery_info WHERE lottery_type=@lottery_type ORDER BY open_time DESC");
        }

        /// <summary>
        /// 六合彩开奖记录的期数（searchIssueNo 不为空时只算期号包含它的）
        /// </summary>
        public int loadLHCOpenRecordTotal(string searchIssueNo)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // lhcWhere adds its parameters to this db before the query runs.
            return db.getRecordQuantity("SELECT COUNT(id) FROM lottery_info WHERE " + lhcWhere(db, searchIssueNo));
        }

        /// <summary>
        /// 六合彩开奖记录的第 page 页（每页 rows 期），新的在前
        /// </summary>
        public DataTable loadLHCOpenRecord(string searchIssueNo, int rows, int page)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Sorted by open_time descending, so the newest issue comes first.
            return db.GetListByPageByWhere4("lottery_info", FIELDS, rows, page, lhcWhere(db, searchIssueNo), "open_time", "desc");
        }

        private static string lhcWhere(ssc.system.manageDB db, string searchIssueNo)
        {
            // Every mark six query is restricted to LHC_LOTTERY_TYPE, which is 12.
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar, 10).Value = LHC_LOTTERY_TYPE.ToString();
            string where = "lottery_type=@lottery_type";
            if (!string.IsNullOrEmpty(searchIssueNo))
            {
                // The search text is trimmed and wrapped in % wildcards, so it matches any issue
                // number that contains those characters anywhere.
                db.comm.Parameters.Add("@expect_number", SqlDbType.NVarChar, 60).Value = "%" + searchIssueNo.Trim() + "%";
                where += " AND expect_number LIKE @expect_number";
            }
            return where;
        }
    }
}
