/*
 * Web API controller for maintaining combo items, built on a generic sheet page controller that
 * supplies the paging and loading flow. It turns the ItemId and ItemName query fields into a SQL
 * filter, and when an entity is loaded it attaches each detail line's replacement entries. A GET
 * check reports whether an item is already set up as a combo.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 套餐商品维护
    /// </summary>
    public class ComboItemController : PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.ComboItem>
    {
        protected override string GetFuncId()
        {
            return "0148";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            string itemId = obj.ItemId;
            string itemName = obj.ItemName;
            // The " 1=1 " seed gives the optional conditions a base to join onto when either field
            // is empty.
            var sqlFilter = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.ItemId", BaseUtil.VarToStr(itemId));
            SqlUtil.AndQDoubleLike(ref sqlFilter, "b.Name", itemName);
            return sqlFilter;
        }

        protected override void OnLoadEntity(PelmeRa.Model.ComboItem entity)
        {
            // One query fetches every replacement row for this combo; doubling single quotes keeps
            // the id inside the SQL string literal.
            var replaces = EntityBiz<ComboItemEntryReplaceBiz, PelmeRa.Model.ComboItemEntryReplace>.Proxy.ListByParams(new EntityParams() { SqlFilter = "a.ComboItemId ='" + (BaseUtil.VarToStr(entity.ItemId) ?? "").Replace("'", "''") + "'" });
            foreach (var detail in entity.Details)
            {
                // Rows are matched to details by ItemId, so a detail with no replacements gets an
                // empty list.
                detail.ReplaceDetails = replaces.FindAll(x => x.ItemId == detail.ItemId);
            }
        }

        protected override void OnSaveEntity(PelmeRa.Model.ComboItem entity)
        {

        }

        /// <summary>
        /// 检查是否有套餐里面商品已经存在
        /// </summary>
        [HttpGet]
        public object CheckItemId(string ItemId)
        {
            // Status 1 means the item may be set up; it switches to 0 with a message only when a
            // combo already exists.
            var result = new ObjResult() { Status = 1, Msg = "" };
            var isExist = EntityBiz<ComboItemBiz, ComboItem>.Proxy.IsExistsCombo(ItemId);
            if (isExist)
            {
                result.Status = 0;
                result.Msg = "此套餐商品已经设置过套餐，不能重复设置.";
            }
            return new Wrapper<ObjResult>(result);
        }
    }
}
