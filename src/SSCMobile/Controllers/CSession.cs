/*
 * Reads, writes and clears a cookie named "token". The two GetToken overloads apply the same check
 * to a raw HttpRequest or to a controller's request, returning null when the cookie or its value
 * is absent. SetToken writes the value as an HttpOnly cookie, and ClearToken expires cookies
 * through the response.
 */
using ClsDatabase;
using ssc.system;
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
namespace SSCMobile.Controllers
{
    public class CSession
    {
        public static string GetToken(HttpRequest request)
        {
            if (request.Cookies["token"] == null)
            {
                return null;
            }
            if (request.Cookies["token"].Value != null)
            {
                return request.Cookies["token"].Value.ToString();
            }
            return null;
        }
        

        public static string GetToken(Controller controller)
        {
            if (controller.Request.Cookies["token"] == null)
            {
                return null;
            }
            if (controller.Request.Cookies["token"].Value != null)
            {
                return controller.Request.Cookies["token"].Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Setting properties on Response.Cookies["token"] adds the cookie to the response if
        /// needed. It expires two days after the server's local time.
        /// </summary>
        public static void SetToken(Controller controller, string token)
        {
            //加入有效时间
            controller.Response.Cookies["token"].Expires = DateTime.Now.AddDays(2);
            controller.Response.Cookies["token"].HttpOnly = true;
            controller.Response.Cookies["token"].Value = token;
        }


        /// <summary>
        /// Expires every cookie the request sent, not just the token, by sending a same-named empty
        /// cookie dated yesterday.
        /// </summary>
        public static void ClearToken(Controller controller)
        {
            for (int i = 0; i < controller.Request.Cookies.Count; i++)
            {
                var cookie = new HttpCookie(controller.Request.Cookies[i].Name);
                cookie.Value = null;
                cookie.Expires = DateTime.Now.AddDays(-1);
                cookie.HttpOnly = true;
                controller.Response.Cookies.Add(cookie);
            }
        }

    }
}
