/*
 * Drives the agent and report pages through logged-in browsers. Agent logs in as topagent and
 * registers a fresh agent with rebate 0.048. Member has that agent register a member with 0.045.
 * Each new user then logs in with Site.MemberPassword. Deposit runs a scan-pay deposit in three
 * steps: it requests a payment on the site, tells the recharge service at RechargeUrl to pay the
 * flow number stored in pay_yolly, and confirms the payment on the site. Tests compare page or
 * JSON fragments and report table sums, and a second, unrelated agent and member show that an
 * agent sees only his own team.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace SSCMobile.Tests
{
    /// <summary>
    /// Reports and agents (J24-J27): an agent made by the top agent, members made by the agent, all through the site.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Falls back to a local address when RECHARGE_URL is unset; Deposit appends
        /// pay?flowNumber= to it.
        /// </summary>
        private static readonly string RechargeUrl = Environment.GetEnvironmentVariable("RECHARGE_URL") ?? "http://127.0.0.1:8091/";
        /// <summary>
        /// Computed once when the class is first used, so a run that crosses midnight keeps the
        /// earlier date.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>
        /// Pairs consecutive arguments as name and value. A trailing name with no value is dropped,
        /// and a repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }

        /// <summary>
        /// Fails the test unless the answer is exactly "suc"; the returned Site holds the session
        /// cookies.
        /// </summary>
        private static Site Login(string name, string password)
        {
            Site site = new Site();
            Assert.Equal("suc", site.PostText("Login/Login", Form("username", name, "password", password)));
            return site;
        }

        /// <summary>
        /// upline (logged in) adds a downline of the given type (2 agent, 3 member) and rebate; the answer of UserAccount/UserProxyRegister
        /// </summary>
        private static string Add(Site upline, string userType, string name, string rebate)
        {
            // The new user always gets Site.MemberPassword, so Login can open it afterwards.
            return upline.PostText("UserAccount/UserProxyRegister", Form("userType", userType, "username", name, "password", Site.MemberPassword, "returnPoint", rebate));
        }

        private static string NewName(string prefix)
        {
            // Ten hex digits of a GUID after the prefix, so "ag" gives a 12-character name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// A fresh agent with rebate 0.048 under the top agent, logged in
        /// </summary>
        private static Site Agent(out string name)
        {
            name = NewName("ag");
            // topagent logs in on a fresh Site for every agent made; the new agent then logs in
            // separately.
            Assert.Contains("\"success\":1", Add(Login("topagent", "a123456"), "2", name, "0.048"));
            return Login(name, Site.MemberPassword);
        }

        /// <summary>
        /// A fresh member with rebate 0.045 under the agent, logged in
        /// </summary>
        private static Site Member(Site agent, out string name)
        {
            name = NewName("mb");
            // 0.045 is below the agent's 0.048, so registration is accepted.
            Assert.Contains("\"success\":1", Add(agent, "3", name, "0.045"));
            return Login(name, Site.MemberPassword);
        }

        /// <summary>
        /// The member pays a scan-pay deposit through the recharge service stand-in
        /// </summary>
        private static void Deposit(Site member, string name, string money)
        {
            // doZhifuChat creates the payment, and its flow number is then looked up by the
            // member's name.
            Assert.Contains("\"webCode\":\"ok\"", member.PostText("emaildeposit/doZhifuChat", Form("money", money)));
            // Each member deposits at most once in these tests, so the lookup by PAYMENTNAME finds
            // that one payment.
            string flow = Db.Scalar("SELECT RSPFLOWNUMBER FROM pay_yolly WHERE PAYMENTNAME=@u", "@u", name).ToString();
            // A plain HttpClient without site cookies, because the payment is marked paid on the
            // recharge service.
            using (HttpClient stub = new HttpClient())
                Assert.Equal("ok", stub.GetStringAsync(RechargeUrl + "pay?flowNumber=" + flow).Result);
            // The confirmation is sent after the pay call, and its answer must contain 充值成功.
            Assert.Contains("充值成功", member.PostText("emaildeposit/checkZhifu", Form("flowNumber", flow)));
        }

        private static decimal ReportSum(string column, string name)
        {
            // The column name goes into the SQL text, while the user is passed as a parameter.
            return Convert.ToDecimal(Db.Scalar("SELECT SUM(" + column + ") FROM report WHERE user_id=@u", "@u", name));
        }

        [Fact]
        public void MemberProfitAndLossShowsHisBetsAndDeposits()
        {
            string agentName, name;
            Site member = Member(Agent(out agentName), out name);
            // A 120 deposit, then 15 bets at a unit price of 2 each, gives the 30 bet and the 120
            // deposit checked below.
            Deposit(member, name, "120");
            // a bet of 15 x 2 on 重庆时时彩 后二直选
            Assert.Contains("\"status\":1", member.PostText("Mobile/Betting", Form("lotteryId", "1", "price", "2",
                "bettingList", "[{\"playModel\":\"after_2_direct\",\"totalBetting\":\"15\",\"unitPrice\":\"2\",\"selNums\":\"12345,123\"}]")));

            string page = member.GetText("home/UserProfitLoss?start=" + Today + "&end=" + Today);
            // Amounts are shown with four decimals. The member's row shows bet 30 and deposit 120,
            // and the total row repeats them.
            Assert.Contains("\">" + name + "</a></td><td>会员</td><td>30.0000</td><td>120.0000</td>", page);
            Assert.Contains("<td>总合计</td><td></td><td>30.0000</td><td>120.0000</td>", page);
            // In the agent's report rows, the member's 120 counts as team deposit and not as the
            // agent's own, and the 30 counts as team bet.
            Assert.Equal(120m, ReportSum("chongzhi_tuandui", agentName));
            Assert.Equal(0m, ReportSum("chongzhi", agentName));
            Assert.Equal(30m, ReportSum("bet_tuandui", agentName));
        }

        [Fact]
        public void AgentsTeamReportSumsHisDownline()
        {
            string agentName, name1, name2;
            Site agent = Agent(out agentName);
            Deposit(Member(agent, out name1), name1, "100");
            // 250.5 checks that decimal amounts carry through: 100 + 250.5 = 350.5.
            Deposit(Member(agent, out name2), name2, "250.5");

            string json = agent.GetText("Report/TeamProfitAndLoss?begin_date=" + Today + "&end_date=" + Today);
            Assert.Contains("\"total\":3", json);
            Assert.Contains("\"user_id\":\"" + name1 + "\",\"user_type\":\"会员\",\"has_children\":false,\"bet\":0.0000,\"chongzhi\":100.0000", json);
            // The 合计 row sums both deposits to 350.5 and shows no bets.
            Assert.Contains("\"user_id\":\"合计\",\"user_type\":\"\",\"has_children\":false,\"bet\":0.0000,\"chongzhi\":350.5000", json);
            // GroupUserStats reports the same team deposit total.
            Assert.Contains("\"Chongzhi\":350.5000", agent.GetText("user/GroupUserStats?beginDate=" + Today + "&endDate=" + Today));
        }

        [Fact]
        public void AgentSeesOnlyHisOwnTeam()
        {
            string agentName, otherAgent, stranger;
            Site agent = Agent(out agentName);
            // stranger belongs to another agent's team.
            Member(Agent(out otherAgent), out stranger);
            // Asking for a user outside the team gives an empty result rather than an error.
            Assert.Contains("\"total\":0", agent.GetText("Report/TeamProfitAndLoss?user_id=" + stranger));
        }

        [Fact]
        public void AgentsMemberReportShowsOnlyHisOwnTeam()
        {
            string agentName, name, otherAgent, stranger;
            Site agent = Agent(out agentName);
            Member(agent, out name);
            Member(Agent(out otherAgent), out stranger);
            // The userId to report on is appended per request.
            string dates = "home/_GroupUserReport?Begindate=" + Today + "&Enddate=" + Today + "&userId=";
            Assert.Contains("<td>" + name + "</td>", agent.GetText(dates + agentName));
            // Naming another agent as userId must not reveal that agent's member.
            Assert.DoesNotContain(stranger, agent.GetText(dates + otherAgent));
        }

        [Fact]
        public void AgentsTeamBalanceLogShowsOnlyHisOwnTeam()
        {
            string agentName, name, otherAgent, stranger;
            Site agent = Agent(out agentName);
            Deposit(Member(agent, out name), name, "100");
            // Both members deposit, so both have balance log entries, but only the agent's own
            // member is shown.
            Deposit(Member(Agent(out otherAgent), out stranger), stranger, "100");
            Assert.Contains("<td>" + name + "</td>", agent.GetText("home/_GroupBalanceLogDetail?dateType=1&userId=" + name));
            Assert.DoesNotContain(stranger, agent.GetText("home/_GroupBalanceLogDetail?dateType=1&userId=" + stranger));
        }

        [Fact]
        public void AddingAnExistingMemberLeavesHisRebate()
        {
            string agentName, otherAgent, stranger;
            Site agent = Agent(out agentName);
            Member(Agent(out otherAgent), out stranger);
            // user_level is read before and after, to show that the refused add changes nothing.
            string level = Db.Scalar("SELECT user_level FROM [user] WHERE user_id=@u", "@u", stranger).ToString();
            Assert.Contains("该用户名已经存在", agent.PostText("home/AddUserMember", Form("userType", "会员", "userName", stranger, "userPassword", Site.MemberPassword, "returnPoint", "0.03")));
            Assert.Equal(level, Db.Scalar("SELECT user_level FROM [user] WHERE user_id=@u", "@u", stranger).ToString());
        }

        [Fact]
        public void AgentListsTheDownlinesOfHisTeamOnly()
        {
            string agentName, subName, name;
            Site agent = Agent(out agentName);
            subName = NewName("ag");
            // A sub-agent with 0.046, below the agent's 0.048.
            Assert.Contains("\"success\":1", Add(agent, "2", subName, "0.046"));
            // The member is made by the sub-agent, so for the agent it is a member two levels
            // down.
            Member(Login(subName, Site.MemberPassword), out name);
            // Listing under the sub-agent shows that deeper member.
            Assert.Contains("\"Username\":\"" + name + "\"", agent.GetText("user/List?userUp=" + subName));
            // Asking for topagent's downlines, the agent himself among them, returns nothing.
            string others = agent.GetText("user/List?userUp=topagent");
            Assert.DoesNotContain(agentName, others);
            Assert.Contains("\"total\":0", others);
        }

        [Fact]
        public void MemberIsRefusedTheAgentPages()
        {
            string agentName, name;
            Site member = Member(Agent(out agentName), out name);
            Assert.Contains("抱歉，您无法访问此页面！", member.GetText("home/GroupReport"));
            // The refused visit is logged exactly once under the member.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM system_log WHERE user_id=@u AND log_type=N'行为可疑'", "@u", name)));
        }

        [Fact]
        public void AgentAddsAMemberWithARebateUpToHisOwn()
        {
            string agentName;
            Site agent = Agent(out agentName);
            string name = NewName("mb");
            // A rebate equal to the agent's own 0.048 is accepted.
            Assert.Contains("\"success\":1", Add(agent, "3", name, "0.048"));
            var row = Db.Query("SELECT user_up, user_type, user_level FROM [user] WHERE user_id=@u", "@u", name).Rows[0];
            Assert.Equal(agentName, row["user_up"].ToString());
            Assert.Equal("3", row["user_type"].ToString());
            // The level stored for a 0.048 rebate is 13.
            Assert.Equal("13", row["user_level"].ToString());
        }

        [Fact]
        public void AddDownlinePagesOfferTheAgentsRebates()
        {
            string agentName;
            Site agent = Agent(out agentName);
            // The two pages format the option differently, one with quoted values and one without;
            // both offer the agent's 0.0480.
            Assert.Contains("<option value='0.0480'>0.0480</option>", agent.GetText("UserAccount/UserProxyAdd"));
            Assert.Contains("<option value=0.0480>0.0480</option>", agent.GetText("user/AddUser"));
        }

        [Fact]
        public void AgentBelowTheRebateBandIsOfferedNoRebateAboveHisOwn()
        {
            string name = NewName("ag");
            // An agent with 0.040, below the 0.045 used for members elsewhere.
            Assert.Contains("\"success\":1", Add(Login("topagent", "a123456"), "2", name, "0.040"));
            string page = Login(name, Site.MemberPassword).GetText("home/AddMember");
            // home/AddMember offers his own 0.040 and not 0.045, which is above it.
            Assert.Contains("<option value=\"0.040\">", page);
            Assert.DoesNotContain("<option value=\"0.045\">", page);
        }

        [Fact]
        public void TeamGameRecordListsTheBetsOfTheAgentsMembers()
        {
            string agentName, name;
            Site agent = Agent(out agentName);
            Site member = Member(agent, out name);
            // The balance is set directly so that the 4 × 2 = 8 bet can be paid.
            Db.Execute("UPDATE [user] SET user_money=100 WHERE user_id=@u", "@u", name);
            Assert.Contains("\"status\":1", member.PostText("Mobile/Betting", Form("lotteryId", "1", "price", "2",
                "bettingList", "[{\"playModel\":\"after_2_direct\",\"totalBetting\":\"4\",\"unitPrice\":\"2\",\"selNums\":\"12,34\"}]")));
            // Bets are stored in a monthly table named lottery_bet_ plus the current year and
            // month as six digits.
            string order = Db.Scalar("SELECT order_id FROM lottery_bet_" + DateTime.Now.ToString("yyyyMM") + " WHERE user_id=@u", "@u", name).ToString();
            // the agent himself and his member: one query each
            Assert.Contains("<td>" + order + "</td>", agent.GetText("home/_GroupUserGameRecord"));
        }

        [Fact]
        public void TeamBetLogNamesTheTwoMonthsBeforeThisOne()
        {
            string agentName;
            // AddMonths crosses year ends, so in January last is December of the year before. The
            // page writes month numbers without padding.
            DateTime last = DateTime.Now.AddMonths(-1), before = DateTime.Now.AddMonths(-2);
            Assert.Contains("可查 " + before.Year + "年" + before.Month + "月、" + last.Year + "年" + last.Month + "月 与本月", Agent(out agentName).GetText("home/GroupBettingLog"));
        }

        [Fact]
        public void AgentCannotGiveARebateAboveHisOwn()
        {
            string agentName;
            Site agent = Agent(out agentName);
            string name = NewName("mb");
            // 0.049 is above the agent's 0.048, so the answer is an error and no user row is
            // created.
            Assert.Contains("用户返点选择错误", Add(agent, "3", name, "0.049"));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [user] WHERE user_id=@u", "@u", name)));
        }

        [Fact]
        public void AgentChangesADirectMembersRebate()
        {
            string agentName, name;
            Site agent = Agent(out agentName);
            Member(agent, out name);
            // This call takes the rebate as a percent: 4.7 here, where registration used 0.045.
            Assert.Contains("修改成功", agent.PostText("user/UpdateChildReturnPoint", Form("userId", name, "userType", "3", "returnPoint", "4.7")));
            // After the change to 4.7 the member's level is 12.
            Assert.Equal("12", Db.Scalar("SELECT user_level FROM [user] WHERE user_id=@u", "@u", name).ToString());
        }

        [Fact]
        public void LoadUserGivesRebatesInThePercentUpdateChildReturnPointTakes()
        {
            string agentName, name;
            Site agent = Agent(out agentName);
            Member(agent, out name);
            // LoadUser takes the numeric id column, not the user name.
            string json = agent.PostText("user/LoadUser", Form("id", Db.Scalar("SELECT id FROM [user] WHERE user_id=@u", "@u", name).ToString()));
            // 0.048 and 0.045 come back as 4.8 and 4.5. The maximum is a number, while the
            // member's rebate is a quoted string.
            Assert.Contains("\"maxReturnPoint\":4.8", json);
            Assert.Contains("\"returnPoint\":\"4.5\"", json);
        }

        [Fact]
        public void PromotionLinkPageShowsTheAgentsRegistrationLink()
        {
            string agentName;
            Site agent = Agent(out agentName);
            // a short link made earlier, so the page does not call the short-URL service
            Db.Execute("UPDATE [user] SET tuiguang_short_url=N'http://s.example/x1' WHERE user_id=@u", "@u", agentName);
            // user_number is the intr parameter of the registration link.
            string number = Db.Scalar("SELECT user_number FROM [user] WHERE user_id=@u", "@u", agentName).ToString();
            string page = agent.GetText("user/Marketing");
            Assert.Contains("/home/regiest?intr=" + number + "\">", page);
            Assert.Contains("http://s.example/x1", page);
        }
    }
}
