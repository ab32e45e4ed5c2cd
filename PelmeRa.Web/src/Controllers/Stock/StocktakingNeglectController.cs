/*
 * Serves the page that lists items missed in a stocktaking batch, and turns the items the user
 * selects into a new stocktaking entry sheet. OnSqlFilter does not build a WHERE clause. It packs
 * the filter values into a fixed, comma-separated list of parameters. OnGetData passes that list
 * unchanged to the report query, together with paging. VoucherChange reports whether the batch can
 * still be processed. ExecMakeTakingSheet writes a "PD" sheet header and then one zero-quantity
 * entry for each selected item. Both refuse a batch that still has entry sheets that are not
 * approved.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Stock
{
    public class StocktakingNeglectController : SheetPageController<StocktakingNeglect>
    {
        protected override string GetFuncId()
        {
            return "0804";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // These defaults fill any position the client does not send: dateFlag "1", sale "0",
            // and the fixed trailing ",0".
            string batchId = "";
            string dateFlag = "1";
            string itemClsId = "";
            string sale = "0";
            string condition = "";
            string stockQty = "";
            string stockQtySql = ",0";
            string sqlFilter = "";

            //前台数量过滤条件传来2个值。process_conditon和数量 拼接过滤。
            if (obj!=null)
            {
                var filter = obj as JObject;
                foreach (KeyValuePair<string, JToken> xx in filter)
                {
                    if (xx.Key == "BatchId")
                        batchId = BaseUtil.VarToStr(xx.Value);
                    else if (xx.Key == "dateFlag")
                        dateFlag = BaseUtil.VarToStr(xx.Value) == "True" ? "0" : "1";
                    else if (xx.Key == "ItemClsId")
                        itemClsId = BaseUtil.VarToStr(xx.Value);
                    else if (xx.Key == "StockQty")
                        stockQty = BaseUtil.VarToStr(xx.Value);
                    else if (xx.Key == "Condition")
                        condition = BaseUtil.VarToStr(xx.Value);
                }
                //如果数量不为空
                double qty;
                // The quantity clause is built only when the quantity parses as an
                // invariant-culture number and the condition is one of the listed operators.
                // Otherwise that position stays empty. For example, condition " >= " with StockQty
                // "12.5" gives ">=12.5".
                if (!BaseUtil.IsEmpty(stockQty) && double.TryParse(stockQty.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out qty)
                    && IsComparisonOperator(condition))
                {
                    sqlFilter = condition.Trim() + qty.ToString(CultureInfo.InvariantCulture);
                }
            }


            // For example, BatchId "B01", dateFlag "True", no class, condition ">" and quantity
            // "0" give "B01,0,,0,>0,0". Empty values keep their commas, so every field stays in
            // its place.
            return batchId + "," + dateFlag + "," + itemClsId + "," + sale + "," + sqlFilter + stockQtySql;
        }

        /// <summary>
        /// Accepts only these seven operator spellings after trimming. Null or any other text
        /// returns false, which leaves the quantity clause out.
        /// </summary>
        private static bool IsComparisonOperator(string condition)
        {
            if (condition == null)
                return false;
            switch (condition.Trim())
            {
                case "=":
                case "<>":
                case "!=":
                case ">":
                case "<":
                case ">=":
                case "<=":
                    return true;
                default:
                    return false;
            }
        }

        protected override dynamic OnGetData(EntityParams ps)
        {
            DataTableRef dtCount = new DataTableRef();     
            string condtion = ps.SqlFilter;
            // dtCount is created here and passed to the report call, but this method never reads
            // it.
            return ReportBiz.Proxy.GetQueryStockNegelect(ps.PagerInfo, condtion, dtCount);
        }


        [HttpPost]
        public ObjResult VoucherChange(dynamic obj)
        {
            string batchId = obj.BatchId;
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };

            // A null or empty batch id skips every check and returns Status 0 with an empty
            // message.
            if (!String.IsNullOrEmpty(batchId))
            {
                List<PelmeRa.Model.Stocktaking> stocktakingList = EntityBiz<StocktakingBiz, Stocktaking>.Proxy.GetNotApproveSheet(batchId);
                // The message has a header line followed by one unapproved sheet id per line, and
                // Status stays 0.
                if (stocktakingList.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("批次存在未审核的盘点录入单：");
                    foreach (Stocktaking s in stocktakingList)
                    {
                        sb.AppendLine(s.Id);
                    }
                    objResult.Msg = sb.ToString();
                    return objResult;
                }
                // The disposal setting is read for the user's organisation. The value "1" returns
                // Status 0 with no message and no batch check.
                var stockneglect = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Stock_NoStockTakingItemDisposeWay", Sess.User.OrganNo);
                if (stockneglect.Value == "1")//商品不参与盘点处理直接是成盘点录入单
                {
                    objResult.Status = 0;
                    return objResult;
                }
                StocktakingBatch stocktakingBatch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId.Trim());
                // Status 1 is returned only when the batch has not been approved.
                if (stocktakingBatch.ApproveFlag == true)
                    objResult.Status = 0;
                else
                    objResult.Status = 1;

            }

            return objResult;
        }

        [HttpPost]
        public ObjResult ExecMakeTakingSheet(dynamic obj)
        {
            string batchId = obj.BatchId;
            string itemList = obj.ItemKeys;
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            // The checks run in order: batch id, then unapproved sheets, then selected items. Each
            // failure returns Status 0 with a message before anything is written.
            if (string.IsNullOrEmpty(batchId))
            {
                objResult.Msg = "请先选择盘点批次.";
                return objResult;
            }
            List<PelmeRa.Model.Stocktaking> stocktakingList = EntityBiz<StocktakingBiz, Stocktaking>.Proxy.GetNotApproveSheet(batchId);
            if (stocktakingList.Count > 0)
            {
                objResult.Msg = "批次存在未审核的盘点录入单.";
                return objResult;
            }

            if (string.IsNullOrEmpty(itemList))
            {
                objResult.Msg = "请选择漏盘商品.";
                return objResult;
            }

            var stocktaking = new Stocktaking();

            if (!string.IsNullOrEmpty(batchId))
            {

                StocktakingBatch stocktakingBatch = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.Load(batchId);
                // The sheet number comes from the batch's branch with the "PD" prefix. The header
                // is inserted first, and each entry refers to stocktaking.Id.
                stocktaking.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PD", stocktakingBatch.BranchId);
                stocktaking.Type = "PD";
                stocktaking.BatchId = stocktakingBatch.Id;
                stocktaking.BranchId = stocktakingBatch.BranchId;
                stocktaking.RepetFlag = "1";
                stocktaking.OperId = Sess.User.ID;
                stocktaking.OperDate = DateTime.Now;
                stocktaking.LockTime = DateTime.Now;
                stocktaking.OperBranchId = Sess.User.OrganNo;
                EntityBiz<StocktakingBiz, Stocktaking>.Proxy.Insert(stocktaking);

                string msg;
                // The comma-separated keys are sent to the lookup separated by semicolons instead,
                // so "I1,I2" becomes "I1;I2".
                string items = itemList.Replace(",", ";");
                DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemInfoByItemIdList("PD", Sess.User.ID,Sess.User.OperBranchId, null,null,null,null, items,null,0,out msg);

                // One entry is written for each row the lookup returns, with both quantities set
                // to zero and a Sequence that starts at 1. A selected item that the lookup does
                // not return gets no entry.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StocktakingEntry stocktakingEntry = new StocktakingEntry();
                    stocktakingEntry.ActualQty = 0;
                    stocktakingEntry.Barcode = BaseUtil.VarToStr(dt.Rows[i]["Barcode"]);
                    stocktakingEntry.CostPrice = BaseUtil.VarToFloat(dt.Rows[i]["CostPrice"]);
                    stocktakingEntry.ItemId = BaseUtil.VarToStr(dt.Rows[i]["ItemId"]);
                    stocktakingEntry.Sequence = i + 1;
                    stocktakingEntry.SheetId = stocktaking.Id;
                    stocktakingEntry.StocktakingQty = 0;
                    stocktakingEntry.UnitFactor = BaseUtil.VarToFloat(dt.Rows[i]["UnitFactor"]);
                    stocktakingEntry.UnitId = BaseUtil.VarToStr(dt.Rows[i]["UnitId"]);
                    stocktakingEntry.Memo = "";
                    EntityBiz<StocktakingEntryBiz, StocktakingEntry>.Proxy.Insert(stocktakingEntry);
                }
                // The new sheet id is returned so the client can open the sheet.
                objResult.Data = new { SheetId = stocktaking.Id };
            }

            // There is no try/catch in this method, so an exception from any insert propagates
            // before success is set.
            objResult.Status = 1;
            objResult.Msg = "生成盘点录入单成功。";
            return objResult;
        }


    }
}
