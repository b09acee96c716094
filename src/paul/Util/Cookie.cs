/*
 * Reads and writes cookies through HttpContext.Current, so every method needs an active request.
 * Values are URL-encoded on Set and decoded on Get, so any text survives the round trip.
 */
using System;
using System.Web;

namespace paul.Util
{
    /// <summary>
    /// 当前请求的Cookie
    /// </summary>
    public static class Cookie
    {
        /// <summary>
        /// 请求中是否有该Cookie
        /// </summary>
        public static bool Exists(string name)
        {
            return HttpContext.Current.Request.Cookies[name] != null;
        }

        /// <summary>
        /// 读取Cookie值，没有时为null
        /// </summary>
        public static string Get(string name)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
            if (cookie == null)
            {
                return null;
            }
            return HttpUtility.UrlDecode(cookie.Value);
        }

        /// <summary>
        /// 写入Cookie（浏览器会话期间有效）
        /// </summary>
        public static void Set(string name, string value)
        {
            HttpCookie cookie = new HttpCookie(name, HttpUtility.UrlEncode(value));
            // HttpOnly keeps client-side script from reading the cookie; no Expires is set.
            cookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Set(cookie);
        }

        /// <summary>
        /// 删除Cookie（令浏览器中的Cookie过期）
        /// </summary>
        public static void Remove(string name)
        {
            HttpCookie cookie = new HttpCookie(name, "");
            // An expiry in the past makes the browser drop the cookie; Set replaces any same-named
            // cookie already added to this response.
            cookie.Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.Cookies.Set(cookie);
        }
    }
}
