/*
 * Builds the SQL condition that narrows the supplier-region pick list, starting from the
 * always-true " 1=1 " so each added clause can begin with AND; only a PageType entry in the JSON
 * param changes it.
 */
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    public class SupplierRegionPickController : PickController<SupplierRegion>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            var sqlFilter = " 1=1 ";
            if (param != null)
            {
                foreach (var item in (JObject)param)
                {
                    string key = item.Key;
                    string value = item.Value.ToString();
                    if (key == "PageType")
                    {
                        if (value == "SupplierRegion")
                        {
                            // Keeps regions whose Id length divided by the configured per-level
                            // length is below the configured level count; with length 2 and 3
                            // levels, Id 0101 gives 2 and stays, 010101 gives 3 and drops.
                            sqlFilter += @" AND LEN(a.Id)/
                                (SELECT Value FROM dbo.SysSetting {where} id='Purchase_SupplierRegion_LevelLength')
                                <
                                (SELECT Value FROM dbo.SysSetting {where} id='Purchase_SupplierRegion_Levels')";
                        }
                        else if (value == "FinalSupplierRegion")
                        {
                            // Keeps only regions that no row names as its parent.
                            sqlFilter += @" and a.Id not in (select ParentId from SupplierRegion) ";
                        }
                    }
                }
            }
            return sqlFilter;
        }
    }
}
