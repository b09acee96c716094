/*
 * Keeps daily money totals for each user and turns them into team report pages. addReport writes
 * an amount to the user's personal column. It then walks up the user_up chain and adds the amount
 * to the _tuandui column of the user and every ancestor, so each row's team columns already cover
 * the whole subtree. teamBuckets sums the report rows of the user and direct children over a
 * range, with the user first. loadUserReoports pages those rows through toView and sums all of
 * them into a footer. loadUserReportByUserId returns one user's personal sums.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Utity.Models;

namespace ClsDatabase
{
    /// <summary>
    /// 每日报表 report：每个用户每天一行。
    /// 个人列（bet 投注、chongzhi 充值、tixian 提现、caijin 彩金/佣金、acount 盈亏、return_point 返点、
    /// return_point_other 下级返点）只记本人的金额；团队列 xxx_tuandui 记本人及其全部下级的金额，
    /// 所以一个用户的团队数字就是他自己那一行的 xxx_tuandui。
    /// </summary>
    public class CDBReport
    {
        /// <summary>
        /// 有团队列的个人列
        /// </summary>
        private static readonly string[] personalColumns = { "bet", "chongzhi", "tixian", "caijin", "acount", "return_point", "return_point_other" };

        /// <summary>
        /// 报表页面的金额列（fenhong 只有团队列 fenhong_tuandui）
        /// </summary>
        internal static readonly string[] viewColumns = { "bet", "chongzhi", "tixian", "caijin", "acount", "return_point", "return_point_other", "fenhong" };

        /// <summary>
        /// 把金额加到用户当天的报表：个人列 column 记在本人一行，column_tuandui 记在本人和每一级上级的一行；
        /// column 为 fenhong 时只记团队列。当天没有行时新建。金额可为负（如撤单冲回投注）。
        /// </summary>
        /// <param name="user_id">用户名</param>
        /// <param name="column">bet、chongzhi、tixian、caijin、acount、return_point、return_point_other 或 fenhong</param>
        /// <param name="money">金额</param>
        public static void addReport(string user_id, string column, double money)
        {
            // The column name ends up inside SQL text, so it is checked first. An unknown name
            // throws even when money is 0 or user_id is empty.
            bool personal = Array.IndexOf(personalColumns, column) >= 0;
            if (!personal && column != "fenhong")
            {
                throw new ArgumentException("报表列无效: " + column);
            }
            // Nothing is written for a zero amount or an empty user. Negative amounts are written
            // like positive ones.
            if (string.IsNullOrEmpty(user_id) || money == 0)
            {
                return;
            }
            // DateTime.Today is midnight of the web server's local date, and add matches the row
            // on that value.
            DateTime day = DateTime.Today;
            if (personal)
            {
                // The personal column is written only on the user's own row. fenhong skips this
                // step and only reaches the team loop.
                add(user_id, day, column, money);
            }
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string current = user_id;
            // Example: user C has parent B, B has parent A, and 100 is added to bet. C.bet gets
            // +100, then C, B and A each get +100 in bet_tuandui. The walk ends when user_up is
            // empty. seen ends it if the chain loops, so each user is added once.
            while (!string.IsNullOrEmpty(current) && seen.Add(current))
            {
                add(current, day, column + "_tuandui", money);
                ssc.system.manageDB db = new ssc.system.manageDB();
                db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = current;
                object up = db.GetScalar("SELECT user_up FROM [user] WHERE [user_id]=@user_id");
                // A null or DBNull user_up ends the walk after the current user's team row has
                // been written.
                current = up == null || up == DBNull.Value ? null : up.ToString();
            }
        }

        /// <summary>
        /// Adds to one cell for one user and day. The UPDATE adds to the existing row. If excuteSQL
        /// returns 0 for it, an INSERT creates the row with only this column set. The double amount
        /// is converted to decimal before it is sent.
        /// </summary>
        private static void add(string user_id, DateTime day, string column, double money)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            db.comm.Parameters.Add("@day", SqlDbType.DateTime).Value = day;
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = Convert.ToDecimal(money);
            if (db.excuteSQL("UPDATE [report] SET [" + column + "]=[" + column + "]+@money WHERE [user_id]=@user_id AND date_time=@day") == 0)
            {
                db.excuteSQL("INSERT INTO [report] ([user_id],[date_time],[" + column + "]) VALUES (@user_id,@day,@money)");
            }
        }

        /// <summary>
        /// 用户在时间范围内的个人合计（chongzhi、tixian、bet、caijin、acount、return_point）和团队返点 return_point_tuandui，一行
        /// </summary>
        public DataTable loadUserReportByUserId(string user_id, string beginDate, string endDate)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            // Null or unparsable dates fall back to today 00:00:00 and today 23:59:59, so BETWEEN
            // covers all of today.
            db.comm.Parameters.Add("@beginDate", SqlDbType.DateTime).Value = toDate(beginDate, DateTime.Today);
            db.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = toDate(endDate, DateTime.Today.AddDays(1).AddSeconds(-1));
            // A SUM with no GROUP BY over zero matching rows still gives one row, holding NULLs.
            return db.getDataTable("SELECT SUM(chongzhi) AS chongzhi,SUM(tixian) AS tixian,SUM(bet) AS bet,SUM(caijin) AS caijin,SUM(acount) AS acount,SUM(return_point) AS return_point,SUM(return_point_tuandui) AS return_point_tuandui FROM [report] WHERE [user_id]=@user_id AND date_time BETWEEN @beginDate AND @endDate");
        }

        /// <summary>
        /// 团队报表：第一行是 user_id 本人（只含本人的金额），其后每个直属下级一行（含该下级的整个团队），
        /// 各行相加就是 user_id 的团队合计，放在 footer。query 不为空时只列用户名含 query 的行。
        /// </summary>
        public ReportPage loadUserReoports(string user_id, string query, DateTime startTime, DateTime endTime, int pageSize, int pageIndex)
        {
            // Out-of-range paging values are replaced, not rejected: pageSize 0 becomes 10 and
            // pageIndex 0 becomes 1.
            if (pageSize < 1)
            {
                pageSize = 10;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            // Every row is loaded and paged in memory, so the footer sums all rows and not only
            // the visible page.
            DataTable all = teamBuckets(user_id, query, startTime, endTime);
            ReportPage page = new ReportPage();
            page.rows = new List<ReportView>();
            page.total = all.Rows.Count;
            ReportView sum = new ReportView { user_id = "合计", user_type = "" };
            for (int i = 0; i < all.Rows.Count; i++)
            {
                // Team columns are read for every row. For the user's own row, teamBuckets already
                // set them equal to the personal amounts.
                ReportView row = toView(all.Rows[i], "_tuandui");
                sum.add(row);
                // Example: pageSize 10 and pageIndex 2 keep rows 10 to 19, while total stays the
                // unpaged count.
                if (i >= (pageIndex - 1) * pageSize && i < pageIndex * pageSize)
                {
                    page.rows.Add(row);
                }
            }
            page.footer = new List<ReportView> { sum };
            return page;
        }

        /// <summary>
        /// user_id 本人与直属下级（可按用户名过滤）的报表合计，一人一行，本人在前，下级按用户名排序。
        /// 列：user_id、user_type、has_children，各个人列，以及各团队列 xxx_tuandui——
        /// 本人一行的团队列只是本人的金额，下级一行的团队列是该下级整个团队的金额，所以团队列各行相加就是 user_id 的团队合计。
        /// </summary>
        internal static DataTable teamBuckets(string user_id, string query, DateTime startTime, DateTime endTime)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            // Wrapping the query in % lets an empty or null query match every user id.
            db.comm.Parameters.Add("@query", SqlDbType.NVarChar, 60).Value = "%" + (query ?? "") + "%";
            // children counts the direct children of each listed user and feeds has_children. The
            // LIKE also applies to user_id's own row, so a query that does not match it leaves
            // that row out.
            DataTable users = db.getDataTable("SELECT [user_id],user_type,user_up,(SELECT COUNT(id) FROM [user] AS c WHERE c.user_up=a.[user_id]) AS children FROM [user] AS a WHERE ([user_id]=@user_id OR user_up=@user_id) AND [user_id] LIKE @query ORDER BY [user_id]");

            // The same command is reused, with @user_id and @query still attached, for the second
            // query.
            db.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startTime;
            db.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endTime;
            // Builds SUM([bet]) AS [bet],SUM([bet_tuandui]) AS [bet_tuandui] and so on, and for
            // fenhong only the _tuandui sum.
            List<string> sums = new List<string>();
            foreach (string c in viewColumns)
            {
                if (c != "fenhong")
                {
                    sums.Add("SUM([" + c + "]) AS [" + c + "]");
                }
                sums.Add("SUM([" + c + "_tuandui]) AS [" + c + "_tuandui]");
            }
            // The amounts are not filtered by query. Rows for users outside the users table are
            // simply never matched below.
            DataTable amounts = db.getDataTable("SELECT [user_id]," + string.Join(",", sums.ToArray()) + " FROM [report] WHERE ([user_id]=@user_id OR [user_id] IN (SELECT [user_id] FROM [user] WHERE user_up=@user_id)) AND date_time BETWEEN @startDate AND @endDate GROUP BY [user_id]");

            DataTable result = new DataTable();
            result.Columns.Add("user_id", typeof(string));
            result.Columns.Add("user_type", typeof(string));
            result.Columns.Add("has_children", typeof(bool));
            foreach (string c in viewColumns)
            {
                result.Columns.Add(c, typeof(decimal));
                result.Columns.Add(c + "_tuandui", typeof(decimal));
            }
            DataRow self = null;
            foreach (DataRow u in users.Rows)
            {
                string id = u["user_id"].ToString();
                DataRow r = result.NewRow();
                r["user_id"] = id;
                r["user_type"] = u["user_type"].ToString();
                r["has_children"] = Convert.ToInt32(u["children"]) > 0;
                DataRow found = null;
                // A linear search per user. GROUP BY leaves at most one amounts row per user, and
                // case is ignored as elsewhere in this class.
                foreach (DataRow a in amounts.Rows)
                {
                    if (string.Equals(a["user_id"].ToString(), id, StringComparison.OrdinalIgnoreCase))
                    {
                        found = a;
                        break;
                    }
                }
                bool isSelf = string.Equals(id, user_id, StringComparison.OrdinalIgnoreCase);
                foreach (string c in viewColumns)
                {
                    // A user with no report rows in the range gets 0 in every column through
                    // amount.
                    decimal own = c == "fenhong" ? 0m : amount(found, c);
                    r[c] = own;
                    // 本人一行只算本人，下级一行算整个团队
                    r[c + "_tuandui"] = isSelf ? own : amount(found, c + "_tuandui");
                }
                // The self row is held back and inserted at position 0 after the loop, so it comes
                // first even though users is sorted by user_id.
                if (isSelf)
                {
                    self = r;
                }
                else
                {
                    result.Rows.Add(r);
                }
            }
            if (self != null)
            {
                result.Rows.InsertAt(self, 0);
            }
            return result;
        }

        /// <summary>
        /// A missing row or a NULL sum reads as 0.
        /// </summary>
        private static decimal amount(DataRow row, string column)
        {
            if (row == null || row[column] == DBNull.Value)
            {
                return 0m;
            }
            return Convert.ToDecimal(row[column]);
        }

        /// <summary>
        /// 报表行转成页面行，金额取 suffix 为 "" 的个人列或 "_tuandui" 的团队列
        /// </summary>
        internal static ReportView toView(DataRow r, string suffix)
        {
            // user_type is turned into display text by GetUserTypeString. fenhong always comes
            // from fenhong_tuandui whatever the suffix, because fenhong has no personal column.
            ReportView v = new ReportView();
            v.user_id = r["user_id"].ToString();
            v.user_type = SSCMobile.Controllers.CMobileUtil.GetUserTypeString(r["user_type"].ToString());
            v.has_children = (bool)r["has_children"];
            // These direct casts expect the table that teamBuckets builds, where every amount
            // column is typed decimal and filled in.
            v.bet = (decimal)r["bet" + suffix];
            v.chongzhi = (decimal)r["chongzhi" + suffix];
            v.tixian = (decimal)r["tixian" + suffix];
            v.caijin = (decimal)r["caijin" + suffix];
            v.acount = (decimal)r["acount" + suffix];
            v.return_point = (decimal)r["return_point" + suffix];
            v.return_point_other = (decimal)r["return_point_other" + suffix];
            v.fenhong = (decimal)r["fenhong_tuandui"];
            return v;
        }


        /// <summary>
        /// Parses text in the current culture. Null, empty or unparsable text returns otherwise.
        /// </summary>
        private static DateTime toDate(string value, DateTime otherwise)
        {
            DateTime d;
            return DateTime.TryParse(value, out d) ? d : otherwise;
        }
    }
}
