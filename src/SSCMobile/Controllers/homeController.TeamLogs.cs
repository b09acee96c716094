/*
 * Serves the agent-only team pages: a team report, a downline list with an upline breadcrumb, and
 * a balance-change log that can span two monthly tables. Each action method reads the session
 * token, sends a user who is not logged in to /home/login, and writes a suspicious-behaviour
 * system log entry when a normal member calls it. It also raises a page number below 1 to 1. The
 * full pages (GroupBettingLog, GroupBalanceLog, GroupGameRecord) only fill ViewBag for their views
 * and show the Forbiden view to members. The partial actions return null to members and build the
 * data. _GroupBalanceLogDetail turns a date type into a range, GetTableNameByDate turns that range
 * into money_order_ table names, and GetMoneyOrder pages across those tables.
 */
using ClsDatabase;
using paul.services;
using paul.user;
using PagedList;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Utity;
using TalviDor.Models.ViewModel;
using Utity.Common;
using Utity.Models;
using BraveNo.Entity;
using System.Web.Routing;
using Newtonsoft.Json;
using Money_order_model = SSCMobile.Models.Money_order_model;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        /// <summary>
        /// Builds the team report for userId: its own totals plus one row per member returned by
        /// GetSelfUserByUserup, paged in memory with Pagecount. It returns null (an empty response)
        /// for normal members and for any userId that is neither the caller nor a user for which
        /// IsUserUpChildren(userId, caller) holds.
        /// </summary>
        [TalviDor.Attribute.CheckTokenFilter]
        public ActionResult _GroupUserReport(DateTime Begindate, DateTime Enddate, string userId = "", int page = 1)
        {
            ViewBag.UserID = userId;
            // The dates are echoed back with the full time so the view can pass the same range to
            // the next request.
            ViewBag.Begindate = Begindate.ToString("yyyy-MM-dd HH:mm:ss");
            ViewBag.Enddate = Enddate.ToString("yyyy-MM-dd HH:mm:ss");
            string userToken = CSession.GetToken(this);
            serverUser_sub su = new serverUser_sub();
            bool isLogin;
            // isLogin is set by Login; the user is read only after it is true.
            su.Login(userToken, out isLogin);
            if (!isLogin)
            {
                return Redirect("/home/login");

            }
            userClass user = su.GetUser();

            if (user.user_type == userClass.UserType.NormalMember)
            {
                //记录可疑行为
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                return null;
            }
            //只能查看自己和下级
            if (user.user_id != userId && !new CDBUser().IsUserUpChildren(userId, user.user_id))
            {
                return null;
            }

            if (page <= 0)
                page = 1;
            TalviDor.Models.ViewModel.GroupReport groupReport = new TalviDor.Models.ViewModel.GroupReport();
            ReportData_Json memberReport = new ReportData_Json();
            ClsDatabase.CDBReport reportDb = new ClsDatabase.CDBReport();
            // The two bounds are built differently. begin uses the culture's default DateTime
            // text. end is forced to 23:59:59 of Enddate's day, so the whole last day is counted.
            // An Enddate at 10:00 still covers that day until midnight. Its month and day are not
            // zero-padded.
            string begin = Convert.ToString(Begindate);
            string end = string.Format(@"{0}-{1}-{2} 23:59:59", Enddate.Year, Enddate.Month, Enddate.Day);
            var dtInfo = reportDb.loadUserReportByUserId(userId, begin, end);
            //取得个人的总计信息
            groupReport.UserInfo = new ReportData_Json();

            // If several rows come back, the last row's values remain. With no rows, UserInfo
            // keeps its defaults and UserName stays unset. An empty column value is stored as "0".
            foreach (DataRow r in dtInfo.Rows)
            {
                groupReport.UserInfo.UserName = userId;
                groupReport.UserInfo.Recharge = Convert.ToString(r["chongzhi"]) == "" ? "0" : Convert.ToString(r["chongzhi"]);
                groupReport.UserInfo.Withdraw = Convert.ToString(r["tixian"]) == "" ? "0" : Convert.ToString(r["tixian"]);
                groupReport.UserInfo.Betmoney = Convert.ToString(r["bet"]) == "" ? "0" : Convert.ToString(r["bet"]);
                groupReport.UserInfo.Givingmoney = Convert.ToString(r["caijin"]) == "" ? "0" : Convert.ToString(r["caijin"]);
                groupReport.UserInfo.Moneyaction = Convert.ToString(r["acount"]) == "" ? "0" : Convert.ToString(r["acount"]);
                groupReport.UserInfo.Returnpoint = Convert.ToString(r["return_point"]) == "" ? "0" : Convert.ToString(r["return_point"]);
                groupReport.UserInfo.GroupReturnpoint = Convert.ToString(r["return_point_tuandui"]) == "" ? "0" : Convert.ToString(r["return_point_tuandui"]);

            }
            var memberReports = new List<ReportData_Json>();
            //查询该注册用户名下的直属会员（包括自己）
            DataTable dtUserInfo = new ClsDatabase.CDBUser().GetSelfUserByUserup(userId);
            int total = 0;
            if (dtUserInfo != null && dtUserInfo.Rows.Count > 0)
            {
                foreach (DataRow rUserInfo in dtUserInfo.Rows)
                {
                    // A new object is made for each member so list entries are not shared. A
                    // member with no report rows is still added, with only UserName filled.
                    memberReport = new ReportData_Json();
                    string memberId = Convert.ToString(rUserInfo["user_id"]);
                    memberReport.UserName = memberId;
                    // Runs one report query per member, with the same begin and end as the
                    // caller's totals.
                    var dtbetInfo = reportDb.loadUserReportByUserId(memberId, begin, end);
                    foreach (DataRow r in dtbetInfo.Rows)
                    {
                        memberReport.Recharge = Convert.ToString(r["chongzhi"]) == "" ? "0" : Convert.ToString(r["chongzhi"]);
                        memberReport.Withdraw = Convert.ToString(r["tixian"]) == "" ? "0" : Convert.ToString(r["tixian"]);
                        memberReport.Betmoney = Convert.ToString(r["bet"]) == "" ? "0" : Convert.ToString(r["bet"]);
                        memberReport.Givingmoney = Convert.ToString(r["caijin"]) == "" ? "0" : Convert.ToString(r["caijin"]);
                        memberReport.Moneyaction = Convert.ToString(r["acount"]) == "" ? "0" : Convert.ToString(r["acount"]);
                        memberReport.Returnpoint = Convert.ToString(r["return_point"]) == "" ? "0" : Convert.ToString(r["return_point"]);
                        memberReport.GroupReturnpoint = Convert.ToString(r["return_point_tuandui"]) == "" ? "0" : Convert.ToString(r["return_point_tuandui"]);

                    }
                    memberReports.Add(memberReport);
                    total++;

                }
                // Pages the complete list in memory. List_UserInfo stays unset when no member rows
                // are found.
                groupReport.List_UserInfo = memberReports.ToPagedList(page, Pagecount);
            }
           
            // This is ceiling division. For example, total 23 with Pagecount 10 gives 2 remainder
            // 3, so 3 pages, while total 20 gives 2. currPage is not limited to totalPage.
            ViewBag.totalPage = (total % Pagecount) != 0 ? total / Pagecount + 1 : total / Pagecount;
            ViewBag.currPage = page;
          
            return View("_GroupUserReport", groupReport);
        }
        /// <summary>
        /// Shell page for the team betting log. It only passes the page, user and month labels to
        /// the view.
        /// </summary>
        public ActionResult GroupBettingLog(string userId, int page = 1)
        {
            serverUser_sub ss = new serverUser_sub();
            if (!ss.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            userClass user = ss.GetUser();
            if (user.user_type == userClass.UserType.NormalMember)
            {
                //记录可疑行为
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }

            if (page <= 0)
                page = 1;


            ViewBag.Page = page;
            ViewBag.UserID = userId;
            // The year and month come from the same shifted date, so in January the previous month
            // reads as December of the previous year.
            ViewBag.lastmonth = string.Format("{0}年{1}月", DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month);
            ViewBag.beforemonth = string.Format("{0}年{1}月", DateTime.Now.AddMonths(-2).Year, DateTime.Now.AddMonths(-2).Month);
            return View("GroupBettingLog");
        }
        /// <summary>
        /// Partial view listing one page of an agent's downline, plus the chain of accounts from
        /// the logged-in user to that agent.
        /// </summary>
        public ActionResult _GroupBettingLog(string userId, string upUserId, int page = 1)
        {
            string token = CSession.GetToken(this);
            serverUser_sub ss = new serverUser_sub();
            if (!ss.CheckLoginStatus(token))
            {
                return Redirect("/home/login");
            }
            userClass user = ss.GetUser();
            if (user.user_type == userClass.UserType.NormalMember)
            {
                //记录可疑行为
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                return null;
            }
            if (page <= 0)
                page = 1;
            var model = new VM_GroupUser();
            // A different upUserId switches the list to that agent. Otherwise the caller's own id
            // is used and is also written back into upUserId, because GetUsers and the upline
            // lookup below both read it.
            if (!string.IsNullOrWhiteSpace(upUserId) && user.user_id != upUserId)
            {
                model.Current_UpUserID = upUserId;//当前显示的代理账号
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    model.Current_UserID = userId;

                }
            }
            else
            {
                model.Current_UpUserID = user.user_id;
                upUserId = user.user_id;
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    model.Current_UserID = userId;

                }
            }
            // Asks for one page of Pagecount users under upUserId, optionally filtered by userId.
            RecordPager Groupuser = GetUsers(token, Pagecount, page, userId, upUserId);
            //代理用户

            model._Groupuser = Groupuser;
            #region 查找父级代理信息

            List<string> uplist = new List<string>();
            var loginUserId = ss.GetUser().user_id;
            // The upline chain is looked up only when viewing another agent. For the caller's own
            // list the breadcrumb holds just the caller.
            if (!loginUserId.Equals(upUserId))
            {
                uplist = new CDBUser().GetUpUserByUserID(uplist, loginUserId, upUserId);
            }

            uplist.Add(loginUserId);
            // The logged-in user was appended last, so after the reverse it comes first in the
            // breadcrumb.
            uplist.Reverse();//顺序反转

            model.List_Up_User = uplist;
            #endregion

            return View("_GroupBettingLog", model);
        }
        /// <summary>
        /// Shell page for the team balance log, rendered with the default view for this action.
        /// </summary>
        public ActionResult GroupBalanceLog(string userId = "", int page = 1)
        {
            serverUser_sub ss = new serverUser_sub();
            if (!ss.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            userClass user = ss.GetUser();
            if (user.user_type == userClass.UserType.NormalMember)
            {
                //记录可疑行为
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }

            if (page <= 0)
                page = 1;
            ViewBag.UserID = userId;
            ViewBag.Page = page;
            ViewBag.lastmonth = string.Format("{0}年{1}月", DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month);
            ViewBag.beforemonth = string.Format("{0}年{1}月", DateTime.Now.AddMonths(-2).Year, DateTime.Now.AddMonths(-2).Month);
            return View();
        }
        /// <summary>
        /// Partial view with one page of balance changes for userId. It uses the same subtree rule
        /// as _GroupUserReport and returns null when that rule fails. The page size is
        /// GetMoneyOrder's default of 15, not Pagecount.
        /// </summary>
        public ActionResult _GroupBalanceLogDetail(string userId, string dateType, int pageIndex = 1)
        {
            serverUser_sub ss = new serverUser_sub();
            if (!ss.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            userClass user = ss.GetUser();
            if (user.user_type == userClass.UserType.NormalMember)
            {
                //记录可疑行为
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                return null;
            }

            if (pageIndex <= 0)
                pageIndex = 1;
            //只能查看自己和下级
            if (user.user_id != userId && !new CDBUser().IsUserUpChildren(userId, user.user_id))
            {
                return null;
            }

            DateTime beginDate, endDate;
            // dateType is turned into a begin and end date. Those dates then choose the monthly
            // tables and bound the query inside them.
            GetDatePeriodByDateType(dateType, out beginDate, out endDate);
            string firstTable = string.Empty;
            string secondTable = string.Empty;
            GetTableNameByDate("money_order_", beginDate, endDate, out firstTable, out secondTable);

            var recordPager = GetMoneyOrder(userId, firstTable, secondTable, beginDate, endDate, pageIndex);


            return View("_GroupBalanceLogDetail", recordPager);
        }
        /// <summary>
        /// 获取账变订单
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="table_1"></param>
        /// <param name="table_2"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public RecordPager GetMoneyOrder(string userId, string table_1, string table_2, DateTime beginDate, DateTime endDate, int pageIndex = 1, int pageSize = 15)
        {
            // Checks the login again. Callers must handle a null result.
            if (!new serverUser_sub().CheckLoginStatus(CSession.GetToken(this)))
            {
                return null;
            }
            if (pageIndex <= 0)
                pageIndex = 1;

            RecordPager recordPager = new RecordPager();
            recordPager.PageIndex = pageIndex;
            // The requested page size is stored before pageSize is cut down below, so the view
            // sees the size asked for.
            recordPager.PageSize = pageSize;
            recordPager.GroupMoneyOrder = new List<Money_order_model>();
            ClsDatabase.CDBMoney_order moneyOrderDAL = new CDBMoney_order();

            //先查询开始日期所在月份
            DataTable dtMoneyOrder = moneyOrderDAL.GetOrderByUserIDAndPeriod(userId, table_1, beginDate, endDate, pageIndex, pageSize);
            // At this point TotalRecords holds only table_1's count, and the skip calculation
            // needs it in that form.
            recordPager.TotalRecords = moneyOrderDAL.GetOrderCountByUserIDandPeriod(userId, table_1, beginDate, endDate);
            int count = dtMoneyOrder.Rows.Count;
            // The second month is read only when there is a second table and the first table could
            // not fill the page.
            if (!string.IsNullOrWhiteSpace(table_2) && count < pageSize)
            {
                //如果第一个月的数据未满一页，则查询下一个月的并合并（跳过前面各页已显示的下一个月的数据）
                int skip = Math.Max(0, (pageIndex - 1) * pageSize - recordPager.TotalRecords);
                // From here pageSize is the number of free slots left on this page.
                pageSize -= count;
                // A single page-1 query of skip + pageSize rows brings back both the rows to
                // discard and the rows wanted.
                DataTable dtMoneyOrder_2 = moneyOrderDAL.GetOrderByUserIDAndPeriod(userId, table_2, beginDate, endDate, 1, skip + pageSize);
                // Rows are dropped from the front one at a time. The loop stops early if table_2
                // returned fewer than skip rows.
                for (int i = 0; i < skip && dtMoneyOrder_2.Rows.Count > 0; i++)
                {
                    dtMoneyOrder_2.Rows.RemoveAt(0);
                }
                // table_2's rows follow table_1's. DataTable.Merge combines rows with matching
                // primary keys when the tables define one.
                dtMoneyOrder.Merge(dtMoneyOrder_2);
                // Once this runs, TotalRecords counts both months, so the page count covers the
                // whole range.
                recordPager.TotalRecords += moneyOrderDAL.GetOrderCountByUserIDandPeriod(userId, table_2, beginDate, endDate);
            }
            //如果满了则后面不需要再查了
            if (dtMoneyOrder.Rows.Count > 0)
            {

                foreach (System.Data.DataRow r in dtMoneyOrder.Rows)
                {
                    // Money values are converted to decimal and date_time is kept as text.
                    recordPager.GroupMoneyOrder.Add(new Money_order_model
                    {
                        user_id = Convert.ToString(r["user_id"]),
                        order_id = Convert.ToString(r["order_id"]),
                        order_bz = Convert.ToString(r["order_bz"]),
                        order_money = Convert.ToDecimal(r["order_money"]),
                        user_money = Convert.ToDecimal(r["user_money"]),
                        money_from = Convert.ToString(r["money_from"]),
                        status = Convert.ToString(r["status"]),
                        date_time = Convert.ToString(r["date_time"])
                    });

                }
            }

            return recordPager;

        }
        /// <summary>
        /// Builds table names as prefix + four-digit year + two-digit month. For example, a begin
        /// date in month 3 of its year gives money_order_ followed by that year and 03. table_2 is
        /// set only when the months differ, and only the begin and end months are named.
        /// </summary>
        private void GetTableNameByDate(string preTableName, DateTime beginDate, DateTime endDate, out string table_1, out string table_2)
        {
            if (beginDate.Month != endDate.Month)
            {
                // Both branches build the same names. The split only labels the cross-year and
                // same-year cases.
                if (beginDate.Year != endDate.Year)
                {
                    //跨年查询
                    table_1 = string.Format("{0}{1}{2}", preTableName, beginDate.Year, beginDate.Month.ToString("00"));
                    table_2 = string.Format("{0}{1}{2}", preTableName, endDate.Year, endDate.Month.ToString("00"));
                    return;
                }
                else
                {
                    //不跨年，但跨月查询
                    table_1 = string.Format("{0}{1}{2}", preTableName, beginDate.Year, beginDate.Month.ToString("00"));
                    table_2 = string.Format("{0}{1}{2}", preTableName, endDate.Year, endDate.Month.ToString("00"));
                    return;
                }
            }
            table_1 = string.Format("{0}{1}{2}", preTableName, beginDate.Year, beginDate.Month.ToString("00"));
            table_2 = string.Empty;
        }
        /// <summary>
        /// Shell page for the team game records. It only passes the page number to the view.
        /// </summary>
        public ActionResult GroupGameRecord(int page = 1)
        {
            serverUser_sub ss = new serverUser_sub();
            if (!ss.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            userClass user = ss.GetUser();
            if (user.user_type == userClass.UserType.NormalMember)
            {
                //记录可疑行为
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }

            if (page <= 0)
                page = 1;


            ViewBag.Page = page;
            return View("GroupGameRecord");
        }
    }
}
