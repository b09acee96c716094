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
    /// <summary>
    /// Controller for draw history: the latest six-mark draw page and paged past results as JSON.
    /// </summary>
    public class HistoryController : CaiController
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ActionResult Index()
        {
            if (string.IsNullOrEmpty(CSession.GetToken((Controller)this)))
            {
                this.Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                this.Response.End();
                return (ActionResult)null;
            }
            return (ActionResult)this.View();
        }

        /// <summary>
        /// Builds the HTML for the latest draw of lottery type 12, one coloured ball per number,
        /// and adds the countdown to the next draw.
        /// </summary>
        public ActionResult lhc()
        {
            string str = "";
            manageDB manageDb = new manageDB();
            string sql1 = "select top 1 * from lottery_info where lottery_type=12 order by expect_number desc ";
            DataTable dataTable = manageDb.getDataTable(sql1);
            int num = 0;
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                DataRow row = dataTable.Rows[0];
                var no4Zodiac = LHCUtil.getNo4Zodiac();
                num = int.Parse(row["expect_number"].ToString());
                // open_number is a comma-separated list of numbers, and each one must be a key in
                // the zodiac map, or the lookup throws.
                string[] strArray = row["open_number"].ToString().Trim().Split(',');
                string empty = string.Empty;
                // The colour class carries over from the previous ball when a number is in none of
                // the three colour lists.
                for (int index = 0; index < strArray.Length; ++index)
                {
                    string str2 = strArray[index];
                    if (LHCUtil.redNo.IndexOf(str2) >= 0)
                        empty = "red_class";
                    if (LHCUtil.blueNo.IndexOf(str2) >= 0)
                        empty = "blue_class";
                    if (LHCUtil.greenNo.IndexOf(str2) >= 0)
                        empty = "green_class";
                    str = str + "<div class=\"" + empty + "\" ><i>" + strArray[index] + "</i><em>" + no4Zodiac[strArray[index]] + "</em></div>";
                    // A plus sign is placed before the last number, so with seven numbers it goes
                    // between the sixth and the seventh.
                    if (index == strArray.Length - 2)
                        str += "<div class=\"addchar\">+</div>";
                }
                this.ViewData["CURRENT_NO"] = (object)num;
                this.ViewData["LHC_RECORD"] = (object)str;
            }
            // Takes the earliest plan whose end time has not passed yet as the next draw, with no
            // parameters left over from earlier queries.
            string sql2 = "select top 1 * from lottery_plan where lottery_type=12 and EndTime>GETDATE() order by startTime ";
            manageDb.comm.Parameters.Clear();
            DataTable objDataTable = manageDb.getDataTable(sql2);
            string str1 = "";
            string str2_1 = "";
            if (objDataTable != null && objDataTable.Rows.Count > 0)
            {
                DateTime dateTime = DateTime.Parse(objDataTable.Rows[0]["EndTime"].ToString());
                str1 = objDataTable.Rows[0]["issueorder"].ToString();
                // An empty next number and countdown reach the view when no future plan exists.
                str2_1 = DateUtil.DateDiff(dateTime, DateTime.Now);
            }
            this.ViewData["NEXT_EXPECT_NUMBER"] = (object)str1;
            this.ViewData["DIFF_TIME"] = (object)str2_1;
            return (ActionResult)this.View("HistoryNum");
        }

        /// <summary>
        /// Returns one page of past results as JSON; without a session it writes nothing at all.
        /// </summary>
        public void list()
        {
            string token = CSession.GetToken((Controller)this);
            if (string.IsNullOrEmpty(token))
                return;
            int num1 = 10;
            int num2 = 1;
            if (!string.IsNullOrEmpty(this.Request["page"]))
                num2 = int.Parse(this.Request["page"].ToString());
            if (!string.IsNullOrEmpty(this.Request["rows"]))
                num1 = int.Parse(this.Request["rows"].ToString());
            int result = 0;
            // The check reads lotteryId and the parse reads lotteryid, and ASP.NET request keys
            // match regardless of case.
            if (!string.IsNullOrEmpty(this.Request["lotteryId"]))
                int.TryParse(this.Request["lotteryid"], out result);
            DateTime today = DateTime.Today;
            DateTime dateTime = DateTime.Today.AddDays(1.0);
            // Dates are whole days: the start is taken from midnight and the end up to 23:59:59,
            // and by default the range is today only.
            if (!string.IsNullOrEmpty(this.Request["searchStartTime"]))
                DateTime.TryParse(this.Request["searchStartTime"] + " 00:00:00", out today);
            if (!string.IsNullOrEmpty(this.Request["searchEndTime"]))
                DateTime.TryParse(this.Request["searchEndTime"] + " 23:59:59", out dateTime);
            HistoryPage toserial = new HistoryPage();
            string str;
            // Type 18 is read from the user's bet database instead of the shared game report.
            if (18 != result)
            {
                RecordPager history = new CGameReport().GetHistory(token, "", num1, num2, result.ToString(), today, dateTime, this.ViewData);
                // GetHistory hands back its rows through ViewData["list"], not in its return
                // value.
                toserial.rows = (List<SSCMobile.Models.Lottery_Info>)this.ViewData["list"];
                toserial.total = history.TotalRecords;
            }
            else
            {
                userClass _UserClass = new userClass(token, true);
                CDBlottery_bet lotteryBet = new CDBlottery_bet(CUser_lottery_pan.GetConnectionString(_UserClass.server_zone));
                DataTable objDataTable = lotteryBet.loadUserHistoryRecord(_UserClass.user_id, "18", _UserClass.lottery_pan, today, dateTime, num1, num2);
                List<SSCMobile.Models.Lottery_Info> lotteryInfoList = new List<SSCMobile.Models.Lottery_Info>();
                // lotteryNamerray is indexed from one, so type 18 reads element 17.
                string lotteryNamerray = new settingClass().lotteryNamerray[result - 1];
                // If there are no rows for type 18, rows stays null and total stays 0.
                if (objDataTable != null && objDataTable.Rows.Count > 0)
                {
                    int recordCount = lotteryBet.loadUserHistoryRecordCount(_UserClass.user_id, "18", _UserClass.lottery_pan, today, dateTime);
                    foreach (DataRow row in (InternalDataCollectionBase)objDataTable.Rows)
                    {
                        SSCMobile.Models.Lottery_Info lotteryInfo = new SSCMobile.Models.Lottery_Info();
                        lotteryInfo.lottery_type = lotteryNamerray;
                        lotteryInfo.open_number = row["open_number"].ToString();
                        lotteryInfo.expect_number = row["expect_number"].ToString();
                        lotteryInfo.open_time = row["date_time"].ToString();
                        lotteryInfoList.Add(lotteryInfo);
                    }
                    toserial.rows = lotteryInfoList;
                    toserial.total = recordCount;
                }
            }
            str = paul.json.JsonHelper.JsonSerializer<HistoryPage>(toserial);
            this.Response.Write(str);
        }
    }
}
