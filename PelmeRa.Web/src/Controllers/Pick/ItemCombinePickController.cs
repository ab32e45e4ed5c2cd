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
            string str = " 1=1 ";
            if (BaseUtil.VarToStr(filter.CombineSplitFlag) != "")
            {
                string flag = Convert.ToString(filter.CombineSplitFlag);
                str = str + " and a.CombineSplitFlag='" + flag.Replace("'", "''") + "' ";
            }
            string str2 = query.FieldValue;
            if (!string.IsNullOrEmpty(str2.Trim()))
            {
                string keyword = str2.Trim().Replace("'", "''");
                str = str + " and (a.ParentItemId like '%" + keyword + "%' or  b.Barcode like '%" + keyword + "%' or b.Name like  '%" + keyword + "%' )";
            }
            return str;
        }

        protected override object OnGetData(EntityParams pm)
        {
            pm.FieldName = "";
            pm.FieldValue = "";
            return base.OnGetData(pm);
        }
    }
}
