/*
 * Registers MVC's HandleErrorAttribute as a global filter for all controllers.
 */
using System.Web.Mvc;

namespace PelmeRa.Web
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
