/*
 * Exercises the member money flows end to end: withdrawals, bank-transfer and scan-pay deposits,
 * and the funds history pages. Each test starts from a member made by Site.Member, either directly
 * or through MemberWithCard, and posts forms built by Form. It then checks both the answer text
 * and the stored rows through Balance, Orders and direct queries. Refusal tests assert that the
 * balance, and where checked the order table, are left as they were. The scan-pay test calls the
 * service at RechargeUrl to pay an order between two status checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SSCMobile.Tests
{
    public class MoneyTests
    {
        /// <summary>
        /// The recharge service stand-in (stubs/Recharge), where a test pays a scan-pay order
        /// </summary>
        private static readonly string RechargeUrl = Environment.GetEnvironmentVariable("RECHARGE_URL") ?? "http://127.0.0.1:8091/";

        /// <summary>
        /// Reads the arguments as name, value, name, value. The i + 1 bound drops a trailing name
        /// that has no value, and a repeated name keeps its last value, so Form("a","1","b") gives
        /// only a=1.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }

        /// <summary>
        /// A fresh member with the given balance and a bound bank card
        /// </summary>
        private static Site MemberWithCard(out string name, decimal money)
        {
            Site site = Site.Member(out name, money);
            // The card number is built from the member's name, so each member binds a different
            // number. The withdrawal page is later expected to show it starting with 622 followed
            // by asterisks.
            string card = "6222" + name;
            // The same number fills both the number and confirmation fields.
            // Site.MemberFundPassword fills both password fields, and Withdraw later sends the
            // same value. Setup stops at once if the success text is missing.
            Assert.Contains("绑定成功", site.PostText("UserAccount/BindUserCard", Form("BankType", "中国工商银行", "AccName", "张三", "AccNo", card, "AccNo_Confirm", card,
                "FundPassword", Site.MemberFundPassword, "FundPassword_Confirm", Site.MemberFundPassword)));
            return site;
        }

        /// <summary>
        /// Sends money and fundPassword exactly as given, so tests can post a too-small amount or a
        /// wrong password and inspect the raw answer text.
        /// </summary>
        private static string Withdraw(Site site, string money, string fundPassword)
        {
            return site.PostText("emaildeposit/platwithdraw", Form("flag", "withdraw", "money", money, "secpass", fundPassword));
        }

        private static decimal Balance(string name)
        {
            // Passes a user_money query for the member to Db.Scalar and converts the result to
            // decimal. Tests compare it with m-suffixed literals.
            return Convert.ToDecimal(Db.Scalar("SELECT user_money FROM [user] WHERE user_id=@u", "@u", name));
        }

        private static DataTable Orders(string name)
        {
            // Orders sit in a per-month table whose name ends in the current year and month as
            // yyyyMM. Rows come back ordered by id, so Rows[0] is the member's first order.
            return Db.Query("SELECT * FROM money_order_" + DateTime.Now.ToString("yyyyMM") + " WHERE user_id=@u ORDER BY id", "@u", name);
        }

        [Fact]
        public void WithdrawalDebitsTheBalanceAndRecordsAPendingOrder()
        {
            string name;
            Site site = MemberWithCard(out name, 500);
            // Before any money moves, the withdrawal page must show the bound card in masked form.
            Assert.Contains("622**", site.GetText("emaildeposit/platwithdraw"));
            Assert.Contains("\"result\":true", Withdraw(site, "150", Site.MemberFundPassword));

            // 500 less the 150 withdrawn leaves 350. The same figure must appear as the order's
            // user_money snapshot below.
            Assert.Equal(350m, Balance(name));
            DataRow order = Orders(name).Rows[0];
            Assert.Equal("1", order["order_type"].ToString());
            // The order stores the debit as a negative amount. Its status is 否, the value this
            // test expects for a pending order.
            Assert.Equal(-150m, Convert.ToDecimal(order["order_money"]));
            Assert.Equal(350m, Convert.ToDecimal(order["user_money"]));
            Assert.Equal("否", order["status"].ToString());
            // The report row holds the withdrawn amount as a positive 150.
            Assert.Equal(150m, Convert.ToDecimal(Db.Scalar("SELECT tixian FROM report WHERE user_id=@u", "@u", name)));
            // Only the ending of [user].tixian is checked. WithdrawalsEndWhenTheDailyCountIsUsed
            // writes the same column as month-day followed by |0.
            Assert.EndsWith("|2", Db.Scalar("SELECT tixian FROM [user] WHERE user_id=@u", "@u", name).ToString());
        }

        [Fact]
        public void WithdrawalWithAWrongFundPasswordIsRefused()
        {
            string name;
            Site site = MemberWithCard(out name, 500);
            // The wrong password must be refused before anything is debited, so the balance stays
            // at 500.
            Assert.Contains("资金密码错误", Withdraw(site, "150", "wrong1"));
            Assert.Equal(500m, Balance(name));
        }

        [Fact]
        public void WithdrawalBelowTheMinimumIsRefused()
        {
            string name;
            Site site = MemberWithCard(out name, 500);
            // 99 is one below the 100 named in the refusal text, making it the largest amount that
            // should be refused.
            Assert.Contains("最低为100元", Withdraw(site, "99", Site.MemberFundPassword));
            Assert.Equal(500m, Balance(name));
        }

        [Fact]
        public void WithdrawalAboveTheAvailableBalanceIsRefused()
        {
            string name;
            Site site = MemberWithCard(out name, 300);
            // A bet_money of 200 against a balance of 300 leaves 100 available, which is below the
            // 150 asked. The refusal therefore comes from the bet amount, not from the balance
            // alone.
            Db.Execute("UPDATE [user] SET bet_money=200 WHERE user_id=@u", "@u", name);
            Assert.Contains("可用余额不足", Withdraw(site, "150", Site.MemberFundPassword));
            Assert.Equal(300m, Balance(name));
            // A refused withdrawal must not write an order row.
            Assert.Equal(0, Orders(name).Rows.Count);
        }

        [Fact]
        public void WithdrawalNeedsABoundCard()
        {
            string name;
            // No card is bound here, so both the page and the post must answer with the no-card
            // text.
            Site site = Site.Member(out name, 500);
            Assert.Contains("尚未绑定银行卡", site.GetText("emaildeposit/platwithdraw"));
            Assert.Contains("尚未绑定银行卡", Withdraw(site, "150", Site.MemberFundPassword));
        }

        [Fact]
        public void WithdrawalsEndWhenTheDailyCountIsUsed()
        {
            string name;
            Site site = MemberWithCard(out name, 500);
            // The value is today's month and day followed by |0. The test expects this to leave no
            // withdrawal for today, so the next one fails with the used-up text.
            Db.Execute("UPDATE [user] SET tixian=@t WHERE user_id=@u", "@t", DateTime.Now.Month + "-" + DateTime.Now.Day + "|0", "@u", name);
            Assert.Contains("提款次数已用完", Withdraw(site, "150", Site.MemberFundPassword));
            Assert.Equal(500m, Balance(name));
        }

        [Fact]
        public void BankTransferPageShowsAReceivingAccountOfTheMembersTier()
        {
            string name;
            Site site = Site.Member(out name);
            // tag chooses the bank. The page must show that bank's receiving account together with
            // the member's user_number.
            string page = site.GetText("emaildeposit/chongzhi?tag=abc");
            Assert.Contains("6228480000000000002", page);
            // user_number is read from [user] because the test holds only the member's name.
            Assert.Contains(Db.Scalar("SELECT user_number FROM [user] WHERE user_id=@u", "@u", name).ToString(), page);
        }

        [Fact]
        public void BankTransferPageShowsTheChosenBank()
        {
            string name;
            Site site = Site.Member(out name);
            // Two tags on the same route must lead to two different receiving accounts.
            Assert.Contains("6227000000000000003", site.GetText("emaildeposit/chongzhi?tag=ccb"));
            Assert.Contains("6221880000000000009", site.GetText("emaildeposit/chongzhi?tag=psbc"));
        }

        [Fact]
        public void DepositPagesOfATierWithoutItsOwnBankShowAnotherTiersAccount()
        {
            string name;
            Site site = Site.Member(out name);
            // With the member moved to tier Z, the abc page must still show the same account as in
            // the default-tier test. The online page must still give a deposit link.
            Db.Execute("UPDATE [user] SET bank_ceng=N'Z' WHERE user_id=@u", "@u", name);
            Assert.Contains("6228480000000000002", site.GetText("emaildeposit/chongzhi?tag=abc"));
            Assert.Contains("http://127.0.0.1:8080/emaildeposit/zhifuChat", site.GetText("emaildeposit/online"));
        }

        [Fact]
        public void ScanPayOrderIsCreditedOnlyOnceItIsPaid()
        {
            string name;
            Site site = Site.Member(out name, 100);
            // 88.5 checks that a fractional amount survives the flow. 100 + 88.5 gives the 188.5
            // checked at the end.
            string created = site.PostText("emaildeposit/doZhifuChat", Form("money", "88.5"));
            Assert.Contains("\"webCode\":\"ok\"", created);
            // The flow number is looked up in pay_yolly by member name. It must also appear in the
            // create answer, since the check calls send it back.
            string flow = Db.Scalar("SELECT RSPFLOWNUMBER FROM pay_yolly WHERE PAYMENTNAME=@u", "@u", name).ToString();
            Assert.Contains(flow, created);

            // Before payment, the check must answer with the in-progress text and leave the
            // balance at 100.
            Assert.Contains("处理中", site.PostText("emaildeposit/checkZhifu", Form("flowNumber", flow)));
            Assert.Equal(100m, Balance(name));

            using (HttpClient stub = new HttpClient())
                Assert.Equal("ok", stub.GetStringAsync(RechargeUrl + "pay?flowNumber=" + flow).Result);
            // The check is repeated after payment. Both calls must report success, but the single
            // order row and the 188.5 balance show that only one credit happened.
            Assert.Contains("充值成功", site.PostText("emaildeposit/checkZhifu", Form("flowNumber", flow)));
            Assert.Contains("充值成功", site.PostText("emaildeposit/checkZhifu", Form("flowNumber", flow)));

            Assert.Equal(188.5m, Balance(name));
            DataRow order = Orders(name).Rows[0];
            Assert.Equal("6", order["order_type"].ToString());
            Assert.Equal(88.5m, Convert.ToDecimal(order["order_money"]));
            Assert.Equal(1, Orders(name).Rows.Count);
            Assert.Equal("2", Db.Scalar("SELECT RSPSTATUS FROM pay_yolly WHERE RSPFLOWNUMBER=@f", "@f", flow).ToString());
        }

        [Fact]
        public void ScanPayBelowTheMinimumIsRefused()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Contains("最低 10 元", site.GetText("emaildeposit/online_wechat"));
            // 5 is under the minimum of 10 shown on the page. A refused request must leave no
            // pay_yolly row for the member.
            Assert.Contains("最少的充值金额为:10", site.PostText("emaildeposit/doZhifuChat", Form("money", "5")));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM pay_yolly WHERE PAYMENTNAME=@u", "@u", name)));
        }

        [Fact]
        public void BankTransferDepositClaimIsRecorded()
        {
            string name;
            Site site = Site.Member(out name);
            // The transfer page carries the bank name in a recharge_banktype field, which the
            // claim form then posts back unchanged.
            Assert.Contains("name=\"recharge_banktype\" value=\"中国农业银行\"", site.GetText("emaildeposit/chongzhi?tag=abc"));
            Assert.Contains("尽快为您入款", site.PostText("home/submit_recharge", Form("recharge_banktype", "中国农业银行", "trade_from", "中国农业银行",
                "recharge_amount", "300", "recharge_accountname", "张三", "recharge_accountno", "6228001")));
            // The claim goes to money_receive, not the monthly order table. It keeps the posted
            // amount and account name, with status 否 as for a pending withdrawal.
            DataRow claim = Db.Query("SELECT * FROM money_receive WHERE user_id=@u", "@u", name).Rows[0];
            Assert.Equal(300m, Convert.ToDecimal(claim["amount"]));
            Assert.Equal("张三", claim["acc_name"].ToString());
            Assert.Equal("否", claim["status"].ToString());
        }

        [Fact]
        public void FundsHistoryListsTheOrdersOfADateRange()
        {
            string name;
            Site site = MemberWithCard(out name, 500);
            // The withdrawal's answer is not asserted here, but every listing below depends on it
            // having gone through.
            Withdraw(site, "150", Site.MemberFundPassword);
            // The range runs from today to tomorrow, so today's order falls inside whether the end
            // date is inclusive or exclusive.
            string today = "start=" + DateTime.Today.ToString("yyyy-MM-dd") + "&end=" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // The HTML list prints amounts with four decimals, while FundingList's JSON below uses
            // two, as -150.00 and 350.00.
            Assert.Contains("<td>-150.0000</td>", site.GetText("home/OrderList?type=withdraw&" + today));
            // A range in a past month must list no orders at all.
            Assert.Contains("共 0 条", site.GetText("home/OrderList?type=withdraw&start=2020-01-01&end=2020-01-31"));
            Assert.Contains("\"order_money\":\"-150.00\",\"user_money\":\"350.00\"", site.GetText("UserAccount/FundingList"));
        }

        [Fact]
        public void BalanceLogFormAsksForTodaysStatement()
        {
            string name;
            Site site = MemberWithCard(out name, 500);
            Withdraw(site, "150", Site.MemberFundPassword);
            // Start and end are taken from the form's prefilled values, so the statement covers
            // exactly the range the page proposes. The pattern needs start to come before end in
            // the markup.
            Match form = Regex.Match(site.GetText("home/UserBalanceLog"), "name=\"start\" value=\"([^\"]+)\".*name=\"end\" value=\"([^\"]+)\"");
            Assert.Contains("<td>-150.0000</td>", site.GetText("home/UserProfitLossDetail?start=" + form.Groups[1].Value + "&end=" + form.Groups[2].Value));
        }
    }
}
