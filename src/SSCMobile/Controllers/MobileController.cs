/*
 * Serves the mobile site's pages and JSON endpoints for a lottery platform: the home page with
 * cached news and promotions, the lottery hall, draw results, promotion and notice pages, user
 * messages, per-lottery game pages with computed bonuses, and betting actions for several lottery
 * families. Most actions read a token through CSession.GetToken, pass it to a server object's
 * Login, and then read the user from GetUser. Every betting action shares one static table of last
 * bet times keyed by token, guarded by a single lock, to throttle bets to one per three seconds.
 * After that check it tests the current draw window from LotteryPlan and submits a formatted
 * record through the server object. Bonuses shown and submitted come from a shared formula:
 * begin_bonus plus (user level value / 0.005) times bonus_distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ssc.lottery;
using System.Xml;
using paul;
using SSCMobile.Models;
using System.Reflection;
using System.Web.Security;
using paul.services;
using ssc.system;
using System.Text;
using log4net;
using paul.Util;
using System.Dynamic;
using paul.json;
using paul.user;
using Newtonsoft.Json;
using System.Collections;
using BraveNo.Entity;
using Utity.Entity;
using ClsDatabase;
using Utity.Common;
using paul.system;
using Utity.Models;
using paul.SLApi;
using config;
using paul.Plan;
using paul.Services.db;

namespace SSCMobile.Controllers
{
    public partial class MobileController : CaiController
    {
        /// <summary>
        /// Logger named after the controller type; it is static, so all requests share it.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Single process-wide lock object; every betting action holds it while it reads and
        /// updates ht_bet_last_time, so the rate-limit check for all users runs one request at a
        /// time.
        /// </summary>
        public static object myLockedObject = new object();
        /// <summary>
        /// Maps a session token to the DateTime of that token's last accepted bet. An entry is
        /// created on the first bet and overwritten only when a bet passes the three-second check,
        /// so a rejected attempt leaves the old time in place. No code in this controller removes
        /// entries.
        /// </summary>
        public static Hashtable ht_bet_last_time = Hashtable.Synchronized(new Hashtable());//限制下注速度

        public ActionResult Index()
        {
            if (!CMobileUtil.IsWap(Request))
            {
                string domainname = CMobileUtil.GetUrlDomainName(Request.Url.ToString());
                return Redirect(string.IsNullOrEmpty(domainname) ? "/" : "http://web." + domainname);
            }

            // Login reports success through the out flag; the user id and unread message count are
            // read only when it is true, and anonymous visitors get a count of zero.
            string token = CSession.GetToken(this);
            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            sl.Login(token, out loggedIn);
            if (loggedIn)
            {
                CDBHelper cdbhelper = new CDBHelper();
                string user_id = sl.GetUser().user_id;
                ViewBag.NoticeCount = cdbhelper.GetMessageCnt(user_id);
                ViewBag.UserId = user_id;
            }
            else
            {
                ViewBag.NoticeCount = 0;
            }

            ViewBag.IsLogin = loggedIn;

            #region 加载首页公告
            // News is cached under a fixed key for five minutes. An empty cached list counts as a
            // miss, so the database is queried again in that case.
            string all_news_cache_key = "all_news_cache_key";
            WebCacheHelper webCache = new WebCacheHelper();
            List<News> allnews = webCache.Get<List<News>>(all_news_cache_key);
            List<News> systemnews = new List<News>();
            string newsJson = "[]";
            // With the cache missed and the database returning null, systemnews stays empty and
            // newsJson keeps its "[]" default, so the view still gets valid JSON.
            if (allnews == null || allnews.Count == 0)
            {
                CDBNews cdbnews = new CDBNews();
                allnews = cdbnews.GetAllNews();
                if (allnews != null)
                {
                    webCache.Set(all_news_cache_key, allnews, DateTime.Now.AddMinutes(5), TimeSpan.Zero);
                    // The page model is the first six news items of any type, in the order
                    // GetAllNews returned them.
                    systemnews = allnews.Take(6).ToList();
                    // The scrolling ticker uses only items with news_type 2, and only the first
                    // two of them, serialized with title, text and a "yyyy-MM-dd HH:mm:ss"
                    // timestamp.
                    var temp_newscrollurl = (from t in allnews
                                             where t.news_type == 2
                                             select new
                                             {
                                                 title = t.news_title,
                                                 text = t.news_content,
                                                 modify_time = t.date_time.ToString("yyyy-MM-dd HH:mm:ss")
                                             });
                    newsJson = JsonConvert.SerializeObject(temp_newscrollurl.Take(2));
                }
            }
            else
            {
                // Cache-hit path; it builds the same six-item list and two-item ticker JSON as the
                // miss path, so the view sees identical shapes either way.
                systemnews = allnews.Take(6).ToList();
                newsJson = JsonConvert.SerializeObject(
                        (from t in allnews
                         where t.news_type == 2
                         select new
                         {
                             title = t.news_title,
                             text = t.news_content,
                             modify_time = t.date_time.ToString("yyyy-MM-dd HH:mm:ss")
                         }).Take(2)
                    );
            }
            
            ViewBag.News = newsJson;
            #endregion

            #region 加载优惠活动
            // Promotions are cached for sixty minutes under their own key, sharing the
            // WebCacheHelper instance used for news; an empty cached list again triggers a reload.
            string all_promotion_cache_key = "all_promotion_cache_key";
            List<Promotion> pd = webCache.Get<List<Promotion>>(all_promotion_cache_key);
            if (pd == null || pd.Count==0)
            {
                pd = new List<Promotion>();
                CDBPromotion cdbpromotion = new CDBPromotion();
                DataTable dtPromotion = cdbpromotion.LoadAllPromotion();
                foreach (DataRow _drItem in dtPromotion.Rows)
                {
                    Promotion model = new Promotion();
                    // Convert.ToInt32 throws if a row's id is DBNull, while the string columns
                    // become empty strings through DBNull.ToString.
                    model.id = Convert.ToInt32(_drItem["id"]);
                    model.title = _drItem["title"].ToString();
                    model.small_pic_url = _drItem["small_pic_url"].ToString();
                    model.big_pic_url = _drItem["big_pic_url"].ToString();
                    model.active_time = _drItem["active_time"].ToString();
                    model.active_object = _drItem["active_object"].ToString();
                    model.profile = _drItem["profile"].ToString();
                    model.jump_url = _drItem["jump_url"].ToString();
                    pd.Add(model);
                }
                webCache.Set(all_promotion_cache_key, pd, DateTime.Now.AddMinutes(60), TimeSpan.Zero);
            }
            ViewBag.PromotionList = pd;
            #endregion
            
            // The token is handed to the view even when login failed, in which case it may be
            // empty.
            ViewData["Token"] = token;
            return View(systemnews);
        }
        public ActionResult Hall()
        {
            // Only lotteries that pass the open filters in GetLotteryTypes appear, sorted by
            // SortId.
            List<TalviDor.Models.LotteryType> ls = GetLotteryTypes();
            return View(ls);
        }

        // /Mobile/Award
        public ActionResult Award()
        {
            // Without a lottery_type parameter the action lists the newest draw of every lottery;
            // with one, it lists up to 30 recent draws of that lottery and renders the AwardDetail
            // view.
            manageDB cdb = new manageDB();
            string lottery_type = Request["lottery_type"];
            List<Lottery_Info> lst_lottery = new List<Lottery_Info>();

            // The inner query numbers each lottery's draws by open_time descending and keeps row
            // 1, giving one latest draw per lottery, and the join keeps only lottery types whose
            // is_open and IS_StopBet columns are both '是'.
            string strsql = @"select * from lottery_type as a
inner join (select * from (select [id],[lottery_type],[expect_number],[open_number],[open_time],[accountTime],rownum = row_number() over(partition by lottery_info.[lottery_type] order by lottery_info.open_time desc) 
from lottery_info) t where t.rownum = 1) as b on a.lottery_id=b.lottery_type
where a.is_open='是' and a.IS_StopBet='是'";
            if (!string.IsNullOrEmpty(lottery_type))
            {
                // The parameter is attached to the shared command before getDataTable runs; the
                // default query uses no parameters, so only the filtered query gets one.
                cdb.comm.Parameters.Clear();
                cdb.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lottery_type;
                strsql = "select top 30 [id],[lottery_type],[expect_number],[open_number],[fenxi],[open_time],[accountTimes],[accountTime] from lottery_info where lottery_type=@lottery_type order by open_time desc";
            }
            DataTable dt = cdb.getDataTable(strsql);
            foreach (DataRow _datarow in dt.Rows)
            {
                Lottery_Info model = new Lottery_Info();
                // The initial 1 never survives: int.TryParse always writes its out argument, so an
                // unparsable lottery_type gives 0, and that id is passed to GetLotteryName.
                int lotteryTypeId = 1;
                int.TryParse(_datarow["lottery_type"].ToString(), out lotteryTypeId);

                model.id = _datarow["id"].ToString();
                model.lottery_name = CMobileUtil.GetLotteryName(lotteryTypeId);
                model.lottery_type = _datarow["lottery_type"].ToString();
                model.expect_number = _datarow["expect_number"].ToString();
                model.open_number = _datarow["open_number"].ToString();
                model.open_time = _datarow["open_time"].ToString();
                lst_lottery.Add(model);
            }
            // The same Lottery_Info list feeds both views; only the view name changes with the
            // presence of the filter.
            if (string.IsNullOrEmpty(lottery_type))
            {
                return View(lst_lottery);
            }
            else
            {
                return View("AwardDetail", lst_lottery);
            }
        }

        public ActionResult TopUp()
        {
            string token = CSession.GetToken(this);
            // With no token, a script alert is returned instead of a redirect, so the user sees a
            // message before the browser moves to /login.
            if (string.IsNullOrEmpty(token))
            {
                return Content("<script>alert('请先登录再充值！');location.href='/login';</script>");
            }
            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            sl.Login(token, out loggedIn);
            if (!loggedIn) { return Redirect("/login"); }
            userClass user = sl.GetUser();

            // The deposit URL is the configured base plus the user number, the session token and a
            // millisecond timestamp, for example "?id=1001&token=abc&r=20240101120000123", so each
            // redirect URL differs.
            string deposit_setting = CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
            deposit_setting = deposit_setting + "?id=" + user.user_number + "&token=" + token + "&r=" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            return Redirect(deposit_setting);
        }

        //获取彩票大厅游戏
        List<TalviDor.Models.LotteryType> GetLotteryTypes()
        {
            // Reads every lottery type from Lottery_type_Cache and keeps only those with both
            // isOpen and IS_StopBet set, mapping each into the hall model; ClassId is derived from
            // the template name through settingClass.toLotteryClass.
            List<Lottery_Type_Model> lst_all_lottery = paul.system.Lottery_type_Cache.getAll();
            List<TalviDor.Models.LotteryType> lt = new List<TalviDor.Models.LotteryType>();
            foreach (Lottery_Type_Model m in lst_all_lottery)
            {
                if (m.isOpen && m.IS_StopBet)
                {
                    TalviDor.Models.LotteryType temp = new TalviDor.Models.LotteryType();
                    temp.Id = m.lottery_id.ToString();
                    temp.Code = m.lottery_code;
                    temp.Name = m.lottery_name;
                    temp.Template = m.template;
                    temp.SortId = m.SortId;
                    temp.ClassId = settingClass.toLotteryClass(m.template);
                    lt.Add(temp);
                }
            }
            // OrderBy is a stable sort, so lotteries with equal SortId keep the order the cache
            // returned them in.
            return lt.OrderBy(p => p.SortId).ToList<TalviDor.Models.LotteryType>();
        }

        //访问彩种大厅
        [HttpPost]
        public string LoadLotteryHall()
        {
            // Returns the same filtered, sorted list as Hall, serialized to a JSON string for
            // client-side rendering.
            List<TalviDor.Models.LotteryType> lt = GetLotteryTypes();
            return JsonHelper.JsonSerializer(lt);
        }

        public ActionResult Promotions()
        {

            // Unlike Index, this list is read straight from the database on every request without
            // the promotion cache.
            CDBPromotion cdbPromotion = new CDBPromotion();
            List<Promotion> lst_promotion = new List<Promotion>();
            DataTable dtPromotion = cdbPromotion.LoadAllPromotion();
            foreach (DataRow _drItem in dtPromotion.Rows)
            {
                Promotion model = new Promotion();
                model.id = Convert.ToInt32(_drItem["id"]);
                model.title = _drItem["title"].ToString();
                model.small_pic_url = _drItem["small_pic_url"].ToString();
                model.big_pic_url = _drItem["big_pic_url"].ToString();
                model.active_time = _drItem["active_time"].ToString();
                model.active_object = _drItem["active_object"].ToString();
                model.profile = _drItem["profile"].ToString();
                model.jump_url = _drItem["jump_url"].ToString();
                lst_promotion.Add(model);
            }
            ViewData["PromotionList"] = lst_promotion;
            return View();
        }


        /// <summary>
        /// 优惠活动
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Promotion(int id = 0)
        {

            // Id 0, or an id with no matching row, yields an empty model, so the view must handle
            // blank fields; the model's id is not filled in here.
            Promotion model = new Promotion();
            if (id != 0)
            {
                CDBPromotion cdbPromotion = new CDBPromotion();
                DataTable dtPromotion = cdbPromotion.GetByID(id);
                if (dtPromotion != null && dtPromotion.Rows.Count > 0)
                {
                    DataRow _drItem = dtPromotion.Rows[0];
                    model.title = _drItem["title"].ToString();
                    string small_pic_url = _drItem["small_pic_url"].ToString();
                    if (!small_pic_url.StartsWith("http"))
                    {
                        small_pic_url = "http:" + small_pic_url;
                    }
                    model.small_pic_url = small_pic_url;
                    string big_pic_url = _drItem["big_pic_url"].ToString();
                    if (!big_pic_url.StartsWith("http"))
                    {
                        big_pic_url = "http:" + big_pic_url;
                    }
                    model.big_pic_url = big_pic_url;
                    model.active_time = _drItem["active_time"].ToString();
                    model.active_object = _drItem["active_object"].ToString();
                    model.profile = _drItem["profile"].ToString();
                    model.detail = _drItem["detail"].ToString();
                    model.jump_url = _drItem["jump_url"].ToString();
                }
            }
            return View(model);
        }

        public ActionResult Living_index()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                // Response.Redirect is issued directly and null returned, so MVC renders nothing
                // further for this request.
                Response.Redirect("/login/index");
                return null;
            }
            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            sl.Login(token, out loggedIn);
            if (!loggedIn)
            {
                Response.Redirect("/login/index");
                return null;
            }

            CDBHelper cdbhelper = new CDBHelper();
            // GetUser is called twice in this action; both calls read from the same logged-in
            // serverLottery instance.
            ViewData["cnt"] = cdbhelper.GetMessageCnt(sl.GetUser().user_id);
            ViewData["news_content"] = cdbhelper.GetLastNews_content();
            userClass user = sl.GetUser();
            usermodel model = new usermodel();
            model.user_id = user.user_id;
            model.FreezePoint = user.mone_dongjie();
            model.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            // Available points are the user_money balance minus the frozen amount, e.g. 500 minus
            // 120 frozen gives 380.
            model.AvailablePoint = model.GamePoint - model.FreezePoint;
            model.bank_name = user.getUserInfo("bank_name");
            model.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            model.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));
            // The user id, type and number are encrypted with SafeClass.default_key before
            // reaching the view.
            model.encryt_user_id = SafeClass.Encrypt(user.user_id, SafeClass.default_key);
            model.encryt_user_type = SafeClass.Encrypt(user.user_type.ToString(), SafeClass.default_key);
            model.encryt_user_number = SafeClass.Encrypt(user.user_number.ToString(), SafeClass.default_key);
            ViewData["user"] = model;
            return View();
        }

        //清除信息
        public ActionResult RemoveUserNoticeById()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token)) { Response.Redirect("/login/index"); return null; }
            string _id = Request["id"];
            // A missing id returns null, which gives an empty response rather than an error.
            if (string.IsNullOrEmpty(_id)) { return null; }

            // The message is deleted through DeleteMessageById with both the current user's id and
            // the requested message id.
            userClass user = new userClass(token, true);
            CDBHelper cdbhelper = new CDBHelper();
            cdbhelper.DeleteMessageById(user.user_id, _id);
            return Content("success");
        }

        public ActionResult UserNotice()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token)) { Response.Redirect("/login/index"); return null; }
            // Builds the user from the token alone, without the serverLottery login step the page
            // actions use.
            userClass user = new userClass(token, true);
            CDBHelper cdbhelper = new CDBHelper();
            List<SSCMobile.Models.message_detail> lst_message = cdbhelper.GetMessage(user.user_id);
            return View(lst_message);
        }
        #region 彩种开奖倒计时
        [HttpPost]
        public ActionResult GetScheduleAndIssueNumber(int id = 0)
        {
            // Id 0 returns null, so the client receives an empty response instead of schedule
            // JSON.
            if (id == 0) { return null; }
            LotteryPlan plan = new LotteryPlan(id);
            LotterySchedule schedule = plan.getCurrentLotterySchedule();
            string IssueNumber = plan.getNextExpectNumber();
            // Times are measured against the database server's clock from CDBServer, not the web
            // server's clock.
            DateTime current = CDBServer.GetServerCurrentTime();
            TimeSpan span = schedule.EndTime - current;
            
            GetScheduleAndIssueNumber_Json temp = new GetScheduleAndIssueNumber_Json();
            temp.issue_number = IssueNumber;
            temp.lottery_get_time = schedule.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
            temp.lottery_time = schedule.AnnounceTime.ToString("yyyy-MM-dd HH:mm:ss");
            // differ is the number of seconds until betting closes for the current issue, clamped
            // to 0 once EndTime has passed.
            temp.differ = span.TotalSeconds > 0 ? span.TotalSeconds : 0;
            #region 是否通知提速，用于PK10,空中赛车
            // advance is the seconds left until the announcement, capped at the fixed gap between
            // EndTime and AnnounceTime. Example with EndTime 12:00:00 and AnnounceTime 12:01:00
            // (gap 60): at 11:59:00 untilAnnounce is 120, so advance is 60; at 12:00:30 it is 30;
            // at 12:01:10 it is negative, so 0.
            TimeSpan untilAnnounce = schedule.AnnounceTime - current;
            TimeSpan closeToAnnounce = schedule.AnnounceTime - schedule.EndTime;
            if (closeToAnnounce.TotalSeconds > untilAnnounce.TotalSeconds)
            {
                // Convert.ToInt32 on a double rounds to the nearest integer, with halves going to
                // the even number, so 30.5 seconds becomes 30.
                temp.advance = (untilAnnounce.TotalSeconds <= 0) ? 0 : Convert.ToInt32(untilAnnounce.TotalSeconds);
            }
            else
            {
                temp.advance = Convert.ToInt32(closeToAnnounce.TotalSeconds);
            }
            #endregion

            // AllowGet is set although the action only accepts POST.
            return Json(temp, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region 加载开奖记录
        [HttpPost]
        public ActionResult GetLotteryResult(int id)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                // Without a token the action returns an empty body rather than a JSON error.
                return Content("");
            }

            // For the instant lottery there is no shared draw: results are this user's last ten
            // bets, read with a connection string chosen by the user's server_zone.
            if (id == serverLottery.INSTANT_LOTTERY)
            {
                userClass user = new userClass(token, true);
                CDBlottery_bet bet = new CDBlottery_bet(CUser_lottery_pan.GetConnectionString(user.server_zone));
                DataTable dt = bet.loadUserLotteryBet(user.user_id, id.ToString(), user.lottery_pan, 10);
                List<Lottery_Info> lst_lottery = new List<Lottery_Info>();
                // Defaults used when the user has no bets yet: five zeros as the open number, an
                // issue number made from the current database time, and an empty open time.
                string open_number = "0,0,0,0,0";
                DateTime currentTime = ClsDatabase.CDBServer.GetServerCurrentTime();
                string expect_number = currentTime.ToString("yyyyMMddHHmmss");
                string open_time = "";
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The header fields come from the first row, which is the newest bet if
                    // loadUserLotteryBet returns rows newest first.
                    open_time = Convert.ToDateTime(dt.Rows[0]["date_time"]).ToString("yyyy-MM-dd HH:mm:ss");
                    open_number = dt.Rows[0]["open_number"].ToString();
                    expect_number = dt.Rows[0]["expect_number"].ToString();
                    foreach (DataRow _datarow in dt.Rows)
                    {
                        Lottery_Info model = new Lottery_Info();
                        model.expect_number = _datarow["expect_number"].ToString();
                        model.open_number = _datarow["open_number"].ToString();
                        model.open_time = Convert.ToDateTime(_datarow["date_time"]).ToString("yyyy-MM-dd HH:mm:ss");
                        lst_lottery.Add(model);
                    }
                }

                var lotteryResult = new
                {
                    expect_number = expect_number,
                    open_number = open_number.Split(','),
                    open_time = open_time,
                    lst_lottery = lst_lottery
                };
                return Json(lotteryResult);
            }
            #region 加拿大28
            else if (id == 19)
            {
                CDBHelper cdbhelper = new CDBHelper();
                List<Lottery_Info> lst_lottery = cdbhelper.GetLottery_Info(id, 10);
                // With no draw record yet the result is empty.
                Lottery_Info model = lst_lottery.FirstOrDefault() ?? new Lottery_Info { open_number = "" };
                string open_time = model.open_time;
                string open_number = model.open_number;
                string expect_number = model.expect_number;
                foreach (Lottery_Info item in lst_lottery)
                {
                    string open_number_temp = item.open_number;
                    // Each draw is rewritten as a sum expression, for example "3,5,8" becomes "3 +
                    // 5 + 8=16". Convert.ToInt32 throws if any part is not an integer, including
                    // an empty open_number.
                    int sumMoney = open_number_temp.Split(',').Select(x => Convert.ToInt32(x)).Sum();
                    item.open_number = open_number_temp.Replace(",", " + ") + "=" + sumMoney;
                }
                var lotteryResult = new
                {
                    expect_number = expect_number,
                    open_number = open_number.Split(','),
                    open_time = open_time,
                    lst_lottery = lst_lottery
                };
                return Json(lotteryResult);
            #endregion
            }
            else
            {
                CDBHelper cdbhelper = new CDBHelper();
                List<Lottery_Info> lst_lottery = cdbhelper.GetLottery_Info(id, 10);
                // General case: the latest ten draws of the lottery, with the newest one also
                // returned as the header. When there is none, an empty open_number splits into a
                // one-element array holding "".
                Lottery_Info model = lst_lottery.FirstOrDefault() ?? new Lottery_Info { open_number = "" };
                string open_time = model.open_time;
                string open_number = model.open_number;
                string expect_number = model.expect_number;
                var lotteryResult = new
                {
                    expect_number = expect_number,
                    open_number = open_number.Split(','),
                    open_time = open_time,
                    lst_lottery = lst_lottery
                };
                return Json(lotteryResult);
            }
        }
        #endregion

        /// <summary>
        /// Common response shape for the betting endpoints: status (1 for success, 0 for a failure,
        /// -100 used by Betting for rule and save failures), a message, and optional data. It is
        /// serialized with Newtonsoft and returned as Content.
        /// </summary>
        public ActionResult JsonData(int status = 1, string message = "", object data = null)
        {
            var result = new
            {
                status = status,
                message = message,
                data = data
            };
            return Content(JsonConvert.SerializeObject(result));
        }

        public ActionResult Lottery(int id = 1)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Content("<script>alert('您未登录或登录已过期，请重新登录！');location.href='/login';</script>");
            }
            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            // Login returns an error message used in the alert when it fails.
            string _loginError = sl.Login(token, out loggedIn);
            if (!loggedIn) { return Content("<script>alert('" + _loginError + "');location.href='/login';</script>"); }
            // onlineLast is called on the logged-in user before the page data is gathered.
            sl.GetUser().onlineLast();
            userClass user = sl.GetUser();

            //余额
            ViewData["UserBalance"] = user.GetAvailablePoint();
            //冻结金额
            ViewData["FrozenMoney"] = user.mone_dongjie();

            string user_number = user.user_number;
            string deposit_setting = CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
            // Same deposit URL as TopUp but without the timestamp parameter.
            deposit_setting = deposit_setting + "?id=" + user_number + "&token=" + token;
            ViewData["depositUrl"] = deposit_setting; //充值链接
            
            Lottery_Type_Model dm = paul.system.Lottery_type_Cache.getById(id);
            if (dm == null)
            {
                // An id not present in the lottery cache renders the LotteryNotFound view instead
                // of a game page.
                return View("LotteryNotFound");
            }
            else
            {
                // Bet settings are stored per lottery class, derived from the template, not per
                // lottery id, so lotteries sharing a template share rows.
                int lottery_type = settingClass.toLotteryClass(dm.template);
                // Joins the mobile bet list to lottery_setting on the old bet id; because the
                // WHERE clause tests columns of b, rows with no matching setting are dropped. Only
                // open settings for the user's lottery_pan are kept, ordered by sort_id.
                string _strSQL = @"SELECT a.[lottery_type],a.[bet_id],a.BetName,a.bet_id_code,b.begin_bonus,b.bonus_distance,b.bet_peilv_free,b.bet_bz
            FROM lottery_mobile_setting AS a
            LEFT JOIN lottery_setting AS b
            ON a.lottery_type=b.lottery_type AND a.old_bet_id=b.bet_id
            WHERE a.lottery_type=@lottery_type AND b.is_open=1 AND b.lottery_pan=@lottery_pan ORDER BY b.sort_id ASC";



                List<TalviDor.Models.BetGame> bets = new List<TalviDor.Models.BetGame>();
                manageDB sm = new manageDB();
                sm.comm.Parameters.Clear();
                sm.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar).Value = user.lottery_pan;
                sm.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lottery_type.ToString();
                DataTable dt = sm.getDataTable(_strSQL);
                // The user's level value drives the bonus formula for every row below.
                double level_value = user.level_value();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow Dr in dt.Rows)
                    {
                        int Id = Convert.ToInt32(Dr["bet_id"]);
                        string Name = Dr["BetName"].ToString().Trim();
                        int Type = int.Parse(Dr["lottery_type"].ToString());
                        TalviDor.Models.BetGame _temp = new TalviDor.Models.BetGame();
                        // For class 2, the two named bets are given fixed ids 79 and 8 in place of
                        // their stored bet_id; every other name keeps its stored id.
                        if (Type == 2)
                        {
                            switch (Name)
                            {
                                case "后一直选":
                                    _temp.Id = 79;
                                    break;
                                case "前二组选":
                                    _temp.Id = 8;
                                    break;
                                default:
                                    _temp.Id = Id;
                                    break;
                            }
                        }
                        else if (Type == 4)
                        {
                            switch (Id)
                            {
                                // For class 4, rows with bet_id 3000 or 4000 are skipped entirely
                                // by continue, so they never reach the bet list.
                                case 3000:
                                    continue;
                                case 4000:
                                    continue;
                                default:
                                    _temp.Id = Id;
                                    break;
                            }
                        }
                        else { _temp.Id = Id; }
                        _temp.Name = Name;
                        _temp.Model = Dr["bet_id_code"].ToString();
                        _temp.LotteryId = Type;
                        double begin_bonus = double.Parse((Dr["begin_bonus"]).ToString());
                        double bonus_distance = double.Parse((Dr["bonus_distance"]).ToString());
                        // Bonus = begin_bonus + (level_value / 0.005) × bonus_distance, rounded to
                        // three decimals. Example: begin 1800, distance 2, level 0.01 gives
                        // 0.01/0.005 = 2, so 1800 + 4 = 1804.
                        double bonus = System.Math.Round(begin_bonus + ((level_value / 0.005) * bonus_distance), 3);
                        _temp.Bonus = bonus;
                        _temp.Odds = Dr["bet_peilv_free"].ToString();
                        _temp.Description = Dr["bet_bz"].ToString();
                        bets.Add(_temp);
                    }
                }
                ViewData["LotteryId"] = id;
                ViewData["LotteryName"] = dm.lottery_name;
                ViewData["LotteryTemplate"] = dm.template;
                // The current schedule goes to the view through ViewBag, while the other page data
                // uses ViewData.
                ViewBag.Schedule = new LotteryPlan(id).getCurrentLotterySchedule();

                CDBHelper cdbhelper = new CDBHelper();
                List<Lottery_Info> lst_opencode = new List<Lottery_Info>();
                // For the instant lottery the open-code list is the user's own last ten bets,
                // using the raw date_time text, unlike GetLotteryResult which reformats it.
                if (id == serverLottery.INSTANT_LOTTERY)
                {
                    userClass userModel = new userClass(token, true);
                    CDBlottery_bet bet = new CDBlottery_bet(CUser_lottery_pan.GetConnectionString(userModel.server_zone));
                    DataTable dt_opencode = bet.loadUserLotteryBet(userModel.user_id, id.ToString(), userModel.lottery_pan, 10);
                    if (dt_opencode != null && dt_opencode.Rows.Count > 0)
                    {
                        foreach (DataRow _datarow in dt_opencode.Rows)
                        {
                            Lottery_Info _ltemp = new Lottery_Info();
                            _ltemp.expect_number = _datarow["expect_number"].ToString();
                            _ltemp.open_number = _datarow["open_number"].ToString();
                            _ltemp.open_time = _datarow["date_time"].ToString();
                            lst_opencode.Add(_ltemp);
                        }
                    }
                }
                else
                {
                    lst_opencode = cdbhelper.GetLottery_Info(id, 10);
                }
                ViewData["OpenCodeList"] = lst_opencode;
                // With no draws the view gets an empty Lottery_Info rather than null.
                ViewData["LastOpenCode"] = lst_opencode.Count == 0 ? new Lottery_Info() : lst_opencode.FirstOrDefault();

                //菜单栏获取
                List<TalviDor.Models.LotteryType> ls = GetLotteryTypes();

                ViewData["LotteryTypes"] = ls;

                // The first row of the sorted bet list becomes the default selected game; with no
                // rows all game fields are set to empty strings.
                TalviDor.Models.BetGame _game = bets.FirstOrDefault();
                if (_game != null)
                {
                    #region 时时彩、极速赛车额外玩法
                    // For SSC templates, extra sub-bets are read from lottery_setting_sub with a
                    // fixed lottery_type of 1, their bonuses computed by the same formula but
                    // rounded to two decimals.
                    if (dm.template == "SSC")
                    {
                        _strSQL = "select bet_id,bet_name,orgin_bonus,begin_bonus,bonus_distance from lottery_setting_sub where lottery_type=1 and is_open=1";
                        // This reuses the manageDB instance from the main query; the parameters
                        // added there are still on its command, and this query does not reference
                        // them.
                        DataTable dt_SSC = sm.getDataTable(_strSQL);
                        var products_ops = new List<dynamic>();
                        foreach (DataRow DrEx in dt_SSC.Rows)
                        {
                            dynamic _gameSSC = new System.Dynamic.ExpandoObject();
                            double begin_bonusTryle = double.Parse((DrEx["begin_bonus"]).ToString());
                            double bonus_distanceTryle = double.Parse((DrEx["bonus_distance"]).ToString());
                            double bonusTryle = System.Math.Round(begin_bonusTryle + ((level_value / 0.005) * bonus_distanceTryle), 2);
                            _gameSSC.id = DrEx["bet_id"].ToString();
                            _gameSSC.name = DrEx["bet_name"].ToString();
                            _gameSSC.bonus = bonusTryle;
                            products_ops.Add(_gameSSC);
                        }
                        ViewData["GameExBonus"] = products_ops;
                    }
                    #endregion
                    ViewData["Game"] = _game;
                    ViewData["GameId"] = _game.Id;
                    ViewData["GameName"] = _game.Name;
                    ViewData["GameBonus"] = _game.Bonus;
                    ViewData["GameModel"] = _game.Model;
                    ViewData["GameDescription"] = _game.Description;
                }
                else
                {
                    ViewData["Game"] = new TalviDor.Models.BetGame();
                    ViewData["GameId"] = string.Empty;
                    ViewData["GameName"] = string.Empty;
                    ViewData["GameBonus"] = string.Empty;
                    ViewData["GameModel"] = string.Empty;
                    ViewData["GameDescription"] = string.Empty;
                }
                // The view name is built from the template, e.g. template "SSC" renders "GameSSC";
                // the instant lottery always uses GameMMC.
                if (id == serverLottery.INSTANT_LOTTERY)
                {
                    return View("GameMMC", bets);
                }
                else {
                    return View("Game" + dm.template, bets);
                }
            }
        }

        [HttpPost]
        public ActionResult Betting10(int lotteryId = 0, double price = 0, string curIssueNum = "", string bettingList = "")
        {
            // CheckLogin runs first; Login is then called with the lottery id as well as the
            // token, and its error text is returned when it fails.
            if (!CheckLogin()) { return JsonData(0, "登录过期，请重新登录！"); }
            string token = CSession.GetToken(this);

            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            string _loginError = sl.Login(token, lotteryId.ToString(), out loggedIn);
            if (!loggedIn) { return JsonData(0, _loginError); }
            sl.GetUser().onlineLast();
            // Rejects requests whose lottery id does not map to class 10 through
            // settingClass.toLotteryClass, so this endpoint only takes bets for that class.
            int lotteryClass = settingClass.toLotteryClass(lotteryId);
            if (lotteryId == 0 || string.IsNullOrEmpty(bettingList) || price == 0 || lotteryClass != 10)
            {
                return JsonData(0, "投注失败！参数错误！");
            }
            // Rate limit: the first bet for a token records the time; a later one within three
            // seconds of the last accepted bet is rejected, otherwise the time is refreshed. The
            // stored DateTime is turned into text and parsed back, so its fractional seconds are
            // dropped under the default format.
            lock (myLockedObject)
            {
                if (!ht_bet_last_time.ContainsKey(token))
                {
                    ht_bet_last_time.Add(token, DateTime.Now);
                }
                else
                {
                    DateTime _lastDateTime = DateTime.Parse(ht_bet_last_time[token].ToString());
                    TimeSpan _timeSpanLeast = DateTime.Now - _lastDateTime;
                    if (_timeSpanLeast.TotalSeconds < 3)
                    {
                        return JsonData(0, "您下注速度太快,请稍等下注,请返回");
                    }
                    ht_bet_last_time[token] = DateTime.Now;
                }
            }

            // getSetting is called on the server object before the user and rates are read.
            sl.getSetting();

            userClass user = sl.GetUser();
            double userrate = user.level_value();
            LotteryPlan plan = new LotteryPlan(lotteryId);
            LotterySchedule _schedule = plan.getCurrentLotterySchedule();
            string ExpectNumber = plan.getNextExpectNumber();
            // The window is checked with the web server's local clock, DateTime.Now, and both
            // bounds are exclusive.
            if (!(DateTime.Now > _schedule.StartTime && DateTime.Now < _schedule.EndTime))
            {
                return JsonData(0, "抱歉，已经过了投注时间，请稍候继续！");
            }

            // Only the first entry of the posted betting list is used.
            var bettingItem = JsonHelper.JsonDeserialize<List<betting_Json_home>>(bettingList)[0];
            if (bettingItem == null
                || string.IsNullOrEmpty(bettingItem.betTypeId)
                || string.IsNullOrEmpty(bettingItem.totalBetting)
                || string.IsNullOrEmpty(bettingItem.unitPrice)
                || string.IsNullOrEmpty(bettingItem.selNums))
            {
                return JsonData(0, "投注失败，下注的格式有误！");
            }
            var ruleId = int.Parse(bettingItem.betTypeId);
            var unitPrice = double.Parse(bettingItem.unitPrice);
            var selNums = bettingItem.selNums;

            // The server object counts how many bets the selected numbers make; zero or fewer
            // means the selection is invalid for the rule.
            var count = sl.getBetLottery10Count(ruleId, selNums);
            if (count <= 0)
            {
                return JsonData(0, "投注失败，下注的格式有误！");
            }
            // Total stake is unit price times bet count, e.g. 2 × 3 bets = 6.
            var totalPrice = unitPrice * count;
            Dictionary<string, PeilvObj> rates = sl.getHzBetRate10(ruleId, userrate, user.lottery_pan);
            string bonus = "0";
            if (rates.Count > 0)
            {
                // The bonus string is the UnitPaymentPrice of the first rate in the dictionary,
                // formatted to two decimals; with no rates it stays "0".
                bonus = rates.Values.ToList()[0].UnitPaymentPrice.ToString("f2");
            }
            // Bet record layout "lotteryId|ruleId|bonus-0|unitPrice|totalPrice|numbers", for
            // example "25|3|9.80-0|2|6|1,2,3"; saveBet10 also receives the rate dictionary.
            var bettingListStr = string.Format("{0}|{1}|{2}-{3}|{4}|{5}|{6}", lotteryId, ruleId, bonus, 0, unitPrice, totalPrice, selNums);
            var result = sl.saveBet10(ExpectNumber, bettingListStr, rates);
            if ("no".Equals(result.result))
            {
                return JsonData(0, result.message);
            }
            return JsonData(1, "恭喜，投注成功，祝您中奖！");
        }

        public ActionResult Betting7(int lotteryId = 0, int betCount = 0, int betTotal = 0, string betNos = "")
        {

            if (!CheckLogin()) { return JsonData(0, "登录过期，请重新登录！"); }
            string token = CSession.GetToken(this);

            // Uses Lucky28ServerLottery instead of serverLottery, and its bet method takes count,
            // total and numbers directly rather than a formatted record.
            Lucky28ServerLottery sl = new Lucky28ServerLottery();
            bool loggedIn = false;
            string _loginError = sl.Login(token, lotteryId.ToString(), out loggedIn);
            if (!loggedIn) { return JsonData(0, _loginError); }
            sl.GetUser().onlineLast();
            int lotteryClass = settingClass.toLotteryClass(lotteryId);
            // Both counts must be at least 1, numbers must be present, and the lottery must map to
            // class 6.
            if (betCount < 1 || betTotal < 1 || string.IsNullOrEmpty(betNos) || lotteryClass != 6)
            {
                return JsonData(0, "投注失败，重新投注！");
            }
            lock (myLockedObject)
            {
                if (!ht_bet_last_time.ContainsKey(token))
                {
                    ht_bet_last_time.Add(token, DateTime.Now);
                }
                else
                {
                    DateTime _lastDateTime = DateTime.Parse(ht_bet_last_time[token].ToString());
                    TimeSpan _timeSpanLeast = DateTime.Now - _lastDateTime;
                    if (_timeSpanLeast.TotalSeconds < 3)
                    {
                        return JsonData(0, "您下注速度太快,请稍等下注,请返回");
                    }
                    ht_bet_last_time[token] = DateTime.Now;
                }
            }

            LotteryPlan plan = new LotteryPlan(lotteryId);
            LotterySchedule _schedule = plan.getCurrentLotterySchedule();
            string ExpectNumber = plan.getNextExpectNumber();
            // Same window test as Betting10, on the web server clock with exclusive bounds.
            if (!(DateTime.Now > _schedule.StartTime && DateTime.Now < _schedule.EndTime))
            {
                return JsonData(0, "已经过了投注时间，重新投注！");
            }

            // A result of "no" carries the failure message; any other value is reported as
            // success.
            ResultObj result = sl.bet(ExpectNumber, betCount, betTotal, betNos);
            
            //返回投注状态结果
            if ("no".Equals(result.result))
            {
                return JsonData(0, result.message);
            }
            return JsonData(1, "恭喜，投注成功，祝您中奖！");
        }

        public ActionResult Betting6()
        {
            // Returns an empty body for any request.
            return Content("");
        }

        //金星赛车下注
        [HttpPost]
        public ActionResult Betting5(int lotteryId = 0, double price = 0, string curIssueNum = "", string bettingList = "")
        {

            if (!CheckLogin()) { return JsonData(0, "登录过期，请重新登录！"); }
            string token = CSession.GetToken(this);

            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            string _loginError = sl.Login(token, lotteryId.ToString(), out loggedIn);
            if (!loggedIn) { return JsonData(0, _loginError); }
            sl.GetUser().onlineLast();
            int lotteryClass = settingClass.toLotteryClass(lotteryId);
            // Accepts only lotteries that map to class 5, with a non-empty betting list and
            // non-zero price.
            if (lotteryId == 0 || string.IsNullOrEmpty(bettingList) || price == 0 || lotteryClass != 5)
            {
                return JsonData(0, "投注失败！参数错误！");
            }
            lock (myLockedObject)
            {
                if (!ht_bet_last_time.ContainsKey(token))
                {
                    ht_bet_last_time.Add(token, DateTime.Now);
                }
                else
                {
                    DateTime _lastDateTime = DateTime.Parse(ht_bet_last_time[token].ToString());
                    TimeSpan _timeSpanLeast = DateTime.Now - _lastDateTime;
                    if (_timeSpanLeast.TotalSeconds < 3)
                    {
                        return JsonData(0, "您下注速度太快,请稍等下注,请返回");
                    }
                    ht_bet_last_time[token] = DateTime.Now;
                }
            }
            // Unlike Betting10, there is no getSetting call before the schedule is read.
            LotteryPlan plan = new LotteryPlan(lotteryId);
            LotterySchedule _schedule = plan.getCurrentLotterySchedule();
            string ExpectNumber = plan.getNextExpectNumber();
            if (!(DateTime.Now > _schedule.StartTime && DateTime.Now < _schedule.EndTime))
            {
                return JsonData(0, "抱歉，已经过了投注时间，请稍候继续！");
            }

            var bettingItem = JsonHelper.JsonDeserialize<List<betting_Json_home>>(bettingList)[0];
            if (bettingItem == null
                || string.IsNullOrEmpty(bettingItem.betTypeId)
                || string.IsNullOrEmpty(bettingItem.totalBetting)
                || string.IsNullOrEmpty(bettingItem.unitPrice)
                || string.IsNullOrEmpty(bettingItem.selNums))
            {
                return JsonData(0, "投注失败，下注的格式有误！");
            }
            var ruleId = int.Parse(bettingItem.betTypeId);
            var unitPrice = double.Parse(bettingItem.unitPrice);
            var selNums = bettingItem.selNums;

            // Bet count comes from getBetLottery5Count; zero or fewer rejects the bet.
            var count = sl.getBetLottery5Count(ruleId, selNums);
            if (count <= 0)
            {
                return JsonData(0, "投注失败，下注的格式有误！");
            }
            var totalPrice = unitPrice * count;
            // For every rule other than 0 the unit payment price is halved, e.g. "19.6" becomes
            // "9.8"; double.Parse and ToString use the current culture.
            var bonus = sl.getUnitPaymentPrice(ruleId, selNums);
            if (ruleId != 0)
                bonus = (double.Parse(bonus) / 2).ToString();
            // Same record layout as Betting10, saved through saveBet5 without a rate dictionary.
            var bettingListStr = string.Format("{0}|{1}|{2}-{3}|{4}|{5}|{6}", lotteryId, ruleId, bonus, 0, unitPrice, totalPrice, selNums);
            var result = sl.saveBet5(ExpectNumber, bettingListStr);
            if ("no".Equals(result.result))
            {
                return JsonData(0, result.message);
            }
            return JsonData(1, "恭喜，投注成功，祝您中奖！");
        }

        //六合彩下注
        public ActionResult Betting4(int lotteryId = 0, int betId = 0, int betCount = 0, double betMoney = 0, int betTotal = 0, string betNos = "")
        {

            if (!CheckLogin()) { return JsonData(0, "登录过期，请重新登录！"); }
            string token = CSession.GetToken(this);
            // Every numeric argument except betMoney must be non-zero, and the lottery id is
            // required.
            if (betId == 0 || betCount == 0 || betTotal == 0 || string.IsNullOrEmpty(betNos) || lotteryId == 0)
            {
                return JsonData(0, "投注失败！参数错误！");
            }
            Lottery_Type_Model ltm = Lottery_type_Cache.getById(lotteryId);
            // Only lotteries whose cached template is "HK6" are accepted.
            if (ltm.template != "HK6")
            {
                return JsonData(0, "投注失败！参数错误！");
            }
            // The speed check runs before login here, unlike the other betting actions.
            lock (myLockedObject)
            {
                if (!ht_bet_last_time.ContainsKey(token))
                {
                    ht_bet_last_time.Add(token, DateTime.Now);
                }
                else
                {
                    DateTime _lastDateTime = DateTime.Parse(ht_bet_last_time[token].ToString());
                    TimeSpan _timeSpanLeast = DateTime.Now - _lastDateTime;
                    if (_timeSpanLeast.TotalSeconds < 3)
                    {
                        return JsonData(0, "您下注速度太快,请稍等下注,请返回");
                    }
                    ht_bet_last_time[token] = DateTime.Now;
                }
            }

            bool loggedIn = false;
            // Logs in through LHCServerLottery, the server object used for this template.
            LHCServerLottery sl = new LHCServerLottery();
            string _loginError = sl.Login(token, lotteryId.ToString(), out loggedIn);
            if (!loggedIn) { return JsonData(0, _loginError); }
            sl.GetUser().onlineLast();

            LotterySchedule _schedule = null;
            string ExpectNumber = "";
            // Lottery code "5FHK6" takes its schedule and issue number from LotteryPlan; any other
            // HK6 lottery uses LotteryScheduleList.getXGLHCLotterySchedule and its IssueOrder as
            // the issue number.
            if (ltm.lottery_code == "5FHK6")
            {
                LotteryPlan plan = new LotteryPlan(lotteryId);
                _schedule = plan.getCurrentLotterySchedule();
                ExpectNumber = plan.getNextExpectNumber();
            }
            else
            {
                _schedule = LotteryScheduleList.getXGLHCLotterySchedule();
                ExpectNumber = _schedule.IssueOrder.ToString();
            }
            // The window is tested against the database server time, with exclusive bounds.
            DateTime current = ClsDatabase.CDBServer.GetServerCurrentTime();
            if (!(current > _schedule.StartTime && current < _schedule.EndTime))
            {
                return JsonData(0, "抱歉，已经过了投注时间，请稍候继续！");
            }
            var result = sl.bet(betId, ExpectNumber, betCount, betMoney, betTotal, betNos);
            if ("no".Equals(result.result))
            {
                return JsonData(0, result.message);
            }
            // On success the response carries balances parsed from the result: bet_money and
            // money_user both start from userMoney, and money_user subtracts money_dongjie, e.g.
            // 500 and 120 give 380.
            return JsonData(1, "恭喜，投注成功，祝您中奖！", new
            {
                bet_money = CUtil.string2decimal(result.userMoney),
                money_dongjie = CUtil.string2decimal(result.money_dongjie),
                money_user = CUtil.string2decimal(result.userMoney) - CUtil.string2decimal(result.money_dongjie)
            });
        }

        [HttpPost]
        public ActionResult Betting(int lotteryId = 1, double price = 0, string curIssueNum = "", string bettingList = "")
        {
            // lotteryId defaults to 1 when the request omits it.
            if (!CheckLogin()) { return JsonData(0, "登录过期，请重新登录！"); }
            string token = CSession.GetToken(this);


            serverLottery sl = new serverLottery();
            bool loggedIn = false;
            string _loginError = sl.Login(token, lotteryId.ToString(), out loggedIn);
            if (!loggedIn) { return JsonData(0, _loginError); }
            sl.GetUser().onlineLast();
            userClass user = sl.GetUser();

            // An empty bettingList falls through to the "投注格式错误！" response with status 0.
            if (!string.IsNullOrEmpty(bettingList))
            {
                List<betting_Json> list_bet = JsonHelper.JsonDeserialize<List<betting_Json>>(bettingList);

                // Everything after the first bet in the list is removed, so the loop below handles
                // at most one bet.
                if (list_bet.Count() > 1)
                {
                    list_bet.RemoveRange(1, list_bet.Count() - 1);
                }
                LotteryPlan plan = new LotteryPlan(lotteryId);
                LotterySchedule _schedule = plan.getCurrentLotterySchedule();

                // The instant lottery skips the draw-window check; other lotteries must be
                // strictly between StartTime and EndTime on the database server clock.
                if (lotteryId != serverLottery.INSTANT_LOTTERY)//排除自动产生型彩种
                {
                    DateTime current = CDBServer.GetServerCurrentTime();
                    if (!(current > _schedule.StartTime && current < _schedule.EndTime))
                    {
                        return JsonData(0, "抱歉，已经过了投注时间，请返回！");
                    }
                }

                // Here the rate limit runs after the window check, so a bet outside the window
                // does not update the token's last bet time.
                lock (myLockedObject)
                {
                    if (!ht_bet_last_time.ContainsKey(token))
                    {
                        ht_bet_last_time.Add(token, DateTime.Now);
                    }
                    else
                    {
                        DateTime _lastDateTime = DateTime.Parse(ht_bet_last_time[token].ToString());
                        TimeSpan _timeSpanLeast = DateTime.Now - _lastDateTime;
                        if (_timeSpanLeast.TotalSeconds < 3)
                        {
                            return JsonData(0, "您下注速度太快,请稍等下注,请返回");
                        }
                        ht_bet_last_time[token] = DateTime.Now;
                    }
                }

                int lotteryType = settingClass.toLotteryClass(lotteryId);
                double userrate = user.level_value();
                foreach (var t in list_bet)
                {
                    // Apart from the two niuniu play models, the selected numbers may contain only
                    // digits, whitespace, "|" and commas; for example "1,2|3 4" passes and "1a"
                    // fails.
                    if (t.playModel != "niuniu" && t.playModel != "niuniu_dxds")
                    {
                        if (!System.Text.RegularExpressions.Regex.IsMatch(t.selNums, @"^[\d\s|,]+$"))
                        {
                            return JsonData(0, "下注号码不正确！");
                        }
                    }

                    // The play model name and lottery class are mapped to a numeric rule id by
                    // CMobileUtil.GetRuleId.
                    var ruleId = CMobileUtil.GetRuleId(lotteryType, t.playModel);
                    var unitPrice = double.Parse(t.unitPrice);
                    // Stake is unit price times the posted bet total, both parsed as doubles.
                    var bettingPrice = unitPrice * double.Parse(t.totalBetting);

                    //单注注单记录格式处理

                    string betting_number = "";

                    StringBuilder sb = new StringBuilder();
                    // Segments are split on "|" and rejoined with "-" after formatting.
                    string[] nums = t.selNums.Split("|".ToCharArray());

                    //十一选五二玩法号码
                    if (ruleId >= 100)
                    {
                        foreach (string _item in nums)
                        {
                            sb.Append(CMobileUtil.bet_record_format2(_item) + "-");
                        }
                        betting_number = sb.ToString().Trim("-".ToCharArray());
                        ruleId = ruleId - 100;
                    }
                    else
                    {
                        if (lotteryType == 1 || lotteryType == 3)
                        {
                            foreach (string _item in nums)
                            {
                                // Rule 79 prefixes each segment with four commas, placing the
                                // numbers in the last of five positions, e.g. "3" becomes ",,,,3".
                                if (ruleId == 79)
                                {
                                    sb.Append(",,,," + CMobileUtil.bet_record_format(lotteryType, _item) + "-");

                                }
                                #region 牛牛，斗牛大小单双
                                else if (ruleId == 80 || ruleId == 81)
                                {
                                    sb.Append(_item + "-");
                                }
                                #endregion
                                else
                                {
                                    sb.Append(CMobileUtil.bet_record_format(lotteryType, _item) + "-");
                                }
                            }
                        }
                        else
                        {
                            foreach (string _item in nums)
                            {
                                if (ruleId == 79)
                                {
                                    sb.Append(",,,," + _item + "-");
                                }
                                else
                                {
                                    sb.Append(_item + "-");
                                }
                            }
                        }
                        // Trimming "-" removes the separator left after the last segment, e.g.
                        // "1,2-3,4-" becomes "1,2-3,4".
                        betting_number = sb.ToString().Trim("-".ToCharArray());
                    }
                    if (lotteryType == 1)
                    {
                        // For class 1, rule 79 is replaced by the 定位胆 rule after its numbers were
                        // already positioned.
                        if (ruleId == 79)
                        {
                            ruleId = CEnumsscLottery_BetType.str定位胆;
                        }
                        #region 极速赛车额外定位
                        // The after_1_after1direct play model is also submitted as 定位胆, with four
                        // commas prefixed to the whole number string.
                        if (t.playModel == "after_1_after1direct")
                        {
                            ruleId = CEnumsscLottery_BetType.str定位胆;
                            betting_number = ",,,," + betting_number;
                        }
                        #endregion
                    }
                    else if (lotteryType == 2)
                    {
                        // Class 2 does the same remapping with the 11x5 定位胆 constant.
                        if (ruleId == 79)
                        {
                            ruleId = CEnum11x5Lottery2_BetType.str定位胆;
                        }
                        #region 极速赛车额外定位
                        if (t.playModel == "after_1_after1direct")
                        {
                            ruleId = CEnum11x5Lottery2_BetType.str定位胆;
                            betting_number = ",,,," + betting_number;
                        }
                        #endregion
                    }

                    CDBlottery_setting clotterysetting = new CDBlottery_setting();
                    string bonus = "0";
                    // Niuniu rules can carry several bonuses: each setting row whose bet_name
                    // appears in the number string contributes one bonus, and they are joined with
                    // commas, e.g. two matches give "1.95,1.95".
                    if (ruleId == 80 || ruleId == 81)
                    {
                        var ruleName = ruleId == 80 ? "牛牛" : "斗牛大小单双";
                        var dt_lottery_setting = clotterysetting.GetBonusByBetId(ruleId, lotteryType, ruleName);
                        List<string> lst_bonus = new List<string>();
                        foreach (DataRow drBonus in dt_lottery_setting.Rows)
                        {
                            var bet_name = drBonus["bet_name"].ToString();
                            if (betting_number.IndexOf(bet_name) >= 0)
                            {
                                var bonusTryle = Convert.ToDouble(drBonus["begin_bonus"]) + (userrate / 0.005 * Convert.ToDouble(drBonus["bonus_distance"]));
                                lst_bonus.Add(bonusTryle.ToString("f2"));
                            }
                        }
                        bonus = string.Join(",", lst_bonus);
                    }
                    else
                    {
                        // Other rules read one setting row by rule id, class and the user's
                        // lottery_pan; when there is none the bet is refused with status -100.
                        var t_bonus = clotterysetting.GetByBet_id(ruleId, lotteryType, user.lottery_pan);
                        if (t_bonus.Table.Rows.Count <= 0)
                        {
                            return JsonData(-100, "玩法不正确.");
                        }
                        var tBetrule = t_bonus[0];
                        double begin_bonus = Double.Parse(tBetrule["begin_bonus"].ToString());
                        double bonus_distance = Double.Parse(tBetrule["bonus_distance"].ToString());
                        // Same bonus formula as the game page, but formatted with "f2" instead of
                        // rounded to three places.
                        bonus = (begin_bonus + ((userrate / 0.005) * bonus_distance)).ToString("f2");
                    }
                    // Record layout "lotteryId|ruleId|bonus-0|unitPrice|stake|numbers", the same
                    // as the other betting actions.
                    string betRecord = string.Format("{0}|{1}|{2}-{3}|{4}|{5}|{6}"
                        , lotteryId, ruleId, bonus, 0, unitPrice, bettingPrice, betting_number);

                    string nextExpectNumber = plan.getNextExpectNumber();

                    // saveBet returns XML, which is parsed with XmlResolver set to null so no
                    // external resources are resolved during loading.
                    string xml = sl.saveBet(nextExpectNumber, betRecord);
                    XmlDocument resultXml = new XmlDocument();
                    resultXml.XmlResolver = null;
                    resultXml.LoadXml(xml);
                    //返回投注状态结果
                    if (resultXml.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        return JsonData(-100, resultXml.GetElementsByTagName("message").Item(0).InnerText);
                    }
                    // After an instant-lottery bet, the user's newest message is returned as the
                    // success message when one exists.
                    if (lotteryId == serverLottery.INSTANT_LOTTERY)
                    {
                        DataRow dr = new CDBMessage().getUserNewMessage(user.user_id, true);
                        if (dr != null)
                        {
                            return JsonData(1, dr["message_content"].ToString());
                        }
                    }
                }
                return JsonData(1, "恭喜，投注成功，祝您中奖！");
            }
            return JsonData(0, "投注格式错误！");
        }

        //------彩种玩法赔率---------
        public ActionResult GetLotteryRate(int typeId)
        {
            // Login failure is returned as serialized JSON with status 0.
            if (!CheckLogin()) { return Content(JsonConvert.SerializeObject(new { status = 0, message = "未登录或已过期，请重新登录！" })); }

            userClass user = new userClass(CSession.GetToken(this), true);

            // Unlike Lottery, this query has no is_open filter and passes typeId as the lottery
            // type directly rather than converting it to a class.
            string _strSQL = @"SELECT a.[lottery_type],a.[bet_id],a.BetName,b.begin_bonus,b.bonus_distance,b.bet_peilv_free
            FROM [lottery_mobile_setting] AS a
            LEFT JOIN dbo.lottery_setting AS b
            ON a.lottery_type=b.lottery_type AND a.old_bet_id=b.bet_id
            WHERE a.lottery_type=@lottery_type AND b.lottery_pan=@lottery_pan";

            manageDB m = new manageDB();
            m.comm.Parameters.Clear();
            m.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar).Value = user.lottery_pan;
            m.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = typeId;
            DataTable dt = m.getDataTable(_strSQL);
            if (dt.Rows.Count > 0)
            {
                double level_value = user.level_value();
                List<dynamic> bigList = new List<dynamic>();
                foreach (DataRow dr in dt.Rows)
                {
                    double begin_bonus = double.Parse((dr["begin_bonus"]).ToString());
                    double bonus_distance = double.Parse((dr["bonus_distance"]).ToString());
                    // Same bonus formula, rounded to two decimals.
                    double bonus = System.Math.Round(begin_bonus + ((level_value / 0.005) * bonus_distance), 2);
                    var smallList = new
                    {
                        id = dr["bet_id"].ToString(),
                        name = dr["BetName"].ToString().Trim(),
                        bet_reward = bonus
                    };
                    bigList.Add(smallList);
                }
                // Success returns a bare JSON array of id, name and bet_reward, while the empty
                // case returns an object with status and message, so callers must handle both
                // shapes.
                return Content(JsonConvert.SerializeObject(bigList));
            }
            else
            {
                return Json(new { status = 0, message = "没有数据！" }, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult Download()
        {
            return View();
        }

        public ActionResult Entrust()
        {
            return View();
        }

        //电子游戏主页
        public ActionResult MGIndex()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token)) { return Redirect("/login/index"); }

            // When the SHOW_MG setting is off, an alert script is written and a redirect issued to
            // the same response, then null is returned.
            if (!ClsAppSetting.SHOW_MG)
            {
                Response.Write("<script>alert('即将开启.')</script>");
                Response.Redirect("/login/index");
                return null;
            }

            // Uses serverUser_sub for login here rather than serverLottery.
            serverUser_sub sl = new serverUser_sub();
            bool loggedIn = false;
            sl.Login(token, out loggedIn);
            if (!loggedIn) { return Redirect("/login/index"); }

            userClass user = sl.GetUser();
            usermodel model = new usermodel();
            model.user_id = user.user_id;
            model.user_type = user.user_type;
            model.FreezePoint = user.mone_dongjie();
            model.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            // Same balance arithmetic as Living_index; this model also carries user_type and a
            // payment type derived from the bank name.
            model.AvailablePoint = model.GamePoint - model.FreezePoint;
            model.bank_name = user.getUserInfo("bank_name");
            model.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            model.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));
            model.encryt_user_id = SafeClass.Encrypt(user.user_id, SafeClass.default_key);
            model.encryt_user_type = SafeClass.Encrypt(user.user_type.ToString(), SafeClass.default_key);
            model.encryt_user_number = SafeClass.Encrypt(user.user_number.ToString(), SafeClass.default_key);
            model.userPaymentType = CMobileUtil.GetbankInfoPayType(model.bank_name);
            model.userPaymentTypeName = model.bank_name;
            ViewData["user"] = model;

            CDBMG_menu cdbMG_menu = new CDBMG_menu();
            DataTable dt = cdbMG_menu.loadAllMGMenu();
            List<MGMenuView> mgMenuList = new List<MGMenuView>();
            // Two fixed menu entries, newest and hottest games, always come first; database menu
            // rows follow in the order loadAllMGMenu returns them.
            MGMenuView MGNew = new MGMenuView();
            MGNew.menuCode = "ptNew";
            MGNew.menuName = "最新游戏";
            mgMenuList.Add(MGNew);

            MGMenuView MGHot = new MGMenuView();
            MGHot.menuCode = "ptHot";
            MGHot.menuName = "最热游戏";
            mgMenuList.Add(MGHot);

            if (dt != null)
            {
                foreach (DataRow _drItem in dt.Rows)
                {
                    MGMenuView model_temp = new MGMenuView();
                    model_temp.menuCode = _drItem["mg_menu_code"].ToString();
                    model_temp.menuName = _drItem["mg_menu_name"].ToString();
                    mgMenuList.Add(model_temp);
                }
            }
            ViewData["MGMenus"] = mgMenuList;

            return View("MGIndex");
        }

        //公告列表
        public ActionResult NoticeList()
        {
            // Lists every active notice ('是' status), newest first, with no paging.
            string strsql = "SELECT [id],[news_title],[date_time] FROM [news] where [status]='是' order by date_time desc";
            manageDB m = new manageDB();
            DataTable dt = m.getDataTable(strsql);
            List<SSCMobile.Models.news_detail> lst_news = new List<SSCMobile.Models.news_detail>();
            foreach (DataRow _datarow in dt.Rows)
            {
                SSCMobile.Models.news_detail model = new SSCMobile.Models.news_detail();
                model.id = _datarow["id"].ToString();
                model.news_title = _datarow["news_title"].ToString();
                model.date_time = _datarow["date_time"].ToString();
                lst_news.Add(model);
            }
            return View(lst_news);
        }
        //公告详情
        public ActionResult NoticeDetail(int id = 1)
        {
            // The id is parameterized; an unknown or inactive id yields an empty model.
            string strsql = "SELECT [id],[news_title],[news_content],[date_time] FROM [news] where [id]=@id and [status]='是'";
            manageDB m = new manageDB();
            m.comm.Parameters.Clear();
            m.comm.Parameters.AddWithValue("@id", id);
            DataTable dt = m.getDataTable(strsql);
            SSCMobile.Models.news_detail model = new SSCMobile.Models.news_detail();
            if (dt.Rows.Count > 0)
            {
                model.id = dt.Rows[0]["id"].ToString();
                model.news_title = dt.Rows[0]["news_title"].ToString();
                model.news_content = dt.Rows[0]["news_content"].ToString();
                model.date_time = dt.Rows[0]["date_time"].ToString();
            }
            return View(model);
        }

        //关于我们
        public ActionResult AboutUs()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Settle()
        {
            // Calls ssc_reward_cal2.rewardSSC with fixed arguments and returns its double result
            // as JSON; nothing from the request is used.
            int[] r_Account = new int[] { 2, 9, 3, 6, 5 };
            double model = ssc.lottery.ssc_reward_cal2.rewardSSC(17, "0 5 6 7 8,2 3 4 5 7", r_Account, 3, 196);
            return Json(model);
        }
    }
}
