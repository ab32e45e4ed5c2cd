/*
 * Builds the WHERE text for picking stock pretaking rows under alias a, adding query-field
 * conditions and then a branch limit.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    using Quanerel.Core;
    using PelmeRa.Model;
    using PelmeRa.Web.Controllers.Page;
    using Newtonsoft.Json.Linq;
    using System;

    public class PretakingPickController : PickController<StockPretaking>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string where = " 1=1 ";
            if (queryParam != null)
            {
                JObject query = (JObject)queryParam;
                foreach (var item in query)
                {
                    var value = BaseUtil.VarToStr(item.Value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        string key = item.Key;
                        // Only these three keys become conditions; other keys and empty values are
                        // skipped, and the leading 1=1 keeps the text valid when none apply.
                        if (key != null && (((key == "Id") || (key == "BranchId")) || (key == "ItemShelfId")))
                        {
                            SqlUtil.AndQDoubleLike(ref where, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                        }
                    }
                }
            }
            string branchId = BaseUtil.VarToStr(param.BranchId);
            // No BranchId means the current user's operator branches; otherwise one branch, with
            // quotes doubled, so O'B becomes O''B.
            if (string.IsNullOrEmpty(branchId))
            {
                where = where + " and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
                return where;
            }
            where = where + string.Format(" and a.BranchId='{0}' ", branchId.Replace("'", "''"));
            return where;
        }
    }
}
