/*
 * Serves two views, Index and LowVersion, passing no model to either.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Controllers
{
    public class WarnController : Controller
    {
        // GET: Warn
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult LowVersion()
        {
            return View();
        }
    }
}
