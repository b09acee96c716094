/*
 * Serves the agent pages of a mobile MVC controller: paged lists of downline members, a 15-day
 * chart of summed report values, member reports, and the rebate levels offered when adding a
 * sub-agent. Each action first resolves the logged-in user from the session token, sends
 * unauthenticated callers to login or returns an error, and stops normal members, logging the
 * attempt. Access to another user's downline is gated by IsUnderUser, which walks the user_up
 * chain upward. _GroupUserInfo narrows the requested parent to the caller or a descendant, then
 * delegates to GetUsers, which rechecks login and ancestry before querying. SQL filters are built
 * as parameters on one manageDB command that both the count query and the page query share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using paul;
using paul.user;
using TalviDor.Models;
using TalviDor.Models.ViewModel;
using log4net;
using Utity.Common;
using ClsDatabase;
using Newtonsoft.Json;
using TalviDor;
using paul.services;
using TalviDor.Attribute;
using Utity.Models;
using System.Collections.Concurrent;
using SSC.Redis;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {

        /// <summary>
        /// Passes the requested tab, 1 by default, to the view.
        /// </summary>
        public ActionResult About(int tab = 1)
        {
            ViewBag.tab = tab;
            return View();
        }

        /// <summary>
        /// Returns one page of the direct children of userUp, optionally narrowed to one userId and
        /// to an online value taken from the query string. On a failed login, or when userUp is
        /// neither the caller nor below it, it returns the pager with an empty Users list and
        /// TotalRecords left unset.
        /// </summary>
        [CheckTokenFilter]
        public BraveNo.Entity.RecordPager GetUsers(string token, int pageSize, int pageIndex, string userId, string userUp)
        {
            // Only the upper bound of the page size is clamped; values up to 20 pass through
            // unchanged.
            if (pageSize > 20)
            {
                pageSize = 20;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            // Bounds are 1-based row numbers: pageIndex 2 with pageSize 10 gives start 11 and end
            // 20, matching the row_number values the inner query assigns.
            int start = (pageIndex - 1) * pageSize + 1;
            int end = (pageIndex - 1) * pageSize + pageSize;

            BraveNo.Entity.RecordPager recordPager = new BraveNo.Entity.RecordPager();
            recordPager.PageIndex = pageIndex;
            recordPager.PageSize = pageSize;

            serverLottery server = new serverLottery();
            bool isLogin;
            // The caller's identity used below, from GetUser, comes from this login.
            server.Login(token, out isLogin);

            if (!isLogin)
            {
                recordPager.Users = new List<BraveNo.Entity.User>();
                return recordPager;
            }

            List<BraveNo.Entity.User> users = new List<BraveNo.Entity.User>();
            ssc.system.manageDB mdb = new ssc.system.manageDB();
            string uplevel_username = server.GetUser().user_id;
            // Rejects any userUp that is not the caller or reachable from it by following user_up
            // links, so an agent can list only its own subtree.
            if (!IsUnderUser(uplevel_username, userUp))
            {
                recordPager.Users = new List<BraveNo.Entity.User>();
                return recordPager;
            }
            // Both values are read from the request rather than the method parameters; online is
            // bound as a SQL parameter, while orderbyColumn only selects one of three fixed ORDER
            // BY clauses.
            string onlineType = Request["online"];
            string orderbyColumn = Request["orderbyColumn"];

            string orderby = "";
            if (String.IsNullOrEmpty(orderbyColumn))
            {
                orderbyColumn = "2";
            }

            // "1" orders by login account, "3" by last online time, and every other value,
            // including the default "2", by join date, all descending.
            if (orderbyColumn == "1")
            {
                orderby = " order by a.user_id desc "; //如果是登录账号
            }
            else if (orderbyColumn == "3")
            {
                orderby = " order by a.onlineLastTime desc "; //如果是最近上线时间
            }
            else
            {
                orderby = " order by a.date_time desc "; //如果是加入时间
            }

            // Rows are numbered inside the subquery over the filtered and ordered set, and the
            // outer query keeps the rowId range; user_level is left-joined, so users without a
            // matching level still appear with a null level_value.
            string sql = @"select rowId,id,user_id,user_type,user_up,online,level_value,user_type,user_money,lock,onlineLastTime,onlineLastTime,date_time from (select row_number() over( " + orderby + @") as rowId, a.*, b.level_value from [user] as a 
                            left join user_level as b on a.user_level=b.level_id where ";
            string selectTemp = "";

            // All parameters go on the same command, which later runs both the count and the page
            // query, so the names added here must match the placeholders written into selectTemp.
            mdb.comm.Parameters.Add("@user_up", SqlDbType.NVarChar, 35).Value = userUp;
            // Whether or not userUp is the caller, the filter is the same: direct children of
            // userUp, plus an exact user_id match when userId is not blank.
            if (uplevel_username.Equals(userUp))
            {
                if (!String.IsNullOrWhiteSpace(userId))
                {
                    mdb.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 30).Value = userId;
                    selectTemp = " (user_up=@user_up and user_id=@user_id)";
                }
                else
                {
                    selectTemp = " (user_up=@user_up)";
                }
            }
            else if (!String.IsNullOrWhiteSpace(userId))
            {
                mdb.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 30).Value = userId;
                selectTemp = " (user_up=@user_up and user_id=@user_id)";
            }
            else
            {
                selectTemp = " (user_up=@user_up)";
            }

            // The online value is compared as text exactly as sent; an empty or missing value
            // skips this filter.
            if (!String.IsNullOrEmpty(onlineType))
            {
                mdb.comm.Parameters.Add("@online", SqlDbType.NVarChar).Value = onlineType;
                selectTemp += " and online=@online ";
            }

            // selectTemp closes the inner query's where clause before the outer rowId range is
            // applied.
            sql = sql + selectTemp + @" ) as c where rowId between @start and @end ";
            mdb.comm.Parameters.Add("@start", SqlDbType.Int).Value = start;
            mdb.comm.Parameters.Add("@end", SqlDbType.Int).Value = end;

            ViewData["user_name"] = uplevel_username;

            // 总数量
            string sqlCount = @"SELECT COUNT(id) AS cnt FROM [user] WHERE " + selectTemp;
            // The count reuses selectTemp on the user table alone, so it counts every matching
            // user rather than just this page, with the parameters already bound on the command.
            recordPager.TotalRecords = Convert.ToInt32(mdb.GetScalar(sqlCount));

            // 查询数据
            DataTable dt = mdb.getDataTable(sql);
            int index = 0;

            CDBUser db = new CDBUser();

            foreach (DataRow r in dt.Rows)
            {
                BraveNo.Entity.User member = new BraveNo.Entity.User();

                member.Id = int.Parse(r["id"].ToString());
                string username = r["user_id"].ToString();
                member.Username = username;
                member.Address = "";
                member.UserMoney = 0;
                member.AllMoney = 0;
                member.Online = r["online"].ToString();
                // For users without a level row, level_value is DBNull, whose ToString gives an
                // empty string to string2decimal.
                member.ReturnPoint = CUtil.string2decimal(r["level_value"].ToString());
                member.UserType = Function.GetUserTypeString(r["user_type"].ToString());
                // Game points and available points both come from user_money; freeze points are
                // fixed at zero.
                member.GamePoint = CUtil.string2decimal(r["user_money"].ToString());
                member.AvailablePoint = CUtil.string2decimal(r["user_money"].ToString());
                member.FreezePoint = 0;
                member.NickName = username;
                // Activated is 1 only when the lock column holds exactly 否; any other value,
                // including empty, gives 0.
                member.Activated = r["lock"].ToString() == "否" ? 1 : 0;
                // An empty onlineLastTime reports the current time instead; otherwise
                // DateTime.Parse needs the stored value to be a parseable date.
                if (String.IsNullOrEmpty(r["onlineLastTime"].ToString()))
                {
                    member.LastLogonTime = DateTime.Now;
                }
                else
                {
                    member.LastLogonTime = DateTime.Parse(r["onlineLastTime"].ToString());
                }
                member.LastLogonTimeStr = member.LastLogonTime.ToString("yyyy-MM-dd HH:mm:ss");
                member.LastOnlineTime = DateTime.Now;
                member.dateTime = r["date_time"].ToString();

                // Runs one extra count per returned row; a count of zero sets HasUnderuser to
                // false.
                int childCount = db.GetUserCountByUserup(username);
                member.HasUnderuser = childCount != 0;
                member.ChildCount = childCount;
                member.SortOrder = index;

                member.UserSettings = new List<BraveNo.Entity.UserSetting>();
                member.SocketPort = 0;

                users.Add(member);
            }
            mdb.closeDB();
            recordPager.Users = users;
            return recordPager;
        }

        /// <summary>
        /// Returns true when userId equals ancestorId or ancestorId appears anywhere up its chain
        /// of user_up links. For a chain where C's parent is B and B's parent is A,
        /// IsUnderUser("A", "C") checks C, loads B, then reaches A and returns true. A null or
        /// empty id, or a user with no user_up, ends the walk with false, and the visited set ends
        /// it with false if the chain loops back to an id already seen. Each step builds a new
        /// userClass from the current id.
        /// </summary>
        private static bool IsUnderUser(string ancestorId, string userId)
        {
            HashSet<string> visited = new HashSet<string>();
            string current = userId;
            while (!String.IsNullOrEmpty(current) && visited.Add(current))
            {
                if (current == ancestorId)
                {
                    return true;
                }
                current = new paul.user.userClass(current).user_up;
            }
            return false;
        }

        public ActionResult GroupUserInfo(int page = 1)
        {
            // 检测登录
            serverUser_sub server = new serverUser_sub();
            // Unauthenticated callers are redirected to login; normal members are logged with the
            // requested URL and shown the Forbiden view. This action only checks access and passes
            // the page number to the view, loading no members itself.
            if (!server.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            userClass user = server.GetUser();
            // 阻止会员登陆
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }
            ViewBag.Page = page;
            return View("GroupUserInfo");
        }
        public ActionResult _GroupUserInfo(string userId, string upUserId, int page = 1)
        {
            // Builds the model for one team level: whose children are listed, the page of members,
            // and a list of user ids that starts with the caller.
            string token = CSession.GetToken(this);
            // 检测登录
            serverUser_sub server = new serverUser_sub();
            if (!server.CheckLoginStatus(token))
            {
                return Redirect("/home/login");
            }
            userClass user = server.GetUser();
            // 阻止会员访问
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面", CIP.GetRealIp(Request));
                // After the attempt is logged, normal members get null instead of a view.
                return null;
            }

            CDBUser db = new CDBUser();
            VM_GroupUser vm = new VM_GroupUser();

            // A requested upUserId is used only when it is set, differs from the caller and lies
            // below the caller; otherwise the caller's own children are listed, and upUserId is
            // overwritten so GetUsers and the path below use the caller.
            if (!String.IsNullOrWhiteSpace(upUserId) && user.user_id != upUserId && IsUnderUser(user.user_id, upUserId))
            {
                vm.Current_UpUserID = upUserId;
                if (!String.IsNullOrWhiteSpace(userId))
                {
                    vm.Current_UserID = userId;
                }
            }
            else
            {
                vm.Current_UpUserID = user.user_id;
                upUserId = user.user_id;
                if (!String.IsNullOrWhiteSpace(userId))
                {
                    vm.Current_UserID = userId;
                }
            }

            // GetUsers repeats the login and ancestry checks with the same token; Pagecount is
            // passed as the page size, which GetUsers caps at 20.
            BraveNo.Entity.RecordPager recordPager = GetUsers(token, Pagecount, page, userId, upUserId);

            List<string> upUser_Path = new List<string>();
            string upUser = server.GetUser().user_id;
            // When the caller's own children are listed, the path holds only the caller; otherwise
            // GetUpUserByUserID fills it from the caller and upUserId first.
            if (!upUser.Equals(upUserId))
            {
                upUser_Path = db.GetUpUserByUserID(upUser_Path, upUser, upUserId);
            }
            upUser_Path.Add(upUser);
            // The caller is appended last and the list is then reversed, so the caller's id always
            // ends up first in List_Up_User.
            upUser_Path.Reverse();
            vm.List_Up_User = upUser_Path;
            vm.LoginUserID = user.user_id;
            vm._Groupuser = recordPager;
            return View(vm);
        }
        // 代理管理 - 新增代理
        public ActionResult AddMember()
        {
            // Builds the rebate values an agent may give a new sub-agent, highest first, never
            // below the level value of the user_level configured as DEFAULT_DOWN_USER_LEVEL.
            var server = new serverUser(CSession.GetToken(this));
            // 检测登录
            if (!server.isExist)
            {
                // Without a session user, the nomessage view is returned.
                return View("nomessage");
            }
            // 阻止会员登陆
            if (server.GetUser().user_type == userClass.UserType.NormalMember)
            {
                ViewBag.ActionName = "新增代理";
                ViewData["message"] = "您是会员，无权添加下级";
                return View("_Error");
            }
            // 获取当前用户
            BraveNo.Entity.User userModel = server.GetUserInfoWithoutSetting();
            // The config value is a user_level id and must parse as an integer; its level value
            // becomes the floor minlevel for both loops.
            String default_down_user_level = new CDBSystem_config().GetInfo("DEFAULT_DOWN_USER_LEVEL", false);

            int default_down_user_level_id = Convert.ToInt32(default_down_user_level);
            decimal minlevel = Convert.ToDecimal(new CDBUser_level().getLevelValue(default_down_user_level_id));

            List<decimal> list = new List<decimal>();
            // Decimal steps are exact, so values such as 0.046 compare equal in the Contains check
            // below. Example: an own rebate of 0.048 with minlevel 0.040 adds 0.048, 0.047, 0.046
            // and 0.045 here, and the next loop adds only 0.040.
            for (decimal i = userModel.ReturnPoint; i >= 0.045m; i -= 0.001m)
            {
                if (i >= minlevel)
                    list.Add(i);
            }

            // This band stops at the agent's own rebate, so an agent below 0.045 is offered no
            // level above its own.
            for (decimal i = 0.045m; i >= 0; i -= 0.005m)
            {
                // Contains skips 0.045 when the first loop already added it, so no value is listed
                // twice.
                if (list.Contains(i) == false && i >= minlevel && i <= userModel.ReturnPoint)
                {
                    list.Add(i);
                }
            }
            return View("AddMember", list);
        }

        /**
       *  获取计算数据
       */

        public ActionResult GroupUserStats()
        {
            string token = CSession.GetToken(this);
            // 检测登录
            serverUser_sub server = new serverUser_sub();
            // Builds nine daily series of summed report columns for the logged-in user over the
            // last 15 days, today included, each serialized for the view.
            if (!server.CheckLoginStatus(token))
            {
                return Redirect("/home/login");
            }
            userClass user = server.GetUser();
            // 阻止会员访问
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面", CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }

            GroupAnaysis vm = new GroupAnaysis();

            // 合计时间 15天
            List<decimal> _total_chongzhi = new List<decimal>();
            List<decimal> _total_tixian = new List<decimal>();
            List<decimal> _total_bet = new List<decimal>();
            List<decimal> _total_caijin = new List<decimal>();
            List<decimal> _total_acount = new List<decimal>();
            List<decimal> _total_return_point = new List<decimal>();
            List<decimal> _total_return_point_other = new List<decimal>();
            List<decimal> _total_win = new List<decimal>();
            List<decimal> _total_fenhong = new List<decimal>();

            // 获取15天的日期
            List<String> days = new List<String>();
            // days runs oldest first, from 14 days ago to today, giving exactly 15 labels.
            for (int i = 14; i >= 0; i--)
            {
                days.Add(DateTime.Now.AddDays(-1 * i).ToString("yyyy-MM-dd"));
            }
            vm.Before_15_Days = JsonConvert.SerializeObject(days);

            // 计算开始时间
            string beginDate = System.DateTime.Now.AddDays(-15).ToString("yyyy-MM-dd 00:00:00");
            // 计算结束时间
            string endDate = System.DateTime.Now.ToString("yyyy-MM-dd 23:59:59");
            // 查询当前用户
            paul.user.userClass currentUser = new paul.user.userClass(token, true);
            // 构造查询 结果
            ssc.system.manageDB mdb = new ssc.system.manageDB();
            mdb.comm.Parameters.Clear();

            // 构造SQL参数
            mdb.comm.Parameters.Add("@user_id", SqlDbType.NVarChar).Value = currentUser.user_id;
            // The bounds are passed as formatted strings for SQL Server to compare with date_time;
            // endDate ends at 23:59:59 today.
            mdb.comm.Parameters.AddWithValue("@beginDate", beginDate);
            mdb.comm.Parameters.AddWithValue("@endDate", endDate);

            string sql = "";

            // CONVERT with style 120, cut to 10 characters, yields yyyy-MM-dd keys in the same
            // format as days, which lets the lookup below match each day by string.
            sql = @"SELECT CONVERT(VARCHAR(10),date_time,120) AS date_time,SUM(chongzhi_tuandui) AS chongzhi,SUM(tixian_tuandui) AS tixian,SUM(bet_tuandui) AS bet,SUM(caijin_tuandui) AS caijin,SUM(acount_tuandui) AS acount,SUM(return_point_tuandui) AS return_point,SUM(return_point_other) AS return_point_other,SUM(fenhong_tuandui) as fenhong FROM report WHERE [user_id]=@user_id AND date_time BETWEEN @beginDate AND @endDate GROUP BY CONVERT(VARCHAR(10),date_time,120);";


            DataTable dt = mdb.getDataTable(sql);

            foreach (string item in days)
            {
                // Each day is looked up in memory; a day with no report row adds 0 to every
                // series, so all nine lists stay 15 long and aligned with Before_15_Days.
                DataRow[] dayRows = dt.Select("date_time='" + item + "'");
                if (dayRows.Count() > 0)
                {
                    _total_chongzhi.Add((CUtil.string2decimal(dayRows[0]["chongzhi"].ToString())));
                    _total_tixian.Add((CUtil.string2decimal(dayRows[0]["tixian"].ToString())));
                    _total_bet.Add((CUtil.string2decimal(dayRows[0]["bet"].ToString())));
                    _total_return_point.Add((CUtil.string2decimal(dayRows[0]["return_point"].ToString())));
                    _total_return_point_other.Add((CUtil.string2decimal(dayRows[0]["return_point_other"].ToString())));
                    _total_caijin.Add((CUtil.string2decimal(dayRows[0]["caijin"].ToString())));
                    _total_acount.Add((CUtil.string2decimal(dayRows[0]["acount"].ToString())));
                    _total_win.Add((CUtil.string2decimal(dayRows[0]["acount"].ToString())));
                    _total_fenhong.Add((CUtil.string2decimal(dayRows[0]["fenhong"].ToString())));
                }
                else
                {
                    _total_chongzhi.Add(0);
                    _total_tixian.Add(0);
                    _total_bet.Add(0);
                    _total_return_point.Add(0);
                    _total_return_point_other.Add(0);
                    _total_caijin.Add(0);
                    _total_acount.Add(0);
                    _total_win.Add(0);
                    _total_fenhong.Add(0);
                }
            }

            // Each series becomes a JSON object holding a display name and its data array, in the
            // same day order as Before_15_Days.
            vm.TopUp = JsonConvert.SerializeObject(new { name = "充值", data = _total_chongzhi });
            vm.Withdraw = JsonConvert.SerializeObject(new { name = "提现", data = _total_tixian });
            vm.ServiceFee = JsonConvert.SerializeObject(new { name = "佣金", data = _total_caijin });
            vm.Bet = JsonConvert.SerializeObject(new { name = "投注", data = _total_bet });
            vm.ReturnPoint = JsonConvert.SerializeObject(new { name = "返点", data = _total_return_point });
            vm.ReturnPointOther = JsonConvert.SerializeObject(new { name = "其他返点", data = _total_return_point_other });
            vm.Win = JsonConvert.SerializeObject(new { name = "派奖", data = _total_win });
            vm.ProfitLoss = JsonConvert.SerializeObject(new { name = "盈亏", data = _total_acount });
            vm.Fenhong = JsonConvert.SerializeObject(new { name = "分红", data = _total_fenhong });

            return View("GroupUserStats", vm);
        }

        /**
        *  计算所有会员的 注码总合 中奖总合 总计
        */
        public ActionResult GroupReport()
        {

            serverUser_sub server = new serverUser_sub();
            // Checks access only and hands the caller's id to the view; no report data is loaded
            // here.
            if (!server.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            userClass user = server.GetUser();
            // 管理员会员 阻止会员访问
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }

            ViewData["UserId"] = user.user_id;
            return View("GroupReport");

        }
        /*
         * 
         加载会员报表
        
        */
        public ActionResult _GroupReport(
            string userId,
            string UpUserID,
            string begin_date,
            string end_date,
            int page = 1)
        {
            string token = CSession.GetToken(this);

            bool isLogin;

            serverUser_sub server = new serverUser_sub();
            // An expired login returns an inline HTML message instead of a redirect.
            server.Login(token, out isLogin);

            // 重新登录
            if (!isLogin)
            {
                return Content("<h4 class='text-center red'>登录已过期，请重新登录！</h4>");
            }

            userClass user = server.GetUser();
            // 管理员会员 阻止会员访问
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, CIP.GetRealIp(Request));
                return null;
            }
            // up_user is loaded from userId as passed, before a blank userId is replaced by the
            // caller's id.
            paul.user.userClass up_user = new paul.user.userClass(userId);

            if (String.IsNullOrWhiteSpace(userId))
            {
                userId = user.user_id;
            }
            // 分割登录 查询会员
            if (userId != user.user_id && up_user.user_up != user.user_id)
            {
                // Allowed targets are the caller and its direct children only: a grandchild's
                // user_up is not the caller, so it gets null here, unlike the full-chain check in
                // IsUnderUser.
                return null;
            }

            // Page numbers below 1 become 1.
            if (page <= 0)
            {
                page = 1;
            }

            // Both dates default to today, also when a date will not parse.
            DateTime begin_time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            DateTime parsed;
            // The time of day is appended before parsing, so a bare date gives midnight for the
            // start and 23:59:59 for the end; a blank or unparseable value keeps today's bound.
            if (!string.IsNullOrEmpty(begin_date) && DateTime.TryParse(begin_date + " 00:00:00", out parsed))
            {
                begin_time = parsed;
            }
            DateTime end_time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            if (!string.IsNullOrEmpty(end_date) && DateTime.TryParse(end_date + " 23:59:59", out parsed))
            {
                end_time = parsed;
            }

            // 数据库查询

            // 类似于面包屑索引

            CDBReport db = new CDBReport();
            // Loads the report for userId over the chosen range, passing the page number through.
            ReportPage vm = db.loadUserReoports(userId, "", begin_time, end_time, 15, page);

            List<string> upUser_Path = new List<string>();
            // The path holds only the caller's id, whichever user is reported.
            upUser_Path.Add(user.user_id);
            vm.upUser_Path = upUser_Path;

            return View("_GroupReport", vm);
        }


        // 多代理 查看会员统计
        // *  账号 | 出款 | 投注 | 打码 | 往来 | 入款 | 盈利 | 反水 | 返点 | 分红 | 优惠|备注|管理|
        [CheckTokenFilter]
        public ActionResult GroupUserReport(string userId = "")
        {
            // 检查登录
            serverUser_sub server = new serverUser_sub();
            // Besides the token filter, the session login is checked again here before the member
            // check.
            if (!server.CheckLoginStatus(CSession.GetToken(this)))
            {
                return Redirect("/home/login");
            }
            // 阻止会员查看代理页面
            userClass user = server.GetUser();
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, CIP.GetRealIp(Request));
                ViewBag.Message = "抱歉，您无法访问此页面！";
                return View("Forbiden");
            }

            // A blank userId defaults to the caller, and the chosen id is handed to the view.
            if (String.IsNullOrWhiteSpace(userId))
            {
                userId = user.user_id;
            }
            ViewBag.UserID = userId;



            return View("GroupUserReport");
        }
    }
}
