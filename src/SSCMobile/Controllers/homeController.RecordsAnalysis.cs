/*
 * Serves lottery draw-history pages as MVC actions on the partial homeController. Each record
 * action loads one lottery id's draws, either by lottery type alone or limited to one day. It
 * splits every comma-separated open_number string and fills one typed row per draw with the
 * numbers and the totals and grades that NumberMethod computes, then renders a fixed view.
 * LotteryHistoryAnalysis builds the lottery picker, and GetAnalysis normalises the page size and
 * redirects to the analysis action for the lottery's class. The Analysis actions hand
 * loadHistory's rows to their views as raw and split numbers, and actions share no state: each
 * request creates its own CDBLottery_info and NumberMethod.
 */
using ClsDatabase;
using TalviDor;
using TalviDor.Controllers;
using paul;
using SSCMobile.Models;
using ssc.system;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using BraveNo.Entity;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        #region SSC_RecodWin
        /// <summary>
        /// Lists the draws of a three-number lottery. lotteryId goes through Convert.ToInt32, so a
        /// non-numeric id throws FormatException before any query runs. Every open_number must hold
        /// at least three comma-separated parts; fewer throw IndexOutOfRangeException at the
        /// indexing below, and a non-integer part throws in the hand-made sum.
        /// </summary>
        public ActionResult Betting_3D_Record(string template, string opentime, string lotteryId = "10")
        {
            // template is only passed through to the view; nothing in this action reads it.
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet3_Record = new List<Bet3_Record>();
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = null;
            // A null, empty or whitespace opentime selects the query by lottery type alone; any
            // other value is read as a date and limits the rows to that day.
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dt = lottery_info.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                // opentime gets a midnight time appended before parsing, so it must be a bare
                // date. A value that already carries a time produces a string Convert.ToDateTime
                // cannot parse, and it throws FormatException. Parsing and formatting both use the
                // current culture.
                DateTime dayStart = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime nextDay = dayStart.AddDays(1);
                // dayStart is midnight, so nextDay is already the next midnight; formatting it as
                // a short date and parsing it back with a midnight time gives that same instant
                // under one culture. The window passed on is therefore one day long, from dayStart
                // to the following midnight.
                DateTime dayEnd = Convert.ToDateTime(string.Format("{0} 00:00:00", nextDay.ToShortDateString()));
                dt = lottery_info.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), dayStart, dayEnd);
            }

            Bet3_Record item = null;
            // The calculator is built for the SSC3D class; the K3 action below builds it with the
            // same class.
            NumberMethod NM = new NumberMethod((int)LotteryClass.SSC3D);
            string[] openNums = null;
            char CharSplit = ',';
            // A null or empty table leaves List_Bet3_Record empty, and the view still renders with
            // no rows.
            if (dt != null && dt.Rows.Count > 0)
            {
                int total = 0;

                foreach (DataRow row in dt.Rows)
                {
                    item = new Bet3_Record();
                    item.Periods_num = Convert.ToString(row["expect_number"]);
                    model.List_Bet3_Record.Add(item);
                    openNums = Convert.ToString(row["open_number"]).Split(CharSplit);
                    item.Fst_num = openNums[0];
                    item.Sec_num = openNums[1];
                    item.Thr_num = openNums[2];
                    // Total shows the NumberMethod sum, while the grade on the next lines comes
                    // from a separate sum of the first three parts. For open numbers 3,5,9 that
                    // sum is 17, and 17 goes to GetNumstatus together with 27.
                    item.Total = Convert.ToString(NM.GetTotal(openNums));
                    total = Convert.ToInt32(openNums[0]) + Convert.ToInt32(openNums[1]) + Convert.ToInt32(openNums[2]);
                    item.Total_BSandOE = NM.GetNumstatus(total, 27);
                    // GetGroupStatus gets the whole split array, so any parts past the third are
                    // passed to it as well.
                    item.GroupStatus = NM.GetGroupStatus(openNums);
                }
            }

            return View("Betting_3D_Record", model);
        }

        /// <summary>
        /// Lists draws of a seven-number lottery with their open time. Each open_number needs at
        /// least seven comma-separated parts, or the indexing throws IndexOutOfRangeException. The
        /// seventh part is the one graded apart below.
        /// </summary>
        public ActionResult Betting_HK6_Record(string template, string opentime, string lotteryId = "12")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet4_Record = new List<Bet4_Record>();
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = null;
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dt = lottery_info.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                DateTime dayStart = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime nextDay = dayStart.AddDays(1);
                DateTime dayEnd = Convert.ToDateTime(string.Format("{0} 00:00:00", nextDay.ToShortDateString()));
                dt = lottery_info.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), dayStart, dayEnd);
            }

            char CharSplit = ',';
            Bet4_Record item = null;
            // The calculator class is given here as the literal 7 rather than as a LotteryClass
            // member.
            NumberMethod NM = new NumberMethod(7);

            if (dt != null && dt.Rows.Count > 0)
            {
                int total = 0;
                foreach (DataRow row in dt.Rows)
                {
                    item = new Bet4_Record();
                    item.Periods_num = Convert.ToString(row["expect_number"]);
                    item.Open_time = Convert.ToString(row["open_time"]);
                    model.List_Bet4_Record.Add(item);
                    // openNums is declared inside the loop here, so each draw gets its own array.
                    string[] openNums = Convert.ToString(row["open_number"]).Split(CharSplit);
                    item.Fst_num = openNums[0];
                    item.Sec_num = openNums[1];
                    item.Thr_num = openNums[2];
                    item.Four_num = openNums[3];
                    item.Five_num = openNums[4];
                    item.Six_num = openNums[5];
                    item.Seven_num = openNums[6];
                    // total is kept as an int and reused for the display string and for the
                    // big/small grade, so GetTotal runs once per draw.
                    total = NM.GetTotal(openNums);
                    item.Total = Convert.ToString(total);
                    item.Total_OddorEven = NM.GetTotal_OddorEven(openNums);
                    // The sum of the seven balls is big from 175 up, as homeController.SettingsLhc grades it:
                    // GetBigorSmall puts half of 348 (174) and below in small. The special number
                    // alone is graded against 49, the highest ball value.
                    item.Total_BigorSmall = NM.GetBigorSmall(total, 348);
                    // The special number is openNums[6], the last of the seven. Its odd/even and
                    // big/small status is shown apart from the totals.
                    item.Spec_OddorEven = NM.GetOddorEven(Convert.ToInt32(openNums[6]));
                    item.Spec_BigorSmall = NM.GetBigorSmall(Convert.ToInt32(openNums[6]), 49);
                }
            }

            return View("Betting_HK6_Record", model);
        }

        /// <summary>
        /// Lists draws of a three-dice lottery with open time. The parameter is spelled lotteryID
        /// here. MVC model binding matches names without regard to case, so a lotteryId key in the
        /// request still binds to it. Each open_number needs at least three parts.
        /// </summary>
        public ActionResult Betting_K3_Record(string template, string opentime, string lotteryID = "14")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet5_Record = new List<Bet5_Record>();
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = null;
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dt = lottery_info.GetDataBy_lottery_type(Convert.ToInt32(lotteryID));
            }
            else
            {
                DateTime dayStart = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime nextDay = dayStart.AddDays(1);
                DateTime dayEnd = Convert.ToDateTime(string.Format("{0} 00:00:00", nextDay.ToShortDateString()));
                dt = lottery_info.GetDataBylottery_opentime(Convert.ToInt32(lotteryID), dayStart, dayEnd);
            }
            char CharSplit = ',';
            Bet5_Record item = null;
            // Same SSC3D calculator class as the 3D action above.
            NumberMethod NM = new NumberMethod((int)LotteryClass.SSC3D);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    item = new Bet5_Record();
                    item.Periods_num = Convert.ToString(row["expect_number"]);
                    item.Open_time = Convert.ToString(row["open_time"]);
                    model.List_Bet5_Record.Add(item);
                    string[] openNums = Convert.ToString(row["open_number"]).Split(CharSplit);
                    item.Fst_num = openNums[0];
                    item.Sec_num = openNums[1];
                    item.Thr_num = openNums[2];
                    // Total is stored as a string and parsed back with Convert.ToInt32 by both
                    // grading calls below, so GetTotal's result must format as a plain integer.
                    item.Total = Convert.ToString(NM.GetTotal(openNums));
                    // This value is overwritten by GetNumstatus two lines below, so the later
                    // assignment is the one the view sees. This one uses 6 as the per-die maximum.
                    item.Total_BigorSmall = NM.GetNumBigorSmall(Convert.ToInt32(item.Total), 6);
                    item.NumberStatus = NM.GetNumberStatus(openNums);
                    // This is the final Total_BigorSmall for the K3 row, and it replaces the
                    // GetNumBigorSmall result above. The order of these two lines decides what is
                    // displayed. The dice sum (3 to 18) is big from 11 up: GetNumstatus puts
                    // (21 - 1) / 2 = 10 and below in small.
                    item.Total_BigorSmall = NM.GetNumstatus(Convert.ToInt32(item.Total), 21);
                }
            }
            return View("Betting_K3_Record", model);
        }

        /// <summary>
        /// Lists draws of a twenty-number lottery with open time. Each open_number needs at least
        /// twenty comma-separated parts, or the indexing throws IndexOutOfRangeException.
        /// </summary>
        public ActionResult Betting_KL8_Record(string template, string opentime, string lotteryId = "26")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet6_Record = new List<Bet6_Record>();
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = null;
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dt = lottery_info.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                DateTime dayStart = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime nextDay = dayStart.AddDays(1);
                DateTime dayEnd = Convert.ToDateTime(string.Format("{0} 00:00:00", nextDay.ToShortDateString()));
                dt = lottery_info.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), dayStart, dayEnd);
            }
            char CharSplit = ',';
            Bet6_Record item = null;
            NumberMethod NM = new NumberMethod((int)LotteryClass.KLSF);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Unlike the three actions above, this one adds the row to the list only after
                    // every field is set.
                    item = new Bet6_Record();
                    item.Periods_num = Convert.ToString(row["expect_number"]);
                    item.Open_time = Convert.ToString(row["open_time"]);

                    string[] openNums = Convert.ToString(row["open_number"]).Split(CharSplit);
                    item.Fst_num = openNums[0];
                    item.Sec_num = openNums[1];
                    item.Thr_num = openNums[2];
                    item.Four_num = openNums[3];
                    item.Five_num = openNums[4];
                    item.Six_num = openNums[5];
                    item.Seven_num = openNums[6];
                    item.Eight_num = openNums[7];
                    item.Nine_num = openNums[8];
                    item.Ten_num = openNums[9];
                    item.Eleven_num = openNums[10];
                    item.Twelve_num = openNums[11];
                    item.Thirdteen_num = openNums[12];
                    item.Fourteen_num = openNums[13];
                    item.Fiveteen_num = openNums[14];
                    item.Sixteen_num = openNums[15];
                    item.Seventeen_num = openNums[16];
                    item.Eighteen_num = openNums[17];
                    item.Nineteen_num = openNums[18];
                    item.Twenty_num = openNums[19];
                    item.Total = Convert.ToString(NM.GetTotal(openNums));
                    // The sum of all twenty numbers is graded by GetHappy8Status in a single call
                    // that fills the combined field.
                    item.Total_BSandOE = NM.GetHappy8Status(Convert.ToInt32(item.Total));
                    model.List_Bet6_Record.Add(item);
                }
            }
            return View("Betting_KL8_Record", model);
        }

        /// <summary>
        /// Builds the same fields as the 3D action, with the calculator built for the PCEGG class.
        /// Each open_number needs at least three integer parts.
        /// </summary>
        public ActionResult PCEGG_Record(string template, string opentime, string lotteryId = "19")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_PCEGG_Record = new List<PCEGG_Record>();
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = null;
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dt = lottery_info.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                DateTime dayStart = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime nextDay = dayStart.AddDays(1);
                DateTime dayEnd = Convert.ToDateTime(string.Format("{0} 00:00:00", nextDay.ToShortDateString()));
                dt = lottery_info.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), dayStart, dayEnd);
            }
            PCEGG_Record item = null;
            char CharSplit = ',';
            NumberMethod NM = new NumberMethod((int)LotteryClass.PCEGG);
            // Rows are read straight from dt.Rows here, without the null-or-empty check the other
            // record actions make first.
            foreach (DataRow row in dt.Rows)
            {
                item = new PCEGG_Record();
                item.Periods_num = Convert.ToString(row["expect_number"]);
                string[] openNums = Convert.ToString(row["open_number"]).Split(CharSplit);
                item.Fst_num = openNums[0];
                item.Sec_num = openNums[1];
                item.Thr_num = openNums[2];
                item.Total = Convert.ToString(NM.GetTotal(openNums));
                // As in the 3D action, the grade uses the sum of the three parts with 27 rather
                // than the parsed Total. For 0,0,0 the sum is 0.
                int total = Convert.ToInt32(openNums[0]) + Convert.ToInt32(openNums[1]) + Convert.ToInt32(openNums[2]);
                item.Total_BSandOE = NM.GetNumstatus(total, 27);
                item.GroupStatus = NM.GetGroupStatus(openNums);
                model.List_PCEGG_Record.Add(item);
            }
            return View("PCEGG_Record", model);
        }

        /// <summary>
        /// Lists draws of a ten-position lottery with open time. Each open_number needs at least
        /// ten comma-separated parts, or the indexing throws IndexOutOfRangeException.
        /// </summary>
        public ActionResult Betting_PK10_Record(string template, string opentime, string lotteryId = "20")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet10_Record = new List<Bet10_Record>();
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = null;
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dt = lottery_info.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                DateTime dayStart = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime nextDay = dayStart.AddDays(1);
                DateTime dayEnd = Convert.ToDateTime(string.Format("{0} 00:00:00", nextDay.ToShortDateString()));
                dt = lottery_info.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), dayStart, dayEnd);
            }
            // Five label strings go to the view on the model itself, set once per request rather
            // than once per draw.
            model.Arr_DigitType = new String[] { "冠", "亚", "季", "四", "五" };
            char CharSplit = ',';
            Bet10_Record item = null;
            NumberMethod NM = new NumberMethod((int)LotteryClass.PK10);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    item = new Bet10_Record();
                    item.Periods_num = Convert.ToString(row["expect_number"]);
                    item.Open_time = Convert.ToString(row["open_time"]);
                    string[] openNums = Convert.ToString(row["open_number"]).Split(CharSplit);
                    item.Fst_num = openNums[0];
                    item.Sec_num = openNums[1];
                    item.Thr_num = openNums[2];
                    item.Four_num = openNums[3];
                    item.Five_num = openNums[4];
                    item.Six_num = openNums[5];
                    item.Seven_num = openNums[6];
                    item.Eight_num = openNums[7];
                    item.Nine_num = openNums[8];
                    item.Ten_num = openNums[9];
                    // Only the first two positions are summed. For open numbers starting 3,8 the
                    // total is 11, and that two-number sum is graded with 20.
                    int total = Convert.ToInt32(openNums[0]) + Convert.ToInt32(openNums[1]);
                    item.Total = Convert.ToString(total);
                    item.Total_BigorSmall = NM.GetBigorSmall(total, 20);
                    // These empty lists are replaced by the return values of the two calls below,
                    // so only those returns reach the view.
                    item.Digit_BSandOE = new List<BaseInfo>();
                    item.Digit_DragonorTigar = new List<BaseInfo>();
                    List<BaseInfo> digitBSandOE;
                    // openNums is passed by ref. Any reordering or rewriting GetDigit_BSandOE does to
                    // it is seen by the dragon/tiger call below, so these two calls must keep this
                    // order. The out lists are not used after the calls.
                    item.Digit_BSandOE = NM.GetDigit_BSandOE(ref openNums, out digitBSandOE);
                    List<BaseInfo> digitDragonorTigar;
                    item.Digit_DragonorTigar = NM.GetDigit_DragonorTigar(ref openNums, out digitDragonorTigar);
                    model.List_Bet10_Record.Add(item);
                }
            }

            return View("Betting_PK10_Record", model);
        }
        #endregion

        #region 彩种走势 

        /// <summary>
        /// Builds the lottery picker from settingClass.lotteryNamerray. Item values are the 1-based
        /// positions as strings, and an item is selected only when its value equals lottery_type
        /// exactly. For example "3" selects the third name, while "03", or an id past the array
        /// length, selects none.
        /// </summary>
        public ActionResult LotteryHistoryAnalysis(string lottery_type = "1")
        {
            ViewBag.lotteryID = lottery_type;
            settingClass setClass = new settingClass();
            int count = setClass.lotteryNamerray.Length;
            var data = new List<SelectListItem>();
            
            // i runs from 1 through count inclusive, and i-1 indexes the array, so every name gets
            // exactly one item. An empty array gives an empty list.
            for (int i = 1; i <=count; i++)
            {
                data.Add(new SelectListItem
                {
                    Text = setClass.lotteryNamerray[i-1],
                    Value = i.ToString(),
                    Selected = i.ToString().Equals(lottery_type)
                });
            }

            var model = new BetRecord();
            model.lotteryInfo = data;
            return View(model);
        }



        /// <summary>
        /// Normalises pageSize to 30, 50 or 100, so any other value such as 40 or 0 becomes 30. It
        /// then redirects to an analysis action, passing lotteryId and pageSize as route values.
        /// </summary>
        public ActionResult GetAnalysis(string lottery_type = "1", int pageSize = 30)
        {
            // lottery_type is parsed before the id-19 check, so a non-numeric value throws
            // FormatException here.
            int lotteryClass = settingClass.toLotteryClass(Convert.ToInt32(lottery_type));

            switch (pageSize)
            { 
                case 30:
                     break;
                case 50:
                     break;
                case 100:
                     break;
                default:
                    pageSize = 30;
                    break;
            }
            // Id 19 is matched on its string form before the class switch, so its redirect wins
            // whatever class toLotteryClass returns for it.
            if (lottery_type=="19")
            {
               
                return RedirectToAction("Analysis_PCEGG", new {lotteryId=lottery_type,pageSize=pageSize});
            }

                switch ((LotteryClass)lotteryClass)
                {
                    case LotteryClass.NewSSCSelectFive:
                        return RedirectToAction("Analysis_11X5", new { lotteryId = lottery_type, pageSize = pageSize });
                    case LotteryClass.SSC3D:
                        return RedirectToAction("Analysis_3D", new { lotteryId = lottery_type, pageSize = pageSize });
                    case LotteryClass.SSCHK6:
                        return RedirectToAction("Analysis_HK6", new { lotteryId = lottery_type, pageSize = pageSize });
                    case LotteryClass.NewSSCQuickThree:
                        return RedirectToAction("Analysis_K3", new { lotteryId = lottery_type, pageSize = pageSize });
                    case LotteryClass.KLSF28:
                        return RedirectToAction("Analysis_KL8", new { lotteryId = lottery_type, pageSize = pageSize });
                    case LotteryClass.PK10:
                        return RedirectToAction("Analysis_PK10", new { lotteryId = lottery_type, pageSize = pageSize });
                    // Any class not matched above falls through to Analysis_SSC.
                    default:
                        return RedirectToAction("Analysis_SSC", new { lotteryId = lottery_type, pageSize = pageSize });
                }
          
        }

        /// <summary>
        /// Passes the rows that loadHistory returns for lotteryId and pageSize to the view. Each
        /// row becomes its issue number, the raw open_number string and that string's comma-split
        /// parts. pageSize is used as given; the 30/50/100 limit applies only when the request
        /// comes through GetAnalysis.
        /// </summary>
        public ActionResult Analysis_SSC(string lotteryId = "1", int pageSize = 30)
        {
            ViewBag.lotteryID = lotteryId;
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = lottery_info.loadHistory(lotteryId, pageSize);
            RecordPager recordpager = new RecordPager();
            recordpager.LotteryHistorys = new List<LotteryHistory>();
            // An empty table gives the view an empty LotteryHistorys list rather than null.
            if (dt.Rows.Count > 0)
            {

                foreach (DataRow _row in dt.Rows)
                {
                    // open_number is read twice, once kept whole and once split on commas, so the
                    // view gets both forms of the same value.
                    recordpager.LotteryHistorys.Add(
                        new LotteryHistory
                        {
                            expectNumber = Convert.ToString(_row["expect_number"]),
                            IssueNumber = Convert.ToString(_row["open_number"]),
                            arr_IssueNumber = Convert.ToString(_row["open_number"]).Split(new char[] { ',' })
                        }
                    );
                }
            }

            return View(recordpager);

        }

        /// <summary>
        /// Same mapping as Analysis_SSC, with its own default id, which applies only when lotteryId
        /// is absent.
        /// </summary>
        public ActionResult Analysis_11X5(string lotteryId = "7", int pageSize = 30)
        {
            ViewBag.lotteryID = lotteryId;
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = lottery_info.loadHistory(lotteryId, pageSize);
            RecordPager recordpager = new RecordPager();
            recordpager.LotteryHistorys = new List<LotteryHistory>();
            if (dt.Rows.Count > 0)
            {

                foreach (DataRow _row in dt.Rows)
                {
                    recordpager.LotteryHistorys.Add(
                        new LotteryHistory
                        {
                            expectNumber = Convert.ToString(_row["expect_number"]),
                            IssueNumber = Convert.ToString(_row["open_number"]),
                            arr_IssueNumber = Convert.ToString(_row["open_number"]).Split(new char[] { ',' })
                        }
                    );
                }
            }

            return View(recordpager);

        }

        /// <summary>
        /// Same mapping as Analysis_SSC, with the 3D default id; GetAnalysis always passes an id,
        /// so the default matters only for direct requests.
        /// </summary>
        public ActionResult Analysis_3D(string lotteryId = "10", int pageSize = 30)
        {
            ViewBag.lotteryID = lotteryId;
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = lottery_info.loadHistory(lotteryId, pageSize);
            RecordPager recordpager = new RecordPager();
            recordpager.LotteryHistorys = new List<LotteryHistory>();

            if (dt.Rows.Count > 0)
            {

                foreach (DataRow _row in dt.Rows)
                {
                    recordpager.LotteryHistorys.Add(
                        new LotteryHistory
                        {
                            expectNumber = Convert.ToString(_row["expect_number"]),
                            IssueNumber = Convert.ToString(_row["open_number"]),
                            arr_IssueNumber = Convert.ToString(_row["open_number"]).Split(new char[] { ',' })
                        }
                    );
                }
            }

            return View(recordpager);

        }
        /// <summary>
        /// The default id 12 is the same as the HK6 record action's default. It is used only when
        /// lotteryId is absent, because GetAnalysis always passes one.
        /// </summary>
        public ActionResult Analysis_HK6(string lotteryId = "12", int pageSize = 30)
        {
            // The body is the same row mapping as Analysis_SSC.
            ViewBag.lotteryID = lotteryId;
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = lottery_info.loadHistory(lotteryId, pageSize);
            RecordPager recordpager = new RecordPager();
            recordpager.LotteryHistorys = new List<LotteryHistory>();
            if (dt.Rows.Count > 0)
            {

                foreach (DataRow _row in dt.Rows)
                {
                    recordpager.LotteryHistorys.Add(
                        new LotteryHistory
                        {
                            expectNumber = Convert.ToString(_row["expect_number"]),
                            IssueNumber = Convert.ToString(_row["open_number"]),
                            arr_IssueNumber = Convert.ToString(_row["open_number"]).Split(new char[] { ',' })
                        }
                    );
                }
               
            }

            return View(recordpager);

        }
        /// <summary>
        /// Same mapping as Analysis_SSC, with the K3 record action's default id. An empty table
        /// again yields an empty list.
        /// </summary>
        public ActionResult Analysis_K3(string lotteryId = "14", int pageSize = 30)
        {
            ViewBag.lotteryID = lotteryId;
            CDBLottery_info lottery_info = new CDBLottery_info();
            DataTable dt = lottery_info.loadHistory(lotteryId, pageSize);
            RecordPager recordpager = new RecordPager();
            recordpager.LotteryHistorys = new List<LotteryHistory>();
            if (dt.Rows.Count > 0)
            {

                foreach (DataRow _row in dt.Rows)
                {
                    recordpager.LotteryHistorys.Add(
                        new LotteryHistory
                        {
                            expectNumber = Convert.ToString(_row["expect_number"]),
                            IssueNumber = Convert.ToString(_row["open_number"]),
                            arr_IssueNumber = Convert.ToString(_row["open_number"]).Split(new char[] { ',' })
                        }
                    );
                }
            }

            return View(recordpager);

        }
        #endregion
    }
}
