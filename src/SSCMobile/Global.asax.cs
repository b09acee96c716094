using Microsoft.AspNet.SignalR;
using System;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace SSCMobile
{
    /// <summary>
    /// The start of the site: log4net, the global filters, the routes and the timer that pushes
    /// each online user's newest message and each new draw.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        /// <summary>
        /// 推送个人消息与新开奖的间隔
        /// </summary>
        public static readonly TimeSpan MessagePushInterval = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Kept in a static field so the timer stays referenced for the life of the application.
        /// </summary>
        private static Timer messageTimer;
        /// <summary>
        /// This is 1 while a push is running and 0 otherwise.
        /// </summary>
        private static int messagePushing;

        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new TalviDor.Attribute.CustomExceptionAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Hubs are mapped before the default route so their paths are not taken as
            // controller/action.
            routes.MapHubs();
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "home", action = "Index", id = UrlParameter.Optional });
        }

        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            // The first push runs one interval after start, then once every interval.
            messageTimer = new Timer(PushUserMessages, null, MessagePushInterval, MessagePushInterval);
        }

        /// <summary>
        /// 定时推送在线用户的最新消息与各彩种的新开奖（上一次还未推完时跳过这一次）
        /// </summary>
        private static void PushUserMessages(object state)
        {
            // Exchange sets the flag and returns its old value, so a tick that overlaps a running
            // push returns at once.
            if (Interlocked.Exchange(ref messagePushing, 1) == 1) return;
            try
            {
                Broadcaster broadcaster = new Broadcaster();
                broadcaster.RefreshUserMessage();
                broadcaster.RefreshLotteryBonusNumber();
            }
            finally
            {
                // Cleared in finally so an exception in one push does not block every later tick.
                Interlocked.Exchange(ref messagePushing, 0);
            }
        }
    }
}
