/*
 * Checks registration, login, account settings and bank-card binding through Site browsers, then
 * reads the database to confirm what each request stored or left unchanged. Most tests start from
 * Site.Member, a logged-in fresh member. A new Site is used when a request must come from outside
 * that session. Login posts to Login/Login with an optional captcha and returns the raw answer,
 * such as suc, fail or verCodefail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SSCMobile.Tests
{
    public class UserTests
    {
        /// <summary>
        /// Pairs consecutive arguments as name and value. A trailing name is dropped, and a
        /// repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }

        private static string Login(Site site, string user, string password, string code = null)
        {
            // A null code is sent as an empty validcode field.
            return site.PostText("Login/Login", Form("username", user, "password", password, "validcode", code ?? ""));
        }

        [Fact]
        public void RegisterCreatesAMemberUnderTheDefaultTopAgent()
        {
            Site site = new Site();
            // With an empty intr, the registration page shows 10214, yet the member made here gets
            // a different user_number.
            Assert.Contains("10214", site.GetText("Login/Regiest?intr="));
            string name = "r" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string json = site.PostText("Login/ajaxRegisterXB", Form("userId", name, "password", "abc123", "password_confirm", "abc123",
                "out_password", "fund123", "email", "r@example.com", "phone", "13800000000", "agree", "1"));
            Assert.Contains("\"Key\":\"ok\"", json);
            DataRow row = Db.Query("SELECT * FROM [user] WHERE user_id=@u", "@u", name).Rows[0];
            // Without an invite code, the member is placed under topagent as type 3 at level 1.
            Assert.Equal("topagent", row["user_up"].ToString());
            Assert.Equal("3", row["user_type"].ToString());
            Assert.Equal("1", row["user_level"].ToString());
            Assert.NotEqual("10214", row["user_number"].ToString());
        }

        [Fact]
        public void LoginSetsTheTokenCookieStoredOnTheUser()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.NotNull(site.Token);
            // The cookie equals the token stored on the user row, and exactly one successful login
            // is logged.
            Assert.Equal(site.Token, Db.Scalar("SELECT token FROM [user] WHERE user_id=@u", "@u", name).ToString());
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [system_log] WHERE user_id=@u AND log_type='登录成功'", "@u", name)));
        }

        [Fact]
        public void DesktopAccountPageIsServedOnTheWwwHost()
        {
            string name;
            Site site = Site.Member(out name);
            // A separate client shares the member's cookies so that the Host header can be set for
            // this one request.
            using (HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = site.Cookies, AllowAutoRedirect = false }) { BaseAddress = Site.Root })
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "UserAccount/Index");
                request.Headers.Host = "www.example.com";
                request.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0");
                HttpResponseMessage response = http.SendAsync(request).Result;
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains(name, response.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            string name;
            Site.Member(out name);
            Site other = new Site();
            // From a fresh browser, a wrong password answers fail and sets no token.
            Assert.Equal("fail", Login(other, name, "wrong1"));
            Assert.Null(other.Token);
        }

        [Fact]
        public void LogoutClearsTheCookie()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Contains("安全中心", site.GetText("security/Index"));
            // The response is ignored; only the cookie and the page afterwards are checked.
            site.Get("Login/OutLogin");
            Assert.Null(site.Token);
            // After logout, the page still answers with a success status, but without 安全中心.
            Assert.DoesNotContain("安全中心", site.GetText("security/Index"));
        }

        [Fact]
        public void ChangedPasswordsReplaceTheOldOnes()
        {
            string name;
            Site site = Site.Member(out name);
            // Answers are JSON strings, hence the quotes.
            Assert.Equal("\"原密码错误\"", site.PostText("Login/ChangePassword", Form("oldPwd", "bad123", "newPwd1", "new123", "newPwd2", "new123")));
            Assert.Equal("\"修改密码成功\"", site.PostText("Login/ChangePassword", Form("oldPwd", Site.MemberPassword, "newPwd1", "new123", "newPwd2", "new123")));
            // From fresh browsers, the old password now fails and the new one works.
            Assert.Equal("fail", Login(new Site(), name, Site.MemberPassword));
            Assert.Equal("suc", Login(new Site(), name, "new123"));

            // the login above replaced this browser's session: log in again before the fund password
            Assert.Equal("suc", Login(site, name, "new123"));
            Assert.Equal("\"资金修改密码成功\"", site.PostText("Login/ChangeFundPassword", Form("oldPwd", Site.MemberFundPassword, "newPwd1", "fund456", "newPwd2", "fund456")));
            // Once changed, the old fund password is refused.
            Assert.Equal("\"原资金密码错误\"", site.PostText("Login/ChangeFundPassword", Form("oldPwd", Site.MemberFundPassword, "newPwd1", "fund789", "newPwd2", "fund789")));
        }

        [Fact]
        public void CaptchaIsAPngAndAWrongCodeIsRefused()
        {
            string name;
            Site.Member(out name);
            Site site = new Site();
            var image = site.Get("Login/GetValidateCode");
            Assert.Equal("image/png", image.Content.Headers.ContentType.MediaType);
            byte[] png = image.Content.ReadAsByteArrayAsync().Result;
            // Only the first four bytes are compared: the start of the PNG signature, 0x89 then P,
            // N, G.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            // A made-up code with the right password is refused, and no token is set.
            Assert.Equal("verCodefail", Login(site, name, Site.MemberPassword, "xxxxx"));
            Assert.Null(site.Token);
        }

        [Theory]
        [InlineData("ab", "abc123", "用户名只能是4-20位的字母和数字")]
        [InlineData("user_name!", "abc123", "用户名只能是4-20位的字母和数字")]
        [InlineData("okname1", "abc", "密码只能是6-20位的字母或数字")]
        public void RegistrationRefusesBadFormats(string user, string password, string message)
        {
            // Each case breaks one rule: a 2-character name, a name with _ and !, or a 3-character
            // password.
            string json = new Site().PostText("Login/AjaxRegister", Form("username", user, "password", password, "password_confirm", password,
                "mobile_code", "13800000000", "verify_code", "00000"));
            Assert.Contains(message, json);
        }

        [Fact]
        public void DesktopRegisterFormSendsWhatTheRegistrationReads()
        {
            Site site = new Site();
            string page = site.GetText("Default/Register");
            Dictionary<string, string> form = Form("username", "f" + Guid.NewGuid().ToString("N").Substring(0, 12), "password", "abc123", "password_confirm", "abc123",
                "mobile_code", "13800000000", "email", "f@example.com", "verify_code", "xxxxx");
            // Every field the test posts must appear as an input name on the page, and the invite
            // field carries 10214.
            foreach (string name in form.Keys) Assert.Contains("name=\"" + name + "\"", page);
            Assert.Contains("name=\"invite_code\" value=\"10214\"", page);
            // every field passes, up to the captcha that only the image shows
            Assert.Contains("验证码错误", site.PostText("Login/AjaxRegister", form));
        }

        [Fact]
        public void DesktopRegistrationWithoutTheCodeIsRefused()
        {
            string name = "c" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // With an empty vercode the request is refused, and no user row is made.
            Assert.Contains("verCodefail", new Site().PostText("home/SubmitRegiest", Form("Username", name, "UserPassword", "abc123",
                "Email", "c@example.com", "IntrCookie", "10214", "vercode", "")));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [user] WHERE user_id=@u", "@u", name)));
        }

        [Fact]
        public void MemberDetailShowsOnlyTheMembersOwnDetails()
        {
            string name, other;
            Site site = Site.Member(out name);
            Site.Member(out other);
            Assert.Contains(name + "@example.com", site.GetText("home/MemberDetail?username=" + name));
            Assert.DoesNotContain(other + "@example.com", site.GetText("home/MemberDetail?username=" + other));
        }

        [Fact]
        public void DuplicateUsernameIsRefused()
        {
            string name;
            Site.Member(out name);
            // The upper-case copy of an existing name is refused, so the name check ignores case.
            string json = new Site().PostText("Login/ajaxRegisterXB", Form("userId", name.ToUpper(), "password", "abc123", "password_confirm", "abc123",
                "out_password", "fund123", "email", "d@example.com", "agree", "1"));
            Assert.Contains("该用户名已经存在", json);
        }

        private static string BindCard(Site site, string number, string fundPassword)
        {
            // Posts the number and the fund password twice each, as value and confirmation.
            return site.PostText("UserAccount/BindUserCard", Form("BankType", "中国工商银行", "AccName", "张三", "AccNo", number, "AccNo_Confirm", number,
                "FundPassword", fundPassword, "FundPassword_Confirm", fundPassword));
        }

        [Fact]
        public void AccountInfoShowsTheBalanceAndKeepsThePreferences()
        {
            string name;
            Site site = Site.Member(out name, 120);
            // A balance of 120 with bet_money 20 must show 120 − 20 = 100 available, on the page
            // and in RefreshGamePointData.
            Db.Execute("UPDATE [user] SET bet_money=20 WHERE user_id=@u", "@u", name);
            string page = site.GetText("home/UserInfo");
            Assert.Contains(name, page);
            Assert.Contains("<td>100.0000</td>", page);
            Assert.Contains("\"availableMoney\":100", site.GetText("home/RefreshGamePointData"));

            // check_bet_alert 0 is written to is_bet_alert, and the left side setting is stored as
            // given in user_settings.
            Assert.Contains("设置成功", site.PostText("user/UserSetting", Form("Setting_type", "check_bet_alert", "Setting_value", "0")));
            Assert.Equal("0", Db.Scalar("SELECT is_bet_alert FROM [user] WHERE user_id=@u", "@u", name).ToString());
            Assert.Equal("\"OK\"", site.PostText("home/SetUserLeftSideSetting", Form("setting", "1,3")));
            Assert.Equal("1,3", Db.Scalar("SELECT attribute_value FROM user_settings WHERE user_id=@u AND category='UserLeftSideSetting'", "@u", name).ToString());
        }

        [Fact]
        public void DeliveryAddressIsSavedAndShownMasked()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Contains("登记成功", site.PostText("home/UserAddress", Form("username", "张三", "mobile", "13812345678", "address", "北京市朝阳区建国路88号")));
            // The page masks the middle four digits of the phone, while the stored row keeps it in
            // full.
            Assert.Contains("138****5678", site.GetText("UserAccount/ChangeUserAddress"));
            DataRow row = Db.Query("SELECT * FROM register_record WHERE user_id=@u", "@u", name).Rows[0];
            Assert.Equal("13812345678", row["phone"].ToString());
            Assert.Equal("北京市朝阳区建国路88号", row["address"].ToString());
        }

        [Fact]
        public void MaskedAddressSentBackIsRefused()
        {
            string name;
            Site site = Site.Member(out name);
            // Stores the full phone through the other address endpoint first.
            site.PostText("user/UserAddress", Form("flag", "update", "realUserName", "张三", "userTel", "13812345678", "address", "北京市朝阳区建国路88号"));
            // Sending the masked phone back is refused, and the stored phone stays the same.
            Assert.Contains("请重新填写联系电话", site.PostText("home/UserAddress", Form("username", "张三", "mobile", "138****5678", "address", "上海")));
            Assert.Equal("13812345678", Db.Scalar("SELECT phone FROM register_record WHERE user_id=@u", "@u", name).ToString());
        }

        [Fact]
        public void BoundCardIsShownMasked()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Equal("False", site.GetText("UserAccount/IsBindCard"));
            // Eight hex characters of the member's name sit between 6222 and 1234, making a unique
            // 16-character number. The detail page shows it with the middle eight masked.
            Assert.Equal("恭喜，银行卡绑定成功！", BindCard(site, "6222" + name.Substring(1, 8) + "1234", Site.MemberFundPassword));
            Assert.Equal("True", site.GetText("UserAccount/IsBindCard"));
            Assert.Contains("6222********1234", site.GetText("UserAccount/ShowCardDetail"));
            Assert.Equal("6222" + name.Substring(1, 8) + "1234", Db.Scalar("SELECT bank_number FROM [user] WHERE user_id=@u", "@u", name).ToString());
        }

        [Fact]
        public void CardWithAWrongFundPasswordIsRefused()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Equal("资金密码错误", BindCard(site, "6222" + name, "wrong1"));
            // A wrong fund password leaves no bank number stored.
            Assert.Equal("", Db.Scalar("SELECT ISNULL(bank_number,'') FROM [user] WHERE user_id=@u", "@u", name).ToString());
        }

        [Fact]
        public void CardBoundByAnotherUserIsRefused()
        {
            string first, second;
            // The first member binds 6222 plus his name. The second then tries the same number
            // through a different endpoint and gets hasbind.
            BindCard(Site.Member(out first), "6222" + first, Site.MemberFundPassword);
            Site site = Site.Member(out second);
            Assert.Equal("\"hasbind\"", site.PostText("home/UpdateBankInfo", Form("bankInfoPayType", "招商银行", "bankInfoUserName", "李四",
                "bankInfoNum", "6222" + first, "bankPassword", Site.MemberFundPassword)));
            Assert.Equal("", Db.Scalar("SELECT ISNULL(bank_number,'') FROM [user] WHERE user_id=@u", "@u", second).ToString());
        }

        [Fact]
        public void ReferralLinkIsWithheldFromAMemberWithoutRecharges()
        {
            string name;
            Site site = Site.Member(out name);
            // A fresh member has no recharges, so the page is shown but without the
            // register.aspx?reid= link.
            string page = site.GetText("Recomment/Index");
            Assert.Contains("推荐有奖", page);
            Assert.DoesNotContain("register.aspx?reid=", page);
        }
    }
}
