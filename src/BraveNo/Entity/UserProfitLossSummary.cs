/*
 * Row of the profit and loss report: either one user's totals over a date range, or a page
 * subtotal or grand total. Each amount is stored as given, and none is derived from the others
 * here.
 */
namespace BraveNo.Entity
{
    /// <summary>
    /// 盈亏报表的一行（一个用户在日期范围内的合计，或本页小计/总计行）
    /// </summary>
    public class UserProfitLossSummary
    {
        /// <summary>
        /// Display position within the page.
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// User id as a string, matching UserOrderSummary but not UserProfitLossDetail.
        /// </summary>
        public string Uid { get; set; }

        public string UserName { get; set; }

        public string NickName { get; set; }

        /// <summary>总代理、代理、会员</summary>
        public string UserType { get; set; }

        /// <summary>投注</summary>
        public decimal BetOrderAmount { get; set; }

        /// <summary>中奖（盈亏）</summary>
        public decimal BonusAmount { get; set; }

        /// <summary>派奖（盈亏）</summary>
        public decimal PayoffAmount { get; set; }

        /// <summary>充值</summary>
        public decimal RechargeAmount { get; set; }

        /// <summary>返点</summary>
        public decimal ReturnPointAmount { get; set; }

        /// <summary>盈亏</summary>
        public decimal RORAmount { get; set; }

        /// <summary>提现</summary>
        public decimal WithdrawAmount { get; set; }
    }
}
