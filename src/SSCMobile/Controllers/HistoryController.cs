/*
 * Serves the lottery history screens: Index keeps the page behind a session token, lhc builds view
 * data for the latest draw of lottery type 12 and the next open plan, and list returns a JSON page
 * of draw records. list reads paging, lottery and date filters from the request. For most
 * lotteries it asks CGameReport for the history and reads it back from ViewData. For the
 * INSTANT_LOTTERY id it queries the user's own records through CDBlottery_bet on the connection
 * for the user's server zone. Both paths fill a HistoryPage that is serialized and written to the
 * response.
 */
using ClsDatabase;
using log4net;
using Newtonsoft.Json;
using paul;
using paul.SLApi;
using paul.user;
using paul.Util;
using ssc;
using ssc.system;
using SSCMobile.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web.Mvc;
using BraveNo.Entity;

namespace SSCMobile.Controllers
{
    public class HistoryController : CaiController
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ActionResult Index()
        {
            // Without a session token, the script sends the whole browser window, not just a
            // frame, back to the site root. Ending the response stops the view from rendering, so
            // null is returned.
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                this.Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                this.Response.End();
                return null;
            }
            return this.View();
        }

        public ActionResult lhc()
        {
            string ballsHtml = "";
            manageDB manageDb = new manageDB();
            string sql1 = "select top 1 * from lottery_info where lottery_type=12 order by expect_number desc ";
            DataTable drawTable = manageDb.getDataTable(sql1);
            int expectNumber = 0;
            if (drawTable != null && drawTable.Rows.Count > 0)
            {
                DataRow row = drawTable.Rows[0];
                // Lookup from ball number to zodiac text, used for the label under each ball.
                var no4Zodiac = LHCUtil.getNo4Zodiac();
                expectNumber = int.Parse(row["expect_number"].ToString());
                // Splits the trimmed, comma-separated open_number into the individual balls in
                // draw order.
                string[] openNumbers = row["open_number"].ToString().Trim().Split(',');
                string colourClass = string.Empty;
                // The colour checks run red, then blue, then green, so a later match wins.
                // colourClass is declared outside the loop, so a number found in none of the lists
                // keeps the previous ball's class.
                for (int index = 0; index < openNumbers.Length; ++index)
                {
                    string number = openNumbers[index];
                    if (LHCUtil.redNo.IndexOf(number) >= 0)
                        colourClass = "red_class";
                    if (LHCUtil.blueNo.IndexOf(number) >= 0)
                        colourClass = "blue_class";
                    if (LHCUtil.greenNo.IndexOf(number) >= 0)
                        colourClass = "green_class";
                    ballsHtml = ballsHtml + "<div class=\"" + colourClass + "\" ><i>" + openNumbers[index] + "</i><em>" + no4Zodiac[openNumbers[index]] + "</em></div>";
                    // Places a plus sign after the second-to-last ball so the last one stands
                    // apart: with seven numbers it is added after index 5, before the seventh
                    // ball.
                    if (index == openNumbers.Length - 2)
                        ballsHtml += "<div class=\"addchar\">+</div>";
                }
                // These two entries are set only when a draw row exists.
                this.ViewData["CURRENT_NO"] = expectNumber;
                this.ViewData["LHC_RECORD"] = ballsHtml;
            }
            // Picks the earliest-starting plan of type 12 whose end time is still in the future.
            string sql2 = "select top 1 * from lottery_plan where lottery_type=12 and EndTime>GETDATE() order by startTime ";
            // Clears parameters on the reused manageDB so none carry over from the first query.
            manageDb.comm.Parameters.Clear();
            DataTable planTable = manageDb.getDataTable(sql2);
            string nextExpectNumber = "";
            string diffTime = "";
            if (planTable != null && planTable.Rows.Count > 0)
            {
                DateTime endTime = DateTime.Parse(planTable.Rows[0]["EndTime"].ToString());
                nextExpectNumber = planTable.Rows[0]["issueorder"].ToString();
                // DIFF_TIME is the DateUtil.DateDiff result of the plan's end time against the
                // current server time.
                diffTime = DateUtil.DateDiff(endTime, DateTime.Now);
            }
            // NEXT_EXPECT_NUMBER and DIFF_TIME are always set, as empty strings when there is no
            // open plan.
            this.ViewData["NEXT_EXPECT_NUMBER"] = nextExpectNumber;
            this.ViewData["DIFF_TIME"] = diffTime;
            return this.View("HistoryNum");
        }

        public void list()
        {
            string token = CSession.GetToken(this);
            // Without a token the action returns and the response body stays empty.
            if (string.IsNullOrEmpty(token))
                return;
            // The defaults are page 1 with 10 rows. int.Parse throws on a non-numeric page or rows
            // value.
            int pageSize = 10;
            int pageIndex = 1;
            if (!string.IsNullOrEmpty(this.Request["page"]))
                pageIndex = int.Parse(this.Request["page"].ToString());
            if (!string.IsNullOrEmpty(this.Request["rows"]))
                pageSize = int.Parse(this.Request["rows"].ToString());
            int lotteryId = 0;
            // A non-numeric lotteryId leaves lotteryId at 0, because TryParse writes 0 on failure.
            if (!string.IsNullOrEmpty(this.Request["lotteryId"]))
                int.TryParse(this.Request["lotteryid"], out lotteryId);
            // The default range runs from midnight today up to midnight tomorrow. Search dates get
            // start-of-day and end-of-day times appended, so the whole end day is included. A
            // failed TryParse sets that bound to DateTime.MinValue, not to the default.
            DateTime startTime = DateTime.Today;
            DateTime endTime = DateTime.Today.AddDays(1.0);
            if (!string.IsNullOrEmpty(this.Request["searchStartTime"]))
                DateTime.TryParse(this.Request["searchStartTime"] + " 00:00:00", out startTime);
            if (!string.IsNullOrEmpty(this.Request["searchEndTime"]))
                DateTime.TryParse(this.Request["searchEndTime"] + " 23:59:59", out endTime);
            HistoryPage historyPage = new HistoryPage();
            string json;
            // Every lottery except INSTANT_LOTTERY goes through CGameReport. GetHistory places its
            // rows in ViewData["list"], which is read back and cast here.
            if (paul.services.serverLottery.INSTANT_LOTTERY != lotteryId)
            {
                RecordPager history = new CGameReport().GetHistory(token, "", pageSize, pageIndex, lotteryId.ToString(), startTime, endTime, this.ViewData);
                historyPage.rows = (List<SSCMobile.Models.Lottery_Info>)this.ViewData["list"];
                historyPage.total = history.TotalRecords;
            }
            else
            {
                // The instant lottery reads the logged-in user's own records from the database for
                // the user's server zone, using lottery code "18" and the user's lottery_pan.
                userClass user = new userClass(token, true);
                CDBlottery_bet lotteryBet = new CDBlottery_bet(CUser_lottery_pan.GetConnectionString(user.server_zone));
                DataTable recordTable = lotteryBet.loadUserHistoryRecord(user.user_id, "18", user.lottery_pan, startTime, endTime, pageSize, pageIndex);
                List<SSCMobile.Models.Lottery_Info> lotteryInfoList = new List<SSCMobile.Models.Lottery_Info>();
                // lotteryNamerray is indexed from zero, so lottery id n takes entry n-1 as the
                // display name for every row.
                string lotteryNamerray = new settingClass().lotteryNamerray[lotteryId - 1];
                if (recordTable != null && recordTable.Rows.Count > 0)
                {
                    // The total is queried only when the page has rows. An empty page leaves rows
                    // null and total 0 in the JSON.
                    int recordCount = lotteryBet.loadUserHistoryRecordCount(user.user_id, "18", user.lottery_pan, startTime, endTime);
                    foreach (DataRow row in recordTable.Rows)
                    {
                        SSCMobile.Models.Lottery_Info lotteryInfo = new SSCMobile.Models.Lottery_Info();
                        lotteryInfo.lottery_type = lotteryNamerray;
                        lotteryInfo.open_number = row["open_number"].ToString();
                        lotteryInfo.expect_number = row["expect_number"].ToString();
                        lotteryInfo.open_time = row["date_time"].ToString();
                        lotteryInfoList.Add(lotteryInfo);
                    }
                    historyPage.rows = lotteryInfoList;
                    historyPage.total = recordCount;
                }
            }
            // Both paths serialize the same HistoryPage shape and write it directly, since the
            // action returns void.
            json = paul.json.JsonHelper.JsonSerializer<HistoryPage>(historyPage);
            this.Response.Write(json);
        }
    }
}
