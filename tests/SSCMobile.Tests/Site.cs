/*
 * Gives each instance its own HttpClient and CookieContainer, so every Site is a separate browser
 * session against Root. Redirects are returned to the caller instead of followed. Get and Post
 * block on the async calls and return the raw response. GetText and PostText also read the body
 * and throw with path, status and body on any status outside 2xx, so a redirect fails there too.
 * Member registers and logs in a new user, and Token reads the cookie that login sets.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace SSCMobile.Tests
{
    /// <summary>
    /// A browser of the site that ./start serves: its own cookies, redirects not followed.
    /// </summary>
    public class Site
    {
        /// <summary>
        /// SITE_URL overrides the local default. Relative paths are resolved against it, so it
        /// needs a trailing / for them to append instead of replacing its last segment.
        /// </summary>
        public static readonly Uri Root = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/");
        /// <summary>
        /// Public so that another client, such as one sending a custom Host header, can reuse this
        /// session.
        /// </summary>
        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient http;

        public Site(bool mobile = false)
        {
            // A 3 minute timeout; with redirects off, a 302 reaches the caller as it is.
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = Root, Timeout = TimeSpan.FromMinutes(3) };
            // mobile picks an Android Chrome user agent; otherwise the Site sends a desktop
            // Firefox one.
            http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", mobile
                ? "Mozilla/5.0 (Linux; Android 12) AppleWebKit/537.36 Chrome/120.0 Mobile Safari/537.36"
                : "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0");
        }

        public HttpResponseMessage Get(string path)
        {
            // .Result blocks the test thread until the response arrives.
            return http.GetAsync(path).Result;
        }

        public HttpResponseMessage Post(string path, Dictionary<string, string> form)
        {
            return http.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        }

        public string PostText(string path, Dictionary<string, string> form)
        {
            HttpResponseMessage r = Post(path, form);
            string body = r.Content.ReadAsStringAsync().Result;
            if (!r.IsSuccessStatusCode) throw new Exception(path + ": " + (int)r.StatusCode + "\n" + body);
            return body;
        }

        /// <summary>
        /// 测试会员的登录密码（资金密码为 MemberFundPassword）
        /// </summary>
        public const string MemberPassword = "abc123";
        public const string MemberFundPassword = "fund123";

        /// <summary>
        /// A browser logged in as a fresh member under the default top agent (registered through
        /// Login/ajaxRegisterXB, logged in through Login/Login, so the token cookie is set);
        /// money &gt; 0 becomes its balance.
        /// </summary>
        public static Site Member(out string userName, decimal money = 0)
        {
            // "m" plus 12 hex digits of a GUID, 13 characters in all.
            userName = "m" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Site site = new Site();
            string reg = site.PostText("Login/ajaxRegisterXB", new Dictionary<string, string> {
                { "userId", userName }, { "password", MemberPassword }, { "password_confirm", MemberPassword },
                { "out_password", MemberFundPassword }, { "email", userName + "@example.com" }, { "agree", "1" } });
            // Registration counts as done only when the JSON answer has Key ok; otherwise the
            // answer is thrown with the name.
            if (!reg.Contains("\"Key\":\"ok\"")) throw new Exception("register " + userName + ": " + reg);
            string login = site.PostText("Login/Login", new Dictionary<string, string> { { "username", userName }, { "password", MemberPassword } });
            if (login != "suc") throw new Exception("login " + userName + ": " + login);
            // The balance is written straight to the user row, and only when money is positive.
            if (money > 0) Db.Execute("UPDATE [user] SET user_money=@m WHERE user_id=@u", "@m", money, "@u", userName);
            return site;
        }

        /// <summary>
        /// The value of this browser's token cookie, or null
        /// </summary>
        public string Token
        {
            // An empty value counts as no cookie, so a cleared token also reads as null.
            get { Cookie c = Cookies.GetCookies(Root)["token"]; return c == null || c.Value == "" ? null : c.Value; }
        }

        public string GetText(string path)
        {
            HttpResponseMessage r = Get(path);
            string body = r.Content.ReadAsStringAsync().Result;
            if (!r.IsSuccessStatusCode) throw new Exception(path + ": " + (int)r.StatusCode + "\n" + body);
            return body;
        }
    }
}
