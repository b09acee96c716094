/*
 * Row of the betting statistics report. Subtotal and total rows reuse the same type with isVisible
 * set to false.
 */
namespace BraveNo.Entity
{
    /// <summary>
    /// 统计报表的一行：一个用户（团队）在日期范围内的投注与盈亏
    /// </summary>
    public class UserLotterySummary
    {
        /// <summary>
        /// Display position of the row within the report.
        /// </summary>
        public int SortOrder { get; set; }

        public string Username { get; set; }

        public string NickName { get; set; }

        /// <summary>总代理、代理、会员</summary>
        public string UserType { get; set; }

        /// <summary>是否是用户行（小计/合计行为 false）</summary>
        public bool isVisible { get; set; }

        /// <summary>投注</summary>
        public decimal BetMoney { get; set; }

        /// <summary>盈亏</summary>
        public decimal BetProfitLoss { get; set; }
    }
}
