/*
 * Carries one drawing record between the data layer and the trend pages. It holds data only, so
 * each page fills just the fields it uses, and IssueNumber can hold either an issue number or
 * drawn numbers depending on the caller.
 */
using System;

namespace BraveNo.Entity
{
    /// <summary>
    /// 一期开奖记录（lottery_info 一行）
    /// </summary>
    public class LotteryHistory
    {
        /// <summary>
        /// Row identifier. Nothing in this class derives or checks it.
        /// </summary>
        public int Id { get; set; }

        /// <summary>彩种ID（lottery_info.lottery_type）</summary>
        public int LotteryId { get; set; }

        /// <summary>排列顺序（0 为最新）</summary>
        public int SortOrder { get; set; }

        /// <summary>期号（LotteryDB 用）或开奖号码（走势页用，见 homeController.RecordsAnalysis）</summary>
        public string IssueNumber { get; set; }

        /// <summary>期号（走势页）</summary>
        public string expectNumber { get; set; }

        /// <summary>开奖号码按逗号拆开（走势页）</summary>
        public string[] arr_IssueNumber { get; set; }

        /// <summary>开奖号码</summary>
        public string BonusNumber { get; set; }

        /// <summary>开奖时间</summary>
        public DateTime BonusDateTime { get; set; }

        /// <summary>入库（结算）时间</summary>
        public DateTime DateInserted { get; set; }
    }
}
