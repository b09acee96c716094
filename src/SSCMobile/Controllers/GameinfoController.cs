/*
 * Serves a mobile site's bet-history pages and the data calls behind them. Index dispatches on the
 * "action" request value either to a view or to Detail and LoadUserLotteryBet. GameList,
 * loadLotteryTypes, breakEven, loadUserLotteryBet and queryAGBet return data, GameList through
 * Json() and the others by writing serialized text straight to the Response. The two
 * GetUserOrderSummary overloads build one parameterized filter, count the matches, fetch a page
 * with ROW_NUMBER, and append a page-subtotal row and a grand-total row. Records of another user
 * are shown only when that user's user_up equals the logged-in user's id.
 */
using ClsDatabase;
using paul;
using paul.services;
using paul.user;
using SSCMobile.Models;
using ssc.system;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using BraveNo.Entity;
using Utity.Common;
using Utity.Models;

namespace SSCMobile.Controllers
{
    /// <summary>
    /// 游戏记录接口
    /// </summary>
    public class GameinfoController : CaiController
    {
        /// <summary>
        /// Static logger keyed to this controller's type; in this class only Index's catch block
        /// writes to it.
        /// </summary>
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //
        // GET: /Gameinfo/

        /// <summary>
        /// 游戏记录主页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // Without a session token the response gets a script that sends the top-level window
            // to the site root, and is ended; returning null adds nothing more.
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                Response.End();
                return null;
            }

            try
            {
                // An absent or unknown action falls out of the switch to the default Index view at
                // the end of the method.
                string switchAction = Request["action"];
                switch (switchAction)
                {
                    case "gamelist":
                        return View("gamelist");
                    case "detail":
                        // Detail reads its own request values (nid, dateTime), so they must be on
                        // the same Index request.
                        return Detail();
                    case "breakEven":
                        return View("BreakEven");
                    case "loadUserLotteryBet":
                        // LoadUserLotteryBet likewise reads searchUserId, searchStartTime and
                        // searchEndTime from this request.
                        return LoadUserLotteryBet();
                    case "agRecord":
                        return View("agRecord");
                    case "ptRecord":
                        return View("ptRecord");
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // An exception thrown by any branch, including Detail and LoadUserLotteryBet, ends
                // here with the Error view and a generic message.
                log.Error(e);
                ViewData["message"] = "内部错误!";
                return View("Error");
            }

            return View();
        }
        /// <summary>
        /// 查询个人彩票注单记录
        /// </summary>
        public ActionResult LoadUserLotteryBet()
        {   
            // Only prepares the userLotteryBet view by copying the three search filters into
            // ViewData when the caller may see them; no bet rows are read here. Every path returns
            // the same view, and a refused or failed check writes an alert script first and leaves
            // the filters out.
            String token = CSession.GetToken(this);
            if (String.IsNullOrEmpty(token))
            {   
               Response.Write("<script>alert('请重新登录!');</script>");
               return View("userLotteryBet");
            }
            // The logged-in user's id comes from the token, not from the request.
            serverUser user_token = new serverUser(token);
            String login_user = user_token.GetUser().user_id;
            String user_id = Request["searchUserId"];

            // Asking for your own records needs no database lookup.
            if (login_user == user_id)
            {
                ViewData["searchUserId"] = Request["searchUserId"];
                ViewData["searchStartTime"] = Request["searchStartTime"];
                ViewData["searchEndTime"] = Request["searchEndTime"];
                return View("userLotteryBet");
            }

            CDBUser db_user = new CDBUser();
            // For another id, the first row returned supplies user_up for the parent check below;
            // a null or empty result is handled as a user that does not exist.
            DataView dv = db_user.GetDataViewByUser_Id(user_id);
            String user_up = "";
            if (dv != null && dv.Table.Rows.Count > 0)
            {

                user_up = dv.Table.Rows[0]["user_up"].ToString();
                //是登录用户的直属下级才能查询
                if (!login_user.Equals(user_up))
                {
                    Response.Write("<script>alert('不是自己的下级,不能查看!');</script>");
                    return View("userLotteryBet");
                }
                ViewData["searchUserId"] = Request["searchUserId"];
                ViewData["searchStartTime"] = Request["searchStartTime"];
                ViewData["searchEndTime"] = Request["searchEndTime"];
            }
            else
            {
                Response.Write("<script>alert('用户不存在!');</script>");

                return View("userLotteryBet");
            }
            return View("userLotteryBet");

        }


        /// <summary>
        /// Pages the bets of the user behind the token from the current bet table. eUsername only
        /// feeds UserHierarchy; the filter uses the logged-in user's own id and server zone. The
        /// returned UserOrderSummarys list holds the page rows, then a "本页小计" subtotal row, then a
        /// "总计" grand-total row, so it has at most pageSize + 2 entries.
        /// </summary>
        public RecordPager GetUserOrderSummary(string token, string eUsername, int pageSize, int pageIndex, string searchKeyword, DateTime startDate, DateTime endDate, string status)
        {
            // Caps pageSize at 20 and raises pageIndex to at least 1 before any paging arithmetic.
            if (pageSize > 20)
            {
                pageSize = 20;
            }

            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            // rowIndex is the 1-based first row of the page: pageSize 10 and pageIndex 3 give 21,
            // and index below gives 30, so rows 21 to 30 are returned.
            int rowIndex = pageSize * (pageIndex - 1) + 1;
            RecordPager pager = new RecordPager();
            pager.TotalRecords = 0;
            pager.PageSize = pageSize;
            pager.PageIndex = pageIndex;
            // Wraps the name in ampersands, e.g. "u1" becomes "&u1&".
            pager.UserHierarchy = "&" + eUsername + "&";
            serverLottery userOption = new serverLottery();
            bool isUserExist;
            // When the token resolves to no user, the early return fills UserProfitLossSummarys
            // with an empty list rather than the UserOrderSummarys list the normal path sets, and
            // TotalRecords stays 0.
            userOption.Login(token, out isUserExist);
            if (!isUserExist)
            {
                pager.UserProfitLossSummarys = new List<UserProfitLossSummary>();
                return pager;
            }

           

            manageDB betDb = new manageDB();
            // The connection follows the user's server_zone. The same WHERE text and the
            // parameters added once to betDb.comm serve the count, page and total queries, so all
            // three use the same filter.
            betDb.connString = paul.SLApi.CUser_lottery_pan.GetConnectionString(userOption.GetUser().server_zone);
            betDb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value =userOption.GetUser().user_id;
            betDb.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startDate;
            betDb.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            string searchSql = "[user_id]=@user_id AND date_time BETWEEN @startDate AND @endDate";
            // A blank or whitespace status adds no status filter, and a searchKeyword of "0" means
            // every lottery type.
            if (!string.IsNullOrWhiteSpace(status))
            {
                searchSql += " AND [status]=@status";
                betDb.comm.Parameters.Add("@status", SqlDbType.NVarChar).Value = status;
            }
            if (searchKeyword != "0")
            {
                searchSql += " AND lottery_type=@lottery_type";
                betDb.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = searchKeyword;
            }
            string countSql = "SELECT COUNT(id) AS cnt FROM " + CTableName.GetlotteryBetTableName() + " WHERE " + searchSql;
            // TotalRecords counts every matching row, not just the rows of this page.
            pager.TotalRecords = Convert.ToInt32(betDb.GetScalar(countSql));
            List<UserOrderSummary> userProfitLossSummarys = new List<UserOrderSummary>();
            int index = rowIndex + pageSize - 1;
            // ROW_NUMBER ordered by date_time descending numbers the newest bet 1; the outer query
            // keeps rowId from rowIndex through index.
            var sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [date_time] DESC) AS rowId, * FROM " + CTableName.GetlotteryBetTableName() + " WHERE " + searchSql + "\r\n                          ) AS c WHERE rowId BETWEEN " + rowIndex + " AND " + index;
            DataTable dt = betDb.getDataTable(sql);
            int i = 0;
            decimal totalReward = 0;
            decimal totalBetMoney = 0;
            decimal totalProfitLoss = 0;
            foreach (DataRow row in dt.Rows)
            {
                UserOrderSummary userProfitLossSummary = new UserOrderSummary();
                // lottery_type must hold an integer, or int.Parse throws a FormatException.
                int lotteryId = int.Parse(row["lottery_type"].ToString());
                userProfitLossSummary.LotteryName = CMobileUtil.GetLotteryName( lotteryId);
                userProfitLossSummary.RuleName = row["bet_content"].ToString();
                // Uid and SortOrder are the row's 1-based position on this page, not its order id.
                i++;
                userProfitLossSummary.Uid = i.ToString();
                userProfitLossSummary.SortOrder = i;
                userProfitLossSummary.OrderId = row["order_id"].ToString();
                userProfitLossSummary.LotteryId = lotteryId;
                userProfitLossSummary.NickName = row["user_id"].ToString();
                userProfitLossSummary.BetMoney = Utity.Common.CUtil.string2decimal(row["bet_money"].ToString());
                userProfitLossSummary.BetProfitLoss = Utity.Common.CUtil.string2decimal(row["account"].ToString());
                userProfitLossSummary.reward = Utity.Common.CUtil.string2decimal(row["reward"].ToString());

                // bet_record is pipe-delimited. Its sixth field (index 5), with spaces removed and
                // hyphens turned into semicolons, becomes BetContent, so "1 2-3" gives "12;3".
                // Rows with fewer than six fields leave BetContent unset.
                string[] betRecord = row["bet_record"].ToString().Split('|');

                if (betRecord.Length > 5)
                {
                    userProfitLossSummary.BetContent = betRecord[5].Replace(" ", "").Replace("-", ";");
                }

                userProfitLossSummary.IssueNumber = row["expect_number"].ToString();
                userProfitLossSummary.open_number = row["open_number"].ToString();
                userProfitLossSummary.OrderDate = DateTime.Parse(row["date_time"].ToString());
                userProfitLossSummary.OrderDateStr = DateTime.Parse(row["date_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                // A trimmed status of "是" means closed: an empty open_number then gives "已撤单",
                // otherwise "已结算". Any other status gives "未结算".
                if (row["status"].ToString().Trim() == "是")
                {
                    userProfitLossSummary.OrderStatus = string.IsNullOrEmpty(row["open_number"].ToString()) ? "已撤单" : "已结算";
                }
                else
                {
                    userProfitLossSummary.OrderStatus = "未结算";
                }
                // These running sums cover only the rows on this page and feed the subtotal row.
                totalReward = totalReward + userProfitLossSummary.reward;
                totalBetMoney = totalBetMoney + userProfitLossSummary.BetMoney;
                totalProfitLoss = totalProfitLoss + userProfitLossSummary.BetProfitLoss;
                userProfitLossSummarys.Add(userProfitLossSummary);
            }
            betDb.closeDB();
            // The subtotal row sets only its label and the three sums; every other field keeps its
            // default.
            UserOrderSummary summaryrow = new UserOrderSummary();
            summaryrow.LotteryName = "本页小计";
            summaryrow.reward = totalReward;
            summaryrow.BetMoney = totalBetMoney;
            summaryrow.BetProfitLoss = totalProfitLoss;
            userProfitLossSummarys.Add(summaryrow);

            // Sums over every matching row, not only the page. These SUMs are not wrapped in
            // ISNULL, so with no matches each column comes back NULL and its ToString text is
            // empty when it reaches string2decimal.
            var statSql = "SELECT SUM(bet_money) AS bet_money,SUM(account) AS account,SUM(reward) AS reward FROM " + CTableName.GetlotteryBetTableName() + " WHERE " + searchSql;
            DataTable statDt = betDb.getDataTable(statSql);
            UserOrderSummary statrow = new UserOrderSummary();
            statrow.LotteryName = "总计";
            statrow.reward = Utity.Common.CUtil.string2decimal(statDt.Rows[0]["reward"].ToString());
            statrow.BetMoney = Utity.Common.CUtil.string2decimal(statDt.Rows[0]["bet_money"].ToString());
            statrow.BetProfitLoss = Utity.Common.CUtil.string2decimal(statDt.Rows[0]["account"].ToString());
            userProfitLossSummarys.Add(statrow);
            pager.UserOrderSummarys = userProfitLossSummarys;
            return pager;
        }

        /// <summary>
        /// Same paging and totals as the overload above, but the caller passes an already-loaded
        /// userClass and the table to read. The token must still resolve through Login, while the
        /// filter and connection use user.user_id and user.server_zone. RuleName here is built from
        /// bet_record_bz, and the grand totals fall back to 0 when nothing matches.
        /// </summary>
        public RecordPager GetUserOrderSummary(string token, userClass user, int pageSize, int pageIndex, string searchKeyword, DateTime startDate, DateTime endDate, string status,string tableName)
        {
            if (pageSize > 20)
            {
                pageSize = 20;
            }

            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            int rowIndex = pageSize * (pageIndex - 1) + 1;
            RecordPager pager = new RecordPager();
            pager.TotalRecords = 0;
            pager.PageSize = pageSize;
            pager.PageIndex = pageIndex;
            // Here the hierarchy marker uses the passed user's id, e.g. "&u1&".
            pager.UserHierarchy = "&" + user.user_id + "&";
            serverLottery userOption = new serverLottery();
            bool isUserExist;
            userOption.Login(token, out isUserExist);
            if (!isUserExist)
            {
                pager.UserProfitLossSummarys = new List<UserProfitLossSummary>();
                return pager;
            }

           
            manageDB betDb = new manageDB();
            // The connection is chosen by the passed user's server_zone, not by the zone of the
            // user who logged in with the token.
            betDb.connString = paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone);
            betDb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user.user_id;
            betDb.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startDate;
            betDb.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            string searchSql = "user_id=@user_id and date_time between @startDate and @endDate";
            if (!string.IsNullOrWhiteSpace(status))
            {
                searchSql += " and status=@status";
                betDb.comm.Parameters.Add("@status", SqlDbType.NVarChar).Value = status;
            }
            if (searchKeyword != "0")
            {
                searchSql += " and lottery_type=@lottery_type";
                betDb.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = searchKeyword;
            }
            // tableName goes into the SQL text as given. GameList passes either the current bet
            // table or a monthly "lottery_bet_yyyyMM" name.
            string countSql = "SELECT COUNT(id) AS cnt FROM " + tableName + " WHERE " + searchSql;
            pager.TotalRecords = Convert.ToInt32(betDb.GetScalar(countSql));
            List<UserOrderSummary> userProfitLossSummarys = new List<UserOrderSummary>();
            int index = rowIndex + pageSize - 1;
            // Same newest-first ROW_NUMBER window as above, run against the given table.
            var sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [date_time] DESC) AS rowId, * FROM " + tableName + " WHERE " + searchSql + "\r\n                          ) AS c WHERE rowId BETWEEN " + rowIndex + " AND " + index;
            DataTable dt = betDb.getDataTable(sql);
            int i = 0;
            decimal totalReward = 0;
            decimal totalBetMoney = 0;
            decimal totalProfitLoss = 0;
            foreach (DataRow row in dt.Rows)
            {
                UserOrderSummary userProfitLossSummary = new UserOrderSummary();
                int lotteryId = int.Parse(row["lottery_type"].ToString());
                userProfitLossSummary.LotteryName = CMobileUtil.GetLotteryName(lotteryId);
                // RuleName comes from the first comma-separated part of bet_record_bz. With
                // bet_content "X" and bet_record_bz "Y,Z" the part is "Y", which differs from "X",
                // so RuleName is "X - Y". If the part equals bet_content, RuleName is just "X".
                string[] betRecordBzParts = Convert.ToString(row["bet_record_bz"]).Split(',');
                string betContent = Convert.ToString(row["bet_content"]);
                if (betRecordBzParts.Length > 0)
                {
                    // A part containing "撤单" is cut at ')' and the text after the first ')' is
                    // kept, e.g. "(撤单)abc" gives "abc". Such a part needs at least one ')' or
                    // index 1 throws.
                    if (betRecordBzParts[0].IndexOf("撤单") >= 0)
                        userProfitLossSummary.RuleName = betRecordBzParts[0].Split(')')[1];
                    else
                    {
                        if (!betRecordBzParts[0].Equals(betContent))
                        {
                            userProfitLossSummary.RuleName = string.Format("{0} - {1}", betContent, betRecordBzParts[0]);
                        }
                        else
                        {
                            userProfitLossSummary.RuleName = betContent;
                        }
                    }

                }
                else
                {
                    userProfitLossSummary.RuleName = betContent;
                }
                i++;
                userProfitLossSummary.Uid = i.ToString();
                userProfitLossSummary.SortOrder = i;
                userProfitLossSummary.OrderId = row["order_id"].ToString();
                userProfitLossSummary.LotteryId = lotteryId;
                userProfitLossSummary.NickName = row["user_id"].ToString();
                userProfitLossSummary.BetMoney = Utity.Common.CUtil.string2decimal(row["bet_money"].ToString());
                userProfitLossSummary.BetProfitLoss = Utity.Common.CUtil.string2decimal(row["account"].ToString());
                userProfitLossSummary.reward = Utity.Common.CUtil.string2decimal(row["reward"].ToString());

                // Same sixth-field normalization of bet_record as in the overload above.
                string[] betRecord = row["bet_record"].ToString().Split('|');
                if (betRecord.Length > 5)
                {
                    userProfitLossSummary.BetContent = betRecord[5].Replace(" ", "").Replace("-", ";");
                }

                userProfitLossSummary.IssueNumber = row["expect_number"].ToString();
                userProfitLossSummary.open_number = row["open_number"].ToString();
                userProfitLossSummary.OrderDate = DateTime.Parse(row["date_time"].ToString());
                userProfitLossSummary.OrderDateStr = DateTime.Parse(row["date_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                // Same status mapping: "是" with an empty open_number gives "已撤单", "是" with a
                // number gives "已结算", and any other status gives "未结算".
                if (row["status"].ToString().Trim() == "是")
                {
                    userProfitLossSummary.OrderStatus = string.IsNullOrEmpty(row["open_number"].ToString()) ? "已撤单" : "已结算";
                }
                else
                {
                    userProfitLossSummary.OrderStatus = "未结算";
                }
                totalReward = totalReward + userProfitLossSummary.reward;
                totalBetMoney = totalBetMoney + userProfitLossSummary.BetMoney;
                totalProfitLoss = totalProfitLoss + userProfitLossSummary.BetProfitLoss;
                userProfitLossSummarys.Add(userProfitLossSummary);
            }
            // The page subtotal row carries only its label and the three page sums.
            UserOrderSummary summaryrow = new UserOrderSummary();
            summaryrow.LotteryName = "本页小计";
            summaryrow.reward = totalReward;
            summaryrow.BetMoney = totalBetMoney;
            summaryrow.BetProfitLoss = totalProfitLoss;
            userProfitLossSummarys.Add(summaryrow);

            // ISNULL turns the sums of an empty match set into 0, so the grand-total row shows
            // zeros instead of parsing empty text.
            var statSql = "SELECT ISNULL(SUM(bet_money),0) AS bet_money,ISNULL(SUM(account),0) AS account,ISNULL(SUM(reward),0) AS reward FROM " + tableName + " WHERE " + searchSql;
            DataTable statDt = betDb.getDataTable(statSql);
            UserOrderSummary statrow = new UserOrderSummary();
            statrow.LotteryName = "总计";
            statrow.reward = Utity.Common.CUtil.string2decimal(statDt.Rows[0]["reward"].ToString());
            statrow.BetMoney = Utity.Common.CUtil.string2decimal(statDt.Rows[0]["bet_money"].ToString());
            statrow.BetProfitLoss = Utity.Common.CUtil.string2decimal(statDt.Rows[0]["account"].ToString());
            userProfitLossSummarys.Add(statrow);
            pager.UserOrderSummarys = userProfitLossSummarys;
            return pager;
        }


        /// <summary>
        /// Returns grid JSON with page, total (pages), rows and records. A missing token, an
        /// unknown user, or an end date too far back all yield page 1 with no rows. The filters
        /// come from the request and go to the table-aware GetUserOrderSummary overload.
        /// </summary>
        public ActionResult GameList()
        {
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                var retlist = new { page = 1, total = 0, rows = new List<UserOrderSummary>(), records = 0 };
                return Json(retlist, JsonRequestBehavior.AllowGet);
            }
            userClass user = new userClass(token, true);
            if (user.isExist == false)
            {
                var retlist = new { page = 1, total = 0, rows = new List<UserOrderSummary>(), records = 0 };
                return Json(retlist, JsonRequestBehavior.AllowGet);
            }
            string user_id = user.user_id;

            // page and rows default to 1 and 10. A failed int.TryParse still sets its out value to
            // 0, so a non-numeric page becomes 0, which GetUserOrderSummary raises to 1, while a
            // non-numeric rows becomes 0.
            int page = 1;
            int row = 10;
            if (!string.IsNullOrEmpty(Request["page"]))
            {
                int.TryParse(Request["page"].ToString(), out page);
            }

            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                int.TryParse(Request["rows"].ToString(), out row);
            }

            // A lotteryId that is absent or does not parse stays 0, and its string "0" tells
            // GetUserOrderSummary to skip the lottery filter.
            int lotteryId = 0;
            if (!string.IsNullOrEmpty(Request["lotteryId"]))
            {
                int.TryParse(Request["lotteryId"], out lotteryId);
            }

            string status = Request["status"];

            // The start date gets 00:00:00 and the end date 23:59:59 appended. With neither given,
            // both stay at today 00:00:00. A value that does not parse becomes DateTime.MinValue.
            DateTime startTime = DateTime.Today;
            DateTime endTime = DateTime.Today;
            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"] + " 00:00:00", out startTime);
            }
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"] + " 23:59:59", out endTime);
            }

            // An end time more than 93 days before now returns an empty result; an unparsable end
            // date, now DateTime.MinValue, is refused here too.
            TimeSpan searchingDayRange = DateTime.Now.Subtract(endTime);
            if (searchingDayRange.TotalDays > 93)
            {
                var retlist1 = new { page = 1, total = 0, rows = new List<UserOrderSummary>(), records = 0 };
                return Json(retlist1, JsonRequestBehavior.AllowGet);
            }
            int days = 0;
            if (!string.IsNullOrEmpty(Request["days"]))
            {
                int.TryParse(Request["days"].ToString(), out days);
            }
            string tableName = CTableName.GetlotteryBetTableName();
            // A days value below -30 switches to the monthly table named from endTime's year and
            // month in yyyyMM form. Only that one month's table is read, even when the start date
            // lies in an earlier month.
            if (days < -30)
            {
                tableName = string.Format("lottery_bet_{0}", endTime.ToString("yyyyMM"));
            }
            RecordPager recordPager = GetUserOrderSummary(token, user, row, page, lotteryId.ToString(), startTime, endTime, status, tableName);
            var ret = new { page = page, total = recordPager.TotalPages, rows = recordPager.UserOrderSummarys, records = recordPager.TotalRecords };
            return Json(ret, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Renders one bet of the logged-in user, found by order id (nid) in the monthly table for
        /// the month of the dateTime request value. It returns null when nid is missing or the
        /// token resolves to no user. A dateTime that cannot be converted throws.
        /// </summary>
        public ActionResult Detail()
        {
            string token = CSession.GetToken(this);
            string order_id = Request["nid"];
            if (string.IsNullOrEmpty(order_id))
            {
                return null;
            }
            serverLottery userOption = new serverLottery();
            bool isUserExist;
            userOption.Login(token, out isUserExist);
            if (!isUserExist)
            {
                return null;
            }
            string user_id = userOption.GetUser().user_id;
            string server_zone=userOption.GetUser().server_zone;
            manageDB betDb = new manageDB();
            betDb.connString =paul.SLApi.CUser_lottery_pan.GetConnectionString(server_zone);
            betDb.comm.Parameters.Add("@order_id", SqlDbType.VarChar).Value = order_id;
            betDb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user_id;
            DateTime bet_time = Convert.ToDateTime(Request["dateTime"]);
            string tableName = string.Format("lottery_bet_{0}", bet_time.ToString("yyyyMM"));
            // The user_id condition limits the lookup to the caller's own bets; TOP 1 takes at
            // most one row.
            var sql = "SELECT TOP 1 * FROM " + tableName + " WHERE [user_id]=@user_id AND order_id=@order_id";

            DataTable dt = betDb.getDataTable(sql);
            // If no row matches, the view receives this empty UserOrderSummary.
            UserOrderSummary userProfitLossSummary = new UserOrderSummary();
            foreach (DataRow row in dt.Rows)
            {
                // bet_id is read as bet_type and decides below whether any rate is derived.
                int bet_type = Utity.Common.CUtil.string2int(row["bet_id"].ToString());
                int lotteryId = int.Parse(row["lottery_type"].ToString());
                userProfitLossSummary.LotteryName = CMobileUtil.GetLotteryName(lotteryId);
                userProfitLossSummary.RuleName = row["bet_content"].ToString();
                userProfitLossSummary.OrderId = order_id;
                userProfitLossSummary.LotteryId = lotteryId;
                userProfitLossSummary.NickName = user_id;
                userProfitLossSummary.BetMoney = Utity.Common.CUtil.string2decimal(row["bet_money"].ToString());
                userProfitLossSummary.BetProfitLoss = Utity.Common.CUtil.string2decimal(row["account"].ToString());
                userProfitLossSummary.reward = Utity.Common.CUtil.string2decimal(row["reward"].ToString());
                char[] MyChar = { '|' };
                string[] betRecord = row["bet_record"].ToString().Split(MyChar.ToArray());

                if (betRecord.Length > 5)
                {
                    // For CDBLottery_info.LHC_LOTTERY_TYPE and for lottery id 14 the sixth field
                    // is kept as stored; other lotteries get the space and hyphen normalization
                    // used in the list queries.
                    if (userProfitLossSummary.LotteryId == CDBLottery_info.LHC_LOTTERY_TYPE || userProfitLossSummary.LotteryId == 14)
                    {
                        userProfitLossSummary.BetContent = betRecord[5];
                    }
                    else
                    {
                        userProfitLossSummary.BetContent = betRecord[5].Replace(" ", "").Replace("-", ";");
                    }
                  

                    // betRecord[1] picks the rate layout, and betRecord[2] holds the rates before
                    // its first '-'.
                    if (betRecord[1] == "3003")
                    { //表中两个return 参数,还有，赔率 ,赔率 在详细中特殊显示;
                        //数据库中  return1,return2-rate1,rate2
                        string rate_str = betRecord[2].Split('-')[0];
                        // Each rate is shown with its half. Field "8,4-…" gives "中三:8.00/4.00
                        // 中二:4.00/2.00". A rate part without a comma throws at index 1.
                        decimal rate1 = Utity.Common.CUtil.string2decimal(rate_str.Split(',')[0]);
                        decimal rate2 = Utity.Common.CUtil.string2decimal(rate_str.Split(',')[1]);
                        decimal rate1_a = rate1 / 2;
                        decimal rate2_a = rate2 / 2;
                        userProfitLossSummary.rate = "中三:" + rate1.ToString("#0.00") + "/" + rate1_a.ToString("#0.00") + "  中二:" + rate2.ToString("#0.00") + "/" + rate2_a.ToString("#0.00");
                    }
                    else if (betRecord[1] == "3005")
                    {
                        // Parsed like the case above but labeled 中二 and 中特, e.g. "6,2-…" gives
                        // "中二:6.00/3.00  中特:2.00/1.00".
                        string rate_str = betRecord[2].Split('-')[0];
                        decimal rate1 = Utity.Common.CUtil.string2decimal(rate_str.Split(',')[0]);
                        decimal rate2 = Utity.Common.CUtil.string2decimal(rate_str.Split(',')[1]);
                        decimal rate1_a = rate1 / 2;
                        decimal rate2_a = rate2 / 2;
                        userProfitLossSummary.rate = "中二:" + rate1.ToString("#0.00") + "/" + rate1_a.ToString("#0.00") + "  中特:" + rate2.ToString("#0.00") + "/" + rate2_a.ToString("#0.00");
                    }
                    else if (bet_type == 80 || bet_type == 81)
                    { //梭哈和百搭 不出赔率
                        // The text before the first '-' is shown unchanged, with no halving or
                        // formatting.
                        userProfitLossSummary.rate = betRecord[2].Split('-')[0];
                    }
                    else
                    {
                        //账单详细中的统计赔率 也需与投注选号面板界面一致！
                        decimal rate1 = Utity.Common.CUtil.string2decimal(betRecord[2].Split('-')[0]);
                        // A single rate is shown with its half, so "1.98-…" becomes "1.98/0.99".
                        decimal rate2 = rate1 / 2;
                        userProfitLossSummary.rate = rate1.ToString("#0.00") + "/" + rate2.ToString("#0.00");
                    }
                }

                userProfitLossSummary.IssueNumber = row["expect_number"].ToString();
                userProfitLossSummary.open_number = row["open_number"].ToString();
                userProfitLossSummary.OrderDate = DateTime.Parse(row["date_time"].ToString());
                // Same closed, canceled and unsettled mapping as the list queries; only OrderDate
                // is set here, not OrderDateStr.
                if (row["status"].ToString().Trim() == "是")
                {
                    userProfitLossSummary.OrderStatus = string.IsNullOrEmpty(row["open_number"].ToString()) ? "已撤单" : "已结算";
                }
                else
                {
                    userProfitLossSummary.OrderStatus = "未结算";
                }
            }
            return View("detail", userProfitLossSummary);
        }
        /// <summary>
        /// Writes a JSON list of lottery choices: first a prompt with an empty key, then one entry
        /// per name in settingClass.lotteryNamerray. Key "1" maps to array element 0, key "2" to
        /// element 1, and so on. Nothing is written when the token is missing.
        /// </summary>
        public void loadLotteryTypes()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            settingClass sc = new settingClass();
            List<KeyValue> retlst = new List<KeyValue>();
            KeyValue def = new KeyValue();
            def.key = "";
            def.value = "请选择彩种";
            retlst.Add(def);
            for (int i = 1, j = sc.lotteryNamerray.Length; i <= j; i++)
            {
                KeyValue kv = new KeyValue();
                string id = i + "";
                string name = sc.lotteryNamerray[i - 1];
                kv.key = id;
                kv.value = name;
                retlst.Add(kv);
            }

            this.Response.Write(paul.json.JsonHelper.JsonSerializer(retlst));

        }

        /// <summary>
        /// Writes the break-even report JSON from CDBReport.loadUserReoports for the logged-in
        /// user, or for searchUserName when that user's user_up is the logged-in id. Any other
        /// named user gets an empty ReportPage with total 0. A missing token or a user that does
        /// not exist writes nothing.
        /// </summary>
        public void breakEven()
        {
            String token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            serverUser userOption;

            String searchUserName = Request["searchUserName"];
            String user_id = "";
            if (!string.IsNullOrEmpty(searchUserName))
            { //查询下级账户.
                userOption = new serverUser(searchUserName, false);
                String user_up = userOption.GetUser().user_up;
                String login_user_id = new userClass(token, true).user_id;
                if (!login_user_id.Equals(user_up))
                {  //必须是登录用户的直属下级
                    List<Utity.Models.ReportView> rows = new List<Utity.Models.ReportView>();
                    List<Utity.Models.ReportView> footer = new List<Utity.Models.ReportView>();
                    Utity.Models.ReportPage retpage = new Utity.Models.ReportPage
                    {
                        rows = rows,
                        footer = footer,
                        total = 0
                    };
                    String str = paul.json.JsonHelper.JsonSerializer(retpage);
                    this.Response.Write(str);
                    return;
                }
            }
            else
            {
                // With no searchUserName the report is for the logged-in user.
                userOption = new serverUser(token);
            }

            if (!userOption.isExist)
            {
                return;
            }
            user_id = userOption.GetUser().user_id;

            //封装参数
            int pageSize = 10;
            int pageNumber = 1;
            if (!string.IsNullOrEmpty(Request["page"]))
            {
                // page and rows go through int.Parse here, so non-numeric values throw instead of
                // falling back to the defaults.
                pageNumber = int.Parse(Request["page"].ToString());
            }

            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                pageSize = int.Parse(Request["rows"].ToString());
            }


            // The default range runs from today 00:00:00 to tomorrow 00:00:00. A given end date
            // instead ends at 23:59:59 of that day, and unparsable dates become DateTime.MinValue.
            String startTime = (DateTime.Today.ToString("yyyy-MM-dd"));
            String endTime = (DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            DateTime dateTime_StartTime = DateTime.Parse(startTime + " 00:00:00");
            DateTime dateTime_EndTime = DateTime.Parse(endTime + " 00:00:00");
            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"] + " 00:00:00", out dateTime_StartTime);
            }
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"] + " 23:59:59", out dateTime_EndTime);
            }
            CDBReport db_report = new CDBReport();
            var reports = db_report.loadUserReoports(user_id, searchUserName, dateTime_StartTime, dateTime_EndTime, pageSize, pageNumber);
            String rets = paul.json.JsonHelper.JsonSerializer(reports);
            this.Response.Write(rets);

        }
        /// <summary>
        /// 查询个人彩票注单记录
        /// </summary>
        [HttpPost]
        public void loadUserLotteryBet()
        {
            // Writes one JSON page of the lottery bets for searchUserId, with rows, a single-row
            // footer subtotal and the total count. Nothing is written for a missing token, a
            // missing searchUserId, an unknown user, or a user who is not a direct subordinate.
            String token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return;
            }        

            //封装参数
            String searchUserId = Request["searchUserId"];
            if (string.IsNullOrEmpty(searchUserId)) return;
            serverUser userOption = new serverUser(token);
            String login_user = userOption.GetUser().user_id;

            String server_zone = "";
            String lottery_pan = "";
            // For another user, server_zone and lottery_pan come from that user's own row, so the
            // query reaches that user's database.
            if (login_user != searchUserId)
            {
                CDBUser db_user = new CDBUser();
                DataView dv = db_user.GetDataViewByUser_Id(searchUserId);
                String user_up = "";
                if (dv != null && dv.Table.Rows.Count > 0)
                {

                    user_up = dv.Table.Rows[0]["user_up"].ToString();
                    //只能看自己的直属下级的彩单
                    if (!login_user.Equals(user_up))
                    {
                        return;
                    }
                    server_zone = dv.Table.Rows[0]["server_zone"].ToString();
                    lottery_pan = dv.Table.Rows[0]["lottery_pan"].ToString();
                }
                else
                {
                    return;
                }
            }
            else
            {
                // For the caller's own bets, zone and pan come from the session user.
                server_zone = userOption.GetUser().server_zone;
                lottery_pan = userOption.GetUser().lottery_pan;
            }

            String connString = paul.SLApi.CUser_lottery_pan.GetConnectionString(server_zone);
            int pageSize = 10;
            int pageNumber = 1;
            if (!string.IsNullOrEmpty(Request["page"]))
            {
                // As in breakEven, non-numeric page or rows values make int.Parse throw.
                pageNumber = int.Parse(Request["page"].ToString());
            }

            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                pageSize = int.Parse(Request["rows"].ToString());
            }

            String startTime = (DateTime.Today.ToString("yyyy-MM-dd"));
            String endTime = (DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            // Same date defaults as breakEven: today 00:00:00 to tomorrow 00:00:00, or the given
            // dates with 00:00:00 and 23:59:59 appended.
            DateTime dateTime_StartTime = DateTime.Parse(startTime + " 00:00:00");
            DateTime dateTime_EndTime = DateTime.Parse(endTime + " 00:00:00");
            if (!string.IsNullOrEmpty(Request["searchStartTime"]))
            {
                DateTime.TryParse(Request["searchStartTime"] + " 00:00:00", out dateTime_StartTime);
            }
            if (!string.IsNullOrEmpty(Request["searchEndTime"]))
            {
                DateTime.TryParse(Request["searchEndTime"] + " 23:59:59", out dateTime_EndTime);
            }


            CDBlottery_bet betdb = new CDBlottery_bet(connString);
            // The page rows and the total count come from two separate calls with the same user,
            // pan and date filter.
            DataTable retdt = betdb.loadUserLetteryBet(searchUserId, lottery_pan, dateTime_StartTime, dateTime_EndTime, pageSize, pageNumber);

            int retCount = betdb.loadUserLetteryBetCount(searchUserId, lottery_pan, dateTime_StartTime, dateTime_EndTime);
            List<LotteryBetView> list = new List<LotteryBetView>();
            List<LotteryBetView> footer = new List<LotteryBetView>();

            settingClass lottery_setting = new settingClass();
            double totalRetWinMoney = 0;
            double totalRetAccount = 0;
            double totalbetMoney = 0;
            if (retdt != null && retdt.Rows.Count > 0)
            {
                foreach (DataRow row in retdt.Rows)
                {
                    LotteryBetView bet = new LotteryBetView();
                    // An empty reward or account becomes "0" so double.Parse succeeds; bet_money
                    // has no such fallback and must hold a number.
                    String reward = (String.IsNullOrEmpty(row["reward"].ToString()) ? "0" : row["reward"].ToString());
                    String account = (String.IsNullOrEmpty(row["account"].ToString()) ? "0" : row["account"].ToString());
                    int lottery_type = int.Parse(row["lottery_type"].ToString());
                    bet.id = row["id"].ToString();
                    bet.orderNo = row["order_id"].ToString();
                    // lottery_type 1 maps to lotteryNamerray[0], the same 1-based numbering
                    // loadLotteryTypes uses for its keys.
                    bet.lotteryTypeName = lottery_setting.lotteryNamerray[lottery_type - 1];
                    bet.issueNo = row["expect_number"].ToString();
                    bet.openNo = row["open_number"].ToString();
                    bet.betRecordBz = row["bet_record_bz"].ToString();
                    bet.betMoney = row["bet_money"].ToString();
                    bet.betReward = reward;
                    bet.betAccount = account;
                    bet.status = row["status"].ToString();
                    bet.dateTime = row["date_time"].ToString();
                    list.Add(bet);
                    // The totals are doubles summed over this page only and feed the footer.
                    totalRetWinMoney = totalRetWinMoney + double.Parse(reward);
                    totalRetAccount = totalRetAccount + double.Parse(account);
                    totalbetMoney = totalbetMoney + double.Parse(row["bet_money"].ToString());
                }
            }

            LotteryBetView row_footer = new LotteryBetView();
            // The footer's label goes in the betRecordBz column and carries only the three page
            // sums.
            row_footer.betRecordBz = "本页小计";
            row_footer.betMoney = totalbetMoney.ToString();
            row_footer.betReward = totalRetWinMoney.ToString();
            row_footer.betAccount = totalRetAccount.ToString();
            footer.Add(row_footer);

            LotteryBetPage retpage = new LotteryBetPage
            {
                rows = list,
                footer = footer,
                total=retCount
            };
            String rets = paul.json.JsonHelper.JsonSerializer(retpage);
            this.Response.Write(rets);
        }

        public void queryAGBet()
        {
            String token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            // dataType is passed through unchanged to the remote query.
            String dataType = Request["dataType"];

            userClass user = new userClass(token, true);
            String userName = user.user_id;
            // cageName comes from the AG_CODE setting, and the logged-in user's id is sent as the
            // user name.
            String cageName = CSettting.getSetting("AG_CODE");

            //封装参数
            int pageNum = 1;
            int pagePer = 10;
            if (!string.IsNullOrEmpty(Request["page"]))
            {
                pageNum = int.Parse(Request["page"].ToString());
            }

            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                pagePer = int.Parse(Request["rows"].ToString());
            }

            String startDate = Request["startTime"];
            String endDate = Request["endTime"];
            // Time suffixes are added only to dates that were given, so a missing date is sent as
            // null.
            if (!String.IsNullOrEmpty(startDate))
            {
                startDate += " 00:00:00";
            }
            if (!String.IsNullOrEmpty(endDate))
            {
                endDate += " 23:59:59";
            }

            paul.ag.agSoapClient agClient = new paul.ag.agSoapClient();
            // The other string arguments are sent empty, and the returned string is written to the
            // response unchanged.
            String rets = agClient.loadAGBetRecords(paul.AGApi.AGClient.AG_REQUEST_KEY, userName, "", cageName, "", "", "", dataType, startDate, endDate, pageNum, pagePer);

            this.Response.Write(rets);

        }
    }
}
