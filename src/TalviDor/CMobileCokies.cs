using System;
using System.Web;
using System.Web.Mvc;
using config;

namespace TalviDor
{
    /// <summary>
    /// Cookie helpers for the login token, which is kept in a cookie named "token".
    /// </summary>
    public class CMobileCokies
    { /// <summary>
        /// 获取token 只有后台会设置， 客户端不会设置
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public static string GetToken(Controller controller)
        {
            // The session entry only decides whether a value is returned; the returned text comes
            // from the request's token cookie.
            if (controller.Session["token"] != null && controller.Request.Cookies["token"] != null)
            {
                return controller.Request.Cookies["token"].Value;

            }
            return null;
        }

        /// <summary>
        /// 设置加密的token, 只有后台设置所有客户端都拿不到
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="token"></param>
        public static void SetToken(Controller controller, string token)
        {
            // The cookie lives for two days and HttpOnly keeps page scripts from reading it.
            controller.Response.Cookies["token"].Expires = DateTime.Now.AddDays(2);
            controller.Response.Cookies["token"].HttpOnly = true;
            // The token is stored encrypted with system.bet_record_encodeKey, so readers must
            // decrypt with the same key.
            controller.Response.Cookies["token"].Value = ssc.system.SafeClass.Encrypt(token, system.bet_record_encodeKey);

        }
        public static void ClearToken(Controller controller)
        {
            // Clears every cookie queued on this response, then expires the browser's token cookie.
            controller.Response.Cookies.Clear();
            controller.Response.Cookies["token"].Expires = DateTime.Now.AddDays(-1);
        }
    }
}
