/*
 * GetGameBonus binds game_id and game_type_id from the request and returns empty content whatever
 * their values.
 */
using System.Web;
using System.Web.Mvc;
using ClsDatabase;
using paul.SLApi;
using SSCMobile;
using Utity.Common;
using Utity.Models;

namespace TalviDor.Controllers
{
    public class LotteryController : Controller
    {
        public ActionResult GetGameBonus(int game_id, int game_type_id)
        {
            
            return Content("");
        }
    }
}
