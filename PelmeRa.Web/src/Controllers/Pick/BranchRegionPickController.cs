/*
 * Builds the SQL filter for picking branch regions from the "type" entry in the JSON parameter
 * object.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using Newtonsoft.Json.Linq;
using System.Web;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BranchRegionPickController : Controllers.Page.PickController<BranchRegion>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starting with 1=1 lets each condition be appended with AND; it is returned unchanged
            // when param is null or holds no recognised type.
            string ret = " 1=1 ";
            if (param != null)
                foreach (var item in (JObject)param)
                {
                    if (item.Key == "type" && item.Value.ToString() == "Parent")
                    {
                        // Keeps regions whose Id length divided by the level-length setting is
                        // below the levels setting; for example, Id length 6 with length 2 gives
                        // 3, which is excluded when levels is 3.
                        ret += @" AND LEN(a.Id)/
                    (SELECT Value FROM dbo.SysSetting {where} id='Base_BranchRegion_LevelLength')
                    <
                    (SELECT Value FROM dbo.SysSetting {where} id='Base_BranchRegion_Levels')";
                        // The first recognised type entry ends the scan, so only one condition is
                        // ever added.
                        break;
                    }
                    else if (item.Key == "type" && item.Value.ToString() == "Center")
                    {
                        ret += $@" AND (a.Property=0 or a.Property=1) ";
                        break;
                    }
                }
            return ret;
        }


    }
}
