/*
 * Describes the sale window of one issue on one day and links issues into a doubly linked chain
 * through NextLotterySchedule and PreviousLotterySchedule. Both links are left out of JSON, so
 * serialising one issue does not walk the whole chain. AddDays produces a shifted copy for a later
 * day.
 */
using System;
using Newtonsoft.Json;

namespace BraveNo.Entity
{
    /// <summary>
    /// 一期的销售时间（lottery_plan 一行放到某一天）：StartTime 开始投注，EndTime 停止投注，
    /// AnnounceTime 开奖。Expect_number 为期号（LotteryPlan.getNextExpect_number）。
    /// </summary>
    public class LotterySchedule
    {
        /// <summary>lottery_plan.id（没有奖期时为0）</summary>
        public int Id { get; set; }

        /// <summary>彩种ID</summary>
        public int LotteryID { get; set; }

        /// <summary>当天第几期（lottery_plan.issueorder，如 "023"）；香港六合彩为完整期号</summary>
        public string IssueOrder { get; set; }

        /// <summary>
        /// Betting opens at this moment.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Betting stops at this moment. AddDays shifts it by the same number of days as the other
        /// two times, so the gaps between them stay fixed.
        /// </summary>
        public DateTime EndTime { get; set; }

        public DateTime AnnounceTime { get; set; }

        /// <summary>期号</summary>
        public string Expect_number { get; set; }

        /// <summary>该期不销售（保留字段，lottery_plan 中的期都销售）</summary>
        public bool Ignored { get; set; }

        /// <summary>彩种没有奖期计划时为 true（各时间为当前时间，不能投注）</summary>
        public bool isEmptySchedule { get; set; }

        /// <summary>下一期（序列化一期时不写它的上一期/下一期，免得整条链被写出）</summary>
        [JsonIgnore]
        public LotterySchedule NextLotterySchedule { get; set; }

        /// <summary>上一期</summary>
        [JsonIgnore]
        public LotterySchedule PreviousLotterySchedule { get; set; }

        /// <summary>
        /// 同一期移到若干天之后（用于次日的奖期）
        /// </summary>
        public LotterySchedule AddDays(int days)
        {
            // Returns a new object and leaves this one unchanged. Expect_number and both chain
            // links are not copied, so the copy starts with a null issue number and no neighbours.
            // For example, AddDays(1) on an issue that closes at 23:59 gives the same three times
            // one day later.
            return new LotterySchedule
            {
                Id = Id,
                LotteryID = LotteryID,
                IssueOrder = IssueOrder,
                StartTime = StartTime.AddDays(days),
                EndTime = EndTime.AddDays(days),
                AnnounceTime = AnnounceTime.AddDays(days),
                Ignored = Ignored,
                isEmptySchedule = isEmptySchedule
            };
        }
    }
}
