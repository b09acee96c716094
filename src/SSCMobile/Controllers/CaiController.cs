/*
 * Base controller that compresses each action's response when the client accepts it, and offers
 * login checks based on the session token; also defines a content result that carries JavaScript.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO.Compression;
using System.Text;
using SSCMobile.Models;
using paul;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using ssc.system;

namespace SSCMobile.Controllers
{
    public class CaiController : Controller
    {
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // gzip wins when both are listed; the check is a plain substring match on the
            // lowercased header, and with neither encoding the response stays uncompressed.
            string acceptEncoding = filterContext.HttpContext.Request.Headers["Accept-Encoding"];
            if (!string.IsNullOrEmpty(acceptEncoding))
            {
                acceptEncoding = acceptEncoding.ToLower();
                HttpResponseBase response = filterContext.HttpContext.Response;
                if (acceptEncoding.Contains("gzip"))
                {
                    response.AppendHeader("Content-encoding", "gzip");
                    // Wrapping Response.Filter makes everything written afterwards pass through
                    // the compressor, which is why this runs before the action executes.
                    response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                }
                else if (acceptEncoding.Contains("deflate"))
                {
                    response.AppendHeader("Content-encoding", "deflate");
                    response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                }
            }
            base.OnActionExecuting(filterContext);

        }

        public bool CheckLogin()
        {
            return !string.IsNullOrEmpty(CSession.GetToken(this));
        }

        /// <summary>
        /// Without a token, writes a script that sends the top-level window to the site root, then
        /// ends the response before returning false.
        /// </summary>
        public bool CheckLoginLoginAgain()
        {
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                Response.End();
                return false;
            }
            return true;
        }
    }

    public class JavaScriptResult : ContentResult
    {
        /// <summary>
        /// Both constructors send the script as application/x-javascript; this one-argument form
        /// uses UTF-8.
        /// </summary>
        public JavaScriptResult(string script)
        {
            Content = script;
            ContentType = "application/x-javascript";
            ContentEncoding = System.Text.Encoding.UTF8;
        }

        public JavaScriptResult(string script, Encoding contentEncoding)
        {
            Content = script;
            ContentType = "application/x-javascript";
            ContentEncoding = contentEncoding;
        }
    }
}
