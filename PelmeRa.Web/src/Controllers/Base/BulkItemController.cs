/*
 * Backs a sheet page that edits a parent item together with its list of component items, by
 * overriding hooks of SheetPageController. Before a save, OnValidate checks the parent and every
 * component line, stopping at the first failure. On an edit it reloads the stored entity, so
 * components already in use cannot be dropped and only newly added components are checked for use.
 * OnGetDataById turns a list of picked ids into rows of a fixed-column table and gathers a message
 * for each item it rejects. cb_InitializeDataSource builds the item lookup for a combo box from
 * the current session user and the typed text.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Bll;
using LanteTec.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Base
{
    public class BulkItemController : SheetPageController<BulkItem>
    {
        protected override string GetFuncId()
        {
            return "0144";
        }


        protected override string OnSqlFilter(dynamic obj)
        {
            // The always-true seed keeps the WHERE text valid when neither Id nor Name adds a
            // condition.
            string SQL = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref SQL, BaseUtil.VarToStr(obj.Id), "a.Id");
            SqlUtil.AndQDoubleLike(ref SQL, BaseUtil.VarToStr(obj.Name), "b.Name");
            return SQL;
        }

        protected override void OnNewEntity(BulkItem entity)
        {
            entity.Memo = "";
        }

        protected override void OnLoadEntity(BulkItem entity)
        {

        }

        protected override PowerItem GetLoadPower()
        {
            PowerItem Retur = base.GetLoadPower();
            // Approval is switched off for this page whatever the base class grants.
            Retur.CanApprove = false;
            return Retur;
        }

        protected override ObjResult OnValidate(BulkItem entity)
        {
            // Every early return leaves Status at 0 with a message, and only a pass through all
            // checks reaches Status = 1.
            ObjResult Result = new ObjResult();
            Result.Status = 0;
            Result.Msg = "";
            if (BulkItemBiz.Proxy.IsExistId(entity.Id) && entity.IsNewEntity)
            {
                Result.Msg = "父商品在散装商品表中已存在,请重新选择。";
                return Result;
            }
            if (entity.Details.Count <= 0)
            {
                Result.Msg = "单据明细不能为空。";
                return Result;
            }
            string BillNo;
            // The parent's own use in other documents is checked only on create.
            if (entity.IsNewEntity && BulkItemBiz.Proxy.CheckItemIsUsed(entity.Id, out BillNo))
            {
                Result.Msg = "散装商品[" + entity.Id + "]已在" + BillNo + "业务中被使用，保存失败。";
                return Result;
            }
            // For a new entity this stays empty, and the short-circuit at the IsNewEntity test
            // below means its Details is never read.
            BulkItem tempEntity = new BulkItem();
            if (!entity.IsNewEntity)
            {
                //修改时保存最新实体
                tempEntity = BulkItemBiz.Proxy.Load(entity.Id);
                //检查成分商品
                DataTable chkDt = BulkItemBiz.Proxy.CheckBulkItem(entity.Id);
                // Each component that CheckBulkItem reports as used must still be among the
                // submitted details. For example, if the stored lines are A and B, B is reported,
                // and the edit keeps only A, the save fails on B.
                for (int i = 0; i < chkDt.Rows.Count; i++)
                {
                    // Both sides go through VarToStr, so the DataRow value and the entry's ItemId
                    // compare as strings.
                    if (entity.Details.Any(o => BaseUtil.VarToStr(o.ItemId) == BaseUtil.VarToStr(chkDt.Rows[i]["ItemId"]))) continue;
                    Result.Msg = "成分商品[" + BaseUtil.VarToStr(chkDt.Rows[i]["ItemId"]) + "]已发生业务，不允许删除。";
                    return Result;
                }
            }
            foreach (BulkItemEntry item in entity.Details)
            {
                if (item.ItemId == entity.Id)
                {
                    Result.Msg = "商品[" + entity.Id + "]不允许与父商品相同，请重新选择。";
                    return Result;
                }
                if (BulkItemBiz.Proxy.IsExistItem(entity.Id, item.ItemId))
                {
                    Result.Msg = "商品[" + item.ItemId + "]已在其他散装商品中，请重新选择。";
                    return Result;
                }
                if (ItemCombineBiz.Proxy.IsExistBOMEntry01(item.ItemId, "0"))
                {
                    Result.Msg = "商品[" + item.ItemId + "]不能选择BOM配方中商品，请重新选择。";
                    return Result;
                }
                // Only components that are new to this entity are checked for use. If stored lines
                // A and B are resubmitted along with C, only C is looked up.
                if (entity.IsNewEntity || tempEntity.Details.All(o => BaseUtil.VarToStr(o.ItemId) != BaseUtil.VarToStr(item.ItemId)))
                {
                    if (BulkItemBiz.Proxy.CheckItemIsUsed(item.ItemId, out BillNo))
                    {
                        Result.Msg = "商品[" + item.ItemId + "]已在" + BillNo + "业务中被使用，请重新选择。";
                        return Result;
                    }
                }
            }
            Result.Status = 1;
            return Result;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult Result = new ObjResult();
            Result.Status = 0;
            Result.Msg = "";
            string msg;
            // CheckDelete supplies the failure text itself, which is passed through unchanged.
            if (!BulkItemBiz.Proxy.CheckDelete(id, out msg))
            {
                Result.Msg = msg;
                return Result;
            }
            Result.Status = 1;
            return Result;
        }

        protected override void OnSaveEntity(BulkItem entity)
        {

        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, Id, param);
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, Object param)
        {
            StringBuilder errMsg = new StringBuilder();
            // The id has the form "item#x;item#y". A segment without '#' throws an
            // IndexOutOfRangeException, and a repeated item id throws from ToDictionary. Only the
            // part before '#' is used.
            foreach (var d in id.Split(';').ToDictionary(key => key.Split('#')[0], value => value.Split('#')[1]))
            {
                string itemId = d.Key;
                var item = ItemBiz.Proxy.Load(itemId);
                // A parent-type item is rejected before the weight check. Only items with
                // ValuationFlag "1" become rows.
                if (item.BulkItemFlag)
                {
                    // Each message starts with ';', so the combined text begins with a separator.
                    errMsg.Append(";散装商品[" + item.Id + "]不能作为成分");
                }
                else if (item.ValuationFlag != "1")
                {
                    errMsg.Append(";非计重商品[" + item.Id + "]不能作为成分");
                }
                else
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = item.Id;
                    row["Barcode"] = item.Barcode;
                    row["Name"] = item.Name;
                    row["UnitName"] = item.UnitName;
                    row["Size"] = item.Size;
                    row["RetailPrice"] = item.RetailPrice;
                    row["PurchasePrice"] = item.PurchasePrice;
                    dt.Rows.Add(row);
                }
            }
            // Status is left unset here. The caller gets the accepted rows in Data and the
            // rejections in Msg.
            return new ObjResult { Msg = errMsg.ToString(), Data = dt };

        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // The empty parameter document decodes into a default SelectItemParams, which is then
            // filled from the session.
            string SqlFilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParam = new EntityParams();
            // Asks ListItemByProc for the first page, with a page size of 1.
            entityParam.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };
            entityParam.SqlFilter = SqlFilter;
            SelectItemParams Params = StrUtil.DecodeParams(entityParam.SqlFilter, typeof(PelmeRa.Model.SelectItemParams)) as SelectItemParams;
            Params.SheetType = "IO";
            Params.OperId = Sess.User.ID;
            Params.OperBranchId = Sess.User.OperBranchId;
            Params.BranchId = Sess.User.OperBranchId;
            string queryParam = obj.QueryParam.FieldValue;
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(queryParam, false, "", "");
            // A single id/barcode match is narrowed to that exact barcode, with single quotes
            // doubled for the SQL literal. Zero or several matches fall back to the generic "cb"
            // filter.
            if (dt.Rows.Count == 1)
            {
                Params.SQL = string.Format(@" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                Params.SQL = Share.GetValueToSql(queryParam, "cb");
            }
            return ItemBiz.Proxy.ListItemByProc(entityParam.PagerInfo, Params);
        }

        protected DataTable GetTable()
        {
            // Columns added by name are string-typed, so prices are stored as text. The names must
            // match those filled in GetItemBySheetType.
            return new DataTable()
            {
                Columns = { "ItemId", "Barcode", "Name", "UnitName", "Size", "RetailPrice", "PurchasePrice" }
            };
        }
    }
}
