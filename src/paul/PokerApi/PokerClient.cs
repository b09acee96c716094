/*
 * Talks to a remote card-game service through one GET endpoint whose query string carries the
 * agent, a millisecond timestamp, an operation code and a signature. LoginPoker assembles its own
 * request and turns every failure, exceptions included, into an error Key_Json. Transfer and
 * GetBalance go through Call, which signs the request and returns the response's d object, and
 * exceptions from Call (network, parsing, a missing d) reach their callers unchanged. Settings are
 * reread from system config on every request.
 */
using System;
using System.Reflection;
using log4net;
using Newtonsoft.Json.Linq;
using paul.Util;

namespace paul.PokerApi
{
    /// <summary>
    /// 开元（KY）棋牌接口：GET channelHandle?agent=..&amp;timestamp=..&amp;s=操作&amp;...&amp;key=md5(agent+timestamp+密钥)，
    /// 应答 {"s":操作,"m":"/channelHandle","d":{"code":0,...}}，code 0 为成功。
    /// 系统参数：POKER_API_URL 接口地址，POKER_AGENT 代理号，POKER_KEY 密钥，POKER_LINE_CODE 站点线路。
    /// </summary>
    public class PokerClient
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 登录游戏（s=0，账号第一次登录时由平台建立）：Key "ok" 时 Value 为游戏地址，否则 Key "error"、Value 为原因
        /// </summary>
        public SSCMobile.Controllers.Key_Json LoginPoker(string account, string kindId, string ip)
        {
            SSCMobile.Controllers.Key_Json key_json = new SSCMobile.Controllers.Key_Json();
            ClsDatabase.CDBSystem_config config = new ClsDatabase.CDBSystem_config();
            string url = config.GetInfo("POKER_API_URL");
            // Ensures the base address ends with a slash, so "channelHandle" is appended as a path
            // segment.
            if (!url.EndsWith("/")) url += "/";
            string agent = config.GetInfo("POKER_AGENT");
            // Milliseconds since the Unix epoch in UTC; the same string is both sent and signed,
            // so the two must come from this one value.
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            // Order id is agent, local time to the millisecond, then account; money is sent as 0
            // on login.
            string orderId = agent + DateTime.Now.ToString("yyyyMMddHHmmssfff") + account;
            try
            {
                // An empty kindId is sent as "0"; the key signs only agent, timestamp and secret,
                // not the other parameters.
                url = HttpUtil.Url(url + "channelHandle", "agent", agent, "timestamp", timestamp, "s", "0", "account", account, "money", "0",
                    "orderid", orderId, "ip", ip, "lineCode", config.GetInfo("POKER_LINE_CODE"), "KindID", string.IsNullOrEmpty(kindId) ? "0" : kindId,
                    "key", paul.validator.md5.getMd5(agent + timestamp + config.GetInfo("POKER_KEY")).ToLower());
                JObject r = JObject.Parse(HttpUtil.Get(url));
                JToken d = r["d"];
                // Success needs code 0 and a non-empty url; a missing code yields null, which does
                // not equal 0, so it falls through to the error path.
                if (d != null && d.Value<int?>("code") == 0 && !string.IsNullOrEmpty(d.Value<string>("url")))
                {
                    key_json.Key = "ok";
                    key_json.Value = d.Value<string>("url");
                    return key_json;
                }
                log.Error("棋牌登录失败:" + r.ToString(Newtonsoft.Json.Formatting.None));
                key_json.Key = "error";
                key_json.Value = "登录游戏失败." + (d == null ? "" : d.Value<string>("msg"));
            }
            catch (Exception ex)
            {
                // Any exception from HTTP, JSON parsing or settings ends here with a generic
                // message.
                log.Error("棋牌登录失败", ex);
                key_json.Key = "error";
                key_json.Value = "登录游戏失败.请稍后再试.";
            }
            return key_json;
        }

        /// <summary>
        /// 调用接口 channelHandle 的操作 s（带代理号、时间戳和签名），返回应答的 d
        /// </summary>
        private static JToken Call(string s, params string[] nameValues)
        {
            ClsDatabase.CDBSystem_config config = new ClsDatabase.CDBSystem_config();
            string url = config.GetInfo("POKER_API_URL");
            if (!url.EndsWith("/")) url += "/";
            string agent = config.GetInfo("POKER_AGENT");
            string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            url = HttpUtil.Url(url + "channelHandle", "agent", agent, "timestamp", timestamp, "s", s);
            // Caller pairs follow the fixed parameters in order, and the key is appended after
            // them.
            url = HttpUtil.Url(url, nameValues);
            url = HttpUtil.Url(url, "key", paul.validator.md5.getMd5(agent + timestamp + config.GetInfo("POKER_KEY")).ToLower());
            JToken d = JObject.Parse(HttpUtil.Get(url))["d"];
            if (d == null) throw new Exception("棋牌接口无应答数据:" + s);
            return d;
        }

        /// <summary>
        /// 上分（s=2，转入棋牌）或下分（s=3，转出），orderId 为转账单号；成功返回 null 并给出余额，失败返回错误信息
        /// </summary>
        public string Transfer(string account, string orderId, bool into, decimal money, out decimal balance)
        {
            balance = 0;
            // into=true sends s=2, false sends s=3; the amount uses the invariant culture, so its
            // decimal separator is always a dot.
            JToken d = Call(into ? "2" : "3", "account", account, "orderid", orderId,
                "money", money.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Only code 0 counts as success; balance stays 0 on failure.
            if (d.Value<int?>("code") == 0)
            {
                balance = d.Value<decimal>("money");
                return null;
            }
            log.Error("棋牌转账失败:" + account + "," + d.Value<string>("msg"));
            return d.Value<string>("msg") ?? "转账失败";
        }

        /// <summary>
        /// 可下分余额（s=1）；查询失败时抛出异常
        /// </summary>
        public decimal GetBalance(string account)
        {
            JToken d = Call("1", "account", account);
            if (d.Value<int?>("code") == 0)
            {
                return d.Value<decimal>("freeMoney");
            }
            throw new Exception("棋牌余额查询失败:" + d.Value<string>("msg"));
        }
    }
}
