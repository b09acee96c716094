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
        public static readonly Uri Root = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/");
        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient http;

        public Site(bool mobile = false)
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = Root, Timeout = TimeSpan.FromMinutes(3) };
            http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", mobile
                ? "Mozilla/5.0 (Linux; Android 12) AppleWebKit/537.36 Chrome/120.0 Mobile Safari/537.36"
                : "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0");
        }

        public HttpResponseMessage Get(string path)
        {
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

        public string GetText(string path)
        {
            HttpResponseMessage r = Get(path);
            string body = r.Content.ReadAsStringAsync().Result;
            if (!r.IsSuccessStatusCode) throw new Exception(path + ": " + (int)r.StatusCode + "\n" + body);
            return body;
        }
    }
}
