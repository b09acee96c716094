/*
 * Checks the lobby, member messages, notices, promotions and help pages. News and Message insert
 * rows straight into [news] and [message], and Site reads the pages. Unique adds a random suffix
 * to titles and contents so one test's rows cannot be mistaken for another's in the shared tables.
 * Public pages are read with a plain new Site(), and member pages through Site.Member. The results
 * are then compared with the inserted rows or with database queries.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SSCMobile.Tests
{
    /// <summary>
    /// Lobby, messages, notices, promotions and help pages (J2, J28-J31)
    /// </summary>
    public class NewsTests
    {
        /// <summary>
        /// Inserts a type-1 news row with the given status and returns the largest id under its
        /// title. With titles from Unique, that is the row just made. The tests use 是 for published
        /// and 否 for draft.
        /// </summary>
        static int News(string title, string content, string status)
        {
            Db.Execute("INSERT INTO [news] ([news_type],[news_title],[news_content],[status],[date_time]) VALUES (1,@t,@c,@s,GETDATE())", "@t", title, "@c", content, "@s", status);
            return Convert.ToInt32(Db.Scalar("SELECT MAX([id]) FROM [news] WHERE [news_title]=@t", "@t", title));
        }

        /// <summary>
        /// Follows the same pattern for a message owned by userId with fixed content, returning the
        /// largest id under the title.
        /// </summary>
        static int Message(string userId, string title)
        {
            Db.Execute("INSERT INTO [message] ([user_id],[message_type],[message_title],[message_content],[date_time]) VALUES (@u,1,@t,N'内容',GETDATE())", "@u", userId, "@t", title);
            return Convert.ToInt32(Db.Scalar("SELECT MAX([id]) FROM [message] WHERE [message_title]=@t", "@t", title));
        }

        /// <summary>
        /// "N" formats the GUID without hyphens, and the first 8 hex digits are appended. Repeated
        /// calls with the same prefix therefore still give different strings.
        /// </summary>
        static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void NoticeDetailShowsThePublishedNotice()
        {
            string content = Unique("公告内容");
            int id = News(Unique("公告"), content, "是");
            Assert.Contains(content, new Site().GetText("help/Notice?nid=" + id));
        }

        [Fact]
        public void UnpublishedNoticeIsNotShown()
        {
            string content = Unique("草稿");
            int id = News(Unique("草稿"), content, "否");
            // The draft must stay hidden both on its own detail page and in the newest-notice
            // feed.
            Assert.DoesNotContain(content, new Site().GetText("help/Notice?nid=" + id));
            Assert.DoesNotContain(content, new Site().GetText("help/AjaxNotice"));
        }

        [Fact]
        public void AjaxNoticeGivesTheThreeNewestPublishedNotices()
        {
            // The feed is compared in order with the three published rows that have the highest
            // ids. It must therefore be newest first and skip drafts, and at least three published
            // notices must exist.
            JArray notices = JArray.Parse(new Site().GetText("help/AjaxNotice"));
            DataTable newest = Db.Query("SELECT TOP 3 [news_title] FROM [news] WHERE [status]=N'是' ORDER BY [id] DESC");
            Assert.Equal(3, notices.Count);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(newest.Rows[i]["news_title"].ToString(), (string)notices[i]["title"]);
            }
        }

        [Fact]
        public void HelpPagesAnswerAndTheCentreNeedsASession()
        {
            Site site = new Site();
            Assert.Contains("VIP", site.GetText("help/Vip"));
            // With no token cookie, the centre answers with a script that sends the top window to
            // the site root.
            Assert.Contains("window.top.location=\"/\"", site.GetText("help/Index?action=answer"));
            // The test expects any token value, here "x", to open the help centre.
            site.Cookies.Add(Site.Root, new System.Net.Cookie("token", "x"));
            Assert.Contains("常见问题", site.GetText("help/Index?action=answer"));
        }

        [Fact]
        public void LobbyListsEnabledLotteriesByTemplateAndTheMembersBalanceAndUnreadCount()
        {
            string user;
            Site site = Site.Member(out user, 88.5m);
            // The member is new, so these two messages are the source of the unread count of 2
            // checked below.
            Message(user, Unique("信"));
            Message(user, Unique("信"));
            string page = site.GetText("home/Index");
            foreach (DataRow row in Db.Query("SELECT [lottery_name],[template] FROM [lottery_type] WHERE [is_open]=N'是'").Rows)
            {
                // Each open lottery's template picks the list it must appear in. SSC and 11X5 have
                // their own ul ids, and every other template maps to F3D_lottery.
                string list = row["template"].ToString() == "SSC" ? "SSC_lottery" : row["template"].ToString() == "11X5" ? "ELEVENTX5_lottery" : "F3D_lottery";
                // Singleline lets .*? run across lines, and the lazy match stops at the first
                // </ul>, so only that one list is searched.
                string section = Regex.Match(page, "id=\"" + list + "\">(.*?)</ul>", RegexOptions.Singleline).Groups[1].Value;
                Assert.Contains(">" + row["lottery_name"] + "<", section);
            }
            // The balance of 88.5 must be shown without trailing zeros.
            Assert.Contains("<span id=\"GamePoint\">88.5</span>", page);
            Assert.Contains("<span id=\"Msg_count\">2</span>", page);
        }

        [Fact]
        public void MemberListsAndDeletesHisMessages()
        {
            string user;
            Site site = Site.Member(out user);
            // a, b and c are made in that order, so c has the largest id.
            int a = Message(user, Unique("信")), b = Message(user, Unique("信")), c = Message(user, Unique("信"));
            // With three messages and a page size of 2, page_cnt is 2. The first row must be c, so
            // the list runs newest first.
            JObject list = JObject.Parse(site.GetText("user/LoadMessages?page=1&pageSize=2"));
            Assert.Equal(3, (int)list["rowCount"]);
            Assert.Equal(2, (int)list["page_cnt"]);
            Assert.Equal(c.ToString(), (string)list["data"][0]["id"]);
            // DeleteMessage answers "ok" for one id and DeleteMessages takes a comma-separated
            // list. After both calls, none of the member's rows remain.
            Assert.Contains("\"ok\"", site.GetText("user/DeleteMessage?id=" + a));
            Assert.Contains("true", site.GetText("user/DeleteMessages?ids=" + b + "," + c));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [message] WHERE [user_id]=@u", "@u", user)));
        }

        [Fact]
        public void DesktopInboxShowsTheMembersMessagesWithDeleteLinks()
        {
            string user;
            Site site = Site.Member(out user);
            string title = Unique("信");
            int id = Message(user, title);
            string page = site.GetText("home/Message");
            Assert.Contains("<td>" + title + "</td>", page);
            Assert.Contains("href=\"/user/DeleteMessage?id=" + id + "\"", page);
        }

        [Fact]
        public void MemberCannotDeleteAnotherMembersMessage()
        {
            string user, other;
            Site site = Site.Member(out user);
            Site.Member(out other);
            int id = Message(other, Unique("信"));
            // Both delete routes are tried with the other member's message id. Their answers are
            // ignored, and only the surviving row is counted.
            site.GetText("user/DeleteMessage?id=" + id);
            site.GetText("user/DeleteMessages?ids=" + id);
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [message] WHERE [id]=@id", "@id", id)));
        }

        [Fact]
        public void NoticeListShowsPublishedNoticesOnly()
        {
            string title = Unique("新公告"), draft = Unique("草稿");
            News(title, "x", "是");
            News(draft, "x", "否");
            string page = new Site().GetText("home/Noticelist");
            Assert.Contains(title, page);
            Assert.DoesNotContain(draft, page);
        }

        [Fact]
        public void PromotionsPageListsTheLivePromotions()
        {
            // The list must show the live promotion the test expects to exist and leave out the
            // ended one. The mobile route for promotion 1 is then read with new Site(true).
            string page = new Site().GetText("home/PromotionIndex");
            Assert.Contains("首充送彩金", page);
            Assert.DoesNotContain("已结束的活动", page);
            Assert.Contains("首次充值100元以上，联系客服申请", new Site(true).GetText("Mobile/Promotion/1"));
        }
    }
}
