/*
 * Serves the mobile lottery pages and accepts bets for several lottery families. Betting renders a
 * lottery's betting page, or places a single or chase bet when a bettingList field is posted.
 * Betting4, Betting5, Betting7 and Betting10 handle their own lottery families, each through its
 * own server-lottery object. Each betting action reads the session token, logs in through a
 * service object for the lottery id, refreshes the user's online time, checks the current schedule
 * window, submits the bet and replies with JSON: a result key plus the user's frozen, game and
 * available points. Payout values are computed as begin_bonus + level_value / 0.005 *
 * bonus_distance, and Betting throttles bets per token through the shared ht_bet_last_time table.
 * The last actions render the sport, promotion and app-download pages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using ClsDatabase;
using paul;
using paul.json;
using paul.Plan;
using paul.services;
using paul.Services.db;
using paul.system;
using paul.user;
using SSCMobile.Models;
using ssc.system;
using BraveNo.Entity;
using Utity.Common;
using Utity.Entity;
using Utity.Models;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        //
        // 下注页
        [TalviDor.Attribute.CheckTokenFilter]
        public ActionResult Betting(string id)
        {
            // The session token is the login credential passed to the service object below, and
            // also the key for the per-user betting throttle.
            string token = CSession.GetToken(this);

            // The default of 1 is overwritten on every path that continues past the id checks.
            int lotteryid = 1;
            String mlotteryid = "";
            // The route id wins; otherwise the numeric lotteryId field is used. mlotteryid stays
            // empty when the route id is given, so the INSTANT_LOTTERY comparisons below, which
            // test mlotteryid, can only match when the lottery came from the lotteryId field.
            if (string.IsNullOrEmpty(id))
            {
                if (string.IsNullOrEmpty(Request["lotteryId"]))
                {
                    // An MVC action that returns null produces an empty response, with no error
                    // text.
                    return null;
                }
                mlotteryid = Request["lotteryId"];
                if (CMobileUtil.IsNumber(mlotteryid))
                {
                    lotteryid = CMobileUtil.GetLotteryId(mlotteryid);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                lotteryid = CMobileUtil.GetLotteryId(id);
            }
            // The lottery class chooses the rule-id mapping, the formatting branches, the bonus
            // lookups and the view name used at the end of this action.
            int mlottery_type = ssc.system.settingClass.toLotteryClass(lotteryid);

            serverLottery serv = new serverLottery();
            bool is_logined = false;
            // Login ties the service object to this token and lottery. If it reports failure, the
            // user is sent to relogin before anything else is read.
            serv.Login(token, lotteryid.ToString(), out is_logined);
            if (!is_logined)
            {
                return Relogin();
            }

            userClass user = serv.GetUser();
            user.onlineLast();
            // The user's level value raises each payout above its base. For example, with value
            // 0.01, begin_bonus 1800 and bonus_distance 2, the bonus is 1800 + 0.01 / 0.005 * 2 =
            // 1804.
            double value = user.level_value();

            //-投注下注
            if (Request["bettingList"] != null)
            {
                String mbettingList = Request["bettingList"];//下注类型 
                // Double.Parse throws if price is missing or not numeric, so such a request fails
                // before any bet is saved.
                if (Double.Parse(Request["price"]) < 0.1)
                {
                    return Error("最小单注限额0.1元！");
                }
                String misTraceModel = Request["isTraceModel"];//是否追号模式(0：否，1：是)
                String mtraceList = Request["traceList"];//追号列表
                String mtraceTotalMoney = Request["traceTotalMoney"];//追号的总金额
                String misCheckStopWhenBonus = Request["isCheckStopWhenBonus"];//是否中奖停止追号
                decimal itraceTotalMoney = 0;
                // TryParse leaves 0 when traceTotalMoney is missing or malformed, so the balance
                // check below then passes.
                decimal.TryParse(mtraceTotalMoney, out itraceTotalMoney);
                if (itraceTotalMoney > user.GetAvailablePoint())
                {
                    return Error("您的余额不足！");
                }
                List<betting_Json_home> bettingList = JsonHelper
                    .JsonDeserialize<List<betting_Json_home>>(mbettingList);
                // Only the first entry is kept. With three entries, RemoveRange(1, 2) leaves index
                // 0, so the loop below runs at most once.
                if (bettingList.Count() > 1)
                {
                    bettingList.RemoveRange(1, bettingList.Count() - 1);
                }

                // The plan supplies the current schedule window and the issue number that a
                // non-chase bet is saved against.
                var plan = new paul.Plan.LotteryPlan(lotteryid);
                var schedule = plan.getCurrentLotterySchedule();
                String mexpectNumber = plan.getNextExpectNumber();

                // 判断是否在下注期限内。
                if (!serverLottery.INSTANT_LOTTERY.ToString().Equals(mlotteryid))
                {
                    if (DateTime.Now <= schedule.StartTime
                        || DateTime.Now >= schedule.EndTime)
                    {
                        return Error("已经过了投注时间,请返回");
                    }
                }
                // 下注间隔时间不能少于3秒
                lock (ht_bet_last_time)
                {
                    if (!ht_bet_last_time.ContainsKey(token))
                    {
                        ht_bet_last_time.Add(token, DateTime.Now);
                    }
                    else
                    {
                        // The stored time goes through ToString and is parsed back. The default
                        // format drops fractions of a second, so the measured gap can exceed the
                        // real one by under a second. Example: a bet accepted at 10:00:00 blocks a
                        // retry at 10:00:02, while one at 10:00:03 passes because 3 is not below
                        // 3.
                        DateTime lastBetTime = DateTime.Parse(ht_bet_last_time[token].ToString());
                        TimeSpan ts = DateTime.Now - lastBetTime;
                        if (ts.TotalSeconds < 3)
                        {
                            return Error("您下注速度太快,请稍等下注,请返回");
                        }
                        ht_bet_last_time[token] = DateTime.Now;
                    }
                }
                // 下注
                InfoList_Json returnJson = new InfoList_Json();
                returnJson.infoList = new List<Key_Json>();
                returnJson.useInfo = new UseInfo_Json();

                foreach (betting_Json_home item in bettingList)
                {
                    // Rules 80 and 81 skip the digit check because their selections are matched
                    // against bet names below. For other rules only digits, whitespace, '|' and
                    // ',' are allowed, so "1,2|3" passes and "a1" fails.
                    if (item.ruleId != "80" && item.ruleId != "81")
                    {
                        if (!new Regex(@"^[\d\s|,]+$").IsMatch(item.selNums))
                        {
                            return Error("下注号码不正确！");
                        }
                    }

                    // The client rule id is mapped to an internal bet id for this lottery class.
                    // Mapped ids of 100 or more take a different formatting branch and are then
                    // reduced by 100.
                    int bet_id = CMobileUtil.GetHomeRuleId(mlottery_type, item.ruleId);
                    double unitprice = double.Parse(item.unitPrice);
                    double betCount = double.Parse(item.totalBetting);
                    // Zero, negative, infinite and NaN values are all rejected here, since NaN > 0
                    // is false.
                    if (!IsPositiveAmount(unitprice) || !IsPositiveAmount(betCount))
                    {
                        return Error("投注失败,下注的格式有误!");
                    }
                    // The order total is unit price times bet count. For example, 2 × 5 = 10.
                    double amount = unitprice
                        * betCount;
                    string str_bets = "";
                    StringBuilder sb_bet_record = new StringBuilder();
                    // Each '|'-separated group is formatted on its own, and the results are joined
                    // with '-'.
                    string[] sellist = item.selNums.Split("|".ToCharArray());
                    // Ids of 100 and above use bet_record_format2. In lottery class 2, ids 133 and
                    // 134 use bet_record_format3 instead. The id is then reduced by 100, so 133
                    // becomes 33.
                    if (bet_id >= 100)
                    {
                        foreach (string selection in sellist)
                        {
                            if (mlottery_type == 2)
                            {
                                if (bet_id == 133 || bet_id == 134)
                                {
                                    sb_bet_record
                                            .Append(CMobileUtil
                                            .bet_record_format3(selection))
                                            .Append("-");

                                    continue;
                                }
                            }
                            sb_bet_record.Append(CMobileUtil
                                    .bet_record_format2(selection)).Append("-");
                        }
                        // Trim strips the leading and trailing '-' left by the join.
                        str_bets = sb_bet_record.ToString().Trim("-".ToCharArray());
                        bet_id = bet_id - 100;
                    }
                    else
                    {
                        foreach (string selection in sellist)
                        {
                            // Id 79 puts ",,,," before each formatted group. Ids 80 and 81 keep
                            // the raw selection and end each one with ','. That trailing comma
                            // survives, because the Trim below strips only '-'.
                            if (bet_id == 79)
                            {
                                sb_bet_record.Append(",,,,")
                                        .Append(CMobileUtil
                                        .bet_record_format(mlottery_type, selection)).Append("-");
                            }
                            else if (bet_id == 80 || bet_id == 81)
                            {
                                sb_bet_record.Append(selection).Append(",");
                            }
                            else
                            {
                                sb_bet_record.Append(CMobileUtil
                                        .bet_record_format(mlottery_type, selection)).Append("-");
                            }
                        }
                        str_bets = sb_bet_record.ToString().Trim("-".ToCharArray());

                    }
                    // An id of 79 that remains after formatting is replaced by the 定位胆 constant of
                    // this lottery class's enum. Other classes keep 79.
                    if (mlottery_type == 1)
                    {
                        if (bet_id == 79)
                        {
                            bet_id = config.CEnumsscLottery_BetType.str定位胆;
                        }
                    }
                    else if (mlottery_type == 2)
                    {
                        if (bet_id == 79)
                        {
                            bet_id = config.CEnum11x5Lottery2_BetType.str定位胆;
                        }
                    }

                    CDBlottery_setting setting = new CDBlottery_setting();


                    string new_bonus = "0";

                    // Ids 80 and 81 read bonus rows by game name. They produce a comma-separated
                    // list with one three-decimal bonus for each row whose bet_name occurs in
                    // str_bets. If no name matches, new_bonus becomes an empty string.
                    if (bet_id == 80
                        || bet_id == 81)
                    {
                            String game_name = bet_id == 80
                                ? "牛牛" : "斗牛大小单双";
                            DataTable dt = setting.GetBonusByBetId(bet_id,
                                        mlottery_type, game_name);
                            List<string> list = new List<string>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                String betName = dr["bet_name"].ToString();
                                // IndexOf is a plain substring test, so a bet name contained
                                // inside a longer selected name also matches.
                                if (str_bets.IndexOf(betName) >= 0)
                                {
                                    Double bonus = CUtil.string2double(Convert.ToString(dr["begin_bonus"]))
                                            + (value / 0.005 * CUtil.string2double(Convert.ToString(dr["bonus_distance"])));
                                    list.Add(bonus.ToString("f3"));
                                }
                            }
                            new_bonus = string.Join(",", list);
                  
                        //牛牛或斗牛大小单双奖金算法
                    }
                    else
                    {

                        // Other ids use the first settings row for this bet id, lottery class and
                        // the user's lottery_pan. If there are no rows the entry is rejected.
                        DataView dv = setting.GetByBet_id(bet_id, mlottery_type,
                                    serv.GetUser().lottery_pan
                        );
                        if (dv.Table.Rows.Count <= 0)
                        {
                            return Error("玩法不正确.");
                        }
                        DataRowView drv = dv[0];
                        double base_bonus = double.Parse(drv["begin_bonus"].ToString());//下限奖金
                        double bonusDistance = double.Parse(drv["bonus_distance"].ToString());
                        // Example: base 1950, distance 1 and level value 0.02 give 1950 + 0.02 /
                        // 0.005 * 1 = 1954, sent as "1954.000".
                        double new_bonus_value = (base_bonus + (value / 0.005 * bonusDistance));
                        new_bonus = new_bonus_value.ToString("f3");
                    }
                    XmlDocument xmldoc = new XmlDocument();
                    Key_Json keyJson = new Key_Json();

                    // A missing or "0" trace flag saves one bet for the next issue. "1" takes the
                    // chase path. Any other flag value saves nothing in this loop.
                    if (string.IsNullOrEmpty(misTraceModel) || misTraceModel == "0")
                    {
                        //非追号打单
                        string docStr_bet = string.Format(
                                "{0}|{1}|{2}-{3}|{4}|{5}|{6}",
                                lotteryid, bet_id, new_bonus, 0, unitprice, amount, str_bets);
                        // saveBet returns XML. Its result, message, money_dongjie and user_money
                        // elements are read below.
                        string betinfo = serv.saveBet(mexpectNumber, docStr_bet);
                        xmldoc.LoadXml(betinfo);

                    }
                    else if (misTraceModel == "1")
                    {
                        // Chasing is switched on only by a setting of "1" or a text that
                        // bool.TryParse reads as true. An empty or unreadable setting leaves it
                        // off.
                        String traceState = CSettting.getSetting("SYSTEM_OPEN_CHASE", false);//追号总开关
                        bool isTrace = false;
                        if (string.IsNullOrEmpty(traceState))
                        {
                            isTrace = false;
                        }
                        else if ("1".Equals(traceState))
                        {
                            isTrace = true;
                        }
                        else
                        {
                            bool.TryParse(traceState, out isTrace);
                        }
                        if (isTrace)
                        {
                            // The trace list needs at least one item, because its first and last
                            // issue numbers are read straight away. Each item's times value
                            // multiplies both the unit price and the amount for that issue.
                            List<traceItem> traceList = JsonHelper.JsonDeserialize<List<traceItem>>(mtraceList);
                            CDBLotteryChaseTask task = new CDBLotteryChaseTask();
                            string startIssue = traceList[0].issueNumber;
                            string stopIssue = traceList[traceList.Count - 1].issueNumber;
                            // One new GUID ties every issue bet saved in this chase to the task
                            // record added afterwards.
                            string taskId = Guid.NewGuid().ToString();
                            int savedCount = 0;
                            decimal savedMoney = 0;
                            // The loop stops at the first "no" that carries a message. stopIssue
                            // follows the last issue saved as "yes". Example: with five issues
                            // where the third fails, savedCount is 2 and stopIssue is the second
                            // issue.
                            foreach (traceItem trace in traceList)
                            {
                                //投多少倍的钱
                                string str_doc = string.Format("{0}|{1}|{2}-{3}|{4}|{5}|{6}", lotteryid, bet_id, new_bonus, 0,
                                        unitprice * trace.times, amount * trace.times, str_bets);
                                string betinfo = serv.saveBet(trace.issueNumber, str_doc, "1",
                                        taskId);
                                xmldoc.LoadXml(betinfo);
                                // 投注时有错误消息返回
                                if (xmldoc.GetElementsByTagName("result").Item(0).InnerText == "no"
                                    && xmldoc.GetElementsByTagName("message").Item(0).InnerText != "")
                                {
                                    keyJson.Key = "-100";
                                    keyJson.Value = xmldoc.GetElementsByTagName("message").Item(0).InnerText;
                                    break;
                                }
                                if (xmldoc.GetElementsByTagName("result").Item(0).InnerText == "yes")
                                {
                                    savedCount++;
                                    savedMoney += (decimal)(amount * trace.times);
                                    stopIssue = trace.issueNumber;
                                }
                            }
                            // 添加追号任务（含已下注的各期，后面一期失败时也要添加）。
                            if (savedCount > 0)
                            {
                                task.addLotteryChaseTask(taskId, serv.GetUser().user_id,
                                        savedCount, savedCount == traceList.Count ? itraceTotalMoney : savedMoney, lotteryid, startIssue,
                                        stopIssue, bet_id, str_bets, misCheckStopWhenBonus, serv.GetUser().is_xuxian);
                            }

                        }
                        else
                        {
                            // When chasing is switched off, the error is returned at once and
                            // nothing is saved.
                            keyJson.Key = "-100";
                            keyJson.Value = "没有开启追号功能.";
                            return Error(keyJson.Value);
                        }

                    }

                    // xmldoc holds the last save response here. A "no" with an empty message falls
                    // through, and its Key_Json is added with no key set.
                    if (xmldoc.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        // 投注失败返回数据。
                        if (xmldoc.GetElementsByTagName("message").Item(0).InnerText != "")
                        {
                            return Error(xmldoc.GetElementsByTagName("message").Item(0).InnerText);
                        }
                    }
                    else
                    {
                        // The "0," key is what the client receives as the success marker.
                        keyJson.Key = "0,";
                        string resultInfo = "您的投注订单已经提交成功，请注意系统通知，祝您游戏愉快！";
                        // For the instant lottery, the success text is replaced by the user's
                        // newest message, formatted as "id&title&content", when such a message
                        // exists.
                        if (serverLottery.INSTANT_LOTTERY.ToString().Equals(mlotteryid))
                        {
                            DataRow dr = new CDBMessage().getUserNewMessage(user.user_id, true);
                            if (dr != null)
                            {
                                resultInfo = dr["id"].ToString() + "&" + dr["message_title"].ToString() + "&" + dr["message_content"].ToString();
                            }
                        }
                        keyJson.Value = resultInfo;
                        returnJson.useInfo.FreezePoint = CUtil
                                .string2decimal(xmldoc.GetElementsByTagName("money_dongjie")
                                        .Item(0).InnerText);
                        returnJson.useInfo.GamePoint = CUtil.string2decimal(xmldoc
                                .GetElementsByTagName("user_money").Item(0).InnerText);
                        // Available points equal game points minus frozen points. For example, 100
                        // − 20 = 80.
                        returnJson.useInfo.AvailablePoint = returnJson.useInfo.GamePoint
                                - returnJson.useInfo.FreezePoint;
                    }

                    returnJson.infoList.Add(keyJson);
                }
                return Content(JsonHelper.JsonSerializer<InfoList_Json>(returnJson));
            }
            //--投注下注结束
            //--提示信息si
            id = string.IsNullOrEmpty(id) ? lotteryid.ToString() : id;
            lotteryid = -1;
            int.TryParse(id, out lotteryid);
            // Index is returned only when the parsed id equals -1.
            if (lotteryid == -1)
            {
                return Index();
            }
            var db = new CDBHelper();
            var level_value = user.level_value();
            db.GetBetTypePanels(user.user_level, level_value,
                        user.lottery_pan, mlottery_type
            );
            // The bet-type panels for the user's level, level value, pan and lottery class become
            // the view's bet-type list.
            ViewData["BetType_list"] = db.GetBetTypePanels(
                        user.user_level, level_value, user.lottery_pan, mlottery_type
            );
            ViewData["lottery_class_id"] = mlottery_type;
            ViewData["lotteryid"] = id;
            ViewData["LotteryName"] = CMobileUtil.GetLotteryName(lotteryid);
            // The current schedule of this lottery is handed to the view.
            ViewBag.Schedule = new paul.Plan.LotteryPlan(lotteryid).getCurrentLotterySchedule();

            //是否接收投注提醒
            ViewBag.isBetAlert = string.IsNullOrWhiteSpace(user.is_bet_alert) ? "0" : user.is_bet_alert;

            //统一获取服务端赔率参数
            List<TalviDor.Models.BetSettingSub> betSettings = new List<TalviDor.Models.BetSettingSub>();

            // Odds are prepared only for class 1 and class 10; other classes get an empty list.
            // Class 1 loads every sub-setting of the class and rounds to two decimals. For
            // example, 1.95 + 0.01 / 0.005 * 0.01 = 1.97.
            if (mlottery_type == 1)
            {
                DataTable dtables = new CDBlottery_setting_sub().GetAllByLottery_type(mlottery_type);
                if (dtables != null && dtables.Rows.Count > 0)
                {
                    TalviDor.Models.BetSettingSub model = null;
                    foreach (DataRow dr in dtables.Rows)
                    {
                        model = new TalviDor.Models.BetSettingSub();
                        model.lotteryType = Convert.ToString(dr["lottery_type"]);
                        model.bet_id = Convert.ToString(dr["bet_id"]);
                        model.bet_name = Convert.ToString(dr["bet_name"]);
                        double begin_bonus = CUtil.string2double(Convert.ToString(dr["begin_bonus"]));
                        double bonus_distance = CUtil.string2double(Convert.ToString(dr["bonus_distance"]));
                        double bet_peilv = Math.Round(begin_bonus + (level_value / 0.005 * bonus_distance), 2);
                        model.bet_peilv = bet_peilv.ToString();
                        betSettings.Add(model);
                    }
                }
            }
            else if (mlottery_type == 10)
            {
                manageDB helpDB = new manageDB();
                helpDB.comm.Parameters.Clear();
                // Class 10 reads bet ids 603 to 619 directly from lottery_setting and rounds to
                // three decimals.
                string strSql = "SELECT lottery_type,bet_id,bet_name,begin_bonus,bonus_distance FROM lottery_setting WHERE lottery_type='10' AND bet_id BETWEEN 603 AND 619";
                DataTable dtables = helpDB.getDataTable(strSql);
                if (dtables != null && dtables.Rows.Count > 0)
                {
                    TalviDor.Models.BetSettingSub model = null;
                    foreach (DataRow dr in dtables.Rows)
                    {
                        model = new TalviDor.Models.BetSettingSub();
                        model.lotteryType = Convert.ToString(dr["lottery_type"]);
                        model.bet_id = Convert.ToString(dr["bet_id"]);
                        model.bet_name = Convert.ToString(dr["bet_name"]);
                        double begin_bonus = CUtil.string2double(Convert.ToString(dr["begin_bonus"]));
                        double bonus_distance = CUtil.string2double(Convert.ToString(dr["bonus_distance"]));
                        double bet_peilv = Math.Round(begin_bonus + (level_value / 0.005 * bonus_distance), 3);
                        model.bet_peilv = bet_peilv.ToString();
                        betSettings.Add(model);
                    }
                }
            }

            //--提示信息
            if (lotteryid == serverLottery.INSTANT_LOTTERY)
            {
                return View("betting6", betSettings);
            }
            else if (lotteryid == 19)
            {
                return View("betting7");
            }
            return View("betting" + mlottery_type, betSettings);
        }

        // 六合彩下注
        public ActionResult Betting4()
        {
            // The token is read before the login check. The LHC service below needs it to log in.
            string token = CSession.GetToken(this);
            if (!CheckLogin())
            {
                return Relogin();
            }
            String mbetId = Request["betId"];
            // 投注类别ID
            String mbetCount = Request["betCount"];
            // 投注的注数
            String mbetTotal = Request["betTotal"];
            // 投注数量
            String mbetNos = Request["betNos"];// 投注的号码串
            // 投注号码
            String mbetMoney = Request["betMoney"];// 投注倍数
            // 投注倍数
            if (string.IsNullOrEmpty(mbetId)
                    || string.IsNullOrEmpty(mbetCount)
                    || string.IsNullOrEmpty(mbetTotal)
                    || string.IsNullOrEmpty(mbetNos)
                    || string.IsNullOrEmpty(mbetMoney))
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            // The lottery must use the HK6 template; otherwise the bet is refused.
            int id = int.Parse(Request["lotteryId"]);
            Lottery_Type_Model lt_model = Lottery_type_Cache.getById(id);
            if (lt_model.template != "HK6")
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            LHCServerLottery serv = new LHCServerLottery();
            bool is_logined = false;
            serv.Login(token, id.ToString(), out is_logined);
            if (!is_logined)
            {
                return Relogin();
            }
            serv.GetUser().onlineLast();

            LotterySchedule schedule = null;
            String expectNumber = "";
            // The 5FHK6 code takes its window and issue from LotteryPlan. Other HK6 lotteries use
            // the shared LHC schedule, with its IssueOrder as the issue number.
            if (lt_model.lottery_code == "5FHK6")
            {
                LotteryPlan plan = new paul.Plan.LotteryPlan(id);
                schedule = plan.getCurrentLotterySchedule();
                expectNumber = plan.getNextExpectNumber();
            }
            else
            {
                schedule = LotteryScheduleList.getXGLHCLotterySchedule();
                expectNumber = schedule.IssueOrder + "";
            }

            // This action checks the window against the database server's clock rather than
            // DateTime.Now, again with both bounds excluded.
            DateTime current = CDBServer.GetServerCurrentTime();

            // 判断是否在下注期限内。
            if (current <= schedule.StartTime
                || current >= schedule.EndTime)
            {
                return Error("已经过了投注时间,请返回");
            }

            // The arguments are passed in this order: bet id, issue, count, money multiple, total
            // and the number string.
            ResultObj resultObj = serv.bet(int.Parse(mbetId), expectNumber, int
                            .Parse(mbetCount), int.Parse(mbetMoney),
                    int.Parse(mbetTotal), mbetNos);

            if ("no".Equals(resultObj.result))
            { // 投注失败返回数据。
                return Error(resultObj.message);
            }
            InfoList_Json returnJson = new InfoList_Json();
            returnJson.infoList = new List<Key_Json>();
            returnJson.useInfo = new UseInfo_Json();
            //--存入
            Key_Json keyJson = new Key_Json();
            keyJson.Key = "0,";
            keyJson.Value = "您的投注订单已经提交成功，请注意系统通知，祝您游戏愉快！";

            // The balances come from the service result rather than from XML. Available points are
            // again game points minus frozen points.
            returnJson.useInfo.FreezePoint = CUtil.string2decimal(resultObj.money_dongjie);
            returnJson.useInfo.GamePoint = CUtil.string2decimal(resultObj.userMoney);
            returnJson.useInfo.AvailablePoint = returnJson.useInfo.GamePoint - returnJson.useInfo.FreezePoint;
            returnJson.infoList.Add(keyJson);
            return Content(JsonHelper.JsonSerializer<InfoList_Json>(returnJson));
        }

        /*
         * 5分六合彩的下注
         */
        public ActionResult Betting5()
        {
            

            string token = CSession.GetToken(this);
            if (!CheckLogin())
            {
                return Relogin();
            }
            String mlotteryId = Request["lotteryId"];// 彩种
            String mbettingList = Request["bettingList"];
            string mbetPrice = Request["price"];//投注的金额
            // int.Parse runs before the empty-field check below, so a missing lotteryId throws
            // instead of returning the error text.
            int lotteryid = int.Parse(mlotteryId);
            int mlottery_type = ssc.system.settingClass.toLotteryClass(lotteryid);
            if (string.IsNullOrEmpty(mlotteryId) || string.IsNullOrEmpty(mbettingList) || string.IsNullOrEmpty(mbetPrice))
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            // Only lottery class 5 is accepted by this action.
            if (mlottery_type != 5)
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            serverLottery sser = new serverLottery();
            bool is_logined = false;
            sser.Login(token, lotteryid.ToString(), out is_logined);
            if (!is_logined)
            {
                return Relogin();
            }
            sser.GetUser().onlineLast();

            LotteryPlan plan = new paul.Plan.LotteryPlan(lotteryid);
            LotterySchedule schedule = plan.getCurrentLotterySchedule();
            String mexpectNumber = plan.getNextExpectNumber();
            // 判断是否在下注期限内。
            if (DateTime.Now <= schedule.StartTime
                || DateTime.Now >= schedule.EndTime)
            {
                return Error("已经过了投注时间,请返回");
            }
            List<betting_Json_home> bettingList = JsonHelper
                    .JsonDeserialize<List<betting_Json_home>>(mbettingList);
            // Only the first posted entry is used. Its type, count, price and numbers must all be
            // present.
            betting_Json_home betting = bettingList[0];
            if (betting == null || string.IsNullOrEmpty(betting.betTypeId) || string.IsNullOrEmpty(betting.totalBetting)
                    || string.IsNullOrEmpty(betting.unitPrice) || string.IsNullOrEmpty(betting.selNums))
            {
                return Error("投注失败,下注的格式有误!");
            }
            int mbetTypeId = int.Parse(betting.betTypeId);
            double unitPrice = double.Parse(betting.unitPrice);
            if (!IsPositiveAmount(unitPrice))
            {
                return Error("投注失败,下注的格式有误!");
            }
            string mselNums = betting.selNums;
            // The bet count is recomputed on the server from the type and numbers. The client's
            // totalBetting is only checked for presence, and the amount uses the server count.
            int totalBetting = sser.getBetLottery5Count(mbetTypeId, mselNums);
            if (totalBetting <= 0)
            {
                return Error("投注失败,下注的格式有误!");
            }
            double amount = unitPrice * totalBetting;
            //计算赔付金额
            string bonus = sser.getUnitPaymentPrice(mbetTypeId, mselNums);
            if (mbetTypeId != 0)
            {
                // Bonuses for any type except 0 are halved. For example, "3.9" becomes 1.95.
                bonus = (double.Parse(bonus) / 2) + "";
            }
            string docStr_bet = string.Format(
                    "{0}|{1}|{2}-{3}|{4}|{5}|{6}", lotteryid, mbetTypeId, bonus, 0,
                    unitPrice, amount, mselNums);

            ResultObj resultObj = sser.saveBet5(mexpectNumber, docStr_bet);
            if ("no".Equals(resultObj.result))
            { // 投注失败返回数据。
                return Error(resultObj.message);
            }
            InfoList_Json returnJson = new InfoList_Json();
            returnJson.infoList = new List<Key_Json>();
            returnJson.useInfo = new UseInfo_Json();
            //--存入
            Key_Json keyJson = new Key_Json();
            keyJson.Key = "0,";
            keyJson.Value = "您的投注订单已经提交成功，请注意系统通知，祝您游戏愉快！";

            returnJson.useInfo.FreezePoint = CUtil.string2decimal(resultObj.money_dongjie);
            returnJson.useInfo.GamePoint = CUtil.string2decimal(resultObj.userMoney);
            returnJson.useInfo.AvailablePoint = returnJson.useInfo.GamePoint - returnJson.useInfo.FreezePoint;
            returnJson.infoList.Add(keyJson);
            string returnStr = JsonHelper.JsonSerializer<InfoList_Json>(returnJson);
            // The JSON is written straight into the response, and the null return adds nothing
            // more to it.
            Response.Write(returnStr);

            return null;

        }

        /*
         * 幸运28下注
         */
        public ActionResult Betting7()
        {

            // Betting7 needs lottery class 6 and present count, total and number fields.
            string token = CSession.GetToken(this);
            if (!CheckLogin())
            {
                return Relogin();
            }
            String mbetCount = Request["betCount"];
            String mbetTotal = Request["betTotal"];
            String mbetNos = Request["betNos"];
            int id = int.Parse(Request["lotteryId"]);
            int mlottery_type = ssc.system.settingClass.toLotteryClass(id);
            if (string.IsNullOrEmpty(mbetCount)
                    || string.IsNullOrEmpty(mbetTotal)
                    || string.IsNullOrEmpty(mbetNos)
                    || mlottery_type != 6)
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            // Count and total must both parse as integers of at least 1. A parse error is caught
            // and gets the same refusal message.
            try
            {
                int betCount = int.Parse(mbetCount);
                int betTotal = int.Parse(mbetTotal);
                if (betCount < 1 || betTotal < 1)
                {
                    return Error("投注失败.请刷新页面,重新投注.");
                }
            }
            catch
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            Lucky28ServerLottery serv = new Lucky28ServerLottery();
            bool is_logined = false;
            serv.Login(token, id.ToString(), out is_logined);
            if (!is_logined)
            {
                return Relogin();
            }
            serv.GetUser().onlineLast();

            LotteryPlan plan = new paul.Plan.LotteryPlan(id);
            LotterySchedule schedule = plan.getCurrentLotterySchedule();
            String expectNumber = plan.getNextExpectNumber();
            // 判断是否在下注期限内。
            if (DateTime.Now <= schedule.StartTime
                || DateTime.Now >= schedule.EndTime)
            {
                return Error("已经过了投注时间,请返回");
            }
            // The number string is passed on unchanged. Checking it is left to the service's bet
            // call.
            ResultObj resultObj = serv.bet(expectNumber,
                                int.Parse(mbetCount), int.Parse(mbetTotal), mbetNos);

            if ("no".Equals(resultObj.result))
            { // 投注失败返回数据。
                return Error(resultObj.message);
            }

            InfoList_Json returnJson = new InfoList_Json();
            returnJson.infoList = new List<Key_Json>();
            returnJson.useInfo = new UseInfo_Json();
            //--存入
            Key_Json keyJson = new Key_Json();
            keyJson.Key = "0,";
            keyJson.Value = "您的投注订单已经提交成功，请注意系统通知，祝您游戏愉快！";

            returnJson.useInfo.FreezePoint = CUtil.string2decimal(resultObj.money_dongjie);
            returnJson.useInfo.GamePoint = CUtil.string2decimal(resultObj.userMoney);
            returnJson.useInfo.AvailablePoint = returnJson.useInfo.GamePoint - returnJson.useInfo.FreezePoint;
            returnJson.infoList.Add(keyJson);
            return Content(JsonHelper.JsonSerializer<InfoList_Json>(returnJson));
        }

        /*
         * 北京赛车下注
         */
        public ActionResult Betting10()
        {

            
            // Betting10 accepts lottery class 10 only. As in Betting5, lotteryId is parsed before
            // it is checked for emptiness.
            string token = CSession.GetToken(this);
            if (!CheckLogin())
            {
                return Relogin();
            }
            String mlotteryId = Request["lotteryId"];// 彩种
            String mbettingList = Request["bettingList"];
            string mbetPrice = Request["price"];//投注的金额
            int lotteryid = int.Parse(mlotteryId);
            int mlottery_type = ssc.system.settingClass.toLotteryClass(lotteryid);
            if (string.IsNullOrEmpty(mlotteryId) || string.IsNullOrEmpty(mbettingList) || string.IsNullOrEmpty(mbetPrice))
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            if (mlottery_type != 10)
            {
                return Error("投注失败.请刷新页面,重新投注.");
            }
            serverLottery sser = new serverLottery();
            bool is_logined = false;
            sser.Login(token, lotteryid.ToString(), out is_logined);
            if (!is_logined)
            {
                return Relogin();
            }
            sser.GetUser().onlineLast();
            // Settings are loaded on the service before the user and the level value are read for
            // the odds lookup.
            sser.getSetting();
            userClass user = sser.GetUser();
            // 取得指定彩种的会员层级赔率值。
            Double level_value = user.level_value();

            LotteryPlan plan = new paul.Plan.LotteryPlan(lotteryid);
            LotterySchedule schedule = plan.getCurrentLotterySchedule();
            String mexpectNumber = plan.getNextExpectNumber();
            // 判断是否在下注期限内。
            if (DateTime.Now <= schedule.StartTime
                || DateTime.Now >= schedule.EndTime)
            {
                return Error("已经过了投注时间,请返回");
            }

            List<betting_Json_home> bettingList = JsonHelper
                        .JsonDeserialize<List<betting_Json_home>>(mbettingList);
            //赛车类型暂时只用一个订单
            betting_Json_home betting = bettingList[0];
            if (betting == null || string.IsNullOrEmpty(betting.betTypeId) || string.IsNullOrEmpty(betting.totalBetting)
                    || string.IsNullOrEmpty(betting.unitPrice) || string.IsNullOrEmpty(betting.selNums))
            {
                return Error("投注失败,下注的格式有误!");
            }
            int mbetTypeId = int.Parse(betting.betTypeId);
            double unitPrice = double.Parse(betting.unitPrice);
            if (!IsPositiveAmount(unitPrice))
            {
                return Error("投注失败,下注的格式有误!");
            }
            string mselNums = betting.selNums;
            //总注数
            int totalBetting = sser.getBetLottery10Count(mbetTypeId, mselNums);
            if (totalBetting <= 0)
            {
                return Error("投注失败,下注的格式有误!");
            }
            //总金额
            double amount = unitPrice * totalBetting;

            //多个赔率时，一个投注时奖金设置0
            Dictionary<string, PeilvObj> hz_bet = sser.getHzBetRate10(mbetTypeId, level_value, user.lottery_pan
                                );
            string bonus = "0";
            if (hz_bet.Count > 0)
            {
                //赔率下限
                bonus = hz_bet.Values.ToList()[0].UnitPaymentPrice.ToString("f3");
            }


            //同一订单提交时，就不要生成多注奖金了。
            string docStr_bet = string.Format("{0}|{1}|{2}-{3}|{4}|{5}|{6}"
                        , lotteryid, mbetTypeId, bonus, 0, unitPrice, amount, mselNums);

            ResultObj resultObj = sser.saveBet10(mexpectNumber, docStr_bet,
                            hz_bet);

            if ("no".Equals(resultObj.result))
            { // 投注失败返回数据。
                return Error(resultObj.message);
            }
            InfoList_Json returnJson = new InfoList_Json();
            returnJson.infoList = new List<Key_Json>();
            returnJson.useInfo = new UseInfo_Json();
            //--存入
            Key_Json keyJson = new Key_Json();
            keyJson.Key = "0,";
            keyJson.Value = "您的投注订单已经提交成功，请注意系统通知，祝您游戏愉快！";

            returnJson.useInfo.FreezePoint = CUtil.string2decimal(resultObj.money_dongjie);
            returnJson.useInfo.GamePoint = CUtil.string2decimal(resultObj.userMoney);
            returnJson.useInfo.AvailablePoint = returnJson.useInfo.GamePoint - returnJson.useInfo.FreezePoint;
            returnJson.infoList.Add(keyJson);
            // A JsonResult with DenyGet throws on GET requests, so this result is delivered only
            // for other HTTP methods.
            return Json(returnJson, JsonRequestBehavior.DenyGet);

        }

        /// <summary>
        /// The token filter attribute runs before this plain view is returned.
        /// </summary>
        [TalviDor.Attribute.CheckTokenFilter]
        public ActionResult SportIndex()
        {
            return View("SportIndex");

        }

        /*
         * 优惠活动
         */
        public ActionResult PromotionIndex()
        {
            // Each promotion row is copied field by field into a Promotion. The session token is
            // also passed to the view.
            string token = CSession.GetToken(this);
            ClsDatabase.CDBPromotion promotionDB = new ClsDatabase.CDBPromotion();
            DataTable result_table = promotionDB.LoadAllPromotion();
            List<Promotion> promotionList = new List<Promotion>();
            foreach (DataRow dr in result_table.Rows)
            {
                promotionList.Add(new Promotion() { title = dr["title"].ToString(), small_pic_url = dr["small_pic_url"].ToString(), big_pic_url = dr["big_pic_url"].ToString(), active_time = dr["active_time"].ToString(), active_object = dr["active_object"].ToString(), profile = dr["profile"].ToString(), jump_url = dr["jump_url"].ToString() });
            }
            ViewBag.Token = token;
            return View(promotionList);
        }

        /*
      * 手机APP下载
      */
        public ActionResult MobileIndex()
        {
            TalviDor.Models.ViewModel.MobileViewModel model = new TalviDor.Models.ViewModel.MobileViewModel();
            var db = new CDBSystem_config();

            string[] configList = { "ANDROID_MOBILE_DOWNLOAD_URL", "ANDROID_MOBILE_H5_DOWNLOAD_URL", "IOS_MOBILE_DOWNLOAD_URL", "IOS_MOBILE_H5_DOWNLOAD_URL" };
            // The four app-download settings are read by key. A key missing from the returned
            // dictionary makes its indexer below throw KeyNotFoundException.
            Dictionary<string, string> config_urlInfo = db.GetInfo(true, configList);

            model.ANDROID_MOBILE_DOWNLOAD_URL = config_urlInfo["ANDROID_MOBILE_DOWNLOAD_URL"];//Android原生APP下载地址
            model.ANDROID_MOBILE_H5_DOWNLOAD_URL = config_urlInfo["ANDROID_MOBILE_H5_DOWNLOAD_URL"];//Android手机H5 APP下载地址
            model.IOS_MOBILE_DOWNLOAD_URL = config_urlInfo["IOS_MOBILE_DOWNLOAD_URL"];//IOS原生APP下载地址
            model.IOS_MOBILE_H5_DOWNLOAD_URL = config_urlInfo["IOS_MOBILE_H5_DOWNLOAD_URL"]; //IOS手机H5 APP下载地址

            return View("MobileIndex", model);

        }

        /// <summary>
        /// This guard is shared by the betting actions. It accepts only finite values above zero,
        /// so 0, -1, NaN and infinity all fail.
        /// </summary>
        private static bool IsPositiveAmount(double value)
        {
            return value > 0 && !double.IsInfinity(value);
        }

    }
}
