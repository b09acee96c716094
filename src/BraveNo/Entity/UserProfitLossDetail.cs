/*
 * One line of the fund or profit-and-loss ledger; it holds data only.
 */
using System;

namespace BraveNo.Entity
{
    /// <summary>
    /// 账变明细的一行（资金明细、盈亏明细）
    /// </summary>
    public class UserProfitLossDetail
    {
        public int id { get; set; }

        public int SortOrder { get; set; }

        /// <summary>
        /// Ledger entry number, separate from binding_id, which points at the related order.
        /// </summary>
        public string order_id { get; set; }

        /// <summary>
        /// Numeric user id, unlike the string Uid used by UserOrderSummary and
        /// UserProfitLossSummary.
        /// </summary>
        public int Uid { get; set; }

        public string NickName { get; set; }

        /// <summary>账变类型（充值、提现、下注……）</summary>
        public string Source_Type { get; set; }

        /// <summary>关联的订单号</summary>
        public string binding_id { get; set; }

        /// <summary>金额，支出为负</summary>
        public decimal Amount { get; set; }

        public decimal RORAmount { get; set; }

        /// <summary>要求的投注额</summary>
        public decimal RequireBetAmount { get; set; }

        /// <summary>备注</summary>
        public string Description { get; set; }

        /// <summary>账变后的余额</summary>
        public decimal RestPoint { get; set; }

        /// <summary>是否已处理</summary>
        public string Status { get; set; }

        /// <summary>
        /// Time the ledger entry was written; the list pages can sort and filter by it.
        /// </summary>
        public DateTime DateInserted { get; set; }
    }
}
