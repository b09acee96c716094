/*
 * Serves the mobile report pages and the data endpoints behind them. Index dispatches on the
 * action request value, either rendering a view or calling a sibling method such as AgentReport or
 * profitPage. Data endpoints read the session token and resolve the caller. When another user is
 * named, it is allowed only if it is the caller or sits below the caller by user_up or
 * CDBUser.IsUserUpChildren. They then fill optional dates and paging with defaults and query
 * CGameReport, CDBReport, CDBMoney_order or the PT and AG clients. CGameReport hands part of its
 * output back through ViewData, and several void methods write JSON or script straight to
 * Response.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Data;
using paul.json;
using ClsDatabase;
using BraveNo.Entity;
using TalviDor;
using TalviDor.Models;
using SSCMobile.Models;
using System.Reflection;
using log4net;

namespace SSCMobile.Controllers
{
    public class ReportController : CaiController
    {
        /// <summary>
        /// Shared by all instances; Index uses it to record exceptions raised during its dispatch.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passed as the first argument of getPTUserReport in loadPTReport.
        /// </summary>
        private static String SENDPTAPISIGN = "pt-sign@example.com";

        public int Pagecount = 10;

        // GET: Report
        public ActionResult Index()
        {
            // The script moves the top-level window, so a report shown inside a frame sends the
            // whole page to the root; Response.End stops any further output.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                Response.End();
                return null;
            }

            // A missing or unknown action falls through the switch to the default Index view.
            string action = Request["action"];
            // Only exceptions thrown while the chosen method runs are caught here. A returned
            // ViewResult renders after Index returns, so errors inside a view are not logged by
            // this block.
            try
            {
                switch (action)
                {
                    case "person":
                        {
                            return View("bankreport");
                        }

                    case "list":
                        {
                            return View("list");
                        }

                    case "agentreport":
                        {
                            return AgentReport();
                        }
                    case "profit":
                        {
                            return profitPage();
                        }
                    case "ptReport":
                        {
                            return ptReport();
                        }
                    case "proxyReport":   // 代理报表
                        {
                            // The token is looked up again to read the user row. user_type 3, the
                            // code GetUserTypeString labels as a member, gets the per-member view.
                            // Any other type gets the proxyReport view, and so does a missing row,
                            // which leaves loginUserId unset.
                            string loginToken = CSession.GetToken(this);
                            DataView dv = new CDBUser().GetDataViewBytoken(loginToken);
                            if (dv != null && dv.Table.Rows.Count > 0)
                            {
                                ViewData["loginUserId"] = dv.Table.Rows[0]["user_id"].ToString();

                                string loginUserType = dv.Table.Rows[0]["user_type"].ToString();
                                if ("3".Equals(loginUserType))
                                {

                                    return View("proxyUserReport");
                                }
                                
                            }

                            return View("proxyReport");

                        }
                    case "proxyUserReport":  // 代理报表会员详情
                        {
                            // The user id and time range are copied from the request into ViewData
                            // as they arrive, with no lookup here.
                            ViewData["userId"] = Request["userId"];  // 当前查看用户id
                            ViewData["startTime"] = Request["startTime"];  // 开始时间
                            ViewData["endTime"] = Request["endTime"];  // 结束时间
                            
                            return View("proxyUserReport");
                        }
                    case "agFunds":   // AG下分上分记录
                        {
                            return View("agFunds");

                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                ViewData["message"] = "内部错误!";
                return View("Error");
            }

            return View();
        }

        public ActionResult profitPage()
        {
            // A missing token still renders the profit view, with an alert script written ahead of
            // it.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Write("<script>alert('请重新登录!');</script>");
                return View("profit");
            }

            serverUser us = new serverUser(token);

            string loginUserId = us.GetUser().user_id;

            // A token whose user has no id yields a null result, which MVC sends as an empty
            // response.
            if (string.IsNullOrEmpty(loginUserId))
            {
                return null;
            }

            string searchUserId = Request["searchUserId"];

            // Viewing one's own profit needs no lookup; the search values go straight to the view.
            if (loginUserId == searchUserId)
            {
                ViewData["searchUserId"] = Request["searchUserId"];
                ViewData["searchStartTime"] = Request["searchStartTime"];
                ViewData["searchEndTime"] = Request["searchEndTime"];
                return View("profit");
            }

            // 查询用户
            DataView dv = new ClsDatabase.CDBUser().GetDataViewByUser_Id(searchUserId);

            string userUp = "";

            // Only the searched user's own user_up is compared with the login id. A user two
            // levels down has a user_up that is the middle user's id, so it is refused here, while
            // LoadUserProfits uses IsUserUpChildren instead.
            if (dv != null && dv.Table.Rows.Count > 0)
            {
                userUp = dv.Table.Rows[0]["user_up"].ToString();

                if (!loginUserId.Equals(userUp))
                {
                    Response.Write("<script>alert('不是自己的下级,不能查看!');</script>");
                    return View("profit");
                }

                ViewData["searchUserId"] = Request["searchUserId"];
                ViewData["searchStartTime"] = Request["searchStartTime"];
                ViewData["searchEndTime"] = Request["searchEndTime"];
            }

            else
            {
                // When no row matches the searched id, an alert is written and the view renders
                // without search values.
                Response.Write("<script>alert('用户不存在!');</script>");
                return View("profit");
            }

            return View("profit");
        }

        // Get: Report/Person
        public JsonResult Person()
        {
            // Each failure path returns the same page, total, rows and records shape as the
            // success path, so the grid client can read the result either way.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                var err = new { page = 1, total = 0, rows = new List<Money_order_model>(), records = 0 };
                return Json(err, JsonRequestBehavior.AllowGet);
            }
            paul.user.userClass us = new paul.user.userClass(token, true);
            if (string.IsNullOrEmpty(us.user_id))
            {
                var err = new { page = 1, total = 0, rows = new List<Money_order_model>(), records = 0 };
                return Json(err, JsonRequestBehavior.AllowGet);
            }

            // With no dates given, both ends are today at midnight. A supplied day D becomes D
            // 00:00:00 for the start and D 23:59:59 for the end. If TryParse fails it sets the
            // value to DateTime.MinValue instead of keeping today.
            DateTime startTime = DateTime.Today;
            DateTime endTime = DateTime.Today;

            

            //开始时间
            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"] + " 00:00:00", out startTime);
            }
            //结束时间
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"] + " 23:59:59", out endTime);
            }

            // Ranges ending more than 93 days before now are refused. An end 100 days back gives
            // TotalDays of about 100 and an empty page, and an unparseable end, being MinValue, is
            // refused the same way. A future end gives a negative span and passes.
            TimeSpan ts = DateTime.Now.Subtract(endTime);
            if (ts.TotalDays > 93)
            {
                var err = new { page = 1, total = 0, rows = new List<Money_order_model>(), records = 0 };
                return Json(err, JsonRequestBehavior.AllowGet);
            }

            // TryParse writes 0 on failure, so a non-numeric page or rows becomes 0 instead of the
            // defaults 1 and 10.
            int page = 1;
            int rows = 10;
            if (!string.IsNullOrEmpty(Request["page"]))
                int.TryParse(Request["page"].ToString(), out page);
            if (!string.IsNullOrEmpty(Request["rows"]))
                int.TryParse(Request["rows"].ToString(), out rows);

            int days = 0;
            if (!string.IsNullOrEmpty(Request["days"]))
                int.TryParse(Request["days"].ToString(), out days);

            String tableName = CTableName.money_order();

            // A days value below -30 switches to the monthly table named from the end time as
            // yyyyMM. For days = -31 and an end time in month M of year Y, the name is
            // money_order_ followed by Y and M. Otherwise the name from CTableName.money_order()
            // is used.
            if (days < -30)
            {
                tableName = String.Format("money_order_{0}", endTime.ToString("yyyyMM"));
            }

            CGameReport cgr = new CGameReport();
            // The rows come back through ViewData["list"], not the return value; the pager
            // supplies only TotalPages and TotalRecords, and a missing list key yields null rows.
            RecordPager records = cgr.GetMoneyOrderList(token, "", rows, page, 0, startTime, endTime, ViewData, tableName);

            var model = new { page = page, total = records.TotalPages, rows = (List<Money_order_model>)ViewData["list"], records = records.TotalRecords };
            return Json(model, JsonRequestBehavior.AllowGet);
        }
        //用户报表
        public ActionResult UserProfitAndLoss()
        {
            // A missing token returns an empty row list yet reports total and records as 1; an
            // unknown user returns null.
            string token = CSession.GetToken(this);
            if (string.IsNullOrWhiteSpace(token))
            {
                var err = new { page = 1, total = 1, rows = new List<MAgentReport>(), records = 1 };
                return Json(err, JsonRequestBehavior.AllowGet);
            }
            paul.user.userClass us = new paul.user.userClass(token, true);
            if (string.IsNullOrEmpty(us.user_id))
            {
                return null;
            }

            // The default range is today 00:00 to tomorrow 00:00; a supplied end day D becomes D
            // 23:59:59.
            DateTime startTime = DateTime.Today;
            DateTime endTime = DateTime.Today.AddDays(1);
            //开始时间
            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"] + " 00:00:00", out startTime);
            }
            //结束时间
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"] + " 23:59:59", out endTime);
            }
            CGameReport cgr = new CGameReport();
            // GetSum leaves its summary in ViewData["MAgentReport"], which is wrapped as the
            // single row of a one-page grid result.
            cgr.GetSum(token, startTime, endTime, ViewData);
            List<MAgentReport> reportlist = new List<MAgentReport>();
            reportlist.Add((MAgentReport)ViewData["MAgentReport"]);
            var model = new { page = 1, total = 1, rows = reportlist, records = 1 };
            return Json(model, JsonRequestBehavior.AllowGet);

        }
        //团队报表
        public ActionResult TeamProfitAndLoss(string user_id = "", string begin_date = "", string end_date = "", int page = 1, int pageSize = 10)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrWhiteSpace(token))
            {
                var invalid = new { footer = new List<Utity.Models.ReportView>(), total = 0, rows = new List<Utity.Models.ReportView>() };
                return Json(invalid, JsonRequestBehavior.AllowGet);
            }
            string reportUserId = "";
            // An empty user_id reports on the caller. A given user_id is allowed only when the
            // caller is that user or its direct parent: the requested user is loaded through
            // serverUser and its user_up is compared with the caller's id.
            if (string.IsNullOrWhiteSpace(user_id))
            {
                paul.user.userClass us = new paul.user.userClass(token, true);
                if (!us.isExist)
                {
                    var invalid = new { footer = new List<Utity.Models.ReportView>(), total = 0, rows = new List<Utity.Models.ReportView>() };
                    return Json(invalid, JsonRequestBehavior.AllowGet);
                }
                reportUserId = us.user_id;
            }
            else
            {
                serverUser parentUser = new serverUser(user_id, false);
                paul.user.userClass currentUser = new paul.user.userClass(token, true);
                if (currentUser.user_id != user_id && currentUser.user_id != parentUser.GetUser().user_up)
                {
                    var invalid = new { footer = new List<Utity.Models.ReportView>(), total = 0, rows = new List<Utity.Models.ReportView>() };
                    return Json(invalid, JsonRequestBehavior.AllowGet);
                }
                reportUserId = user_id;
            }

            // No time is appended here, so begin_date and end_date are parsed as sent. A bare day
            // D for end_date gives D 00:00:00 and leaves out the rest of that day. With no
            // end_date the end is today 23:59:59.
            var startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            //开始时间
            if (!string.IsNullOrEmpty(begin_date))
            {
                DateTime.TryParse(begin_date, out startTime);
            }

            var endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            //结束时间
            if (!string.IsNullOrEmpty(end_date))
            {
                DateTime.TryParse(end_date, out endTime);
            }

            // The ReportPage from loadUserReoports, with its rows, footer and total, is serialized
            // as it is.
            Utity.Models.ReportPage rp = new ClsDatabase.CDBReport().loadUserReoports(reportUserId, "", startTime, endTime, pageSize, page);

            return Json(rp, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Uses the same permission rule and report query as TeamProfitAndLoss, but takes the token
        /// as an argument and returns the ReportPage as an object. On refusal it returns an empty
        /// page with total 0.
        /// </summary>
        public Utity.Models.ReportPage Json_TeamProfitAndLoss(string token, string user_id = "", string begin_date = "", string end_date = "", int page = 1, int pageSize = 10)
        {
            Utity.Models.ReportPage rp = new Utity.Models.ReportPage();


            string reportUserId = "";
            if (string.IsNullOrWhiteSpace(user_id))
            {
                paul.user.userClass us = new paul.user.userClass(token, true);
                if (!us.isExist)
                {
                    rp.footer = new List<Utity.Models.ReportView>();
                    rp.total = 0;
                    rp.rows = new List<Utity.Models.ReportView>();
                    return rp;
                }
                reportUserId = us.user_id;
            }
            else
            {
                serverUser parentUser = new serverUser(user_id, false);
                paul.user.userClass currentUser = new paul.user.userClass(token, true);
                if (currentUser.user_id != user_id && currentUser.user_id != parentUser.GetUser().user_up)
                {
                    rp.footer = new List<Utity.Models.ReportView>();
                    rp.total = 0;
                    rp.rows = new List<Utity.Models.ReportView>();
                    return rp;
                }
                reportUserId = user_id;
            }

            // Here a bare day gets its time appended, so begin_date D means D 00:00:00 and
            // end_date D means D 23:59:59.
            var startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            //开始时间
            if (!string.IsNullOrEmpty(begin_date))
            {
                DateTime.TryParse(begin_date + " 00:00:00", out startTime);
            }

            var endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            //结束时间
            if (!string.IsNullOrEmpty(end_date))
            {
                DateTime.TryParse(end_date + " 23:59:59", out endTime);
            }

            rp = new ClsDatabase.CDBReport().loadUserReoports(reportUserId, "", startTime, endTime, pageSize, page);
            return rp;

        }

        //代理报表
        public ActionResult AgentReport()
        {
            // Index calls this for action agentreport. There is no token check before the
            // userClass lookup; an empty user_id from it ends the request with a null result.
            string token = CSession.GetToken(this);
            paul.user.userClass us = new paul.user.userClass(token, true);
            if (string.IsNullOrEmpty(us.user_id))
            {
                return null;
            }

            // The request keys here are starttime and endtime, parsed as sent, with a default of
            // today 00:00 to tomorrow 00:00. GetSum fills ViewData for the agentreport view.
            DateTime starttime = DateTime.Today;
            DateTime endtime = DateTime.Today.AddDays(1);

            if (!string.IsNullOrEmpty(Request["starttime"]))
            {
                DateTime.TryParse(Request["starttime"], out starttime);
            }
            if (!string.IsNullOrEmpty(Request["endtime"]))
            {
                DateTime.TryParse(Request["endtime"], out endtime);
            }
            CGameReport cgr = new CGameReport();
            cgr.GetSum(token, starttime, endtime, ViewData);
            return View("agentreport");
        }

        /// <summary>
        /// Writes the grid JSON straight to Response, and each early return leaves the body empty.
        /// </summary>
        public void list()
        {

            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            DateTime startTime = DateTime.Today;
            DateTime endTime = DateTime.Today.AddDays(1);
            //开始时间

            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"] + " 00:00:00", out startTime);
            }
            //结束时间
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"] + " 23:59:59", out endTime);
            }

            // searchUserName is looked up as a user id. If a row exists, its user_up must equal
            // the caller's id, or nothing is written. If no row exists, the name is still passed
            // on to the summary query.
            string searchUserName = "";
            //用户名
            if (!string.IsNullOrEmpty(Request["searchUserName"]))
            {
                searchUserName = Request["searchUserName"];

                // 查询用户上级是否为自己
                DataView dv = new ClsDatabase.CDBUser().GetDataViewByUser_Id(searchUserName);

                if (dv != null && dv.Table.Rows.Count > 0)
                {
                    string userUp = dv.Table.Rows[0]["user_up"].ToString();

                    paul.user.userClass loginUser = new paul.user.userClass(token, true);

                    if (!loginUser.user_id.Equals(userUp))
                    {
                        return;
                    }
                }
            }
            int pageSize = 10;
            int pageIndex = 1;
            // int.Parse throws on a non-numeric page or rows, and nothing here catches it.
            if (!string.IsNullOrEmpty(Request["page"]))
                pageIndex = int.Parse(Request["page"].ToString());
            if (!string.IsNullOrEmpty(Request["rows"]))
                pageSize = int.Parse(Request["rows"].ToString());

            CGameReport cgr = new CGameReport();
            // Dates are passed as ToString() text in the current culture's format. Besides the
            // pager, the call leaves two summaries in ViewData, one for the current page and one
            // for the whole range, and they become the footer in that order.
            RecordPager records = cgr.GetUserProfitLossSummary(token, searchUserName, pageSize, pageIndex, "", startTime.ToString(), endTime.ToString(), base.ViewData);

            TDReportPage model = new TDReportPage();
            model.total = records.TotalRecords;
            model.rows = records.UserProfitLossSummarys;

            List<UserProfitLossSummary> foot = new List<UserProfitLossSummary>();
            foot.Add(((UserProfitLossSummary)ViewData["myUserProfitLossSummary_current_page"]));
            foot.Add(((UserProfitLossSummary)ViewData["myUserProfitLossSummary_total"]));
            model.footer = foot;

            String json = paul.json.JsonHelper.JsonSerializer<TDReportPage>(model);

            Response.Write(json);

        }

        public ActionResult LoadUserProfits()
        {
            // Json is called without JsonRequestBehavior.AllowGet, so MVC refuses these results
            // for GET requests and the client must POST.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new
                {
                    rows = new object[] { },
                    total = 0
                });
            }

            // Each refusal returns the same empty shape, with rows empty and total 0.
            string searchUserId = Request["searchUserId"];
            if (string.IsNullOrEmpty(searchUserId))
            {
                return Json(new
                {
                    rows = new object[] { },
                    total = 0
                });
            }

            serverUser server = new serverUser(token);
            string user_id = server.GetUser().user_id;
            if (string.IsNullOrEmpty(user_id))
            {
                return Json(new
                {
                    rows = new object[] { },
                    total = 0
                });
            }

            // Another user's records are allowed only when IsUserUpChildren(searchUserId, caller
            // id) returns true.
            if (user_id != searchUserId)
            {
                CDBUser dbUser = new CDBUser();
                if (!dbUser.IsUserUpChildren(searchUserId, user_id))
                {
                    return Json(new
                    {
                        rows = new object[] { },
                        total = 0
                    });
                }

            }

            // The defaults cover all of today, 00:00:00 to 23:59:59. Request values are parsed as
            // sent, and an unparseable one becomes DateTime.MinValue.
            string nowTime = DateTime.Today.ToString("yyyy-MM-dd");

            DateTime startTime = DateTime.Parse(nowTime + " 00:00:00");
            //开始时间
            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"], out startTime);
            }

            DateTime endTime = DateTime.Parse(nowTime + " 23:59:59");
            //结束时间
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"], out endTime);
            }

            int page = 1;
            if (!string.IsNullOrEmpty(Request["page"]))
                page = int.Parse(Request["page"].ToString());

            int rows = 10;
            if (!string.IsNullOrEmpty(Request["rows"]))
                rows = int.Parse(Request["rows"].ToString());

            CDBMoney_order moneyOrderDb = new CDBMoney_order();

            // One call fetches the requested page and a second counts all matches with the same
            // user and time filter, so total does not depend on page or rows.
            DataTable dt = moneyOrderDb.loadUserMoneyOrder(searchUserId, startTime, endTime, rows, page);

            int total = moneyOrderDb.loadUserMoneyOrderCount(searchUserId, startTime, endTime);

            List<ProfitView> profits = new List<ProfitView>();

            if (dt != null && dt.Rows.Count > 0)
            {
                // Each row is copied into a ProfitView, and the two money columns go through
                // Convert.ToDecimal so the JSON carries them as numbers.
                foreach (DataRow dr in dt.Rows)
                {
                    ProfitView profit = new ProfitView();
                    profit.id = dr["id"].ToString();
                    profit.userId = dr["user_id"].ToString();
                    profit.orderMoney = Convert.ToDecimal(dr["order_money"]);
                    profit.userMoney = Convert.ToDecimal(dr["user_money"]);
                    profit.moneyFrom = dr["money_from"].ToString();
                    profit.dateTime = dr["date_time"].ToString();
                    profits.Add(profit);
                }
            }

            return Json(new
            {
                rows = profits,
                total = total
            });
        }

        

        /// <summary>
        /// Row shape for LoadUserProfits; its property names become the JSON keys.
        /// </summary>
        public class ProfitView
        {
            public String id
            {
                get;
                set;
            }
            public string userId
            {
                get;
                set;
            }
            public Decimal orderMoney
            {
                get;
                set;
            }
            public Decimal userMoney
            {
                get;
                set;
            }
            public string moneyFrom
            {
                get;
                set;
            }
            public string dateTime
            {
                get;
                set;
            }

        }

        /// <summary>
        /// Result shape for loadPTReport: the PT rows, a one-row footer of sums, and the total
        /// count from PT pagination.
        /// </summary>
        public class PTUserReportPage
        {
            public List<paul.PTApi.PTUserReportData> rows
            {
                get;
                set;
            }
            public List<paul.PTApi.PTUserReportData> footer
            {
                get;
                set;
            }
            public int total
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Result shape for list: the total record count, one page of summaries and a two-row
        /// footer.
        /// </summary>
        public class TDReportPage
        {
            public int total
            {
                get;
                set;
            }
            public List<UserProfitLossSummary> rows
            {
                get;
                set;
            }
            public List<UserProfitLossSummary> footer
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Maps the user_type codes 1, 2 and 3 to display labels; any other value, null included,
        /// gives an empty string.
        /// </summary>
        public string GetUserTypeString(string usertype)
        {
            if (usertype == "1")
                return "总代理";
            else if (usertype == "2")
                return "代理";
            else if (usertype == "3")
                return "会员";
            else
                return "";
        }

        /// <summary>
        /// Asks the PT API for the report of the caller's pt_user_id, or of a direct child's when
        /// searchUserName names one, and writes the JSON page to Response.
        /// </summary>
        public void loadPTReport()
        {
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            DateTime startTime = DateTime.Today;
            DateTime endTime = DateTime.Today.AddDays(1);

            string searchUserName = Request["searchUserName"];

            //开始时间

            if (!string.IsNullOrEmpty(Request["searchPTStartTime"]))
            {
                // Only the date part reaches the PT API, since both ends are sent as yyyy-MM-dd;
                // the default end is tomorrow.
                DateTime.TryParse(Request["searchPTStartTime"], out startTime);
            }
            //结束时间
            if (!string.IsNullOrEmpty(Request["searchPTEndTime"]))
            {
                DateTime.TryParse(Request["searchPTEndTime"], out endTime);
            }

            // The defaults are 20 rows and page 1, and both are sent to the API as strings.
            int pageSize = 20;
            int page = 1;

            if (!string.IsNullOrEmpty(Request["page"]))
                page = int.Parse(Request["page"].ToString());

            if (!string.IsNullOrEmpty(Request["rows"]))
                pageSize = int.Parse(Request["rows"].ToString());

            CDBUser dbUser = new CDBUser();
            DataView uDv = dbUser.GetDataViewBytoken(token);

            if (uDv != null && uDv.Table.Rows.Count > 0)
            {
                // 需要查询的pt账号
                string searchPTId = uDv.Table.Rows[0]["pt_user_id"].ToString();
                // 需要查询的用户id
                string searchUserId = uDv.Table.Rows[0]["user_id"].ToString();

                // A found user whose user_up is not the caller ends the request with an empty
                // body. A name with no matching row leaves searchPTId at the caller's own account.
                if (!string.IsNullOrEmpty(searchUserName))
                {
                    // 查询用户
                    DataView dv = dbUser.GetDataViewByUser_Id(searchUserName);

                    if (dv != null && dv.Table.Rows.Count > 0)
                    {
                        string userUp = dv.Table.Rows[0]["user_up"].ToString();
                        string ptUserId = dv.Table.Rows[0]["pt_user_id"].ToString();
                        if (!userUp.Equals(searchUserId))
                        {
                            return;
                        }
                        searchPTId = ptUserId;
                    }
                }

                // A user with no pt_user_id gets no API call and an empty body, as does an empty
                // result list.
                if (!string.IsNullOrEmpty(searchPTId))
                {
                    paul.PTApi.PTUserReoprtEntry uReport = new paul.PTApi.PTClient().getPTUserReport(SENDPTAPISIGN, "specify",
                        startTime.ToString("yyyy-MM-dd"), endTime.ToString("yyyy-MM-dd"),
                        searchPTId, page + "", pageSize + "");

                    List<paul.PTApi.PTUserReportData> userReportList = uReport.result;

                    if (userReportList != null && userReportList.Count > 0)
                    {
                        paul.PTApi.Pagination pageinfo = uReport.pagination;

                        PTUserReportPage model = new PTUserReportPage();
                        model.rows = userReportList;

                        // The sums cover only the rows of the returned page, not all pages: rows
                        // with BETS 10 and 2.5 give a footer BETS of 12.5. Double.Parse reads each
                        // string in the current culture.
                        double BETS = 0d;
                        double WINS = 0d;
                        double NETLOSS = 0d;
                        foreach (paul.PTApi.PTUserReportData data in userReportList)
                        {
                            BETS += Double.Parse(data.BETS);
                            WINS += Double.Parse(data.WINS);
                            NETLOSS += Double.Parse(data.NETLOSS);
                        }
                        paul.PTApi.PTUserReportData footData = new paul.PTApi.PTUserReportData();
                        footData.BETS = BETS + "";
                        footData.WINS = WINS + "";
                        footData.NETLOSS = NETLOSS + "";
                        // The footer's date column carries a label instead of a date, so the grid
                        // shows it as the totals row.
                        footData.STATSDATE = "合计";
                        List<paul.PTApi.PTUserReportData> footer = new List<paul.PTApi.PTUserReportData>();
                        footer.Add(footData);

                        model.footer = footer;
                        model.total = pageinfo.totalCount;

                        String json = paul.json.JsonHelper.JsonSerializer<PTUserReportPage>(model);

                        Response.Write(json);
                        return;
                    }

                }
            }

           
        }
        //代理报表
        public void loadProxyReport()
        {
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            // Times stay strings. The defaults are today and tomorrow as yyyy-MM-dd, and
            // isShowDetail defaults to 0.
            string startTime = Request["startTime"];
            string endTime = Request["endTime"];
            string isShowDetail = Request["isShowDetail"];

            string userId = Request["userId"];  // 当前选择用户id

            string agCode = ssc.system.CSettting.getSetting("AG_CODE");

            if (string.IsNullOrEmpty(startTime))
            {
                startTime = DateTime.Today.ToString("yyyy-MM-dd");
            }
 
            if (string.IsNullOrEmpty(endTime))
            {
                endTime = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            }

            if (string.IsNullOrEmpty(isShowDetail))
            {
                isShowDetail = "0";
            }

            int page = 1;
            int rows = 10;

            if (!string.IsNullOrEmpty(Request["page"]))
                page = int.Parse(Request["page"].ToString());

            if (!string.IsNullOrEmpty(Request["rows"]))
                rows = int.Parse(Request["rows"].ToString());

            string memberType = "";

            paul.user.userClass reportUser = null;
            
            // With no userId the caller is reported. Otherwise the caller must be that user or
            // have it below them per IsUserUpChildren, and the named user is then loaded by id.
            if (string.IsNullOrEmpty(userId))  // 用户id为空，查询自己下级
            {
                reportUser = new paul.user.userClass(token, true);
            }
            else
            {
                paul.user.userClass current = new paul.user.userClass(token, true);
                if (string.IsNullOrEmpty(current.user_id))
                {
                    return;
                }
                if (current.user_id != userId && !new CDBUser().IsUserUpChildren(userId, current.user_id))
                {
                    Response.Write("<script>alert('找不到用户.');</script>");
                    return;
                }
                reportUser = new paul.user.userClass(userId);
            }

            // isExist covers both an unknown token user and a requested user with no record.
            if (!reportUser.isExist)
            {
                Response.Write("<script>alert('找不到用户.');</script>");
                return;
            }

            // The resolved user_id and its user_type become the AG request's user and member type.
            // They are sent with the AG_CODE setting and the request key, and the reply is written
            // out unchanged.
            userId = reportUser.user_id;
            memberType = reportUser.user_type + "";

            string jsonStr = new paul.ag.agSoapClient().loadProxyReport(paul.AGApi.AGClient.AG_REQUEST_KEY, agCode, userId,
                memberType, startTime, endTime, isShowDetail, page, rows);

            Response.Write(jsonStr);

        }

        /// <summary>
        /// ag下分上分记录查询
        /// </summary>
        public void queryAGFunds()
        {
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            // Only the caller's own records are queried, and transferType passes through
            // unchanged.
            string transferType = Request["transferType"];

            string userId = new paul.user.userClass(token, true).user_id;

            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            
            string agCode = ssc.system.CSettting.getSetting("AG_CODE");

            int page = 1;
            int rows = 10;

            if (!string.IsNullOrEmpty(Request["page"]))
                page = int.Parse(Request["page"].ToString());

            if (!string.IsNullOrEmpty(Request["rows"]))
                rows = int.Parse(Request["rows"].ToString());



            string startTime = Request["startTime"];
            string endTime = Request["endTime"];

            // A day D becomes D 00:00:00 for the start and D 23:59:59 for the end; absent values
            // go to the client as they are.
            if (!string.IsNullOrEmpty(startTime))
            {
                startTime = startTime + " 00:00:00";
            }

            if (!string.IsNullOrEmpty(endTime))
            {
                endTime = endTime + " 23:59:59";
            }

            string rs = new paul.ag.agSoapClient().loadAGFundsRecords(paul.AGApi.AGClient.AG_REQUEST_KEY, userId, "", agCode, 
                transferType, startTime, endTime, page, rows);

            Response.Write(rs);

        }

        /// <summary>
        /// Index returns this for action ptReport.
        /// </summary>
        public ActionResult ptReport()
        {
            return View("ptReport");
        }
    }
}
