/*
 * Serves JavaScript files by name from the bundles/mobile, bundles/pc and bundles/login folders,
 * and builds a per-user config script. Each file action sets UTF-8 and the JavaScript content type
 * and builds root + folder + id + ".js". IsInsideFolder then checks that the resolved path stays
 * in that folder, after which the file is streamed and null is returned, since the response
 * already holds the content. GetUserConfig logs the session token in through serverLottery and
 * emits a var config object, leaving every field blank when there is no token or the login fails.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using paul;
using paul.user;

namespace SSCMobile.Controllers
{
    public class bundlesController : CaiController
    {
        //
        // GET: /bundles/

        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 输出js到页面
        /// </summary>
        /// <param name="id">Js名称</param>
        /// <returns></returns>
        public ActionResult mobile(string id)
        {
            // An id such as ../pc/app resolves outside bundles/mobile, so the action returns 404
            // instead of a file.
            string path = Server.MapPath("/");
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/x-javascript";

            string folder = path + "/bundles/mobile/";
            string filename = folder + id + ".js";
            if (!IsInsideFolder(folder, filename))
            {
                return HttpNotFound();
            }

            Response.WriteFile(filename); 

            return null;
        }

        public ActionResult pc(string id)
        {
            string path = Server.MapPath("/");
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/x-javascript";
            string folder = path + "/bundles/pc/";
            string filename = folder + id + ".js";
            if (!IsInsideFolder(folder, filename))
            {
                return HttpNotFound();
            }
            Response.WriteFile(filename);

            return null;
        }

        public ActionResult login(string id)
        {
            string path = Server.MapPath("/");
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/x-javascript";

            string folder = path + "/bundles/login/";
            string filename = folder + id + ".js";
            if (!IsInsideFolder(folder, filename))
            {
                return HttpNotFound();
            }

            Response.WriteFile(filename);

            return null;
        }

        /// <summary>
        /// Both paths are made absolute so that .. segments are resolved. The base gets exactly one
        /// trailing separator, so a sibling folder such as bundles/mobile2 does not count as inside
        /// bundles/mobile. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string file)
        {
            string baseFull = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fileFull = System.IO.Path.GetFullPath(file);
            return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取用户信息Javascript
        /// </summary>
        /// <returns></returns>
        public ActionResult GetUserConfig()
        {
            // Doubled braces are literal braces in string.Format, so the output reads e.g. var
            // config = {user_id:'', ...};.
            string performString = "var config = {{user_id:'{0}', encrypt_user_id:'{1}', encrypt_user_type:'{2}', signalr_url:'{3}', appid:'{4}'}};";
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                performString = string.Format(performString, new object[] { "", "", "", "", "" });

                return Content(performString, "application/x-javascript", System.Text.Encoding.UTF8);
            }
            paul.services.serverLottery server = new paul.services.serverLottery();
            bool loggedIn = false;
            // GetUser is read only after Login on the same server instance reports success.
            server.Login(token, out loggedIn);
            if (!loggedIn)
            {
                performString = string.Format(performString, new object[] { "", "", "", "", "" });

                return Content(performString, "application/x-javascript", System.Text.Encoding.UTF8);
            }

            userClass user = server.GetUser();

            string user_id = user.user_id;
            // User id and type are encrypted with SafeClass.default_key before being placed in the
            // script next to the plain user_id.
            string encrypt_user_id = ssc.system.SafeClass.Encrypt(user.user_id, ssc.system.SafeClass.default_key);
            string encrypt_user_type = ssc.system.SafeClass.Encrypt(user.user_type.ToString(), ssc.system.SafeClass.default_key);
            string encrypt_user_number = ssc.system.SafeClass.Encrypt(user.user_number.ToString(), ssc.system.SafeClass.default_key);
            // appid is the Base64 of the request host's UTF-8 bytes, e.g. host abc gives YWJj.
            byte[] domainInBytes = System.Text.Encoding.UTF8.GetBytes(Request.Url.Host);
            string appid = Convert.ToBase64String(domainInBytes);

            performString = string.Format(performString, new object[] { user_id, encrypt_user_id, encrypt_user_type, ClsAppSetting.SignalrServerUrl, appid });

            return Content(performString, "application/x-javascript", System.Text.Encoding.UTF8);
        }
    }
}
