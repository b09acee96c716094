/*
 * One lottery draw entry: name, type, issue number, open number, open time and the fenxi,
 * accountTimes and accountTime strings.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class Lottery_Info
    {
        public string id { get; set; }
        public string lottery_name { get; set; }
        public string lottery_type { get; set; }
        public string expect_number { get; set; }
        public string open_number { get; set; }
        public string fenxi { get; set; }
        public string open_time { get; set; }
        public string accountTimes { get; set; }
        public string accountTime { get; set; }
    }
}
