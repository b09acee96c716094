/*
 * Checks the landing page, the login-line API and two redirects against the rows the database
 * holds. The expected values are read through Db rather than fixed in the tests.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SSCMobile.Tests
{
    public class LandingTests
    {
        [Fact]
        public void LandingPageListsTheServerLines()
        {
            string page = new Site().GetText("Default");
            // Each enabled line in servicesip must appear as a link on the page. If there are no
            // enabled rows, the loop asserts nothing.
            foreach (System.Data.DataRow row in Db.Query("SELECT [address] FROM [servicesip] WHERE [enabled]=N'是'").Rows)
            {
                Assert.Contains("href=\"" + row["address"], page);
            }
        }

        [Fact]
        public void LoginUrlsAnswerTheEnabledLinesAsJsonToAnyOrigin()
        {
            // Adds a disabled line at its own address, which the API answer must leave out.
            Db.Execute("INSERT INTO [servicesip] ([address],[name],[enabled],[order_key]) VALUES (@a,N'停用线路',N'否',9)", "@a", "http://127.0.0.1:8099/");
            var r = new Site().Get("Api/GetLoginUrls");
            Assert.Equal("*", r.Headers.GetValues("Access-Control-Allow-Origin").First());
            JArray lines = JArray.Parse(r.Content.ReadAsStringAsync().Result);
            // The first line of the answer is expected at port 8080, so the seeded data must place
            // that line first.
            Assert.Equal("http://127.0.0.1:8080/", (string)lines[0]["address"]);
            Assert.DoesNotContain(lines, l => (string)l["address"] == "http://127.0.0.1:8099/");
        }

        [Fact]
        public void DnsAndKefuRedirectToTheirSettings()
        {
            Site site = new Site();
            // Each redirect must match, as a string, the config_value stored under its key.
            Assert.Equal(Db.Scalar("SELECT [config_value] FROM [system_config] WHERE [config_key]='DNS_SUGUEST_URL'"), site.Get("dns").Headers.Location.ToString());
            Assert.Equal(Db.Scalar("SELECT [config_value] FROM [system_config] WHERE [config_key]='contactUs'"), site.Get("Index/kefu").Headers.Location.ToString());
        }

        [Fact]
        public void AboutShowsTheTextOfItsCode()
        {
            Assert.Contains("客服邮箱", new Site().GetText("Default/About?code=contactUs"));
        }
    }
}
