/*
 * Pairs one page of draw records with the total record count.
 */
using System.Collections.Generic;
using SSCMobile.Models;

namespace SSCMobile.Controllers
{
    public class HistoryPage
    {
        public List<Lottery_Info> rows { get; set; }

        public int total { get; set; }
    }
}
