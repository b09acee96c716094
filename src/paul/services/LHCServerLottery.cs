/*
 * Places Mark Six bets for lottery class 4. bet checks login, checks that count times unit matches
 * the total, and checks that the current lottery is class 4. It then looks up the play's odds and
 * name for the user's lottery_pan tier and packs everything into the pipe-delimited text that
 * BetRecord.Parse reads. The parsed record goes to the base class place. menuName maps the
 * hundreds part of a play id to its menu label.
 */
using System;
using System.Data;
using System.Globalization;
using ClsDatabase;

namespace paul.services
{
    /// <summary>
    /// 六合彩（类别4）投注。玩法编号为 菜单 × 100 + 序号（1 特码、2 正码、30 两面/波色/五行、40 特肖），
    /// 每个玩法按其赔率 bet_peilv 派奖（每1元）。
    /// </summary>
    public class LHCServerLottery : serverLottery
    {
        /// <summary>
        /// 下注一个玩法：betCount 注，每注 betMoney 元，共 betTotal 元；betNos 为所投的号码（或名称）
        /// </summary>
        public ResultObj bet(int betId, string expect_number, int betCount, double betMoney, int betTotal, string betNos)
        {
            if (!isExist)
            {
                return ResultObj.No(NOT_LOGIN);
            }
            // Decimal avoids binary rounding in the total check below.
            decimal unit = Convert.ToDecimal(betMoney);
            // The tolerance is 0.001. For example, 3 bets at 2.5 make 7.5, which does not match an
            // integer betTotal of 7 or 8 and is rejected; since betTotal is an int, unit × count
            // must be a whole number.
            if (betCount < 1 || unit <= 0 || betTotal <= 0 || Math.Abs(unit * betCount - betTotal) > 0.001m || string.IsNullOrWhiteSpace(betNos))
            {
                return ResultObj.No("投注失败,下注的格式有误!");
            }
            // Rejects a lotteryId of another class, for example a page left open on a different
            // game.
            if (ssc.system.settingClass.toLotteryClass(lotteryId) != 4)
            {
                return ResultObj.No("投注失败.请刷新页面,重新投注.");
            }
            DataTable dt = new CDBlottery_setting().getLHCRate(betId, user.lottery_pan);
            if (dt.Rows.Count == 0)
            {
                return ResultObj.No("玩法不正确.");
            }
            // Odds are written invariantly with at most three decimals, so 42.5000 becomes "42.5".
            string rate = Convert.ToDecimal(dt.Rows[0]["bet_peilv"]).ToString("0.###", CultureInfo.InvariantCulture);
            // Integer division picks the menu: 3005 / 100 = 30, giving 两面; an unknown menu adds no
            // prefix.
            string content = menuName(betId / 100) + dt.Rows[0]["bet_name"].ToString().Trim();
            // Fields are lottery, play, rate-0, unit, total and numbers, for example
            // "x|101|42.5-0|2|10|01,02"; the invariant culture keeps the decimal point a dot.
            string text = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}-{3}|{4}|{5}|{6}", lotteryId, betId, rate, 0, unit, betTotal, betNos.Trim());
            return place(expect_number, BetRecord.Parse(text), content, null, null);
        }

        /// <summary>
        /// 菜单名称
        /// </summary>
        public static string menuName(int menu)
        {
            switch (menu)
            {
                case 1: return "特码";
                case 2: return "正码";
                case 30: return "两面";
                case 40: return "特肖";
                default: return "";
            }
        }
    }
}
