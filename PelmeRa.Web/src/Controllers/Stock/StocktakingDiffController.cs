/*
 * Serves a stocktaking-difference page by packing the query form into one positional string in
 * OnSqlFilter, then splitting it back apart in OnGetData for the report query, which refuses an
 * empty batch. SelectOrderVoucherPickNext lists a batch's unapproved entry sheets and reports
 * whether the batch itself is still unapproved. ExecMakeTakingSheet writes a new PD sheet header
 * for a batch, then one zero-quantity entry per selected item, copying the batch's recorded actual
 * quantity into each entry's old quantity. The field order written by OnSqlFilter and the indexes
 * read by OnGetData must change together.
 */
using System;using System.Collections.Generic;using System.Data;using System.Linq;using System.Web.Http;using PelmeRa.Bll;using PelmeRa.Model;using PelmeRa.Web.Controllers.Page;using PelmeRa.Web.Models;using ZalvoRa.Core;using GalvaVio.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary> 盘点差异对比单 </summary>
    public class StocktakingDiffController : SheetPageController<Stocktaking>
    {
        protected override string GetFuncId()
        {
            return "0803";
        }

        /// <summary>
        /// Output does not depend on JSON key order because the parts are joined in a fixed order;
        /// e.g. BatchId "B1", ContainsNoDiffItem true, ItemId "A" gives "B1;1;0;A;;;".
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string batchId = "";
            // Each default already carries its leading ";" so an absent field still keeps its slot
            // and later positions do not shift.
            string containsNoDiffItem = ";0";
            // Never set from input, so slot 2 is always "0"; OnGetData skips this slot.
            string isBranchDefect = ";0";
            string itemId = ";";
            string barcode = ";";
            string itemBrandId = ";";
            string itemClsId = ";";

            if (obj != null)
            {
                foreach (KeyValuePair<string, JToken> item in (JObject) obj)
                {
                    if (item.Key == "BatchId")
                    {
                        batchId = item.Value.VarToStr();
                    }

                    if (item.Key == "ContainsNoDiffItem")
                    {
                        containsNoDiffItem = (bool) item.Value ? ";1" : ";0";
                    }
                    if (item.Key == "ItemId")
                    {
                        itemId = ";" + item.Value.VarToStr();
                    }
                    if (item.Key == "Barcode")
                    {
                        barcode = ";" + item.Value.VarToStr();
                    }
                    if (item.Key == "ItemBrandId")
                    {
                        itemBrandId = ";" + item.Value.VarToStr();
                    }
                    if (item.Key == "ItemClsId")
                    {
                        // Class ids are wrapped in pipes because they may contain semicolons, and
                        // OnGetData cuts them out by '|' rather than by position; e.g. "01;;02"
                        // becomes ";|01;02|".
                        if (item.Value.VarToStr().Length > 0)
                        {
                            itemClsId = itemClsId + "|" + item.Value.VarToStr().Replace(";;", ";") + "|";
                        }
                    }
                }
            }

            return batchId + containsNoDiffItem + isBranchDefect + itemId + barcode + itemBrandId + itemClsId;
        }

        protected override object OnLoadListPage()
        {
            return new
            {
                BeginDate = user.SheetQueryDaysBegin,
                EndDate = user.SheetQueryDaysEnd
            };
        }

        protected override object OnGetData(EntityParams ps)
        {
            string sqlFilter = ps.SqlFilter.VarToStr();
            // Slots read here are 0 batch, 1 no-diff flag, 3 item, 4 barcode and 5 brand; the
            // class segment comes last, so semicolons inside it cannot move these slots.
            string[] sqlFilterArray = sqlFilter.Split(';');
            string batchId = sqlFilterArray.Length >= 1 ? sqlFilterArray[0] : "";
            string containsNoDiffItem = sqlFilterArray.Length >= 2 ? sqlFilterArray[1] : "";
            string itemId = sqlFilterArray.Length >= 4 ? sqlFilterArray[3] : "";
            string barcode = sqlFilterArray.Length >= 5 ? sqlFilterArray[4] : "";

            string[] pipeParts = sqlFilter.Split('|');
            // At least three pipe parts means both pipes were written; e.g. ";|01;02|" yields
            // ";01;02", and the check below makes it ";01;02;".
            string itemCls = ((pipeParts.Length >= 3) ? ";" + pipeParts[1] : "").Trim();
            if (!string.IsNullOrEmpty(itemCls) && !itemCls.EndsWith(";"))
            {
                itemCls += ";";
            }

            string itemBrandId = sqlFilterArray.Length >= 6 ? sqlFilterArray[5] : "";

            var costSums = new DataTableRef();
            // The check comes after parsing, so a missing batch id surfaces as an exception rather
            // than an empty result.
            if (string.IsNullOrEmpty(batchId))
            {
                throw new Exception("盘点批次不能为空！");
            }

            return DataBiz<ReportBiz>.Proxy.GetQuerySotckDiff(ps.PagerInfo, batchId, containsNoDiffItem, itemId, barcode, itemCls, itemBrandId, costSums);
        }

        [HttpPost]
        public object SelectOrderVoucherPickNext(dynamic obj)
        {
            string batchId = obj.BatchId;                //盘点批次
            
            var objResult = new ObjResult {Status = 0, Msg = ""};
            // With no batch the caller gets Status 0 and an empty message, and no lookups run.
            if (string.IsNullOrEmpty(batchId))
            {
                return objResult;
            }

            // Unapproved sheet ids are listed one per line in Msg, yet Status is still set to 1
            // below, so the client must read Msg to see them.
            var unapprovedSheets = EntityBiz<StocktakingBiz, Stocktaking>.Proxy.GetNotApproveSheet(batchId);
            if (unapprovedSheets.Count > 0)
            {
                var sbMsg = new System.Text.StringBuilder();
                sbMsg.AppendLine("未审核的盘点录入单：");
                foreach (Stocktaking sheet in unapprovedSheets)
                {
                    sbMsg.AppendLine(sheet.Id);
                }
                objResult.Msg = sbMsg.ToString();
            }

            // Stays true only while the loaded batch has not been approved.
            var hasBatch = true;
            StocktakingBatch st = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId);
            if (st.ApproveFlag)
            {
                hasBatch = false;
            }

            objResult.Status = 1;
            return new {obj = objResult, hasBatch = hasBatch };
        }

        [HttpPost]
        public object ExecMakeTakingSheet(dynamic obj)
        {
            string batchId = obj.BatchId;                //盘点批次
            string itemids = obj.itemids;                //选中的itemId

            var objResult = new ObjResult { Status = 0, Msg = "" };

            // Either value missing returns Status 0 before any sheet is created.
            if (string.IsNullOrEmpty(batchId) || string.IsNullOrEmpty(itemids))
            {
                return objResult;
            }

            var stkSheet = new Stocktaking();
            StocktakingBatch st = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId);
            // The sheet number is drawn with the "PD" prefix for the batch's branch, not the
            // user's.
            stkSheet.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PD", st.BranchId);
            stkSheet.Type = "PD";
            stkSheet.BatchId = st.Id;
            stkSheet.BranchId = st.BranchId;
            stkSheet.RepetFlag = "1";
            stkSheet.OperId = Sess.User.ID;
            stkSheet.OperDate = DateTime.Now;
            stkSheet.OperBranchId = Sess.User.OrganNo;
            stkSheet.LockTime = DateTime.Now;
            // The header is inserted first; each entry below refers to it through stkSheet.Id.
            EntityBiz<StocktakingBiz, Stocktaking>.Proxy.Insert(stkSheet);

            string where;
            // The client sends comma-separated ids; they are turned into a semicolon-separated
            // list before the lookup.
            string selectedItemIds = itemids.Replace(",", ";");
            DataTable selectedItems = EntityBiz<ItemBiz, Item>.Proxy.GetItemInfoByItemIdList("PD", Sess.User.ID, Sess.User.OperBranchId, null, null, null, null, selectedItemIds, null, 0, out where);

            for (int i = 0; i < selectedItems.Rows.Count; i++)
            {
                var ste = new StocktakingEntry();
                ste.ActualQty = 0;
                ste.Barcode = selectedItems.Rows[i]["Barcode"].VarToStr();
                ste.CostPrice = selectedItems.Rows[i]["CostPrice"].VarToFloat();
                ste.ItemId = selectedItems.Rows[i]["ItemId"].VarToStr().Trim();
                // Sequence is 1-based and follows the row order of the lookup result.
                ste.Sequence = i + 1;
                ste.SheetId = stkSheet.Id;
                // Both counted and actual quantities start at zero.
                ste.StocktakingQty = 0;
                ste.UnitFactor = selectedItems.Rows[i]["UnitFactor"].VarToFloat();
                ste.UnitId = selectedItems.Rows[i]["UnitId"].VarToStr();

                if (st.Details != null)
                {
                    // The comparison trims the batch entry's id to match the trimmed ItemId above;
                    // if several entries match only the first is used, and with none
                    // OldStocktakingQty keeps its default.
                    List<StocktakingBatchEntry> sbeList = st.Details.Where(x => x.ItemId.VarToStr().Trim() == ste.ItemId).ToList();
                    if (sbeList != null && sbeList.Count > 0)
                    {
                        ste.OldStocktakingQty = sbeList[0].ActualQty.VarToFloat(3);
                    }
                }
                ste.Memo = "";
                EntityBiz<StocktakingEntryBiz, StocktakingEntry>.Proxy.Insert(ste);
            }

            // The new sheet number goes back to the client as sheet_id.
            objResult.Data = new {sheet_id = stkSheet.Id};
            objResult.Status = 1;
            return new { obj = objResult };
        }
    }
}
