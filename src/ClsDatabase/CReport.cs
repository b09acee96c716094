/*
 * Builds a report for a user and the direct subordinates from the rows of CDBReport.teamBuckets.
 * The rows are then counted, cut into one page in memory, or summed into a single row. Each public
 * method runs the whole query again, so count, page and sum each read the database separately.
 * Date texts that do not parse fall back to today 0:00 for the start and tomorrow 0:00 for the
 * end.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 盈亏/统计报表：一个用户本人与其直属下级在日期范围内的报表合计（见 CDBReport.teamBuckets）。
    /// 日期是能解析的日期文本（如 yyyy-MM-dd），报表行的 date_time 是当天 0 点。
    /// </summary>
    public class CReport
    {
        /// <summary>
        /// 行数：本人加直属下级的人数
        /// </summary>
        public int getUserReportCount(string user_id, string startDate, string endDate)
        {
            return rows(user_id, startDate, endDate).Rows.Count;
        }

        /// <summary>
        /// 一页：user_id、user_type（1/2/3）、个人列（bet、chongzhi、tixian、caijin、acount、return_point……）
        /// 与团队列 xxx_tuandui（本人一行只是本人，下级一行是该下级的整个团队）
        /// </summary>
        public DataTable getUserReport(int pageIndex, int pageSize, string user_id, string startDate, string endDate)
        {
            // A page size below 1 becomes 15 and a page index below 1 becomes 1, so bad input
            // still yields the first page.
            if (pageSize < 1)
            {
                pageSize = 15;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            DataTable all = rows(user_id, startDate, endDate);
            DataTable page = all.Clone();
            // Copies rows from (pageIndex-1)×pageSize up to, but not including,
            // pageIndex×pageSize. For example, page 2 of size 15 copies rows 15 to 29. A page past
            // the end gives an empty table with the same columns.
            for (int i = (pageIndex - 1) * pageSize; i < all.Rows.Count && i < pageIndex * pageSize; i++)
            {
                page.ImportRow(all.Rows[i]);
            }
            return page;
        }

        /// <summary>
        /// 所有行的合计，一行，列同 getUserReport（团队列的合计就是 user_id 的团队合计）
        /// </summary>
        public DataTable getUserReportSum(string user_id, string startDate, string endDate)
        {
            DataTable all = rows(user_id, startDate, endDate);
            DataTable sum = all.Clone();
            DataRow total = sum.NewRow();
            total["user_id"] = "";
            total["user_type"] = "";
            total["has_children"] = false;
            // Only the columns listed in CDBReport.viewColumns are summed. The casts require that
            // column and its _tuandui twin to hold a decimal, not DBNull, in every row.
            foreach (string c in CDBReport.viewColumns)
            {
                decimal own = 0m, team = 0m;
                foreach (DataRow r in all.Rows)
                {
                    own += (decimal)r[c];
                    team += (decimal)r[c + "_tuandui"];
                }
                total[c] = own;
                total[c + "_tuandui"] = team;
            }
            sum.Rows.Add(total);
            return sum;
        }

        private static DataTable rows(string user_id, string startDate, string endDate)
        {
            DateTime start, end;
            if (!DateTime.TryParse(startDate, out start))
            {
                start = DateTime.Today;
            }
            if (!DateTime.TryParse(endDate, out end))
            {
                end = DateTime.Today.AddDays(1);
            }
            return CDBReport.teamBuckets(user_id, "", start, end);
        }
    }
}
