/*
 * Builds the filter and the data for a supplier pick list. OnSqlFilter turns the query fields into
 * a LIKE-style SQL condition, but for sheet types that GetSheetTypeGroup places in group 1 it
 * returns encoded SelectSupplierParams instead, carrying the operator, the branch and the search
 * text. OnGetData reads the same SheetType from the request param. For group 1 it decodes the
 * filter string back into those parameters and lists suppliers through a stored procedure;
 * otherwise it defers to the base listing. Both methods must see the same SheetType, or an encoded
 * string would be treated as SQL, or SQL as encoded params.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using System.Web.Mvc;

using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class SupplierPickController : PickController<Supplier>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // " 1=1 " matches every row, so each later clause can simply be appended with AND, and
            // an empty query still yields a valid condition.
            string sqlFilter = " 1=1 ";
            string sheetType = "";

            if (param != null)
            {
                foreach (var item in (Newtonsoft.Json.Linq.JObject)param)
                {
                    if (item.Key == "SheetType")
                    {
                        sheetType = item.Value.ToString();
                    }
                }
            }

            if (queryParam != null)
            {
                foreach (var item in (Newtonsoft.Json.Linq.JObject)queryParam)
                {
                    // The key is joined into the column name "a." + key, so only keys made of word
                    // characters are used; any other key is skipped without error.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(item.Key, @"^\w+$"))
                    {
                        continue;
                    }
                    SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                }
            }

            SelectSupplierParams ps = new SelectSupplierParams();
            ps.OperId = user.ID;
            ps.OperBranchId = user.OperBranchId;
            // The search text comes from the query's FieldValue; with no query object it is the
            // empty string.
            ps.Param = BaseUtil.VarToStr(queryParam != null ? queryParam.FieldValue : "");
            // In group 1 the SQL filter built above is discarded and the encoded params are
            // returned in its place. For example, SheetType "PO" returns an encoded string, while
            // an empty or unlisted type returns the " 1=1 ... " filter.
            if (this.GetSheetTypeGroup(sheetType) == 1)
            {
                ps.SheetType = sheetType;

                return StrUtil.EncodeParams(ps);
            }

            return sqlFilter;
        }

        protected override object OnGetData(EntityParams ps)
        {
            dynamic param = ps.Param;
            
            string sheetType = "";
            bool isNewItemApply = false;

            if (param != null && param.SheetType != null)
            {
                sheetType = param.SheetType;
                if (this.GetSheetTypeGroup(sheetType) == 1)
                {
                    // This decode depends on OnSqlFilter having encoded SelectSupplierParams for
                    // the same group-1 sheet type; SheetType is assigned again from param.
                    SelectSupplierParams p = StrUtil.DecodeParams(ps.SqlFilter,
                        typeof(SelectSupplierParams)) as SelectSupplierParams;
                    p.SheetType = sheetType;

                    var data = EntityBiz<SupplierBiz, Supplier>.Proxy.ListSupplierByProc(
                        ps.PagerInfo, p);

                    if (param.IsNewItemApply != null)
                    {
                        isNewItemApply = param.IsNewItemApply;
                    }

                    // The list is narrowed only for a new item apply that returned at least one
                    // supplier.
                    if (isNewItemApply && data.Count > 0)
                    {
                        // For users whose Property is "8" or "6", and when the
                        // "ShowSupplierBranchRelation" setting for their organ number is "1", only
                        // suppliers with a relation row for that organ number are kept.
                        if (user.Property == "8" || user.Property == "6")
                        {
                            //區域性直送商品，供應商關聯的區域性商品 
                            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("ShowSupplierBranchRelation", user.OrganNo).Value == "1") //開啟區域性供應商
                            {
                                var SupplierBranchRelationList = EntityBiz<SupplierBranchRelationBiz, SupplierBranchRelation>.Proxy.ListEntityByBranchId(user.OrganNo);
                                data = data.FindAll(s => SupplierBranchRelationList.Exists(r => r.SupplierId == s.Id));
                            }
                        }

                    }

                    return data;
                }
                // A SheetType outside group 1 was filtered as plain SQL, so the base listing must
                // handle it.
                return base.OnGetData(ps);
            }
            // Without a SheetType in param, the base listing is returned.
            return base.OnGetData(ps);
        }

        /// <summary>
        /// The comparison is exact and case-sensitive ("smp" is lowercase). Each listed code
        /// returns 1, and any other value, including null or empty, returns 0.
        /// </summary>
        public int GetSheetTypeGroup(string sheetType)
        {
            switch(sheetType)
            {
                case "PO":
                    return 1;
                case "PI":
                    return 1;
                case "PV":
                    return 1;
                case "Base":
                    return 1;
                case "XJ":
                    return 1;
                case "KJ":
                    return 1;
                case "PA":
                    return 1;
                case "SY":
                    return 1;
                case "PH":
                    return 1;
                case "GI":
                    return 1;
                case "PS":
                    return 1;
                case "NS":
                    return 1;
                case "ZC":
                    return 1;
                case "ZP":
                    return 1;
                case "SD":
                    return 1;
                case "PM":
                    return 1;
                case "PE":
                    return 1;
                case "PF":
                    return 1;
                case "SF":
                    return 1;
                case "SS":
                    return 1;
                case "SK":
                    return 1;
                case "smp":
                    return 1;
                case "RO":
                    return 1;
                case "PY":
                    return 1;
                default:
                    return 0;
            }
        }
    }
}
