/*
 * Serves agent-only mobile pages that list a downline's users and their bet records, plus the
 * signed-in user's own profile. Each action first resolves the session token to a user and stops
 * callers who are not logged in. The group-record actions also turn away normal members after
 * logging a suspicious-behaviour entry. _GroupUserGameRecord does the heavy work:
 * GetDatePeriodByDateType turns a date code into a start and end time, GetTableNameByDate picks
 * the bet tables, and each matched user's rows are read from that user's server zone and flattened
 * into one paged list. GroupUserGameRecord only builds the filter page and its lottery dropdown.
 */
using ClsDatabase;
using paul.SLApi;
using paul.user;
using SSCMobile.Models;
using StackExchange.Exceptional;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using Utity;
using BraveNo.Entity;
using PagedList;
using paul.services;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        /// <summary>
        /// Renders one page of users under a chosen upline, together with the chain of uplines from
        /// the logged-in user down to it.
        /// </summary>
        public ActionResult _GroupGameRecord(string userId, string UpUserID, int page = 1)
        {
            string token = CSession.GetToken(this);
            serverUser_sub sub = new serverUser_sub();
            if (!sub.CheckLoginStatus(token))
            {
                return Redirect("/home/login");
            }
            userClass user = sub.GetUser(); //获取用户
            // A normal member gets a log line with the request URL and real IP, then a null
            // result, which MVC sends back as an empty response.
            if (user.user_type == userClass.UserType.NormalMember)
            {                
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                return null;
            }
            // A zero or negative page number is treated as the first page.
            if (page <= 0) page = 1;
            CDBUser dbUser = new CDBUser();
            TalviDor.Models.ViewModel.VM_GroupUser _VM_GroupUser = new TalviDor.Models.ViewModel.VM_GroupUser();
            // An UpUserID other than the caller's own id is kept as the upline being browsed. A
            // blank value or the caller's own id falls back to the caller, and UpUserID is
            // overwritten so GetUsers and the upline chain below use the resolved value.
            if (!string.IsNullOrWhiteSpace(UpUserID) && user.user_id != UpUserID)
            {
                _VM_GroupUser.Current_UpUserID = UpUserID;
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    _VM_GroupUser.Current_UserID = userId;
                }
            }
            else
            {
                _VM_GroupUser.Current_UpUserID = user.user_id;
                UpUserID = user.user_id;
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    _VM_GroupUser.Current_UserID = userId;
                }
            }

            // The page is fetched with the same token, page size Pagecount and the resolved
            // upline, then attached to the view model.
            RecordPager recordPager = GetUsers(token, Pagecount, page, userId, UpUserID);            
            _VM_GroupUser._Groupuser = recordPager;


            List<string> userList = new List<string>();
            string loginId=sub.GetUser().user_id;
            // When browsing below the caller, GetUpUserByUserID fills the list with the ids that
            // lie between the login id and the target. The login id is added last and the list is
            // reversed, so the logged-in user always ends up at index 0.
            if (!loginId.Equals(UpUserID))
            {
               userList= dbUser.GetUpUserByUserID(userList, loginId, UpUserID);               
            }
            userList.Add(loginId);
            userList.Reverse();
            _VM_GroupUser.List_Up_User = userList;
            return View("_GroupGameRecord", _VM_GroupUser);
        }


        /// <summary>
        /// 组内用户游戏记录
        /// </summary>
        /// <returns></returns>
        [TalviDor.Attribute.CheckTokenFilter]
        public ActionResult GroupUserGameRecord(string userId,  int page =1, string lotteryId = "")
        {
            string token = CSession.GetToken(this);
            serverUser_sub sub = new serverUser_sub();
            bool bOnline_Offline = false;
            // Unlike _GroupGameRecord, this action checks the session through Login's out flag and
            // redirects when it comes back false. Normal members then get the Forbiden view with a
            // message instead of an empty result.
            sub.Login(token, out bOnline_Offline);
            if (!bOnline_Offline)
            {
                return Redirect("/home/login");
            }
            userClass user = sub.GetUser(); //获取用户
            if (user.user_type == userClass.UserType.NormalMember)
            {
                ClsDatabase.CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }
            if (page <= 0) page = 1;
            ViewBag.Current_UserID = userId;
            ViewBag.Page = page;
            // The labels come from the current month minus one and minus two. In January they read
            // December and November of the previous year, because Year is also taken from the
            // shifted date.
            ViewBag.lastmonth = string.Format("{0}年{1}月", DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month);
            ViewBag.beforemonth = string.Format("{0}年{1}月", DateTime.Now.AddMonths(-2).Year, DateTime.Now.AddMonths(-2).Month);
            BetRecord _betRecord = new BetRecord();
            ssc.system.settingClass st_SettingClass = new ssc.system.settingClass();
            int iLen = st_SettingClass.lotteryNamerray.Length;
            var lotteryInfo = new List<SelectListItem>();
            lotteryInfo.Add(new SelectListItem() { Text = "所有彩种", Value = "" });
            // The dropdown starts with an "all lotteries" item whose value is empty, then holds
            // values 1 to iLen mapped to lotteryNamerray[i-1], so lottery ids are 1-based. With
            // three names the values are "", "1", "2" and "3", and the item whose value string
            // equals lotteryId is marked selected.
            for (int i = 1; i <= iLen; i++)
            {
                lotteryInfo.Add(new SelectListItem() { Text = st_SettingClass.lotteryNamerray[i - 1], Value = i.ToString(), Selected = i.ToString().Equals(lotteryId) });
            }


            _betRecord.lotteryInfo = lotteryInfo;
            return View("GroupUserGameRecord", _betRecord);
        }

        /// <summary>
        /// 用户游戏记录
        /// </summary>
        /// <returns></returns>
        [TalviDor.Attribute.CheckTokenFilter]
        public ActionResult _GroupUserGameRecord(string lotteryId = "1", string userId = "", int page = 1, string dateType = "1", string status = "")
        {
            // Builds the bet records for the users matched by userId under the caller. With no
            // arguments it shows lottery "1" over dateType "1", which falls to the today branch of
            // GetDatePeriodByDateType.
            string token = CSession.GetToken(this);
            serverUser_sub sub = new serverUser_sub();
            bool bOnline_Offline = false;
            sub.Login(token, out bOnline_Offline);
            if (!bOnline_Offline)
            {
                // Callers who are offline, and normal members below, get a null result, which
                // renders as empty content.
                return null;
            }
            userClass user = sub.GetUser(); //获取用户
            if (user.user_type == userClass.UserType.NormalMember)
            {
                ClsDatabase.CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, Utity.Common.CIP.GetRealIp(Request));
                return null;
            }
            if (page <= 0) page = 1;
            ViewBag.Current_UserID = userId;
           
            List<BetWinnerData_Json> records = new List<BetWinnerData_Json>();
            BetWinnerData_Json record = null;

            ssc.system.manageDB db = new ssc.system.manageDB();

            DateTime dtStart, dtEnd; //时间范围
            // The boolean result is ignored, since GetDatePeriodByDateType returns true on every
            // path.
            GetDatePeriodByDateType(dateType, out dtStart, out dtEnd);
            // Each returned row supplies a user_id and a server_zone. userId is reassigned per
            // row, so every query uses the row's id rather than the request argument.
            DataTable dt = new ClsDatabase.CDBUser().GetUserByUserID(userId, user.user_id);            
            int total = 0;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    userId = Convert.ToString(item["user_id"]);
                    // The single db object is reused for every user: its connection string
                    // switches to that user's server zone, and its parameters are cleared first so
                    // values from the previous user do not pile up.
                    db.connString = CUser_lottery_pan.GetConnectionString(Convert.ToString(item["server_zone"]));
                    db.comm.Parameters.Clear();
                    db.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = userId;
                    db.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = dtStart;
                    db.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = dtEnd;                    
                    db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = lotteryId;
                    db.comm.Parameters.Add("@status", SqlDbType.NVarChar).Value = status;
                    string tablename_manage = string.Empty, tablename_his = string.Empty;
                    // The current-table name is always used. The history name is queried only when
                    // it is non-blank, and its rows are merged into the same table.
                    GetTableNameByDate("lottery_bet_", dtStart, dtEnd, out tablename_manage, out tablename_his);
                    // All five parameters are always added, but the status and lottery filters are
                    // appended to the SQL only when their values are non-blank.
                    string sql = "SELECT [user_id],order_id,lottery_type,bet_content,expect_number,date_time,bet_record,bet_record_bz,reward,[status],open_number from " + tablename_manage + " where user_id=@user_id and date_time between @startDate and @endDate ";
                    if (!string.IsNullOrWhiteSpace(status))
                    {
                        sql += "AND status=@status ";
                    }
                    if (!string.IsNullOrWhiteSpace(lotteryId))
                    {
                        sql += "and lottery_type=@lottery_type ";
                    }
                    DataTable dtBets = db.getDataTable(sql);

                    if (!string.IsNullOrWhiteSpace(tablename_his))
                    {
                        sql = "select [user_id],order_id,lottery_type,bet_content,expect_number,date_time,bet_record,reward,[status],open_number from " + tablename_his + " where user_id=@user_id and date_time between @startDate and @endDate ";
                        if (!string.IsNullOrWhiteSpace(status))
                        {
                            sql += "and status=@status ";
                        }
                        if (!string.IsNullOrWhiteSpace(lotteryId))
                        {
                            sql += "and lottery_type=@lottery_type ";
                        }
                        dtBets.Merge(db.getDataTable(sql));
                    }
                    if (dtBets != null && dtBets.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtBets.Rows)
                        {
                            record = new BetWinnerData_Json();
                            record.UserName = Convert.ToString(row["user_id"]);
                            record.LotteryType = CMobileUtil.GetLotteryName(Convert.ToInt32(row["lottery_type"]));
                            record.OrderID = Convert.ToString(row["order_id"]);

                            // Only the first comma-separated part of bet_record_bz is looked at.
                            // If it contains 撤单, the text after its first ')' is shown, so
                            // "(撤单)abc" becomes "abc". If it differs from bet_content, both are
                            // joined, so source "y" and part "x" give "y - x". Otherwise
                            // bet_content is shown alone.
                            string[] itemContent = Convert.ToString(row["bet_record_bz"]).Split(',');
                            string srcContent = Convert.ToString(row["bet_content"]);
                            if (itemContent.Length > 0 && !itemContent[0].Equals(srcContent))
                            {
                                if (itemContent[0].IndexOf("撤单") >= 0)
                                {
                                    record.BetContent = itemContent[0].Split(')')[1];
                                }
                                else if (!itemContent[0].Equals(srcContent))
                                    record.BetContent = string.Format("{0} - {1}", srcContent, itemContent[0]);
                                else
                                    record.BetContent = srcContent;
                            }
                            else
                            {
                                record.BetContent = srcContent;
                            }
                            record.ExpectNumber = Convert.ToString(row["expect_number"]);
                            record.date_time = Convert.ToString(row["date_time"]);
                            record.BetTime = Convert.ToDateTime(row["date_time"]).ToString("MM-dd HH:mm:ss");

                            // bet_record is pipe-separated: index 3 is the unit price, index 4 the
                            // total spent, and index 5 an optional content field. The bet count is
                            // total divided by price, so "20" and "2" give "10".
                            string[] result = Convert.ToString(row["bet_record"]).Split('|');

                            // A blank reward counts as 0 for both the amount shown and the win
                            // test below.
                            decimal reward = string.IsNullOrEmpty(row["reward"].ToString()) ? 0 : Convert.ToDecimal(row["reward"]); 
                            record.WinningMoney = reward;
                            
                            record.Content = result.Length > 5 ? result[5] : "";
                            record.BetMoney = result[4];
                            record.BetCount = Convert.ToString(Convert.ToDecimal(result[4]) / Convert.ToDecimal(result[3]));//，花费总额/单价=注数。

                            // A status of 是 marks a settled bet. Among settled bets, an empty
                            // open_number reads as cancelled, a positive reward as won, and
                            // anything else as not won. Any other status shows as unsettled.
                            if ("是".Equals(Convert.ToString(row["status"])))
                            {
                                record.WinStatus = string.IsNullOrEmpty(row["open_number"].ToString()) ? "已撤单" : (reward > 0 ? "已中奖" : "未中奖");
                            }
                            else
                            {
                                record.WinStatus = "未结算";
                            }
                            records.Add(record);
                            total++;
                        }
                    }
                }
            }
            // The page count is total divided by Pagecount, rounded up: 25 records with Pagecount
            // 10 give 3 pages. Every matching row for every user is loaded before ToPagedList
            // takes the requested slice.
            ViewBag.totalPage = total % Pagecount == 0 ? total / Pagecount : total / Pagecount + 1;
            ViewBag.currPage = page;
            return View("_GroupUserGameRecord", records.ToPagedList(page, Pagecount));
        }

        /// <summary>
        /// Maps codes 2 to 7 to yesterday, the day before, this week, this month, last month and
        /// the month before. Any other code, "1" included, means today. Each start is midnight and
        /// each end is 23:59:59 by the local clock. Dates go through ToShortDateString and back
        /// through Convert.ToDateTime, which relies on both using the current culture.
        /// </summary>
        public bool GetDatePeriodByDateType(string dateType, out DateTime beginDate, out DateTime endDate)
        {
            if (dateType == "2")//昨天
            {
                beginDate = Convert.ToDateTime(string.Format("{0} 00:00:00", DateTime.Now.AddDays(-1).ToShortDateString()));
                endDate = Convert.ToDateTime(string.Format("{0} 23:59:59", DateTime.Now.AddDays(-1).ToShortDateString()));
            }
            else if (dateType == "3") //前天
            {
                beginDate = Convert.ToDateTime(string.Format("{0} 00:00:00", DateTime.Now.AddDays(-2).ToShortDateString()));
                endDate = Convert.ToDateTime(string.Format("{0} 23:59:59", DateTime.Now.AddDays(-2).ToShortDateString()));
            }
            else if (dateType == "4") //本周
            {
                System.DateTime now = System.DateTime.Now;
                // Weeks start on Monday, with Sunday counted as day 7. On a Wednesday dayOfWeek is
                // 3, so the range runs from now minus 2 days (Monday) to now plus 4 days (Sunday).
                int dayOfWeek = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
                beginDate = Convert.ToDateTime(now.AddDays(-dayOfWeek + 1).ToShortDateString() + " 00:00:00");
                endDate = Convert.ToDateTime(now.AddDays(6 - dayOfWeek + 1).ToShortDateString() + " 23:59:59");
            }
            else if (dateType == "5")//本月
            {
                int month = DateTime.Now.Month;
                // This month runs from the first of the month to the end of today, not to the
                // month's last day.
                beginDate = Convert.ToDateTime(string.Format("{0}-{1}-01 00:00:00", DateTime.Now.Year, month));
                endDate = Convert.ToDateTime(string.Format("{0} 23:59:59", DateTime.Now.ToShortDateString()));
            }
            else if (dateType == "6") //上月
            {
                int month = DateTime.Now.AddMonths(-1).Month;
                // The last day of the previous month is the day before the first of the current
                // month; in March that is the 28th or 29th of February. The start uses the year of
                // AddMonths(-1), so in January it lands in December of the year before.
                var now=new System.DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                var prevMonthLastDay = now.AddDays(-1);
                beginDate = Convert.ToDateTime(string.Format("{0}-{1}-01 00:00:00", DateTime.Now.AddMonths(-1).Year, month));
                endDate = Convert.ToDateTime(string.Format("{0}-{1}-{2} 23:59:59", prevMonthLastDay.Year, prevMonthLastDay.Month, prevMonthLastDay.Day));
            }
            else if (dateType == "7") //上上月
            {
                int month = DateTime.Now.AddMonths(-2).Month;
                // The same rule is shifted back one month: the day before the first of last month
                // is the last day of the month before it.
                var now = new System.DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
                var prevMonthLastDay = now.AddDays(-1);
                beginDate = Convert.ToDateTime(string.Format("{0}-{1}-01 00:00:00", DateTime.Now.AddMonths(-2).Year, month));
                endDate = Convert.ToDateTime(string.Format("{0}-{1}-{2} 23:59:59", prevMonthLastDay.Year, prevMonthLastDay.Month, prevMonthLastDay.Day));
            }
            else
            {
                beginDate = Convert.ToDateTime(string.Format("{0} 00:00:00", DateTime.Now.ToShortDateString()));//今天
                endDate = Convert.ToDateTime(string.Format("{0} 23:59:59", DateTime.Now.ToShortDateString()));
            }
            return true;
        }

        /// <summary>
        /// Shows the logged-in user's profile. An offline caller gets the login view rendered in
        /// place rather than a redirect.
        /// </summary>
        public ActionResult UserInfo()
        {
            string token = CSession.GetToken(this);
            serverUser_sub sub = new serverUser_sub();
            bool bOnline_Offline = false;
            sub.Login(token, out bOnline_Offline);
            if (!bOnline_Offline)
            {
                return View("login");
            }
            userClass user = sub.GetUser(); //获取用户
            // The bank number and account holder are passed through CStaticUtitl's formatting
            // helpers before the user object reaches the view.
            user.bank_number = CStaticUtitl.FormatBank_Number(user.bank_number);
            user.bank_user = CStaticUtitl.FormatBank_user(user.bank_user);
            return View("UserInfo", user);
        }
    }
}
