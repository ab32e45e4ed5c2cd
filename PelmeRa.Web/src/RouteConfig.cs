using System.Web.Mvc;
using System.Web.Routing;

namespace PelmeRa.Web
{
    public class RouteConfig
    {
        /// <summary>
        /// MVC routes. The api routes (api/..., posapi/..., ServerStatus.aspx) are Web API's, mapped
        /// by WebApiConfig.Register ahead of these; the one MVC controller is HomeController, whose
        /// Index sends the site root to index.html.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "PelmeRa.Web.Controllers" }
            );
        }
    }
}
