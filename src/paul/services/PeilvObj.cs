/*
 * Holds one play's id, name and computed prize, and provides the shared formula that turns a
 * member's rebate into a prize.
 */
namespace paul.services
{
    /// <summary>
    /// 一个玩法（选项）按会员返点算出的奖金
    /// </summary>
    public class PeilvObj
    {
        /// <summary>玩法编号（lottery_setting.bet_id）</summary>
        public int bet_id { get; set; }

        /// <summary>玩法/选项名称</summary>
        public string bet_name { get; set; }

        /// <summary>单注奖金：begin_bonus + 返点 / 0.005 × bonus_distance</summary>
        public double UnitPaymentPrice { get; set; }

        /// <summary>
        /// 按返点计算奖金（与各投注页面相同的公式）
        /// </summary>
        public static double Bonus(double begin_bonus, double bonus_distance, double level_value)
        {
            // Each 0.005 of rebate adds one bonus_distance. For example, begin 1700, distance 10
            // and level 0.02 give 0.02 / 0.005 = 4 steps, so 1700 + 40 = 1740; being double
            // arithmetic, results may carry tiny fractions.
            return begin_bonus + (level_value / 0.005) * bonus_distance;
        }
    }
}
