// Replacement for ASP.NET SignalR 1.x's HubConfiguration and the MapHubs route extension (from
// Microsoft.AspNet.SignalR.SystemWeb, namespace System.Web.Routing): maps "signalr/{*operation}"
// to HubDispatcher. The route takes no part in building URLs, so MVC links never point at it.
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.SignalR;

namespace Microsoft.AspNet.SignalR
{
    public class HubConfiguration
    {
        /// <summary>When false, a request whose Origin header names another host is refused (403).</summary>
        public bool EnableCrossDomain { get; set; }
    }
}

namespace System.Web.Routing
{
    public static class SignalRRouteExtensions
    {
        public static RouteBase MapHubs(this RouteCollection routes, HubConfiguration configuration)
        {
            var route = new HubRoute(new HubDispatcher(configuration));
            routes.Add("signalr.hubs", route);
            return route;
        }

        private sealed class HubRoute : Route
        {
            public HubRoute(HubDispatcher dispatcher)
                : base("signalr/{*operation}", new HubRouteHandler(dispatcher))
            {
            }

            public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
            {
                return null;
            }
        }

        private sealed class HubRouteHandler : IRouteHandler
        {
            private readonly HubDispatcher dispatcher;

            public HubRouteHandler(HubDispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public IHttpHandler GetHttpHandler(RequestContext requestContext)
            {
                return dispatcher;
            }
        }
    }
}
