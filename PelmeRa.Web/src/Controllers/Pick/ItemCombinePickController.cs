/*
 * Builds the SQL WHERE fragment for picking item-combine records, adding an optional combine/split
 * flag match and a keyword search over parent item id, barcode and name; data retrieval blanks the
 * field name and value before handing off to the base picker.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick
{
    public class ItemCombinePickController : PickController<ItemCombine>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            dynamic query = queryParam;
            dynamic filter = param;
            // Starting with 1=1 lets each optional condition be appended with a leading "and".
            string sqlFilter = " 1=1 ";
            if (BaseUtil.VarToStr(filter.CombineSplitFlag) != "")
            {
                string combineSplitFlag = Convert.ToString(filter.CombineSplitFlag);
                // Doubling single quotes keeps the flag inside the quoted SQL literal.
                sqlFilter = sqlFilter + " and a.CombineSplitFlag='" + combineSplitFlag.Replace("'", "''") + "' ";
            }
            string fieldValue = query.FieldValue;
            if (!string.IsNullOrEmpty(fieldValue.Trim()))
            {
                string keyword = fieldValue.Trim().Replace("'", "''");
                // A keyword such as ab becomes like '%ab%' on all three columns, so partial
                // matches anywhere count.
                sqlFilter = sqlFilter + " and (a.ParentItemId like '%" + keyword + "%' or  b.Barcode like '%" + keyword + "%' or b.Name like  '%" + keyword + "%' )";
            }
            return sqlFilter;
        }

        protected override object OnGetData(EntityParams pm)
        {
            pm.FieldName = "";
            pm.FieldValue = "";
            return base.OnGetData(pm);
        }
    }
}
