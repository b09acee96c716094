// Stand-in for the third-party game platforms' servers (AG, PT, MG, BBIN live casino and the KY poker
// platform), which are outside systems this machine cannot reach. One plain HTTP server on 127.0.0.1 answers
// the calls the site's own clients make (paul.ag.agSoapClient, paul.AGApi.AGClient, paul.PTApi.PTClient,
// paul.MGApi.MGClient, paul.BBINAPI.CBBINFunction, paul.PokerApi.PokerClient): player accounts are made on first
// use, each platform keeps wallets with balances, transfers in and out (idempotent by transfer id), login and
// game URLs that point back here at plain game pages, and the bet and funds records of what was played here,
// with reports summed from them. The state (accounts, wallets, transfers, rounds, signs, short addresses) is kept in
// the --state file when given: loaded when it starts and written again after each request that changed it, so the
// platforms remember the accounts the site's database knows across a restart.
//
// The "game": POST (or GET) /play?platform=AG|PT|MG|BBIN|KY&user=ACCOUNT&bet=N&win=N[&game=CODE][&kind=K]
// plays one round for a platform account: the bet leaves its wallet, the win comes back, the round is recorded.
// (kind is the AG data type, BR or EBR, or the BBIN game kind whose wallet is used.)
//
// AG's login verification: GET /egame?pid=..&st=SESSION_TOKEN[&gametype=..&flashid=..] posts the XML request
// that AG sends to the operator to SITE/AG/client_NoticeTranferVerf and sends the player on to the url answered.
//
// The short-URL service (system_config SHORT_URL_SERVER): POST /api.php?do=create with token=..&short_url=LONG_URL answers
// {"status":true,"message":"<here>/s/CODE"}; GET /s/CODE redirects to the long address.
//
// Usage: dotnet Platforms.dll [--port 8090] [--site http://127.0.0.1:8080/] [--state run/platforms.json]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace PlatformsStub
{
    class Round
    {
        public long Id; public string Wallet; public string Account; public string Game; public string Kind;
        public decimal Bet; public decimal Win; public decimal Balance; public DateTime Time;
    }

    class Funds
    {
        public string Id; public string Wallet; public string Account; public string Type;
        public decimal Amount; public decimal Balance; public DateTime Time;
    }

    class AgAccount
    {
        public string AgCode, UserId, LoginName, Password, AcType, Cur, UserType, UserUp, BbinUserId, PtUserId;
    }

    class PtPlayer { public string Name, Password, Admin, Entity; }

    class BbinMember { public string UserName, UpperName, Password; }

    static class Program
    {
        static string Base;
        static string Site;
        static readonly object Lock = new object();
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // wallets: "PLATFORM|account" -> balance; PLATFORM is AG, PT, MG, KY, BBIN or BBIN-<gamekind>
        static readonly Dictionary<string, decimal> Balances = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Round> Rounds = new List<Round>();
        static readonly List<Funds> FundsList = new List<Funds>();
        static readonly Dictionary<string, Funds> TransfersById = new Dictionary<string, Funds>(StringComparer.OrdinalIgnoreCase);
        static long nextRound = 1;

        static readonly Dictionary<string, AgAccount> AgAccounts = new Dictionary<string, AgAccount>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> PtAdmins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, PtPlayer> PtPlayers = new Dictionary<string, PtPlayer>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> PtSigns = new Dictionary<string, string>();
        static readonly HashSet<string> MgPlayers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, BbinMember> BbinMembers = new Dictionary<string, BbinMember>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> KyPlayers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static int agRequestId = 0;

        static void Main(string[] args)
        {
            int port = 8090;
            Site = "http://127.0.0.1:8080/";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--site") Site = args[++i];
                else if (args[i] == "--state") StateFile = args[++i];
            }
            Load();
            if (!Site.EndsWith("/")) Site += "/";
            Base = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Base);
            listener.Start();
            Console.WriteLine("platforms stand-in on " + Base + ", site " + Site);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        // ---------------------------------------------------------------- request plumbing

        class Req
        {
            public string Path; public string Method; public string Body = "";
            public Dictionary<string, string> P = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string this[string k] { get { string v; return P.TryGetValue(k, out v) ? v : ""; } }
            public decimal Dec(string k) { decimal d; return decimal.TryParse(this[k], NumberStyles.Number, Inv, out d) ? d : 0m; }
            public int Int(string k, int def) { int i; return int.TryParse(this[k], out i) ? i : def; }
        }

        class Resp
        {
            public int Status = 200; public string Type = "application/json; charset=utf-8"; public string Body = ""; public string Location;
        }

        static void Handle(HttpListenerContext ctx)
        {
            Resp resp;
            try
            {
                Req req = new Req { Path = ctx.Request.Url.AbsolutePath, Method = ctx.Request.HttpMethod };
                foreach (string k in ctx.Request.QueryString.AllKeys)
                    if (k != null) req.P[k] = ctx.Request.QueryString[k];
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    req.Body = r.ReadToEnd();
                string ct = ctx.Request.ContentType ?? "";
                if (ct.StartsWith("application/x-www-form-urlencoded"))
                    foreach (string pair in req.Body.Split('&'))
                    {
                        if (pair.Length == 0) continue;
                        int eq = pair.IndexOf('=');
                        string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                        req.P[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                    }
                resp = Route(req);
                Save();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                resp = new Resp { Status = 500, Type = "text/plain; charset=utf-8", Body = e.Message };
            }
            try
            {
                ctx.Response.StatusCode = resp.Status;
                ctx.Response.ContentType = resp.Type;
                if (resp.Location != null) ctx.Response.RedirectLocation = resp.Location;
                byte[] bytes = Encoding.UTF8.GetBytes(resp.Body ?? "");
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }

        static Resp Json(object o) { return new Resp { Body = JsonSerializer.Serialize(o) }; }
        static Resp Html(string title, string body, int status = 200)
        {
            return new Resp { Status = status, Type = "text/html; charset=utf-8", Body = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + E(title) + "</title></head><body><h1>" + E(title) + "</h1>" + body + "</body></html>" };
        }
        static string E(string s) { return WebUtility.HtmlEncode(s ?? ""); }
        static string Q(string s) { return Uri.EscapeDataString(s ?? ""); }
        static string Money(decimal d) { return d.ToString("0.00", Inv); }
        static string Time(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", Inv); }
        static string NewSecret(int bytes) { return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLower(); }

        static Resp Route(Req q)
        {
            string p = "/" + q.Path.TrimStart('/');
            if (p == "/") return Html("Game platforms stand-in", "<p>AG, PT, MG, BBIN and KY poker, for the site at " + E(Site) + "</p>");
            if (p == "/play") return Play(q);
            if (p == "/egame") return AgEgame(q);
            if (p.StartsWith("/ag/")) return Ag(q, p.Substring(4));
            if (p.StartsWith("/pt/")) return Pt(q, p.Substring(4));
            if (p.StartsWith("/mg/")) return Mg(q, p.Substring(4));
            if (p.StartsWith("/bbin/")) return Bbin(q, p.Substring(6));
            if (p.StartsWith("/cl/") || p == "/cl") return GamePage("BBIN", q["username"], "hall " + q["method"]);
            if (p.StartsWith("/poker/")) return Poker(q, p.Substring(7));
            if (p == "/api.php") return ShortUrl(q);
            if (p.StartsWith("/s/")) return ShortUrlOpen(p.Substring(3));
            return new Resp { Status = 404, Type = "text/plain", Body = "not found: " + p };
        }

        // ---------------------------------------------------------------- the state file

        class State
        {
            public Dictionary<string, decimal> Balances; public List<Round> Rounds; public List<Funds> Funds; public long NextRound;
            public Dictionary<string, AgAccount> AgAccounts; public Dictionary<string, string> PtAdmins; public Dictionary<string, PtPlayer> PtPlayers;
            public Dictionary<string, string> PtSigns; public HashSet<string> MgPlayers; public Dictionary<string, BbinMember> BbinMembers;
            public HashSet<string> KyPlayers; public Dictionary<string, string> ShortUrls;
        }

        static string StateFile, savedState;
        static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true };

        static void Load()
        {
            if (StateFile == null || !File.Exists(StateFile)) return;
            savedState = File.ReadAllText(StateFile);
            State s = JsonSerializer.Deserialize<State>(savedState, StateJson);
            foreach (var kv in s.Balances) Balances[kv.Key] = kv.Value;
            Rounds.AddRange(s.Rounds);
            foreach (Funds f in s.Funds) { FundsList.Add(f); TransfersById[f.Wallet + "|" + f.Id] = f; }
            nextRound = s.NextRound;
            foreach (var kv in s.AgAccounts) AgAccounts[kv.Key] = kv.Value;
            foreach (var kv in s.PtAdmins) PtAdmins[kv.Key] = kv.Value;
            foreach (var kv in s.PtPlayers) PtPlayers[kv.Key] = kv.Value;
            foreach (var kv in s.PtSigns) PtSigns[kv.Key] = kv.Value;
            MgPlayers.UnionWith(s.MgPlayers);
            foreach (var kv in s.BbinMembers) BbinMembers[kv.Key] = kv.Value;
            KyPlayers.UnionWith(s.KyPlayers);
            foreach (var kv in s.ShortUrls) { ShortUrls[kv.Key] = kv.Value; ShortCodes[kv.Value] = kv.Key; }
        }

        /// <summary>Writes the state file when the state is no longer what was last written or loaded.</summary>
        static void Save()
        {
            if (StateFile == null) return;
            lock (Lock)
            {
                string json = JsonSerializer.Serialize(new State
                {
                    Balances = Balances, Rounds = Rounds, Funds = FundsList, NextRound = nextRound, AgAccounts = AgAccounts, PtAdmins = PtAdmins,
                    PtPlayers = PtPlayers, PtSigns = PtSigns, MgPlayers = MgPlayers, BbinMembers = BbinMembers, KyPlayers = KyPlayers, ShortUrls = ShortUrls
                }, StateJson);
                if (json == savedState) return;
                File.WriteAllText(StateFile + ".tmp", json);
                File.Move(StateFile + ".tmp", StateFile, true);
                savedState = json;
            }
        }

        // ---------------------------------------------------------------- wallets, transfers, rounds

        static string WalletKey(string wallet, string account) { return wallet + "|" + account; }

        static decimal BalanceOf(string wallet, string account)
        {
            lock (Lock) { decimal b; return Balances.TryGetValue(WalletKey(wallet, account), out b) ? b : 0m; }
        }

        /// <summary>Moves money into (IN) or out of (OUT) a platform wallet; a transfer id already done
        /// with the same account, direction and amount answers as before without moving money again.</summary>
        static bool Transfer(string wallet, string account, string id, string type, decimal amount, out string error, out decimal balance)
        {
            error = null;
            type = (type ?? "").ToUpper();
            lock (Lock)
            {
                balance = BalanceOf(wallet, account);
                if (string.IsNullOrEmpty(id)) { error = "transfer id is required"; return false; }
                Funds done;
                if (TransfersById.TryGetValue(wallet + "|" + id, out done))
                {
                    if (string.Equals(done.Account, account, StringComparison.OrdinalIgnoreCase) && done.Type == type && done.Amount == amount)
                        return true;
                    error = "transfer id " + id + " was used for another transfer";
                    return false;
                }
                if (type != "IN" && type != "OUT") { error = "type must be IN or OUT"; return false; }
                if (amount <= 0) { error = "amount must be positive"; return false; }
                if (type == "OUT" && balance < amount) { error = "insufficient balance"; return false; }
                balance += type == "IN" ? amount : -amount;
                Balances[WalletKey(wallet, account)] = balance;
                Funds f = new Funds { Id = id, Wallet = wallet, Account = account, Type = type, Amount = amount, Balance = balance, Time = DateTime.Now };
                FundsList.Add(f);
                TransfersById[wallet + "|" + id] = f;
                return true;
            }
        }

        static Funds FindTransfer(string walletPrefix, string id)
        {
            lock (Lock)
                return FundsList.LastOrDefault(f => f.Id == id && f.Wallet.StartsWith(walletPrefix, StringComparison.OrdinalIgnoreCase));
        }

        static bool AccountExists(string platform, string account)
        {
            lock (Lock)
            {
                switch (platform)
                {
                    case "AG": return AgAccounts.Values.Any(a => string.Equals(a.LoginName, account, StringComparison.OrdinalIgnoreCase));
                    case "PT": return PtPlayers.ContainsKey(account);
                    case "MG": return MgPlayers.Contains(account);
                    case "BBIN": return BbinMembers.ContainsKey(account);
                    case "KY": return KyPlayers.Contains(account);
                }
                return false;
            }
        }

        static Resp Play(Req q)
        {
            string platform = q["platform"].ToUpper();
            string account = q["user"];
            decimal bet = q.Dec("bet"), win = q.Dec("win");
            if (!AccountExists(platform, account))
                return Json(new { result = false, message = "no " + platform + " account " + account });
            if (bet < 0 || win < 0)
                return Json(new { result = false, message = "bet and win must not be negative" });
            string wallet = platform == "BBIN" && q["kind"] != "" ? "BBIN-" + q["kind"] : platform;
            lock (Lock)
            {
                decimal balance = BalanceOf(wallet, account);
                if (bet > balance)
                    return Json(new { result = false, message = "insufficient balance", balance = balance });
                balance = balance - bet + win;
                Balances[WalletKey(wallet, account)] = balance;
                Round r = new Round
                {
                    Id = nextRound++, Wallet = wallet, Account = account, Game = q["game"] == "" ? platform + "-slot" : q["game"],
                    Kind = q["kind"] == "" ? (platform == "AG" ? "BR" : "") : q["kind"], Bet = bet, Win = win, Balance = balance, Time = DateTime.Now
                };
                Rounds.Add(r);
                return Json(new { result = true, id = r.Id, balance = balance });
            }
        }

        static Resp GamePage(string platform, string account, string game)
        {
            string body = "<p>game: " + E(game) + "</p>";
            if (!string.IsNullOrEmpty(account))
                body += "<p>player: " + E(account) + "</p>";
            return Html(platform + " game", body);
        }

        // time range from two strings; an end given as a date only takes in that whole day
        static Func<DateTime, bool> Range(string start, string end)
        {
            DateTime s = DateTime.MinValue, e = DateTime.MaxValue;
            bool endDay = false;
            if (!string.IsNullOrWhiteSpace(start)) DateTime.TryParse(start, Inv, DateTimeStyles.None, out s);
            if (!string.IsNullOrWhiteSpace(end) && DateTime.TryParse(end, Inv, DateTimeStyles.None, out e))
                endDay = end.Trim().Length <= 10;
            else e = DateTime.MaxValue;
            if (endDay) e = e.AddDays(1);
            return t => t >= s && (endDay ? t < e : t <= e);
        }

        static List<T> PageOf<T>(List<T> all, int page, int rows)
        {
            if (page < 1) page = 1;
            if (rows < 1) rows = 10;
            return all.Skip((page - 1) * rows).Take(rows).ToList();
        }

        // ---------------------------------------------------------------- AG

        static string AgResult(string info, string msg)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><result info=\"" + SecurityElement.Escape(info) + "\" msg=\"" + SecurityElement.Escape(msg) + "\"/>";
        }

        // creates the AG account of a site user on first use and keeps its proxy chain up to date
        static AgAccount AgAccountFor(string agCode, string userId, string userType, string userUp, string acType)
        {
            lock (Lock)
            {
                AgAccount a;
                if (!AgAccounts.TryGetValue(agCode + "|" + userId, out a))
                {
                    a = new AgAccount
                    {
                        AgCode = agCode, UserId = userId, LoginName = (agCode + "_" + userId).ToLower(), Password = NewSecret(4),
                        AcType = string.IsNullOrEmpty(acType) ? "1" : acType, Cur = "CNY"
                    };
                    AgAccounts[agCode + "|" + userId] = a;
                }
                if (!string.IsNullOrEmpty(userType)) a.UserType = userType;
                if (!string.IsNullOrEmpty(userUp)) a.UserUp = userUp;
                return a;
            }
        }

        static AgAccount AgFind(string agCode, string userId)
        {
            lock (Lock) { AgAccount a; return AgAccounts.TryGetValue(agCode + "|" + userId, out a) ? a : null; }
        }

        static Resp Ag(Req q, string op)
        {
            switch (op)
            {
                case "soap": return AgSoap(q);
                case "forwardGame":
                    {
                        if (q["agCode"] == "" || q["userId"] == "")
                            return Json(new { result = false, msg = "agCode and userId are required" });
                        AgAccount a = AgAccountFor(q["agCode"], q["userId"], q["userType"], q["userUp"], q["acType"]);
                        string url = Base + "ag/game?loginname=" + Q(a.LoginName) + "&gameType=" + Q(q["gameType"]) + "&flashId=" + Q(q["flashId"]) + "&device=" + Q(q["device"]);
                        return Json(new { result = true, url = url });
                    }
                case "userDetail":
                    {
                        AgAccount a = AgFind(q["agCode"], q["userId"]);
                        if (a == null) return Json(new { result = false, msg = "account not found" });
                        return Json(new { result = true, agUserId = a.LoginName, agUserPassword = a.Password, acType = a.AcType, cur = a.Cur });
                    }
                case "game":
                    return GamePage("AG", q["loginname"], q["gameType"] == "" ? "lobby" : q["gameType"]);
            }
            return new Resp { Status = 404, Type = "text/plain", Body = "no AG call " + op };
        }

        static Resp AgSoap(Req q)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XDocument doc = XDocument.Parse(q.Body);
            XElement call = doc.Root.Element(soap + "Body").Elements().First();
            string op = call.Name.LocalName;
            Dictionary<string, string> a = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement e in call.Elements()) a[e.Name.LocalName] = e.Value;
            Func<string, string> v = k => a.TryGetValue(k, out string s) ? s : "";
            Func<string, int, int> n = (k, d) => int.TryParse(v(k), out int i) ? i : d;
            string result;
            switch (op)
            {
                case "getBalance":
                    {
                        AgAccount acc = AgFind(v("agCode"), v("userId"));
                        result = acc == null ? "" : Money(BalanceOf("AG", acc.LoginName));
                        break;
                    }
                case "initProxyUser":
                    {
                        if (v("agCode") == "" || v("userId") == "") { result = AgResult("error", "agCode and userId are required"); break; }
                        AgAccount acc = AgAccountFor(v("agCode"), v("userId"), v("userType"), v("userUp"), "");
                        lock (Lock)
                        {
                            if (v("bbinUserId") != "") acc.BbinUserId = v("bbinUserId");
                            if (v("ptUserId") != "") acc.PtUserId = v("ptUserId");
                        }
                        result = AgResult("0", "");
                        break;
                    }
                case "checkOrCreateGameAccout":
                    {
                        if (v("agCode") == "" || v("userId") == "") { result = AgResult("error", "agCode and userId are required"); break; }
                        AgAccount acc = AgAccountFor(v("agCode"), v("userId"), v("userType"), v("userUp"), v("acType"));
                        lock (Lock) { if (v("password") != "") acc.Password = v("password"); }
                        result = AgResult("0", "");
                        break;
                    }
                case "transfer":
                    {
                        AgAccount acc = AgFind(v("agCode"), v("userId"));
                        if (acc == null) { result = AgResult("error", "account not found"); break; }
                        decimal amount;
                        decimal.TryParse(v("amount"), NumberStyles.Number, Inv, out amount);
                        result = Transfer("AG", acc.LoginName, v("billNo"), v("type"), amount, out string err, out decimal bal)
                            ? AgResult("0", Money(bal)) : AgResult("error", err);
                        break;
                    }
                case "loadAGBetRecords":
                    {
                        AgAccount acc = v("userId") == "" ? null : AgFind(v("agCode"), v("userId"));
                        List<Round> list = new List<Round>();
                        if (v("userId") == "" || acc != null)
                        {
                            HashSet<string> names = AgNames(v("agCode"));
                            Func<DateTime, bool> inRange = Range(v("startDate"), v("endDate"));
                            lock (Lock)
                                list = Rounds.Where(r => r.Wallet == "AG" && names.Contains(r.Account)
                                    && (acc == null || string.Equals(r.Account, acc.LoginName, StringComparison.OrdinalIgnoreCase))
                                    && (v("billNo") == "" || r.Id.ToString() == v("billNo"))
                                    && (v("gameType") == "" || r.Game == v("gameType"))
                                    && (v("dataType") == "" || r.Kind == v("dataType"))
                                    && inRange(r.Time)).OrderByDescending(r => r.Id).ToList();
                        }
                        var rows = PageOf(list, n("page", 1), n("rows", 10)).Select(r => new
                        {
                            billNo = r.Id.ToString(), playName = r.Account, gameType = r.Game, dataType = r.Kind,
                            betAmount = r.Bet, validBetAmount = r.Bet, netAmount = r.Win - r.Bet, balance = r.Balance, betTime = Time(r.Time)
                        });
                        var footer = new[] { new { billNo = "合计", betAmount = list.Sum(r => r.Bet), validBetAmount = list.Sum(r => r.Bet), netAmount = list.Sum(r => r.Win - r.Bet) } };
                        result = JsonSerializer.Serialize(new { total = list.Count, rows = rows, footer = footer });
                        break;
                    }
                case "loadAGFundsRecords":
                    {
                        AgAccount acc = AgFind(v("agCode"), v("userId"));
                        List<Funds> list = new List<Funds>();
                        if (acc != null)
                        {
                            Func<DateTime, bool> inRange = Range(v("startTime"), v("endTime"));
                            lock (Lock)
                                list = FundsList.Where(f => f.Wallet == "AG" && string.Equals(f.Account, acc.LoginName, StringComparison.OrdinalIgnoreCase)
                                    && (v("billNo") == "" || f.Id == v("billNo"))
                                    && (v("transferType") == "" || string.Equals(f.Type, v("transferType"), StringComparison.OrdinalIgnoreCase))
                                    && inRange(f.Time)).OrderByDescending(f => f.Time).ToList();
                        }
                        var rows = PageOf(list, n("page", 1), n("rows", 10)).Select(f => new
                        {
                            billNo = f.Id, playName = f.Account, transferType = f.Type, amount = f.Amount, balance = f.Balance, time = Time(f.Time)
                        });
                        result = JsonSerializer.Serialize(new { total = list.Count, rows = rows });
                        break;
                    }
                case "loadProxyReport":
                    result = AgProxyReport(v("agCode"), v("userId"), v("startTime"), v("endTime"), v("isShowDetail") == "1", n("page", 1), n("rows", 10));
                    break;
                default:
                    return new Resp { Status = 500, Type = "text/xml; charset=utf-8", Body = SoapFault("no operation " + op) };
            }
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + op + "Response xmlns=\"" + call.Name.NamespaceName + "\"><" + op + "Result>" + SecurityElement.Escape(result) + "</" + op + "Result></" + op + "Response>"
                + "</soap:Body></soap:Envelope>";
            return new Resp { Type = "text/xml; charset=utf-8", Body = xml };
        }

        static string SoapFault(string msg)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>"
                + SecurityElement.Escape(msg) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
        }

        static HashSet<string> AgNames(string agCode)
        {
            lock (Lock)
                return new HashSet<string>(AgAccounts.Values.Where(a => agCode == "" || a.AgCode == agCode).Select(a => a.LoginName), StringComparer.OrdinalIgnoreCase);
        }

        // the agent report: the members under userId (by the proxy chain AG was told), each member's rounds summed;
        // without detail one row per direct member with its whole downline summed into it
        static string AgProxyReport(string agCode, string userId, string start, string end, bool detail, int page, int rows)
        {
            Func<DateTime, bool> inRange = Range(start, end);
            List<AgAccount> accounts;
            List<Round> rounds;
            lock (Lock)
            {
                accounts = AgAccounts.Values.Where(a => a.AgCode == agCode).ToList();
                rounds = Rounds.Where(r => r.Wallet == "AG" && inRange(r.Time)).ToList();
            }
            Func<string, List<AgAccount>> below = null;
            below = up =>
            {
                List<AgAccount> all = new List<AgAccount>();
                foreach (AgAccount c in accounts.Where(a => string.Equals(a.UserUp, up, StringComparison.OrdinalIgnoreCase) && a.UserId != up))
                {
                    all.Add(c);
                    all.AddRange(below(c.UserId));
                }
                return all;
            };
            Func<IEnumerable<AgAccount>, string, string, object> sum = (accs, id, type) =>
            {
                HashSet<string> names = new HashSet<string>(accs.Select(a => a.LoginName), StringComparer.OrdinalIgnoreCase);
                List<Round> rs = rounds.Where(r => names.Contains(r.Account)).ToList();
                return new
                {
                    userId = id, userType = type, betCount = rs.Count, betAmount = rs.Sum(r => r.Bet), validBetAmount = rs.Sum(r => r.Bet),
                    winAmount = rs.Sum(r => r.Win), netAmount = rs.Sum(r => r.Win - r.Bet)
                };
            };
            List<object> list = new List<object>();
            AgAccount self = accounts.FirstOrDefault(a => a.UserId == userId);
            List<AgAccount> downline = below(userId);
            if (detail)
            {
                if (self != null) list.Add(sum(new[] { self }, self.UserId, self.UserType));
                foreach (AgAccount a in downline) list.Add(sum(new[] { a }, a.UserId, a.UserType));
            }
            else
            {
                if (self != null) list.Add(sum(new[] { self }, self.UserId, self.UserType));
                foreach (AgAccount c in accounts.Where(a => string.Equals(a.UserUp, userId, StringComparison.OrdinalIgnoreCase) && a.UserId != userId))
                    list.Add(sum(new[] { c }.Concat(below(c.UserId)), c.UserId, c.UserType));
            }
            List<AgAccount> everyone = downline.ToList();
            if (self != null) everyone.Add(self);
            object footer = sum(everyone, "合计", "");
            return JsonSerializer.Serialize(new { total = list.Count, rows = PageOf(list, page, rows), footer = new[] { footer } });
        }

        // AG e-game entry: AG asks the operator's site who holds the session token, then sends the player on
        static Resp AgEgame(Req q)
        {
            string token = q["st"];
            if (token == "") return Html("AG", "<p>no session token</p>", 400);
            string id = Interlocked.Increment(ref agRequestId).ToString();
            string request = "<?xml version=\"1.0\" encoding=\"utf-8\"?><request action=\"client_loginVerf\"><element id=\"" + id + "\">"
                + Prop("pcode", q["pid"]) + Prop("gcode", q["gcode"]) + Prop("userid", q["userid"]) + Prop("session_token", token)
                + Prop("gametype", q["gametype"]) + Prop("flashid", q["flashid"]) + "</element></request>";
            string answer;
            try
            {
                HttpResponseMessage r = Http.PostAsync(Site + "AG/client_NoticeTranferVerf", new StringContent(request, Encoding.UTF8, "text/xml")).Result;
                answer = r.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                return Html("AG", "<p>the operator's site did not answer: " + E(e.Message) + "</p>", 502);
            }
            Dictionary<string, string> props = new Dictionary<string, string>();
            try
            {
                XDocument doc = XDocument.Parse(answer);
                foreach (XElement e in doc.Descendants("properties"))
                    props[(string)e.Attribute("name")] = e.Value;
            }
            catch (Exception)
            {
                return Html("AG", "<p>the operator's site answered no verification: " + E(answer) + "</p>", 502);
            }
            string status = props.TryGetValue("status", out string s) ? s : "";
            string url = props.TryGetValue("url", out string u) ? u : "";
            if (status != "0" || url == "")
                return Html("AG", "<p>login refused (" + E(status) + "): " + E(props.TryGetValue("errdesc", out string d) ? d : "") + "</p>", 403);
            return new Resp { Status = 302, Type = "text/html; charset=utf-8", Location = url, Body = "<a href=\"" + E(url) + "\">" + E(url) + "</a>" };
        }

        static string Prop(string name, string value)
        {
            return "<properties name=\"" + name + "\">" + SecurityElement.Escape(value ?? "") + "</properties>";
        }

        // ---------------------------------------------------------------- PT

        static Resp PtError(string msg, int code) { return Json(new { error = msg, errorcode = code }); }

        static Resp Pt(Req q, string op)
        {
            switch (op)
            {
                case "sign":
                    {
                        if (q["apiuser"] == "") return PtError("apiuser is required", 1);
                        string sign = NewSecret(16);
                        lock (Lock) PtSigns[sign] = q["apiuser"];
                        return Json(new { result = new { sign = sign } });
                    }
                case "createadmin":
                    {
                        string name = q["adminname"];
                        if (name == "" || q["password"] == "") return PtError("adminname and password are required", 2);
                        lock (Lock)
                        {
                            if (PtAdmins.ContainsKey(name) || PtPlayers.ContainsKey(name)) return PtError("Admin " + name + " already exists", 3);
                            PtAdmins[name] = q["entity"];
                        }
                        return Json(new { result = "Admin " + name + " has been created successfully" });
                    }
                case "createplayer":
                    {
                        string name = q["playername"].ToUpper(), admin = q["adminname"];
                        if (name == "") return PtError("playername is required", 2);
                        lock (Lock)
                        {
                            if (!PtAdmins.ContainsKey(admin)) return PtError("Admin " + admin + " not found", 4);
                            if (PtPlayers.ContainsKey(name) || PtAdmins.ContainsKey(name)) return PtError("Player " + name + " already exists", 3);
                            PtPlayer pl = new PtPlayer { Name = name, Password = NewSecret(5), Admin = admin, Entity = q["entity"] };
                            PtPlayers[name] = pl;
                            return Json(new { result = new { playername = pl.Name, password = pl.Password, adminname = pl.Admin } });
                        }
                    }
                case "deposit":
                case "withdraw":
                    {
                        string name = q["playername"];
                        if (!AccountExists("PT", name)) return PtError("Player " + name + " not found", 5);
                        if (!Transfer("PT", name, q["externaltranid"], op == "deposit" ? "IN" : "OUT", q.Dec("amount"), out string err, out decimal bal))
                            return PtError(err, 6);
                        return Json(new { result = new { result = op == "deposit" ? "Deposit OK" : "Withdraw OK", balance = bal, externaltranid = q["externaltranid"] } });
                    }
                case "balance":
                    {
                        string name = q["playername"];
                        if (!AccountExists("PT", name)) return PtError("Player " + name + " not found", 5);
                        return Json(new { result = new { balance = BalanceOf("PT", name) } });
                    }
                case "playerbets":
                    {
                        string name = q["playername"];
                        Func<DateTime, bool> inRange = Range(q["startdate"], q["enddate"]);
                        List<Round> list;
                        lock (Lock)
                            list = Rounds.Where(r => r.Wallet == "PT" && string.Equals(r.Account, name, StringComparison.OrdinalIgnoreCase) && inRange(r.Time))
                                .OrderByDescending(r => r.Id).ToList();
                        int page = Math.Max(1, q.Int("page", 1)), per = q.Int("perPage", 20);
                        var rows = PageOf(list, page, per).Select(r => new
                        {
                            PLAYERNAME = r.Account, GAMEID = r.Id.ToString(), GAMECODE = r.Game, GAMENAME = r.Game, GAMEDATE = Time(r.Time),
                            BET = r.Bet, WIN = r.Win, BALANCE = r.Balance
                        });
                        return Json(new { result = rows, pagination = Pagination(page, per, list.Count) });
                    }
                case "userreport":
                    {
                        // a player's days, or for an admin the days of each of its players
                        string name = q["playername"];
                        HashSet<string> players;
                        lock (Lock)
                            players = PtAdmins.ContainsKey(name)
                                ? new HashSet<string>(PtPlayers.Values.Where(pl => string.Equals(pl.Admin, name, StringComparison.OrdinalIgnoreCase)).Select(pl => pl.Name), StringComparer.OrdinalIgnoreCase)
                                : new HashSet<string>(new[] { name }, StringComparer.OrdinalIgnoreCase);
                        Func<DateTime, bool> inRange = Range(q["startdate"], q["enddate"]);
                        List<object> list;
                        lock (Lock)
                            list = Rounds.Where(r => r.Wallet == "PT" && players.Contains(r.Account) && inRange(r.Time))
                                .GroupBy(r => new { day = r.Time.ToString("yyyy-MM-dd", Inv), player = r.Account.ToUpper() })
                                .OrderBy(g => g.Key.day).ThenBy(g => g.Key.player)
                                .Select(g => (object)new
                                {
                                    STATSDATE = g.Key.day, PLAYERNAME = g.Key.player, GAMES = g.Count(), BETS = g.Sum(r => r.Bet),
                                    WINS = g.Sum(r => r.Win), NETLOSS = g.Sum(r => r.Bet - r.Win)
                                }).ToList();
                        int page = Math.Max(1, q.Int("page", 1)), per = q.Int("perPage", 20);
                        return Json(new { result = PageOf(list, page, per), pagination = Pagination(page, per, list.Count) });
                    }
                case "PTPlayLogin.aspx":
                    {
                        bool known;
                        lock (Lock) known = PtSigns.ContainsKey(q["sign"]);
                        if (!known) return Html("PT", "<p>the sign is not valid</p>", 403);
                        return GamePage("PT", "", q["ptPlayCode"] == "" ? "lobby" : q["ptPlayCode"]);
                    }
            }
            return new Resp { Status = 404, Type = "text/plain", Body = "no PT call " + op };
        }

        static object Pagination(int page, int per, int count)
        {
            if (per < 1) per = 20;
            return new { currentPage = page, totalPages = (count + per - 1) / per, itemsPerPage = per, totalCount = count };
        }

        // ---------------------------------------------------------------- MG

        static Resp Mg(Req q, string op)
        {
            switch (op)
            {
                case "launch":
                    {
                        string token = q["token"];
                        if (token == "" || q["itemid"] == "") return Json(new { error = "token and itemid are required" });
                        lock (Lock) MgPlayers.Add(token);
                        string url = Base + "mg/game?token=" + Q(token) + "&appid=" + Q(q["appid"]) + "&itemid=" + Q(q["itemid"]) + "&lang=" + Q(q["lang"]);
                        return Json(new { result = new { url = url } });
                    }
                case "game":
                    return GamePage("MG", q["token"], "item " + q["itemid"] + " (application " + q["appid"] + ")");
            }
            return new Resp { Status = 404, Type = "text/plain", Body = "no MG call " + op };
        }

        // ---------------------------------------------------------------- BBIN

        static Resp BbinAnswer(bool ok, string code, string message) { return Json(new { result = ok, data = new { Code = code, Message = message } }); }

        static BbinMember BbinFind(string name) { lock (Lock) { BbinMember m; return BbinMembers.TryGetValue(name ?? "", out m) ? m : null; } }

        static Resp Bbin(Req q, string op)
        {
            string name = q["username"];
            switch (op)
            {
                case "CreateMember":
                    if (name == "" || q["password"] == "") return BbinAnswer(false, "21002", "username and password are required");
                    if (q["uppername"] == "") return BbinAnswer(false, "21003", "uppername is required");
                    lock (Lock)
                    {
                        if (BbinMembers.ContainsKey(name)) return BbinAnswer(false, "21001", "The account is repeated");
                        BbinMembers[name] = new BbinMember { UserName = name, UpperName = q["uppername"], Password = q["password"] };
                    }
                    return BbinAnswer(true, "21100", "The account is created");
                case "Login":
                    {
                        BbinMember m = BbinFind(name);
                        if (m == null) return BbinAnswer(false, "22002", "The user is not exist");
                        if (m.Password != q["password"]) return BbinAnswer(false, "22003", "The password is wrong");
                        string url = Base + "bbin/game?username=" + Q(m.UserName) + "&page_site=" + Q(q["page_site"]);
                        return new Resp
                        {
                            Type = "text/html; charset=utf-8",
                            Body = "<html><head><meta charset=\"utf-8\"></head><body><script type=\"text/javascript\">window.location.href='" + url + "';</script><a href=\"" + E(url) + "\">BBIN</a></body></html>"
                        };
                    }
                case "Logout":
                    if (BbinFind(name) == null) return BbinAnswer(false, "22002", "The user is not exist");
                    return BbinAnswer(true, "22001", "User logout");
                case "CheckUsrBalance":
                    {
                        BbinMember m = BbinFind(name);
                        if (m == null) return BbinAnswer(false, "22002", "The user is not exist");
                        decimal b = BalanceOf("BBIN", m.UserName);
                        return Json(new { result = true, data = new[] { new { LoginName = m.UserName, Currency = "RMB", Balance = b, TotalBalance = b } } });
                    }
                case "Transfer":
                case "PlatformTransfer":
                    {
                        BbinMember m = BbinFind(name);
                        if (m == null) return BbinAnswer(false, "22002", "The user is not exist");
                        string wallet = op == "Transfer" ? "BBIN" : "BBIN-" + q["gamekind"];
                        string id = op == "Transfer" ? q["remitno"] : q["transid"];
                        decimal amount = op == "Transfer" ? q.Dec("remit") : q.Dec("credit");
                        if (!Transfer(wallet, m.UserName, id, q["action"], amount, out string err, out decimal bal))
                            return BbinAnswer(false, "44003", err);
                        return BbinAnswer(true, "11100", "Transfer Successful");
                    }
                case "CheckTransfer":
                    {
                        Funds f = FindTransfer("BBIN", q["transid"]);
                        if (f == null) return Json(new { result = false, data = new { TransID = q["transid"], Status = "-1", Code = "14001", Message = "The transfer is not exist" } });
                        return Json(new { result = true, data = new { TransID = f.Id, TransType = f.Type, Status = "1", Code = "", Message = "" } });
                    }
                case "PlatformBalance":
                    {
                        BbinMember m = BbinFind(name);
                        if (m == null) return BbinAnswer(false, "22002", "The user is not exist");
                        return Json(new { result = true, data = new { LoginName = m.UserName, GameKind = q["gamekind"], Balance = BalanceOf("BBIN-" + q["gamekind"], m.UserName) } });
                    }
                case "game":
                    return GamePage("BBIN", name, q["page_site"] == "" ? "hall" : q["page_site"]);
            }
            return new Resp { Status = 404, Type = "text/plain", Body = "no BBIN call " + op };
        }

        // ---------------------------------------------------------------- short-URL service

        static readonly Dictionary<string, string> ShortUrls = new Dictionary<string, string>();
        static readonly Dictionary<string, string> ShortCodes = new Dictionary<string, string>();

        // POST /api.php?do=create with token and short_url (the long address): {"status":true,"message":SHORT_URL};
        // the same long address gets the same short one
        static Resp ShortUrl(Req q)
        {
            if (q["do"] != "create") return Json(new { status = false, message = "unknown do: " + q["do"] });
            string longUrl = q["short_url"];
            if (q["token"] == "") return Json(new { status = false, message = "token is required" });
            if (!longUrl.StartsWith("http://") && !longUrl.StartsWith("https://")) return Json(new { status = false, message = "short_url must be an http address" });
            string code;
            lock (Lock)
            {
                if (!ShortCodes.TryGetValue(longUrl, out code))
                {
                    code = NewSecret(4);
                    ShortCodes[longUrl] = code;
                    ShortUrls[code] = longUrl;
                }
            }
            return Json(new { status = true, message = Base + "s/" + code });
        }

        static Resp ShortUrlOpen(string code)
        {
            string longUrl;
            lock (Lock) if (!ShortUrls.TryGetValue(code, out longUrl)) return new Resp { Status = 404, Type = "text/plain", Body = "no short address " + code };
            return new Resp { Status = 302, Type = "text/html; charset=utf-8", Location = longUrl, Body = "<a href=\"" + E(longUrl) + "\">" + E(longUrl) + "</a>" };
        }

        // ---------------------------------------------------------------- KY poker

        static Resp KyAnswer(int s, object d) { return Json(new { s = s, m = "/channelHandle", d = d }); }

        static Resp Poker(Req q, string op)
        {
            if (op == "game") return GamePage("KY poker", q["account"], "kind " + q["KindID"]);
            if (op != "channelHandle") return new Resp { Status = 404, Type = "text/plain", Body = "no poker call " + op };
            int s = q.Int("s", -1);
            string account = q["account"];
            if (q["agent"] == "" || q["key"] == "") return KyAnswer(s, new { code = 5, msg = "agent and key are required" });
            if (account == "" && s != 4) return KyAnswer(s, new { code = 3, msg = "account is required" });
            switch (s)
            {
                case 0: // login: the account is made on first use; money, when given, is carried in first
                    {
                        lock (Lock) KyPlayers.Add(account);
                        if (q.Dec("money") > 0 && !Transfer("KY", account, q["orderid"], "IN", q.Dec("money"), out string err, out decimal bal))
                            return KyAnswer(s, new { code = 34, msg = err });
                        string url = Base + "poker/game?account=" + Q(account) + "&KindID=" + Q(q["KindID"]) + "&lineCode=" + Q(q["lineCode"]);
                        return KyAnswer(s, new { code = 0, url = url });
                    }
                case 1:
                    if (!AccountExists("KY", account)) return KyAnswer(s, new { code = 35, msg = "account not found" });
                    return KyAnswer(s, new { code = 0, account = account, totalMoney = BalanceOf("KY", account), freeMoney = BalanceOf("KY", account) });
                case 2:
                case 3:
                    {
                        if (!AccountExists("KY", account)) return KyAnswer(s, new { code = 35, msg = "account not found" });
                        if (!Transfer("KY", account, q["orderid"], s == 2 ? "IN" : "OUT", q.Dec("money"), out string err, out decimal bal))
                            return KyAnswer(s, new { code = 38, msg = err });
                        return KyAnswer(s, new { code = 0, account = account, money = bal });
                    }
                case 4:
                    {
                        Funds f = FindTransfer("KY", q["orderid"]);
                        return KyAnswer(s, new { code = 0, status = f == null ? -1 : 0, money = f == null ? 0m : f.Amount });
                    }
            }
            return KyAnswer(s, new { code = 1, msg = "unknown operation " + s });
        }
    }
}
