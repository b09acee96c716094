/*
 * A flat display view of a single bet record. Every field, including money, reward and status, is
 * a string, so any formatting happens before a value is assigned.
 */
namespace SSCMobile.Controllers
{
    public class LotteryBetView
    {
        public string id { get; set; }

        public string orderNo { get; set; }

        public string lotteryTypeName { get; set; }

        public string issueNo { get; set; }

        public string openNo { get; set; }

        public string betRecordBz { get; set; }

        public string betMoney { get; set; }

        public string betReward { get; set; }

        public string betAccount { get; set; }

        public string status { get; set; }

        public string dateTime { get; set; }
    }
}
