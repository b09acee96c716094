/*
 * Customer-service action that redirects to the URL held in the contactUs setting, without
 * checking login first.
 */
using ClsDatabase;
using SSCMobile.Controllers;
using ssc.system;
using System.Timers;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using Utity.Common;
using Utity.Models;
namespace TalviDor.Controllers
{
    public class IndexController : CaiController
    {
        /// <summary>
        /// 在线客服
        /// </summary>
        /// <returns></returns>
        public ActionResult kefu()
        {
            string url = CSettting.getSetting("contactUs");
            return Redirect(url);
        }
    }
}
