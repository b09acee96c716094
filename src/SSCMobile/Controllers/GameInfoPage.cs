/*
 * Holds one page of user order summaries and the total count for paged results.
 */
using System.Collections.Generic;
using BraveNo.Entity;

namespace SSCMobile.Controllers
{
    public class GameInfoPage
    {
        public int total { get; set; }

        public List<UserOrderSummary> rows { get; set; }
    }
}
