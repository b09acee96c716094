/*
 * Each test logs in a new member through Site.Member, places bets, chases or cancellations by
 * posting forms to the site's mobile and desktop endpoints, and then checks the response text and
 * the rows the site wrote. The checks read the month's bet table, lottery_chase,
 * lottery_chase_task and the [user] row through SQL run with Db. Tests share state through the
 * database: EnsureOpenIssue adds lottery_plan rows that stay afterwards, and the LOTTERYOFF test
 * changes a system_config value and restores it in finally. Within a test the order matters: a bet
 * must come before the reads that expect its row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SSCMobile.Tests
{
    /// <summary>
    /// Betting: placing bets (J15), chasing (J16), cancelling (J17) and bet records (J18), as a funded member.
    /// Bets freeze money ([user].bet_money); the balance user_money stays until the operator settles.
    /// </summary>
    public class BettingTests
    {
        /// <summary>
        /// The table name is the fixed prefix plus the current year and month as six digits. It is
        /// computed once when the class is first used, so every test reads the same table.
        /// </summary>
        static readonly string BetTable = "lottery_bet_" + DateTime.Now.ToString("yyyyMM");

        /// <summary>
        /// kv alternates key and value. An odd trailing key is dropped and a repeated key keeps its
        /// last value, so Form("a", "1", "a", "2", "b") gives just a=2.
        /// </summary>
        static Dictionary<string, string> Form(params string[] kv)
        {
            var d = new Dictionary<string, string>();
            for (int i = 0; i + 1 < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
            return d;
        }

        // lottery 1 (重庆时时彩): 后二直选 (bet 17), one bet of unitPrice per number pair
        static JObject MobileBet(Site site, string selNums = "12,34", string count = "4", string unit = "2")
        {
            // With the defaults, "12,34" picks 1 and 2 for one place and 3 and 4 for the other,
            // which makes 2×2 = 4 pairs. At a unit of 2 that is 8, the bet_money and frozen amount
            // the first test expects.
            return JObject.Parse(site.PostText("Mobile/Betting", Form("lotteryId", "1", "price", unit,
                "bettingList", "[{\"playModel\":\"after_2_direct\",\"totalBetting\":\"" + count + "\",\"unitPrice\":\"" + unit + "\",\"selNums\":\"" + selNums + "\"}]")));
        }

        static DataTable Bets(string user)
        {
            // Ordering by id makes Rows[0] the first order placed and Rows[1] the next, which the
            // instant-lottery test relies on.
            return Db.Query("SELECT * FROM " + BetTable + " WHERE user_id=@u ORDER BY id", "@u", user);
        }

        static decimal Frozen(string user)
        {
            // bet_money on the [user] row is the frozen sum the tests check after each bet,
            // cancellation, chase close or reopen.
            return Convert.ToDecimal(Db.Scalar("SELECT bet_money FROM [user] WHERE user_id=@u", "@u", user));
        }

        // a lottery whose plan has no issue open for the next minute (e.g. at night) gets one
        static void EnsureOpenIssue(int lotteryId)
        {
            DateTime now = DateTime.Now;
            // An issue counts only if it started more than 2 seconds ago and ends more than a
            // minute from now. An issue ending 50 seconds from now therefore does not count, and a
            // new one running from a minute ago to ten minutes ahead is added.
            if (Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM lottery_plan WHERE lottery_type=@t AND startTime<@s AND EndTime>@e",
                "@t", lotteryId, "@s", now.AddSeconds(-2), "@e", now.AddMinutes(1))) == 0)
                Db.Execute("INSERT INTO lottery_plan (lottery_type, issueorder, startTime, EndTime, EndTimeHour) VALUES (@t, @o, @s, @e, @h)",
                    "@t", lotteryId, "@o", "9" + new Random().Next(10, 99), "@s", now.AddMinutes(-1), "@e", now.AddMinutes(10), "@h", now.AddMinutes(10).ToString("HH:mm:ss"));
        }

        [Fact]
        public void ABetOnTheOpenIssueMakesAnOrderAndFreezesItsMoney()
        {
            // The member starts with 100 in user_money, as the last assertion of this test
            // confirms.
            Site site = Site.Member(out string user, 100);
            JObject r = MobileBet(site);
            Assert.Equal(1, (int)r["status"]);
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal(8m, Convert.ToDecimal(bet["bet_money"]));
            // 否 marks an open order. In the other tests, cancelled, closed and settled orders
            // carry 是.
            Assert.Equal("否", bet["status"]);
            Assert.Equal("后二直选", bet["bet_content"]);
            // The issue is read after the bet, so this assumes the current issue does not roll
            // over between the two requests.
            string issue = (string)JObject.Parse(site.PostText("Mobile/GetScheduleAndIssueNumber", Form("id", "1")))["issue_number"];
            Assert.Equal(issue, bet["expect_number"]);
            // bet_record: lottery|bet|bonus-rebate|unit|total|numbers
            Assert.StartsWith("1|17|", (string)bet["bet_record"]);
            // The tail holds unit 2, total 8 and the numbers, with the digits of one place joined
            // by spaces and the places by commas ("12,34" becomes "1 2,3 4"). The bonus-rebate
            // field in the middle is not checked.
            Assert.EndsWith("|2|8|1 2,3 4", (string)bet["bet_record"]);
            Assert.Equal(8m, Frozen(user));
            // The balance is untouched: the 8 is only frozen until settlement.
            Assert.Equal(100m, Convert.ToDecimal(Db.Scalar("SELECT user_money FROM [user] WHERE user_id=@u", "@u", user)));
        }

        [Fact]
        public void ABetOfMoreThanTheAvailableBalanceIsRefused()
        {
            // A balance of 5 is below the default bet of 8, so no order row is written and nothing
            // is frozen.
            Site site = Site.Member(out string user, 5);
            JObject r = MobileBet(site);
            Assert.NotEqual(1, (int)r["status"]);
            Assert.Contains("余额不足", (string)r["message"]);
            Assert.Equal(0, Bets(user).Rows.Count);
            Assert.Equal(0m, Frozen(user));
        }

        [Fact]
        public void ASecondBetWithin3SecondsIsRefused()
        {
            Site site = Site.Member(out string user, 100);
            // Two bets back to back: the second comes within the speed limit, so the table keeps
            // only the first order.
            Assert.Equal(1, (int)MobileBet(site)["status"]);
            JObject r = MobileBet(site);
            Assert.Contains("下注速度太快", (string)r["message"]);
            Assert.Equal(1, Bets(user).Rows.Count);
        }

        [Fact]
        public void AChaseOver3IssuesMakesATaskAnd3OrdersAndClosingOneGivesItsMoneyBack()
        {
            Site site = Site.Member(out string user, 100);
            string issue = (string)JObject.Parse(site.PostText("Mobile/GetScheduleAndIssueNumber", Form("id", "1")))["issue_number"];
            // An issue number is a day part and a three-digit sequence around '-'. For a current
            // sequence of 041, the chase covers 042, 043 and 044 at multiples 1, 2 and 3.
            string day = issue.Split('-')[0];
            int n = int.Parse(issue.Split('-')[1]);
            string trace = "[" + string.Join(",", new[] { 1, 2, 3 }.Select(i => "{\"issueNumber\":\"" + day + "-" + (n + i).ToString("000") + "\",\"times\":" + i + "}")) + "]";
            // One bet at price 2 with multiples 1, 2 and 3 costs 2 + 4 + 6 = 12, which matches
            // traceTotalMoney and the FreezePoint the response must show.
            string r = site.PostText("home/Betting/1", Form("price", "2", "isTraceModel", "1", "traceTotalMoney", "12", "isCheckStopWhenBonus", "1", "traceList", trace,
                "bettingList", "[{\"ruleId\":\"21\",\"totalBetting\":\"1\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"1,2\"}]"));
            Assert.Contains("\"FreezePoint\":12", r);
            DataTable task = Db.Query("SELECT * FROM lottery_chase_task WHERE user_id=@u", "@u", user);
            Assert.Equal(1, task.Rows.Count);
            Assert.Equal("1", task.Rows[0]["is_continue"]);
            DataTable chase = Db.Query("SELECT * FROM lottery_chase WHERE user_id=@u ORDER BY expect_number", "@u", user);
            Assert.Equal(3, chase.Rows.Count);
            // Each chase row holds its own issue's money (multiple × 2), in issue order.
            Assert.Equal(new[] { 2m, 4m, 6m }, chase.Rows.Cast<DataRow>().Select(c => Convert.ToDecimal(c["bet_money"])));
            // Every chased issue also gets its own order in the month's bet table.
            Assert.Equal(3, Bets(user).Rows.Count);

            string last = (string)chase.Rows[2]["order_id"];
            Assert.Contains("\"webCode\":\"ok\"", site.PostText("Chase/closeChase", Form("orderId", last)));
            // Closing the third issue releases its 6, so 12 − 6 = 6 stays frozen.
            Assert.Equal(6m, Frozen(user));
            Assert.Equal("关", Db.Scalar("SELECT status FROM lottery_chase WHERE order_id=@o", "@o", last));
            // The closed issue's order gets 是, the same mark a cancelled order gets.
            Assert.Equal("是", Db.Scalar("SELECT status FROM " + BetTable + " WHERE order_id=@o", "@o", last));
            JObject detail = JObject.Parse(site.GetText("Chase/searchChaseDetail?taskId=" + task.Rows[0]["task_id"]));
            // The detail rows follow issue order, so index 2 is the issue just closed.
            Assert.Equal("已关闭", (string)detail["rows"][2]["status"]);
            // reopening it freezes its money again
            Assert.Contains("\"webCode\":\"ok\"", site.PostText("Chase/openChase", Form("orderId", last)));
            // Reopening freezes the 6 again, which brings the total back to 12.
            Assert.Equal(12m, Frozen(user));
        }

        [Fact]
        public void AChaseWhoseLaterIssueFailsKeepsATaskForTheIssuesSaved()
        {
            // With a balance of 10, issues one and two (2 + 4 = 6) fit, but adding the third's 6
            // would make 12.
            Site site = Site.Member(out string user, 10);
            string issue = (string)JObject.Parse(site.PostText("Mobile/GetScheduleAndIssueNumber", Form("id", "1")))["issue_number"];
            string day = issue.Split('-')[0];
            int n = int.Parse(issue.Split('-')[1]);
            string trace = "[" + string.Join(",", new[] { 1, 2, 3 }.Select(i => "{\"issueNumber\":\"" + day + "-" + (n + i).ToString("000") + "\",\"times\":" + i + "}")) + "]";
            // 2 + 4 + 6 is more than the balance of 10: the third issue fails (the form's traceTotalMoney is 0)
            string r = site.PostText("home/Betting/1", Form("price", "2", "isTraceModel", "1", "traceTotalMoney", "0", "isCheckStopWhenBonus", "1", "traceList", trace,
                "bettingList", "[{\"ruleId\":\"21\",\"totalBetting\":\"1\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"1,2\"}]"));
            Assert.Contains("余额不足", r);
            Assert.Equal(2, Bets(user).Rows.Count);
            DataTable task = Db.Query("SELECT * FROM lottery_chase_task WHERE user_id=@u", "@u", user);
            Assert.Equal(1, task.Rows.Count);
            // The task keeps only the two saved issues: 2 orders, a total of 6, and a stop number
            // of the second issue (sequence n + 2).
            Assert.Equal(2, Convert.ToInt32(task.Rows[0]["lottery_num"]));
            Assert.Equal(6m, Convert.ToDecimal(task.Rows[0]["lottery_total"]));
            Assert.Equal(day + "-" + (n + 2).ToString("000"), task.Rows[0]["lottery_stop_number"]);
            Assert.Equal(6m, Frozen(user));
        }

        [Fact]
        public void AnotherMembersChaseCanBeNeitherReadNorClosedNorReopened()
        {
            // Two separate members. The discard keeps the second member's id unused, since only
            // the owner's rows are read.
            Site owner = Site.Member(out string user, 100), other = Site.Member(out string _, 100);
            string issue = (string)JObject.Parse(owner.PostText("Mobile/GetScheduleAndIssueNumber", Form("id", "1")))["issue_number"];
            // All three issues use multiple 1, so each costs 2 and the chase freezes 6.
            string trace = "[" + string.Join(",", new[] { 1, 2, 3 }.Select(i => "{\"issueNumber\":\"" + issue.Split('-')[0] + "-" + (int.Parse(issue.Split('-')[1]) + i).ToString("000") + "\",\"times\":1}")) + "]";
            owner.PostText("home/Betting/1", Form("price", "2", "isTraceModel", "1", "traceTotalMoney", "6", "isCheckStopWhenBonus", "0", "traceList", trace,
                "bettingList", "[{\"ruleId\":\"21\",\"totalBetting\":\"1\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"1,2\"}]"));
            DataTable chase = Db.Query("SELECT * FROM lottery_chase WHERE user_id=@u ORDER BY expect_number", "@u", user);
            string last = (string)chase.Rows[2]["order_id"];

            // The other member's detail view for the owner's task must not reveal the owner's
            // order id.
            Assert.DoesNotContain(last, other.GetText("Chase/searchChaseDetail?taskId=" + chase.Rows[0]["task_id"]));
            Assert.Contains("\"webCode\":\"error\"", other.PostText("Chase/closeChase", Form("orderId", last)));
            // The failed close leaves the chase open (否) and the owner's 6 still frozen.
            Assert.Equal("否", Db.Scalar("SELECT status FROM lottery_chase WHERE order_id=@o", "@o", last));
            Assert.Equal(6m, Frozen(user));
            Assert.Contains("\"webCode\":\"ok\"", owner.PostText("Chase/closeChase", Form("orderId", last)));
            Assert.Contains("\"webCode\":\"error\"", other.PostText("Chase/openChase", Form("orderId", last)));
            Assert.Equal("关", Db.Scalar("SELECT status FROM lottery_chase WHERE order_id=@o", "@o", last));
            // Only the owner's close took effect: the status stays 关 and 6 − 2 = 4 is frozen.
            Assert.Equal(4m, Frozen(user));
        }

        // 广东11选5 后三直选单式: each bet's three numbers stay together, bets apart
        [Fact]
        public void AnElevenFiveSingleBetKeepsEachBetsNumbersApart()
        {
            // Lottery 7 may have no open issue at this hour, so one is made first.
            EnsureOpenIssue(7);
            Site site = Site.Member(out string user, 100);
            site.PostText("home/Betting", Form("lotteryId", "7", "price", "2", "isTraceModel", "0",
                "bettingList", "[{\"ruleId\":\"12\",\"totalBetting\":\"2\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"010203,040506\"}]"));
            DataRow bet = Bets(user).Rows[0];
            Assert.StartsWith("7|33|", (string)bet["bet_record"]);
            // Each six-digit group splits into three two-digit numbers joined by commas, and bets
            // are joined by semicolons. Two bets at 2 make the total of 4. The form's ruleId 12
            // appears as 33 in the record.
            Assert.EndsWith("|2|4|01,02,03;04,05,06", (string)bet["bet_record"]);
        }

        [Fact]
        public void CancellingAnUnsettledOrderReturnsItsMoneyOnce()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"];
            JObject r = JObject.Parse(site.PostText("home/CancelOrder", Form("orderId", order, "lotteryId", "1")));
            // A result of 1 means the cancel went through, and it releases the 8 that was frozen.
            Assert.Equal(1, (int)r["result"]);
            Assert.Equal(0m, Frozen(user));
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal("是", bet["status"]);
            // A cancelled order has no draw, so open_number stays NULL.
            Assert.Equal(DBNull.Value, bet["open_number"]);
            // A second cancel of the same order returns 0 and releases nothing more, so frozen
            // money stays at 0 rather than going below it.
            Assert.Equal(0, (int)JObject.Parse(site.PostText("home/CancelOrder", Form("orderId", order, "lotteryId", "1")))["result"]);
            Assert.Equal(0m, Frozen(user));
        }

        [Fact]
        public void AnOrderOfAClosedIssueCannotBeCancelled()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"];
            // Moving the order to an old issue makes its issue closed, so the cancel is refused
            // and the 8 stays frozen.
            Db.Execute("UPDATE " + BetTable + " SET expect_number='20000101-001' WHERE order_id=@o", "@o", order);
            Assert.Equal(0, (int)JObject.Parse(site.PostText("home/CancelOrder", Form("orderId", order, "lotteryId", "1")))["result"]);
            Assert.Equal(8m, Frozen(user));
        }

        [Fact]
        public void BetRecordsListTheOrdersAndTheirDetail()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"];
            JArray list = JArray.Parse(site.GetText("UserAccount/BettingRecordList?type=all"));
            Assert.Single(list);
            Assert.Equal(order, (string)list[0]["order_id"]);
            // 未结算 is the label for an order not yet settled. The detail page below shows the same
            // label.
            Assert.Equal("未结算", (string)list[0]["account"]);
            Assert.Equal(order, (string)Assert.Single(JArray.Parse(site.GetText("UserAccount/BettingRecordList")))["order_id"]);   // no type: all
            string page = site.GetText("UserAccount/BettingRecordDetail?id=" + order);
            Assert.Contains(order, page);
            // The detail page shows the record's numbers as stored ("12,34" as "1 2,3 4").
            Assert.Contains("<td class=\"bet_record\">1 2,3 4</td>", page);
            Assert.Contains("<td class=\"status\">未结算</td>", page);
            JObject recent = JObject.Parse(site.GetText("home/RefreshHistoryData?page=1"));
            Assert.Equal(1, (int)recent["recentData"]["totalRecords"]);
            Assert.Equal("后二直选", (string)recent["recentData"]["rows"][0]["RuleName"]);

            // 牛牛 records hold one bonus an option, joined with commas: one drawn at once on lottery 18 (desktop), one on lottery 1 (mobile)
            Assert.Contains("开奖号码", site.PostText("home/Betting", Form("lotteryId", "18", "price", "2", "isTraceModel", "0",
                "bettingList", "[{\"ruleId\":\"80\",\"totalBetting\":\"2\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"牛1,牛牛\"}]")));
            // This wait clears the speed limit seen in ASecondBetWithin3SecondsIsRefused before
            // another mobile bet.
            System.Threading.Thread.Sleep(3000);
            Assert.Equal(1, (int)JObject.Parse(site.PostText("Mobile/Betting", Form("lotteryId", "1", "price", "2",
                "bettingList", "[{\"playModel\":\"niuniu\",\"totalBetting\":\"2\",\"unitPrice\":\"2\",\"selNums\":\"牛1,牛牛\"}]")))["status"]);
            string records = site.GetText("UserAccount/GetBettingRecord?type=all");
            Assert.Equal(3, Bets(user).Rows.Count);
            // The records page must list all three orders, including the two 牛牛 records whose
            // bonus field holds a comma-joined list.
            Assert.All(Bets(user).Rows.Cast<DataRow>(), bet => Assert.Contains((string)bet["order_id"], records));
        }

        [Fact]
        public void RecentBetsShowWhenEachOrderWasPlacedAndListARecordOfFiveFields()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            // Every order of the member gets today's midnight as date_time and a five-field record
            // without the numbers field.
            Db.Execute("UPDATE " + BetTable + " SET date_time=@d, bet_record='1|17|19.6-0|2|8' WHERE user_id=@u", "@d", DateTime.Today, "@u", user);
            JObject recent = JsonConvert.DeserializeObject<JObject>(site.GetText("home/RefreshHistoryData?page=1"),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            Assert.Equal(1, (int)recent["recentData"]["totalRecords"]);
            Assert.Equal((string)Bets(user).Rows[0]["order_id"], (string)recent["recentData"]["rows"][0]["Id"]);
            // Subtraction ignores DateTime.Kind, so this counts today's local midnight from an
            // epoch taken at 08:00. That is the figure the endpoint must write.
            long ms = (long)(DateTime.Today - new DateTime(1970, 1, 1, 8, 0, 0)).TotalMilliseconds;
            Assert.Equal("/Date(" + ms + ")/", (string)recent["recentData"]["rows"][0]["OrderDate"]);
        }

        [Fact]
        public void DesktopBetRecordsListTheOrderAndItsDetail()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"], today = DateTime.Today.ToString("yyyy-MM-dd");
            // Start and end are both today, so the range covers the order just placed.
            JObject list = JObject.Parse(site.GetText("Gameinfo/GameList?lotteryId=1&searchStartTime=" + today + "&searchEndTime=" + today));
            Assert.Equal(1, (int)list["records"]);
            Assert.Equal(order, (string)list["rows"][0]["OrderId"]);
            string page = site.GetText("Gameinfo/Index?action=detail&nid=" + order + "&dateTime=" + today);
            Assert.Contains("<td class=\"rule\">后二直选</td>", page);
            Assert.Contains("<td class=\"status\">未结算</td>", page);
            Assert.Contains("value=\"" + user + "\"", site.GetText("Gameinfo/LoadUserLotteryBet?searchUserId=" + user));
            JObject bets = JObject.Parse(site.PostText("Gameinfo/loadUserLotteryBet", Form("searchUserId", user)));
            Assert.Equal(order, (string)bets["rows"][0]["orderNo"]);
            // betMoney in the footer is the text "8", the sum of the member's only order.
            Assert.Equal("8", (string)bets["footer"][0]["betMoney"]);
        }

        [Fact]
        public void DesktopBettingPageOpenedByQueryIsThatLotterys()
        {
            // No balance is needed here: the test only opens the page, and the lotteryId in the
            // query decides which lottery the page is for.
            Site site = Site.Member(out string user);
            string page = site.GetText("home/Betting?lotteryId=20");
            Assert.Contains("<h1>北京PK10 下注</h1>", page);
            Assert.Contains("<input type=\"hidden\" name=\"lotteryId\" value=\"20\" />", page);
        }

        [Fact]
        public void MarkSixBetFreezesCountTimesMoney()
        {
            Site site = Site.Member(out string user, 100);
            // betCount 2 at betMoney 5 gives betTotal 10, and that is the amount frozen.
            JObject r = JObject.Parse(site.PostText("Mobile/Betting4", Form("lotteryId", "13", "betId", "101", "betCount", "2", "betMoney", "5", "betTotal", "10", "betNos", "01")));
            Assert.Equal(1, (int)r["status"]);
            Assert.Equal(10m, (decimal)r["data"]["money_dongjie"]);
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal("特码01", bet["bet_content"]);
            // In the layout from the first test, 43-0 is the bonus-rebate field after lottery 13
            // and bet 101.
            Assert.StartsWith("13|101|43-0|", (string)bet["bet_record"]);
        }

        [Fact]
        public void QuickThreeBetCountsTheChosenSums()
        {
            EnsureOpenIssue(14);
            Site site = Site.Member(out string user, 100);
            JObject r = JObject.Parse(site.PostText("Mobile/Betting5", Form("lotteryId", "14", "price", "2",
                "bettingList", "[{\"betTypeId\":\"3\",\"totalBetting\":\"9\",\"unitPrice\":\"2\",\"selNums\":\"10,11,4\"}]")));
            Assert.Equal(1, (int)r["status"]);
            Assert.Equal(6m, Convert.ToDecimal(Bets(user).Rows[0]["bet_money"]));
        }

        [Fact]
        public void LuckyTwentyEightBetSplitsTheTotalOverItsPlays()
        {
            Site site = Site.Member(out string user, 100);
            // The two codes in betNos become the two plays in bet_content, and betTotal 10 becomes
            // the order's bet_money.
            JObject r = JObject.Parse(site.PostText("Mobile/Betting7", Form("lotteryId", "19", "betCount", "2", "betTotal", "10", "betNos", "213,228")));
            Assert.Equal(1, (int)r["status"]);
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal("和值13,大", bet["bet_content"]);
            Assert.Equal(10m, Convert.ToDecimal(bet["bet_money"]));
            // the records page parses the record's bonus as one number
            Assert.Contains((string)bet["order_id"], site.GetText("UserAccount/GetBettingRecord?type=all"));
        }

        [Fact]
        public void ALotterySwitchedOffInLotteryOffTakesNoBets()
        {
            string off = (string)Db.Scalar("SELECT config_value FROM system_config WHERE config_key='LOTTERYOFF'");
            // Only the character at index 12 is replaced with 0 and the rest of the value is kept,
            // so the finally block can put back the exact original. A value shorter than 13
            // characters would throw here.
            Db.Execute("UPDATE system_config SET config_value=@v WHERE config_key='LOTTERYOFF'", "@v", off.Substring(0, 12) + "0" + off.Substring(13));
            try
            {
                Site site = Site.Member(out string user, 100);
                JObject r = JObject.Parse(site.PostText("Mobile/Betting4", Form("lotteryId", "13", "betId", "101", "betCount", "2", "betMoney", "5", "betTotal", "10", "betNos", "01")));
                Assert.NotEqual(1, (int)r["status"]);
                Assert.Equal(0, Bets(user).Rows.Count);
            }
            finally
            {
                // The restore runs even when an assertion fails, so later tests see the original
                // switch.
                Db.Execute("UPDATE system_config SET config_value=@v WHERE config_key='LOTTERYOFF'", "@v", off);
            }
        }

        // lottery 18 (秒秒彩) draws each bet when it is placed and settles it
        [Fact]
        public void AnInstantLotteryBetIsDrawnAndSettledAtOnceOnMobileAndDesktop()
        {
            // A balance of 1000 covers the 200 stake: 10 × 10 = 100 digit pairs at 2 each.
            Site site = Site.Member(out string user, 1000);
            // every pair of the last two digits: exactly one of the 100 bets wins
            JObject r = JObject.Parse(site.PostText("Mobile/Betting", Form("lotteryId", "18", "price", "2",
                "bettingList", "[{\"playModel\":\"after_2_direct\",\"totalBetting\":\"100\",\"unitPrice\":\"2\",\"selNums\":\"0123456789,0123456789\"}]")));
            Assert.Equal(1, (int)r["status"]);
            DataRow bet = Bets(user).Rows[0];
            // The bonus is the part of the record's third field before '-', read with the
            // invariant culture so the decimal point parses everywhere.
            decimal bonus = decimal.Parse(((string)bet["bet_record"]).Split('|')[2].Split('-')[0], System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal("是", bet["status"]);
            Assert.Matches(@"^\d,\d,\d,\d,\d$", (string)bet["open_number"]);
            Assert.Equal(bonus, Convert.ToDecimal(bet["reward"]));
            // account is the win minus the stake. A bonus of 19.6 would give −180.4.
            Assert.Equal(bonus - 200, Convert.ToDecimal(bet["account"]));
            Assert.Equal("开奖号码 " + bet["open_number"] + "，中奖 " + bonus.ToString("0.00") + " 元", (string)r["message"]);
            // 1000 − 200 is paid at once and the bonus is credited at once, so nothing stays
            // frozen. A bonus of 19.6 would give 819.6.
            Assert.Equal(800 + bonus, Convert.ToDecimal(Db.Scalar("SELECT user_money FROM [user] WHERE user_id=@u", "@u", user)));
            Assert.Equal(0m, Frozen(user));
            JObject results = JObject.Parse(site.PostText("Mobile/GetLotteryResult?id=18", Form()));
            // The result endpoint must report the draw just made for this bet.
            Assert.Equal(bet["expect_number"], (string)results["expect_number"]);
            Assert.Equal(bet["open_number"], string.Join(",", results["open_number"]));

            string desktop = site.PostText("home/Betting", Form("lotteryId", "18", "price", "2", "isTraceModel", "0",
                "bettingList", "[{\"ruleId\":\"21\",\"totalBetting\":\"1\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"1,2\"}]"));
            Assert.Contains("开奖号码 " + Bets(user).Rows[1]["open_number"], desktop);
            decimal balance = Convert.ToDecimal(Db.Scalar("SELECT user_money FROM [user] WHERE user_id=@u", "@u", user));
            // The desktop bet costs 2 more and is settled at once too, so the balance adds its
            // reward on top of 798 + bonus.
            Assert.Equal(798 + bonus + Convert.ToDecimal(Bets(user).Rows[1]["reward"]), balance);
            // GamePoint in the response is the new balance with two decimals.
            Assert.Contains("\"GamePoint\":" + balance.ToString("0.00"), desktop);
        }

        // 牛牛: three of the five digits summing to a multiple of 10 leave 牛(sum of the other two mod 10), else 无牛
        [Fact]
        public void AnInstantNiuniuBetOnEveryOptionWinsTheDrawnOptionsBonus()
        {
            Site site = Site.Member(out string user, 100);
            string[] options = { "无牛", "牛1", "牛2", "牛3", "牛4", "牛5", "牛6", "牛7", "牛8", "牛9", "牛牛" };
            JObject r = JObject.Parse(site.PostText("Mobile/Betting", Form("lotteryId", "18", "price", "2",
                "bettingList", "[{\"playModel\":\"niuniu\",\"totalBetting\":\"11\",\"unitPrice\":\"2\",\"selNums\":\"" + string.Join(",", options) + "\"}]")));
            Assert.Equal(1, (int)r["status"]);
            DataRow bet = Bets(user).Rows[0];
            int[] d = ((string)bet["open_number"]).Split(',').Select(int.Parse).ToArray();
            // This takes the first set of three of the five digits, in index order, whose sum is a
            // multiple of 10. Which set is taken does not matter: since it is a multiple of 10,
            // the other two digits' sum mod 10 equals all five digits' sum mod 10.
            int[] three = (from a in Enumerable.Range(0, 5) from b in Enumerable.Range(a + 1, 4 - a) from c in Enumerable.Range(b + 1, 4 - b)
                           where (d[a] + d[b] + d[c]) % 10 == 0 select d[a] + d[b] + d[c]).Take(1).ToArray();
            // 0 stands for no set (无牛, index 0), and a remainder of 0 maps to 10 (牛牛, the last
            // index). For the draw 3,7,0,4,5, the set 3+7+0 = 10 leaves 4+5 = 9, which is 牛9.
            int drawn = three.Length == 0 ? 0 : (d.Sum() - three[0]) % 10 == 0 ? 10 : (d.Sum() - three[0]) % 10;
            // The record's bonus field lists one bonus for each option in the order of options, so
            // the drawn index picks the one that must equal reward.
            string bonus = ((string)bet["bet_record"]).Split('|')[2].Split('-')[0].Split(',')[drawn];
            Assert.Equal(decimal.Parse(bonus, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDecimal(bet["reward"]));
        }

        [Fact]
        public void DesktopPk10BetInTheOpenIssueIsTaken()
        {
            EnsureOpenIssue(20);
            Site site = Site.Member(out string user, 100);
            string r = site.PostText("home/Betting10", Form("lotteryId", "20", "price", "2",
                "bettingList", "[{\"betTypeId\":\"2\",\"totalBetting\":\"2\",\"unitPrice\":\"2\",\"selNums\":\"01 02\"}]"));
            // Two numbers at 2 each cost the 4 checked below.
            Assert.Contains("\"Key\":\"0,\"", r);
            Assert.Equal(4m, Convert.ToDecimal(Bets(user).Rows[0]["bet_money"]));
        }

        [Fact]
        public void Pk10FirstTwoCountsOnlyPairsOfDifferentCars()
        {
            EnsureOpenIssue(20);
            Site site = Site.Member(out string user, 100);
            // 01 02 / 01 03: (1,3) (2,1) (2,3) are bets, (1,1) is not
            JObject r = JObject.Parse(site.PostText("Mobile/Betting10", Form("lotteryId", "20", "price", "2",
                "bettingList", "[{\"betTypeId\":\"3\",\"totalBetting\":\"4\",\"unitPrice\":\"2\",\"selNums\":\"01 02,01 03\"}]")));
            Assert.Equal(1, (int)r["status"]);
            // The three valid pairs at 2 each give 6, not the 4 × 2 the form's totalBetting would
            // give.
            Assert.Equal(6m, Convert.ToDecimal(Bets(user).Rows[0]["bet_money"]));
            Assert.Equal(6m, Frozen(user));
        }
    }
}
