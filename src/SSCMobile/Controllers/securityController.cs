/*
 * Renders the security page only when the session has a token; otherwise it writes a script that
 * sends the top window to the root and ends the response.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Controllers
{
    public class securityController : CaiController
    {
        // GET: security
        public ActionResult Index()
        {
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                Response.End();
                return null;
            }
            return View();
        }

    }
}
