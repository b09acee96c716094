/*
 * One bet option with its id, name, odds strings, id code and unit value, all kept as strings.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class Lottery_bet_Info
    {
        public string bet_id { get; set; }
        public string bet_name { get; set; }
        public string bet_peilv { get; set; }
        public string bet_peilv_distance { get; set; }
        public string bet_peilv_free { get; set; }
        public string bet_id_code { get; set; }
        public string unit_value { get; set; }
    }
}
