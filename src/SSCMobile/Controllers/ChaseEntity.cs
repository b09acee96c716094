/*
 * Plain data carriers: ChaseEntity holds one record's fields, all as strings, and ChaseView pairs
 * a list of them with an integer total.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using ClsDatabase;
using paul;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace SSCMobile.Controllers
{
    public class ChaseEntity
    {
        public string userId { get; set; }
        public string expectNumber { get; set; }
        public string lotteryName { get; set; }
        public string orderId { get; set; }
        public string status { get; set; }
        public string betMoney { get; set; }
        public string betRecord { get; set; }
        public string betContent { get; set; }
        public string taskId { get; set; }
    }

    /// <summary>
    /// total is set separately from rows and need not equal rows.Count.
    /// </summary>
    public class ChaseView
    {
        public List<ChaseEntity> rows { get; set; }
        public int total { get; set; }
    }
}
