/*
 * Sets up Web API routing, controller selection, model binding and JSON output at startup.
 * Register maps four routes, swaps in KmHttpControllerSelector and a string model binder provider,
 * adds two JSON converters, then calls ReturnJasonSerializerSettings. The converters and date
 * settings go to GlobalConfiguration, not to the config argument.
 */
using System;
using System.Net.Http.Formatting;
using System.Web.Http;
using PelmeRa.Web.PosApi.Framework;
using Newtonsoft.Json;

namespace PelmeRa.Web
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Maps the fixed path ServerStatus.aspx to the Index action of ServerStatus.
            config.Routes.MapHttpRoute(
                name: "ServerStatus",
                routeTemplate: "ServerStatus.aspx",
                defaults: new { controller = "ServerStatus", action = "Index" }
            );

            config.Routes.MapHttpRoute(
                name: "PosAPI",
                routeTemplate: "posapi/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Routes are tried in order, so api/a/b/c binds a as namespaces here, while api/b/c,
            // too short because action has no default, falls to DefaultApi.
            config.Routes.MapHttpRoute(
                name: "KMApi",
                routeTemplate: "api/{namespaces}/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}/{namespaces}",
                defaults: new { id = RouteParameter.Optional, namespaces = "" }
            );
            
            // All four routes resolve controllers through KmHttpControllerSelector.
            config.Services.Replace(typeof(System.Web.Http.Dispatcher.IHttpControllerSelector), new KmHttpControllerSelector(config));
            // Index 0 makes this provider consulted before the built-in ones.
            config.Services.Insert(typeof(System.Web.Http.ModelBinding.ModelBinderProvider), 0, new StringModelBinderProvider());
            //修改api中 时间样式
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new KmDataTimeConverters());
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new App_Start.KmStringConverters());
            ReturnJasonSerializerSettings();
        }
        /// <summary>
        /// 设置返回Json格式数据的时间处理方式
        /// </summary>
        public static void ReturnJasonSerializerSettings()
        {
            JsonMediaTypeFormatter jsonFormatter = GlobalConfiguration.Configuration.Formatters.JsonFormatter;
            // Dates are converted to local time and written in the /Date(milliseconds)/ form
            // instead of ISO 8601.
            jsonFormatter.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
            jsonFormatter.SerializerSettings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
        }
    }
}
