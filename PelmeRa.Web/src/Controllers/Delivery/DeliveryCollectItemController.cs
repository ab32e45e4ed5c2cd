/*
 * Runs the delivery-summary workflow for one signed-in user. It picks the requesting branches
 * under a distribution centre, queries their open requests and turns them into an item-by-branch
 * grid of requested and delivered quantities. From that grid it creates delivery sheets, purchase
 * orders and supplier direct-delivery sheets, and it can export the grid to Excel. Between steps,
 * the working state (query condition, branch table, item table, source sheet ids) is kept in a
 * per-user JSON file located by JsonPath. StepNextClick and SaveDraft write that file, GetInfo
 * reads it back, and DeleteDraft and a successful Save remove it. Save expects the grid shape that
 * RebuiltTable builds: one EnquiryQty_ and one DeliveryQty_ column per branch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using System.Net.Http;
using Newtonsoft.Json;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Delivery;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using ZalvoRa.Core;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// 要货明细配送汇总接口 DeliveryCollectItemController
    /// </summary>
    public class DeliveryCollectItemController : BasePageController
    {
        /// <summary>
        /// 获取功能ID
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            // Returns the fixed function id that the base page controller asks for through this
            // override.
            return "0772";
        }

        /// <summary>
        /// Loads the page state. If the draft file has a distribution centre and requesting
        /// branches, it returns that draft with display names refreshed. Otherwise it returns a new
        /// condition filled with default dates and flags, plus empty tables.
        /// </summary>
        [HttpGet]
        public object GetInfo()
        {
            // The file is opened with OpenOrCreate. Text read here is empty when no draft has been
            // written yet, so the fallback below takes over.
            FileStream fs = new FileStream(JsonPath, FileMode.OpenOrCreate, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, Encoding.Default);
            string strJson = sr.ReadToEnd();
            sr.Close();
            fs.Close();

            // A default DeliverySummary stands in when the file has no content. Condition can
            // still be null after deserialising, so the next check covers that case too.
            DeliverySummary draftSummary = new DeliverySummary();
            if (!string.IsNullOrEmpty(strJson))
            {
                draftSummary = JsonConvert.DeserializeObject<DeliverySummary>(strJson);
            }

            // Every later step dereferences Condition, so it must not stay null.
            if (draftSummary.Condition == null)
            {
                draftSummary.Condition = new DeliveryCollectItem();
            }

            List<Branch> lstBranch;
            string[] lst;
            // A draft counts as existing only when both the centre id and the branch id list are
            // non-empty. Any other state is treated as a new entry and reset.
            if (!string.IsNullOrEmpty(draftSummary.Condition.DCBranchId) && !string.IsNullOrEmpty(draftSummary.Condition.yhBranchIds))
            {
                draftSummary.Condition.IsNewEntity = false;
                lstBranch = EntityBiz<BranchBiz, Branch>.Proxy.ListAll();
                // Names are looked up again from the full branch list rather than trusted from the
                // stored JSON.
                draftSummary.Condition.DCBranchName = lstBranch.Find(c => c.Id == draftSummary.Condition.DCBranchId).Name;

                // The id list can end with ';', as GetYhBranchId builds it. For example, "B1;B2;"
                // splits into B1, B2 and "", and the join gives "Name1;Name2;". The names
                // therefore stay position-aligned with the ids.
                string[] yhBranchIdsList = draftSummary.Condition.yhBranchIds.Split(';');
                lst = new string[yhBranchIdsList.Length];
                for (int i = 0; i < yhBranchIdsList.Length; ++i)
                {
                    Branch b = lstBranch.Find(c => c.Id == yhBranchIdsList[i]);
                    // An id with no matching branch yields an empty name, so the name and id lists
                    // keep the same length.
                    lst[i] = b != null ? b.Name : "";
                }
                draftSummary.Condition.yhBranchNames = string.Join(";", lst);
            }
            else
            {
                // Marks the condition as new. It also sets defaults: on any day D the request
                // window runs from D-3 00:00 to D 23:59 and the delivery date is D.
                draftSummary.Condition.IsNewEntity = true;

                DateTime today = System.DateTime.Now;
                draftSummary.Condition.OperDateFrom = today.AddDays(-3).ToString("yyyy-MM-dd 00:00");
                draftSummary.Condition.OperDateTo = today.ToString("yyyy-MM-dd 23:59");
                draftSummary.Condition.DeliveryDate = today.ToString("yyyy-MM-dd");
                draftSummary.Condition.DeliveryDateFlag = "0";
                draftSummary.Condition.UnfinishedSheet_Delivery_Flag = 0;
                draftSummary.Condition.ckb_order = 1;
                draftSummary.Condition.ckb_delivery = 1;

                // Empty tables are returned so the page always receives both grids, even before
                // the first query.
                draftSummary.BranchData = new DataTable();
                draftSummary.ItemData = new DataTable();
            }

            // 已有要货单,需要根据ItemClsId取商品类别名称
            if (!string.IsNullOrEmpty(draftSummary.Condition.ItemClsId))
            {
                // Category names are rebuilt the same way as the branch names. An unknown id
                // becomes an empty name in the same position.
                List<ItemCls> lstCls = EntityBiz<ItemClsBiz, ItemCls>.Proxy.ListAll();
                string[] ItemClsIdList = draftSummary.Condition.ItemClsId.Split(';');
                string[] lstClsname = new string[ItemClsIdList.Length];
                for (int i = 0; i < lstClsname.Length; i++)
                {
                    ItemCls itemCls = lstCls.Find(c => c.Id == ItemClsIdList[i]);
                    lstClsname[i] = itemCls != null ? itemCls.Name : "";
                }
                draftSummary.Condition.ItemClsName = string.Join(";", lstClsname);
            }
            // The draft is wrapped under "result", whether it was loaded or newly made.
            return new { result = draftSummary };

        }

        /// <summary>
        /// 通过选择的配送中心取要货机构
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetYhBranchId(string dcBranchId)
        {
            //执行要货机构的Id和name的赋值
            string branchIds = "", branchNames = "";

            // Fetches the requesting branches linked to the chosen centre. Each is kept only if
            // the current user's branch table lists it, or if that table is empty, which lets
            // every branch through.
            DataTable branchTable =
                EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetBranchByDCBranchId(dcBranchId);

            // Loads the branches assigned to the current user. These act as a permission filter on
            // the list above.
            DataTable userBranchTable =
                EntityBiz<DeliveryMasterBiz, DeliveryMaster>.Proxy.GetUserBranch(Sess.User.ID);

            foreach (DataRow row in branchTable.Rows)
            {
                string gh = row[0].ToString().Trim();
                // The first column of each row is compared against the user table's Id. Matching
                // ids and names are appended with a trailing ';' each.
                if (userBranchTable.Select(" Id ='" + gh + "' ").Length > 0 || userBranchTable.Rows.Count==0)
                {
                    branchIds += row["Id"].ToString().Trim() + ";";
                    branchNames += row["Name"].ToString().Trim() + ";";
                }
            }
            // Both strings end with ';' when at least one branch passed, and are empty otherwise.
            // GetInfo and StepNextClick split them on ';'.
            return new { yhbranchids = branchIds, yhbranchnames = branchNames };
        }

        /// <summary>
        /// 点击【下一步】按钮查询汇总数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object StepNextClick(dynamic condition)
        {
            // Runs the query for the posted condition, pivots the rows into branch and item grids,
            // and saves everything as the user's draft. Status stays 0 here even on success;
            // callers tell the two cases apart by whether the grids come back.
            ObjResult rltObj = new ObjResult { Status = 0, Msg = "" };

            ///获取页面的查询条件
            string DCBranchId = ZalvoRa.Core.StrUtil.DelBracket(condition.DCBranchId);  // 配送中心
            // Appending "" turns a null branch list into an empty string, so Split below always
            // has a string to work on.
            string yhBranchIds = condition.yhBranchIds + "";                              // 要货机构数组
            string StartDate = condition.OperDateFrom;
            string EndDate = condition.OperDateTo;
            string IsDeliveryDate = condition.DeliveryDateFlag;
            string DeliveryDate = condition.DeliveryDate;
            string UnfinishedSheet_Delivery_Flag = condition.UnfinishedSheet_Delivery_Flag;
            string ItemClsId = condition.ItemClsId;

            string msg = "";
            string[] lst = yhBranchIds.Split(';');

            DataTable dtSum = new DataTable();


            // Turns the id list into a quoted SQL-style list, doubling any single quote inside an
            // id. For example, "A;B" becomes "'A','B'". The call fills msg by reference, and msg
            // is later stored as SheetIds.
            dtSum = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetEnquiryRequestByBranchId("'" + string.Join("','", lst.Select(s => s.Replace("'", "''"))) + "'",
                    DCBranchId, StartDate, EndDate, DeliveryDate, IsDeliveryDate, ItemClsId, UnfinishedSheet_Delivery_Flag, Sess.User.ID, ref msg);

            // A null result returns early without touching the draft file, leaving any earlier
            // draft in place.
            if (dtSum == null)
            {
                return new { resultMsg = rltObj };
            }

            DataTable tabBranch = new DataTable();
            DataTable tabItem = new DataTable();
            // RebuiltTable produces the branch list and the pivoted item grid that the page, Save
            // and the Excel export all work from.
            RebuiltTable(dtSum, out tabBranch, out tabItem);


            // The whole draft is overwritten with the posted condition, both tables and the source
            // sheet ids. GetInfo and Save later read these fields back as a DeliverySummary.
            string Json = JsonConvert.SerializeObject(new { Condition = condition, BranchData = tabBranch, ItemData = tabItem, SheetIds = msg });
            using (StreamWriter sw = new StreamWriter(JsonPath, false, System.Text.Encoding.GetEncoding("gb2312")))
            {
                sw.Write(Json);
                sw.Close();
            }

            // Returns the same data that was written to the draft so the page can show it at once.
            return new { resultMsg = rltObj, Condition = condition, BranchData = tabBranch, ItemData = tabItem, SheetIds = msg };
        }

        /// <summary>
        ///重构要货明细数据，转为交叉表格式
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="tabBranch"></param>
        /// <param name="tabItem"></param>
        public void RebuiltTable(DataTable dt, out DataTable tabBranch, out DataTable tabItem)
        {
            string BranchId = string.Empty;//机构
            string ItemId = string.Empty;//商品
            decimal EnquiryQty;
            decimal DeliveryQty;
            // StockQty is reloaded for each item and then used up branch by branch inside the
            // inner loop.
            decimal StockQty = 0;
            decimal FinalStockQty = 0;
            decimal ItemSubDeliveryQty = 0;
            // Tracks quantity on requests flagged for direct supply (DirectFlag '1'). Non-direct
            // demand goes into ItemSubDeliveryQty.
            decimal ItemSubPurchaseQty = 0;  // 待采购数量

            //微调是否开启
            bool isQuantityEqualFlag = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_Summary_QuantityEqual_Switch", "1") == "1";
            //是否启用微调
            bool isQEqual = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_Summary_QuantityEqual", "0") == "1";

            // The two system switches above decide how delivery quantities are filled. With the
            // first off, every delivery is 0. With both on, delivery equals demand. With only the
            // first on, stock is shared out in branch order.
            DataView dtView = dt.DefaultView;
            // Distinct (BranchId, BranchName) pairs become the branch axis. Each branch adds two
            // columns to the item grid below.
            tabBranch = dtView.ToTable(true, new string[] { "BranchId", "BranchName" });
            // Distinct item rows become the grid's rows. An item whose descriptive columns differ
            // between source rows shows up as several rows.
            tabItem = dtView.ToTable(true, new string[] { "ItemId", "UnitName", "Size", "ItemName", "ClsId", "ClsName", "SupplierName", "StockQty", "DeliveryUnitFactor", "PurchaseUnitFactor", "Barcode", "RetailPrice", "DeliveryUnitName", "PurchasePrice", "CostPriceFlag" });

            // 新增汇总信息列
            tabItem.Columns.Add("ItemSubEnquiryQty", typeof(Double));//要货小计
            // ItemSubPurchaseQty receives the direct quantity plus any shortfall of non-direct
            // demand against stock, as worked out below.
            tabItem.Columns.Add("ItemSubPurchaseQty", typeof(Double));//采购数量
            tabItem.Columns.Add("ItemSubDeliveryQty", typeof(Double));//配送汇总
            foreach (DataRow row in tabBranch.Rows)
            {
                // Column names are built from the trimmed BranchId. GenerateDelivery, Save and
                // ExportExcelDetail rely on the same "EnquiryQty_"/"DeliveryQty_" prefixes.
                tabItem.Columns.Add("EnquiryQty_" + row["BranchId"].ToString().Trim(), typeof(Double));
                tabItem.Columns.Add("DeliveryQty_" + row["BranchId"].ToString().Trim(), typeof(Double));
            }

            foreach (DataRow drItem in tabItem.Rows)
            {
                ItemId = drItem["ItemId"].ToString().Trim();
                // Stock is read from the item row rather than summed, because StockQty is one of
                // the distinct key columns.
                StockQty = BaseUtil.VarToDecimal(drItem["StockQty"].ToString());
                // Quantities are summed from the source rows and multiplied by DeliveryUnitFactor.
                // GenerateDelivery divides by that factor again when it builds sheet lines.
                ItemSubDeliveryQty = BaseUtil.VarToDecimal(dt.Compute("SUM([EnquiryQty])", "ItemId='" + ItemId + "' and DirectFlag='0'")) * BaseUtil.VarToDecimal(drItem["DeliveryUnitFactor"]);//汇总数量
                ItemSubPurchaseQty = BaseUtil.VarToDecimal(dt.Compute("SUM([EnquiryQty])", "ItemId='" + ItemId + "' and DirectFlag='1'")) * BaseUtil.VarToDecimal(drItem["DeliveryUnitFactor"]);//待采购量
                // Worked example: stock 10, factor 1, non-direct demand 12 and direct demand 3.
                // The result is other = 3 + (12 − 10) = 5, which becomes ItemSubPurchaseQty.
                decimal other = ItemSubPurchaseQty + (ItemSubDeliveryQty > StockQty ? ItemSubDeliveryQty - StockQty : 0);

                // After this line ItemSubDeliveryQty holds total demand. In the example above that
                // is 15, which is stored as ItemSubEnquiryQty.
                ItemSubDeliveryQty += ItemSubPurchaseQty;
                // Total shipped: all demand when both switches are on, all demand if it fits in
                // stock, otherwise the stock (0 if stock is negative), and 0 when the first switch
                // is off. In the example, 15 > 10, so the total is 10.
                FinalStockQty = isQuantityEqualFlag?
                       (isQEqual ? ItemSubDeliveryQty
                        : ItemSubDeliveryQty <= StockQty ? ItemSubDeliveryQty
                        : StockQty < 0 ? 0
                        : StockQty)
                    : 0 ;
                // All three subtotals are rounded to three decimals before being stored.
                drItem["ItemSubEnquiryQty"] = Math.Round(ItemSubDeliveryQty, 3);
                drItem["ItemSubPurchaseQty"] = Math.Round(other, 3);
                drItem["ItemSubDeliveryQty"] = Math.Round(FinalStockQty, 3);
                foreach (DataRow drBranch in tabBranch.Rows)
                {
                    BranchId = drBranch["BranchId"].ToString().Trim();
                    // The per-branch demand sums every source row for this item and branch,
                    // whether or not it is direct.
                    EnquiryQty = BaseUtil.VarToDecimal(dt.Compute("SUM([EnquiryQty])",
                                    string.Format("ItemId ='{0}' and BranchId = '{1}'", ItemId, BranchId))) * BaseUtil.VarToDecimal(drItem["DeliveryUnitFactor"]);
                    DeliveryQty = 0;
                    // With the first switch off, DeliveryQty stays 0 for every branch and only the
                    // requested quantities are filled.
                    if (isQuantityEqualFlag)
                    {
                        if (isQEqual)
                        {
                            DeliveryQty = EnquiryQty;
                        }
                        else
                        {
                            if (ItemSubDeliveryQty <= StockQty)
                            {
                                DeliveryQty = EnquiryQty;
                            }
                            else
                            {
                                if (StockQty <= 0)
                                {
                                    DeliveryQty = 0;
                                }
                                else
                                {
                                    // Branches are served in tabBranch order until stock runs out.
                                    // In the example, demand A 5, B 7, C 3 against stock 10 ships
                                    // A 5, then B 5 (stock now 0), then C 0.
                                    if (EnquiryQty < StockQty)
                                    {
                                        DeliveryQty = EnquiryQty;
                                        // The remaining stock carries over to the next branch for
                                        // this item only. It is reset at the top of the item loop.
                                        StockQty = StockQty - EnquiryQty;
                                    }
                                    else
                                    {
                                        DeliveryQty = StockQty;
                                        StockQty = 0;
                                    }
                                }
                            }
                        }
                    }

                    // Per-branch values are rounded to three decimals, like the subtotals.
                    drItem["EnquiryQty_" + BranchId] = Math.Round(EnquiryQty, 3);
                    drItem["DeliveryQty_" + BranchId] = Math.Round(DeliveryQty, 3);

                }
            }
        }

        /// <summary>
        /// Saves the posted object to the draft file exactly as sent, replacing any earlier
        /// content, so page edits to the grid survive a reload through GetInfo.
        /// </summary>
        [HttpPost]
        public object SaveDraft(dynamic entityNew)
        {
            ObjResult rltObj = new ObjResult { Status = 0, Msg = "" };
            // The encoding used here matches StepNextClick's write.
            string Json = JsonConvert.SerializeObject(entityNew);
            using (StreamWriter sw = new StreamWriter(JsonPath, false, System.Text.Encoding.GetEncoding("gb2312")))
            {
                sw.Write(Json);
                sw.Close();
            }
            // Status is set to 1 only after the write; a write failure throws before this line.
            rltObj.Status = 1;
            return new { resultMsg = rltObj };
        }

        /// <summary>
        /// Removes the user's draft so the next GetInfo starts from defaults. Save also calls it
        /// after generating documents.
        /// </summary>
        [HttpGet]
        public object DeleteDraft()
        {
            ObjResult rltObj = new ObjResult { Status = 0, Msg = "" };
            // File.Delete does not throw when the file is already missing, so calling this twice
            // is harmless.
            File.Delete(JsonPath);
            rltObj.Status = 1;
            return new { resultMsg = rltObj };
        }

        /// <summary>
        /// Checks whether the given source sheets are already referenced by delivery vouchers.
        /// Status 1 with an empty Msg means none were found.
        /// </summary>
        [HttpGet]
        public object ValidateQuote(string SheetIds)
        {
            ObjResult rltObj = new ObjResult { Status = 1, Msg = "" };
            var dtSum = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetDeliveryVouchers(SheetIds);
            // Any returned row switches the result to Status 0, with Msg holding the found Ids.
            if (dtSum.Rows.Count > 0)
            {
                string ids = "";
                foreach (DataRow dr in dtSum.Rows)
                {
                    ids += dr["Id"] + ",";
                }
                rltObj.Status = 0;
                // Removes the trailing comma. For example, rows X and Y give "X,Y".
                rltObj.Msg = ids.Remove(ids.Length - 1, 1);
            }
            return new { resultMsg = rltObj };
        }

        /// <summary>
        /// Builds documents from the posted grid. It validates the grid, loads the original request
        /// lines for the draft's SheetIds, and runs delivery and/or purchase generation as the two
        /// checkboxes say. It deletes the draft only if both finish without throwing.
        /// </summary>
        [HttpPost]
        public object Save(dynamic entityNew)
        {
            ObjResult rltObj = new ObjResult { Status = 0, Msg = "" };
            // The dynamic payload is round-tripped through JSON to get a typed DeliverySummary.
            string Json = JsonConvert.SerializeObject(entityNew);
            DeliverySummary buyDraft = new DeliverySummary();
            if (!string.IsNullOrEmpty(Json))
            {
                buyDraft = JsonConvert.DeserializeObject<DeliverySummary>(Json);
            }

            // ItemData is serialised again and read back as a DataTable so its columns and rows
            // can be read by name.
            DataTable dtItem = (DataTable)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(buyDraft.ItemData), typeof(DataTable));

            // When this setting is "1", every DeliveryQty_ cell must be a whole multiple of the
            // item's delivery factor.
            bool chk_UnitFactor = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("DeliveryUnitFactor_Integral_Multiple", "").Value == "1";

            // A missing or empty grid stops the save before any document is created.
            if (dtItem == null || dtItem.Rows.Count == 0)
            {
                rltObj.Msg = "生成失败,没有找到汇总数据.";
                return new { resultMsg = rltObj };
            }

            // The check runs only when the grid has a DeliveryUnitFactor column. Without it, the
            // multiple rule is skipped.
            if (chk_UnitFactor && dtItem.Columns.Contains("DeliveryUnitFactor"))
            {
                var colList = new List<string>();
                for (int j = 0; j < dtItem.Columns.Count; j++)
                {
                    DataColumn col = dtItem.Columns[j];
                    // Collects every per-branch delivery column, meaning names that start with
                    // "DeliveryQty_".
                    if (col.ColumnName.IndexOf("DeliveryQty_") == 0)
                    {
                        colList.Add(col.ColumnName);
                    }
                }
                for (int i = 0; i < dtItem.Rows.Count; i++)
                {
                    var row = dtItem.Rows[i];
                    double DeliveryUnitFactor = BaseUtil.VarToFloat(row["DeliveryUnitFactor"]);
                    // Factors of 0 or less, and factors equal to 1, skip the check, since every
                    // quantity is already a multiple of 1.
                    if (DeliveryUnitFactor > 0d && !BaseUtil.Dequal(DeliveryUnitFactor, 1d))
                    {
                        foreach (string col in colList)
                        {
                            // Both sides are scaled by 10000 and turned into integers so the
                            // modulo works on decimals. With factor 6, a quantity of 12 gives
                            // 120000 % 60000 = 0 and passes, while 13 gives 130000 % 60000 ≠ 0 and
                            // is rejected.
                            if (BaseUtil.VarToInt64(BaseUtil.VarToFloat(row[col]) * 10000D) % BaseUtil.VarToInt64(DeliveryUnitFactor * 10000D) != 0)
                            {
                                rltObj.Msg = "商品[" + row["ItemId"].ToString() + "] " + row["ItemName"].ToString() + "配送数量必须为配送规格" + DeliveryUnitFactor + "的整数倍.";
                                return new { resultMsg = rltObj };
                            }
                        }
                    }
                }
            }

            string SheetIds = buyDraft.SheetIds;

            // Reloads the original request lines for the sheets found by the query. Both
            // generators read ids, branches, suppliers and flags from this table.
            DataTable dtSum = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetDeliveryEnquiryItems(SheetIds);

            if (dtSum == null || dtSum.Rows.Count == 0)
            {
                rltObj.Msg = "生成失败,没有找到要货信息.";
                return new { resultMsg = rltObj };
            }

            string DCBranchId = buyDraft.Condition.DCBranchId;

            List<string> _deliveryList = new List<string>();
            List<string> _orderList = new List<string>();

            // Each checkbox value is compared as the string "1". Any other value skips that kind
            // of document.
            string chk_DeliveryVal = buyDraft.Condition.ckb_delivery.ToString(),
                   chk_OrderVal = buyDraft.Condition.ckb_order.ToString();
            try
            {
                // Delivery sheets are generated first. GeneratePurchaseOrder later sets a row
                // filter on dtSum's DefaultView, and GenerateDelivery reads that view unfiltered.
                if (chk_DeliveryVal == "1")
                {
                    GenerateDelivery(DCBranchId, dtItem, dtSum, ref _deliveryList);
                }
                if (chk_OrderVal == "1")
                {
                    GeneratePurchaseOrder(DCBranchId, dtItem, dtSum, ref _orderList);
                }
                // Runs only when both generators succeed. Sheets already inserted before an
                // exception stay in place, and the draft remains.
                DeleteDraft();
            }
            catch (Exception ex)
            {
                // The exception text is returned in Msg with Status 0.
                rltObj.Msg = "生成失败:" + ex.Message;
                return new { resultMsg = rltObj };
            }

            int purchaseCount = _orderList.Count();
            int sheetCount = _deliveryList.Count();
            List<dtResult> dtr = new List<dtResult>();
            // Pairs the two id lists by position, padding the shorter one with "". For example, 2
            // orders and 3 delivery sheets give 3 rows, and the third has an empty O_id.
            for (int i = 0; i < (purchaseCount > sheetCount ? purchaseCount : sheetCount); i++)
            {
                dtResult dr = new dtResult();
                dr.O_id = (i >= purchaseCount) ? "" : _orderList[i];
                dr.D_id = (i >= sheetCount) ? "" : _deliveryList[i];
                dtr.Add(dr);
            }

            rltObj.Status = 1;
            return new { resultMsg = rltObj, purchaseCount = purchaseCount, sheetCount = sheetCount, dtResults = dtr };

        }
        /// <summary>
        /// One result row pairing the purchase document id (O_id) and delivery sheet id (D_id) at
        /// the same list position.
        /// </summary>
        private class dtResult
        {
            public string O_id { get; set; }
            public string D_id { get; set; }
        }

        /// <summary>
        /// 生成配送单
        /// </summary>
        /// <param name="dt">配送汇总数据源</param>
        /// <param name="EnquiryInfo">原始要货明细数据源</param>
        /// <param name="_deliveryList">配送单集合</param>
        private void GenerateDelivery(string DCBranchIdStr, DataTable dt, DataTable EnquiryInfo, ref List<string> _deliveryList)
        {
            //0.取数据并建立区域库存商品关系Datatable
            DataView BranchItemView = EnquiryInfo.DefaultView;
            // Distinct requesting branches. Each one gets its own delivery sheet per source branch
            // row below.
            DataTable BranchItemTable = BranchItemView.ToTable(true, new string[] { "BranchId" });//可以多列去重
            // Distinct (request Id, BranchId) pairs, used to attach each branch's request sheets
            // as vouchers.
            DataTable EnquiryTable = BranchItemView.ToTable(true, new string[] { "Id", "BranchId" });

            List<DeliveryMaster> EntityList = new List<DeliveryMaster>();
            DeliveryMaster EntityInfo = null;
            DeliveryEntry EntryInfo = null;
            string VoucherIds = "";
            string BranchId = ""; // 其中一家要货机构
            string ItemId = ""; // 商品编码
            string errMsg = string.Empty;


            double DeliveryQty;
            object[] objlst = new object[2];
            DataTable scopeItemDt = new System.Data.DataTable();
            scopeItemDt.Columns.Add("BranchId");
            scopeItemDt.Columns.Add("ScopeId");

            List<string[]> lsScopeId = new List<string[]>();
            // Turns on per-scope handling when "1". Items are then split across the store branches
            // returned for the centre, each limited to its scope's item list.
            string isScopeOpen = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Delivery_EnquiryRequest_ItemStore", Sess.User.OrganNo).Value;
            bool chk_UnitFactor = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("DeliveryUnitFactor_Integral_Multiple", "").Value == "1";
            string mBranchId = "";
            // 如果分店包含配送中心区域库存则要特别处理.

            //商品领用区域开启
            if (isScopeOpen == "1")
            {
                // Replaces the two-column table made above with the centre's store branches and
                // their scope ids.
                scopeItemDt = EntityBiz<BranchBiz, Branch>.Proxy.GetStoreBranch(DCBranchIdStr);
            }
            objlst[0] = DCBranchIdStr;
            objlst[1] = "";
            // The centre itself is added last with an empty ScopeId, so the scope rows claim their
            // items first. The centre row then picks up whatever is left, with no scope filter.
            scopeItemDt.Rows.Add(objlst);

            // 以同库存关系的所有机构为单位
            foreach (DataRow drScopeId in scopeItemDt.Rows)
            {
                // mBranchId is the shipping branch for this pass. It sets the sheet number prefix
                // branch, the sheet's DCBranchId and the batch lookup.
                mBranchId = drScopeId["BranchId"].ToString().Trim();
                string ScopeId = drScopeId["ScopeId"].ToString().Trim();
                // Loads the items allowed for this scope. For the final centre row the scope id is
                // empty, and the list is not consulted below.
                List<BranchManageScopeEntry> lstScopeItem = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetItemByScope(ScopeId);

                //1.根据配送机构列遍历生成配送单
                foreach (DataRow drBranch in BranchItemTable.Rows)
                {
                    VoucherIds = "";
                    BranchId = drBranch["BranchId"].ToString().Trim();
                    //2.生成配送单[去掉了非零验证]
                    EntityInfo = new DeliveryMaster();
                    // A new sheet number is drawn for every branch in every pass, even if the
                    // sheet later ends up with no lines and is dropped.
                    EntityInfo.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("DS", mBranchId);
                    // 取要货单
                    DataRow[] enquirys = EnquiryTable.Select("BranchId='" + BranchId + "'");
                    foreach (DataRow Enquiry in enquirys)
                    {
                        EntityInfo.Vouchers.Add(new DeliveryVoucher { SheetId = EntityInfo.Id, VoucherId = Enquiry["Id"].ToString() });
                        // Builds "id1','id2','" and then removes the last three characters,
                        // leaving "id1','id2". Wrapped in ('…') below, this becomes Id in
                        // ('id1','id2').
                        VoucherIds += Enquiry["Id"] + "','";
                    }
                    VoucherIds = VoucherIds.Length > 0 ? VoucherIds.Remove(VoucherIds.Length - 3, 3) : "";

                    EntityInfo.BranchId = BranchId;
                    EntityInfo.DCBranchId = mBranchId;
                    EntityInfo.OperDate = DateTime.Now;
                    EntityInfo.OperBranchId = Sess.User.OrganNo;
                    EntityInfo.OperId = Sess.User.ID;
                    EntityInfo.OperName = Sess.User.Name;
                    EntityInfo.IOFlag = -1;
                    EntityInfo.Type = "DS";
                    EntityInfo.RedState = "0";
                    EntityInfo.DeliveryState = "0";
                    // Field<string> reads Id as a string, so the memo lists every source request
                    // id for this branch.
                    EntityInfo.Memo = "由配送汇总自动生成,原始单号：" + string.Join(",", enquirys.Select(r => r.Field<string>("Id")));

                    int Sequence = 1;  // 行序号
                                       //处理单据明细项
                    double amt = 0;  // 记录总金额需要累加
                    foreach (DataRow drItem in dt.Rows)
                    {
                        ItemId = drItem["ItemId"].ToString();
                        // Skips a total row that the page may append to the grid, marked by this
                        // ItemId value.
                        if (ItemId == "合计")
                        {
                            continue;
                        }
                        //已配送商品的商品不重复配送
                        if (lsScopeId.Any(r => r[0].ToString() == BranchId && r[1].ToString() == ItemId))
                        {
                            continue;
                        }
                        if (isScopeOpen == "1" && !string.IsNullOrEmpty(ScopeId))
                        {
                            // Within a scope pass, only items in that scope's list are placed on
                            // sheets.
                            if (!lstScopeItem.Any(x => x.ScopeId == ScopeId && x.ItemId == ItemId))
                                continue;
                        }

                        // 配送数量
                        DeliveryQty = BaseUtil.VarToFloat(drItem["DeliveryQty_" + BranchId]) / BaseUtil.VarToFloat(drItem["DeliveryUnitFactor"]);

                        // Divides the grid's factor-scaled quantity back to delivery units. For
                        // example, 12 with factor 6 gives 2. Zero quantities produce no line.
                        if (!BaseUtil.Dequal(DeliveryQty, 0.0))
                        {
                            // Finds this item's lines on the branch's own request sheets. The
                            // first match supplies the entry memo.
                            DataRow[] vouchers = EnquiryInfo.Select(string.Format("Id in ('{0}') and ItemId = '{1}'", VoucherIds, ItemId));

                            // Item details for this shipping and receiving branch pair. A null
                            // result, or ItemStatus "2", means no line is written.
                            ItemProc itemInfo = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DS", Sess.User.ID, Sess.User.OperBranchId, mBranchId, EntityInfo.BranchId, null, null, ItemId, "0", 0, out errMsg, "", "");

                            // Recording the pair in lsScopeId means later passes, including the
                            // final centre pass, skip this branch and item.
                            if (itemInfo != null && itemInfo.ItemStatus != "2")
                            {
                                //已配送商品的商品不重复配送
                                lsScopeId.Add(new string[] { BranchId, ItemId });

                                EntryInfo = new DeliveryEntry();
                                EntryInfo.SheetId = EntityInfo.Id;
                                EntryInfo.ItemId = ItemId;
                                EntryInfo.Barcode = itemInfo.Barcode;
                                // The requested quantity is converted back to delivery units the
                                // same way as DeliveryQty.
                                EntryInfo.EnquiryQty = BaseUtil.VarToFloat(drItem["EnquiryQty_" + BranchId]) / BaseUtil.VarToFloat(drItem["DeliveryUnitFactor"]);
                                EntryInfo.DeliveryQty = DeliveryQty;

                                EntryInfo.ItemName = itemInfo.Name;
                                EntryInfo.UnitId = itemInfo.UnitId;
                                EntryInfo.ItemShelfId = BaseUtil.VarToStr(itemInfo.ItemShelfId);

                                EntryInfo.UnitFactor = BaseUtil.VarToFloat(drItem["DeliveryUnitFactor"]);
                                // ActualQty is in base units. With 2 delivery units and factor 6
                                // it is 12, and the price and cost amounts are computed from it.
                                EntryInfo.ActualQty = Convert.ToDouble(EntryInfo.DeliveryQty * EntryInfo.UnitFactor);
                                EntryInfo.ActualPrice = itemInfo.ActualPrice;
                                EntryInfo.SubAmt = EntryInfo.ActualQty * EntryInfo.ActualPrice;
                                EntryInfo.CostPrice = itemInfo.CostPrice;
                                EntryInfo.CostAmt = EntryInfo.ActualQty * EntryInfo.CostPrice;
                                EntryInfo.RetailPrice = itemInfo.RetailPrice;
                                EntryInfo.CRetailSubAmt = EntryInfo.ActualQty * itemInfo.RetailPrice;

                                EntryInfo.TaxRate = itemInfo.PurchaseTaxRate;
                                EntryInfo.InTaxRate = itemInfo.PurchaseTaxRate;

                                EntryInfo.BatchMGTFlag = itemInfo.BatchMGTFlag;
                                // A batch id is fetched from the shipping branch only for
                                // batch-managed items. Other items get "".
                                EntryInfo.BatchId = (itemInfo.BatchMGTFlag == "1")?EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Get", mBranchId, ItemId):"";
                                EntryInfo.Memo = vouchers.Length>0 ? vouchers[0]["Memo"].ToString() : "";
                                EntryInfo.Sequence = Sequence;

                                // PieceQty is filled only when the whole-multiple setting is off.
                                if(!chk_UnitFactor)
                                {
                                    EntryInfo.PieceQty = EntryInfo.DeliveryQty;
                                }
                                amt += EntryInfo.SubAmt;  // 累加后得到总额
                                EntityInfo.Details.Add(EntryInfo);
                                Sequence += 1;
                            }
                        }
                    }

                    // Sheets with no lines are neither saved nor reported.
                    if (EntityInfo.Details.Count > 0)
                    {
                        EntityInfo.Amount = amt;
                        EntityList.Add(EntityInfo);
                        _deliveryList.Add(EntityInfo.Id);
                    }
                }
            }
            // All sheets from every pass are inserted in one call after the loops. An exception
            // before this point inserts none of them.
            EntityBiz<DeliveryMasterBiz, DeliveryMaster>.Proxy.ListInsert(EntityList);
        }

        /// <summary>
        /// 生成采购单
        /// </summary>
        /// <param name="dt">配送汇总数据源</param>
        /// <param name="EnquiryInfo">原始要货明细数据源</param>
        /// <param name="_orderList">采购单集合</param>
        private void GeneratePurchaseOrder(string DCBranchId, DataTable dt, DataTable EnquiryInfo, ref List<string> _orderList)
        {
            //0.取数据并建立区域库存商品关系Datatable

            DataView rs = EnquiryInfo.DefaultView;
            // Filtering EnquiryInfo's DefaultView changes that shared view. After this method
            // returns, the view is left filtered to DirectFlag '1'.
            rs.RowFilter = "DirectFlag='0'";   // 要货明细表
            DataTable dtOne = rs.ToTable();    // 不直送的商品
            rs.RowFilter = "DirectFlag='1'";   // 要货明细表
            // Non-direct rows produce purchase orders for the centre. Direct rows produce supplier
            // direct-delivery sheets that carry each receiving branch.
            DataTable dtDual = rs.ToTable();   // 直送的商品

            #region //合同采购

            // 统一功能编号用于取单号
            if (dtOne.Rows.Count > 0)
            {
                DataView dtView = dtOne.DefaultView;
                // One purchase order is made per distinct supplier among the non-direct rows.
                DataTable tabSupplier = dtView.ToTable(true, new string[] { "SupplierId" });
                DataTable tabSummary = dtView.ToTable(true, new string[] { "Id", "SupplierId" });
                // Distinct (item, supplier, status) rows are the candidate order lines for each
                // supplier.
                DataTable tabDetail = dtView.ToTable(true, new string[] { "ItemId", "SupplierId", "ItemStatus" });

                // The validity day count is read once and added to the current time for each
                // order.
                string SaveLimitDays = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Order_ValidDays", Sess.User.OrganNo).Value;
                // 单据编号
                string seqerr = string.Empty;
                // 商品Id
                string ItemId = string.Empty;

                //1.根据供应商列遍历生成采购单
                foreach (DataRow drSupp in tabSupplier.Rows)
                {
                    double amt = 0;  // 记录总金额需要累加
                    string SupplierId = drSupp["SupplierId"].ToString().Trim();
                    // Collects the request ids that involve this supplier. They are stored
                    // comma-joined as VoucherId and in the memo.
                    List<string> cols = tabSummary.Select("SupplierId='" + SupplierId + "'").Select(r => r["Id"].ToString()).ToList();

                    //2.向采购单的主表插入一行数据                    
                    PurchaseOrder order = new PurchaseOrder();
                    order.BranchId = DCBranchId;
                    // 采购订货单号
                    order.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PO", DCBranchId);
                    order.VoucherId = string.Join(",", cols);
                    order.SupplierId = SupplierId;
                    order.Type = "PO";
                    // 合同采购:order.SaleWay = 'A'  自营:order.SaleWay = 'B' 联营:order.SaleWay = 'C'
                    order.SaleWay = 'A'.ToString();           // 商品的采购方式
                    order.SalesMan = Sess.User.ID;            // 所属业务员
                    order.ReceiveStatus = "0";
                    // BaseUtil.VarToInt converts the setting's text to the day count.
                    order.ValidityDate = DateTime.Now.AddDays(BaseUtil.VarToInt(SaveLimitDays));
                    order.OperId = Sess.User.ID;
                    order.OperDate = DateTime.Now;
                    order.OperBranchId = Sess.User.OperBranchId;
                    order.ApproveFlag = false;
                    order.EffectFlag = false;
                    order.Memo = "由配送汇总自动生成,原始单号：" + order.VoucherId;
                    int Sequence = 1;  // 行序号

                    //3.根据汇总列遍历向采购单明细插入数据
                    foreach (DataRow drSum in tabDetail.Select("SupplierId='" + SupplierId + "'"))
                    {
                        // Only items whose status is "0" or "3" are ordered.
                        if (drSum["ItemStatus"].ToString().Trim() == "0" || drSum["ItemStatus"].ToString().Trim() == "3")
                        {
                            ItemId = drSum["ItemId"].ToString().Trim();
                            // An item missing from the posted grid is skipped, for example one
                            // that was removed on the page.
                            DataRow[] subDr = dt.Select("ItemId='" + ItemId + "'");
                            if (subDr.Length <= 0)
                            {
                                continue;
                            }

                            ItemProc itemInfo = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PO", Sess.User.ID, Sess.User.OperBranchId, DCBranchId, null, SupplierId, null, ItemId, "0", 0, out seqerr, "", "");

                            if (itemInfo == null)
                            {
                                continue;
                            }

                            // The quantity comes from the grid's ItemSubPurchaseQty, meaning the
                            // direct demand plus the stock shortfall from RebuiltTable, divided by
                            // the item's purchase unit factor. Zero quantities add no line.
                            double PurchaseQty = Convert.ToDouble(subDr[0]["ItemSubPurchaseQty"].ToString()) / itemInfo.UnitFactor;  // 采购数量
                            if (BaseUtil.Dequal(PurchaseQty, 0.0))
                            {
                                continue;
                            }

                            PurchaseOrderEntry entry = new PurchaseOrderEntry();
                            entry.PurchaseQty = PurchaseQty;
                            entry.ItemId = ItemId;
                            entry.Barcode = itemInfo.Barcode;
                            entry.ActualPrice = itemInfo.PurchasePrice;
                            entry.HidActualPrice = entry.ActualPrice;
                            // 最小单位数量 = 采购数量 * 采购规格(1、采购数量转成最小单位)
                            entry.ActualQty = Convert.ToDouble(entry.PurchaseQty * itemInfo.UnitFactor);
                            entry.SubAmt = entry.ActualQty * entry.ActualPrice;
                            amt += entry.SubAmt;  // 累加后得到总额

                            entry.SheetId = order.Id;
                            // item information
                            entry.UnitId = itemInfo.UnitId;
                            entry.UnitFactor = itemInfo.UnitFactor;
                            //商品进项税
                            entry.TaxRate = itemInfo.PurchaseTaxRate;

                            entry.Sequence = Sequence;

                            // Checks whether the item is on promotion for purchases at the centre,
                            // and stores the result as "1" or "0".
                            bool IsPromotionFlagOnPurchase = EntityBiz<AutoPurchaseHelpBiz, AutoPurchaseHelp>.Proxy.IsPromotionFlagOnPurchase(BaseUtil.VarToStr(ItemId), BaseUtil.VarToStr(itemInfo.Barcode), BaseUtil.VarToStr(DCBranchId));
                            entry.PromotionFlag = IsPromotionFlagOnPurchase ? "1" : "0";
                            order.Details.Add(entry);
                            Sequence += 1;
                        }
                    }
                    // Each non-empty order is inserted right away, one supplier at a time, and its
                    // id is added to the result list.
                    if (order.Details.Count > 0)
                    {
                        order.Amount = amt;
                        EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.Insert(order);
                        _orderList.Add(order.Id);
                    }
                }
            }

            #endregion

            #region //直送采购

            // Direct-supply rows are grouped the same way, but each line also keeps the receiving
            // branch.
            if (dtDual.Rows.Count > 0)
            {
                DataView dtView = dtDual.DefaultView;
                DataTable tabSupplier = dtView.ToTable(true, new string[] { "SupplierId" });
                DataTable tabSummary = dtView.ToTable(true, new string[] { "Id", "SupplierId" });
                // BranchId is part of the distinct key, so one item can appear once per receiving
                // branch on the same supplier sheet.
                DataTable tabDetail = dtView.ToTable(true, new string[] { "ItemId", "SupplierId", "BranchId", "ItemStatus" });

                string SaveLimitDays = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Order_ValidDays", Sess.User.OrganNo).Value;
                // 单据编号
                string seqerr = string.Empty;

                //1.根据供应商列遍历生成到货单
                foreach (DataRow drSupp in tabSupplier.Rows)
                {
                    double amt = 0;  // 记录总金额需要累加
                    string SupplierId = drSupp["SupplierId"].ToString().Trim();
                    // Request ids for this supplier among the direct rows only.
                    List<string> cols = tabSummary.Select("SupplierId='" + SupplierId + "'").Select(r => r["Id"].ToString()).ToList();

                    //2.向采购单的主表插入一行数据                    
                    SupplierDelivery zhandf = new SupplierDelivery();
                    // 供应商直送订货单号
                    zhandf.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PZ", DCBranchId);
                    zhandf.Type = "PZ";
                    zhandf.VoucherId = string.Join(",", cols);
                    zhandf.SupplierId = SupplierId;
                    // 合同采购:order.SaleWay = 'A'  自营:order.SaleWay = 'B' 联营:order.SaleWay = 'C'
                    zhandf.SaleWay = 'A'.ToString();         // 商品的采购方式
                    zhandf.SalesMan = Sess.User.ID;           // 所属业务员
                    zhandf.ReceiveStatus = "0";
                    zhandf.ValidityDate = DateTime.Now.AddDays(BaseUtil.VarToInt(SaveLimitDays));
                    zhandf.OperId = Sess.User.ID;
                    zhandf.OperDate = DateTime.Now;
                    zhandf.OperBranchId = Sess.User.OperBranchId;
                    zhandf.ApproveFlag = false;
                    zhandf.EffectFlag = false;
                    zhandf.Memo = "由配送汇总自动生成,原始单号：" + zhandf.VoucherId;
                    int Sequence = 1;  // 行序号

                    //3.根据汇总列遍历向采购单明细插入数据
                    DataRow[] rows=tabDetail.Select("SupplierId='" + SupplierId + "'");
                    foreach (DataRow drSum in rows)
                    {
                        // Only status "0" is handled here. The contract section above also accepts
                        // "3".
                        if (drSum["ItemStatus"].ToString().Trim() == "0")
                        {
                            string ItemId = drSum["ItemId"].ToString().Trim();
                            string BranchId = drSum["BranchId"].ToString().Trim();
                            // The grid is used only to check that the item is present. The
                            // quantity itself comes from the source rows.
                            DataRow[] tempRows = dt.Select("ItemId='" + ItemId + "'");
                            if (tempRows.Length <= 0)
                            {
                                continue;
                            }

                            ItemProc itemInfo = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PO", Sess.User.ID, Sess.User.OperBranchId, null,null, SupplierId, null, ItemId.Trim(), "0", 0, out seqerr, "", "");

                            if (itemInfo == null)
                            {
                                continue;
                            }
                            // Sums ActualQty over the direct rows for this item, supplier and
                            // branch, then divides by the purchase factor. For example, 24 with
                            // factor 6 gives 4.
                            double PurchaseQty = BaseUtil.VarToFloat(dtDual.Compute("SUM([ActualQty])", 
                                 "ItemId='"+ItemId+"' and SupplierId='"+SupplierId+"' and BranchId='"+BranchId+"' and ItemStatus='0'")) / itemInfo.UnitFactor;  // 采购数量
                            if (BaseUtil.Dequal(PurchaseQty, 0.0))
                            {
                                continue;
                            }

                            SupplierDeliveryEntry detail = new SupplierDeliveryEntry();

                            detail.ItemId = ItemId;
                            detail.Barcode = itemInfo.Barcode;
                            detail.BranchId = BranchId;
                            detail.ActualPrice = itemInfo.PurchasePrice;
                            detail.HidActualPrice = detail.ActualPrice;
                            detail.PurchaseQty = PurchaseQty;
                            // The base-unit quantity is rebuilt from the purchase quantity, so it
                            // equals the summed ActualQty when UnitFactor is non-zero.
                            detail.ActualQty = detail.PurchaseQty * itemInfo.UnitFactor;  //最小单位数量 = 采购数量 * 采购规格(采购数量转成最小单位)
                            detail.SubAmt = detail.ActualQty * detail.ActualPrice;
                            amt += detail.SubAmt;  // 累加后得到总额

                            detail.SheetId = zhandf.Id;
                            // item information
                            detail.UnitId = itemInfo.UnitId;
                            detail.UnitFactor = itemInfo.UnitFactor;
                            detail.TaxRate = itemInfo.PurchaseTaxRate;

                            detail.Sequence = Sequence;
                            zhandf.Details.Add(detail);
                            Sequence += 1;
                        }
                    }

                    // Direct-delivery sheets also go into _orderList, so Save counts them with the
                    // purchase orders.
                    if (zhandf.Details.Count > 0)
                    {
                        zhandf.Amount = amt;
                        EntityBiz<SupplierDeliveryBiz, SupplierDelivery>.Proxy.Insert(zhandf);
                        _orderList.Add(zhandf.Id);
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// Full path of the current user's draft file. It is shared by GetInfo, StepNextClick,
        /// SaveDraft, DeleteDraft and Save.
        /// </summary>
        public string JsonPath
        {
            get
            {
                // The relative folder name is resolved by Server.MapPath against the current
                // request. The folder is created the first time it is needed.
                string path = HttpContext.Current.Server.MapPath(@"DeliveryJson");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // One file per user id, so each user has a single draft that every write replaces.
                return Path.Combine(path, Sess.User.ID + ".json"); //保存为用户ID的草稿
            }
        }

        /// <summary>
        /// 导出要货明细Excel功能函数
        ///
        /// </summary>
        /// <param name="entityNew">配送汇总数据</param>
        /// <returns>导出excel文件的响应消息</returns>
        public HttpResponseMessage ExportExcelDetail(dynamic entityNew)
        {
            // Builds an Excel file from the posted grid. It adds a totals row, fixed columns
            // followed by two columns per branch, and a text line describing the query condition.
            string sheetTitle = "配送汇总";
            ExcelExporter exp = new ExcelExporter();

            string Json = JsonConvert.SerializeObject(entityNew);
            DeliverySummary buyDraft = new DeliverySummary();
            if (!string.IsNullOrEmpty(Json))
            {
                buyDraft = JsonConvert.DeserializeObject<DeliverySummary>(Json);
            }

            // Both tables are round-tripped through JSON to get typed DataTables with named
            // columns.
            DataTable dtItem = (DataTable)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(buyDraft.ItemData), typeof(DataTable));
            DataTable dtBranch = (DataTable)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(buyDraft.BranchData), typeof(DataTable));

            // Clone copies the columns but no rows, so the totals row has every column of the
            // grid.
            DataTable totalData = dtItem.Clone();//定义底部合计行数据
            DataRow dr = totalData.NewRow();
            for (int i = 0; i < dtItem.Rows.Count; i++)
            {
                // Each subtotal and per-branch column is added into the single totals row across
                // all item rows.
                dr["ItemSubEnquiryQty"] = BaseUtil.VarToFloat(dr["ItemSubEnquiryQty"]) + BaseUtil.VarToFloat(dtItem.Rows[i]["ItemSubEnquiryQty"]);
                dr["ItemSubPurchaseQty"] = BaseUtil.VarToFloat(dr["ItemSubPurchaseQty"]) + BaseUtil.VarToFloat(dtItem.Rows[i]["ItemSubPurchaseQty"]);
                dr["ItemSubDeliveryQty"] = BaseUtil.VarToFloat(dr["ItemSubDeliveryQty"]) + BaseUtil.VarToFloat(dtItem.Rows[i]["ItemSubDeliveryQty"]);
                for (int j = 0; j < dtBranch.Rows.Count; j++)
                {
                    DataRow row = dtBranch.Rows[j];
                    string EQuantity = "EnquiryQty_" + row["BranchId"].ToString();
                    string DQuantity = "DeliveryQty_" + row["BranchId"].ToString();

                    dr[EQuantity] = BaseUtil.VarToFloat(dr[EQuantity]) + BaseUtil.VarToFloat(dtItem.Rows[i][EQuantity]);
                    dr[DQuantity] = BaseUtil.VarToFloat(dr[DQuantity]) + BaseUtil.VarToFloat(dtItem.Rows[i][DQuantity]);
                }
            }
            // The totals row is passed separately as TotalData rather than added to the exported
            // rows.
            totalData.Rows.Add(dr);

            // 导出时的数量和金额精度设置
            int qfractionDigits = Sess.User.SystemQuantityPrecision;
            // Format strings such as "f2" follow the user's quantity and price precision settings.
            string qfFormat = "f" + qfractionDigits;
            int ffractionDigits = Sess.User.SystemPricePrecision;
            string pfFormat = "f" + ffractionDigits;

            List<ExportColumn> exportColumns = new List<ExportColumn>();
            // The fixed columns use indices −1 to 12. The sequence number column at −1 goes with
            // AppendIndex below.
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = -1, Align = "center", Caption = "序号", Caption2 = "", Name = "_index__", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 0, Align = "center", Caption = "商品编码", Caption2 = "", Name = "ItemId", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 1, Align = "center", Caption = "国际条码", Caption2 = "", Name = "Barcode", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 2, Align = "center", Caption = "商品名称", Caption2 = "", Name = "ItemName", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 3, Align = "center", Caption = "单位", Caption2 = "", Name = "UnitName", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 4, Align = "center", Caption = "规格", Caption2 = "", Name = "Size", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = 5, Align = "center", Caption = "进价", Caption2 = "", Name = "PurchasePrice", Visible = true, FormatString = pfFormat });
            exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = 6, Align = "center", Caption = "零售价", Caption2 = "", Name = "RetailPrice", Visible = true, FormatString = pfFormat });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 7, Align = "center", Caption = "商品类别", Caption2 = "", Name = "ClsName", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "string", Index = 8, Align = "center", Caption = "供应商", Caption2 = "", Name = "SupplierName", Visible = true });
            exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = 9, Align = "center", Caption = "商品库存", Caption2 = "", Name = "StockQty", Visible = true, FormatString = qfFormat });
            exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = 10, Align = "center", Caption = "要货小计", Caption2 = "", Name = "ItemSubEnquiryQty", Visible = true, FormatString = qfFormat, AggrMode = "123" });
            exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = 11, Align = "center", Caption = "采购数量", Caption2 = "", Name = "ItemSubPurchaseQty", Visible = true, FormatString = qfFormat, AggrMode = "123" });
            exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = 12, Align = "center", Caption = "配送汇总", Caption2 = "", Name = "ItemSubDeliveryQty", Visible = true, FormatString = qfFormat, AggrMode = "123" });

            // Each branch gets two adjacent columns after the fixed ones. Branch i uses indices
            // 13+2i and 14+2i, so the first branch uses 13 and 14 and the second uses 15 and 16.
            for (int i = 0; i < dtBranch.Rows.Count; i++)
            {
                DataRow row = dtBranch.Rows[i];
                // Caption2 holds the branch name, so each pair of columns sits under its branch.
                exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = (2 * i) + 13, Align = "center", Caption = "要货数量", Caption2 = row["BranchName"].ToString(), Name = "EnquiryQty_" + row["BranchId"].ToString(), Visible = true, FormatString = qfFormat, AggrMode = "123" });
                exportColumns.Add(new ExportColumn { ColDataType = "decimal", Index = (2 * i) + 14, Align = "center", Caption = "配送数量", Caption2 = row["BranchName"].ToString(), Name = "DeliveryQty_" + row["BranchId"].ToString(), Visible = true, FormatString = qfFormat, AggrMode = "123" });
            }

            // Builds the condition line shown in the export. Parts are added only when their
            // values are present.
            string strQueryStr = "";
            strQueryStr += "  配送中心:[" + buyDraft.Condition.DCBranchId + "]" + buyDraft.Condition.DCBranchName;
            strQueryStr += string.IsNullOrEmpty(buyDraft.Condition.yhBranchIds) ? "" : ";要货机构:" + GetYhBranches(buyDraft.Condition.yhBranchIds);
            // The request date range is shown only when DeliveryDateFlag is "0". The delivery day
            // is shown only when it is "1".
            strQueryStr += buyDraft.Condition.DeliveryDateFlag == "0" && !string.IsNullOrEmpty(buyDraft.Condition.OperDateFrom) ? ";要货起始时间:" + buyDraft.Condition.OperDateFrom : "";
            // The end date is joined with ',' after a start date, or with ';' when there is no
            // start date.
            strQueryStr += buyDraft.Condition.DeliveryDateFlag == "0" && !string.IsNullOrEmpty(buyDraft.Condition.OperDateTo) ? (string.IsNullOrEmpty(buyDraft.Condition.OperDateFrom) ? ";" : ",") + "要货结束时间:" + buyDraft.Condition.OperDateTo : "";
            strQueryStr += buyDraft.Condition.DeliveryDateFlag == "1" && !string.IsNullOrEmpty(buyDraft.Condition.DeliveryDate) ? "配送日:" + buyDraft.Condition.DeliveryDate : "";
            strQueryStr += string.IsNullOrEmpty(buyDraft.Condition.ItemClsId) ? "" : ";商品类别:" + GetItemCls(buyDraft.Condition.ItemClsId);
            strQueryStr += ";未配送完的要货单,是否可以继续配送:" + (buyDraft.Condition.UnfinishedSheet_Delivery_Flag == 1 ? "是" : "否");

            // The exporter gets the item rows, the column layout, the totals row and the header
            // details in one call.
            Stream excelStream = exp.GetExcelStream(dtItem, exportColumns, new ExcelFormat
            {
                TotalData = totalData,
                Title = sheetTitle,
                OperName = Sess.User.Name,
                AppendIndex = true,
                QueryParamStr = strQueryStr
            });

            var response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new StreamContent(excelStream);
            response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/vnd.ms-excel");
            // The file name is URL-encoded as UTF-8 so the Chinese title survives in the header.
            response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(sheetTitle + ".xlsx", System.Text.Encoding.UTF8)
            };
            return response;
        }

        /// <summary>
        /// Turns a branch id list into display text "[id]name,[id]name", returning "" when no
        /// branch matches.
        /// </summary>
        private string GetYhBranches(string YhBranchIds)
        {
            // Both ';' and ',' act as separators. A trailing ';' leaves an empty id that is simply
            // quoted as ''.
            string[] yhBranchList = YhBranchIds.Replace(";", ",").Split(',');
            DataTable dtCls = EntityBiz<BranchBiz, Branch>.Proxy.GetBranchesByIds("'" + string.Join("','", yhBranchList.Select(s => s.Replace("'", "''"))) + "'");
            string strOut = "";
            // The join builds a quoted list with inner quotes doubled. For example, "B1;B2"
            // becomes "'B1','B2'", and the rows give "[B1]Name1,[B2]Name2" once the final comma is
            // removed.
            if (dtCls.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCls.Rows)
                {
                    strOut += "[" + dr["Id"].ToString().Trim() + "]" + dr["Name"].ToString().Trim() + ",";
                }
                // Removes the trailing comma. This is reached only when at least one row was
                // appended.
                strOut = strOut.Remove(strOut.Length - 1, 1);
            }
            return strOut;
        }

        /// <summary>
        /// Same approach for item categories: ids are split on ';' only, and the result is
        /// "[id]name" text joined with commas, or "" when nothing matches.
        /// </summary>
        private string GetItemCls(string clsIds)
        {
            string[] clslist = clsIds.Split(';');
            DataTable dtYhBranch = EntityBiz<ItemClsBiz, ItemCls>.Proxy.GetItemClsByIds("'" + string.Join("','", clslist.Select(s => s.Replace("'", "''"))) + "'");
            string strYhOut = "";
            if (dtYhBranch.Rows.Count > 0)
            {
                foreach (DataRow dr in dtYhBranch.Rows)
                {
                    strYhOut += "[" + dr["Id"].ToString().Trim() + "]" + dr["Name"].ToString().Trim() + ",";
                }
                strYhOut = strYhOut.Remove(strYhOut.Length - 1, 1);
            }
            return strYhOut;
        }
    }
}
