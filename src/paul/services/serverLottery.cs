/*
 * Validates and places lottery bets for the logged-in user. A bet string is parsed into a
 * BetRecord and checked against the rule settings and the user's level. For classes 5 and 10 the
 * bet count is also recounted. The record then goes to place, which checks the lottery switch, the
 * account lock, the issue window and the available balance. place reserves funds by raising
 * [user].bet_money through freeze, and unfreeze releases them if writing the order throws or when
 * chedan cancels it. Orders for lottery 18 are drawn and settled at once by drawInstant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BraveNo.Entity;
using ClsDatabase;
using paul.Plan;
using paul.Services.db;
using paul.system;

namespace paul.services
{
    /// <summary>
    /// 彩票投注服务（当前用户由 Login 设定）：下注、追号、撤单，以及快3（类别5）和PK拾（类别10）的注数与奖金。
    /// 注单格式（bet_record）："彩种ID|玩法|奖金-返点|单注金额|总金额|号码"，奖金为每2元的奖金。
    /// 下注时冻结投注金额（[user].bet_money 加上总金额），余额 [user].user_money 不变，可用金额 = 余额 - 冻结金额；
    /// 撤单时解冻。注单的结算（开奖后计算中奖、扣款、派奖）由运营方的后台完成，不在本程序中；
    /// 只有即开的秒秒彩（彩种 INSTANT_LOTTERY）在下注时开奖并结算。
    /// </summary>
    public class serverLottery : servermain
    {
        /// <summary>
        /// 登录时指定的彩种（0 为未指定）
        /// </summary>
        protected int lotteryId;

        /// <summary>
        /// 即开的彩种（秒秒彩）：没有奖期计划，期号为下注时刻（yyyyMMddHHmmss），下注时即开奖结算
        /// </summary>
        public const int INSTANT_LOTTERY = 18;

        /// <summary>
        /// 各彩种的开关（system_config LOTTERYOFF）：每个彩种一位（第 彩种ID 位），为 '0' 的彩种暂停投注，同大厅
        /// </summary>
        protected string lotteryOff;

        /// <summary>
        /// Set by getSetting. place calls getSetting only while this is false, so lotteryOff is
        /// read once per instance unless getSetting is called again.
        /// </summary>
        private bool settingLoaded;

        /// <summary>
        /// Invariant culture makes parsed and formatted amounts use '.' as the decimal point
        /// whatever the server culture is.
        /// </summary>
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// 按 token 登录，并指定要投注的彩种
        /// </summary>
        public string Login(string token, string lotteryId, out bool ok)
        {
            int id;
            // A lottery id that does not parse becomes 0, and place treats 0 as allowing bets on
            // any lottery.
            this.lotteryId = int.TryParse(lotteryId, out id) ? id : 0;
            return Login(token, out ok);
        }

        /// <summary>
        /// 读取投注用到的系统设置
        /// </summary>
        public void getSetting()
        {
            // A missing config value becomes an empty string, and the range check in place then
            // pauses no lottery.
            lotteryOff = new CDBSystem_config().GetInfo("LOTTERYOFF", false) ?? "";
            settingLoaded = true;
        }

        #region 下注

        /// <summary>
        /// 下注（当前期），返回 XML：result、message、order_id、user_money、money_dongjie
        /// </summary>
        public string saveBet(string expect_number, string bet_record)
        {
            return placeStandard(expect_number, bet_record, null).ToXml();
        }

        /// <summary>
        /// 下注；isChase 为 "1" 时是追号任务 taskId 中的一期（可以是以后的期），同时记入追号明细
        /// </summary>
        public string saveBet(string expect_number, string bet_record, string isChase, string taskId)
        {
            // Any isChase other than "1" passes a null taskId, which place treats as a normal bet.
            // A chase with a null taskId is passed as an empty string so it still counts as a
            // chase.
            return placeStandard(expect_number, bet_record, "1".Equals(isChase) ? (taskId ?? "") : null).ToXml();
        }

        private ResultObj placeStandard(string expect_number, string bet_record, string taskId)
        {
            // Format errors are reported before the login check.
            BetRecord r = BetRecord.Parse(bet_record);
            if (r == null)
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN);
            }
            int lotteryClass = ssc.system.settingClass.toLotteryClass(r.lotteryId);
            DataView dv = new CDBlottery_setting().GetByBet_id(r.ruleId, lotteryClass, user.lottery_pan);
            if (dv.Count == 0)
            {
                return ResultObj.No("玩法不正确.");
            }
            // 单一奖金的玩法：奖金不能高于按会员返点算出的奖金（牛牛等多奖金玩法的奖金是逗号分开的多个）
            if (r.bonus.IndexOf(',') < 0)
            {
                // The ceiling comes from begin_bonus, bonus_distance and the user's level, with
                // 0.01 of tolerance for rounding on the client. Example: with a computed ceiling
                // of 1950, a submitted 1950.005 passes and 1950.02 is rejected.
                double max = PeilvObj.Bonus(Convert.ToDouble(dv[0]["begin_bonus"]), Convert.ToDouble(dv[0]["bonus_distance"]), user.level_value());
                double bonus;
                if (!double.TryParse(r.bonus, NumberStyles.Float, inv, out bonus) || bonus < 0 || bonus > max + 0.01)
                {
                    return ResultObj.No("奖金不正确,请刷新页面重新投注.");
                }
            }
            // The stored bet content is the trimmed rule name from the setting row.
            return place(expect_number, r, dv[0]["bet_name"].ToString().Trim(), null, taskId);
        }

        /// <summary>
        /// 快3（类别5）下注：注数和总金额按号码重新计算
        /// </summary>
        public ResultObj saveBet5(string expect_number, string bet_record)
        {
            BetRecord r = BetRecord.Parse(bet_record);
            if (r == null || ssc.system.settingClass.toLotteryClass(r.lotteryId) != 5)
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN);
            }
            // The count is rebuilt from the numbers, and unit price × count must equal the
            // submitted total within 0.001. Example: rule 24 with 1,2,3,4 gives C(4,3)=4 bets, so
            // at unit price 2 the total must be 8.
            int count = getBetLottery5Count(r.ruleId, r.numbers);
            if (count <= 0 || Math.Abs(r.unitPrice * count - r.total) > 0.001m)
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            // For sum rule 3 the ceiling is the lowest bonus among the chosen sums. A ceiling of 0
            // means a setting row was missing, and the bet is rejected.
            double bonus, max = CUtilDouble(getUnitPaymentPrice(r.ruleId, r.numbers));
            if (max <= 0 || !double.TryParse(r.bonus, NumberStyles.Float, inv, out bonus) || bonus > max + 0.01)
            {
                return ResultObj.No("奖金不正确,请刷新页面重新投注.");
            }
            return place(expect_number, r, k3RuleName(r.ruleId), null, null);
        }

        /// <summary>
        /// PK拾（类别10）下注：注数和总金额按号码重新计算；rates 为 getHzBetRate10 的奖金（冠亚和值各和值的奖金记入 bet_record_bz）
        /// </summary>
        public ResultObj saveBet10(string expect_number, string bet_record, Dictionary<string, PeilvObj> rates)
        {
            BetRecord r = BetRecord.Parse(bet_record);
            if (r == null || ssc.system.settingClass.toLotteryClass(r.lotteryId) != 10)
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN);
            }
            int count = getBetLottery10Count(r.ruleId, r.numbers);
            if (count <= 0 || Math.Abs(r.unitPrice * count - r.total) > 0.001m)
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            // Bonuses are recomputed from the server settings for the user's level and pan. An
            // empty dictionary means the rule has no setting rows.
            Dictionary<string, PeilvObj> own = getHzBetRate10(r.ruleId, user.level_value(), user.lottery_pan);
            if (own.Count == 0)
            {
                return ResultObj.No("玩法不正确.");
            }
            double bonus;
            // The submitted bonus may not exceed the highest bonus in own. For the sum rule that
            // is the best of the per-sum bonuses, and for other rules it is the single entry.
            if (!double.TryParse(r.bonus, NumberStyles.Float, inv, out bonus) || bonus > own.Values.Max(p => p.UnitPaymentPrice) + 0.01)
            {
                return ResultObj.No("奖金不正确,请刷新页面重新投注.");
            }
            string name = ruleName(10, r.ruleId == PK10_SUM ? PK10_SUM : r.ruleId);
            string bz = null;
            // For the sum rule the remark is the rule name followed by each chosen sum and its
            // bonus, in the form "name,3=x;19=y". Other rules keep a null remark, so place stores
            // bet_content instead.
            if (r.ruleId == PK10_SUM)
            {
                // 冠亚和值：所选各和值的奖金
                bz = name + "," + string.Join(";", splitTokens(r.numbers).Select(s => s + "=" + own[s].UnitPaymentPrice.ToString("0.###", inv)).ToArray());
            }
            return place(expect_number, r, name, bz, null);
        }

        /// <summary>
        /// 下注的共同部分：检查账户、彩种与奖期、可用金额，冻结金额，写注单（追号时另写追号明细）
        /// </summary>
        protected ResultObj place(string expect_number, BetRecord r, string bet_content, string bet_record_bz, string taskId)
        {
            // Checked again here because place is also reachable directly from derived classes.
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN);
            }
            if (!settingLoaded)
            {
                getSetting();
            }
            // Character lotteryId-1 of the switch string is that lottery's flag. Ids beyond the
            // string's length are never paused. Example: with "1101", lottery 3 is paused and
            // lotteries 1, 2 and 4 are open.
            if (r.lotteryId > 0 && r.lotteryId <= lotteryOff.Length && lotteryOff[r.lotteryId - 1] == '0')
            {
                return ResultObj.No("系统维护中,暂停投注.");
            }
            if (user.getUserInfo("lock") == "是")
            {
                return ResultObj.No("您的帐号暂时无法投注，请联系客服");
            }
            // When Login fixed a lottery, bets for any other lottery are refused.
            if (lotteryId > 0 && r.lotteryId != lotteryId)
            {
                return ResultObj.No("投注失败.请刷新页面,重新投注.");
            }
            Lottery_Type_Model type = Lottery_type_Cache.getById(r.lotteryId);
            if (type == null)
            {
                return ResultObj.No("该彩种不存在.");
            }
            bool instant = r.lotteryId == INSTANT_LOTTERY;
            // The instant lottery has no schedule, so its issue check is skipped. A non-null
            // taskId lets the check accept later issues.
            string issueError = instant ? null : checkIssue(r.lotteryId, expect_number, taskId != null);
            if (issueError != null)
            {
                return ResultObj.No(issueError);
            }
            if (instant)
            {
                // The instant issue number is the server time to the second.
                expect_number = CDBServer.GetServerCurrentTime().ToString("yyyyMMddHHmmss", inv);
            }
            decimal money = r.total;
            // freeze succeeds only when user_money - bet_money covers the whole total. Nothing is
            // written before this point.
            if (!freeze(user.user_id, money))
            {
                return ResultObj.No("您的余额不足！");
            }
            string order_id;
            // Any exception while writing the order, the report or the chase detail releases the
            // reserved amount and is rethrown.
            try
            {
                // The order goes to the database picked by the user's server_zone.
                order_id = new CDBlottery_bet(paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone))
                    .addBet(user.user_id, user.lottery_pan, r.lotteryId, expect_number, r.ruleId, money, bet_content, r.text, bet_record_bz ?? bet_content);
                // The stake is reported as a positive bet, and chedan reports the negative amount
                // when the order is cancelled.
                CDBReport.addReport(user.user_id, "bet", (double)money);
                if (taskId != null)
                {
                    new CDBLotteryChase().addLotteryChase(order_id, taskId, user.user_id, r.lotteryId, expect_number, money, r.text, bet_content);
                }
            }
            catch
            {
                unfreeze(user.user_id, money);
                throw;
            }
            if (instant)
            {
                // The draw runs only after the order exists, and its settlement releases the
                // reservation made above.
                drawInstant(order_id, expect_number, r, bet_content, money, type.lottery_name);
            }
            // Balances are read back after all writes so the reply shows the new frozen amount.
            ResultObj ok = withMoney(new ResultObj { result = "yes", message = "投注成功", order_id = order_id });
            return ok;
        }

        /// <summary>
        /// 奖期是否可以投注：普通下注只能投当前期（开始之后、停止之前）；追号可以投当前期或以后的期
        /// </summary>
        protected static string checkIssue(int lotteryId, string expect_number, bool chase)
        {
            // Returns null when the issue may be bet on, otherwise the message to show.
            if (string.IsNullOrEmpty(expect_number))
            {
                return "奖期不正确,请刷新页面.";
            }
            LotteryPlan plan = new LotteryPlan(lotteryId);
            LotterySchedule current = plan.getCurrentLotterySchedule();
            // An empty current schedule means the lottery is not on sale.
            if (current.isEmptySchedule)
            {
                return "该彩种暂停销售.";
            }
            // Cases: the current issue with now strictly between StartTime and EndTime is allowed.
            // A later issue is allowed only for a chase, at any time. Any other case gets an error
            // message.
            int cmp = compareIssue(expect_number, current.Expect_number);
            DateTime now = CDBServer.GetServerCurrentTime();
            bool open = now > current.StartTime && now < current.EndTime;
            if (cmp == 0 && open)
            {
                return null;
            }
            if (chase && (cmp > 0 || (cmp == 0 && open)))
            {
                return null;
            }
            // An earlier issue, or the current issue outside its window, is "past betting time". A
            // later issue without a chase is an incorrect issue.
            return cmp < 0 || cmp == 0 ? "已经过了投注时间,请返回" : "奖期不正确,请刷新页面.";
        }

        /// <summary>
        /// 比较两个期号（去掉 "-" 后按数值）；不是数字时按字符串
        /// </summary>
        public static int compareIssue(string a, string b)
        {
            decimal x, y;
            // NumberStyles.None accepts only digits, so after dashes are removed "123-045"
            // compares as 123045.
            if (decimal.TryParse((a ?? "").Replace("-", ""), NumberStyles.None, inv, out x)
                && decimal.TryParse((b ?? "").Replace("-", ""), NumberStyles.None, inv, out y))
            {
                return x.CompareTo(y);
            }
            // Anything non-numeric falls back to ordinal order, where "99" sorts after "100",
            // unlike the numeric path.
            return string.CompareOrdinal(a ?? "", b ?? "");
        }

        /// <summary>
        /// 冻结金额：可用金额（余额 - 冻结）足够时冻结金额加上 money，返回是否冻结了
        /// </summary>
        public static bool freeze(string user_id, decimal money)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = money;
            // The condition and the increment are in one UPDATE. Null amounts count as 0, and true
            // means exactly one row changed.
            return db.excuteSQL("UPDATE [user] SET bet_money=ISNULL(bet_money,0)+@money WHERE [user_id]=@user_id AND ISNULL(user_money,0)-ISNULL(bet_money,0)>=@money") == 1;
        }

        /// <summary>
        /// 解冻金额
        /// </summary>
        public static void unfreeze(string user_id, decimal money)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = money;
            // Subtracts unconditionally. Callers pass the same amount that was frozen.
            db.excuteSQL("UPDATE [user] SET bet_money=ISNULL(bet_money,0)-@money WHERE [user_id]=@user_id");
        }

        /// <summary>
        /// 结果中填入当前的余额和冻结金额
        /// </summary>
        protected ResultObj withMoney(ResultObj r)
        {
            Dictionary<string, object> v = user.GetUserInfos("user_money,bet_money");
            // "0.00##" shows two to four decimals, for example 12.5 becomes "12.50" and 1.23456
            // becomes "1.2346".
            r.userMoney = Utity.Common.CUtil.string2decimal(v["user_money"].ToString()).ToString("0.00##", inv);
            r.money_dongjie = Utity.Common.CUtil.string2decimal(v["bet_money"].ToString()).ToString("0.00##", inv);
            return r;
        }

        #endregion

        #region 秒秒彩（即开）

        /// <summary>
        /// One shared Random is used for all instant draws. It is locked while drawing because
        /// Random is not thread-safe.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// 秒秒彩的一张注单即时开奖：开出五位号码，注单记开奖号码、已结算、中奖金额和盈亏，余额加上盈亏并解冻投注金额，
        /// 报表记盈亏，再给用户发一条开奖信息（下注的页面读这条最新信息作为投注结果）
        /// </summary>
        private void drawInstant(string order_id, string expect_number, BetRecord r, string bet_content, decimal money, string lottery_name)
        {
            int[] open = new int[5];
            lock (random)
            {
                for (int i = 0; i < open.Length; i++)
                {
                    // Each of the five positions is a digit from 0 to 9.
                    open[i] = random.Next(10);
                }
            }
            string open_number = string.Join(",", open.Select(n => n.ToString(inv)).ToArray());
            // The reward is rounded to four decimals before it is written to the order and the
            // balance.
            decimal reward = Math.Round(instantReward(r, bet_content, open), 4);
            new CDBlottery_bet(paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone)).settleBet(order_id, open_number, reward);
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = money;
            db.comm.Parameters.Add("@reward", SqlDbType.Decimal).Value = reward;
            // The balance changes by reward minus stake and the reservation is released in the
            // same statement. Example: stake 10 and reward 19.5 give user_money +9.5 and bet_money
            // −10.
            db.excuteSQL("UPDATE [user] SET user_money=ISNULL(user_money,0)+@reward-@money,bet_money=ISNULL(bet_money,0)-@money WHERE [user_id]=@user_id");
            // The report records the net result, which is negative when the bet loses.
            CDBReport.addReport(user.user_id, "acount", (double)(reward - money));
            new CDBMessage().addMessage(user.user_id, lottery_name + " 第" + expect_number + "期开奖",
                "开奖号码 " + open_number + "，" + (reward > 0 ? "中奖 " + reward.ToString("0.00", inv) + " 元" : "未中奖"));
        }

        /// <summary>
        /// 中奖金额：各注（"-"、";" 分开）按 ssc_reward_cal2 的中奖注数 × 奖金（每2元）× 单注金额 / 2；
        /// 牛牛、斗牛大小单双的奖金是所选各选项的奖金（按 lottery_setting_sub 中的顺序），开中的选项各得其奖金
        /// </summary>
        private static decimal instantReward(BetRecord r, string bet_content, int[] open)
        {
            // Multi-bonus rules send several bonuses separated by commas, and other rules send
            // one.
            string[] bonuses = r.bonus.Split(',');
            decimal bonus, reward = 0;
            // Rules 80 and 81 walk the option rows in setting order, and i advances only for
            // options that appear in numbers. So the i-th chosen option takes the i-th bonus.
            // Example: options A and C chosen with "3,5", C wins, unit price 2, giving 5×2/2 = 5.
            if (r.ruleId == 80 || r.ruleId == 81)
            {
                int i = 0;
                foreach (DataRow o in new CDBlottery_setting().GetBonusByBetId(r.ruleId, 1, bet_content).Rows)
                {
                    string name = o["bet_name"].ToString().Trim();
                    if (r.numbers.IndexOf(name, StringComparison.Ordinal) < 0)
                    {
                        continue;
                    }
                    if (i < bonuses.Length && ssc.lottery.ssc_reward_cal2.winCount(r.ruleId, name, open) > 0
                        && decimal.TryParse(bonuses[i], NumberStyles.Float, inv, out bonus))
                    {
                        reward += bonus * r.unitPrice / 2;
                    }
                    i++;
                }
                return reward;
            }
            // Other rules split numbers on '-' and ';' and sum the winning counts. Example: 2
            // wins, bonus 19.5, unit price 1 give 2×19.5×1/2 = 19.5.
            int wins = r.numbers.Split('-', ';').Sum(t => ssc.lottery.ssc_reward_cal2.winCount(r.ruleId, t, open));
            // A first bonus that does not parse yields no reward.
            return decimal.TryParse(bonuses[0], NumberStyles.Float, inv, out bonus) ? wins * bonus * r.unitPrice / 2 : 0;
        }

        #endregion

        #region 撤单

        /// <summary>
        /// 撤单：当前用户未结算、所投奖期还没有停止投注的注单；解冻其金额。返回 XML（result、message、user_money、money_dongjie）
        /// </summary>
        public string chedan(string order_id)
        {
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN).ToXml();
            }
            CDBlottery_bet bets = new CDBlottery_bet(paul.SLApi.CUser_lottery_pan.GetConnectionString(user.server_zone));
            // The lookup is by both user and order id, so only the caller's own orders are found.
            DataRow row = bets.getUserBet(user.user_id, order_id);
            if (row == null)
            {
                return ResultObj.No("找不到该注单.").ToXml();
            }
            if (row["status"].ToString().Trim() != CDBlottery_bet.STATUS_OPEN)
            {
                return ResultObj.No("该注单已结算或已撤单,不能撤单.").ToXml();
            }
            int lottery = Convert.ToInt32(row["lottery_type"]);
            // Passing chase=true lets orders on later issues be cancelled. Current-issue orders
            // can be cancelled only while the issue is open.
            if (checkIssue(lottery, row["expect_number"].ToString(), true) != null)
            {
                return ResultObj.No("该期已经停止投注,不能撤单.").ToXml();
            }
            // The order is cancelled before funds are released, so a failed cancellation leaves
            // bet_money unchanged.
            if (!bets.cancelBet(order_id, row["bet_content"].ToString()))
            {
                return ResultObj.No("该注单已结算或已撤单,不能撤单.").ToXml();
            }
            // The amount released and reversed in the report is the stored stake, not anything
            // sent by the client.
            decimal money = Convert.ToDecimal(row["bet_money"]);
            unfreeze(user.user_id, money);
            CDBReport.addReport(user.user_id, "bet", -(double)money);
            new CDBLotteryChase().cancelChase(order_id);
            return withMoney(new ResultObj { result = "yes", message = "撤单成功", order_id = order_id }).ToXml();
        }

        #endregion

        #region 快3（类别5）

        /// <summary>
        /// Only die faces 1 to 6.
        /// </summary>
        private static readonly Regex digitsOnly = new Regex("^[1-6]+$");

        /// <summary>
        /// 快3的注数：3 和值（所选和值 3-18 各一注）、20 三同号通选（一注）、21 三同号单选（111…666 各一注）、
        /// 22 二同号复选（11…66 各一注）、23 二同号单选（如 112，各一注）、24 三不同号（所选号码任取三个）、
        /// 25 二不同号（任取两个）、26 三连号通选（一注）；号码用逗号或空格分开。号码不正确时为0
        /// </summary>
        public int getBetLottery5Count(int ruleId, string selNums)
        {
            List<string> t = splitTokens(selNums);
            // An empty selection or a repeated token counts 0 bets.
            if (t.Count == 0 || t.Distinct().Count() != t.Count)
            {
                return 0;
            }
            int n;
            switch (ruleId)
            {
                case 3:
                    // Sums must be 3 to 18, one bet each.
                    return t.All(s => int.TryParse(s, out n) && n >= 3 && n <= 18) ? t.Count : 0;
                case 20:
                case 26:
                    return 1;
                case 21:
                    // Three identical faces such as "444".
                    return t.All(s => s.Length == 3 && digitsOnly.IsMatch(s) && s.Distinct().Count() == 1) ? t.Count : 0;
                case 22:
                    // A trailing '*' is ignored, so "33*" and "33" both count as the pair 3-3.
                    return t.All(s => s.TrimEnd('*').Length == 2 && digitsOnly.IsMatch(s.TrimEnd('*')) && s[0] == s[1]) ? t.Count : 0;
                case 23:
                    // Exactly two distinct faces such as "112".
                    return t.All(s => s.Length == 3 && digitsOnly.IsMatch(s) && s.Distinct().Count() == 2) ? t.Count : 0;
                case 24:
                    // Example: five faces give C(5,3)=10 bets. Fewer than three give 0.
                    return t.All(s => s.Length == 1 && digitsOnly.IsMatch(s)) ? combinations(t.Count, 3) : 0;
                case 25:
                    return t.All(s => s.Length == 1 && digitsOnly.IsMatch(s)) ? combinations(t.Count, 2) : 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 快3一注的奖金（每2元，按当前用户的返点）；和值按所选和值中最低的奖金。玩法不存在时为 "0"
        /// </summary>
        public string getUnitPaymentPrice(int ruleId, string selNums)
        {
            List<int> ids = new List<int>();
            // For the sum rule, each chosen sum is looked up as its own rule id in class 5. Tokens
            // that are not numbers are skipped.
            if (ruleId == 3)
            {
                int n;
                foreach (string s in splitTokens(selNums))
                {
                    if (int.TryParse(s, out n))
                    {
                        ids.Add(n);
                    }
                }
            }
            else
            {
                ids.Add(ruleId);
            }
            // Without a logged-in user, level 0 and an empty pan are used.
            double level = user == null ? 0 : user.level_value();
            string pan = user == null ? "" : user.lottery_pan;
            double min = double.MaxValue;
            CDBlottery_setting setting = new CDBlottery_setting();
            foreach (int id in ids)
            {
                DataView dv = setting.GetByBet_id(id, 5, pan);
                if (dv.Count == 0)
                {
                    // Any missing setting row makes the whole price "0", which saveBet5 rejects.
                    return "0";
                }
                min = Math.Min(min, PeilvObj.Bonus(Convert.ToDouble(dv[0]["begin_bonus"]), Convert.ToDouble(dv[0]["bonus_distance"]), level));
            }
            // No usable ids also gives "0". Otherwise the price is printed with up to three
            // decimals.
            return ids.Count == 0 ? "0" : min.ToString("0.###", inv);
        }

        private string k3RuleName(int ruleId)
        {
            return ruleId == 3 ? "和值" : ruleName(5, ruleId);
        }

        #endregion

        #region PK拾（类别10）

        /// <summary>
        /// 冠亚和值的玩法编号；和值 n 的奖金在玩法 600 + n
        /// </summary>
        public const int PK10_SUM = 600;

        /// <summary>
        /// PK拾的注数：号码 01-10，各名次用逗号分开，同一名次的号码用空格分开。
        /// 1 定位胆（各名次所选号码各一注）、2 猜冠军、3 猜冠亚军（两名次号码不同的组合）、4 猜前三（三名次号码各不相同的组合）、
        /// 600 冠亚和值（所选和值 3-19 各一注）。号码不正确时为0
        /// </summary>
        public int getBetLottery10Count(int ruleId, string selNums)
        {
            if (string.IsNullOrWhiteSpace(selNums))
            {
                return 0;
            }
            if (ruleId == PK10_SUM)
            {
                List<string> sums = splitTokens(selNums);
                int n;
                // Sums must be distinct and 3 to 19, one bet each.
                return sums.Distinct().Count() == sums.Count && sums.All(s => int.TryParse(s, out n) && n >= 3 && n <= 19) ? sums.Count : 0;
            }
            List<List<int>> places = new List<List<int>>();
            // Comma-separated places may be empty, which adds an empty list.
            foreach (string place in selNums.Split(','))
            {
                List<int> nums = new List<int>();
                foreach (string s in place.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int n;
                    // In each place, numbers must be 1 to 10 with no repeats, or the whole bet
                    // counts 0.
                    if (!int.TryParse(s, out n) || n < 1 || n > 10 || nums.Contains(n))
                    {
                        return 0;
                    }
                    nums.Add(n);
                }
                places.Add(nums);
            }
            switch (ruleId)
            {
                case 1:
                    // Example: "01 02,,03" gives 2+0+1 = 3 bets.
                    return places.Count <= 10 ? places.Sum(p => p.Count) : 0;
                case 2:
                    return places.Count == 1 ? places[0].Count : 0;
                case 3:
                    // Example: "01 02,01 03" pairs give (1,3), (2,1) and (2,3), which is 3 bets,
                    // since (1,1) is dropped.
                    return places.Count == 2 ? (from a in places[0] from b in places[1] where a != b select 1).Count() : 0;
                case 4:
                    return places.Count == 3 ? (from a in places[0] from b in places[1] from c in places[2] where a != b && a != c && b != c select 1).Count() : 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// PK拾一个玩法的奖金（每2元，按返点）：冠亚和值为和值 3-19 各自的奖金（键为和值），其他玩法为一个（键为玩法编号）
        /// </summary>
        public Dictionary<string, PeilvObj> getHzBetRate10(int ruleId, double level_value, string lottery_pan)
        {
            Dictionary<string, PeilvObj> rates = new Dictionary<string, PeilvObj>();
            foreach (DataRowView r in new CDBlottery_setting().GetByLottery_class(10, lottery_pan))
            {
                int id = Convert.ToInt32(r["bet_id"]);
                string key = null;
                // For the sum rule, bet ids 601 to 619 are keyed by their sum, so id 603 is keyed
                // "3".
                if (ruleId == PK10_SUM && id > PK10_SUM && id <= PK10_SUM + 19)
                {
                    key = (id - PK10_SUM).ToString(inv);
                }
                else if (ruleId != PK10_SUM && id == ruleId)
                {
                    key = id.ToString(inv);
                }
                if (key != null)
                {
                    // A later row with the same key overwrites the earlier one.
                    rates[key] = new PeilvObj
                    {
                        bet_id = id,
                        bet_name = r["bet_name"].ToString().Trim(),
                        UnitPaymentPrice = PeilvObj.Bonus(Convert.ToDouble(r["begin_bonus"]), Convert.ToDouble(r["bonus_distance"]), level_value)
                    };
                }
            }
            return rates;
        }

        #endregion

        /// <summary>
        /// 玩法名称（当前用户的盘口），没有时为玩法编号
        /// </summary>
        protected string ruleName(int lotteryClass, int ruleId)
        {
            DataView dv = new CDBlottery_setting().GetByBet_id(ruleId, lotteryClass, user == null ? "" : user.lottery_pan);
            // Falls back to the rule number when the user's pan has no row.
            return dv.Count == 0 ? ruleId.ToString(inv) : dv[0]["bet_name"].ToString().Trim();
        }

        /// <summary>
        /// 号码串按逗号、空格、分号、竖线分开
        /// </summary>
        protected static List<string> splitTokens(string s)
        {
            // A null string gives an empty list, and tokens are trimmed.
            return (s ?? "").Split(new char[] { ',', ' ', ';', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
        }

        private static int combinations(int n, int k)
        {
            if (k > n)
            {
                return 0;
            }
            // Each step divides exactly. Example: C(6,3) runs 6/1=6, 6·5/2=15, 15·4/3=20.
            long c = 1;
            for (int i = 0; i < k; i++)
            {
                c = c * (n - i) / (i + 1);
            }
            return (int)c;
        }

        private static double CUtilDouble(string s)
        {
            double d;
            // Text that does not parse becomes 0.
            return double.TryParse(s, NumberStyles.Float, inv, out d) ? d : 0;
        }

        /// <summary>
        /// 一张注单的内容："彩种ID|玩法|奖金-返点|单注金额|总金额|号码"
        /// </summary>
        protected class BetRecord
        {
            /// <summary>
            /// The original string is kept and stored as the order's record text.
            /// </summary>
            public string text;
            public int lotteryId;
            public int ruleId;
            public string bonus;
            public decimal unitPrice;
            public decimal total;
            public string numbers;

            /// <summary>
            /// 格式不对、金额不是正数或号码为空时为 null
            /// </summary>
            public static BetRecord Parse(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                // The limit of six parts keeps any further '|' inside the numbers field.
                string[] p = text.Split(new char[] { '|' }, 6);
                BetRecord r = new BetRecord { text = text };
                // The total must be above 0 and at most 100000000.
                if (p.Length != 6 || !int.TryParse(p[0], out r.lotteryId) || !int.TryParse(p[1], out r.ruleId)
                    || !decimal.TryParse(p[3], NumberStyles.Float, inv, out r.unitPrice) || !decimal.TryParse(p[4], NumberStyles.Float, inv, out r.total)
                    || r.unitPrice <= 0 || r.total <= 0 || r.total > 100000000m || string.IsNullOrWhiteSpace(p[5]))
                {
                    return null;
                }
                // Only the part before the last '-' is kept as the bonus, and the rebate is
                // dropped. Example: "1950-0.5" gives "1950".
                int dash = p[2].LastIndexOf('-');
                r.bonus = dash < 0 ? p[2] : p[2].Substring(0, dash);
                r.numbers = p[5];
                return r;
            }
        }
    }
}
