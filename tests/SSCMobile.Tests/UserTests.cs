using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace SSCMobile.Tests
{
    public class UserTests
    {
        private static Dictionary<string, string> Form(params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }

        private static string Login(Site site, string user, string password, string code = null)
        {
            return site.PostText("Login/Login", Form("username", user, "password", password, "validcode", code ?? ""));
        }

        [Fact]
        public void RegisterCreatesAMemberUnderTheDefaultTopAgent()
        {
            Site site = new Site();
            Assert.Contains("10214", site.GetText("Login/Regiest?intr="));
            string name = "r" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string json = site.PostText("Login/ajaxRegisterXB", Form("userId", name, "password", "abc123", "password_confirm", "abc123",
                "out_password", "fund123", "email", "r@example.com", "phone", "13800000000", "agree", "1"));
            Assert.Contains("\"Key\":\"ok\"", json);
            DataRow row = Db.Query("SELECT * FROM [user] WHERE user_id=@u", "@u", name).Rows[0];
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
            Assert.Equal(site.Token, Db.Scalar("SELECT token FROM [user] WHERE user_id=@u", "@u", name).ToString());
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [system_log] WHERE user_id=@u AND log_type='登录成功'", "@u", name)));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            string name;
            Site.Member(out name);
            Site other = new Site();
            Assert.Equal("fail", Login(other, name, "wrong1"));
            Assert.Null(other.Token);
        }

        [Fact]
        public void LogoutClearsTheCookie()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Contains("安全中心", site.GetText("security/Index"));
            site.Get("Login/OutLogin");
            Assert.Null(site.Token);
            Assert.DoesNotContain("安全中心", site.GetText("security/Index"));
        }

        [Fact]
        public void ChangedPasswordsReplaceTheOldOnes()
        {
            string name;
            Site site = Site.Member(out name);
            Assert.Equal("\"原密码错误\"", site.PostText("Login/ChangePassword", Form("oldPwd", "bad123", "newPwd1", "new123", "newPwd2", "new123")));
            Assert.Equal("\"修改密码成功\"", site.PostText("Login/ChangePassword", Form("oldPwd", Site.MemberPassword, "newPwd1", "new123", "newPwd2", "new123")));
            Assert.Equal("fail", Login(new Site(), name, Site.MemberPassword));
            Assert.Equal("suc", Login(new Site(), name, "new123"));

            // the login above replaced this browser's session: log in again before the fund password
            Assert.Equal("suc", Login(site, name, "new123"));
            Assert.Equal("\"资金修改密码成功\"", site.PostText("Login/ChangeFundPassword", Form("oldPwd", Site.MemberFundPassword, "newPwd1", "fund456", "newPwd2", "fund456")));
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
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            Assert.Equal("verCodefail", Login(site, name, Site.MemberPassword, "xxxxx"));
            Assert.Null(site.Token);
        }

        [Theory]
        [InlineData("ab", "abc123", "用户名只能是4-20位的字母和数字")]
        [InlineData("user_name!", "abc123", "用户名只能是4-20位的字母和数字")]
        [InlineData("okname1", "abc", "密码只能是6-20位的字母或数字")]
        public void RegistrationRefusesBadFormats(string user, string password, string message)
        {
            string json = new Site().PostText("Login/AjaxRegister", Form("username", user, "password", password, "password_confirm", password,
                "mobile_code", "13800000000", "verify_code", "00000"));
            Assert.Contains(message, json);
        }

        [Fact]
        public void DuplicateUsernameIsRefused()
        {
            string name;
            Site.Member(out name);
            string json = new Site().PostText("Login/ajaxRegisterXB", Form("userId", name.ToUpper(), "password", "abc123", "password_confirm", "abc123",
                "out_password", "fund123", "email", "d@example.com", "agree", "1"));
            Assert.Contains("该用户名已经存在", json);
        }
    }
}
