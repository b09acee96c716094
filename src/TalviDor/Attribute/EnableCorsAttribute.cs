/*
 * After each decorated action runs, this filter adds an Access-Control-Allow-Origin: * header,
 * letting browser pages from any origin read the response.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace TalviDor.Attribute
{
    public class EnableCorsAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext actionExecutedContext)
        {
            actionExecutedContext.RequestContext.HttpContext.Response.AddHeader("Access-Control-Allow-Origin", "*");
            base.OnActionExecuted(actionExecutedContext);
        }
    }
}
