// Replacement for ASP.NET SignalR 1.x's Hub (not served): the base class of 025's MessageHub with
// the members it uses. HubDispatcher makes a new hub for each call or connection event and sets
// Context (the calling connection) and Clients; Clients.Client(id).Method(args) queues the message
// {"H":hub,"M":method,"A":args} for that connection, which fetches it with its next poll.
using System.Dynamic;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        public HubCallerContext Context { get; set; }

        public HubConnectionContext Clients { get; set; }

        public virtual Task OnConnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnReconnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnDisconnected()
        {
            return Task.FromResult(0);
        }
    }

    public class HubCallerContext
    {
        internal HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; private set; }
    }

    public class HubConnectionContext
    {
        private readonly string hubName;

        internal HubConnectionContext(string hubName)
        {
            this.hubName = hubName;
        }

        /// <summary>The client behind one connection: any method called on it is sent to that client.</summary>
        public dynamic Client(string connectionId)
        {
            return new ClientProxy(hubName, connectionId);
        }

        private sealed class ClientProxy : DynamicObject
        {
            private readonly string hubName;
            private readonly string connectionId;

            public ClientProxy(string hubName, string connectionId)
            {
                this.hubName = hubName;
                this.connectionId = connectionId;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                HubDispatcher.Connections.Send(connectionId, hubName, binder.Name, args);
                result = Task.FromResult(0);
                return true;
            }
        }
    }
}
