/*
 * Exercises the site's realtime hub end to end. Each HubClient opens its own connection, posts hub
 * method calls with Send, and long-polls for calls pushed back. A pushed call is matched by its
 * method name and by a substring of its compact JSON arguments. Tests pair clients built from a
 * member's GetUserConfig script with anonymous clients built from null, then check what each
 * client receives and what the user table's online column holds. GUID-based texts keep one test's
 * messages apart from those of other tests on the same hub.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SSCMobile.Tests
{
    /// <summary>
    /// Each test makes its own users and clients, so tests share only the hub and the database.
    /// </summary>
    public class RealtimeTests
    {
        /// <summary>
        /// A client of the site's SignalR endpoint (/signalr/) connected to MainHub
        /// </summary>
        private class HubClient
        {
            /// <summary>
            /// A separate Site carries no cookies from the member's logged-in browser, so the
            /// user's identity reaches the hub only through the connect query.
            /// </summary>
            private readonly Site site = new Site();
            /// <summary>
            /// Connection id returned by connect; every send, poll and disconnect names it.
            /// </summary>
            public readonly string Id;

            /// <param name="config">the script bundles/GetUserConfig gives (null: no user)</param>
            public HubClient(string config, string appId = null)
            {
                // Anonymous clients send only the hub name. A config adds userName, inserted as
                // matched, and appId, which is URL-escaped and can be overridden by the appId
                // argument.
                string query = "hub=MainHub";
                if (config != null)
                    query += "&userName=" + Field(config, "encrypt_user_id") + "&appId=" + Uri.EscapeDataString(appId ?? Field(config, "appid"));
                // Connect answers with a JSON object, and its connectionId becomes this client's
                // Id.
                Id = (string)JObject.Parse(site.GetText("signalr/connect?" + query))["connectionId"];
            }

            /// <summary>
            /// All arguments are serialized into one JSON array in the args field, so
            /// Send("KickUser") posts [].
            /// </summary>
            public void Send(string method, params object[] args)
            {
                site.PostText("signalr/send", new Dictionary<string, string> { { "connectionId", Id }, { "method", method }, { "args", JsonConvert.SerializeObject(args) } });
            }

            /// <summary>The arguments of the first call of the method on this client whose text has the given part (waits up to 20 s)</summary>
            public JArray WaitFor(string method, string part)
            {
                // Each poll may wait 5 s on the server and returns a JSON array of calls. Calls
                // that do not match are skipped here and not kept for a later wait. The deadline
                // is checked only between polls, so a wait can run somewhat past 20 s.
                for (DateTime until = DateTime.Now.AddSeconds(20); DateTime.Now < until; )
                    foreach (JToken call in JArray.Parse(site.GetText("signalr/poll?timeout=5&connectionId=" + Id)))
                        if ((string)call["method"] == method && call["args"].ToString(Formatting.None).Contains(part)) return (JArray)call["args"];
                // A missed call fails the test with this message instead of returning a value.
                throw new Exception(method + " with " + part + " never reached " + Id);
            }

            /// <summary>Whether a call of the method whose text has the given part reaches this client within the given seconds</summary>
            public bool Gets(string method, string part, int seconds)
            {
                // Same matching as WaitFor, but with 1 s polls and a window the caller chooses.
                // Tests use a false result to show that a call was not delivered within that
                // window.
                for (DateTime until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; )
                    foreach (JToken call in JArray.Parse(site.GetText("signalr/poll?timeout=1&connectionId=" + Id)))
                        if ((string)call["method"] == method && call["args"].ToString(Formatting.None).Contains(part)) return true;
                return false;
            }

            public void Disconnect()
            {
                site.PostText("signalr/disconnect", new Dictionary<string, string> { { "connectionId", Id } });
            }
        }

        /// <summary>
        /// Reads a value written as name:'value' in the config script. The pattern is not anchored,
        /// so the first occurrence in the text is used. A name that is absent gives an empty
        /// string, because a failed Match has an empty group.
        /// </summary>
        private static string Field(string config, string name)
        {
            return Regex.Match(config, name + ":'([^']*)'").Groups[1].Value;
        }

        /// <summary>
        /// Registers and logs in a fresh member, then fetches the config with that member's cookies
        /// so the script describes that member.
        /// </summary>
        private static string Config(out string userName)
        {
            return Site.Member(out userName).GetText("bundles/GetUserConfig");
        }

        private static string Online(string userName)
        {
            // The hub keeps this column up to date; tests compare it with "是" and "否".
            return (string)Db.Scalar("SELECT [online] FROM [user] WHERE user_id=@u", "@u", userName);
        }

        [Fact]
        public void TwoUsersChatThroughTheHub()
        {
            // The GUID makes the message unique, so WaitFor matches only this test's broadcast.
            string u1, u2, msg = "hi " + Guid.NewGuid().ToString("N");
            string config1 = Config(out u1);
            // Confirms the config belongs to the member just made before a client connects with
            // it.
            Assert.Equal(u1, Field(config1, "user_id"));
            HubClient a = new HubClient(config1), b = new HubClient(Config(out u2));
            // Connecting with a member's config sets that member's online value.
            Assert.Equal("是", Online(u1));

            a.Send("ChatBroadcast", u1, "nick1", msg);
            // The sender also receives its own broadcast; args[0] is the user id.
            Assert.Equal(u1, (string)a.WaitFor("ChatBroadcast", msg)[0]);
            JArray got = b.WaitFor("ChatBroadcast", msg);
            Assert.Equal("nick1", (string)got[1]);
            // args[2] is itself a JSON string whose Content field holds the text, so it is parsed
            // a second time.
            Assert.Equal(msg, (string)JObject.Parse((string)got[2])["Content"]);

            a.Disconnect();
            // Disconnecting u1's only connection sets the value back.
            Assert.Equal("否", Online(u1));
        }

        [Fact]
        public void ChatHistoryComesFromRedisAfterTheSenderLeaves()
        {
            string u1, msg = "history " + Guid.NewGuid().ToString("N");
            // b is anonymous, so loading history needs no user.
            HubClient a = new HubClient(Config(out u1)), b = new HubClient(null);
            a.Send("ChatBroadcast", u1, "nick1", msg);
            // Waiting for the echo makes sure the hub handled the message before the sender
            // leaves.
            a.WaitFor("ChatBroadcast", msg);
            a.Disconnect();

            // The "me" argument comes back as args[0], and args[1] is a JSON array string of
            // stored messages.
            b.Send("LoadChatContent", "me");
            JArray got = b.WaitFor("LoadChatContent", msg);
            Assert.Equal("me", (string)got[0]);
            Assert.Contains(JArray.Parse((string)got[1]), c => (string)c["Content"] == msg && (string)c["UserId"] == u1);
        }

        [Fact]
        public void AChatMessageGoesOutOnlyUnderItsSendersOwnName()
        {
            string u1, u2, msg = "as " + Guid.NewGuid().ToString("N");
            HubClient a = new HubClient(Config(out u1)), b = new HubClient(Config(out u2));
            // a claims u2 as the sender, and b must not see that text within 5 s.
            a.Send("ChatBroadcast", u2, "nick2", msg);
            Assert.False(b.Gets("ChatBroadcast", msg, 5));
            // The same text under a's own id is delivered, which shows the earlier refusal came
            // from the name and not from the text.
            a.Send("ChatBroadcast", u1, "nick1", msg);
            Assert.Equal(u1, (string)b.WaitFor("ChatBroadcast", msg)[0]);
        }

        [Fact]
        public void OnlyAnAdministratorKicksEveryone()
        {
            string admin;
            // other is anonymous and is the receiver of any kick.
            HubClient member = new HubClient(Config(out _)), other = new HubClient(null);
            member.Send("KickUser");
            // A plain member's kick must not reach other within 5 s.
            Assert.False(other.Gets("KickUser", "", 5));

            string config = Config(out admin);
            // The admin's type is changed after the config is fetched but before that admin's
            // client connects and sends.
            Db.Execute("UPDATE [user] SET user_type=0 WHERE user_id=@u", "@u", admin);
            new HubClient(config).Send("KickUser");
            // A longer window is used here because the kick is expected to arrive.
            Assert.True(other.Gets("KickUser", "", 20));
        }

        [Fact]
        public void SendImageReachesEveryConnection()
        {
            // A unique PNG data URL built from a GUID's 16 bytes, so the match can only be this
            // test's image.
            string name, image = "data:image/png;base64," + Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            Site site = Site.Member(out name);
            HubClient a = new HubClient(null), b = new HubClient(null);
            // Every post below sends this same form naming the member; only the sending browser
            // differs.
            Dictionary<string, string> form = new Dictionary<string, string> { { "Name", name }, { "NickName", "nick" }, { "Message", image } };
            Assert.Equal(302, (int)new Site().Post("ChatRoom/SendImage", form).StatusCode);   // 未登录：不发送
            Site.Member(out _).PostText("ChatRoom/SendImage", form);   // 别的会员以他的名义：不发送
            // After both refused posts, nothing reaches a within 3 s.
            Assert.False(a.Gets("receiveImage", image, 3));

            site.PostText("ChatRoom/SendImage", form);
            // Both anonymous clients get the image. args[0] is the sender's name, and args[2] is a
            // JSON string with ContentType 1.
            foreach (HubClient c in new[] { a, b })
            {
                JArray got = c.WaitFor("receiveImage", image);
                Assert.Equal(name, (string)got[0]);
                Assert.Equal(1, (int)JObject.Parse((string)got[2])["ContentType"]);
            }
        }

        [Fact]
        public void ConnectingFromAnotherAppSendsTheOldConnectionOffline()
        {
            string name, config = Config(out name);
            // The same user connects under two app ids, one after the other.
            HubClient old = new HubClient(config, "app-1");
            HubClient now = new HubClient(config, "app-2");
            // The second connect sends offline to the old connection, carrying its id.
            Assert.Equal(old.Id, (string)old.WaitFor("offline", old.Id)[0]);
            // The new connection gets a write call that mentions the old id, and its first
            // argument's NewConnectionId is the new Id.
            Assert.Equal(now.Id, (string)now.WaitFor("write", old.Id)[0]["NewConnectionId"]);

            old.Disconnect();   // 旧连接断开后新连接仍在线
            Assert.Equal("是", Online(name));
        }

        [Fact]
        public void ANewMessageIsPushedToTheOnlineUser()
        {
            string name, title = "t" + Guid.NewGuid().ToString("N");
            HubClient c = new HubClient(Config(out name));
            // The row is inserted with message_type 1. The pushed message arrives with MessageType
            // 6, and afterwards the user has no rows left in message.
            Db.Execute("INSERT INTO [message] (user_id, message_type, message_title, message_content, date_time) VALUES (@u, 1, @t, N'内容', GETDATE())", "@u", name, "@t", title);

            JObject m = (JObject)c.WaitFor("getMessage", title)[0];
            Assert.Equal(6, (int)m["MessageType"]);
            Assert.Equal("内容", (string)m["Content"]);
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM [message] WHERE user_id=@u", "@u", name)));
        }

        [Fact]
        public void ANewDrawIsPushedToAConnectedClient()
        {
            string issue = Guid.NewGuid().ToString("N");
            HubClient c = new HubClient(null);
            // A draw row for lottery_type 10 with the GUID as its issue; open_time and accountTime
            // are both now.
            Db.Execute("INSERT INTO lottery_info (lottery_type, expect_number, open_number, fenxi, open_time, accountTimes, accountTime) VALUES (10, @e, '1,2,3', '', @o, 1, @o)", "@e", issue, "@o", DateTime.Now);

            JObject m = (JObject)c.WaitFor("getMessage", issue)[0];
            Assert.Equal(3, (int)m["MessageType"]);
            // Content joins a name, the type, the issue and the numbers with |.
            Assert.Equal("GetLotteryBonusNumber|10|" + issue + "|1,2,3", (string)m["Content"]);
            Db.Execute("DELETE FROM lottery_info WHERE lottery_type=10 AND expect_number=@e", "@e", issue);
        }
    }
}
