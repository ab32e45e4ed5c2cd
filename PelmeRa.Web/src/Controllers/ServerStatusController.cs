/*
 * Web API endpoints: one reports the integer from the business layer's availability check, the
 * other whether this deployment runs as the official site, read from configuration.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model.BaseInfo;
using System;
using System.Configuration;
using System.Web.Http;

namespace PelmeRa.Web.Controllers
{
    public class ServerStatusController : ApiController
    {

        [HttpGet]
        public int Index()
        {
            try
            {
                return EntityBiz<ItemCommendBiz, ItemCommend>.Proxy.SqlServierIsCanUse();
            }
            catch (Exception)
            {
                // Any exception during the check is reported as 0 instead of failing the request.
                return 0;
            }
        }

        /// <summary>
        /// 判断当前版本是否为官方站点
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool IsQuanerelWebsite()
        {
            // bool.Parse throws when the setting is missing or is not "true" or "false".
            return bool.Parse(ConfigurationManager.AppSettings["running_on_quanerel"]);
        }
    }
}
