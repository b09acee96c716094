/*
 * Exercises the site's third-party game routes: launching AG, PT, MG, BBIN and poker games, moving
 * money between the main balance and a platform wallet, and listing platform bets. Launch URLs are
 * expected to start with PlatformsUrl, and Play uses the same service to play a round on a
 * platform account. Transfers are checked on three sides: the answer, the main balance through
 * Balance, and the order rows through Orders. Tests that need a platform account open that
 * platform's page first, since the opening test shows this fills the member's platform id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SSCMobile.Tests
{
    /// <summary>
    /// Third-party game platforms (J32-J37) through the site, against the platforms stand-in (stubs/Platforms)
    /// </summary>
    public class PlatformTests
    {
        /// <summary>
        /// The platforms stand-in, where a test plays a round on a platform account
        /// </summary>
        private static readonly string PlatformsUrl = Environment.GetEnvironmentVariable("PLATFORMS_URL") ?? "http://127.0.0.1:8090/";

        /// <summary>
        /// Reads the arguments as name and value pairs. A trailing name with no value is dropped,
        /// and a repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }

        private static decimal Balance(string name)
        {
            return Convert.ToDecimal(Db.Scalar("SELECT user_money FROM [user] WHERE user_id=@u", "@u", name));
        }

        private static DataTable Orders(string name)
        {
            // Orders come from the current month's table (yyyyMM suffix), ordered by id, so
            // Rows[0] is the earliest.
            return Db.Query("SELECT * FROM money_order_" + DateTime.Now.ToString("yyyyMM") + " WHERE user_id=@u ORDER BY id", "@u", name);
        }

        /// <summary>
        /// Only the account is URL-escaped. bet and win are appended with default decimal
        /// formatting, and the service's raw answer is returned.
        /// </summary>
        private static string Play(string platform, string account, decimal bet, decimal win)
        {
            using (HttpClient http = new HttpClient())
                return http.GetStringAsync(PlatformsUrl + "play?platform=" + platform + "&user=" + Uri.EscapeDataString(account) + "&bet=" + bet + "&win=" + win).Result;
        }

        /// <summary>
        /// Living/submitTransfer between the main balance (0) and BBIN (10); the 10-second throttle cookie is set back first
        /// </summary>
        private static string BbinTransfer(Site site, string from, string to, int money)
        {
            // Without this cookie, the second transfer in the round-trip test would follow the
            // first within the throttle window.
            site.Cookies.Add(Site.Root, new Cookie("TransferTime", "2000-01-01 00:00:00"));
            return site.PostText("Living/submitTransfer", Form("MoneyFrom", from, "MoneyTo", to, "Money", money.ToString()));
        }

        [Fact]
        public void OpeningEachPlatformMakesItsPlayerAndAnswersAGameUrl()
        {
            string name;
            Site site = Site.Member(out name, 100);

            // The launch URL's loginname is ssc_ plus the lower-cased member name, which is the
            // same account AgBetRecordsListWhatThePlatformHolds plays on.
            JObject ag = JObject.Parse(site.GetText("AG/GetAGPlayUrl?gameType=1"));
            Assert.Equal("ok", (string)ag["Key"]);
            Assert.StartsWith(PlatformsUrl + "ag/game?loginname=ssc_" + name.ToLower(), (string)ag["Value"]);

            // PT answers with a redirect instead of JSON, and opening it must fill
            // [user].pt_user_id.
            HttpResponseMessage pt = site.Get("PT/ptPlayForward?playCode=");
            Assert.Equal(HttpStatusCode.Redirect, pt.StatusCode);
            Assert.StartsWith(PlatformsUrl + "pt/PTPlayLogin.aspx?ptUserId=", pt.Headers.Location.ToString());
            // ISNULL turns a missing id into '', so this one check rejects both null and empty.
            Assert.NotEqual("", Db.Scalar("SELECT ISNULL(pt_user_id,'') FROM [user] WHERE user_id=@u", "@u", name).ToString());

            HttpResponseMessage mg = site.Get("MG/MGPlayForward?Item_ID=1002&App_ID=1001");
            Assert.StartsWith(PlatformsUrl + "mg/game?", mg.Headers.Location.ToString());

            // page=4 must give the live hall, matching page_site=live. The user id in the URL is
            // read back from [user].bbin_user_id.
            string bbin = site.GetText("Living/Login?page=4");
            string bbinUser = Db.Scalar("SELECT bbin_user_id FROM [user] WHERE user_id=@u", "@u", name).ToString();
            Assert.Contains(PlatformsUrl + "bbin/game?username=" + bbinUser + "&page_site=live", bbin);
        }

        [Fact]
        public void MgGameIsLaunchedWithThePlayersOwnToken()
        {
            string name;
            Site site = Site.Member(out name);
            HttpResponseMessage mg = site.Get("MG/MGPlayForward?Item_ID=1002&App_ID=1001");
            // The token is escaped the way the URL must carry it. The trailing & stops a longer
            // token from passing as a prefix match.
            Assert.Contains("token=" + Uri.EscapeDataString(site.Token) + "&", mg.Headers.Location.ToString());
        }

        [Fact]
        public void SportsPagesLeadToTheBbinBallHall()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Contains("href=\"/Living/Login?page=1\"", site.GetText("home/SportIndex"));
            Assert.Contains("href=\"/Living/Login?page=1\"", site.GetText("Default/Sports"));
            // Both sports pages must link to page 1 of the BBIN login, and that page's URL must
            // name the Ball hall.
            Assert.Contains("&page_site=Ball", site.GetText("Living/Login?page=1"));
        }

        [Fact]
        public void AgLoginVerificationAnswersTheMembersGameUrl()
        {
            string name;
            Site site = Site.Member(out name);
            // the request comes on several lines
            string request = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<request action=\"client_loginVerf\">\n<element id=\"7\">\n"
                + "<properties name=\"pcode\">SSC</properties>\n<properties name=\"session_token\">" + site.Token + "</properties>\n"
                + "<properties name=\"gametype\">1</properties>\n</element>\n</request>\n";
            // No member cookies are sent: the session token travels inside the XML, and the answer
            // must still name this member's game URL.
            using (HttpClient http = new HttpClient { BaseAddress = Site.Root })
            {
                string answer = http.PostAsync("AG/client_NoticeTranferVerf", new StringContent(request, System.Text.Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
                Assert.Contains("<properties name=\"status\">0</properties>", answer);
                // Inside the XML answer, the & between query parameters is written as &amp;.
                Assert.Contains("ag/game?loginname=ssc_" + name.ToLower() + "&amp;gameType=1", answer);
            }
        }

        [Fact]
        public void BbinTransferMovesTheAmountToThePlatformWalletAndBack()
        {
            string name;
            Site site = Site.Member(out name, 500);
            site.GetText("Living/Login?page=4");

            // 0 is the main balance and 10 is BBIN. Moving 100 in leaves 400 and a wallet of 100;
            // moving 40 back gives 440 and 60.
            Assert.Equal("\"suc\"", BbinTransfer(site, "0", "10", 100));
            Assert.Equal(400m, Balance(name));
            Assert.Equal("document.write(\"100\");", site.GetText("Living/CheckUsrBalance"));

            Assert.Equal("\"suc\"", BbinTransfer(site, "10", "0", 40));
            Assert.Equal(440m, Balance(name));
            Assert.Equal("document.write(\"60\");", site.GetText("Living/CheckUsrBalance"));

            // Each move writes one order: -100 for the first, then +40 with the 440 balance after
            // it.
            DataTable orders = Orders(name);
            Assert.Equal(2, orders.Rows.Count);
            Assert.Equal("5", orders.Rows[0]["order_type"].ToString());
            Assert.Equal(-100m, Convert.ToDecimal(orders.Rows[0]["order_money"]));
            Assert.Equal(40m, Convert.ToDecimal(orders.Rows[1]["order_money"]));
            Assert.Equal(440m, Convert.ToDecimal(orders.Rows[1]["user_money"]));
        }

        [Fact]
        public void BbinTransferAboveTheBalanceIsRefused()
        {
            string name;
            Site site = Site.Member(out name, 500);
            site.GetText("Living/Login?page=4");

            // 600 is over the 500 balance, so neither the main balance nor the BBIN wallet
            // changes.
            Assert.Contains("余额不足", BbinTransfer(site, "0", "10", 600));
            Assert.Equal(500m, Balance(name));
            Assert.Equal("document.write(\"0\");", site.GetText("Living/CheckUsrBalance"));
        }

        [Fact]
        public void BbinTransfersSentTogetherFromTwoDevicesTakeTheBalanceOnlyOnce()
        {
            string name;
            Site site = Site.Member(out name, 100);
            site.GetText("Living/Login?page=4");
            // Four Sites carry the member's token as a cookie and act as separate devices of the
            // same member.
            Site[] devices = new Site[4];
            for (int i = 0; i < devices.Length; i++)
            {
                devices[i] = new Site();
                devices[i].Cookies.Add(Site.Root, new Cookie("token", site.Token));
            }
            string[] answers = new string[devices.Length];
            // All four ask for 60 of a 100 balance at once. Only one request can fit, so exactly
            // one "suc" is expected, leaving 40 in the main balance and 60 in BBIN.
            System.Threading.Tasks.Parallel.For(0, devices.Length, i =>
                answers[i] = devices[i].PostText("Living/submitTransfer", Form("MoneyFrom", "0", "MoneyTo", "10", "Money", "60")));
            Assert.Single(answers, a => a == "\"suc\"");
            Assert.Equal(40m, Balance(name));
            Assert.Equal("document.write(\"60\");", site.GetText("Living/CheckUsrBalance"));
        }

        [Fact]
        public void GenericTransferMovesMoneyToThePlatformAndBackAndReadsItsBalance()
        {
            string name;
            Site site = Site.Member(out name, 500);

            // ChangeMoney takes a signed amount: positive moves money into the platform and
            // negative moves it back. 200 in leaves 300, then -50 gives 350 and a platform balance
            // of 150.
            JObject into = JObject.Parse(site.GetText("Living/ChangeMoney?code=AG&money=200"));
            Assert.Equal("ok", (string)into["status"]);
            Assert.Equal(300m, (decimal)into["userMoney"]);
            Assert.Equal(200m, (decimal)into["money"]);

            JObject back = JObject.Parse(site.GetText("Living/ChangeMoney?code=AG&money=-50"));
            Assert.Equal("ok", (string)back["status"]);
            Assert.Equal(350m, Balance(name));

            JObject balance = JObject.Parse(site.GetText("Living/GetBalance?code=AG"));
            Assert.Equal(150m, (decimal)balance["money"]);
            Assert.Equal(350m, (decimal)balance["userMoney"]);

            // order_money is the change to the main balance, so it has the opposite sign to
            // ChangeMoney's money.
            DataTable orders = Orders(name);
            Assert.Equal(2, orders.Rows.Count);
            Assert.Equal(-200m, Convert.ToDecimal(orders.Rows[0]["order_money"]));
            Assert.Equal(50m, Convert.ToDecimal(orders.Rows[1]["order_money"]));
        }

        [Fact]
        public void GenericTransferAboveTheAvailableBalanceIsRefused()
        {
            string name;
            Site site = Site.Member(out name, 500);
            // A bet_money of 450 leaves 50 of the 500 available, below the 100 asked. The refusal
            // comes even though the balance alone would cover it.
            Db.Execute("UPDATE [user] SET bet_money=450 WHERE user_id=@u", "@u", name);

            JObject r = JObject.Parse(site.GetText("Living/ChangeMoney?code=AG&money=100"));
            Assert.Equal("error", (string)r["status"]);
            Assert.Contains("余额不足", (string)r["msg"]);
            Assert.Equal(500m, Balance(name));
        }

        [Fact]
        public void GenericTransferOutBeyondThePlatformWalletIsRefused()
        {
            string name;
            Site site = Site.Member(out name, 500);
            // After 100 goes in, the wallet holds 100, so taking 150 back is over it. The balance
            // stays at 400 and only the first order remains.
            site.GetText("Living/ChangeMoney?code=AG&money=100");

            JObject r = JObject.Parse(site.GetText("Living/ChangeMoney?code=AG&money=-150"));
            Assert.Equal("error", (string)r["status"]);
            Assert.Equal(400m, Balance(name));
            Assert.Single(Orders(name).Rows);
        }

        [Fact]
        public void PtBetRecordsListWhatThePlatformHolds()
        {
            string name;
            Site site = Site.Member(out name, 500);
            // Opening PT first fills pt_user_id, which the next line reads as the platform
            // account.
            site.Get("PT/ptPlayForward?playCode=");
            string ptUser = Db.Scalar("SELECT pt_user_id FROM [user] WHERE user_id=@u", "@u", name).ToString();
            Assert.Equal("ok", (string)JObject.Parse(site.GetText("Living/ChangeMoney?code=PT&money=100"))["status"]);
            // A round with a bet of 30 and a win of 10 on a wallet of 100 leaves 100 - 30 + 10 =
            // 80, the BALANCE the report row must show.
            Assert.Contains("\"result\":true", Play("PT", ptUser, 30, 10));

            string today = DateTime.Now.ToString("yyyy-MM-dd");
            JObject page = JObject.Parse(site.GetText("PT/loadPTUserBetReport?startDate=" + today + "&endDate=" + today));
            Assert.Equal(1, (int)page["total"]);
            Assert.Equal(ptUser, (string)page["rows"][0]["PLAYERNAME"]);
            Assert.Equal(30m, (decimal)page["rows"][0]["BET"]);
            Assert.Equal(80m, (decimal)page["rows"][0]["BALANCE"]);
        }

        [Fact]
        public void AgBetRecordsListWhatThePlatformHolds()
        {
            string name;
            Site site = Site.Member(out name, 500);
            site.GetText("Living/ChangeMoney?code=AG&money=100");
            // The AG account is ssc_ plus the lower-cased name, the same loginname the launch URL
            // carries.
            Assert.Contains("\"result\":true", Play("AG", "ssc_" + name.ToLower(), 20, 5));

            // This is called without date parameters, and the single round just played must be the
            // only row.
            JObject page = JObject.Parse(site.GetText("Gameinfo/queryAGBet"));
            Assert.Equal(1, (int)page["total"]);
            Assert.Equal(20m, (decimal)page["rows"][0]["betAmount"]);
        }

        [Fact]
        public void PokerLoginAnswersAGameUrl()
        {
            string name;
            Site site = Site.Member(out name);
            JObject r = JObject.Parse(site.PostText("Poker/LoginPoker", Form("typeId", "0")));
            Assert.Equal("ok", (string)r["Key"]);
            string account = Db.Scalar("SELECT poker_user_id FROM [user] WHERE user_id=@u", "@u", name).ToString();
            // The launch URL must carry the member's [user].poker_user_id as its account.
            Assert.StartsWith(PlatformsUrl + "poker/game?account=" + account, (string)r["Value"]);
        }

        [Fact]
        public void PokerLoginWithAnExpiredTokenAsksToLogInAgain()
        {
            Site site = new Site();
            // A token that matches no session must get Key login instead of an error or a game
            // URL.
            site.Cookies.Add(Site.Root, new Cookie("token", "no-such-token"));
            JObject r = JObject.Parse(site.PostText("Poker/LoginPoker", Form("typeId", "0")));
            Assert.Equal("login", (string)r["Key"]);
        }
    }
}
