/*
 * Exception filter that replaces the response with a static error page and logs the exception
 * through StackExchange.Exceptional's ErrorStore. It then marks the exception handled so later
 * handlers do not render it again.
 */
using StackExchange.Exceptional;
using SSCMobile;
using System;
using System.Web;
using System.Web.Mvc;
using Utity;

namespace TalviDor.Attribute
{
    public class CustomExceptionAttribute : FilterAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext filterContext)
        {
            Exception ex = filterContext.Exception;
            // Exceptions already handled by an earlier filter are left alone and are not logged
            // here.
            if (filterContext.ExceptionHandled)
            {
                return;
            }
            // Wrapping the exception lets GetHttpCode take the status from the wrapped exception,
            // falling back to 500. Only 400 and 404 map to the 404 page.
            HttpException fault = new HttpException(null, ex);
            // Clearing first discards any partial output the action wrote before it failed.
            filterContext.HttpContext.Response.Clear();
            filterContext.HttpContext.Response.BufferOutput = true;
            if (fault != null)
            {
                if (fault.GetHttpCode() == 400 || fault.GetHttpCode() == 404)
                {
                    filterContext.HttpContext.Response.StatusCode = 404;
                    filterContext.HttpContext.Response.WriteFile("~/Error/404.html");
                }
                else
                {
                    filterContext.HttpContext.Response.WriteFile("~/Error/500.html");
                }
            }
            else
            {
                filterContext.HttpContext.Response.WriteFile("~/Error/500.html");
            }
            ErrorStore.LogException(fault, filterContext.HttpContext.ApplicationInstance.Context);
            filterContext.ExceptionHandled = true;
            // Asks IIS not to swap the written page for its own custom error page.
            filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;
        }
    }
}
