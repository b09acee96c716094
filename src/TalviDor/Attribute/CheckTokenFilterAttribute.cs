/*
 * Before each decorated action runs, this action filter redirects to Home/Login when the request
 * has no "token" cookie or when serverUser_sub.CheckLoginStatus rejects the cookie's value.
 * Otherwise it leaves Result unset and the action proceeds.
 */
using System;
using System.Web;
using System.Web.Mvc;
using paul.services;

namespace TalviDor.Attribute
{
    public class CheckTokenFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            HttpCookie tokenCookie = filterContext.HttpContext.Request.Cookies["token"];


            if (tokenCookie == null)
            {
                // Setting Result stops the action. The return matters because the status check
                // below would read Value from a null cookie.
                filterContext.Result = new RedirectToRouteResult(new System.Web.Routing.RouteValueDictionary(new { Controller = "Home", Action = "Login", Id = string.Empty }));
                return;
            }
            string token = tokenCookie.Value;

            if (!new serverUser_sub().CheckLoginStatus(token))
            {                
                filterContext.Result = new RedirectToRouteResult(new System.Web.Routing.RouteValueDictionary(new { Controller = "Home", Action = "Login", Id = string.Empty }));
                return;
            }
        }
    }
}
