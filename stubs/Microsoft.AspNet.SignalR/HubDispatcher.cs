// Replacement for ASP.NET SignalR 1.x's hub dispatcher (not served): the handler behind
// /signalr/{operation}, speaking SignalR 1.x's long-polling transport:
//   negotiate                  -> {"Url","ConnectionToken","ConnectionId","ProtocolVersion":"1.2",...}
//   connect / reconnect        -> each hub named in connectionData=[{"name":"messagehub"}] gets
//                                 OnConnected / OnReconnected; answers at once, as poll would
//   poll                       -> {"C":cursor,"M":[{"H":hub,"M":method,"A":[args]},...]}, waiting
//                                 up to 20 s for a message
//   send (data={"H","M","A","I"}) -> the hub method run by reflection: {"I":id,"R":result} or {"I":id,"E":error}
//   abort                      -> OnDisconnected
// Every request but negotiate carries transport=longPolling and the connectionToken handed out by
// negotiate (the connection id signed with a key of this process). A connection that has not
// polled for 30 s is taken as gone and gets OnDisconnected, as SignalR's disconnect timeout does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    internal sealed class HubDispatcher : IHttpHandler
    {
        internal static readonly ConnectionStore Connections = new ConnectionStore();
        private static readonly ConcurrentDictionary<string, Type> HubTypes = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static readonly byte[] TokenKey = Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray();
        /// <summary>
        /// This stub holds a poll for at most 20 s, while SignalR's own long polling holds a
        /// request for its connection timeout, which is 110 s by default.
        /// </summary>
        private static readonly TimeSpan PollWait = TimeSpan.FromSeconds(20);

        private readonly HubConfiguration configuration;

        public HubDispatcher(HubConfiguration configuration)
        {
            this.configuration = configuration ?? new HubConfiguration();
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            string origin = request.Headers["Origin"];
            if (!configuration.EnableCrossDomain && !string.IsNullOrEmpty(origin)
                && !string.Equals(new Uri(origin).Authority, request.Url.Authority, StringComparison.OrdinalIgnoreCase))
            {
                response.StatusCode = 403;
                return;
            }

            string path = request.Path.TrimEnd('/');
            string operation = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();
            JToken reply;
            if (operation == "negotiate")
            {
                string id = Guid.NewGuid().ToString();
                reply = new JObject
                {
                    ["Url"] = (request.ApplicationPath ?? "").TrimEnd('/') + "/signalr",
                    ["ConnectionToken"] = id + ":" + Sign(id),
                    ["ConnectionId"] = id,
                    ["KeepAliveTimeout"] = null,
                    ["DisconnectTimeout"] = ConnectionStore.DisconnectTimeout.TotalSeconds,
                    ["TryWebSockets"] = false,
                    ["WebSocketServerUrl"] = null,
                    ["ProtocolVersion"] = "1.2"
                };
            }
            else
            {
                string token = request["connectionToken"] ?? "";
                string connectionId = token.Split(':')[0];
                if (request["transport"] != "longPolling" || token != connectionId + ":" + Sign(connectionId))
                {
                    response.StatusCode = 400;
                    response.Write("Unknown transport or connection token.");
                    return;
                }
                switch (operation)
                {
                    case "connect":
                    case "reconnect":
                        string[] hubs = JArray.Parse(request["connectionData"] ?? "[]").Select(h => ResolveHub((string)h["name"]).Name).ToArray();
                        bool known = Connections.Open(connectionId, hubs);
                        RaiseEvent(connectionId, hubs, operation == "reconnect" && known ? (h => h.OnReconnected()) : h => h.OnConnected());
                        reply = Connections.Poll(connectionId, TimeSpan.Zero);
                        break;
                    case "poll":
                        // The messageId that a poll carries is never read, and messages are
                        // removed once they are handed out, so a lost poll reply loses them;
                        // SignalR instead resends messages from the client's cursor.
                        reply = Connections.Poll(connectionId, PollWait);
                        break;
                    case "send":
                        reply = Invoke(connectionId, request["data"]);
                        break;
                    case "abort":
                        string[] closed = Connections.Close(connectionId);
                        if (closed != null)
                        {
                            RaiseEvent(connectionId, closed, h => h.OnDisconnected());
                        }
                        reply = new JObject();
                        break;
                    default:
                        response.StatusCode = 404;
                        return;
                }
            }
            response.ContentType = "application/json";
            response.AddHeader("Cache-Control", "no-cache");
            response.Write(reply.ToString(Formatting.None));
        }

        /// <summary>Runs one hub call {"H":hub,"M":method,"A":[args],"I":id} for the connection.</summary>
        private static JObject Invoke(string connectionId, string data)
        {
            JObject call = JObject.Parse(data);
            var result = new JObject { ["I"] = call["I"] == null ? null : (string)call["I"] };
            try
            {
                if (!Connections.IsOpen(connectionId))
                {
                    throw new InvalidOperationException("The connection is not connected.");
                }
                Type hubType = ResolveHub((string)call["H"]);
                JArray args = call["A"] as JArray ?? new JArray();
                string name = (string)call["M"];
                MethodInfo method = hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => !m.IsSpecialName && m.DeclaringType != typeof(Hub) && m.DeclaringType != typeof(object)
                        && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
                if (method == null)
                {
                    throw new InvalidOperationException("'" + name + "' method could not be resolved.");
                }
                // A parameter of type object (dynamic in the hub) gets the JSON itself.
                object[] values = method.GetParameters()
                    .Select((p, i) => p.ParameterType == typeof(object) ? args[i] : args[i].ToObject(p.ParameterType)).ToArray();
                object value = method.Invoke(CreateHub(hubType, connectionId), values);
                var task = value as Task;
                if (task != null)
                {
                    task.Wait();
                    value = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                }
                if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task))
                {
                    result["R"] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("SignalR hub call failed: " + ex);
                // The exception's own message always goes to the client, while SignalR sends a
                // generic error message unless detailed errors are enabled.
                result["E"] = ex.GetBaseException().Message;
            }
            return result;
        }

        internal static void RaiseEvent(string connectionId, IEnumerable<string> hubs, Func<Hub, Task> handler)
        {
            foreach (string name in hubs)
            {
                try
                {
                    handler(CreateHub(ResolveHub(name), connectionId)).Wait();
                }
                catch (Exception ex)
                {
                    Trace.TraceError("SignalR hub event failed: " + ex);
                }
            }
        }

        private static Hub CreateHub(Type hubType, string connectionId)
        {
            var hub = (Hub)Activator.CreateInstance(hubType);
            hub.Context = new HubCallerContext(connectionId);
            hub.Clients = new HubConnectionContext(hubType.Name);
            return hub;
        }

        /// <summary>The Hub class of that name (case ignored) in the loaded assemblies.</summary>
        private static Type ResolveHub(string name)
        {
            Type type;
            if (name != null && !HubTypes.TryGetValue(name, out type))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type t in types.Where(t => t.IsSubclassOf(typeof(Hub)) && !t.IsAbstract))
                    {
                        // Hubs are keyed by class name only; a HubName attribute, which SignalR
                        // uses as the client-side hub name, is not looked at here.
                        HubTypes.TryAdd(t.Name, t);
                    }
                }
            }
            if (name == null || !HubTypes.TryGetValue(name, out type))
            {
                throw new InvalidOperationException("'" + name + "' Hub could not be resolved.");
            }
            return type;
        }

        private static string Sign(string connectionId)
        {
            using (var hmac = new HMACSHA256(TokenKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(connectionId)));
            }
        }
    }

    /// <summary>Open connections, each with its queue of messages not yet polled.</summary>
    internal sealed class ConnectionStore
    {
        internal static readonly TimeSpan DisconnectTimeout = TimeSpan.FromSeconds(30);

        private readonly Dictionary<string, Connection> connections = new Dictionary<string, Connection>();
        private readonly Timer sweeper;

        public ConnectionStore()
        {
            sweeper = new Timer(_ => Sweep(), null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));
        }

        /// <summary>Opens the connection; false when it was not open before.</summary>
        public bool Open(string id, string[] hubs)
        {
            lock (connections)
            {
                Connection c;
                bool known = connections.TryGetValue(id, out c);
                if (!known)
                {
                    connections[id] = c = new Connection();
                }
                c.Hubs = hubs;
                c.LastSeen = DateTime.UtcNow;
                return known;
            }
        }

        public bool IsOpen(string id)
        {
            lock (connections)
            {
                return connections.ContainsKey(id);
            }
        }

        /// <summary>Closes the connection and gives the hubs it had, or null when it was not open.</summary>
        public string[] Close(string id)
        {
            Connection c;
            lock (connections)
            {
                if (!connections.TryGetValue(id, out c))
                {
                    return null;
                }
                connections.Remove(id);
            }
            lock (c)
            {
                c.Closed = true;
                Monitor.PulseAll(c);
            }
            return c.Hubs;
        }

        /// <summary>Queues a client message; a connection that is not open gets nothing.</summary>
        public void Send(string id, string hub, string method, object[] args)
        {
            Connection c;
            lock (connections)
            {
                if (id == null || !connections.TryGetValue(id, out c))
                {
                    return;
                }
            }
            var message = new JObject
            {
                ["H"] = hub,
                ["M"] = method,
                ["A"] = new JArray(args.Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a)))
            };
            lock (c)
            {
                c.Messages.Add(message);
                Monitor.PulseAll(c);
            }
        }

        /// <summary>Takes the queued messages, waiting up to wait for the first one.</summary>
        public JObject Poll(string id, TimeSpan wait)
        {
            Connection c;
            lock (connections)
            {
                if (!connections.TryGetValue(id, out c))
                {
                    return new JObject { ["D"] = 1 };
                }
            }
            lock (c)
            {
                c.Polls++;
                DateTime end = DateTime.UtcNow + wait;
                while (c.Messages.Count == 0 && !c.Closed && DateTime.UtcNow < end)
                {
                    // A waiting poll holds its ASP.NET request thread for the whole wait, whereas
                    // SignalR waits asynchronously.
                    Monitor.Wait(c, end - DateTime.UtcNow);
                }
                c.Polls--;
                c.LastSeen = DateTime.UtcNow;
                var messages = new JArray(c.Messages);
                c.Cursor += c.Messages.Count;
                c.Messages.Clear();
                return new JObject { ["C"] = c.Cursor.ToString(), ["M"] = messages };
            }
        }

        private void Sweep()
        {
            var gone = new List<KeyValuePair<string, string[]>>();
            lock (connections)
            {
                foreach (var pair in connections.ToList())
                {
                    lock (pair.Value)
                    {
                        if (pair.Value.Polls == 0 && DateTime.UtcNow - pair.Value.LastSeen > DisconnectTimeout)
                        {
                            connections.Remove(pair.Key);
                            gone.Add(new KeyValuePair<string, string[]>(pair.Key, pair.Value.Hubs));
                        }
                    }
                }
            }
            foreach (var pair in gone)
            {
                HubDispatcher.RaiseEvent(pair.Key, pair.Value, h => h.OnDisconnected());
            }
        }

        private sealed class Connection
        {
            public readonly List<JObject> Messages = new List<JObject>();
            public string[] Hubs;
            public DateTime LastSeen;
            public int Polls;
            public long Cursor;
            public bool Closed;
        }
    }
}
