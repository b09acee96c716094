/*
 * Tests lottery schedules, draw records, trend pages, odds and the mark-six page through the
 * running site. Each test seeds rows directly with Db and then reads the pages or the JSON.
 * NewLottery and NewDraws create rows under random ids so that tests keep apart. Member builds a
 * logged-in Site by inserting a user with a fresh token and rebate level, then setting the token
 * cookie. Schedule and Bonus wrap the JSON endpoints that the issue and odds tests read.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SSCMobile.Tests
{
    /// <summary>
    /// Lotteries: schedules and issue numbers (J12), odds (J14), draw results (J19) and trends (J20).
    /// Each test makes its own lottery id; ids in lottery_type get is_open='否' so they stay out of the halls.
    /// </summary>
    public class LotteryTests
    {
        /// <summary>
        /// xUnit runs the tests of one class one after another, so only one test uses this shared
        /// Random at a time.
        /// </summary>
        static readonly Random Rnd = new Random();

        // a lottery of the given template with its own issues of today: (issueorder, start, end);
        // its id stays within the LOTTERYOFF switches (one a lottery id) that the lobby reads
        static int NewLottery(string template, params (string, DateTime, DateTime)[] issues)
        {
            int id;
            // Draws from 27 to 40 inclusive, because Next's upper bound is exclusive, and retries
            // until lottery_type has no row with that id. COUNT(*) is compared through ToString.
            // The loop keeps retrying while every id in the range is taken.
            do { id = Rnd.Next(27, 41); } while (Db.Scalar("SELECT COUNT(*) FROM lottery_type WHERE lottery_id=@id", "@id", id).ToString() != "0");
            // lottery_code and lottery_name are both "T" plus the id, so id 31 gives T31.
            Db.Execute("INSERT INTO lottery_type (lottery_id, lottery_code, lottery_name, template, SortId, is_open, IS_StopBet) VALUES (@id, @code, @code, @t, 99, '否', '否')",
                "@id", id, "@code", "T" + id, "@t", template);
            // Each tuple becomes one plan row. EndTimeHour keeps only the end's time of day on a
            // 24-hour clock, such as 14:05:00.
            foreach (var (order, start, end) in issues)
                Db.Execute("INSERT INTO lottery_plan (lottery_type, issueorder, startTime, EndTime, EndTimeHour) VALUES (@id, @o, @s, @e, @h)",
                    "@id", id, "@o", order, "@s", start, "@e", end, "@h", end.ToString("HH:mm:ss"));
            return id;
        }

        // draws of a lottery id that is not in lottery_type: n draws, one a minute, the newest first
        static int NewDraws(int n, DateTime newest)
        {
            int id = Rnd.Next(1000, 1000000);
            // Draw i is i minutes before newest, and its expect number is that draw's own date,
            // then "-", then 1000 - i. So i=0 gives -1000 and i=49 gives -951. Its open number is
            // the digits of (i % 10) followed by 12, joined by commas, so i=3 gives 3,1,2.
            for (int i = 0; i < n; i++)
                Db.Execute("INSERT INTO lottery_info (lottery_type, expect_number, open_number, fenxi, open_time, accountTimes, accountTime) VALUES (@id, @e, @n, '', @o, 1, @o)",
                    "@id", id, "@e", newest.AddMinutes(-i).ToString("yyyyMMdd") + "-" + (1000 - i), "@n", string.Join(",", (i % 10 + "12").ToCharArray()), "@o", newest.AddMinutes(-i));
            return id;
        }

        [Fact]
        public void DrawRecordsListWhatTheDrawServiceWrote()
        {
            DateTime today = DateTime.Today;
            int id = NewLottery("PK10", ("001", today, today.AddSeconds(1)), ("002", today.AddSeconds(1), today.AddSeconds(2)));
            DataTable draws = null;
            // Polls up to 60 times, 500 ms apart (about 30 s), until two rows exist for this id.
            // Both plan issues end within two seconds after midnight, so both are already due.
            for (int i = 0; i < 60 && (draws == null || draws.Rows.Count < 2); i++, Thread.Sleep(500))
                draws = Db.Query("SELECT expect_number, open_number FROM lottery_info WHERE lottery_type=@id ORDER BY expect_number", "@id", id);
            Assert.Equal(2, draws.Rows.Count);
            // The issue number is today's date joined to the plan's issueorder.
            Assert.Equal(today.ToString("yyyyMMdd") + "-001", draws.Rows[0]["expect_number"]);

            string page = new Site().GetText("home/Betting_PK10_Record?lotteryId=" + id);
            foreach (DataRow r in draws.Rows)
            {
                string open = (string)r["open_number"];
                // A PK10 draw must be a permutation of 01 to 10. The two-digit padding makes
                // string order match numeric order, so the sorted strings must equal 01, 02, ...
                // 10.
                Assert.Equal(Enumerable.Range(1, 10).Select(n => n.ToString("00")), open.Split(',').OrderBy(s => s));
                Assert.Contains("<td>" + r["expect_number"] + "</td>", page);
                Assert.Contains(">" + open + "</td>", page);
            }
        }

        [Fact]
        public void TrendPageShowsTheLastNDraws()
        {
            // Set an hour back so that all 60 draws lie in the past.
            DateTime newest = DateTime.Now.AddHours(-1);
            int id = NewDraws(60, newest);
            Site site = new Site();
            // GetAnalysis only redirects to the trend page, and it passes a pageSize of 50 through
            // unchanged.
            HttpResponseMessageAssert(site, "home/GetAnalysis?lottery_type=" + id + "&pageSize=50", "/home/Analysis_SSC?lotteryId=" + id + "&pageSize=50");
            string page = site.GetText("home/Analysis_SSC?lotteryId=" + id + "&pageSize=50");
            var rows = Regex.Matches(page, "<tr class=\"draw\"><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // Of the 60 draws, the page must show 50, newest first, running from -1000 down to
            // -951.
            Assert.Equal(50, rows.Count);
            Assert.Equal(newest.ToString("yyyyMMdd") + "-1000", rows[0]);
            Assert.Equal(newest.AddMinutes(-49).ToString("yyyyMMdd") + "-951", rows[49]);
        }

        [Fact]
        public void TrendLengthOtherThan30Or50Or100FallsBackTo30()
        {
            // A pageSize of 7 becomes 30 in the redirect, while the lottery id passes through
            // unchanged.
            HttpResponseMessageAssert(new Site(), "home/GetAnalysis?lottery_type=1&pageSize=7", "/home/Analysis_SSC?lotteryId=1&pageSize=30");
        }

        [Fact]
        public void DrawRecordsOfADayListOnlyThatDay()
        {
            // The newest draw is at 00:01 three days ago, the next at 00:00 that day and the third
            // at 23:59 the day before. The third draw's expect number carries the earlier date,
            // ending -998, and it must not be listed for the requested date.
            DateTime newest = DateTime.Today.AddDays(-3).AddMinutes(1);
            int id = NewDraws(3, newest);
            string page = new Site().GetText("home/Betting_3D_Record?lotteryId=" + id + "&opentime=" + newest.ToString("yyyy-MM-dd"));
            Assert.Contains("<td>" + newest.ToString("yyyyMMdd") + "-1000</td>", page);
            Assert.Contains("<td>" + newest.ToString("yyyyMMdd") + "-999</td>", page);
            Assert.DoesNotContain("-998</td>", page);
        }

        /// <summary>
        /// The request must answer 302 Found. Location is compared through OriginalString, so the
        /// path is checked exactly as the site sent it.
        /// </summary>
        static void HttpResponseMessageAssert(Site site, string path, string location)
        {
            var r = site.Get(path);
            Assert.Equal(HttpStatusCode.Found, r.StatusCode);
            Assert.Equal(location, r.Headers.Location.OriginalString);
        }

        static JObject Schedule(int id)
        {
            // Posts the id as a form field and parses the JSON answer. The tests read
            // issue_number, differ and lottery_get_time from it.
            return JObject.Parse(new Site().PostText("Mobile/GetScheduleAndIssueNumber", new System.Collections.Generic.Dictionary<string, string> { { "id", id.ToString() } }));
        }

        [Fact]
        public void CurrentIssueAndSecondsLeftFollowThePlanRow()
        {
            DateTime now = DateTime.Now;
            // Issue 007 runs from one minute ago to two minutes ahead, so it is the current issue
            // and about 120 seconds remain.
            int id = NewLottery("SSC", ("006", now.AddMinutes(-5), now.AddMinutes(-1)), ("007", now.AddMinutes(-1), now.AddMinutes(2)), ("008", now.AddMinutes(2), now.AddMinutes(5)));
            JObject s = Schedule(id);
            Assert.Equal(now.ToString("yyyyMMdd") + "-007", (string)s["issue_number"]);
            // The range allows for the seconds spent seeding the rows and making the request.
            Assert.InRange((double)s["differ"], 110, 121);
        }

        [Fact]
        public void AfterTheLastIssueOfTheDayTheIssueIsTomorrowsFirst()
        {
            DateTime today = DateTime.Today;
            // Both issues end within two seconds after midnight, so for the rest of the day the
            // plan is over and the answer rolls to the next day's 001.
            int id = NewLottery("SSC", ("001", today, today.AddSeconds(1)), ("002", today.AddSeconds(1), today.AddSeconds(2)));
            Assert.Equal(today.AddDays(1).ToString("yyyyMMdd") + "-001", (string)Schedule(id)["issue_number"]);
        }

        [Fact]
        public void BettingPagesShowTheCurrentIssueAndTheMembersBonus()
        {
            Site member = Member(0.03);
            string desktop = member.GetText("home/Betting/10");
            // 福彩3D closes at 20:30: the page and the schedule answer both give it on a 24-hour clock
            JObject s = Schedule(10);
            // Both the desktop page and the mobile page must hold this exact line, built from the
            // schedule answer, so the pages and the API agree on issue and cutoff.
            string line = "<p>当前期 " + s["issue_number"] + " 截止 " + s["lottery_get_time"] + "</p>";
            Assert.EndsWith("20:30:00", (string)s["lottery_get_time"]);
            Assert.Contains(line, desktop);
            Assert.Contains(line, member.GetText("Mobile/Lottery/10"));
            // 后二直选 (bet 17): begin_bonus 170, bonus_distance 2, as a unit payment price (halved): (170 + 2*6) / 2
            Assert.Contains("<td>后二直选</td><td>21,22</td><td>0,1,2,3,4,5,6,7,8,9</td><td>91.0", desktop);
        }

        [Fact]
        public void MarkSixRecordsGradeTheSevenBallSumBigFrom175()
        {
            // Writes the draws straight into lottery_info under a random id. The record page
            // grades each draw from its numbers.
            int id = Rnd.Next(1000, 1000000);
            // 20+21+22+23+24+25 = 135, and adding 39 or 40 gives sums of 174 and 175. These sit on
            // either side of the big threshold, and one is even and the other odd.
            foreach (var (issue, open) in new[] { ("1", "20,21,22,23,24,25,39"), ("2", "20,21,22,23,24,25,40") })
                Db.Execute("INSERT INTO lottery_info (lottery_type, expect_number, open_number, fenxi, open_time, accountTimes, accountTime) VALUES (@id, @e, @n, '', @o, 1, @o)",
                    "@id", id, "@e", issue, "@n", open, "@o", DateTime.Now);
            string page = new Site().GetText("home/Betting_HK6_Record?lotteryId=" + id);
            Assert.Contains("<td>174</td><td>总和双</td><td>小</td>", page);
            Assert.Contains("<td>175</td><td>总和单</td><td>大</td>", page);
        }

        [Fact]
        public void QuickThreeRecordsGradeTheDiceSumBigFrom11()
        {
            int id = Rnd.Next(1000, 1000000);
            // The dice sums are 6, 10, 11 and 15. 10 is the highest sum graded small and 11 the
            // lowest graded big, with the even sums expected to carry the same label as each other
            // and the odd sums another.
            foreach (var (issue, open) in new[] { ("1", "1,2,3"), ("2", "2,4,4"), ("3", "5,3,3"), ("4", "4,5,6") })
                Db.Execute("INSERT INTO lottery_info (lottery_type, expect_number, open_number, fenxi, open_time, accountTimes, accountTime) VALUES (@id, @e, @n, '', @o, 1, @o)",
                    "@id", id, "@e", issue, "@n", open, "@o", DateTime.Now);
            string page = new Site().GetText("home/Betting_K3_Record?lotteryId=" + id);
            Assert.Contains("<td>6</td><td>小双</td>", page);
            Assert.Contains("<td>10</td><td>小双</td>", page);
            Assert.Contains("<td>11</td><td>大单</td>", page);
            Assert.Contains("<td>15</td><td>大单</td>", page);
        }

        [Fact]
        public void MarkSixPageShowsZodiacAndColourOfEachNumber()
        {
            // Issue numbers run from 9100000 to 9999998 for lottery 12. The row is deleted in
            // finally whether or not the asserts pass.
            string issue = "9" + Rnd.Next(100000, 999999);
            Db.Execute("INSERT INTO lottery_info (lottery_type, expect_number, open_number, fenxi, open_time, accountTimes, accountTime) VALUES (12, @e, '01,02,03,04,05,06,07', '', @o, 1, @o)", "@e", issue, "@o", DateTime.Now);
            try
            {
                var cal = new ChineseLunisolarCalendar();
                string[] zodiacs = { "鼠", "牛", "虎", "兔", "龙", "蛇", "马", "羊", "猴", "鸡", "狗", "猪" };
                // GetTerrestrialBranch returns 1 to 12, so subtracting 1 gives a zero-based index
                // into zodiacs. The year is the lunisolar one, so early in the Gregorian year it
                // can still be the previous animal.
                int year = cal.GetTerrestrialBranch(cal.GetSexagenaryYear(DateTime.Now)) - 1;
                string page = new Site().GetText("History/lhc");
                Assert.Contains(issue, page);
                // 01 is the year's animal and red; 03 the animal three years before and blue; 05 green
                Assert.Contains("<div class=\"red_class\" ><i>01</i><em>" + zodiacs[year] + "</em></div>", page);
                // (year + 10) % 12 steps back two places through the twelve without going
                // negative, so year 1 gives index 11.
                Assert.Contains("<div class=\"blue_class\" ><i>03</i><em>" + zodiacs[(year + 10) % 12] + "</em></div>", page);
                Assert.Contains("<div class=\"green_class\" ><i>05</i>", page);
            }
            finally
            {
                Db.Execute("DELETE FROM lottery_info WHERE lottery_type=12 AND expect_number=@e", "@e", issue);
            }
        }

        // a member on pan A whose rebate level is the given value
        static Site Member(double levelValue)
        {
            // Each call makes a fresh user id and token, so each Member is a separate user.
            string userId = "lot" + Rnd.Next(1000000, 9999999), token = Guid.NewGuid().ToString();
            int level = Rnd.Next(1000, 1000000);
            // The level row is inserted before the user row that refers to it.
            Db.Execute("INSERT INTO user_level (level_id, level_value) VALUES (@l, @v)", "@l", level, "@v", levelValue);
            Db.Execute("INSERT INTO [user] (user_id, user_type, user_level, token, lottery_pan) VALUES (@u, 3, @l, @t, 'A')", "@u", userId, "@l", level, "@t", token);
            Site site = new Site();
            // The cookie carries the token stored on the user row, which ties this Site's requests
            // to that member.
            site.Cookies.Add(Site.Root, new Cookie("token", token));
            return site;
        }

        static double Bonus(Site member, string betId)
        {
            // Lists the odds for type 1 and takes bet_reward from the entry whose id matches.
            // First throws if no entry has that id.
            return JArray.Parse(member.GetText("Mobile/GetLotteryRate?typeId=1")).First(b => (string)b["id"] == betId).Value<double>("bet_reward");
        }

        /// <summary>
        /// 182 = 170 + 2 × 6. A rebate of 0.03 is six steps of 0.005, each adding one
        /// bonus_distance to begin_bonus.
        /// </summary>
        [Fact]
        public void OddsOfAPlayFollowTheMembersRebateLevel()
        {
            // 后二直选 (bet 17): begin_bonus 170, bonus_distance 2
            Assert.Equal(182, Bonus(Member(0.03), "17"));
        }

        /// <summary>
        /// 190 - 12 + 6 = 184: six distance steps come off bet_peilv, and the rebate is added back
        /// as percentage points.
        /// </summary>
        [Fact]
        public void OddsTableShowsEachPlaysOddsForTheMembersLevel()
        {
            // 后二直选 (bet 17): bet_peilv 190, distance 2: 190 - 2*6 + 2*0.03*100
            Assert.Contains("<td>时时彩</td><td>17</td><td>后二直选</td><td class=\"peilv\">184</td>", Member(0.03).GetText("user/LotteryPeilv"));
        }

        /// <summary>
        /// 0.035 and 0.03 are one 0.005 step apart, so the bonuses differ by one distance of 0.2.
        /// The comparison uses six decimal places to absorb floating-point error.
        /// </summary>
        [Fact]
        public void EachStepOf0005InRebateAddsOneBonusDistance()
        {
            // 定位胆 (bet 22): bonus_distance 0.2
            Assert.Equal(0.2, Bonus(Member(0.035), "22") - Bonus(Member(0.03), "22"), 6);
        }
    }
}
