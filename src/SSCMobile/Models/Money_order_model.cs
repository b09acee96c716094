/*
 * One money order row, with amounts as decimals and all other fields as strings.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class Money_order_model
    {
        public string id { get; set; }
        public string order_id { get; set; }
        public string order_type { get; set; }
        public string user_id { get; set; }
        public string bet_order_id { get; set; }
        public decimal order_money { get; set; }
        public decimal user_money { get; set; }
        public string money_from { get; set; }
        public string order_bz { get; set; }
        public string status { get; set; }
        public string date_time { get; set; }
    }
}
