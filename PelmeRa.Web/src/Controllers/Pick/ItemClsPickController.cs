/*
 * Builds the SQL filter text used when listing ItemCls rows for picking. Values from queryParam
 * narrow by Id prefix and free text, values from param add page-type and level rules, and a final
 * clause limits rows to the current user's granted classes. Conditions are appended one after
 * another to a " 1=1 " base, so each can start with "and".
 */
using PelmeRa.Bll;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 商品分类选择
    /// </summary>
    public class ItemClsPickController : PickController<ItemCls>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string result = " 1=1 ";
            string ItemClsId = "";
            string Id = "";
            string pageType = "";
            string Level = "";
            if (queryParam != null)
            {
                Id = queryParam.FieldValue;
                ItemClsId = queryParam.ItemClsId;
            }
            if (param != null)
            {
                pageType = param.pageType;
                Level = param.sLevel;
            }
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                // Ids are matched by prefix, so ItemClsId "01" keeps "01", "0102" and deeper Ids.
                result += " and a.Id like '" + ItemClsId.Replace("'", "''") + "%'";
            }
            if (!string.IsNullOrEmpty(Id))
            {
                Id = Id.Replace("'", "''");
                result += "and (a.Id like '%" + Id + "%' ";
                SqlUtil.OrQDoubleLike(ref result, "a.Name", Id);
                result += ")";
            }
            if (pageType == "ItemCls")
            {
                // Keeps rows whose Id length, divided by the configured level length, is below the
                // configured level count. With length 2 and 3 levels, a 4-character Id gives 2 and
                // passes, while a 6-character Id gives 3 and is dropped.
                result += @" AND LEN(a.Id)/
                    (SELECT Value FROM dbo.SysSetting {where} id='Base_ItemCls_LevelLength')
                    <
                    (SELECT Value FROM dbo.SysSetting {where} id='Base_ItemCls_Levels')";
            }
            // Only on the "item" page, and only when the system value Base_Item_BottomClsId is
            // "1", rows are limited to those with BottomClsFlag '1'.
            if (pageType != null && !string.IsNullOrEmpty(pageType) && pageType == "item" && MiscBiz.Proxy.GetSystemValue("Base_Item_BottomClsId", "") == "1")
            {
                result += " and a.BottomClsFlag='1' ";
            }
            if (pageType == "ShowParentCls")
            {
                // Keeps only rows with an empty ParentId.
                result += " and a.ParentId=''";
            }
            string sLevel = string.Empty;
            if (Level != null)
            {
                sLevel = BaseUtil.VarToStr(Level);
            }
            // A Level that is blank after trimming adds no condition.
            if (sLevel.Trim().Length > 0)
            {
                result += " and a.Level = '" + sLevel.Trim().Replace("'", "''") + "' ";
            }

            // Unless the user's GrantItemClsFlag is "1", a class passes only when its Id starts
            // with an ItemClsId granted to this user. A granted class therefore also covers every
            // class whose Id extends it.
            if (Sess.User.GrantItemClsFlag != "1")
            {
                result += string.Format(" and a.Id IN (SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE OperatorItemClsGrant.OperId={0} ) ", SqlUtil.GetSQLValue(Sess.User.ID));
            }
            return result;
        }
    }
}
