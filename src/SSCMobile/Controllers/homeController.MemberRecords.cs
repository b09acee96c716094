/*
 * Serves a mobile client's member-record screens: a JSON list of the user's bet orders, and
 * server-rendered views for one member's details, the downline member list, a team betting report
 * and a profit-and-loss report. Each action first reads the session token with CSession.GetToken
 * and sends the client to Relogin when it is missing. Four actions then confirm the token through
 * a service Login call and return null when it fails; MemberDetail uses CheckLoginStatus instead.
 * Data comes from direct SQL on a per-zone connection or from CDBUser and CReport helpers, is
 * mapped row by row into entity objects, and reaches the client as JSON or through ViewData. The
 * two report actions share the same date defaults, hierarchy check and page-subtotal plus
 * grand-total pattern.
 */
using ClsDatabase;
using log4net;
using paul;
using paul.json;
using paul.services;
using paul.SLApi;
using paul.user;
using ssc.system;

using Newtonsoft.Json;
using PagedList;
using StackExchange.Exceptional;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using BraveNo.Entity;
using Utity.Common;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        /// <summary>
        /// Returns JSON with the logged-in user's bet orders, either one page of five newest-first
        /// or a single order when orderId is posted, plus a dictionary of open numbers keyed by
        /// lottery and issue.
        /// </summary>
        public ActionResult GetBetOrderRecord()
        {
            //投注记录
            string token = CSession.GetToken(this);
            // A missing token goes to Relogin, but a token that Login rejects returns null
            // instead, so the client gets an empty response rather than a redirect.
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            //验证token
            serverLottery server = new serverLottery();
            bool isLogin;
            // Login both validates the token and loads the user; every later server.GetUser() call
            // depends on this having succeeded.
            server.Login(token, out isLogin);
            if (!isLogin)
            {
                return null;
            }
            manageDB mdb = new manageDB();
            // The connection string is picked by the user's server_zone, so the bet table read
            // below is the one in that zone's database.
            mdb.connString = CUser_lottery_pan.GetConnectionString(server.GetUser().server_zone);

            string sql = "";

            bool isSingleOrderQuery = false;
            int page = 1;
            // The single-order branch never changes this value, so totalPages at the end comes out
            // as 1 for that case.
            int totalRecords = 5;

            if (Request["orderId"] != null)
            {
                //单个订单查询

                isSingleOrderQuery = true;

                // The query matches on both order id and the logged-in user's id, so a row is
                // returned only if that order belongs to this user.
                mdb.comm.Parameters.Add("@order_id", SqlDbType.VarChar).Value = Request["orderId"];
                mdb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = server.GetUser().user_id;
                sql = "select top 1 * from " + CTableName.GetlotteryBetTableName() + " where order_id=@order_id and [user_id]=@user_id ";
            }
            else
            {
                //全部订单查询
                int pagesize = 5;
                sql = "SELECT COUNT(*) totalRecord FROM " + CTableName.GetlotteryBetTableName() + " WHERE [user_id]=@user_id ";
                // Clearing first leaves the count query with only @user_id bound.
                mdb.comm.Parameters.Clear();
                mdb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = server.GetUser().user_id;
                totalRecords = Convert.ToInt32(mdb.GetScalar(sql));
                int totalPages = Convert.ToInt32(Math.Ceiling((decimal)totalRecords / pagesize));

                if (!string.IsNullOrEmpty(Request["page"]))
                {
                    // The page stays 1 when the parameter is absent or empty.
                    int.TryParse(Request["page"], out page);
                }


                // Worked example: page 3 with five per page gives startnum 11 and endnum 15;
                // ROW_NUMBER starts at 1 and BETWEEN is inclusive, so exactly rows 11 to 15 are
                // returned.
                int startnum = (page - 1) * pagesize + 1;
                int endnum = (page - 1) * pagesize + pagesize;

                // Rows are numbered by date_time descending inside the subquery, so page 1 holds
                // the five newest orders.
                sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY date_time DESC) AS rowId, * "
                 + " FROM " + CTableName.GetlotteryBetTableName()
                 + " WHERE [user_id]=@user_id) AS c  "
                 + " WHERE rowId BETWEEN @start AND @end ";

                // The count query already added @user_id; clearing before re-adding keeps each
                // parameter name bound once on the shared command.
                mdb.comm.Parameters.Clear();
                mdb.comm.Parameters.Add("@start", SqlDbType.Int).Value = startnum;
                mdb.comm.Parameters.Add("@end", SqlDbType.Int).Value = endnum;
                mdb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = server.GetUser().user_id;
            }
            JSONObject result = new JSONObject();
            JSONArray orderRows = new JSONArray();
            // Collects one open number per lottery and issue pair across the returned rows, later
            // sent as lotteryNumberDict.
            Hashtable htLotteryNumber = new Hashtable();
            //查询
            int rindex = 0;
            // Runs whichever SQL the branch above chose, with the parameters currently on
            // mdb.comm.
            foreach (DataRow dr in mdb.getDataTable(sql).Rows)
            {
                BetOrderRecord_Json_home item = new BetOrderRecord_Json_home();
                item.Id = dr["order_id"].ToString();
                item.IssueNumber = dr["expect_number"].ToString();
                string openNumber = dr["open_number"].ToString();//投注后面的那个开奖结果
                item.LotteryId = int.Parse(dr["lottery_type"].ToString());

                // For lottery 3 and issue 1234 the key is "3,1234"; when several orders share a
                // key, the first row's open number is kept, and the guard avoids Hashtable.Add
                // throwing on a repeated key.
                string key = string.Format("{0},{1}", item.LotteryId, item.IssueNumber);
                if (!htLotteryNumber.ContainsKey(key))
                {
                    htLotteryNumber.Add(key, openNumber);
                }

                item.BetMode = int.Parse(dr["bet_mode"].ToString());
                DateTime orderDate = DateTime.Parse(dr["date_time"].ToString());
                // The order time is converted by CMobileUtil.GetPhpTime and wrapped in the
                // /Date(n)/ form for the client.
                item.OrderDate = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(orderDate));
                // A status of exactly "是" means 1, anything else 0; the same test sets
                // hasRunLottery further down.
                item.OrderStatus = dr["status"].ToString() == "是" ? 1 : 0;
                // An empty return_point becomes 0, but a bet_record with six or more parts
                // overwrites ReturnPoint again below.
                if (string.IsNullOrEmpty(dr["return_point"].ToString()))
                {
                    item.ReturnPoint = 0;
                }
                else
                {
                    item.ReturnPoint = CUtil.string2decimal(dr["return_point"].ToString());
                }
                // bet_record is a pipe-separated string; the fields below are read by position.
                string[] betRecord = dr["bet_record"].ToString().Split("|".ToArray());
                string remark = dr["bet_record_bz"].ToString();
                // Price, payout, total bet, content and bonus are filled only when there are at
                // least six parts; otherwise they keep whatever defaults BetOrderRecord_Json_home
                // gives them.
                if (betRecord.Length >= 6)
                {
                    item.BetUnitPrice = CUtil.string2decimal(betRecord[3]);
                    // Part 2 holds two numbers joined by a dash: the first, halved, becomes
                    // UnitPaymentPrice and the second replaces ReturnPoint, so "1960-5" gives 980
                    // and 5.
                    string[] bonusParts = betRecord[2].Split("-".ToCharArray());
                    item.UnitPaymentPrice = CUtil.string2decimal(bonusParts[0]) / 2;
                    item.ReturnPoint = CUtil.string2decimal(bonusParts[1]);
                    // The total bet count is part 4 divided by the unit price, for example 20 / 2
                    // = 10; Convert.ToInt32 rounds a fractional result to the nearest integer,
                    // with halves going to the even one.
                    item.TotalBet = Convert.ToInt32(CUtil.string2decimal(betRecord[4]) / item.BetUnitPrice);
                    //投注内容
                    if (item.BetMode == 1)
                    {
                        // For bet mode 1 the content comes from part 5; the LHC type and lottery
                        // 14 keep it exactly as stored.
                        if (item.LotteryId == CDBLottery_info.LHC_LOTTERY_TYPE || item.LotteryId == 14)
                        {
                            item.BetContent = betRecord[5];
                        }
                        else
                        {
                            // Other lotteries drop spaces and turn dashes into semicolons, so "1
                            // 2-3 4" becomes "12;34".
                            item.BetContent = betRecord[5].Replace(" ", "").Replace("-", ";");
                        }
                    }
                    else
                    {
                        // Orders not in bet mode 1 show the bet_record_bz remark as their content.
                        item.BetContent = remark;
                    }
                    // Only the list view is shortened: a 14-character content becomes its first 10
                    // characters plus "...", while a single-order lookup keeps the full text.
                    if (!isSingleOrderQuery && item.BetContent.Length > 10)
                    {
                        item.BetContent = item.BetContent.Substring(0, 10) + "...";
                    }
                    item.BonusMoney = CUtil.string2decimal(dr["reward"].ToString());
                }
                item.LotteryName = CMobileUtil.GetLotteryName(item.LotteryId);
                item.InsertDate = DateTime.Parse(dr["date_time"].ToString()).ToString();
                item.UserName = dr["user_id"].ToString();
                item.UserType = "会员";
                if (item.BetMode == 1)
                {
                    item.BetRuleId = dr["bet_id"].ToString();
                    // The LHC type and lottery 19 take the rule name straight from bet_content;
                    // others look it up by lottery class, the user's lottery_pan and bet_id, which
                    // must parse as an integer or Convert.ToInt32 throws.
                    if (item.LotteryId == CDBLottery_info.LHC_LOTTERY_TYPE || item.LotteryId == 19)
                    {
                        item.RuleName = dr["bet_content"].ToString();
                    }
                    else
                    {
                        int classId = settingClass.toLotteryClass(item.LotteryId);
                        item.RuleName = CMobileUtil.GetHomeRuleName(classId, server.GetUser().lottery_pan, Convert.ToInt32(item.BetRuleId));
                    }
                }
                else
                {
                    item.BetRuleId = dr["bet_id"].ToString();
                    // Orders outside bet mode 1 reuse the remark as the rule name.
                    item.RuleName = dr["bet_record_bz"].ToString();
                }
                item.OrderGuid = dr["bet_record_number"].ToString();
                item.EncodeId = dr["order_id"].ToString();
                item.profit = CUtil.string2decimal(dr["account"].ToString());
                item.hasRunLottery = dr["status"].ToString() == "是" ? "是" : "否";

                // RowNumber counts from 1 within this response only, so it restarts on every page.
                rindex = rindex + 1;
                item.Uid = 0;
                item.RowNumber = rindex;

                // The JSON keys are written out by hand and are what the client reads; Description
                // always carries the full remark even when BetContent was shortened, and
                // BonusTotalNumber is sent without being set in this method.
                JSONObject orderJson = new JSONObject();
                orderJson.Add("RowNumber", item.RowNumber);
                orderJson.Add("BetContent", item.BetContent);
                orderJson.Add("InsertDate", item.InsertDate);
                orderJson.Add("UserName", item.UserName);
                orderJson.Add("UserType", item.UserType);
                orderJson.Add("RuleName", item.RuleName);
                orderJson.Add("LotteryName", item.LotteryName);
                orderJson.Add("Id", item.Id);
                orderJson.Add("Uid", item.Uid);
                orderJson.Add("LotteryId", item.LotteryId);
                orderJson.Add("IssueNumber", item.IssueNumber);
                orderJson.Add("BetRuleId", item.BetRuleId);
                orderJson.Add("BetUnitPrice", item.BetUnitPrice);
                orderJson.Add("UnitPaymentPrice", item.UnitPaymentPrice);
                orderJson.Add("ReturnPoint", item.ReturnPoint);
                orderJson.Add("OrderDate", item.OrderDate);
                orderJson.Add("OrderStatus", item.OrderStatus);
                orderJson.Add("TotalBet", item.TotalBet);
                orderJson.Add("OrderGuid", item.OrderGuid);
                orderJson.Add("BonusTotalNumber", item.BonusTotalNumber);
                orderJson.Add("Description", remark);
                orderJson.Add("profit", item.profit);
                orderJson.Add("hasRunLottery", item.hasRunLottery);
                orderJson.Add("BonusMoney", item.BonusMoney);
                orderJson.Add("EncodeId", item.EncodeId);
                orderRows.Add(orderJson); // 在这填充数据
            }

            // Copies the collected open numbers into a JSON object keyed by the same lottery,issue
            // strings.
            JSONObject lotteryNumberDict = new JSONObject();
            foreach (string lkey in htLotteryNumber.Keys)
            {
                lotteryNumberDict.Add(lkey, htLotteryNumber[lkey]);
            }

            // The divisor 5 matches the page size used in the query, so 12 records give
            // Math.Ceiling(2.4) = 3 pages.
            result.Add("totalPages", Convert.ToInt32(Math.Ceiling((decimal)totalRecords / 5)));
            result.Add("totalRecords", totalRecords);
            result.Add("rows", orderRows);
            result.Add("lotteryNumberDict", lotteryNumberDict);
            // AllowGet lets this JSON be returned to a GET request.
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Loads one member's profile by the requested username through CDBUser and puts its fields
        /// into ViewData for the view.
        /// </summary>
        public ActionResult MemberDetail()
        {
            try
            {
                string token = CSession.GetToken(this);
                serverUser_sub su = new serverUser_sub();
                // Unlike the other actions, a token that fails CheckLoginStatus also goes to
                // Relogin rather than returning null.
                if (string.IsNullOrEmpty(token) || !su.CheckLoginStatus(token))
                {
                    return Relogin();
                }
                string username = Request["username"];
                CDBUser db = new CDBUser();
                // Both the requested username and the logged-in user's id go to GetUserByUserID;
                // which rows it allows back is decided inside that method.
                DataTable dt = db.GetUserByUserID(username, su.GetUser().user_id);
                // With no matching row the view still renders, just without these ViewData
                // entries.
                if (dt.Rows.Count > 0)
                {
                    ViewData["user_id"] = dt.Rows[0]["user_id"].ToString();
                    // Only the codes 1, 2 and 3 get a display label; any other value leaves
                    // user_type unset in ViewData.
                    switch (dt.Rows[0]["user_type"].ToString())
                    {
                        case "1":
                            ViewData["user_type"] = "总代理";
                            break;
                        case "2":
                            ViewData["user_type"] = "代理";
                            break;
                        case "3":
                            ViewData["user_type"] = "会员";
                            break;
                    }
                    ViewData["user_email"] = dt.Rows[0]["user_email"].ToString();
                    ViewData["user_qq"] = dt.Rows[0]["user_qq"].ToString();
                    ViewData["user_tel"] = dt.Rows[0]["user_tel"].ToString();
                    ViewData["bank_name"] = dt.Rows[0]["bank_name"].ToString();
                    ViewData["bank_user"] = dt.Rows[0]["bank_user"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, and the client receives a null result
                // instead of the view.
                logger.Error(ex.Message);
                return null;
            }
            return View();
        }

        /// <summary>
        /// Builds one page of the logged-in user's downline members, optionally filtered by
        /// QueryName, into a RecordPager passed to the view.
        /// </summary>
        public ActionResult MemberManage()
        {
            try
            {
                string token = CSession.GetToken(this);

                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                //验证token
                serverLottery server = new serverLottery();
                bool isLogin;
                server.Login(token, out isLogin);
                if (!isLogin)
                {
                    return null;
                }
                int pageSize = 15;
                // int.TryParse writes 0 when rows is missing or not a number, so the check below
                // restores the default of 15; page is handled the same way with a fallback of 1.
                int.TryParse(Request["rows"], out pageSize);
                if (pageSize < 1)
                {
                    pageSize = 15;
                }
                int pageIndex = 1;
                int.TryParse(Request["page"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                // The same filter text goes to both the count and the page query, so TotalRecords
                // and the listed rows describe the same set.
                string query = Request["QueryName"] ?? "";

                string user_id = server.GetUser().user_id;
                RecordPager myRecordPager = new RecordPager();

                List<User> myUsers = new List<User>();
                myRecordPager.PageSize = pageSize;
                myRecordPager.PageIndex = pageIndex;
                // For user id u1 the hierarchy string is "&u1&".
                myRecordPager.UserHierarchy = ("&" + user_id) + "&";
                CDBUser db = new CDBUser();
                // The total and the page rows come from two separate CDBUser calls, one for the
                // count and one for the rows.
                int count = db.GetUserCount(user_id, query);
                myRecordPager.TotalRecords = count;
                DataTable dt = db.GetDataViewByUser_up(pageIndex, pageSize, user_id, query);
                int rowNum = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    rowNum = rowNum + 1;
                    String memberId = dr["user_id"].ToString();
                    string userType = dr["user_type"].ToString();

                    string money = dr["user_money"].ToString();
                    string onlineFlag = dr["online"].ToString();
                    string onlineTime = dr["onlineLastTime"].ToString();
                    string dateTime = dr["date_time"].ToString();
                    string levelValue = dr["level_value"].ToString();

                    User itemUser = new User();
                    itemUser.NickName = memberId;
                    itemUser.Username = memberId;
                    itemUser.UserType = CMobileUtil.GetUserTypeString(userType);
                    itemUser.GamePoint = CUtil.string2decimal(money);
                    // Activated is 2 when the online flag is "是" and -1 otherwise.
                    itemUser.Activated = (onlineFlag == "是") ? 2 : -1;

                    DateTime lastLogonTime = DateTime.Now;
                    DateTime.TryParse(onlineTime, out lastLogonTime);
                    DateTime registerTime = DateTime.Now;
                    DateTime.TryParse(dateTime, out registerTime);
                    itemUser.LastLogonTime = registerTime;
                    itemUser.LastOnlineTime = lastLogonTime;
                    itemUser.ReturnPoint = CUtil.string2decimal(levelValue);
                    // SortOrder is the member's 1-based position on this page only.
                    itemUser.SortOrder = rowNum;

                    myUsers.Add(itemUser);
                }
                myRecordPager.Users = myUsers;
                ViewData["myRecordPager"] = myRecordPager;
            }
            catch (Exception ex)
            {
                // The full exception is logged and the client receives a null result instead of
                // the view.
                logger.Error(ex);
                return null;
            }
            return View();
        }

        /// <summary>
        /// Shows team betting totals for a user, defaulting to the logged-in user, over a date
        /// range, 15 rows per page, with a subtotal for the page and a grand total for the whole
        /// range.
        /// </summary>
        public ActionResult GameRecord()
        {
            try
            {
                string token = CSession.GetToken(this);

                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                //验证token
                serverLottery server = new serverLottery();
                bool isLogin;
                server.Login(token, out isLogin);
                if (!isLogin)
                {
                    return null;
                }
                // The page size is fixed at 15 here; only pageIndex is read from the request.
                int pageSize = 15;
                int pageIndex = 1;
                int.TryParse(Request["pageIndex"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                string query = Request["username"] ?? "";
                string kw = Request["keyword"] ?? "";
                // Defaults run from yesterday to tomorrow as yyyy-MM-dd strings; a start or end
                // that DateTime.Parse cannot read throws and lands in the catch, which returns
                // null.
                string fromDate = System.DateTime.Today.AddDays(-1d).ToString("yyyy-MM-dd");
                string toDate = System.DateTime.Today.AddDays(1d).ToString("yyyy-MM-dd");
                if (Request["start"] != null)
                {
                    fromDate = DateTime.Parse(Request["start"]).ToString("yyyy-MM-dd");
                }
                if (Request["end"] != null)
                {
                    toDate = DateTime.Parse(Request["end"]).ToString("yyyy-MM-dd");
                }
                RecordPager myRecordPager = new RecordPager();

                myRecordPager.PageSize = pageSize;
                myRecordPager.PageIndex = pageIndex;
                // The hierarchy is built from the raw username before it is defaulted, so it is
                // "&&" when no username was posted.
                myRecordPager.UserHierarchy = ("&" + query) + "&";
                userClass currentUser = server.GetUser();
                if (string.IsNullOrEmpty(query))
                {
                    query = server.GetUser().user_id;
                }
                userClass queryUser = new userClass(query);
                // Another user's report is shown only when isMyUserUp on that user returns true
                // for the current user's id; otherwise the request is logged and null is returned.
                if (currentUser.user_id != query && !queryUser.isMyUserUp(currentUser.user_id))
                {
                    logger.Error("UserProfitLoss 无效" + query);
                    return null;
                }
                if (string.IsNullOrEmpty(query))
                {
                    query = server.GetUser().user_id;
                }
                // Count, page rows and sum rows all use the same user and date range, so the
                // pager, subtotal and grand total stay consistent.
                CReport report = new CReport();
                myRecordPager.TotalRecords = report.getUserReportCount(query, fromDate, toDate);
                DataTable dt = report.getUserReport(pageIndex, pageSize, query, fromDate, toDate);
                DataTable dtSum = report.getUserReportSum(query, fromDate, toDate);

                List<UserLotterySummary> myUserLotterySummarys = new List<UserLotterySummary>();
                int rindex = 0;

                decimal allbet_current = 0;
                decimal acount_current = 0;

                // Each row's team profit and team bet amounts are listed and also added to the
                // running page subtotal.
                foreach (DataRow dr in dt.Rows)
                {
                    rindex = rindex + 1;
                    String user_id = dr["user_id"].ToString();
                    string userType = dr["user_type"].ToString();
                    decimal teamAcount = CUtil.string2decimal(dr["acount_tuandui"].ToString());
                    decimal teamBet = CUtil.string2decimal(dr["bet_tuandui"].ToString());

                    UserLotterySummary item = new UserLotterySummary();
                    item.NickName = user_id;
                    item.Username = user_id;
                    item.UserType = CMobileUtil.GetUserTypeString(userType);
                    item.isVisible = true;

                    item.BetMoney = teamBet;
                    item.BetProfitLoss = teamAcount;

                    item.SortOrder = rindex;

                    myUserLotterySummarys.Add(item);

                    allbet_current += teamBet;
                    acount_current += teamAcount;
                }
                // 当前页小计
                UserLotterySummary pageSubtotal = new UserLotterySummary();
                pageSubtotal.NickName = "本页小计";
                pageSubtotal.Username = "";
                pageSubtotal.UserType = "";
                pageSubtotal.isVisible = false;

                pageSubtotal.BetMoney = allbet_current;
                pageSubtotal.BetProfitLoss = acount_current;

                decimal allbet_total = 0;
                decimal acount_total = 0;

                //全部合计
                foreach (DataRow dr in dtSum.Rows)
                {
                    string acount = dr["acount_tuandui"].ToString();
                    string bet = dr["bet_tuandui"].ToString();

                    allbet_total += CUtil.string2decimal(bet);
                    acount_total += CUtil.string2decimal(acount);
                }
                // 总合计

                UserLotterySummary grandTotal = new UserLotterySummary();
                grandTotal.NickName = "总合计";
                grandTotal.Username = "";
                grandTotal.UserType = "";
                grandTotal.isVisible = false;

                grandTotal.BetMoney = allbet_total;
                grandTotal.BetProfitLoss = acount_total;

                myRecordPager.UserLotterySummarys = myUserLotterySummarys;
                // These ViewData keys are the names the view reads for the subtotal, grand total,
                // pager and date fields.
                ViewData["myUserLotterySummary_xiaoji"] = pageSubtotal;
                ViewData["myUserLotterySummary_total"] = grandTotal;
                ViewData["myRecordPager"] = myRecordPager;
                ViewData["gamerecord_BeginDate"] = fromDate;
                ViewData["gamerecord_EndDate"] = toDate;
                ViewData["gamerecord_username"] = server.GetUser().user_id;
                // The breadcrumb is HTML-entity-escaped text carrying the current user's id and
                // page index for the view to emit.
                ViewData["gamerecord_Hierarchy"] = string.Format("&lt;a user_name=&#39;{0}&#39; page_index =&#39;{1}&#39; class =&#39;GetDataByPage&#39; href=&#39;javascript:&#39;&gt;本级&lt;/a&gt; &gt; 统计报表", server.GetUser().user_id, pageIndex);

                return View();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a profit-and-loss report with the same paging, date defaults and access check as
        /// GameRecord, but per-user columns for payout, recharge, return point, bet and withdrawal,
        /// plus a page subtotal and a grand total.
        /// </summary>
        public ActionResult UserProfitLoss()
        {
            try
            {
                string token = CSession.GetToken(this);

                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                //验证token
                serverMoney server = new serverMoney();
                bool isLogin;
                server.Login(token, out isLogin);
                if (!isLogin)
                {
                    return null;
                }
                int pageSize = 15;
                int pageIndex = 1;
                int.TryParse(Request["pageIndex"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                string query = Request["username"] ?? "";
                string kw = Request["keyword"] ?? "";
                string fromDate = System.DateTime.Today.AddDays(-1d).ToString("yyyy-MM-dd");
                string toDate = System.DateTime.Today.AddDays(1d).ToString("yyyy-MM-dd");
                if (Request["start"] != null)
                {
                    fromDate = DateTime.Parse(Request["start"]).ToString("yyyy-MM-dd");
                }
                if (Request["end"] != null)
                {
                    toDate = DateTime.Parse(Request["end"]).ToString("yyyy-MM-dd");
                }
                RecordPager myRecordPager = new RecordPager();
                myRecordPager.PageSize = pageSize;
                myRecordPager.PageIndex = pageIndex;
                myRecordPager.UserHierarchy = ("&" + query) + "&";
                userClass currentUser = server.GetUser();
                if (string.IsNullOrEmpty(query))
                {
                    query = server.GetUser().user_id;
                }
                userClass queryUser = new userClass(query);
                if (currentUser.user_id != query && !queryUser.isMyUserUp(currentUser.user_id))
                {
                    logger.Error("UserProfitLoss 无效" + query);
                    return null;
                }
                kw = kw.Replace("%", "");
                if (string.IsNullOrEmpty(kw))
                {
                    kw = server.GetUser().user_id;
                }

                CReport report = new CReport();
                myRecordPager.TotalRecords = report.getUserReportCount(query, fromDate, toDate);
                DataTable dt = report.getUserReport(pageIndex, pageSize, query, fromDate, toDate);

                List<UserProfitLossSummary> myUserProfitLossSummarys = new List<UserProfitLossSummary>();
                int rindex = 0;

                decimal allbets_current = 0;
                decimal allpayouts_current = 0;

                decimal acount_current = 0;
                decimal chongzhi_current = 0;
                decimal guquan_current = 0;
                decimal tixian_current = 0;

                // Each row's acount value feeds BonusAmount, PayoffAmount and RORAmount alike, so
                // those three columns always match.
                foreach (DataRow dr in dt.Rows)
                {
                    String user_id = dr["user_id"].ToString();
                    string userType = dr["user_type"].ToString();
                    decimal acount = CUtil.string2decimal(dr["acount"].ToString());
                    decimal chongzhi = CUtil.string2decimal(dr["chongzhi"].ToString());
                    decimal return_point = CUtil.string2decimal(dr["return_point"].ToString());
                    decimal bet = CUtil.string2decimal(dr["bet"].ToString());
                    decimal tixian = CUtil.string2decimal(dr["tixian"].ToString());

                    rindex = rindex + 1;

                    UserProfitLossSummary item = new UserProfitLossSummary();
                    item.BetOrderAmount = bet;
                    item.BonusAmount = acount;
                    item.NickName = user_id;
                    item.PayoffAmount = acount;
                    item.RechargeAmount = chongzhi;
                    item.ReturnPointAmount = return_point;
                    item.RORAmount = acount;
                    item.SortOrder = rindex;
                    item.Uid = user_id;
                    item.UserName = user_id;
                    item.UserType = CMobileUtil.GetUserTypeString(userType);
                    item.WithdrawAmount = tixian;
                    myUserProfitLossSummarys.Add(item);

                    // allpayouts_current and acount_current add the same value, so the subtotal's
                    // bonus and payoff figures are equal.
                    allbets_current += bet;
                    allpayouts_current += acount;

                    acount_current += acount;
                    chongzhi_current += chongzhi;
                    guquan_current += return_point;
                    tixian_current += tixian;
                }

                decimal allbets_total = 0;
                decimal allpayouts_total = 0;

                decimal acount_total = 0;
                decimal chongzhi_total = 0;
                decimal guquan_total = 0;
                decimal tixian_total = 0;

                // The sum query is called inline and totals every matching row in the date range,
                // independent of the page shown.
                foreach (DataRow dr in report.getUserReportSum(query, fromDate, toDate).Rows)
                {
                    string acount = dr["acount"].ToString();
                    string chongzhi = dr["chongzhi"].ToString();
                    string return_point = dr["return_point"].ToString();
                    string bet = dr["bet"].ToString();
                    string tixian = dr["tixian"].ToString();

                    allbets_total += CUtil.string2decimal(bet);
                    allpayouts_total += CUtil.string2decimal(acount);

                    acount_total += CUtil.string2decimal(acount);
                    chongzhi_total += CUtil.string2decimal(chongzhi);
                    guquan_total += CUtil.string2decimal(return_point);
                    tixian_total += CUtil.string2decimal(tixian);
                }

                // The subtotal is built from the page accumulators, while the grand total below
                // uses the sums from the whole range.
                UserProfitLossSummary pageSubtotal = new UserProfitLossSummary();
                pageSubtotal.BetOrderAmount = allbets_current;
                pageSubtotal.BonusAmount = allpayouts_current;
                pageSubtotal.NickName = "本页小计";
                pageSubtotal.PayoffAmount = acount_current;
                pageSubtotal.RechargeAmount = chongzhi_current;
                pageSubtotal.ReturnPointAmount = guquan_current;
                pageSubtotal.RORAmount = acount_current;
                pageSubtotal.WithdrawAmount = tixian_current;

                UserProfitLossSummary grandTotal = new UserProfitLossSummary();
                grandTotal.BetOrderAmount = allbets_total;
                grandTotal.BonusAmount = allpayouts_total;
                grandTotal.NickName = "总合计";
                grandTotal.PayoffAmount = acount_total;
                grandTotal.RechargeAmount = chongzhi_total;
                grandTotal.ReturnPointAmount = guquan_total;
                grandTotal.RORAmount = acount_total;
                grandTotal.WithdrawAmount = tixian_total;

                myRecordPager.UserProfitLossSummarys = myUserProfitLossSummarys;
                ViewData["myUserProfitLossSummary_current_page"] = pageSubtotal;
                ViewData["myUserProfitLossSummary_total"] = grandTotal;
                ViewData["myRecordPager"] = myRecordPager;
                ViewData["gamerecord_BeginDate"] = fromDate;
                ViewData["gamerecord_EndDate"] = toDate;
                // Same breadcrumb format as GameRecord, with the profit-and-loss label in place of
                // the statistics label.
                ViewData["gamerecord_Hierarchy"] = string.Format("&lt;a user_name=&#39;{0}&#39; page_index =&#39;{1}&#39; class =&#39;GetDataByPage&#39; href=&#39;javascript:&#39;&gt;本级&lt;/a&gt; &gt; 盈亏报表", server.GetUser().user_id, pageIndex);
                ViewData["gamerecord_username"] = server.GetUser().user_id;

                return View();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

    }
}
