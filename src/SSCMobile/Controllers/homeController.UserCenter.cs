/*
 * Serves a logged-in user's member area and draw-result pages. UserStats builds a 15-day chart of
 * the user's own daily report sums plus daily winnings, and UserAddress both shows and saves one
 * delivery record. Message pages in-site messages, and Recomment fills the referral page. The
 * actions from UserStats through Recomment carry CheckTokenFilter and find the user through
 * CSession.GetToken; the help pages and draw-result actions do not. Draw results take two hops:
 * BettingRecord fills the lottery and open-time pickers, GetRecord redirects by lotteryId and
 * template to a per-game action, and each per-game action splits open_number on commas into a
 * BetRecord view model.
 */
using PagedList;
using paul;
using paul.user;
using paul.services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using ClsDatabase;
using System.Data;
using ssc.system;
using SSCMobile.Models;
using TalviDor;
using TalviDor.Attribute;
using TalviDor.Controllers;
using System.Net.Sockets;
using Utity.Common;
using TalviDor.Models.ViewModel;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        #region 个人报表（原用户报表）
         /// <summary>
         /// Fills ViewBag with JSON for a chart: one date axis and seven series, each a {name,
         /// data} object. Each data list holds exactly one value per axis date, in the same order,
         /// so index k of every series belongs to Before_15_Days[k].
         /// </summary>
         [CheckTokenFilter]
         public ActionResult UserStats()
         {
             #region 提现&充值json

             string token = CSession.GetToken(this);
             List<decimal> List_ChongZhi = new List<decimal>();
             List<decimal> List_TiXian = new List<decimal>();
             List<decimal> List_TouZhu = new List<decimal>();
             List<decimal> List_FanDian = new List<decimal>();
             List<decimal> List_YongJin = new List<decimal>();
             List<decimal> List_YingKui = new List<decimal>();
             List<decimal> Listwin = new List<decimal>();

             List<string> dateList = new List<string>();
             // i runs from 14 down to 0, giving 15 dates oldest first and ending with today; e.g.
             // run on the 20th of a month, the axis goes from the 6th to the 20th.
             for (var i = 14; i >= 0; i--)
             {
                 dateList.Add(DateTime.Now.AddDays(-i).ToString("yyyy-MM-dd"));
             }

             ViewBag.Before_15_Days = JsonConvert.SerializeObject(dateList);

             // The query window starts at midnight one day before the first axis date and ends at
             // the last second of today. Rows are later read only for dates in dateList, so only
             // those 15 days reach the chart.
             string beginDate = DateTime.Now.AddDays(-15).ToString("yyyy-MM-dd 00:00:00");
             string endDate = DateTime.Now.ToString("yyyy-MM-dd 23:59:59");

             paul.user.userClass user = new userClass(token, true);

             manageDB mydb = new manageDB();
             // The parameters are set once here and stay on mydb.comm, so the second query below
             // reuses the same @user_id, @beginDate and @endDate values.
             mydb.comm.Parameters.Clear();
             mydb.comm.Parameters.AddWithValue("@user_id", user.user_id);
             mydb.comm.Parameters.AddWithValue("@beginDate", beginDate);
             mydb.comm.Parameters.AddWithValue("@endDate", endDate);

             string strsql = "";
             // Style 120 in CONVERT gives 'yyyy-mm-dd hh:mi:ss', and cutting it to VARCHAR(10)
             // leaves 'yyyy-MM-dd', the same text as the dateList entries. GROUP BY then yields
             // one row per day.
             strsql = "SELECT CONVERT(VARCHAR(10),date_time,120) AS date_time,SUM(chongzhi) AS chongzhi,SUM(tixian) AS tixian,SUM(bet) AS bet,SUM(caijin) AS caijin,SUM(acount) AS acount,SUM(return_point) AS return_point FROM report WHERE [user_id]=@user_id AND date_time BETWEEN @beginDate AND @endDate GROUP BY CONVERT(VARCHAR(10),date_time,120);";
             DataTable dt = mydb.getDataTable(strsql);

             // Switching connString after the first query points the same command at the money
             // database for the winnings query. Moving this line above the first getDataTable
             // would send the report query there as well.
             mydb.connString = ClsDatabase.CConnString.connString_money;
             // Sums, per day, the positive order_money of money_order rows whose money_from is
             // '下注'. These daily totals become the 派奖 series.
             strsql = "SELECT CONVERT(VARCHAR(10),date_time,120) AS date_time,SUM(order_money) AS order_money FROM " + ClsDatabase.CTableName.money_order() + " WHERE [user_id]=@user_id AND money_from='下注' AND order_money>0 AND date_time BETWEEN @beginDate AND @endDate GROUP BY CONVERT(VARCHAR(10),date_time,120);";
             DataTable dtwin = mydb.getDataTable(strsql);

             // A day without a row adds decimal.Zero to every list, which keeps all seven lists at
             // 15 entries and aligned with the axis. For example, with report rows for only two
             // dates, the other 13 positions hold 0.
             foreach (string date in dateList)
             {
                 // Because of the GROUP BY, dayRows[0] is the day's only row. DataTable.Select
                 // compares the string date_time column with the date literal.
                 DataRow[] dayRows = dt.Select("date_time='" + date + "'");
                 if (dayRows.Count() > 0)
                 {
                     List_ChongZhi.Add(Utity.Common.CUtil.string2decimal(dayRows[0]["chongzhi"].ToString()));
                     List_TiXian.Add(Utity.Common.CUtil.string2decimal(dayRows[0]["tixian"].ToString()));
                     List_TouZhu.Add(Utity.Common.CUtil.string2decimal(dayRows[0]["bet"].ToString()));
                     List_FanDian.Add(Utity.Common.CUtil.string2decimal(dayRows[0]["return_point"].ToString()));
                     List_YongJin.Add(Utity.Common.CUtil.string2decimal(dayRows[0]["caijin"].ToString()));
                     List_YingKui.Add(Utity.Common.CUtil.string2decimal(dayRows[0]["acount"].ToString()));
                 }
                 else
                 {
                     List_ChongZhi.Add(decimal.Zero);
                     List_TiXian.Add(decimal.Zero);
                     List_TouZhu.Add(decimal.Zero);
                     List_FanDian.Add(decimal.Zero);
                     List_YongJin.Add(decimal.Zero);
                     List_YingKui.Add(decimal.Zero);
                 }

                 // Winnings come from a separate table with its own set of days, so they are
                 // matched independently of the report row for the same date.
                 DataRow[] winRows = dtwin.Select("date_time='" + date + "'");
                 if (winRows.Count() > 0)
                 {
                     Listwin.Add(Utity.Common.CUtil.string2decimal(winRows[0]["order_money"].ToString()));
                 }
                 else
                 {
                     Listwin.Add(decimal.Zero);
                 }
             }

             // Each series is serialized separately as {name, data}. ServiceFee carries the caijin
             // sums and ProfitLoss the acount sums.
             ViewBag.TopUp = JsonConvert.SerializeObject(new { name = "充值", data = List_ChongZhi });
             ViewBag.Withdraw = JsonConvert.SerializeObject(new { name = "提现", data = List_TiXian });
             ViewBag.ServiceFee = JsonConvert.SerializeObject(new { name = "佣金", data = List_YongJin });
             ViewBag.Bet = JsonConvert.SerializeObject(new { name = "投注", data = List_TouZhu });
             ViewBag.ReturnPoint = JsonConvert.SerializeObject(new { name = "返点", data = List_FanDian });
             ViewBag.Win = JsonConvert.SerializeObject(new { name = "派奖", data = Listwin });
             ViewBag.ProfitLoss = JsonConvert.SerializeObject(new { name = "盈亏", data = List_YingKui });
             return View("UserStats");
             #endregion
         }

        #endregion
        #region 个人报表
         /// <summary>
         /// Only renders the view after the token filter; no report data is loaded or passed as a
         /// model here.
         /// </summary>
         [CheckTokenFilter]
         public ActionResult UserReport()
        {
            return View("UserReport");  
        }
        #endregion



        #region 余额记录

        [CheckTokenFilter]
        public ActionResult UserBalanceLog()
        {
            return View("UserBalanceLog");
        }

        #endregion

        #region 投注记录

        [CheckTokenFilter]
        public ActionResult UserBettingLog()
        {
            return View("UserBettingLog");
        }
        #endregion
      
        #region 收货地址

        /// <summary>
        /// One action both reads and saves. A request with a non-empty username saves name, mobile
        /// and address and answers JSON with result 1 or 0; any other request shows the stored
        /// record in the view.
        /// </summary>
        [CheckTokenFilter]
        public ActionResult UserAddress()
        {
            string userId = new serverUser(CSession.GetToken(this)).GetUser().user_id;
            ClsDatabase.CDBRegister_record record = new ClsDatabase.CDBRegister_record();

            // username decides the mode. mobile and address must then be present too, because
            // IndexOf is called on them without a null check.
            if (!string.IsNullOrEmpty(Request["username"]))
            {
                string name = Request["username"];
                string phone = Request["mobile"];
                string address = Request["address"];

                // A '*' at an index above 0 refuses the save with result 0 and a message asking
                // for the field to be filled in again.
                if (phone.IndexOf("*") > 0) return Json(new { result = 0, msg = "请重新填写联系电话" }, JsonRequestBehavior.AllowGet);
                if (address.IndexOf("*") > 0) return Json(new { result = 0, msg = "请重新填写收货地址" }, JsonRequestBehavior.AllowGet);

                // The record is looked up by user id. The first save inserts, and later saves
                // update the record found for that user id.
                if (record.loadRegisterRecord4UserId(userId) == null)
                {
                    record.addRegisterRecord(name, phone, address, "", "", userId, "");
                }
                else
                {
                    record.updateRegisterRecord(name, phone, address, "", "", userId, "");
                }
                return Json(new { result = 1, msg = "登记成功" }, JsonRequestBehavior.AllowGet);
            }
            
            // The stored phone and address are shown through CStaticUtitl.FormatTel and
            // FormatAddress, not as stored. With no record, the three ViewData keys stay unset.
            DataRow dr = record.loadRegisterRecord4UserId(userId);
            if (dr != null)
            {
                ViewData["username"] = dr["name"];
                ViewData["mobile"] = CStaticUtitl.FormatTel(dr["phone"].ToString());
                ViewData["address"] = CStaticUtitl.FormatAddress(dr["address"].ToString());
            }
            return View();
        }

        #endregion

        #region 站内信

        /// <summary>
        /// page comes from the query string and defaults to 1. Messages for the token's user are
        /// fetched 15 per page, and the result is the view's model.
        /// </summary>
        [CheckTokenFilter]
        public ActionResult Message(int page = 1)
        {
            string userId = new serverUser(CSession.GetToken(this)).GetUser().user_id;
            return View("Message", new CDBMessage().getUserMessages(userId, 15, page));
        }

        #endregion

        #region 推荐有奖

        /// <summary>
        /// Besides the token filter, the action logs in again with the token through serverUser_sub
        /// and shows the login view if that fails. main must be a serverUser_sub, because
        /// getCountAndMoneyByMonth is reached by casting it.
        /// </summary>
        [CheckTokenFilter]
        public ActionResult Recomment()
        {
            string token = CSession.GetToken(this);
            servermain main = new serverUser_sub();

            bool isLogin;
            main.Login(token, out isLogin);
            if (!isLogin)
            {
                return View("login");
            }

            // The main site address from system config gets a trailing '/' unless it already ends
            // with one, so the register.aspx path joins cleanly. For example, a value of length 12
            // whose last '/' is at index 7 fails the check (7 ≠ 11) and gains the slash.
            string mainUrl = new ClsDatabase.CDBSystem_config().GetInfo("SYSTEM_MAINWEBSITE");
            if (mainUrl.LastIndexOf("/") != mainUrl.Length - 1)
            {
                mainUrl = mainUrl + "/";
            }
            int type = main.GetUser().user_type;
            string message = "";
            string reUrl = "";
            // message stays empty for a normal member whose monthly info exists. It gets a notice
            // for a normal member without monthly info and for any other user type.
            if (userClass.UserType.NormalMember == type)
            {
                // info is read as [count, amount] strings and parsed with int.Parse and
                // double.Parse, so non-numeric values throw.
                string[] info = ((serverUser_sub)main).getCountAndMoneyByMonth(main.GetUser().user_number);
                if (info != null)
                {
                    int count = int.Parse(info[0]);
                    double money = double.Parse(info[1]);
                    if (count < 1 || money < 100)
                    {
                        string number = main.GetUser().user_number;
                        message = "";
                        reUrl = mainUrl + "register.aspx?reid=" + number;
                    }
                    else
                    {
                        string number = main.GetUser().user_number;
                        message = "";
                        reUrl = mainUrl + "register.aspx?reid=" + number;
                    }
                }
                else
                {
                    message = "温馨提示：您当月没有充值记录，不能参与该活动。";
                    reUrl = "";
                }
            }
            else
            {
                message = "温馨提示：您是代理账号，不能参与该活动。";
                reUrl = "";
            }
            reUrl = mainUrl + "register.aspx?reid=" + main.GetUser().user_number;

            // The view reads message, mainUrl and reUrl from ViewData, together with the referral
            // report model below.
            ViewData["message"] = message;
            ViewData["mainUrl"] = mainUrl;
            ViewData["reUrl"] = reUrl;
            TalviDor.Models.ViewModel.VM_Recomment.RecommendUserReportPage model = GetRecommandUserReportSummary(token, 100, 1);//根据登录者Token直接查询推荐报表
            ViewData["recommendUserReportPage"] = model;
            return View("Recomment");

        }
        #endregion

        #region 客服中心

        /// <summary>
        /// The customer-service page and the help pages below carry no CheckTokenFilter, so they
        /// render without a session token. Each returns its view with no model.
        /// </summary>
        public ActionResult ServiceCenter()
        {
            return View();
        }

        #region 充值指引

        //未到账怎么办
        public ActionResult recharge_non_into_account()
        {
            return View("recharge_non_into_account");
        }
        //网银/快捷支付如何充值
        public ActionResult recharge_how_onlinebank()
        {
            return View("recharge_how_onlinebank");
        }
        //微信如何充值
        public ActionResult recharge_how_wechat()
        {
            return View("recharge_how_wechat");
        }
        //支付宝如何充值
        public ActionResult recharge_how_alipay()
        {
            return View("recharge_how_alipay");
        }

        #endregion

        #region 提现指引

        //为什么没到账
        public ActionResult withdraw_why_noninto()
        {
            return View("withdraw_why_noninto");
        }
        //如何进行提现
        public ActionResult withdraw_how_withdraw()
        {
            return View("withdraw_how_withdraw");
        }
        //怎么解除限制提现
        public ActionResult withdraw_what_sales()
        {
            return View("withdraw_what_sales");
        }

        #endregion

        #region 投注遇到点问题

        //体育简介
        public ActionResult lottery_introduce()
        {
            return View("lottery_introduce");
        }
        //体育玩法介绍
        public ActionResult lottery_method_introduce()
        {
            return View("lottery_method_introduce");
        }
        //如何进行投注
        public ActionResult lottery_betting_introduce()
        {
            return View("lottery_betting_introduce");
        }
        //如何查询中奖信息
        public ActionResult lottery_winningquery()
        {
            return View("lottery_winningquery");
        }

        #endregion

        #region 其他玩法

        //如何开始任务
        public ActionResult other_howbegin()
        {
            return View("other_howbegin");
        }
        //任务介绍
        public ActionResult other_introduce()
        {
            return View("other_introduce");
        }
        //流水任务常见问题
        public ActionResult other_relationQA()
        {
            return View("other_relationQA");
        }

        #endregion

        #region 平台介绍

        //如何进行平台升级
        public ActionResult new_platform()
        {
            return View("new_platform");
        }
        //如何修改银行卡
        public ActionResult new_updatecard()
        {
            return View("new_updatecard");
        }
        //如何查看投注与返水
        public ActionResult new_report()
        {
            return View("new_report");
        }
        //为何游戏统计与充提统计不一致
        public ActionResult new_analysis()
        {
            return View("new_analysis");
        }

        #endregion

        #region 代理政策

        //如何开始推广赚钱
        public ActionResult proxy_promotion()
        {
            return View("proxy_promotion");
        }
        //团队报表分析 
        public ActionResult proxy_groupreport()
        {
            return View("proxy_groupreport");
        }
        //个人设置
        public ActionResult proxy_personalsetting()
        {
            return View("proxy_personalsetting");
        }
        //平台合作
        public ActionResult proxy_joinus()
        {
            return View("proxy_joinus");
        }

        #endregion

        #endregion

        #region 投注记录
        /// <summary>
        /// Builds the two pickers for the draw-record page. lotteryId must be an integer string,
        /// since Convert.ToInt32 throws otherwise; it selects the template put into ViewData and
        /// the open-time list.
        /// </summary>
        public ActionResult BettingRecord(string opentime, string lotteryId = "1")
        {
            ssc.system.settingClass c_setting = new ssc.system.settingClass();
            int lotteryCount = c_setting.lotteryNamerray.Length;
            CDBLottery_info dbLotteryInfo = new CDBLottery_info();
            BetRecord model = new BetRecord();

            ViewData["template"] = settingClass.toLotteryClass(Convert.ToInt32(lotteryId));
            ViewBag.lotteryID = lotteryId;
            List<SelectListItem> lotteryInfo = new List<SelectListItem>();
            // Lottery ids are 1-based positions in lotteryNamerray: item i shows name[i-1] with
            // value "i". The item whose value equals lotteryId as text is selected.
            for (int i = 1; i <= lotteryCount; i++)
            {
                string lottery_type = "" + i;
                lotteryInfo.Add(new SelectListItem()
                {
                    Text = c_setting.lotteryNamerray[i - 1],
                    Value = "" + i,
                    Selected = lottery_type.Equals(lotteryId)
                });
            }
            model.lotteryInfo = lotteryInfo;

            List<SelectListItem> lottery_opentime = new List<SelectListItem>();
            // Each open_time row becomes an item whose text and value are the same string. The
            // item equal to opentime is selected, and a null opentime selects none.
            foreach (DataRow row in dbLotteryInfo.GetBylottery_type(Convert.ToInt32(lotteryId)).Rows)
            {
                lottery_opentime.Add(new SelectListItem()
                {
                    Text = Convert.ToString(row["open_time"]),
                    Value = Convert.ToString(row["open_time"]),
                    Selected = Convert.ToString(row["open_time"]).Equals(opentime)

                });
            }
            model.lottery_opentime = lottery_opentime;
            return View("BettingRecord", model);
        }
        /// <summary>
        /// 根据template 跳转到指定游戏投注记录页
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="opentime">开奖时间</param>
        /// <returns></returns>
        public ActionResult GetRecord(string template, string opentime, string lotteryId = "1")
        {
            // The literal text "null" from the client counts as no date, so the per-game actions
            // load rows by lottery type instead of parsing a date.
            if (opentime != null && opentime.Equals("null"))
            {
                opentime = null;
            }
            // lotteryId 19 goes to PCEGG_Record whatever the template is, so this check has to
            // stay ahead of the switch.
            if (lotteryId == "19")
                return RedirectToAction("PCEGG_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });

            // Any template not listed, including null, falls through to the SSC page. For example,
            // template "2" goes to Betting_11X5_Record with the same three values passed as route
            // values.
            switch (template)
            {
                case "2"://11选5 
                    return RedirectToAction("Betting_11X5_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
                case "3"://快三 
                    return RedirectToAction("Betting_3D_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
                case "4"://六合彩
                    return RedirectToAction("Betting_HK6_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
                case "5"://K3
                    return RedirectToAction("Betting_K3_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
                case "6"://KL8
                    return RedirectToAction("Betting_KL8_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
                case "10"://PK10
                    return RedirectToAction("Betting_PK10_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
                default: //ssc
                    return RedirectToAction("Betting_SSC_Record", new { opentime = opentime, lotteryId = lotteryId, template = template });
            }

        }

        /// <summary>
        /// 根据template 跳转到指定游戏投注记录页 时时彩
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="opentime">开奖时间</param>
        /// <param name="lotteryId">游戏id</param>
        /// <returns></returns>
        public ActionResult Betting_SSC_Record(string template, string opentime, string lotteryId = "1")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet1_Record = new List<Bet1_Record>();
            CDBLottery_info dbLotteryInfo = new CDBLottery_info();
            System.Data.DataTable dbLotteryDt = null;
            Bet1_Record drawRecord = null;
            char separator = ',';
            NumberMethod numMethod = new NumberMethod(5);

            // With no opentime, draws are read by lottery type alone. With an opentime, the range
            // runs from that day's midnight to the next day's midnight.
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dbLotteryDt = dbLotteryInfo.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                // opentime must parse as a date once " 00:00:00" is appended, or
                // Convert.ToDateTime throws. For example, a day D gives stime = D 00:00 and
                // realetime = D+1 00:00.
                DateTime stime = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime etime = stime.AddDays(1);
                // The next day goes through the current culture's short date string and is parsed
                // back, which yields midnight of that day.
                DateTime realetime = Convert.ToDateTime(string.Format("{0} 00:00:00", etime.ToShortDateString()));
                dbLotteryDt = dbLotteryInfo.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), stime, realetime);
            }

            foreach (DataRow row in dbLotteryDt.Rows)
            {
                drawRecord = new Bet1_Record();
                drawRecord.Periods_num = Convert.ToString(row["expect_number"]);
                // open_number must hold at least five comma-separated integers. Fewer parts make
                // openNums[4] throw, and non-digits make Convert.ToInt32 throw.
                string[] openNums = Convert.ToString(row["open_number"]).Split(separator);
                drawRecord.Fst_num = openNums[0];//万
                drawRecord.Sec_num = openNums[1];//千
                drawRecord.Thr_num = openNums[2];//百
                drawRecord.Four_num = openNums[3];//十
                drawRecord.Five_num = openNums[4];//个
                drawRecord.Bettype = new List<BetType>();
                drawRecord.Digit = new List<DigitInfo>();
                // Digit is filled from the five parsed digits, in the same order as Fst_num
                // through Five_num.
                drawRecord.Digit = CMobileUtil.GetSSCNumberStatus(Convert.ToInt32(openNums[0]), Convert.ToInt32(openNums[1]), Convert.ToInt32(openNums[2]), Convert.ToInt32(openNums[3]), Convert.ToInt32(openNums[4]));
                //三星和值
                BetType betType = new BetType();
                // Type "0" ties this entry to the title set with Type "0" below (前三, 中三, 后三).
                // Fst_Num, Sec_Num and Thd_Num line up with those three headings.
                betType.Type = "0";
                betType.Fst_Num = Convert.ToString(numMethod.GetNum_plus(openNums, 3));
                betType.Sec_Num = Convert.ToString(numMethod.GetMid_plus(openNums));
                betType.Thd_Num = Convert.ToString(numMethod.GetBack_plus(openNums, 3));
                drawRecord.Bettype.Add(betType);

                //五星和值
                betType = new BetType();
                // Type "1" pairs with the titles 五星和值, 二星前二 and 二星后二: first the total of all
                // parts, then GetNum_plus and GetBack_plus with 2.
                betType.Type = "1";
                betType.Fst_Num = Convert.ToString(numMethod.GetTotal(openNums));
                betType.Sec_Num = Convert.ToString(numMethod.GetNum_plus(openNums, 2));
                betType.Thd_Num = Convert.ToString(numMethod.GetBack_plus(openNums, 2));
                drawRecord.Bettype.Add(betType);


                model.List_Bet1_Record.Add(drawRecord);
            }

            // These arrays only label the table. The order of Arr_DigitType matches Fst_num
            // through Five_num.
            model.Arr_BetType = new string[] { "三星和值", "其他和值" };
            model.Arr_DigitType = new string[] { "万", "千", "百", "十", "个" };
            model.Arr_BetType_Title = new List<BetTitle>();

            // Each BetTitle holds the three headings for the BetType entries that share its Type
            // value.
            BetTitle title = new BetTitle();
            title.Type = "0";
            title.Fst_Title = "前三";
            title.Sec_Title = "中三";
            title.Trd_Title = "后三";
            model.Arr_BetType_Title.Add(title);

            title = new BetTitle();
            title.Type = "1";
            title.Fst_Title = "五星和值";
            title.Sec_Title = "二星前二";
            title.Trd_Title = "二星后二";
            model.Arr_BetType_Title.Add(title);

            return View("Betting_SSC_Record", model);
        }
        /// <summary>
        /// 根据template 跳转到指定游戏投注记录页 11选5
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="opentime">开奖时间</param>
        /// <param name="lotteryId">游戏id</param>
        /// <returns></returns>
        public ActionResult Betting_11X5_Record(string template, string opentime, string lotteryId = "7")
        {
            ViewData["template"] = template;
            BetRecord model = new BetRecord();
            model.List_Bet2_Record = new List<Bet2_Record>();
            CDBLottery_info dbLotteryInfo = new CDBLottery_info();
            System.Data.DataTable dbLotteryDt = null;
            if (string.IsNullOrWhiteSpace(opentime))
            {
                dbLotteryDt = dbLotteryInfo.GetDataBy_lottery_type(Convert.ToInt32(lotteryId));
            }
            else
            {
                DateTime stime = Convert.ToDateTime(string.Format("{0} 00:00:00", opentime));
                DateTime etime = stime.AddDays(1);
                DateTime realetime = Convert.ToDateTime(string.Format("{0} 00:00:00", etime.ToShortDateString()));
                dbLotteryDt = dbLotteryInfo.GetDataBylottery_opentime(Convert.ToInt32(lotteryId), stime, realetime);
            }

            NumberMethod numMethod = new NumberMethod(5);

            char separator = ',';
            // A null or empty table leaves List_Bet2_Record empty instead of failing, and the view
            // still gets a model. Each row must still hold at least five parts, because
            // openNums[4] is read.
            if (dbLotteryDt != null && dbLotteryDt.Rows.Count > 0)
            {
                foreach (DataRow row in dbLotteryDt.Rows)
                {
                    string[] openNums = Convert.ToString(row["open_number"]).Split(separator);

                    model.List_Bet2_Record.Add(new Bet2_Record()
                    {
                        Periods_num = Convert.ToString(row["expect_number"]),
                        Fst_num = openNums[0],//万
                        Sec_num = openNums[1],//千
                        Thr_num = openNums[2],//百
                        Four_num = openNums[3],//十
                        Five_num = openNums[4],//个
                        Total = Convert.ToString(numMethod.GetTotal(openNums))
                    });
                }
            }
            return View("Betting_11X5_Record", model);
        }
        #endregion
    }
}
