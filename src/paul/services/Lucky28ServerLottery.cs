/*
 * Places Lucky 28 bets for lottery class 6, where each ticket can cover several plays. bet splits
 * betNos into play ids and checks the count, uniqueness and lottery class. It loads every class 6
 * play for the user's lottery_pan into a map and requires all ids to be present. It then spreads
 * betTotal evenly across the plays, stores each play's odds in the remark text, and builds one
 * BetRecord for place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using ClsDatabase;

namespace paul.services
{
    /// <summary>
    /// 幸运28（类别6）投注：每一注投一个玩法（200+n 和值n、228 大、229 小、230 单、231 双 …），按其赔率 bet_peilv 派奖（每1元）。
    /// </summary>
    public class Lucky28ServerLottery : serverLottery
    {
        /// <summary>
        /// 下注：betNos 为逗号分开的玩法编号（betCount 个，各不相同），共 betTotal 元，每注金额相同
        /// </summary>
        public ResultObj bet(string expect_number, int betCount, int betTotal, string betNos)
        {
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN);
            }
            // splitTokens is inherited from serverLottery.
            List<string> ids = splitTokens(betNos);
            // Requiring betTotal ≥ betCount keeps the unit at 1 or more; for example, "228,228"
            // fails the Distinct test.
            if (betCount < 1 || betTotal < betCount || ids.Count != betCount || ids.Distinct().Count() != ids.Count)
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            if (ssc.system.settingClass.toLotteryClass(lotteryId) != 6)
            {
                return ResultObj.No("投注失败.请刷新页面,重新投注.");
            }
            Dictionary<string, DataRowView> plays = new Dictionary<string, DataRowView>();
            foreach (DataRowView r in new CDBlottery_setting().GetByLottery_class(6, user.lottery_pan))
            {
                // Keyed by bet_id as text, so the ids from betNos match directly; a repeated
                // bet_id keeps the last row.
                plays[r["bet_id"].ToString()] = r;
            }
            if (!ids.All(plays.ContainsKey))
            {
                return ResultObj.No("玩法不正确.");
            }
            CultureInfo inv = CultureInfo.InvariantCulture;
            // For example, 10 over 3 plays gives 3.3333, so unit × count (9.9999) can differ
            // slightly from betTotal, which is still passed in whole.
            decimal unit = Math.Round((decimal)betTotal / betCount, 4);
            string content = string.Join(",", ids.Select(i => plays[i]["bet_name"].ToString().Trim()).ToArray());
            // 注单的奖金栏是一个每2元的奖金（第一个玩法的赔率 × 2），同其他彩种；各玩法的赔率记入 bet_record_bz（同PK拾冠亚和值）
            string bz = content + "," + string.Join(";", ids.Select(i => i + "=" + Convert.ToDecimal(plays[i]["bet_peilv"]).ToString("0.###", inv)).ToArray());
            // The rate field is the first play's odds × 2, so 1.98 becomes 3.96; the number field
            // lists every id in the order submitted.
            string text = string.Format(inv, "{0}|{1}|{2}-{3}|{4}|{5}|{6}", lotteryId, ids[0], Convert.ToDecimal(plays[ids[0]]["bet_peilv"]) * 2, 0, unit, betTotal, string.Join(",", ids.ToArray()));
            return place(expect_number, BetRecord.Parse(text), content, bz, null);
        }
    }
}
