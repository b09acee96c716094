/*
 * Collects report data for a logged-in user: period totals over the report table, lottery draw
 * history, paged money-order lists and a paged per-user profit and loss summary. Each method first
 * logs in with the session token through a service object and returns early when that fails.
 * Methods taking eUsername also stop unless it is empty, equals the caller's user_id, or
 * CDBUser.IsUserUpChildren accepts it for the caller. Queries run through a manageDB whose command
 * parameters are added before any SQL text is run and are then shared by every query in that
 * method. Results reach the view through ViewDataDictionary entries and, for the paged methods, a
 * returned RecordPager carrying page size, page index and total count.
 */
using ClsDatabase;
using TalviDor.Models;
using paul;
using paul.services;
using SSCMobile.Models;
using ssc;
using ssc.system;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using Utity.Common;
using BraveNo.Entity;
namespace SSCMobile.Controllers
{
    /// <summary>
    /// Holds no fields; each call creates its own login service and manageDB, so nothing carries
    /// over between calls.
    /// </summary>
    public class CGameReport
    {
        /// <summary>
        /// 游戏总计
        /// </summary>
        /// <param name="token">Session中保存的token</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <param name="ViewData">视图数据</param>
        public void GetSum(string token, DateTime startDate, DateTime endDate, ViewDataDictionary ViewData)
        {
            serverLottery api = new serverLottery();
            bool loggedIn;
            // Login reports success through the out flag; the user object from GetUser is used
            // only after this succeeds.
            api.Login(token, out loggedIn);
            // On a failed login no ViewData key is written at all, so the view sees none of
            // MAgentReport, starttime or endtime.
            if (!loggedIn) return;

            manageDB select = new manageDB();
            // These three parameters are attached to select.comm once and are reused by the
            // aggregate query and all three getRecordQuantity calls below, so their names must
            // match every SQL string in this method.
            select.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = api.GetUser().user_id;
            select.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startDate;
            select.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            // BETWEEN includes both ends, so rows stamped exactly at startDate or endDate are
            // counted.
            string strWHERE = "WHERE [user_id]=@user_id AND date_time BETWEEN @startDate AND @endDate";
            string sql = "SELECT COUNT(*) AS cnt,SUM([bet]) AS bet\r\n          ,SUM([bet_tuandui]) AS [bet_tuandui]\r\n          ,SUM([return_point]) AS [return_point]\r\n          ,SUM([return_point_tuandui]) AS [return_point_tuandui]\r\n          ,SUM([acount]) AS [acount]\r\n          ,SUM([acount_tuandui]) AS [acount_tuandui]\r\n          ,SUM([return_point_other]) AS [return_point_other]\r\n          ,SUM([return_point_other_tuandui]) AS [return_point_other_tuandui]\r\n          ,SUM([chongzhi]) AS [chongzhi]\r\n          ,SUM([chongzhi_tuandui]) AS [chongzhi_tuandui]\r\n          ,SUM([tixian]) AS [tixian]\r\n          ,SUM([tixian_tuandui]) AS [tixian_tuandui]\r\n          ,SUM([caijin]) AS [caijin]\r\n          ,SUM([caijin_tuandui]) AS [caijin_tuandui]\r\n          ,SUM([fenhong_tuandui]) AS [fenhong_tuandui] FROM [report] " + strWHERE;
            // An aggregate with no GROUP BY returns one row even when nothing matches; the SUM
            // columns are then DBNull, and ToString turns them into empty strings before
            // CUtil.string2decimal sees them.
            DataTable dt = select.getDataTable(sql);

            MAgentReport agent = new MAgentReport();
            // When the table has no row, agent keeps its default field values.
            if (dt.Rows.Count > 0)
            {
                agent.bet = CUtil.string2decimal(dt.Rows[0]["bet"].ToString());
                agent.bet_tuandui = CUtil.string2decimal(dt.Rows[0]["bet_tuandui"].ToString());
                agent.return_point = CUtil.string2decimal(dt.Rows[0]["return_point"].ToString());
                agent.return_point_tuandui = CUtil.string2decimal(dt.Rows[0]["return_point_tuandui"].ToString());
                agent.acount = CUtil.string2decimal(dt.Rows[0]["acount"].ToString());
                agent.acount_tuandui = CUtil.string2decimal(dt.Rows[0]["acount_tuandui"].ToString());
                agent.return_point_other = CUtil.string2decimal(dt.Rows[0]["return_point_other"].ToString());
                agent.return_point_other_tuandui = CUtil.string2decimal(dt.Rows[0]["return_point_other_tuandui"].ToString());
                agent.chongzhi = CUtil.string2decimal(dt.Rows[0]["chongzhi"].ToString());
                agent.chongzhi_tuandui = CUtil.string2decimal(dt.Rows[0]["chongzhi_tuandui"].ToString());
                agent.tixian = CUtil.string2decimal(dt.Rows[0]["tixian"].ToString());
                agent.tixian_tuandui = CUtil.string2decimal(dt.Rows[0]["tixian_tuandui"].ToString());
                agent.caijin = CUtil.string2decimal(dt.Rows[0]["caijin"].ToString());
                agent.caijin_tuandui = CUtil.string2decimal(dt.Rows[0]["caijin_tuandui"].ToString());
                agent.fenhong_tuandui = CUtil.string2decimal(dt.Rows[0]["fenhong_tuandui"].ToString());
            }
            // Counts distinct user_ids, among the caller and users whose user_up is the caller,
            // that have report rows in the period; e.g. caller A with children B and C, where only
            // A and C have rows in range, gives "2".
            string sqlt = "SELECT COUNT(*) AS cnt FROM (SELECT DISTINCT a.user_id AS cnt FROM [report] AS a \r\n            WHERE [user_id] IN (SELECT [user_id] FROM [user] WHERE user_up=@user_id OR [user_id]=@user_id) AND date_time BETWEEN @startDate AND @endDate) AS c";
            agent.cnt = select.getRecordQuantity(sqlt).ToString();
            // Counts the caller plus direct children (user_up equals the caller) with no date
            // filter, so it includes users with no report rows.
            agent.user_cnt = select.getRecordQuantity("SELECT COUNT(*) AS cnt FROM [user] WHERE user_up=@user_id OR [user_id]=@user_id").ToString();
            // Same set as user_cnt, limited to users whose own date_time falls in the period.
            agent.new_user_count = select.getRecordQuantity("SELECT COUNT(*) FROM [user] WHERE (user_up=@user_id OR [user_id]=@user_id) AND date_time BETWEEN @startDate AND @endDate").ToString();
            // The dates are stored next to the report so the view can show the period that was
            // queried.
            ViewData["MAgentReport"] = agent;
            ViewData["starttime"] = startDate;
            ViewData["endtime"] = endDate;
        }

        /// <summary>
        /// 开奖历史
        /// </summary>
        /// <param name="token">Session中保存的token</param>
        /// <param name="eUsername">用户ID</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="searchKeyword">查询关键字</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="ViewData">视图数据</param>
        /// <returns>结果对象</returns>
        public RecordPager GetHistory(string token, string eUsername, int pageSize, int pageIndex
            , string searchKeyword, DateTime startDate, DateTime endDate, ViewDataDictionary ViewData)
        {
            // pageSize is capped at 20 but has no lower bound; a pageSize of 0 makes lastRow
            // smaller than firstRow and the page query returns no rows.
            if (pageSize > 20) pageSize = 20;//每页最多为20
            if (pageIndex < 1) pageIndex = 1;//当前页码默认为1
            // firstRow is the 1-based ROW_NUMBER of the first row on the page; pageSize 20 and
            // pageIndex 3 give firstRow 41 and lastRow 60.
            int firstRow = pageSize * (pageIndex - 1) + 1;
            RecordPager myRecordPager = new RecordPager();
            myRecordPager.TotalRecords = 0;
            myRecordPager.PageSize = pageSize;
            myRecordPager.PageIndex = pageIndex;
            // eUsername is wrapped in '&' on both sides, and the same pattern is used by every
            // paged method in this class.
            myRecordPager.UserHierarchy = "&" + eUsername + "&";
            serverLottery api = new serverLottery();
            bool loggedIn;
            api.Login(token, out loggedIn);
            // A failed login returns the pager with TotalRecords 0 and an empty summary list, and
            // ViewData["list"] is never set.
            if (!loggedIn)
            {
                myRecordPager.UserProfitLossSummarys = new List<UserProfitLossSummary>();
                return myRecordPager;
            }

            manageDB select = new manageDB();
            select.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startDate;
            select.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            string strWHERE = " open_time BETWEEN @startDate AND @endDate";
            // A searchKeyword of "0" means all lottery types; any other value is bound as
            // @lottery_type and filters on it.
            if (searchKeyword != "0")
            {
                strWHERE = " lottery_type=@lottery_type AND open_time BETWEEN @startDate AND @endDate ";
                select.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value = searchKeyword;
            }
            string countSql = "SELECT COUNT(id) AS cnt FROM lottery_info WHERE " + strWHERE;
            // TotalRecords counts every matching draw, not just the page, and is what the view
            // pages against.
            myRecordPager.TotalRecords = Convert.ToInt32(select.GetScalar(countSql));

            int lastRow = firstRow + pageSize - 1;
            // Rows are numbered newest open_time first, then the outer query keeps only
            // firstRow..lastRow; the row bounds are ints built into the text, while the filter
            // values stay parameters.
            string sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY open_time DESC) AS rowId,[id],[lottery_type],[expect_number],[open_number],[fenxi],\r\n            [open_time],[accountTimes],[accountTime] FROM [lottery_info] WHERE " + strWHERE + ") AS c WHERE c.rowId BETWEEN " + firstRow + " AND " + lastRow;
            List<Lottery_Info> reportList = new List<Lottery_Info>();
            DataTable dt = select.getDataTable(sql);
            settingClass set = new settingClass();
            foreach (DataRow dr in dt.Rows)
            {
                Lottery_Info lottery = new Lottery_Info();
                // lottery_type is a 1-based index into lotteryNamerray, so type 3 reads element 2;
                // a non-numeric value throws in int.Parse and an out-of-range one throws on the
                // array access.
                int lotteryType = int.Parse(dr["lottery_type"].ToString());
                lottery.lottery_type = set.lotteryNamerray[lotteryType - 1];
                lottery.expect_number = dr["expect_number"].ToString();
                lottery.open_number = dr["open_number"].ToString();
                lottery.open_time = dr["open_time"].ToString();
                reportList.Add(lottery);
            }
            // The connection is closed only after both queries have run.
            select.closeDB();
            ViewData["list"] = reportList;
            return myRecordPager;
        }

        /// <summary>
        /// 资金明细
        /// </summary>
        /// <param name="token">Session中保存的token</param>
        /// <param name="eUsername">用户ID</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="orderType">订单类型</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="ViewData">视图数据</param>
        /// <returns>结果对象</returns>
        public RecordPager GetMoneyOrderList(string token, string eUsername, int pageSize, int pageIndex, int orderType, DateTime startDate, DateTime endDate, ViewDataDictionary ViewData)
        {
            if (pageSize > 20) pageSize = 20;//每页最多为20
            if (pageIndex < 1) pageIndex = 1;//当前页码默认为1
            int firstRow = pageSize * (pageIndex - 1) + 1;
            RecordPager myRecordPager = new RecordPager();
            myRecordPager.TotalRecords = 0;
            myRecordPager.PageSize = pageSize;
            myRecordPager.PageIndex = pageIndex;
            myRecordPager.UserHierarchy = "&" + eUsername + "&";
            serverLottery api = new serverLottery();
            bool loggedIn;
            api.Login(token, out loggedIn);
            // The || and && short-circuits mean GetUser runs only after a successful login;
            // eUsername must be empty, the caller, or a user that IsUserUpChildren accepts for the
            // caller.
            if (!loggedIn || (!string.IsNullOrEmpty(eUsername) && eUsername != api.GetUser().user_id && !new CDBUser().IsUserUpChildren(eUsername, api.GetUser().user_id)))
            {
                myRecordPager.UserProfitLossSummarys = new List<UserProfitLossSummary>();
                return myRecordPager;
            }

            manageDB select = new manageDB();
            // Money orders live behind CConnString.connString_money, so this must be set before
            // any query runs on select.
            select.connString = CConnString.connString_money;
            // An empty eUsername falls back to the caller's own user_id.
            select.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = !string.IsNullOrEmpty(eUsername) ? eUsername : api.GetUser().user_id;
            select.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startDate;
            select.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            // @order_type is always added but only appears in the SQL when orderType is above 0; 0
            // or a negative value lists every order type.
            select.comm.Parameters.Add("@order_type", SqlDbType.VarChar).Value = orderType;
            string strWHERE = "[user_id]=@user_id AND date_time BETWEEN @startDate AND @endDate ";
            if (orderType > 0)
            {
                strWHERE = "[user_id]=@user_id AND order_type=@order_type AND date_time BETWEEN @startDate AND @endDate ";
            }
            // The table name comes from CTableName.money_order() and is placed into both the count
            // and page queries.
            string countSql = "SELECT COUNT(id) AS cnt FROM " + CTableName.money_order() + " WHERE " + strWHERE;
            myRecordPager.TotalRecords = Convert.ToInt32(select.GetScalar(countSql));

            int lastRow = firstRow + pageSize - 1;
            // Orders are numbered newest date_time first, and only rows firstRow..lastRow are
            // returned.
            string sql = "select * from (select row_number() over (order by date_time desc) as rowId, * FROM " + CTableName.money_order() + @" WHERE " + strWHERE + @")
            as c where c.rowId between " + firstRow + " and " + lastRow;
            List<Money_order_model> reportList = new List<Money_order_model>();
            DataTable dt = select.getDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                Money_order_model order = new Money_order_model();
                order.id = dr["id"].ToString();
                order.order_id = dr["order_id"].ToString();
                order.user_id = dr["user_id"].ToString();
                order.bet_order_id = dr["bet_order_id"].ToString();
                order.order_type = dr["order_type"].ToString();
                // Money columns go through CUtil.string2decimal; the other columns are kept as
                // their string form.
                order.order_money = CUtil.string2decimal(dr["order_money"].ToString());
                order.user_money = CUtil.string2decimal(dr["user_money"].ToString());
                order.money_from = dr["money_from"].ToString();
                order.order_bz = dr["order_bz"].ToString();
                order.date_time = dr["date_time"].ToString();
                order.status = dr["status"].ToString();
                reportList.Add(order);
            }
            // The SUM runs over the same ROW_NUMBER window as the page query, so order_money is
            // the sum for the rows shown on this page only; with pageSize 20 and pageIndex 2 it
            // adds rows 21 to 40.
            string sqlOM = "SELECT SUM(order_money) AS order_money FROM (SELECT ROW_NUMBER() OVER (ORDER BY date_time DESC) AS rowId, * FROM " + CTableName.money_order() + " WHERE " + strWHERE + @")
            AS c WHERE c.rowId BETWEEN " + firstRow + " AND " + lastRow;
            ViewData["order_money"] = select.getDecimalQuantity(sqlOM);

            // closeDB comes after all three queries because they share this one manageDB.
            select.closeDB();
            ViewData["list"] = reportList;
            return myRecordPager;
        }

        /// <summary>
        /// 资金明细
        /// </summary>
        /// <param name="token">Session中保存的token</param>
        /// <param name="eUsername">用户ID</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="order_type">订单类型</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="ViewData">视图数据</param>
        /// <returns>结果对象</returns>
        public RecordPager GetMoneyOrderList(string token, string eUsername, int pageSize, int pageIndex, int order_type, DateTime startDate, DateTime endDate, ViewDataDictionary ViewData, string tableName)
        {
            if (pageSize > 20) pageSize = 20;//每页最多为20
            if (pageIndex < 1) pageIndex = 1;//当前页码默认为1
            int firstRow = pageSize * (pageIndex - 1) + 1;
            RecordPager myRecordPager = new RecordPager();
            myRecordPager.TotalRecords = 0;
            myRecordPager.PageSize = pageSize;
            myRecordPager.PageIndex = pageIndex;
            myRecordPager.UserHierarchy = "&" + eUsername + "&";
            serverLottery api = new serverLottery();
            bool loggedIn;
            api.Login(token, out loggedIn);
            if (!loggedIn || (!string.IsNullOrEmpty(eUsername) && eUsername != api.GetUser().user_id && !new CDBUser().IsUserUpChildren(eUsername, api.GetUser().user_id)))
            {
                myRecordPager.UserProfitLossSummarys = new List<UserProfitLossSummary>();
                return myRecordPager;
            }

            manageDB select = new manageDB();
            // The money connection string is used whatever tableName names.
            select.connString = CConnString.connString_money;
            select.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = !string.IsNullOrEmpty(eUsername) ? eUsername : api.GetUser().user_id;
            select.comm.Parameters.Add("@startDate", SqlDbType.DateTime).Value = startDate;
            select.comm.Parameters.Add("@endDate", SqlDbType.DateTime).Value = endDate;
            select.comm.Parameters.Add("@order_type", SqlDbType.VarChar).Value = order_type;
            string strWHERE = "[user_id]=@user_id AND date_time BETWEEN @startDate AND @endDate ";
            if (order_type > 0)
            {
                strWHERE = "[user_id]=@user_id AND order_type=@order_type AND date_time BETWEEN @startDate AND @endDate";
            }
            // tableName is placed into the SQL text as given and picks the table for both the
            // count and the page query.
            string countSql = "SELECT COUNT(id) AS cnt FROM " + tableName + " WHERE " + strWHERE;
            myRecordPager.TotalRecords = Convert.ToInt32(select.GetScalar(countSql));

            List<Money_order_model> reportList = new List<Money_order_model>();
            int lastRow = firstRow + pageSize - 1;
            // Rows are numbered newest date_time first, and the window keeps firstRow..lastRow
            // only.
            string sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [date_time] DESC) AS rowId, * FROM " + tableName + @" WHERE " + strWHERE + @")
            AS c WHERE c.rowId BETWEEN " + firstRow + " AND " + lastRow;
            DataTable dt = select.getDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                Money_order_model order = new Money_order_model();
                order.id = dr["id"].ToString();
                order.order_id = dr["order_id"].ToString();
                order.user_id = dr["user_id"].ToString();
                order.bet_order_id = dr["bet_order_id"].ToString();
                order.order_type = dr["order_type"].ToString();
                order.order_money = CUtil.string2decimal(dr["order_money"].ToString());
                order.user_money = CUtil.string2decimal(dr["user_money"].ToString());
                order.money_from = dr["money_from"].ToString();
                order.order_bz = dr["order_bz"].ToString();
                order.date_time = dr["date_time"].ToString();
                order.status = dr["status"].ToString();
                reportList.Add(order);
            }
            select.closeDB();
            ViewData["list"] = reportList;
            return myRecordPager;
        }

        /// <summary>
        /// Builds one page of per-user profit and loss rows for eUsername (or the caller), plus a
        /// page subtotal and a period total, and writes them and the paging state into ViewData;
        /// the dates are strings passed straight to CReport.
        /// </summary>
        public RecordPager GetUserProfitLossSummary(string token, string eUsername, int pageSize, int pageIndex
            , string searchKeyword, string startDate, string endDate, ViewDataDictionary ViewData)
        {
            if (pageSize > 20) pageSize = 20;//每页最多为20
            // Unlike the methods above, no row window is computed here; CReport.getUserReport
            // receives pageIndex and pageSize and does the paging.
            if (pageIndex < 1) pageIndex = 1;//当前页码默认为1
            RecordPager myRecordPager = new RecordPager();
            myRecordPager.TotalRecords = 0;
            myRecordPager.PageSize = pageSize;
            myRecordPager.PageIndex = pageIndex;
            myRecordPager.UserHierarchy = "&" + eUsername + "&";
            // The login goes through serverMoney rather than serverLottery.
            serverMoney api = new serverMoney();
            bool loggedIn;
            api.Login(token, out loggedIn);
            if (!loggedIn || (!string.IsNullOrEmpty(eUsername) && eUsername != api.GetUser().user_id && !new CDBUser().IsUserUpChildren(eUsername, api.GetUser().user_id)))
            {
                myRecordPager.UserProfitLossSummarys = new List<UserProfitLossSummary>();
                return myRecordPager;
            }
            // The permission check above already ran against the original eUsername, so the
            // fallback to the caller comes only after it.
            if (string.IsNullOrEmpty(eUsername))
            {
                eUsername = api.GetUser().user_id;
            }
            CReport db = new CReport();
            // TotalRecords and the page rows come from separate CReport calls with the same user
            // and dates.
            myRecordPager.TotalRecords = db.getUserReportCount(eUsername, startDate, endDate);
            DataTable userReports = db.getUserReport(pageIndex, pageSize, eUsername, startDate, endDate);
            List<UserProfitLossSummary> userProfitLossSummarys = new List<UserProfitLossSummary>();
            // sortOrder numbers rows 1..n within this page only and starts again at 1 on every
            // page.
            int sortOrder = 0;
            decimal pageBet = 0m;
            decimal pageBonus = 0m;
            decimal pagePayoff = 0m;
            decimal pageRecharge = 0m;
            decimal pageReturnPoint = 0m;
            decimal pageRor = 0m;
            decimal pageWithdraw = 0m;
            // The total* accumulators are filled from getUserReportSum, not from the page rows, so
            // they cover the whole period.
            decimal totalBet = 0m;
            decimal totalBonus = 0m;
            decimal totalPayoff = 0m;
            decimal totalRecharge = 0m;
            decimal totalReturnPoint = 0m;
            decimal totalRor = 0m;
            decimal totalWithdraw = 0m;
            foreach (DataRow dataRow in userReports.Rows)
            {
                string userId = dataRow["user_id"].ToString();
                decimal acount = CUtil.string2decimal(dataRow["acount"].ToString());
                decimal chongzhi = CUtil.string2decimal(dataRow["chongzhi"].ToString());
                decimal returnPoint = CUtil.string2decimal(dataRow["return_point"].ToString());
                decimal bet = CUtil.string2decimal(dataRow["bet"].ToString());
                string user_type = dataRow["user_type"].ToString();
                decimal tixian = CUtil.string2decimal(dataRow["tixian"].ToString());
                sortOrder++;
                // The acount column feeds BonusAmount, PayoffAmount and RORAmount alike, and
                // user_id fills Uid, UserName and NickName.
                UserProfitLossSummary item = new UserProfitLossSummary
                {
                    BetOrderAmount = bet,
                    BonusAmount = acount,
                    NickName = userId,
                    PayoffAmount = acount,
                    RechargeAmount = chongzhi,
                    ReturnPointAmount = returnPoint,
                    RORAmount = acount,
                    SortOrder = sortOrder,
                    Uid = userId,
                    UserName = userId,
                    UserType = CMobileUtil.GetUserTypeString(user_type),
                    WithdrawAmount = tixian
                };
                userProfitLossSummarys.Add(item);
                // Page subtotals add the same per-row values that were put into the item, so the
                // subtotal row matches the rows above it.
                pageBet += bet;
                pageBonus += acount;
                pagePayoff += acount;
                pageRecharge += chongzhi;
                pageReturnPoint += returnPoint;
                pageRor += acount;
                pageWithdraw += tixian;
            }
            DataTable userReportSum = db.getUserReportSum(eUsername, startDate, endDate);
            // Every row of the sum table is added up, so the totals come out the same whether
            // CReport returns one summary row or several.
            foreach (DataRow sumRow in userReportSum.Rows)
            {
                decimal acount = CUtil.string2decimal(sumRow["acount"].ToString());
                decimal chongzhi = CUtil.string2decimal(sumRow["chongzhi"].ToString());
                decimal returnPoint = CUtil.string2decimal(sumRow["return_point"].ToString());
                decimal bet = CUtil.string2decimal(sumRow["bet"].ToString());
                decimal tixian = CUtil.string2decimal(sumRow["tixian"].ToString());
                totalBet += bet;
                totalBonus += acount;
                totalPayoff += acount;
                totalRecharge += chongzhi;
                totalReturnPoint += returnPoint;
                totalRor += acount;
                totalWithdraw += tixian;
            }
            // The subtotal and total rows set only the amounts and NickName; SortOrder, Uid and
            // UserType keep their defaults.
            UserProfitLossSummary pageSummary = new UserProfitLossSummary();
            pageSummary.BetOrderAmount = pageBet;
            pageSummary.BonusAmount = pageBonus;
            pageSummary.NickName = "本页小计";
            pageSummary.PayoffAmount = pagePayoff;
            pageSummary.RechargeAmount = pageRecharge;
            pageSummary.ReturnPointAmount = pageReturnPoint;
            pageSummary.RORAmount = pageRor;
            pageSummary.WithdrawAmount = pageWithdraw;
            UserProfitLossSummary totalSummary = new UserProfitLossSummary();
            totalSummary.BetOrderAmount = totalBet;
            totalSummary.BonusAmount = totalBonus;
            totalSummary.NickName = "总计";
            totalSummary.PayoffAmount = totalPayoff;
            totalSummary.RechargeAmount = totalRecharge;
            totalSummary.ReturnPointAmount = totalReturnPoint;
            totalSummary.RORAmount = totalRor;
            totalSummary.WithdrawAmount = totalWithdraw;
            // Only the per-user rows go in the pager; the subtotal and total rows travel in their
            // own ViewData keys.
            myRecordPager.UserProfitLossSummarys = userProfitLossSummarys;
            ViewData["myUserProfitLossSummary_current_page"] = pageSummary;
            ViewData["myUserProfitLossSummary_total"] = totalSummary;
            ViewData["myRecordPager"] = myRecordPager;
            ViewData["gamerecord_BeginDate"] = startDate;
            ViewData["gamerecord_EndDate"] = endDate;
            // The breadcrumb is stored with character entities (&lt;, &gt;, &#39;) in place of
            // markup characters; its anchor carries the caller's user_id and the current pageIndex
            // as attributes and the class GetDataByPage.
            ViewData["gamerecord_Hierarchy"] = string.Format("&lt;a user_name=&#39;{0}&#39; page_index =&#39;{1}&#39; class =&#39;GetDataByPage&#39; href=&#39;javascript:&#39;&gt;本级&lt;/a&gt; &gt; 盈亏报表", api.GetUser().user_id, pageIndex);
            ViewData["gamerecord_username"] = api.GetUser().user_id;
            return myRecordPager;

        }
    }
}
