/*
 * Once registered as an HTTP module, replaces the Server header on each response it handles.
 */
using System.Web;

namespace TalviDor.Modules
{

    public class CustomServerHeaderModule : IHttpModule
    {

        public void Init(HttpApplication context)
        {
            // PreSendRequestHeaders fires just before the headers are sent. Headers.Set then
            // overwrites any earlier Server value.
            context.PreSendRequestHeaders += OnPreSendRequestHeaders;

        }



        public void Dispose()
        {
        }



        private void OnPreSendRequestHeaders(object sender, System.EventArgs e)
        {
            HttpContext.Current.Response.Headers.Set("Server", "HAHA,NI KAN BU JIAN!");
        }

    }
}
