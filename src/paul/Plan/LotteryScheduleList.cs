using BraveNo.Entity;

namespace paul.Plan
{
    /// <summary>
    /// 共用的奖期
    /// </summary>
    public static class LotteryScheduleList
    {
        /// <summary>
        /// 香港六合彩的彩种ID（HistoryController 的六合彩开奖也读这个彩种）
        /// </summary>
        public const int XGLHC_LOTTERY_ID = 12;

        /// <summary>
        /// 香港六合彩当前销售的一期；IssueOrder 为完整期号
        /// </summary>
        public static LotterySchedule getXGLHCLotterySchedule()
        {
            return new LotteryPlan(XGLHC_LOTTERY_ID).getCurrentLotterySchedule();
        }
    }
}
