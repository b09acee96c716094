/*
 * Turns a lottery's stored daily draw plan into concrete draw times for one day and picks the draw
 * now on sale. The constructor fixes "now", decides the issue-number style from the cached lottery
 * type, and loads and links the day's draws once. getCurrentLotterySchedule then scans that list
 * and caches its answer, and the number getters format the chosen draw's issue number. An instance
 * never reloads, so it keeps answering for the moment it was built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BraveNo.Entity;
using ClsDatabase;
using paul.Services.db;
using paul.system;

namespace paul.Plan
{
    /// <summary>
    /// 一个彩种的奖期：lottery_plan 中每一期的开始/停止时刻放到今天，得到今天的各期（LotterySchedules）。
    /// 当前期是今天第一个还没停止投注的期；今天最后一期停止之后，当前期是明天的第一期（期号换成明天的日期）。
    /// 期号为 "yyyyMMdd-期序"（期序即 issueorder，如 20240501-023）；
    /// 香港六合彩（六合彩模板中代码不是 5FHK6 的彩种）的 issueorder 本身就是完整期号（如 2024123），
    /// 它之后的一期为期号加一，跨年时为新年的 001 期。
    /// 时间以数据库服务器时间为准（CDBServer.GetServerCurrentTime）。
    /// </summary>
    public class LotteryPlan
    {
        private readonly int lotteryId;
        private readonly bool fullIssueNumber;
        private readonly DateTime now;
        /// <summary>
        /// Filled on the first getCurrentLotterySchedule call and returned unchanged afterwards.
        /// </summary>
        private LotterySchedule current;

        /// <summary>
        /// 今天的各期，按开始时间排序，NextLotterySchedule/PreviousLotterySchedule 相连
        /// （最后一期的下一期是明天的第一期）
        /// </summary>
        public List<LotterySchedule> LotterySchedules { get; private set; }

        public LotteryPlan(int lotteryId)
            : this(lotteryId, CDBServer.GetServerCurrentTime())
        {
        }

        /// <summary>
        /// 以指定时间为“现在”
        /// </summary>
        public LotteryPlan(int lotteryId, DateTime now)
        {
            this.lotteryId = lotteryId;
            this.now = now;
            Lottery_Type_Model type = Lottery_type_Cache.getById(lotteryId);
            fullIssueNumber = type != null && "HK6".Equals(type.template, StringComparison.OrdinalIgnoreCase)
                && !"5FHK6".Equals(type.lottery_code, StringComparison.OrdinalIgnoreCase);
            // Only the date part of now is used, so draw times are placed on now's calendar day
            // even late at night.
            LotterySchedules = loadSchedules(now.Date);
        }

        /// <summary>
        /// 当前销售的一期（没有奖期计划时 isEmptySchedule 为 true，各时间为当前时间）
        /// </summary>
        public LotterySchedule getCurrentLotterySchedule()
        {
            if (current != null)
            {
                return current;
            }
            // With no usable plan rows a placeholder draw is cached, and getNextExpect_number
            // turns it into an empty number.
            if (LotterySchedules.Count == 0)
            {
                current = new LotterySchedule
                {
                    LotteryID = lotteryId,
                    IssueOrder = "",
                    StartTime = now,
                    EndTime = now,
                    AnnounceTime = now,
                    Expect_number = "",
                    isEmptySchedule = true
                };
                return current;
            }
            foreach (LotterySchedule s in LotterySchedules)
            {
                // The list is sorted by start time, so the first draw whose stop time is still
                // ahead is taken; a draw that has not started yet also qualifies.
                if (s.EndTime > now)
                {
                    current = s;
                    break;
                }
            }
            if (current == null)
            {
                // 今天的最后一期已停止：当前期为明天的第一期
                current = LotterySchedules[LotterySchedules.Count - 1].NextLotterySchedule;
            }
            // The number is written onto the schedule object itself, so the same object reached
            // through the linked list carries it too.
            current.Expect_number = getNextExpect_number(current);
            return current;
        }

        /// <summary>
        /// 当前销售的一期的期号
        /// </summary>
        public string getNextExpectNumber()
        {
            return getCurrentLotterySchedule().Expect_number;
        }

        /// <summary>
        /// 某一期的期号
        /// </summary>
        public string getNextExpect_number(LotterySchedule schedule)
        {
            if (schedule == null || schedule.isEmptySchedule)
            {
                return "";
            }
            if (fullIssueNumber)
            {
                return schedule.IssueOrder;
            }
            // IssueOrder "023" becomes the start day's yyyyMMdd, then "-023"; the date comes from
            // StartTime, so a draw running past midnight keeps its start day.
            return schedule.StartTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "-" + schedule.IssueOrder;
        }

        private List<LotterySchedule> loadSchedules(DateTime day)
        {
            List<LotterySchedule> list = new List<LotterySchedule>();
            // All plan rows of the lottery are read on every construction; only their time of day
            // matters below.
            DataTable dt = new CDBLottery_plan().GetByLottery_type(lotteryId);
            foreach (DataRow row in dt.Rows)
            {
                if (row["startTime"] == DBNull.Value || row["EndTime"] == DBNull.Value)
                {
                    continue;
                }
                TimeSpan start = Convert.ToDateTime(row["startTime"]).TimeOfDay;
                TimeSpan end = Convert.ToDateTime(row["EndTime"]).TimeOfDay;
                LotterySchedule s = new LotterySchedule();
                s.Id = Convert.ToInt32(row["id"]);
                s.LotteryID = lotteryId;
                s.IssueOrder = Convert.ToString(row["issueorder"]).Trim();
                // Example: start 23:58 and end 00:02 put EndTime at 00:02 of the next day; equal
                // times also count as crossing midnight.
                s.StartTime = day.Add(start);
                // 停止时刻不晚于开始时刻的一期跨过午夜
                s.EndTime = day.Add(end).AddDays(end <= start ? 1 : 0);
                s.AnnounceTime = s.EndTime;
                list.Add(s);
            }
            // Sorting by start time lets getCurrentLotterySchedule take the first match and makes
            // list[0] the earliest draw of the day.
            list.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            for (int i = 0; i < list.Count; i++)
            {
                list[i].PreviousLotterySchedule = i > 0 ? list[i - 1] : null;
                list[i].NextLotterySchedule = i < list.Count - 1 ? list[i + 1] : null;
            }
            if (list.Count > 0)
            {
                // 最后一期之后是明天的第一期
                LotterySchedule last = list[list.Count - 1];
                // Tomorrow's first draw is built from today's earliest one and is reachable only
                // through last.NextLotterySchedule; it is not added to the list.
                LotterySchedule tomorrow = list[0].AddDays(1);
                // Ordinary lotteries keep IssueOrder as is, since their date prefix comes from the
                // shifted StartTime.
                if (fullIssueNumber)
                {
                    tomorrow.IssueOrder = nextFullIssueNumber(last.IssueOrder, tomorrow.StartTime);
                }
                tomorrow.PreviousLotterySchedule = last;
                last.NextLotterySchedule = tomorrow;
            }
            return list;
        }

        /// <summary>
        /// 完整期号（年份 + 三位序号）的下一期：同一年加一，跨年为新年的 001 期
        /// </summary>
        private static string nextFullIssueNumber(string issue, DateTime day)
        {
            long n;
            // Anything shorter than five characters or not a whole number is returned unchanged.
            if (issue == null || issue.Length < 5 || !long.TryParse(issue, out n))
            {
                return issue;
            }
            string year = day.Year.ToString(CultureInfo.InvariantCulture);
            if (!issue.StartsWith(year, StringComparison.Ordinal))
            {
                return year + "001";
            }
            // Example: "2023150" with a day in 2023 gives "2023151"; with a day in 2024 it gives
            // "2024001".
            return (n + 1).ToString(CultureInfo.InvariantCulture);
        }
    }
}
