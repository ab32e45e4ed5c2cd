/*
 * Builds the SQL filter text used when listing ItemBrand rows for picking. The search value in
 * queryParam.FieldValue is quote-escaped and then either pins one exact Id or becomes a partial
 * match on Id and name.
 */
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 适用品牌单选
    /// </summary>
    public class ItemBrandPickController : PickController<ItemBrand>
    {
        /// <summary>
        /// 功能说明：Filter方法
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starting from " 1=1 " lets each added condition begin with "and", and with no search
            // value every row passes.
            string result = " 1=1 ";
            string Id = "";
            if (queryParam != null)
            {
                Id = queryParam.FieldValue;
                // Doubling single quotes keeps the value inside the SQL string literals built
                // below.
                Id = Id.Replace("'", "''");
            }
            if (!string.IsNullOrEmpty(Id))
            {
                // When the text is an existing brand Id, only that row matches; otherwise the
                // search falls back to a partial match on Id or Name.
                if (ItemBrandBiz.Proxy.Find(Id) != null)
                {
                    result += " and a.Id = '" + Id + "'";
                }
                else
                {
                    result += "and (a.Id like '%" + Id + "%' ";
                    SqlUtil.OrQDoubleLike(ref result, "a.Name", Id);
                    result += ")";
                }
            }
            return result;
        }
    }
}
