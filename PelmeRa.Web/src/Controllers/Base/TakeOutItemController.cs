/*
 * Backs the take-out item settings. One action returns the items whose EVTATIXFlag is "1",
 * together with the EvtatixItemStockFlag system setting. Saving first asks RemoveItemList for
 * items to reject; it then writes the setting, clears the flag on every item that currently has
 * it, and sets flag and limit quantity from the posted list, so the posted list replaces the old
 * one. The remaining overrides feed the base sheet page: one turns an id string into rows of a
 * fixed DataTable and skips combo items, and the other builds the item search filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 外卖单品管理控制器
    /// </summary>
    public class TakeOutItemController : SheetPageController<Item>
    {

        #region 设置外送价格商品

     
        /// <summary>
        /// The same shape is returned by GetEvtatixFlagItems and posted back to
        /// SaveEVTATIXFlagItems, so a field added here shows up in both.
        /// </summary>
        public class TakeOutItem
        {
            #region 属性

            /// <summary>
            /// 统一管理库存（总部单据开启后,由总部统一管理外卖商品库存）
            /// </summary>
            public bool EvtatixItemStockFlag { get; set; }

            /// <summary>
            /// 明细商品集合
            /// </summary>
            public List<Item> Details { get; set; }
            #endregion
        }

        /// <summary>
        /// 获取外卖商品
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object GetEvtatixFlagItems()
        {
            // EVTATIXFlag = "1" marks an item as sold for take-out.
            var saveItem = new TakeOutItem();
            var param = new EntityParams
            {
                FieldName = "EVTATIXFlag",
                FieldValue = "1"
            };
            saveItem.Details = ItemBiz.Proxy.ListByParams(param);
            // When the setting is absent, the default "0" makes the flag false.
            string evtatixItemStockFlag = MiscBiz.Proxy.GetSystemValue("EvtatixItemStockFlag", "0"); 
            saveItem.EvtatixItemStockFlag =BaseUtil.VarToBool(evtatixItemStockFlag);

            return saveItem;
        }

        /// <summary>
        /// 保存外卖商品
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult SaveEVTATIXFlagItems(TakeOutItem entity)
        {
            // Status 0 marks failure, and every early return leaves it at 0.
            ObjResult result = new ObjResult { Status = 0, Msg = "hhh" };
           var removeItems= ItemBiz.Proxy.RemoveItemList(entity.Details, "BO");

            // A non-empty result names the rejected items and ends the save before anything is
            // written, so the setting and the flags stay as they were.
            if(removeItems!="")
            {
                result.Msg = "商品" + removeItems + ",请重新选择商品！";
                return result;
            }
            var sysSet = new SysSetting()
            {
                Id = "EvtatixItemStockFlag",
                Name = "统一管理库存",
                Value = entity.EvtatixItemStockFlag?"1":"0"
            };
            SysSettingBiz.Proxy.SaveSet(sysSet);

            // Each id is wrapped in single quotes with inner quotes doubled; ids A1 and B'2 become
            // 'A1','B''2'.
            var itemIds = "'{0}'";
            StringBuilder sb = new StringBuilder();
            var groupTable = ItemBiz.Proxy.GetListItembyParam("EVTATIXFlag", "1");
            foreach (DataRow groupRow in groupTable.Rows)
            {
                // Only the first row is written without a leading comma, which keeps the list free
                // of a stray separator.
                if (groupTable.Rows.IndexOf(groupRow) == 0)
                {
                    sb.Append(string.Format(itemIds, groupRow["Id"].ToString().Trim().Replace("'", "''")));
                }
                else
                {
                    sb.Append(",");
                    sb.Append(string.Format(itemIds, groupRow["Id"].ToString().Trim().Replace("'", "''")));
                }
            }
            // When no item carries the flag yet, the clearing update is skipped.
            if (sb.Length > 0)
            {
                // Clearing every currently flagged item before re-applying the posted list makes
                // items left out of the list lose the flag.
                ItemBiz.Proxy.UpdateItemEVTATIXFlagByIds(sb.ToString(), "0");
            }
            ItemBiz.Proxy.UpdateItemEVTATIXFlagAndEVTATIXLimitStockQtyById(entity.Details);
            result.Msg = "保存成功";
            result.Status = 1;
            return result;
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string msg = string.Empty;
            // Each ';'-separated entry keeps only the text before '#'; "1001#2;1002" gives
            // ["1001", "1002"].
            var ids = id.Split(';').Select(t => t.Split('#')[0]).ToArray();
            var itemList = EntityBiz<ItemBiz, Item>.Proxy.GetItemInIds(ids);
            StringBuilder sbComboItem = new StringBuilder();
            foreach (var item in itemList)
            {
                // Combo master items are gathered for the message and never become rows.
                if (item.ComboFlag)
                {
                    sbComboItem.Append("[" + item.Id + "],");
                    continue;
                }
                DataRow dr = dt.NewRow();
                dr["Id"] = item.Id;
                dr["ItemId"] = item.Id;
                dr["Barcode"] = item.Barcode;
                dr["Name"] = item.Name;
                dr["UnitName"] = item.UnitName;
                dr["ClsName"] = item.ClsName;
                dr["Size"] = item.Size;
                dr["EVTATIXLimitStockQty"] = item.EVTATIXLimitStockQty;
                dt.Rows.Add(dr);
            }
            if (sbComboItem.Length > 0)
            {
                // The trailing comma is removed, so "[C1],[C2]," becomes "[C1],[C2]" in the
                // message.
                msg = "商品:" + sbComboItem.Remove(sbComboItem.Length - 1, 1).ToString() + "是套餐主商品,不能添加.";
            }
            // Msg is empty when every item was added; the rows go back in Data either way.
            return new ObjResult { Msg = msg, Data = dt };
        }

        protected DataTable GetTable()
        {
            // These column names must match the ones filled in GetItemBySheetType, so a new field
            // has to be added in both places.
            return new DataTable { Columns = { "Id", "ItemId", "Barcode", "Name", "UnitName", "ClsName", "Size","EVTATIXLimitStockQty" } };
        }

        /// <summary>
        /// 选中商品 进行后台值的处理
        /// </summary>
        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            // An empty SelectItemParams document is decoded only to obtain a params object with
            // default values, which is then filled in below.
            var pagerInfoStr = @"<?xml version='1.0' encoding='utf-16'?> 
                                                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams param = new EntityParams();
            param.PagerInfo = new ZalvoRa.Core.PagerInfo { ActiveIndex = 0, PageSize = 1 };
            param.SqlFilter = pagerInfoStr;
            var para = StrUtil.DecodeParams(param.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;

            para.SheetType = "PA"; para.OperId = Sess.User.ID; para.OperBranchId = Sess.User.OperBranchId; para.SQL = " and Item.ComboFlag='0' ";

            var _QueryParam = string.Empty; var pagerInfo = param.PagerInfo;
            // The search text comes from QueryParam.FieldValue and drives the barcode lookup and
            // the filter built below.
            _QueryParam = obj.QueryParam.FieldValue;
            var table = ItemBiz.Proxy.GetItemIdBarcode(_QueryParam, false, "", "");
            // Exactly one match from the lookup becomes an exact barcode filter; otherwise
            // Share.GetValueToSql builds the filter from the raw text.
            if (table.Rows.Count == 1)
            {
                para.SQL = string.Format(" and Item.Barcode = '{0}'", table.Rows[0]["Barcode"].ToString().Replace("'", "''")); //界面扫商品条码，精确查询
            }
            else
            {
                para.SQL = Share.GetValueToSql(_QueryParam, "cb");
            }
            if (table.Rows.Count > 0)
            {
                // When a looked-up row has flag "1", the first such row replaces the filter with
                // its Id and Barcode pair.
                var rows = table.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (rows.Count > 0)
                {
                    para.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", rows[0]["Id"].ToString().Replace("'", "''"),
                        rows[0]["Barcode"].ToString().Replace("'", "''"));
                }
            }
            return ItemBiz.Proxy.ListItemByProc(pagerInfo, para);
        }
        #endregion

    }
}
