/*
 * Odds row for one bet of a lottery type, with every value kept as a string.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class LotteryPeilv_Model
    {
        public string id { get; set; }
        public string lottery_type { get; set; }
        public string bet_id { get; set; }
        public string bet_name { get; set; }
        public string bet_peilv { get; set; }
        public string bet_peilv_distance { get; set; }
        public string dieshui { get; set; }
    }
}
