using System;
using System.Collections.Generic;
using System.Linq;

namespace ssc.lottery
{
    /// <summary>
    /// 时时彩（类别1）的中奖计算：一注投注内容对一期开奖号码（五位，万千百十个）中了几注，乘以奖金和倍数。
    /// 玩法编号（lottery_setting.bet_id）：
    /// 76 五星直选、75 后四直选、74 前四直选、0 前三直选、2 后三直选、15 前二直选、17 后二直选
    /// （加 100 为单式：号码逐注写出）；3 前三组三、4 前三组六、7 中三组选、8 后三组选；
    /// 16 前二组选、18 后二组选；19 前三不定位、21 后三不定位；22 定位胆；80 牛牛、81 斗牛大小单双。
    /// 复式内容按位用逗号分开，每位的号码用空格分开（"0 5 6 7 8,2 3 4 5 7"）；组选、不定位为一组号码；
    /// 定位胆为五位（空位留空，",,,,3"）；单式为逗号/分号/空格分开的各注（"12,35"）；
    /// 牛牛、斗牛大小单双为所选的选项（"牛1-牛牛"、"大-单"）。
    /// </summary>
    public static class ssc_reward_cal2
    {
        /// <summary>
        /// 中奖金额 = 中奖注数 × bonus × times
        /// </summary>
        /// <param name="ruleId">玩法编号</param>
        /// <param name="betContent">投注内容</param>
        /// <param name="openNumbers">开奖号码（五位）</param>
        /// <param name="times">倍数</param>
        /// <param name="bonus">单注奖金</param>
        public static double rewardSSC(int ruleId, string betContent, int[] openNumbers, int times, int bonus)
        {
            // Computed in double: 2 wins × bonus 10 × times 3 gives 60.
            return winCount(ruleId, betContent, openNumbers) * (double)bonus * times;
        }

        /// <summary>
        /// 中奖注数
        /// </summary>
        public static int winCount(int ruleId, string betContent, int[] open)
        {
            // Fewer than five numbers or no content gives 0 instead of an index error.
            if (open == null || open.Length < 5 || string.IsNullOrEmpty(betContent))
            {
                return 0;
            }
            // Single-entry plays are a direct play id plus 100; for example, 102 is play 2 written
            // ticket by ticket.
            bool single = ruleId >= 100;
            int baseRule = single ? ruleId - 100 : ruleId;
            int[] positions;
            switch (baseRule)
            {
                case 76: positions = new[] { 0, 1, 2, 3, 4 }; break;
                case 75: positions = new[] { 1, 2, 3, 4 }; break;
                case 74: positions = new[] { 0, 1, 2, 3 }; break;
                case 0: positions = new[] { 0, 1, 2 }; break;
                case 2: positions = new[] { 2, 3, 4 }; break;
                case 15: positions = new[] { 0, 1 }; break;
                case 17: positions = new[] { 3, 4 }; break;
                default: positions = null; break;
            }
            if (positions != null)
            {
                return single ? singleWins(betContent, open, positions) : directWins(betContent, open, positions);
            }
            // Only direct plays have a single-entry form, so any other id of 100 or more wins
            // nothing.
            if (single)
            {
                return 0;
            }
            switch (baseRule)
            {
                case 3: return groupThree(digits(betContent), pick(open, 0, 1, 2));
                case 4: return groupSix(digits(betContent), pick(open, 0, 1, 2));
                // Three numbers have either two or three distinct values. At most one of the two
                // checks hits, so the result is 0 or 1.
                case 7: return groupThree(digits(betContent), pick(open, 1, 2, 3)) + groupSix(digits(betContent), pick(open, 1, 2, 3));
                case 8: return groupThree(digits(betContent), pick(open, 2, 3, 4)) + groupSix(digits(betContent), pick(open, 2, 3, 4));
                case 16: return groupTwo(digits(betContent), pick(open, 0, 1));
                case 18: return groupTwo(digits(betContent), pick(open, 3, 4));
                case 19: return anyPlace(digits(betContent), pick(open, 0, 1, 2));
                case 21: return anyPlace(digits(betContent), pick(open, 2, 3, 4));
                case 22: return fixedPlace(betContent, open);
                case 80: return options(betContent).Count(o => o == niuniu(open));
                // Result 牛7 gives 大 and 单, so content "大-单" counts 2.
                case 81: return options(betContent).Count(niuniuDxds(open).Contains);
                default: return 0;
            }
        }

        // 复式直选：每一位都选中开奖号码才中一注
        private static int directWins(string content, int[] open, int[] positions)
        {
            string[] parts = content.Split(',');
            // Every position needs its own part; a 后三 bet needs exactly three comma-separated
            // parts.
            if (parts.Length != positions.Length)
            {
                return 0;
            }
            for (int i = 0; i < positions.Length; i++)
            {
                if (!digits(parts[i]).Contains(open[positions[i]]))
                {
                    return 0;
                }
            }
            // A direct bet counts once, however many numbers each position lists.
            return 1;
        }

        // 单式：逐注比较
        private static int singleWins(string content, int[] open, int[] positions)
        {
            // Open 1,2,3,4,5 with 后三 gives "345". Each ticket equal to it counts, repeats
            // included.
            string target = string.Concat(positions.Select(p => open[p].ToString()));
            return content.Split(new[] { ',', ';', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Count(t => t.Trim() == target);
        }

        // 组三：开奖三位恰有两位相同，且两个号码都选中
        private static int groupThree(ISet<int> chosen, int[] three)
        {
            ISet<int> distinct = new HashSet<int>(three);
            // Open 1,1,2 gives {1,2}; a triple like 1,1,1 never wins 组三.
            return distinct.Count == 2 && distinct.All(chosen.Contains) ? 1 : 0;
        }

        // 组六：开奖三位各不相同，且都选中
        private static int groupSix(ISet<int> chosen, int[] three)
        {
            ISet<int> distinct = new HashSet<int>(three);
            return distinct.Count == 3 && distinct.All(chosen.Contains) ? 1 : 0;
        }

        // 二星组选：开奖两位不同且都选中
        private static int groupTwo(ISet<int> chosen, int[] two)
        {
            // A pair like 3,3 never wins.
            return two[0] != two[1] && chosen.Contains(two[0]) && chosen.Contains(two[1]) ? 1 : 0;
        }

        // 不定位：每个出现在开奖号码中的所选号码中一注
        private static int anyPlace(ISet<int> chosen, int[] nums)
        {
            // Counts chosen numbers, not occurrences: open 5,5,2 with 5 chosen counts 1.
            return chosen.Count(nums.Contains);
        }

        // 定位胆：每一位所选号码中有开奖号码就中一注
        private static int fixedPlace(string content, int[] open)
        {
            string[] parts = content.Split(',');
            int wins = 0;
            // Parts beyond five are ignored. An empty part has no digits and cannot win.
            for (int i = 0; i < parts.Length && i < 5; i++)
            {
                if (digits(parts[i]).Contains(open[i]))
                {
                    wins++;
                }
            }
            return wins;
        }

        /// <summary>
        /// 牛牛的开奖结果：五位中有三位之和是10的倍数时，另两位之和的个位为 牛1…牛9（为0时是 牛牛），否则为 无牛
        /// </summary>
        private static string niuniu(int[] open)
        {
            // Any triple summing to a multiple of 10 leaves the same remainder, so which triple is
            // found first does not change the result. Open 3,7,0,4,5 gives 牛9.
            for (int a = 0; a < 5; a++)
            {
                for (int b = a + 1; b < 5; b++)
                {
                    for (int c = b + 1; c < 5; c++)
                    {
                        if ((open[a] + open[b] + open[c]) % 10 == 0)
                        {
                            int rest = (open.Take(5).Sum() - open[a] - open[b] - open[c]) % 10;
                            return rest == 0 ? "牛牛" : "牛" + rest;
                        }
                    }
                }
            }
            return "无牛";
        }

        // 斗牛大小单双：牛6至牛牛为大、牛1至牛5为小，点数（牛牛为10）单双；无牛都不中
        private static string[] niuniuDxds(int[] open)
        {
            string n = niuniu(open);
            if (n == "无牛")
            {
                return new string[0];
            }
            // 牛牛 counts as 10, so it is 大 and 双.
            int points = n == "牛牛" ? 10 : n[1] - '0';
            return new[] { points >= 6 ? "大" : "小", points % 2 == 1 ? "单" : "双" };
        }

        private static IEnumerable<string> options(string content)
        {
            return content.Split(new[] { '-', ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim());
        }

        private static int[] pick(int[] open, params int[] positions)
        {
            return positions.Select(p => open[p]).ToArray();
        }

        private static ISet<int> digits(string s)
        {
            // Every digit character counts once and anything else is skipped: "10" gives {1,0},
            // and null gives an empty set.
            return new HashSet<int>((s ?? "").Where(char.IsDigit).Select(c => c - '0'));
        }
    }
}
