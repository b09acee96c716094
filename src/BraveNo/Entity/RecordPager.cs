/*
 * Holds one page of a paged query: its position, its size and the total count, plus one list slot
 * per page type. Each caller fills only its own slot. TotalPages is computed on every read rather
 * than stored.
 */
using System;
using System.Collections.Generic;

namespace BraveNo.Entity
{
    /// <summary>
    /// 分页结果：页码、每页行数、总行数，以及各页面的列表（各自只用其中一个）
    /// </summary>
    public class RecordPager
    {
        /// <summary>页码（从1开始）</summary>
        public int PageIndex { get; set; }

        /// <summary>每页行数</summary>
        public int PageSize { get; set; }

        /// <summary>总行数</summary>
        public int TotalRecords { get; set; }

        /// <summary>总页数（由 TotalRecords 与 PageSize 计算）</summary>
        public int TotalPages
        {
            get
            {
                // Guards against division by zero when no page size has been set. A zero or
                // negative size reports no pages.
                if (PageSize <= 0)
                {
                    return 0;
                }
                // Ceiling division. 45 records at 20 per page give (45+19)/20 = 3, 40 records give
                // 59/20 = 2, and 0 records give 0.
                return (TotalRecords + PageSize - 1) / PageSize;
            }
        }

        /// <summary>用户层级（&amp;用户&amp;）</summary>
        public string UserHierarchy { get; set; }

        /// <summary>开奖记录（走势页）</summary>
        public List<LotteryHistory> LotteryHistorys { get; set; }

        /// <summary>公告（公告列表页）</summary>
        public List<SiteNew> SiteNews { get; set; }

        /// <summary>彩票注单（游戏记录）</summary>
        public List<UserOrderSummary> UserOrderSummarys { get; set; }

        /// <summary>下级用户（会员管理）</summary>
        public List<User> Users { get; set; }

        /// <summary>盈亏报表</summary>
        public List<UserProfitLossSummary> UserProfitLossSummarys { get; set; }

        /// <summary>统计报表（投注与盈亏）</summary>
        public List<UserLotterySummary> UserLotterySummarys { get; set; }

        /// <summary>团队账变记录</summary>
        public List<SSCMobile.Models.Money_order_model> GroupMoneyOrder { get; set; }

        /// <summary>账变明细</summary>
        public List<UserProfitLossDetail> UserProfitLossDetails { get; set; }
    }
}
