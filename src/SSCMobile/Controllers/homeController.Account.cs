/*
 * Serves the mobile site's lottery, account and payment pages for the home controller:
 * draw-history analysis views, login and registration screens, a redirect to a red-packet page,
 * referral reports, recharge requests, bank-detail changes and upcoming trace schedules. Most
 * actions pull rows from database helper classes, map each row into a view model, and return a
 * view, JSON or a plain string. Account actions first read a token with CSession.GetToken and call
 * Login on a service object; they use GetUser only after that call reports success. Refer writes a
 * refer_id cookie, and Register later reads it back. AddLottery is shared by LotteryHall to build
 * the list of enabled lotteries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using TalviDor.Attribute;
using static TalviDor.Models.ViewModel.VM_Recomment;
using paul;
using paul.json;
using paul.services;
using paul.Util;
using paul.validator;
using Utity.Common;
using BraveNo.Entity;
using ssc.system;
using System.Data;
using ClsDatabase;
using SSCMobile.Models;

namespace SSCMobile.Controllers
{

    public partial class homeController : CaiController
    {
        /// <summary>
        /// Loads up to pageSize history rows for lotteryId through CDBLottery_info.loadHistory and
        /// maps each row into a LotteryHistory inside a RecordPager for the view.
        /// </summary>
        public ActionResult Analysis_KL8(string lotteryId = "7", int pageSize = 30)
        {
            // The view reads ViewBag.lotteryID to know which lottery the page shows, so it is set
            // before any data is loaded.
            ViewBag.lotteryID = lotteryId;

            CDBLottery_info db = new CDBLottery_info();
            DataTable tb = db.loadHistory(lotteryId, pageSize);
            RecordPager page = new RecordPager();
            // The list is created before the row check, so the view gets an empty list rather than
            // null when there is no history.
            page.LotteryHistorys = new List<LotteryHistory>();

            if (tb.Rows.Count > 0)
            {
                foreach (DataRow row in tb.Rows)
                {
                    // arr_IssueNumber is open_number split on commas, so "3,7,9" becomes
                    // ["3","7","9"]; a DBNull cell converts to "" and splits into a single empty
                    // element.
                    page.LotteryHistorys.Add(new LotteryHistory()
                    {
                        expectNumber = Convert.ToString(row["expect_number"]),
                        IssueNumber = Convert.ToString(row["open_number"]),
                        arr_IssueNumber = Convert.ToString(row["open_number"]).Split(','),
                    });
                }
            }

            return View(page);
        }

        /// <summary>
        /// Same loading and mapping as Analysis_KL8, including the default lotteryId "7"; only the
        /// view chosen from the action name differs.
        /// </summary>
        public ActionResult Analysis_PK10(string lotteryId = "7", int pageSize = 30)
        {
            ViewBag.lotteryID = lotteryId;

            CDBLottery_info db = new CDBLottery_info();
            DataTable tb = db.loadHistory(lotteryId, pageSize);
            RecordPager page = new RecordPager();
            page.LotteryHistorys = new List<LotteryHistory>();

            if (tb.Rows.Count > 0)
            {
                foreach (DataRow row in tb.Rows)
                {
                    page.LotteryHistorys.Add(new LotteryHistory()
                    {
                        expectNumber = Convert.ToString(row["expect_number"]),
                        IssueNumber = Convert.ToString(row["open_number"]),
                        arr_IssueNumber = Convert.ToString(row["open_number"]).Split(','),
                    });
                }
            }

            return View(page);
        }

        /// <summary>
        /// PC蛋蛋
        /// </summary>
        public ActionResult Analysis_PCEGG(string lotteryId = "19", int pageSize = 30)
        {
            // Same flow as the other analysis actions, but the default lotteryId is "19".
            ViewBag.lotteryID = lotteryId;

            CDBLottery_info db = new CDBLottery_info();
            DataTable tb = db.loadHistory(lotteryId, pageSize);
            RecordPager page = new RecordPager();
            page.LotteryHistorys = new List<LotteryHistory>();

            // This check also tests Rows for null before counting. Otherwise the mapping matches
            // the other analysis actions.
            if (tb.Rows != null && tb.Rows.Count > 0)
            {
                foreach (DataRow row in tb.Rows)
                {
                    page.LotteryHistorys.Add(new LotteryHistory()
                    {
                        expectNumber = Convert.ToString(row["expect_number"]),
                        IssueNumber = Convert.ToString(row["open_number"]),
                        arr_IssueNumber = Convert.ToString(row["open_number"]).Split(','),
                    });
                }
            }

            return View(page);
        }

        /// <summary>
        /// Serves as both the default target of Hongbao and the fallback for rejected targets. Its
        /// host is the only external host that Hongbao accepts.
        /// </summary>
        private const string HongbaoUrl = "http://hongbao.example/";

        /// <summary>
        /// Redirects the user to url with the session token added as a query parameter, after
        /// limiting the target to local paths or the HongbaoUrl host.
        /// </summary>
        public ActionResult Hongbao(string url = HongbaoUrl)
        {
            string token = CSession.GetToken(this);

            // Local paths, as judged by Url.IsLocalUrl, pass through unchanged and skip the host
            // check below.
            if (!Url.IsLocalUrl(url))
            {
                Uri target;
                if (!Uri.TryCreate(url, UriKind.Absolute, out target)
                    || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
                    || !string.Equals(target.Host, new Uri(HongbaoUrl).Host, StringComparison.OrdinalIgnoreCase))
                {
                    url = HongbaoUrl;
                }
            }

            // The token is added with "&" when url already has a query string, or with "?"
            // otherwise; for example "/a?b=1" becomes "/a?b=1&token=T".
            if (url.IndexOf("?") >= 0)
            {
                return Redirect(url + "&token=" + token);
            }
            else
            {
                return Redirect(url + "?token=" + token);
            }
        }

        /// <summary>
        /// 客服走不到这方法, 所以直接去掉了.
        /// </summary>
        /// <returns></returns>
        public ActionResult ConnectUserUpQQ()
        {
            // ASP.NET MVC treats a null action result as an empty result, so this action sends an
            // empty response.
            return null;
        }

        /// <summary>
        /// 享分红记录
        /// </summary>
        /// <param name="token"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        [CheckTokenFilter]
        public RecommendUserReportPage GetRecommandUserReportSummary(string token, int pageSize, int pageIndex)
        {
            // Caps page size at 20 rows and raises pageIndex to at least 1 before computing
            // offsets.
            if (pageSize > 20)
            {
                pageSize = 20;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }

            // Zero-based offset of the page; for example pageSize 20 and pageIndex 3 give 40, so
            // rows 41 to 60 are requested below.
            int startRowId = pageSize * (pageIndex - 1);
            int recordCount = 0;
            RecommendUserReportPage reportPage = new RecommendUserReportPage();

            serverLottery su = new serverLottery();
            bool isLogin;
            // Login fills isLogin from the token; su.GetUser is only called on the success branch.
            su.Login(token, out isLogin);

            if (!isLogin)
            {
                // Without a valid login, the result has total 0 and rows left unset.
                recordCount = 0;
                reportPage.total = recordCount;
                return reportPage;
            }
            else
            {
                ssc.system.manageDB mdb = new ssc.system.manageDB();
                // Both queries below run on the same mdb.comm, so this one @user_id parameter
                // serves the count and the page query.
                mdb.comm.Parameters.AddWithValue("@user_id", su.GetUser().user_id);

                // Counts users whose recommend_user_id is the current user. The LEFT JOIN keeps
                // referred users who have no report rows, and their summed columns come back as
                // NULL.
                string sql = @"SELECT COUNT(*) AS cnt FROM (SELECT a.user_id,a.date_time,a.chongzhi_times,chongzhi,bet,acount FROM [user] AS a 
                            LEFT JOIN (SELECT user_id,SUM(bet) AS bet,SUM(chongzhi) AS chongzhi,SUM(acount) AS acount FROM [report] GROUP BY user_id) AS b 
                            ON a.user_id=b.user_id WHERE recommend_user_id=@user_id) AS d ";

                recordCount = Convert.ToInt32(mdb.GetScalar(sql));

                int endRowId = startRowId + pageSize;
                // Numbers the referred users newest first by date_time and keeps rowId from
                // startRowId + 1 to endRowId inclusive, which is one page.
                sql = @"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY date_time DESC) AS rowId,* FROM 
                          (SELECT a.user_id,a.date_time ,a.chongzhi_times,chongzhi,bet,acount FROM [user] AS a 
                          LEFT JOIN (SELECT user_id,SUM(bet) AS bet,SUM(chongzhi) AS chongzhi,SUM(acount) AS acount FROM [report] GROUP BY user_id) AS b 
                          ON a.user_id=b.user_id WHERE recommend_user_id=@user_id) AS d) AS c WHERE rowId BETWEEN " + (startRowId + 1) + " AND " + endRowId + "";

                DataTable recordTable = mdb.getDataTable(sql);

                List<RecommendUserReport> list = new List<RecommendUserReport>();
                // Uid is the position within the current page, restarting at 1 on every page, not
                // the global row number.
                int i = 0;
                foreach (DataRow dr in recordTable.Rows)
                {
                    i++;
                    RecommendUserReport userReport = new RecommendUserReport()
                    {
                        Uid = i.ToString(),
                        user_id = dr["user_id"].ToString(),
                        date_time = dr["date_time"].ToString(),
                        chongzhi_times = dr["chongzhi_times"].ToString(),
                        chongzhi = dr["chongzhi"].ToString(),
                        bet = dr["bet"].ToString(),
                        acount = dr["acount"].ToString()
                    };
                    list.Add(userReport);
                }

                // The connection is closed only after both queries have been read.
                mdb.closeDB();

                reportPage.total = recordCount;
                reportPage.rows = list;

                return reportPage;
            }
        }

        /// <summary>
        /// Stores a referral id in the refer_id cookie, which Register reads later. An id of 0
        /// leaves any existing cookie unchanged.
        /// </summary>
        public ActionResult Refer(int id = 0)
        {
            //注册推广的cookie
            if (id != 0)
            {
                Cookie.Set("refer_id", id.ToString());
            }
            return RedirectToAction("Index");
        }

        /// <summary>
        /// lotteryOff is a string of flags indexed by Lottery_id - 1, and any character other than
        /// '0' adds the lottery. For example, with "101" ids 1 and 3 are added and id 2 is skipped.
        /// lotteryOff must have at least Lottery_id characters.
        /// </summary>
        public void AddLottery(List<MLotteryName> list, string lotteryOff, int Lottery_id)
        {
            if (lotteryOff[Lottery_id - 1] != '0')
            {
                settingClass sc = new settingClass();

                MLotteryName data = new MLotteryName();
                data.Lottery_id = Lottery_id;
                // The name and class come from the same one-based id, so lotteryNamerray must line
                // up with the flag positions in lotteryOff.
                data.Lottery_name = sc.lotteryNamerray[data.Lottery_id - 1];
                data.Lottery_class_id = settingClass.toLotteryClass(data.Lottery_id);
                list.Add(data);
            }
        }

        public ActionResult Login()
        {
            return View();
        }

        /// <summary>
        /// Passes the refer_id cookie written by Refer to the view as InviteCode, or an empty
        /// string when there is none.
        /// </summary>
        public ActionResult Register()
        {
            //输出推广代号
            string InviteCode = Cookie.Get("refer_id");
            ViewData["InviteCode"] = InviteCode ?? "";
            return View();
        }

        /// <summary>
        /// Records a manual recharge request for the logged-in user from the posted bank type,
        /// account name, account number, amount and source.
        /// </summary>
        public ActionResult submit_recharge()
        {
            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    // A missing token returns null (an empty response), while a token that fails
                    // login returns the login view.
                    return null;
                }

                serverMoney sm = new serverMoney();
                bool isLogin;
                sm.Login(token, out isLogin);

                if (!isLogin)
                {
                    return View("login");
                }
                else
                {
                    decimal recharge_amount = 0;
                    // If recharge_amount does not parse, the amount stays 0 and is still passed to
                    // mr.Add.
                    decimal.TryParse(Request["recharge_amount"], out recharge_amount);
                    string recharge_banktype = Request["recharge_banktype"];
                    string recharge_accountname = Request["recharge_accountname"];
                    string recharge_accountno = Request["recharge_accountno"];
                    string trade_from = Request["trade_from"];

                    CDBMoney_receive mr = new CDBMoney_receive();
                    mr.Add(sm.GetUser().user_id, recharge_banktype, recharge_accountname, recharge_accountno, recharge_amount, trade_from);

                    // On success it returns JSON pairing code 1 with a thank-you message.
                    return Json(new l<int, string>(1, "谢谢您的支持,我们将尽快为您入款处理!"), JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the action then falls through to return null.
                logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Picks a receiving bank account for an online recharge and returns its details with the
        /// user's number and the requested amount as JSON.
        /// </summary>
        public ActionResult RechargeSubmit()
        {
            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    return null;
                }

                serverMoney sm = new serverMoney();
                bool isLogin;
                sm.Login(token, out isLogin);

                if (!isLogin)
                {
                    return View("login");
                }
                else
                {
                    string FundPassword = "";
                    if (Request["FundPassword"] != null)
                        FundPassword = Request["FundPassword"];

                    decimal RechargeAmount = 0;
                    decimal.TryParse(Request["Money"], out RechargeAmount);

                    RechargeSubmit_Json_home json = new RechargeSubmit_Json_home();

                    // The payment type defaults to a fixed online-recharge label when the request
                    // does not supply PaymentType.
                    String paymentType = "在线充值";
                    if (Request["PaymentType"] != null)
                        paymentType = Request["PaymentType"];

                    String bank_ceng = sm.GetUser().bank_ceng;
                    CDBBank myBank = new CDBBank();
                    // Looks first for accounts matching the user's bank_ceng and the payment type.
                    // If none match, it falls back to getbank_nameForStatusTrue for that payment
                    // type.
                    DataTable bankTable = myBank.getBank(bank_ceng, paymentType);
                    if (bankTable.Rows.Count <= 0)
                    {
                        bankTable = myBank.getbank_nameForStatusTrue(paymentType);
                    }

                    if (bankTable.Rows.Count > 0)
                    {
                        int cnt = bankTable.Rows.Count;
                        // Random.Next has an exclusive upper bound, so with 3 accounts the index
                        // is 0, 1 or 2.
                        int bankIndex = new Random(DateTime.Now.Millisecond).Next(0, cnt);
                        // The order number sent back is the user's user_number.
                        json.OrderNo = sm.GetUser().user_number;
                        json.RechargeAmount = RechargeAmount.ToString();
                        json.AccName = bankTable.Rows[bankIndex]["bank_user"].ToString();
                        json.AccNo = bankTable.Rows[bankIndex]["bank_number"].ToString();

                        json.pay_url = bankTable.Rows[bankIndex]["pay_url"].ToString();
                        json.IsSuccess = 1;
                    }
                    // When no account is found, the JSON object is returned with its default field
                    // values and IsSuccess is not set to 1.
                    return Json(json, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return null;
        }

        /// <summary>
        /// Builds the lottery hall from site news rows and from the lotteries enabled by the
        /// lotteryOff config flags.
        /// </summary>
        public ActionResult LotteryHall()
        {
            LotteryDB ldb = new LotteryDB();

            DataTable dt_news = ldb.GetNews();

            List<siteNews> newsList = new List<siteNews>();
            foreach (DataRow row in dt_news.Rows)
            {

                // Both timestamps come from the same date_time column and LastModifiedID repeats
                // id. int.Parse and DateTime.Parse throw if a cell is not in a parseable form.
                siteNews model = new siteNews()
                {
                    Id = int.Parse(row["id"].ToString()),
                    Title = row["news_title"].ToString(),
                    Content = row["news_content"].ToString(),
                    DateInserted = DateTime.Parse(row["date_time"].ToString()),
                    DateModified = DateTime.Parse(row["date_time"].ToString()),
                    Priority = 0,
                    SortOrder = 0,
                    LastModifiedID = int.Parse(row["id"].ToString()),
                    Enabled = true,
                    CreatedUser = "",
                    UpdatedUser = ""
                };

                newsList.Add(model);
            }

            ViewData["mysiteNews"] = newsList;

            CDBSystem_config systemConfigManage = new CDBSystem_config();
            // Ids run from 1 to lotteryNamerray.Length, each checked against its flag in
            // strLotteryOff through AddLottery.
            String strLotteryOff = systemConfigManage.GetInfo("lotteryOff", false);

            List<MLotteryName> alist = new List<MLotteryName>();
            settingClass sc = new settingClass();
            for (int i = 0; i < sc.lotteryNamerray.Length; i++)
            {
                AddLottery(alist, strLotteryOff, i + 1);
            }
            ViewData["myList"] = alist;

            return View();
        }

        /// <summary>
        /// Returns a one-item JSON list whose Key is "-100" and whose Value is the given message.
        /// </summary>
        public ActionResult Error(string message)
        {
            List<Key_Json> json = new List<Key_Json>();
            Key_Json model = new Key_Json()
            {
                Key = "-100",
                Value = message
            };
            json.Add(model);
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        //当登录账号重复时，让用AJAX调用此接口，让用户退出到需要重新登录
        public ActionResult Relogin()
        {
            // The token is cleared first, and then a script is returned that alerts the user and
            // sends the browser to the logout path.
            CSession.ClearToken(this);
            return Content("<script>alert(\"您的账号已经退出,请重新登录！\"); window.location.href = \"/login/outlogin/\";</script>");
        }

        /// <summary>
        /// 注册页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Regiest()
        {
            //判断是否为手机端
            if (!CMobileUtil.IsWap(Request))
            {
                // Non-wap requests get the registration view. The intr query value is used as the
                // invite code.
                ViewData["InviteCode"] = Request["intr"];
                // 获取注册彩中所启用彩种
                usermodel user_model = new usermodel();
                user_model.SSC_lottery = new List<lottery_type>();
                user_model.F3D_lottery = new List<lottery_type>();
                user_model.ELEVENTX5_lottery = new List<lottery_type>();

                // Only lottery types with status "是" are loaded. Each is grouped by its template
                // column: "SSC" and "11X5" get their own lists, and every other template goes to
                // F3D_lottery.
                DataTable data = new CDBLottery_type().GetByStatusOrderBySortId("是");
                lottery_type user_lottery = null;
                foreach (DataRow row in data.Rows)
                {
                    user_lottery = new lottery_type();
                    user_lottery.lottery_id = CUtil.string2int(row["lottery_id"].ToString());
                    user_lottery.lottery_name = Convert.ToString(row["lottery_name"]);
                    switch (Convert.ToString(row["template"]))
                    {
                        case "SSC":
                            user_model.SSC_lottery.Add(user_lottery);
                            break;
                        case "11X5":
                            user_model.ELEVENTX5_lottery.Add(user_lottery);
                            break;
                        default:
                            user_model.F3D_lottery.Add(user_lottery);
                            break;
                    }
                }
                return View(user_model);
            }
            else
            {
                // Wap requests are redirected to the login controller's regiest page with the intr
                // value carried over, and null is returned because Response.Redirect has already
                // written the response.
                Response.Redirect("/login/regiest?intr=" + Request["intr"]);
                return null;
            }
        }

        /// <summary>
        /// 注册提交
        /// </summary>
        /// <returns></returns>
        public string SubmitRegiest()
        {
            string Username = Request["Username"];
            string IntrCookie = Request["IntrCookie"];
            string UserPassword = Request["UserPassword"];
            string Email = Request["Email"];
            string vercode = Request["vercode"];
            SubmitRegiestResult model = new SubmitRegiestResult();

            // The captcha must match the session value exactly, case included. A missing session
            // value also returns the quoted "verCodefail" string.
            if (Session["graphicsValidator"] == null || vercode != Session["graphicsValidator"].ToString())
            {
                return "\"verCodefail\"";
            }

            try
            {
                // IntrCookie must be a numeric id of an existing user. A non-numeric value throws
                // and ends in the internal-error result below.
                serverUser_sub su = new serverUser_sub(int.Parse(IntrCookie));

                if (!su.isExist)
                    return "\"intrfail\"";

                // New users always get level "3", and their default downline level comes from
                // system config.
                string user_level = "3";
                string default_down_user_level = new CDBSystem_config().GetDefault_down_user_level().ToString();

                // The MD5 hash of the password is passed twice to addUser.
                UserPassword = paul.validator.md5.getMd5(UserPassword);
                string addResult = su.addUser(user_level, Username, UserPassword, default_down_user_level, UserPassword, "", "", Email);

                // addUser answers with XML. A "result" text of "no" sets ErrNum -1, any other text
                // sets 0, and the "message" text is returned in both cases. A missing element
                // throws and is caught below.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(addResult);
                if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    model.ErrNum = -1;
                    model.ReturnContent = doc.GetElementsByTagName("message").Item(0).InnerText;
                }
                else
                {
                    model.ErrNum = 0;
                    model.ReturnContent = doc.GetElementsByTagName("message").Item(0).InnerText;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                model.ErrNum = -1;
                model.ReturnContent = "内部错误！";
            }

            // The outcome is returned as a JSON string built from SubmitRegiestResult.
            return JsonHelper.JsonSerializer<SubmitRegiestResult>(model);
        }

        /// <summary>
        /// 修改銀行資料
        /// </summary>
        /// <returns></returns>
        public ActionResult UpdateBankInfo()
        {
            // Changes the logged-in user's bank details and answers with a short quoted code
            // string that the page checks.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            string bankInfoPayType = Request["bankInfoPayType"];
            string bankInfoNum = Request["bankInfoNum"];
            string bankInfoUserName = Request["bankInfoUserName"];
            string bankPassword = Request["bankPassword"];

            // An empty bank password is rejected before any login or database work.
            if (string.IsNullOrEmpty(bankPassword))
            {
                return Content("\"请填写新密码！\"");
            }

            // Maps the posted pay type to the bank name sent to userBank.
            string bankName = CMobileUtil.GetBankName(bankInfoPayType);
            try
            {
                dbserverUser su = new dbserverUser();
                bool isLogin;
                su.Login(token, out isLogin);
                if (!isLogin)
                {
                    return View("login");
                }
                else
                {
                    bankPassword = paul.validator.md5.getMd5(bankPassword);
                    string bankResult = su.userBank("", "", "", bankName, bankInfoNum, bankInfoUserName, bankPassword);

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(bankResult);

                    // A result other than "no" returns "suc". On "no" with a message, the raw XML
                    // is searched for known texts and the first matching branch decides the code.
                    // An empty message falls out to the final return null.
                    if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        if (doc.GetElementsByTagName("message").Item(0).InnerText != "")
                        {
                            if (bankResult.IndexOf("请输入正确的银行资料") > 0)
                            {
                                return Content("\"hasMutiCard\"");
                            }
                            else if (bankResult.IndexOf("此银行卡号已经被使用") > 0)
                            {
                                return Content("\"hasbind\"");
                            }
                            else if (bankResult.IndexOf("此银行卡号已经被使用") > 0)
                            {
                                return Content("\"hasMutiCard\"");
                            }
                            else if (bankResult.IndexOf("修改账户信息成功") > 0)
                            {
                                return Content("\"suc\"");
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return Content("\"suc\"");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported to the page as "changed_error".
                logger.Error(ex);
                return Content("\"changed_error\"");
            }
            return null;
        }

        /// <summary>
        /// 获取当前彩种的下几期信息
        /// </summary>
        /// <param name="lotteryId">彩种编号</param>
        /// <param name="total">总期数</param>
        /// <returns></returns>
        public ActionResult GetTraceOrders(int lotteryId, int total = 0)
        {
            // Builds JSON for upcoming draw schedules, starting at the current schedule and
            // stopping after total matching entries.
            paul.Plan.LotteryPlan plan = new paul.Plan.LotteryPlan(lotteryId);

            BraveNo.Entity.LotterySchedule current = plan.getCurrentLotterySchedule();
            List<BraveNo.Entity.LotterySchedule> schedules = plan.LotterySchedules;

            paul.json.JSONObject scheduleData = new JSONObject();
            paul.json.JSONArray jarray = new JSONArray();
            paul.json.JSONObject jo = null;

            int count = 0;
            for (int i = 0; i < schedules.Count; i++)
            {
                // Only schedules whose StartTime is at or after the current schedule's StartTime
                // are included.
                if (schedules[i].StartTime >= current.StartTime)
                {
                    count++;
                    // Sets Expect_number directly on the schedule objects held in
                    // plan.LotterySchedules.
                    schedules[i].Expect_number = plan.getNextExpect_number(schedules[i]);

                    jo = new JSONObject();
                    jo.Add("AnnounceTime", schedules[i].AnnounceTime);
                    jo.Add("EndTime", schedules[i].EndTime);
                    jo.Add("Expect_number", schedules[i].Expect_number);
                    jo.Add("Id", schedules[i].Id);
                    jo.Add("Ignored", schedules[i].Ignored);
                    jo.Add("IssueOrder", schedules[i].IssueOrder);
                    jo.Add("LotteryID", schedules[i].LotteryID);
                    jo.Add("NextLotterySchedule", schedules[i].NextLotterySchedule);
                    jo.Add("PreviousLotterySchedule", schedules[i].PreviousLotterySchedule);
                    jo.Add("StartTime", schedules[i].StartTime);
                    jo.Add("isEmptySchedule", schedules[i].isEmptySchedule);

                    jarray.Add(jo);
                }
                // The limit is checked after every index. For example, total 3 stops after the
                // third match, while total 0 stops after the first index and returns at most one
                // entry.
                if (count >= total)
                {
                    break;
                }
            }
            scheduleData.Add("Schedule", jarray);
            // The response body is {"Schedule":[...]}, serialized by JSONConvert.
            return Content(JSONConvert.SerializeObject(scheduleData));
        }
    }

}
