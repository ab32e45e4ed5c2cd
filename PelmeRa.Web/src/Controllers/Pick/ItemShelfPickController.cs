/*
 * Builds the WHERE fragment for the item shelf picker. It adds partial matches on the Id and Name
 * entries of queryParam, then limits branches either to the given BranchId or to those that
 * Sys_Fn_Select_OperatorBranch returns for the session user.
 */
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 选择控件----获取 商品货架 
    /// <remarks> 通用查询</remarks>
    /// </summary>
    public class ItemShelfPickController : PickController<ItemShelf>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            //权限
            string f = " 1=1 ";
            if (queryParam != null)
            {
                var jObj = (Newtonsoft.Json.Linq.JObject)queryParam;
                foreach (var item in jObj)
                {
                    // Only the Id and Name keys with nonempty values are used, and other JSON keys
                    // are skipped.
                    if (!string.IsNullOrEmpty(ZalvoRa.Core.BaseUtil.VarToStr(item.Value)) && (item.Key == "Id" || item.Key == "Name"))
                    {
                        ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref f, "a." + item.Key, ZalvoRa.Core.BaseUtil.VarToStr(item.Value));
                    }
                }
            }

            string qx = " a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
            string BranchId = param.BranchId;
            // A nonempty BranchId replaces the operator branch subquery instead of adding to it.
            if (!string.IsNullOrEmpty(BranchId))
            {
                qx = string.Format(" a.BranchId='{0}' ", BranchId.Replace("'", "''"));
            }

            f = f + " and" + qx;
            return f;
        }
    }
}
