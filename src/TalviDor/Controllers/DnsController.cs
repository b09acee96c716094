/*
 * Redirects /dns/ requests to the URL stored under the DNS_SUGUEST_URL system config key.
 */
using SSCMobile.Controllers;
using System.Web.Mvc;
using ClsDatabase;

namespace TalviDor.Controllers
{
    public class dnsController : Controller
    {
        // GET: /dns/
        public ActionResult Index()
        {
            string url=new CDBSystem_config().GetInfo ("DNS_SUGUEST_URL");
            this.Response.Redirect(url);
            return null ;
        }
    }
}
