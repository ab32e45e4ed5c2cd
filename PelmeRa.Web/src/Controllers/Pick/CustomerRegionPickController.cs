/*
 * Builds the SQL filter for the customer region picker, narrowing the list to regions that can
 * still take children when parents are asked for.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class CustomerRegionPickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.CustomerRegion>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            string whereClause = " 1=1 ";
            if (param != null)
            {
                foreach (var pair in (Newtonsoft.Json.Linq.JObject)param)
                {
                    if (pair.Key == "type" && pair.Value.ToString() == "Parent")
                    {
                        // Id length divided by the per-level length gives a region's depth; with
                        // length 2 and 3 levels, Id 0101 (depth 2) passes and 010101 (depth 3)
                        // does not.
                        whereClause += " AND LEN(a.Id)/\r\n                    (SELECT Value FROM dbo.SysSetting {where} id='Sales_CustomerRegion_LevelLength')\r\n                    <\r\n                    (SELECT Value FROM dbo.SysSetting {where} id='Sales_CustomerRegion_Levels')";
                        break;
                    }
                }
            }
            return whereClause;
        }
    }
}
