/*
 * Serves the site's landing pages, the notice feed and a lottery entry point, each built from
 * database queries plus the visitor's login state. Index and MainIndex share one news cache entry,
 * so whichever runs first loads the full news list for five minutes and both read it. Both actions
 * then resolve the session token through serverUser_sub.Login. Only a successful login adds
 * balance, VIP and bank fields to the model; otherwise the view gets just the public data. Notice
 * keeps its rendered HTML in a separate cache entry, and Lottery picks between a redirect and a
 * view by looking the id up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SSCMobile.Models;
using paul.user;
using paul.services;
using System.Data;
using ssc.system;
using Utity.Common;
using ClsDatabase;
using System.Configuration;
using BraveNo.Entity;
using paul.SLApi;
using paul.Util;

namespace SSCMobile.Controllers
{

    public partial class homeController : CaiController
    {
        /// <summary>
        /// Requests for which IsWap is false get the full page built here; all others are
        /// redirected to the mobile path at the end.
        /// </summary>
        public ActionResult Index()
        {
            if (!CMobileUtil.IsWap(Request))
            {
                // The redirect fires only when the "showweb" setting exists and equals "false"
                // exactly, and the URL contains neither "www" nor "localhost". If no domain can be
                // extracted, the target falls back to "/".
                if (ConfigurationManager.AppSettings["showweb"] != null && ConfigurationManager.AppSettings["showweb"] == "false" && Request.Url.ToString().IndexOf("www") < 0 && Request.Url.ToString().IndexOf("localhost") < 0)
                {
                    string domain = CMobileUtil.GetUrlDomainName(Request.Url.ToString());
                    return Redirect(string.IsNullOrEmpty(domain) ? "/" : ("http://web." + domain));
                }

                string token = CSession.GetToken(this);
                var model = new usermodel();
                // All three lists are created before the loop, so the view always receives
                // non-null lists even when no lottery rows come back.
                model.SSC_lottery = new List<lottery_type>();
                model.F3D_lottery = new List<lottery_type>();
                model.ELEVENTX5_lottery = new List<lottery_type>();
                DataTable dtLotteryTypes = new CDBLottery_type().GetByStatusOrderBySortId("是");
                lottery_type lt = null;
                foreach (DataRow dr in dtLotteryTypes.Rows)
                {
                    lt = new lottery_type();
                    lt.lottery_id = CUtil.string2int(dr["lottery_id"].ToString());
                    lt.lottery_name = Convert.ToString(dr["lottery_name"]);
                    // Only the templates "SSC" and "11X5" have their own lists. Any other template
                    // value, including an empty one, lands in F3D_lottery.
                    switch (Convert.ToString(dr["template"]))
                    {
                        case "SSC":
                            model.SSC_lottery.Add(lt);
                            break;
                        case "11X5":
                            model.ELEVENTX5_lottery.Add(lt);
                            break;
                        default:
                            model.F3D_lottery.Add(lt);
                            break;
                    }
                }
                // MainIndex uses the same key, and the cached value is the unfiltered news list,
                // so each action must do its own filtering after reading it.
                const string newsCacheKey = "all_news_cache_key";
                WebCacheHelper cache = new WebCacheHelper();
                var allNews = cache.Get<List<News>>(newsCacheKey);
                string news = "[]";
                // An empty cached list is treated as a miss, so an empty result from the database
                // is queried again on every request.
                if (allNews == null || allNews.Count == 0)
                {
                    allNews = new CDBNews().GetAllNews();
                    // When GetAllNews returns null, nothing is cached and the view gets the JSON
                    // "[]".
                    if (allNews != null)
                    {
                        // The JSON holds at most two entries with news_type 2, taken in list
                        // order, each with title, content and a "yyyy-MM-dd HH:mm:ss" expire
                        // string. The cache-hit branch below repeats this projection, so the two
                        // must be changed together.
                        news = Newtonsoft.Json.JsonConvert.SerializeObject(allNews.Where(t => t.news_type == 2).Select(p => new
                        {
                            title = p.news_title,
                            content = p.news_content,
                            expire = p.date_time.ToString("yyyy-MM-dd HH:mm:ss")
                        }).Take(2));
                        cache.Set(newsCacheKey, allNews, DateTime.Now.AddMinutes(5), TimeSpan.Zero);
                    }
                }
                else
                {
                    news = Newtonsoft.Json.JsonConvert.SerializeObject(allNews.Where(t => t.news_type == 2).Select(p => new
                    {
                        title = p.news_title,
                        content = p.news_content,
                        expire = p.date_time.ToString("yyyy-MM-dd HH:mm:ss")
                    }).Take(2));
                }
                ViewBag.News = news;
                var user = new serverUser_sub();
                bool isLogin;
                user.Login(token, out isLogin);
                // For guests, both prompt flags default to "1", so bet alerts and bet confirmation
                // are shown.
                if (isLogin == false)//登录状态已经失效
                {
                    model.is_bet_alert = "1";//若没有选择彩种，默认为显示投注提示
                    model.is_show_betconfirm = "1";//若没有选择彩种，默认为显示投注确认
                    return View(model);
                }
                userClass userinfo = user.GetUser();
                // GetUserInfos takes a comma-separated field list. Every key read from myInfos
                // below must appear in that list.
                Dictionary<string, object> myInfos = userinfo.GetUserInfos("user_money,bank_name,bank_number");
                model.user_id = userinfo.user_id;
                model.user_name = userinfo.user_name;
                model.user_type = userinfo.user_type;
                model.user_number = userinfo.user_number;

                model.vipCode = userinfo.vip.vipCode;
                model.vipCode_img = string.Format("/images/vip/{0}.png", model.vipCode);

                model.vipName = userinfo.vipName;
                model.vipKefu = userinfo.vip.vipKefu;
                model.encryt_user_id = SafeClass.Encrypt(userinfo.user_id, SafeClass.default_key);
                model.encryt_user_type = SafeClass.Encrypt(Convert.ToString(userinfo.user_type), SafeClass.default_key);
                model.encryt_user_number = SafeClass.Encrypt(Convert.ToString(userinfo.user_number), SafeClass.default_key);
                //余额
                model.GamePoint = CUtil.string2double(Convert.ToString(myInfos["user_money"]));
                model.AvailablePoint = model.GamePoint - model.FreezePoint;
                model.bank_name = Convert.ToString(myInfos["bank_name"]);
                model.userPaymentType = CMobileUtil.GetbankInfoPayType(model.bank_name);
                model.bank_number = CStaticUtitl.FormatBank_Number(Convert.ToString(myInfos["bank_number"]));
                // A null or empty user preference falls back to "1", the same default guests get.
                model.is_bet_alert = String.IsNullOrEmpty(userinfo.is_bet_alert) ? "1" : userinfo.is_bet_alert;
                model.is_show_betconfirm = String.IsNullOrEmpty(userinfo.is_show_betconfirm) ? "1" : userinfo.is_show_betconfirm;
                int msgCount = new CDBMessage().GetMessageCount(userinfo.user_id);
                model.Msg_count = Convert.ToString(msgCount);

                // Both config keys requested here are read by indexer below, so a key added to
                // those reads must also be added to this array.
                var sysInfo = new CDBSystem_config().GetInfo(false, new string[] { "LOTTERYOFF", "SYSTEM_DEPOSIT_URL" });
                string lotteryOff = sysInfo["LOTTERYOFF"];
                List<MLotteryName> listData = new List<MLotteryName>();
                settingClass settingclassobj = new settingClass();
                // AddLottery is called once per entry of lotteryNamerray with a 1-based index; a
                // length of 3 gives the calls 1, 2 and 3.
                for (int i = 0; i < settingclassobj.lotteryNamerray.Length; i++)
                {
                    AddLottery(listData, lotteryOff, i + 1);
                }

                model.user_id = userinfo.user_id;
                model.Usertoken = token;
                // The top-up link is plain concatenation: a base of "/pay", user_number 123 and
                // token "abc" give "/pay?id=123&token=abc".
                ViewBag.TopUpUrl = sysInfo["SYSTEM_DEPOSIT_URL"] + "?id=" + userinfo.user_number + "&token=" + token;
                return View(model);
            }
            // Reached only when IsWap returned true.
            return Redirect("/mobile");
        }
        /// <summary>
        /// 显示到手机首页
        /// </summary>
        /// <returns></returns>
        public ActionResult MainIndex()
        {
            // BetWinner and PopularLottery start empty, so the view can enumerate them even when
            // no rows are found.
            var model = new usermodel();
            model.BetWinner = new List<BetWinnerData_Json>();
            model.PopularLottery = new List<lottery_type>();

            const string newsCacheKey = "all_news_cache_key";
            WebCacheHelper cache = new WebCacheHelper();
            var allNews = cache.Get<List<News>>(newsCacheKey);
            List<News> news = new List<News>();
            // Unlike Index, this takes the first six news items of any type, straight from the
            // cached or freshly loaded list.
            if (allNews == null || allNews.Count() == 0)
            {
                allNews = new CDBNews().GetAllNews();
                if (allNews != null)
                {
                    cache.Set(newsCacheKey, allNews, DateTime.Now.AddMinutes(5), TimeSpan.Zero);
                    news = allNews.Take(6).ToList();
                }
            }
            else
            {
                news = allNews.Take(6).ToList();
            }
            model.News = news;

            // Each connection string from GetAllConnectionString gets its own bet query. Winners
            // are appended database by database in iteration order and are not re-sorted.
            var connectionStrings = CUser_lottery_pan.GetAllConnectionString();
            foreach (string connectionString in connectionStrings.Values)
            {
                CDBlottery_bet tempBet = new CDBlottery_bet(connectionString);
                DataTable dtWinner = tempBet.GetTopBetWinner(15, 300);
                if (dtWinner != null && dtWinner.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtWinner.Rows)
                    {
                        model.BetWinner.Add(new BetWinnerData_Json
                   {
                       LotteryType = CMobileUtil.GetLotteryName(Convert.ToInt32(dr["lottery_type"])),
                       ExpectNumber = Convert.ToString(dr["expect_number"]),
                       UserName = CStaticUtitl.FormatUserId(dr["user_id"].ToString()),
                       BetContent = Convert.ToString(dr["bet_content"]),
                       WinningMoney = Convert.ToDecimal(dr["reward"]),
                   });
                    }
                }
            }

            DataTable dtPopularLottery = new CDBLottery_info().GetPopularLottery();
            foreach (DataRow dr in dtPopularLottery.Rows)
            {
                // The lottery_type column is converted with Convert.ToInt32, and the resulting id
                // supplies both lottery_id and the display name.
                var lotteryId = Convert.ToInt32(dr["lottery_type"]);
                model.PopularLottery.Add(new lottery_type()
                {
                    lottery_id = lotteryId,
                    lottery_name = CMobileUtil.GetLotteryName(lotteryId),
                    ExpectNumber = Convert.ToString(dr["expect_number"]),
                    OpenNumber = Convert.ToString(dr["open_number"]),
                    Arr_OpenNumber = Convert.ToString(dr["open_number"]).Split(',')
                });
            }

            var token = CSession.GetToken(this);
            // A blank token skips login entirely and returns only the public news, winner and
            // lottery data.
            if (!string.IsNullOrWhiteSpace(token))
            {

                var user = new serverUser_sub();
                bool isLogin;
                user.Login(token, out isLogin);
                // An expired login also returns only the public model.
                if (isLogin == false)//登录状态已经失效
                {
                    return View(model);
                }
                userClass userinfo = user.GetUser();
                // This list adds bank_user, which Index does not request; it is formatted below
                // through FormatBank_user.
                Dictionary<string, object> myInfos = userinfo.GetUserInfos("user_money,bank_name,bank_user,bank_number");

                model.user_id = userinfo.user_id;
                model.user_type = userinfo.user_type;
                model.user_number = userinfo.user_number;

                model.vipCode = userinfo.vip.vipCode;
                model.vipCode_img = string.Format("/images/vip/{0}.png", model.vipCode);

                model.vipName = userinfo.vipName;
                model.vipKefu = userinfo.vip.vipKefu;

                // The frozen amount comes from mone_dongjie and is subtracted from the balance: a
                // user_money of "100" with 30 frozen gives an AvailablePoint of 70.
                model.FreezePoint = userinfo.mone_dongjie();
                model.GamePoint = CUtil.string2double(myInfos["user_money"].ToString());
                model.AvailablePoint = model.GamePoint - model.FreezePoint;
                model.bank_name = myInfos["bank_name"].ToString();

                model.bank_user = CStaticUtitl.FormatBank_user(myInfos["bank_user"].ToString());
                model.bank_number = CStaticUtitl.FormatBank_Number(myInfos["bank_number"].ToString());
                model.encryt_user_id = SafeClass.Encrypt(userinfo.user_id, SafeClass.default_key);
                model.encryt_user_type = SafeClass.Encrypt(userinfo.user_type.ToString(), SafeClass.default_key);
                model.encryt_user_number = SafeClass.Encrypt(userinfo.user_number, SafeClass.default_key);
                model.userPaymentType = CMobileUtil.GetbankInfoPayType(model.bank_name);
                model.userPaymentTypeName = model.bank_name;
            }
            return View(model);
        }
        public ActionResult Noticelist()
        {
            RecordPager model = GetNews("", 30, 1, "");
            return View("Noticelist", model);
        }

        /// <summary>
        /// Reads up to ten news rows with the given status flag, newest date_time first, through a
        /// data reader. Priority, LastModifiedID and Enabled get fixed values, and both date fields
        /// take the same parsed date_time. SortOrder reuses the row id.
        /// </summary>
        public RecordPager GetNews(string eUsername, int pageSize, int pageIndex, string searchKeyword)
        {
            RecordPager page = new RecordPager();
            page.SiteNews = new List<SiteNew>();
            manageDB msql = new manageDB();
            string t_sql = "SELECT TOP 10 * FROM [news] WHERE [status]=N'是' ORDER BY [date_time] DESC";
            var reader = msql.getDataReader(t_sql);
            while (reader.Read())
            {
                SiteNew sn = new SiteNew();
                sn.id = int.Parse(reader["id"].ToString());
                sn.Content = reader["news_content"].ToString();
                sn.Title = reader["news_title"].ToString();
                sn.Priority = 0;
                // The date is parsed from the column's string form with DateTime.Parse, so it
                // depends on the current culture's date format.
                sn.DateModified = DateTime.Parse(reader["date_time"].ToString());
                sn.LastModifiedID = 10001;
                sn.DateInserted = DateTime.Parse(reader["date_time"].ToString());
                sn.SortOrder = int.Parse(reader["id"].ToString());
                sn.Enabled = true;

                page.SiteNews.Add(sn);
            }
            // The reader is closed once every row has been mapped, before the page is returned.
            reader.Close();
            return page;
        }
        /// <summary>
        /// 显示主页最新公告
        /// </summary>
        /// <returns></returns>
        public ActionResult Notice()
        {
            // The HTML built by CCommonFunctions.Notice is cached for five minutes under its own
            // key. A null or whitespace-only cached value counts as a miss, so blank HTML is
            // rebuilt on every request.
            var cacheKey = "notice_content_key";
            var webCache = new WebCacheHelper();
            var out_html = webCache.Get<string>(cacheKey);
            if (string.IsNullOrWhiteSpace(out_html))
            {
                var ctrl = new TalviDor.Controllers.CCommonFunctions();
                out_html = ctrl.Notice();
                webCache.Set(cacheKey, out_html, DateTime.Now.AddMinutes(5), TimeSpan.Zero);
                return Content(out_html);
            }

            return Content(out_html);

        }
        /// <summary>
        /// The filter attribute runs before the action body. If GetByLotteryId returns a positive
        /// value for the id, which defaults to 1, the user is redirected to Betting with the same
        /// id; otherwise the Lottery view is shown.
        /// </summary>
        [TalviDor.Attribute.CheckTokenFilter]
        public ActionResult Lottery(int id = 1)
        {
            var objType = new CDBLottery_type();
            if (objType.GetByLotteryId(id) > 0)
            {
                return RedirectToAction("Betting", new { id = id });
            }
            return View("Lottery");
        }

    }
}
