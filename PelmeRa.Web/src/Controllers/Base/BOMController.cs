/*
 * Handles bill-of-materials sheets on top of the sheet page base controller: it validates a sheet
 * before save and delete, writes the detail lines after save, and turns item codes into grid rows.
 * OnValidate runs its checks in order and stops at the first failure. OnSaveAfter stamps each
 * detail with its position and the sheet Id, then hands the whole list to BOMBiz. OnGetDataById
 * fills rows into a table whose columns CreateTable defines.
 */
using Quanerel.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Mvc;


namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>物料清单
    public class BOMController : SheetPageController<BOM>
    {
        protected override string GetFuncId()
        {
            return "0137";
        }

        protected override ObjResult OnValidate(BOM entity)
        {
            // Status starts at 0 and is set to 1 only after every check below passes; each failing
            // check returns early with just Msg filled.
            ObjResult result = new ObjResult { Status = 0 };

            // Intersect compares the ItemIds of Flag "0" rows with those of Flag "1" rows; for
            // example, one item X present with both flags makes Any true and rejects the sheet.
            if ((from f in entity.Details where f.Flag == "0" select f.ItemId).Intersect(from s in entity.Details where s.Flag == "1" select s.ItemId).Any())
            {
                result.Msg = "原料和成品不能选择同样的商品！";
                return result;
            }
            foreach (var item in entity.Details)
            {
                // The first detail the proxy reports for argument "1" ends validation, so only
                // that one item is named in the message.
                if (ItemBiz.Proxy.IsFreshCutItem(item.ItemId, "1"))
                {
                    result.Msg = "商品[" + item.ItemId + "]生鲜分割商品,请检查明细。";
                    return result;
                }
            }

            var items = entity.Details.Select(x => new Item { Id = x.ItemId, Name = x.ItemName }).ToList();
            // RemoveItemList receives id and name pairs plus the "BO" argument; an empty return
            // means no item was rejected, and anything else is placed into the error message.
            string moth = ItemBiz.Proxy.RemoveItemList(items, "BO");
            if (moth != "")
            {
                result.Msg = "商品" + moth + ",请重新选择商品！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string msg;
            // Deletion is decided entirely by BOMBiz.CheckDelete, whose out message becomes Msg
            // when it refuses.
            if (!BOMBiz.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg;
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override void OnSaveAfter(BOM entity)
        {
            // Sequence follows list order from 0, so three details get 0, 1 and 2. Each detail
            // also takes the saved sheet's Id before all of them go to AddEntry in one call.
            var index = 0;
            foreach (var item in entity.Details)
            {
                item.Sequence = index++;
                item.SheetId = entity.Id;
            }

            BOMBiz.Proxy.AddEntry(entity.Details);
        }

        /// <summary>通过商品编码获取商品
        protected override object OnGetDataById(object queryParam,object param)
        {
            // Id may hold several item codes separated by ';', so "A;B" yields two lookups.
            string str = (string)((dynamic)queryParam).Id;
            string type = (string)Quanerel.Core.BaseUtil.VarToStr(((dynamic)param).SheetType);
            DataTable dt = CreateTable();
            StringBuilder sb = new StringBuilder();
            var lt = str.Split(';');
            for (int i = 0; i < lt.Length; i++)
            {
                string msg;
                // Each code is looked up with the current user's ID and operating branch; a
                // non-empty msg means that code's lookup failed.
                var item = ItemBiz.Proxy.ItemByProc(type, user.ID, user.OperBranchId, null, null, null, null, lt[i], null, 0, out msg);
                if (!string.IsNullOrEmpty(msg))
                {
                    // Messages are appended with no separator and a failing code gets no row, so
                    // for "A;B" with B failing the table holds one row and Msg holds B's message
                    // alone.
                    sb.Append(msg);
                }
                else
                {
                    var row = dt.NewRow();
                    row["ItemId"] = item.Id;
                    row["ItemName"] = item.Name;
                    row["MasterFlag"] = "0";
                    row["RetailPrice"] = item.RetailPrice;
                    row["BOMQty"] = "";
                    row["ItemValuationFlag"] = item.ValuationFlag;
                    dt.Rows.Add(row);
                }
            }
            // Status is left unset, so a non-empty Msg is the only sign that some code failed.
            return new ObjResult { Msg = sb.ToString(), Data = dt };
        }

        /// <summary>创建验证表
        private DataTable CreateTable()
        {
            // Each name is added through Columns.Add(string), which creates a string column, so
            // RetailPrice and the other values are stored as text. These names must match the ones
            // written in OnGetDataById.
            return new DataTable
            {
                Columns = { "ItemId", "ItemName", "MasterFlag", "RetailPrice", "BOMQty", "ItemValuationFlag" }
            };
        }
    }
}
