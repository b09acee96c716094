/*
 * Prepares the e-game view. For a logged-in user, it looks up the AG account, creating one through
 * the SOAP service if the first lookup returns null. It then passes a DES-encrypted login name and
 * key to the view along with the token; without a token, the view gets empty strings.
 */
using paul.user;
using paul.Util;
using ssc.system;
using SSCMobile.Controllers;
using System;
using System.Web;
using ClsDatabase;

using System.Web.Mvc;


namespace TalviDor.Controllers
{
    public class egameController : CaiController
    {
        public ActionResult Index()
        {
            string token = CSession.GetToken(this);
            string encrypted_loginname = "";
            string encrypted_key = "";
            if (!string.IsNullOrEmpty(token))
            {
                userClass _userClass = new userClass(token, true);

                DES des = new DES();
                var mUserId = _userClass.user_id;

                paul.AGApi.AGClient client = new paul.AGApi.AGClient();
                var user = client.getAGUserDetail(mUserId, "");
                // A null account triggers creation followed by a second lookup; success is judged
                // by that lookup rather than by the SOAP reply.
                if (user == null)
                {
                    var agcode = ssc.system.CSettting.getSetting("AG_CODE");
                    var mTypeId = _userClass.user_type + "";
                    var agSoapClient = new paul.ag.agSoapClient();
                    // An is_xuxian value of 是 is sent as "0", and anything else as "1".
                    var isxuxian = "是".Equals(_userClass.is_xuxian) ? "0" : "1";
                    var xmlResult = agSoapClient.checkOrCreateGameAccout(paul.AGApi.AGClient.AG_REQUEST_KEY, isxuxian,
                       "", "", mUserId, mTypeId, _userClass.user_up, agcode);
                    user = client.getAGUserDetail(mUserId, "");
                    if (user == null)
                    {
                        // If the account is still missing after creation, the action returns a
                        // script that alerts and closes the window instead of the view.
                        return Content("<script>alert('获取远程数据失败!请重新打开游戏.'); window.close();</script>");
                    }
                }

                // The agUserId of the found or newly created account is encrypted with the DES
                // helper before reaching the view.
                encrypted_loginname = des.DESEnCode(user.agUserId);
                encrypted_key = des.DESEnCode("123123");
            }

            ViewData["encrypted_loginname"] = encrypted_loginname;
            ViewData["encrypted_key"] = encrypted_key;
            ViewData["token"] = token;
            return View();
        }
    }
}
