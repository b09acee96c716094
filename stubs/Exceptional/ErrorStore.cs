// Stand-in for StackExchange.Exceptional (not served here): keeps the logged exceptions of this
// process and writes each one to the log.
using System;
using System.Collections.Generic;
using System.Web;

namespace StackExchange.Exceptional
{
    public static class ErrorStore
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ErrorStore));
        private static readonly List<string> errors = new List<string>();

        public static void LogException(Exception ex, HttpContext context)
        {
            string url = context != null && context.Request != null ? context.Request.RawUrl : "";
            log.Error(url, ex);
            lock (errors)
            {
                if (errors.Count >= 200) errors.RemoveAt(0);
                errors.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + url + " " + ex);
            }
        }
    }
}
