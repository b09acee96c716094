// Stand-in for the SignalR server library (Microsoft.AspNet.SignalR, not served here because it needs
// Owin): the HTTP endpoint, on System.Web routing, through which clients connect to a hub, call its
// methods, long-poll for the calls the hub makes on them, reconnect and disconnect.
//
//   GET  signalr/connect?hub=NAME&...          -> {"connectionId":"..."}   (OnConnected)
//   GET  signalr/reconnect?connectionId=ID[&hub=NAME&...]  -> {"connectionId":"ID"}  (OnReconnected)
//   POST signalr/send  connectionId, method, args (JSON array)  -> {"result":...}
//   GET  signalr/poll?connectionId=ID[&timeout=SECONDS]  -> [{"method":"...","args":[...]}, ...]
//   POST signalr/disconnect  connectionId      -> {"disconnected":true}  (OnDisconnected(true))
// Errors answer 400 (bad request), 404 (unknown hub, connection or method) or 500 (the hub threw),
// each with {"error":"..."}.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    public static class HubRouteExtensions
    {
        /// <summary>Adds the route signalr/{*path} to the hub endpoint. Call it before the MVC routes.</summary>
        public static void MapHubs(this RouteCollection routes)
        {
            // Mono runs each request on a pool thread until it ends, so every waiting poll holds one:
            // let the pool start threads at once rather than one by one.
            int workers, ports;
            ThreadPool.GetMinThreads(out workers, out ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 200), ports);
            // the empty-controller constraint keeps the route out of URL generation (RedirectToAction, Url.Action)
            routes.Add("signalr", new Route("signalr/{*path}", null, new RouteValueDictionary { { "controller", "^$" } }, new HubEndpoint()));
        }
    }

    internal class HubEndpoint : IRouteHandler, IHttpHandler
    {
        private static readonly ConcurrentDictionary<string, Type> hubTypes = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static readonly TimeSpan PollWait = TimeSpan.FromSeconds(20);
        private static readonly TimeSpan StaleAfter = TimeSpan.FromSeconds(60);

        private string action;

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new HubEndpoint { action = ((requestContext.RouteData.Values["path"] as string) ?? "").Trim('/').ToLowerInvariant() };
        }

        public bool IsReusable { get { return false; } }

        private class HubError : Exception
        {
            public readonly int Status;
            public HubError(int status, string message) : base(message) { Status = status; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var http = new HttpContextWrapper(context);
            object body;
            try
            {
                foreach (var c in HubConnections.RemoveStale(StaleAfter))
                    try { Run(c, http, h => h.OnDisconnected(false)); } catch { }
                body = Handle(http);
            }
            catch (Exception e)
            {
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
                http.Response.StatusCode = e is HubError ? ((HubError)e).Status : 500;
                body = new { error = e.Message };
            }
            http.Response.ContentType = "application/json";
            http.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            http.Response.Write(JsonConvert.SerializeObject(body));
        }

        private object Handle(HttpContextBase http)
        {
            switch (action)
            {
                case "connect":
                    {
                        var c = new HubConnection { Id = Guid.NewGuid().ToString(), HubType = FindHub(Param(http, "hub")), QueryString = QueryOf(http) };
                        HubConnections.Add(c);
                        Run(c, http, h => h.OnConnected());
                        return new { connectionId = c.Id };
                    }
                case "reconnect":
                    {
                        var id = Required(http, "connectionId");
                        var c = HubConnections.Get(id);
                        if (c == null)
                        {
                            // The server forgot it (restart, or it went stale): take it up again.
                            c = new HubConnection { Id = id, HubType = FindHub(Param(http, "hub")) };
                            HubConnections.Add(c);
                        }
                        c.QueryString = QueryOf(http);
                        Run(c, http, h => h.OnReconnected());
                        return new { connectionId = c.Id };
                    }
                case "send":
                    {
                        var c = Connection(http);
                        var name = Required(http, "method");
                        JArray args;
                        try { args = JArray.Parse(Param(http, "args") ?? "[]"); }
                        catch (JsonException e) { throw new HubError(400, "args is not a JSON array: " + e.Message); }
                        var method = c.HubType.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                            m.GetBaseDefinition().DeclaringType.IsSubclassOf(typeof(Hub)) && !m.IsSpecialName
                            && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
                        if (method == null) throw new HubError(404, "hub " + c.HubType.Name + " has no method " + name + " taking " + args.Count + " arguments");
                        object[] values;
                        try { values = method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray(); }
                        catch (Exception e) { throw new HubError(400, "arguments do not fit " + method.Name + ": " + e.Message); }
                        object result = null;
                        Run(c, http, h =>
                        {
                            result = method.Invoke(h, values);
                            var task = result as Task;
                            if (task == null) return null;
                            task.Wait();
                            result = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                            return null;
                        });
                        return new { result };
                    }
                case "poll":
                    {
                        var c = Connection(http);
                        int seconds;
                        var wait = int.TryParse(Param(http, "timeout"), out seconds) ? TimeSpan.FromSeconds(Math.Max(0, Math.Min(seconds, 60))) : PollWait;
                        return c.Take(wait);
                    }
                case "disconnect":
                    {
                        var c = HubConnections.Remove(Required(http, "connectionId"));
                        if (c == null) throw new HubError(404, "unknown connection");
                        Run(c, http, h => h.OnDisconnected(true));
                        return new { disconnected = true };
                    }
                default:
                    throw new HubError(404, "unknown action '" + action + "': use connect, reconnect, send, poll or disconnect");
            }
        }

        /// <summary>Makes a hub instance for the connection and runs one call on it.</summary>
        private static void Run(HubConnection c, HttpContextBase http, Func<Hub, Task> call)
        {
            var hub = (Hub)Activator.CreateInstance(c.HubType);
            hub.Context = new HubCallerContext(c.Id, c.QueryString, http == null ? null : new HubRequest(http));
            hub.Clients = new HubClients(c.HubType, c.Id);
            var task = call(hub);
            if (task != null) task.Wait();
        }

        private static Type FindHub(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new HubError(400, "hub is required");
            var type = hubTypes.GetOrAdd(name, n => AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.IsSubclassOf(typeof(Hub)) && !t.IsAbstract && string.Equals(t.Name, n, StringComparison.OrdinalIgnoreCase)));
            if (type == null) { hubTypes.TryRemove(name, out type); throw new HubError(404, "unknown hub " + name); }
            return type;
        }

        private static HubConnection Connection(HttpContextBase http)
        {
            var c = HubConnections.Get(Required(http, "connectionId"));
            if (c == null) throw new HubError(404, "unknown connection");
            return c;
        }

        private static NameValueCollection QueryOf(HttpContextBase http)
        {
            var q = new NameValueCollection(http.Request.QueryString);
            q.Remove("connectionId");
            return q;
        }

        private static string Param(HttpContextBase http, string name)
        {
            return http.Request.Form[name] ?? http.Request.QueryString[name];
        }

        private static string Required(HttpContextBase http, string name)
        {
            var value = Param(http, name);
            if (string.IsNullOrEmpty(value)) throw new HubError(400, name + " is required");
            return value;
        }
    }
}
