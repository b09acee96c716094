using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
        // the betting layer is written; these controller files wait for other layers (money in wt-money, messages/news in wt-news, reports)

        static readonly string BetTable = "lottery_bet_" + DateTime.Now.ToString("yyyyMM");

        static Dictionary<string, string> Form(params string[] kv)
        {
            var d = new Dictionary<string, string>();
            for (int i = 0; i + 1 < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
            return d;
        }

        // lottery 1 (重庆时时彩): 后二直选 (bet 17), one bet of unitPrice per number pair
        static JObject MobileBet(Site site, string selNums = "12,34", string count = "4", string unit = "2")
        {
            return JObject.Parse(site.PostText("Mobile/Betting", Form("lotteryId", "1", "price", unit,
                "bettingList", "[{\"playModel\":\"after_2_direct\",\"totalBetting\":\"" + count + "\",\"unitPrice\":\"" + unit + "\",\"selNums\":\"" + selNums + "\"}]")));
        }

        static DataTable Bets(string user)
        {
            return Db.Query("SELECT * FROM " + BetTable + " WHERE user_id=@u ORDER BY id", "@u", user);
        }

        static decimal Frozen(string user)
        {
            return Convert.ToDecimal(Db.Scalar("SELECT bet_money FROM [user] WHERE user_id=@u", "@u", user));
        }

        // a lottery whose plan has no issue open for the next minute (e.g. at night) gets one
        static void EnsureOpenIssue(int lotteryId)
        {
            DateTime now = DateTime.Now;
            if (Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM lottery_plan WHERE lottery_type=@t AND startTime<@s AND EndTime>@e",
                "@t", lotteryId, "@s", now.AddSeconds(-2), "@e", now.AddMinutes(1))) == 0)
                Db.Execute("INSERT INTO lottery_plan (lottery_type, issueorder, startTime, EndTime, EndTimeHour) VALUES (@t, @o, @s, @e, @h)",
                    "@t", lotteryId, "@o", "9" + new Random().Next(10, 99), "@s", now.AddMinutes(-1), "@e", now.AddMinutes(10), "@h", now.AddMinutes(10).ToString("HH:mm:ss"));
        }

        [Fact]
        public void ABetOnTheOpenIssueMakesAnOrderAndFreezesItsMoney()
        {
            Site site = Site.Member(out string user, 100);
            JObject r = MobileBet(site);
            Assert.Equal(1, (int)r["status"]);
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal(8m, Convert.ToDecimal(bet["bet_money"]));
            Assert.Equal("否", bet["status"]);
            Assert.Equal("后二直选", bet["bet_content"]);
            string issue = (string)JObject.Parse(site.PostText("Mobile/GetScheduleAndIssueNumber", Form("id", "1")))["issue_number"];
            Assert.Equal(issue, bet["expect_number"]);
            // bet_record: lottery|bet|bonus-rebate|unit|total|numbers
            Assert.StartsWith("1|17|", (string)bet["bet_record"]);
            Assert.EndsWith("|2|8|1 2,3 4", (string)bet["bet_record"]);
            Assert.Equal(8m, Frozen(user));
            Assert.Equal(100m, Convert.ToDecimal(Db.Scalar("SELECT user_money FROM [user] WHERE user_id=@u", "@u", user)));
        }

        [Fact]
        public void ABetOfMoreThanTheAvailableBalanceIsRefused()
        {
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
            string day = issue.Split('-')[0];
            int n = int.Parse(issue.Split('-')[1]);
            string trace = "[" + string.Join(",", new[] { 1, 2, 3 }.Select(i => "{\"issueNumber\":\"" + day + "-" + (n + i).ToString("000") + "\",\"times\":" + i + "}")) + "]";
            string r = site.PostText("home/Betting/1", Form("price", "2", "isTraceModel", "1", "traceTotalMoney", "12", "isCheckStopWhenBonus", "1", "traceList", trace,
                "bettingList", "[{\"ruleId\":\"21\",\"totalBetting\":\"1\",\"unitPrice\":\"2\",\"betTypeId\":\"2\",\"selNums\":\"1,2\"}]"));
            Assert.Contains("\"FreezePoint\":12", r);
            DataTable task = Db.Query("SELECT * FROM lottery_chase_task WHERE user_id=@u", "@u", user);
            Assert.Equal(1, task.Rows.Count);
            Assert.Equal("1", task.Rows[0]["is_continue"]);
            DataTable chase = Db.Query("SELECT * FROM lottery_chase WHERE user_id=@u ORDER BY expect_number", "@u", user);
            Assert.Equal(3, chase.Rows.Count);
            Assert.Equal(new[] { 2m, 4m, 6m }, chase.Rows.Cast<DataRow>().Select(c => Convert.ToDecimal(c["bet_money"])));
            Assert.Equal(3, Bets(user).Rows.Count);

            string last = (string)chase.Rows[2]["order_id"];
            Assert.Contains("\"webCode\":\"ok\"", site.PostText("Chase/closeChase", Form("orderId", last)));
            Assert.Equal(6m, Frozen(user));
            Assert.Equal("关", Db.Scalar("SELECT status FROM lottery_chase WHERE order_id=@o", "@o", last));
            Assert.Equal("是", Db.Scalar("SELECT status FROM " + BetTable + " WHERE order_id=@o", "@o", last));
            JObject detail = JObject.Parse(site.GetText("Chase/searchChaseDetail?taskId=" + task.Rows[0]["task_id"]));
            Assert.Equal("已关闭", (string)detail["rows"][2]["status"]);
            // reopening it freezes its money again
            Assert.Contains("\"webCode\":\"ok\"", site.PostText("Chase/openChase", Form("orderId", last)));
            Assert.Equal(12m, Frozen(user));
        }

        [Fact]
        public void CancellingAnUnsettledOrderReturnsItsMoneyOnce()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"];
            JObject r = JObject.Parse(site.PostText("home/CancelOrder", Form("orderId", order, "lotteryId", "1")));
            Assert.Equal(1, (int)r["result"]);
            Assert.Equal(0m, Frozen(user));
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal("是", bet["status"]);
            Assert.Equal(DBNull.Value, bet["open_number"]);
            Assert.Equal(0, (int)JObject.Parse(site.PostText("home/CancelOrder", Form("orderId", order, "lotteryId", "1")))["result"]);
            Assert.Equal(0m, Frozen(user));
        }

        [Fact]
        public void AnOrderOfAClosedIssueCannotBeCancelled()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"];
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
            Assert.Equal("未结算", (string)list[0]["account"]);
            string page = site.GetText("UserAccount/BettingRecordDetail?id=" + order);
            Assert.Contains(order, page);
            Assert.Contains("<td class=\"bet_record\">1 2,3 4</td>", page);
            Assert.Contains("<td class=\"status\">未结算</td>", page);
            JObject recent = JObject.Parse(site.GetText("home/RefreshHistoryData?page=1"));
            Assert.Equal(1, (int)recent["recentData"]["totalRecords"]);
            Assert.Equal("后二直选", (string)recent["recentData"]["rows"][0]["RuleName"]);
        }

        [Fact]
        public void DesktopBetRecordsListTheOrderAndItsDetail()
        {
            Site site = Site.Member(out string user, 100);
            MobileBet(site);
            string order = (string)Bets(user).Rows[0]["order_id"], today = DateTime.Today.ToString("yyyy-MM-dd");
            JObject list = JObject.Parse(site.GetText("Gameinfo/GameList?lotteryId=1&searchStartTime=" + today + "&searchEndTime=" + today));
            Assert.Equal(1, (int)list["records"]);
            Assert.Equal(order, (string)list["rows"][0]["OrderId"]);
            string page = site.GetText("Gameinfo/Index?action=detail&nid=" + order + "&dateTime=" + today);
            Assert.Contains("<td class=\"rule\">后二直选</td>", page);
            Assert.Contains("<td class=\"status\">未结算</td>", page);
            Assert.Contains("value=\"" + user + "\"", site.GetText("Gameinfo/LoadUserLotteryBet?searchUserId=" + user));
            JObject bets = JObject.Parse(site.PostText("Gameinfo/loadUserLotteryBet", Form("searchUserId", user)));
            Assert.Equal(order, (string)bets["rows"][0]["orderNo"]);
            Assert.Equal("8", (string)bets["footer"][0]["betMoney"]);
        }

        [Fact]
        public void MarkSixBetFreezesCountTimesMoney()
        {
            Site site = Site.Member(out string user, 100);
            JObject r = JObject.Parse(site.PostText("Mobile/Betting4", Form("lotteryId", "13", "betId", "101", "betCount", "2", "betMoney", "5", "betTotal", "10", "betNos", "01")));
            Assert.Equal(1, (int)r["status"]);
            Assert.Equal(10m, (decimal)r["data"]["money_dongjie"]);
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal("特码01", bet["bet_content"]);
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
            JObject r = JObject.Parse(site.PostText("Mobile/Betting7", Form("lotteryId", "19", "betCount", "2", "betTotal", "10", "betNos", "213,228")));
            Assert.Equal(1, (int)r["status"]);
            DataRow bet = Bets(user).Rows[0];
            Assert.Equal("和值13,大", bet["bet_content"]);
            Assert.Equal(10m, Convert.ToDecimal(bet["bet_money"]));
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
            Assert.Equal(6m, Convert.ToDecimal(Bets(user).Rows[0]["bet_money"]));
            Assert.Equal(6m, Frozen(user));
        }
    }
}
