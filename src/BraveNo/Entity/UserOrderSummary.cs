/*
 * Display row of one lottery order in the game records. Subtotal and total rows use the same
 * shape.
 */
using System;

namespace BraveNo.Entity
{
    /// <summary>
    /// 一张彩票注单（或小计/总计行）的显示内容
    /// </summary>
    public class UserOrderSummary
    {
        /// <summary>
        /// User id kept as a string here, while UserProfitLossDetail keeps its Uid as an int.
        /// </summary>
        public string Uid { get; set; }
        public int SortOrder { get; set; }
        public string OrderId { get; set; }
        public int LotteryId { get; set; }
        public string LotteryName { get; set; }
        public string RuleName { get; set; }
        public string NickName { get; set; }
        public string BetContent { get; set; }
        public string IssueNumber { get; set; }
        public string open_number { get; set; }
        public DateTime OrderDate { get; set; }
        /// <summary>
        /// Preformatted copy of OrderDate for display. Nothing here keeps the two in step.
        /// </summary>
        public string OrderDateStr { get; set; }
        /// <summary>未结算、已结算、已撤单</summary>
        public string OrderStatus { get; set; }
        /// <summary>
        /// Stake of the order. BetProfitLoss and reward are stored separately and are not derived
        /// from it here.
        /// </summary>
        public decimal BetMoney { get; set; }
        /// <summary>盈亏</summary>
        public decimal BetProfitLoss { get; set; }
        /// <summary>中奖金额</summary>
        public decimal reward { get; set; }
        /// <summary>奖金（赔率）</summary>
        public string rate { get; set; }
    }
}
