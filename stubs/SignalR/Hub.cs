// Stand-in for the SignalR server library (Microsoft.AspNet.SignalR, not served here because it needs
// Owin): hubs, their Clients and Context, GlobalHost.ConnectionManager.GetHubContext<T>(), and the
// in-memory connections whose queued client calls the endpoint in HubEndpoint.cs hands out.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>A hub: a new instance serves each connect, call, reconnect and disconnect.</summary>
    public abstract class Hub
    {
        public HubClients Clients { get; internal set; }
        public HubCallerContext Context { get; internal set; }

        public virtual Task OnConnected() { return Task.FromResult(0); }
        public virtual Task OnReconnected() { return Task.FromResult(0); }
        public virtual Task OnDisconnected(bool stopCalled) { return Task.FromResult(0); }
    }

    /// <summary>The connection a hub call comes from, and the HTTP request that carries it.</summary>
    public class HubCallerContext
    {
        internal HubCallerContext(string connectionId, NameValueCollection queryString, HubRequest request)
        {
            ConnectionId = connectionId;
            QueryString = queryString;
            Request = request;
        }

        public string ConnectionId { get; private set; }
        /// <summary>The query string the client connected (or last reconnected) with.</summary>
        public NameValueCollection QueryString { get; private set; }
        /// <summary>The current HTTP request; null outside a request.</summary>
        public HubRequest Request { get; private set; }
    }

    public class HubRequest
    {
        internal HubRequest(HttpContextBase httpContext) { HttpContext = httpContext; }
        internal HttpContextBase HttpContext { get; private set; }
    }

    public static class RequestExtensions
    {
        public static HttpContextBase GetHttpContext(this HubRequest request) { return request.HttpContext; }
    }

    /// <summary>The clients of one hub. Each property or call gives a proxy: calling any method on it
    /// queues that call, its arguments as JSON, for the proxy's connections.</summary>
    public class HubClients
    {
        private readonly Type hubType;
        private readonly string callerId;

        internal HubClients(Type hubType, string callerId)
        {
            this.hubType = hubType;
            this.callerId = callerId;
        }

        public dynamic All { get { return new ClientProxy(() => HubConnections.OfHub(hubType)); } }

        public dynamic Caller
        {
            get
            {
                if (callerId == null) throw new InvalidOperationException("Caller is only known inside a hub call.");
                return Client(callerId);
            }
        }

        public dynamic Client(string connectionId)
        {
            return new ClientProxy(() => HubConnections.OfHub(hubType).Where(c => c.Id == connectionId));
        }
    }

    internal class ClientProxy : DynamicObject
    {
        private readonly Func<IEnumerable<HubConnection>> targets;

        public ClientProxy(Func<IEnumerable<HubConnection>> targets) { this.targets = targets; }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            var call = new JObject { ["method"] = binder.Name, ["args"] = JArray.FromObject(args) };
            foreach (var c in targets()) c.Enqueue(call);
            result = Task.FromResult(0);
            return true;
        }
    }

    public interface IHubContext
    {
        HubClients Clients { get; }
    }

    public static class GlobalHost
    {
        public static readonly ConnectionManager ConnectionManager = new ConnectionManager();
    }

    public class ConnectionManager
    {
        private class HubContext : IHubContext
        {
            public HubClients Clients { get; set; }
        }

        /// <summary>Reaches the clients of hub T from outside a hub call (no Caller).</summary>
        public IHubContext GetHubContext<T>() where T : Hub
        {
            return new HubContext { Clients = new HubClients(typeof(T), null) };
        }
    }

    /// <summary>One client connection to a hub: its query string and the calls queued for it.</summary>
    internal class HubConnection
    {
        public string Id;
        public Type HubType;
        public NameValueCollection QueryString;
        public DateTime LastSeen = DateTime.UtcNow;
        public int Polling;
        private bool closed;
        private readonly List<JObject> pending = new List<JObject>();

        public void Enqueue(JObject call)
        {
            lock (this) { pending.Add(call); Monitor.PulseAll(this); }
        }

        /// <summary>Waits up to <paramref name="wait"/> for queued calls, then takes them all (maybe none).</summary>
        public JArray Take(TimeSpan wait)
        {
            var until = DateTime.UtcNow + wait;
            lock (this)
            {
                Polling++;
                try
                {
                    while (pending.Count == 0 && !closed)
                    {
                        var left = until - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero) break;
                        Monitor.Wait(this, left);
                    }
                    var calls = new JArray(pending);
                    pending.Clear();
                    return calls;
                }
                finally { Polling--; LastSeen = DateTime.UtcNow; }
            }
        }

        public void Close()
        {
            lock (this) { closed = true; Monitor.PulseAll(this); }
        }
    }

    internal static class HubConnections
    {
        private static readonly Dictionary<string, HubConnection> all = new Dictionary<string, HubConnection>();

        public static void Add(HubConnection c) { lock (all) all[c.Id] = c; }

        public static HubConnection Get(string id)
        {
            HubConnection c = null;
            lock (all) if (id != null && all.TryGetValue(id, out c)) c.LastSeen = DateTime.UtcNow;
            return c;
        }

        public static HubConnection Remove(string id)
        {
            HubConnection c = null;
            lock (all) if (id != null && all.TryGetValue(id, out c)) all.Remove(id);
            if (c != null) c.Close();
            return c;
        }

        public static List<HubConnection> OfHub(Type hubType)
        {
            lock (all) return all.Values.Where(c => c.HubType == hubType).ToList();
        }

        /// <summary>Removes and returns the connections not polling and not heard from for maxAge.</summary>
        public static List<HubConnection> RemoveStale(TimeSpan maxAge)
        {
            List<HubConnection> stale;
            lock (all)
            {
                var limit = DateTime.UtcNow - maxAge;
                stale = all.Values.Where(c => c.Polling == 0 && c.LastSeen < limit).ToList();
                foreach (var c in stale) all.Remove(c.Id);
            }
            foreach (var c in stale) c.Close();
            return stale;
        }
    }
}
