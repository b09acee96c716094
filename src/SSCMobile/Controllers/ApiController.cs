/*
 * Returns the address and name of each enabled servicesip row, ordered by order_key, as a JSON
 * string built from the query's DataTable.
 */
using System.Web;
using System.Web.Mvc;
using TalviDor.Attribute;
using Newtonsoft.Json;
using paul;
using ssc.system;

namespace SSCMobile.Controllers
{
    public class ApiController : CaiController
    {
        /// <summary>
        /// 跨域名
        /// </summary>
        /// <returns></returns>
        [EnableCors]
        public ActionResult GetLoginUrls()
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "SELECT [address],[name] FROM [servicesip] WHERE [enabled]=N'是' ORDER BY [order_key]";
            var dt = db.getDataTable(sql);

            // Newtonsoft writes a DataTable as an array of objects keyed by column name, one
            // object per row.
            return Content(JsonConvert.SerializeObject(dt));
        }



    }
}
