/*
 * One page of bet rows, with a total count and separate footer rows.
 */
using System.Collections.Generic;

namespace SSCMobile.Controllers
{
    public class LotteryBetPage
    {
        public List<LotteryBetView> rows { get; set; }

        public int total { get; set; }

        public List<LotteryBetView> footer { get; set; }
    }
}
