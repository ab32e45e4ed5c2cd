using log4net;
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.SelfHost;

namespace LocalService.Service.WebApi
{
    public class WebApiBootstrap
    {
        private HttpSelfHostServer httpServer = null;

        public WebApiBootstrap(string port)
        {
            string url = string.Format(@"https://localhost:{0}", port);
            HttpSelfHostConfiguration config = new HttpSelfHostConfiguration(url);
            httpServer = new HttpSelfHostServer(config);
        }

        public void ConfigRoutes(Action<HttpRouteCollection> routeConfig)
        {
            // Routes supplied by the caller are added before the built-in ones, so they match
            // first.
            if (routeConfig != null) routeConfig(httpServer.Configuration.Routes);

            // Support cross-origin request
            httpServer.Configuration.MessageHandlers.Add(new CrosHandler());

            // Routes match in registration order, so mapping Util/Version before DefaultApi sends
            // that path to GetVersion and not to the generic template.
            httpServer.Configuration.Routes.MapHttpRoute("GetVersion", "Util/Version", new { controller = "Util", action = "GetVersion" });

            httpServer.Configuration.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "{controller}/{action}/{id}/{namespaces}",
                defaults: new { id = RouteParameter.Optional, namespaces = "" }
            );
        }

        public void Start()
        {
            ConfigRoutes(null);
            httpServer.OpenAsync();
        }

        public void Stop()
        {
            httpServer.CloseAsync();
        }


    }

}
