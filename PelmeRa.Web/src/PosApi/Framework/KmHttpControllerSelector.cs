/*
 * Resolves Web API controllers by namespace plus name, so controllers that share a name can
 * coexist. On first use it builds a case-insensitive map keyed by the full namespace and the name
 * without its suffix. Each request then computes a key from the route, picking the POS namespace
 * for posapi templates and otherwise the base namespace plus the optional namespaces value.
 * GetControllerMapping exposes that same map.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>
    /// 按命名空间选控制器（同名控制器分在不同命名空间，如Home.Online与POS接口的Online）：
    /// posapi/...取PelmeRa.Web.PosApi.Controllers，api/{namespaces}/...取
    /// PelmeRa.Web.Controllers.{namespaces}，namespaces为空时取PelmeRa.Web.Controllers。
    /// </summary>
    public class KmHttpControllerSelector : DefaultHttpControllerSelector
    {
        private const string ControllersNamespace = "PelmeRa.Web.Controllers";
        private const string PosApiNamespace = "PelmeRa.Web.PosApi.Controllers";

        private readonly HttpConfiguration configuration;
        /// <summary>
        /// Lazy builds the map once, on first use, and by default only one thread runs
        /// LoadControllers.
        /// </summary>
        private readonly Lazy<Dictionary<string, HttpControllerDescriptor>> controllers;

        public KmHttpControllerSelector(HttpConfiguration configuration)
            : base(configuration)
        {
            this.configuration = configuration;
            controllers = new Lazy<Dictionary<string, HttpControllerDescriptor>>(LoadControllers);
        }

        // Key: namespace + "." + name without the Controller suffix, case-insensitive.
        private Dictionary<string, HttpControllerDescriptor> LoadControllers()
        {
            var result = new Dictionary<string, HttpControllerDescriptor>(StringComparer.OrdinalIgnoreCase);
            IAssembliesResolver assemblies = configuration.Services.GetAssembliesResolver();
            foreach (Type type in configuration.Services.GetHttpControllerTypeResolver().GetControllerTypes(assemblies))
            {
                // For example, OnlineController in PelmeRa.Web.PosApi.Controllers gets the key
                // PelmeRa.Web.PosApi.Controllers.Online.
                string name = type.Name.Substring(0, type.Name.Length - ControllerSuffix.Length);
                // A second type with the same namespace and name overwrites the first entry.
                result[type.Namespace + "." + name] = new HttpControllerDescriptor(configuration, name, type);
            }
            return result;
        }

        public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            IHttpRouteData routeData = request.GetRouteData();
            string controllerName = GetControllerName(request);
            // Without route data or a controller value there is nothing to look up, so the request
            // gets a 404.
            if (routeData == null || string.IsNullOrEmpty(controllerName))
            {
                throw new HttpResponseException(request.CreateErrorResponse(HttpStatusCode.NotFound, "No controller"));
            }

            object namespaces;
            routeData.Values.TryGetValue("namespaces", out namespaces);
            // For example, the route api/Vip/... with namespaces "Vip" gives
            // PelmeRa.Web.Controllers.Vip, while posapi templates ignore namespaces.
            string space = routeData.Route.RouteTemplate.StartsWith("posapi/", StringComparison.OrdinalIgnoreCase)
                ? PosApiNamespace
                : string.IsNullOrEmpty(namespaces as string) ? ControllersNamespace : ControllersNamespace + "." + namespaces;

            HttpControllerDescriptor descriptor;
            // The lookup ignores case, so "online" finds Online.
            if (controllers.Value.TryGetValue(space + "." + controllerName, out descriptor))
            {
                return descriptor;
            }
            // The 404 message names the full key that was tried, which shows where the lookup
            // went.
            throw new HttpResponseException(request.CreateErrorResponse(HttpStatusCode.NotFound,
                "No controller " + space + "." + controllerName));
        }

        public override IDictionary<string, HttpControllerDescriptor> GetControllerMapping()
        {
            // Keys here are namespace-qualified, unlike the base selector's plain controller
            // names.
            return controllers.Value;
        }
    }
}
