/*
 * Supplies the region pick list. OnSqlFilter turns an optional JSON object of parameters into a
 * SQL condition. OnGetData sends the query parameters to the region business proxy with a filter
 * that matches every row.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Pick
{
    public class VipRegionPickController : PickController<VipRegion>
    {
        /// <summary>
        /// 查询条件SQL
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object queryParam, object param)
        {
            // Starts from a condition that is always true, so each later clause can be appended
            // with AND.
            var sqlFilter = " 1=1 ";
            if (param != null)
            {
                // The param value must be a JObject, or the cast throws. Keys are scanned in
                // order, and the first "type" entry equal to Parent or Center adds its clause and
                // ends the loop, so at most one clause is added.
                foreach (var item in (JObject)param)
                {
                    if (item.Key == "type" && item.Value.ToString() == "Parent")
                    {
                        // Keeps regions whose Id length, divided by the configured level length,
                        // is below the configured number of levels.
                        sqlFilter += @" AND LEN(a.Id)/
                    (SELECT Value FROM dbo.SysSetting {where} id='Vip_VipRegion_LevelLength')
                    <
                    (SELECT Value FROM dbo.SysSetting {where} id='Vip_VipRegion_Levels')";
                        break;
                    }
                    else if (item.Key == "type" && item.Value.ToString() == "Center")
                    {
                        sqlFilter += " AND (a.Property=0 or a.Property=1) ";
                        break;
                    }
                }
            }
            return sqlFilter;
        }

        protected override object OnGetData(EntityParams ps)
        {
            // Replaces any filter already on ps with one that matches all rows before the proxy
            // call.
            ps.SqlFilter = " 1=1 ";
            return VipRegionBiz.Proxy.ListByParams(ps);
        }
    }
}
