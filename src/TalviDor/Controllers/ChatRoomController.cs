/*
 * Lets a logged-in user broadcast an image message through the SignalR Broadcaster, but only under
 * their own user id.
 */
using Microsoft.AspNet.SignalR;
using SSCMobile;
using SSCMobile.Controllers;
using ssc.system;
using System.Web;
using System.Web.Mvc;
using ClsDatabase;

namespace TalviDor.Controllers
{
    public class ChatRoomController : CaiController
    {
        /// <summary>
        /// Form fields bound by MVC; Name must equal the session user's id.
        /// </summary>
        public class Model
        {
            public string Name { get; set; }
            public string NickName { get; set; }
            public string Message { get; set; }
        }
        public ActionResult SendImage(Model model)
        {
            if (!this.CheckLogin())
            {
                return RedirectToAction("Relogin", "home");
            }
            //只能以登录用户的名义发送
            if (model.Name != new paul.user.userClass(CSession.GetToken(this), true).user_id)
            {
                return null;
            }
            // Both a rejected request and a sent one return null, so the caller gets an empty
            // response either way.
            Broadcaster broadcaster = new Broadcaster();
            broadcaster.SendImage(model.Name, model.NickName, model.Message);
            return null;
        }
    }
}
