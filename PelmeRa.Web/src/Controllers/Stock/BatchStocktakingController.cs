/*
 * Backs the web pages for batch stocktaking sheets of type "BP" by filling in the hooks of the
 * shared sheet page controller: list filtering, page settings, defaults for new sheets, numbering
 * on save, validation and approval. Validation rejects a sheet if a memo is too long or if any
 * detail row has SellWay "B". A second group of POST and lookup methods supports quick
 * stocktaking: finding an unapproved sheet for a branch, turning a scanned item string into
 * computed detail rows, feeding the item picker, and reading the current stock of one item batch.
 * Operator, branch and precision values come from the logged-in user on Sess.User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using LanteTec.Bll;
using BelneFen;
using PelmeRa.Web.Controllers;
using System.Data;
using System.Text;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Stock
{
    public class BatchStocktakingController : Page.SheetPageController<BatchStocktaking>
    {
        protected override String GetFuncId()
        {
            return "0817";
        }

        /// <summary>
        /// Builds the SQL WHERE fragment for the sheet list, starting from " 1=1 " so each
        /// condition can be appended with "and"; with a null query object no condition is added.
        /// </summary>
        protected override String OnSqlFilter(dynamic obj)
        {
            String sql_filter = " 1=1 ";

            // 根据网页条件设置查询过滤
            if (obj != null)
            {
                String str_OperDateFrom = "";
                String str_OperDateTo = "";
                // 解析参数串
                foreach (KeyValuePair<string, JToken> jp in (JObject)obj)
                {
                    // The date bounds are only collected inside the loop and turned into one range
                    // condition after all keys are read.
                    if (jp.Key == "OperDateFrom") str_OperDateFrom = jp.Value.ToString();
                    else if (jp.Key == "OperDateTo") str_OperDateTo = jp.Value.ToString();
                    else if (jp.Key == "Id") SqlUtil.AndQDoubleLike(ref sql_filter, "a.Id", BaseUtil.VarToStr(jp.Value));
                    else if (jp.Key == "BranchId") SqlUtil.AndQSame(ref sql_filter, "a.BranchId", BaseUtil.VarToStr(jp.Value));
                    else if (jp.Key == "OperId") SqlUtil.AndQSame(ref sql_filter, "a.OperId", BaseUtil.VarToStr(jp.Value));
                    else if (jp.Key == "ApproveFlag") SqlUtil.AndQSame(ref sql_filter, "a.ApproveFlag", BaseUtil.VarToStr(jp.Value));
                    else if (Regex.IsMatch(jp.Key, "^\\w+$")) SqlUtil.AndQDoubleLike(ref sql_filter, "a." + jp.Key, BaseUtil.VarToStr(jp.Value));
                }
                DateTime dt_from;
                DateTime dt_to;
                // Missing bounds default to 2000-01-01 and ten years after today, so a query with
                // neither date still gets a date range covering all practical sheets.
                dt_from = string.IsNullOrEmpty(str_OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(str_OperDateFrom);
                dt_to = string.IsNullOrEmpty(str_OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(str_OperDateTo);
                SqlUtil.AndQSmallDate(ref sql_filter, "a.operDate", dt_from.ToString("yyyy-MM-dd"), dt_to.ToString("yyyy-MM-dd"));
            }

            return sql_filter;
        }

        /// <summary>
        /// Passes the user's default query day range to the list page.
        /// </summary>
        protected override Object OnLoadListPage()
        {
            return new
            {
                DaysCustomBegin = user.SheetQueryDaysBegin,
                DaysCustomEnd = user.SheetQueryDaysEnd
            };
        }

        /// <summary>
        /// Tells the edit page whether to hide cost prices and how many decimals to show for
        /// quantities.
        /// </summary>
        protected override Object OnLoadPage(BatchStocktaking entity)
        {
            return new
            {
                FlagHideCostPrice = Sess.User.HideCostPriceFlag,
                SystemQuantityPrecision = Sess.User.SystemQuantityPrecision
            };
        }

        /// <summary>
        /// A new sheet starts with the current user as operator, the user's organ number as
        /// operating branch and the current time as the operation date.
        /// </summary>
        protected override void OnNewEntity(BatchStocktaking entity)
        {
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
        }

        protected override void OnLoadEntity(BatchStocktaking entity)
        {
        }

        /// <summary>
        /// Runs only for new sheets, so editing an existing sheet keeps its number; the number
        /// comes from MiscBiz with prefix "BP" for the user's organ.
        /// </summary>
        protected override void OnSaveEntity(BatchStocktaking entity)
        {
            // 新订单
            if (entity.IsNewEntity)
            {
                // 得到新编号
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("BP", Sess.User.OrganNo);
                entity.Type = "BP";
            }
        }

        /// <summary>
        /// Checks run in order and the first failure returns Status 0 with its message: sheet memo
        /// length, detail memo lengths, detail rows with SellWay "B", then other unapproved sheets
        /// for the same branch.
        /// </summary>
        protected override ObjResult OnValidate(BatchStocktaking entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过50位字符（50个汉字）！";
                return result;
            }
            // 检验明细数据有效性
            if (entity.Details.AsEnumerable().Where(row => !WebUI.LenValidate(row.Memo, 100)).Count() > 0)
            {

                result.Msg = "单据明细中【备注】内容长度不能超过50位字符。";
                return result;
            }

            // Rows with SellWay "B" are collected so that the message lists every offending item,
            // not just the first.
            var listBatchMgt = entity.Details.AsEnumerable().Where(row => Equals(row.SellWay, "B")).ToList();
            if (listBatchMgt.Count() > 0) {
                string rest = string.Empty;
                foreach (var item in listBatchMgt)
                {
                    // Each item is written as "[ItemId]ItemName、", and the trailing separator is
                    // trimmed below, e.g. two items give "[1001]A、[1002]B".
                    rest += string.Format("[{0}]{1}、",item.ItemId,item.ItemName);
                }
                result.Msg = "商品[" + rest.TrimEnd('、') + "是联营商品不能进行快速盘点。";
                return result;
            }
            //非新增，排除当前记录
            if (!String.IsNullOrEmpty(entity.BranchId))
            {
                EntityParams param = new EntityParams();
                if (entity.IsNewEntity)
                {
                    // A new sheet is compared against all unapproved sheets of the branch; an
                    // edited sheet is excluded from its own check by Id.
                    param.SqlFilter = " a.BranchId = '" + EscapeSql(entity.BranchId) + "' and a.ApproveFlag <> 1  ";
                }
                else {
                    param.SqlFilter = " a.BranchId = '" + EscapeSql(entity.BranchId) + "' and a.ApproveFlag <> 1 and a.Id !='" + EscapeSql(entity.Id.Trim()) + "'";
                }
                List<BatchStocktaking> existList = BatchStocktakingBiz.Proxy.ListByParams(param);
                if (existList.Count > 0)
                {
                    StringBuilder exceptMsg = new StringBuilder();
                    exceptMsg.AppendLine("机构/仓库" + entity.BranchName + "存在未审核的批次商品盘点单:");
                    foreach (BatchStocktaking item in existList)
                    {
                        exceptMsg.AppendLine(item.Id);                        
                    }
                    result.Msg = exceptMsg.ToString();
                }
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Approves the sheet through BatchStocktakingBiz with the current user as approver and
        /// reports Status 1.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            BatchStocktakingBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }
        #region 快速盘点

        [HttpPost]
        public object BranchNext(dynamic obj)
        {
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            string branchId = obj.branchId;
            if (String.IsNullOrEmpty(branchId)) {               
                result.Msg = "没有盘点仓库";
            }
            else{
                EntityParams param = new EntityParams();
                param.SqlFilter = " a.BranchId = '" + EscapeSql(branchId) + "' and a.ApproveFlag <> 1  ";
                List<BatchStocktaking> existList = BatchStocktakingBiz.Proxy.ListByParams(param);
                if (existList.Count >0) {
                    result.Status = 0;
                    result.Data = existList[0].Id;
                }
            }            

            return result;
        }

        /// <summary>
        /// Each call starts from a new empty table, so the returned rows hold only the items parsed
        /// from this request's Id string.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return this.GetItemBySheetType(dt, sheetType, id, param);
        }
        /// <summary>
        /// 检测商品，并返回数据集
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType"></param>
        /// <param name="str_item">组合号，如果有零售价 22#零售价</param>
        /// <param name="param"></param> 
        /// <returns></returns>
        protected ObjResult GetItemBySheetType(DataTable dt, String sheetType, String str_item, dynamic param)
        {
            var branchId = BaseUtil.VarToStr(param.BranchId);
            StringBuilder msg = new StringBuilder();
            // 多个的用分号分隔，可以采用“#成本价”或“$数量”，如10001#12000.00;10002#2500.50
            string[] str_items = str_item.Split(';');
            for (int i = 0; i < str_items.Length; i++)
            {
                double countedQty = 0; //传入的数量
                if (BaseUtil.VarToStr(str_items[i]) != "" && str_items[i].IndexOf('#') > -1)
                {
                    // IndexOf('$') > 0 requires at least one character before '$', so a bare "$5"
                    // after '#' leaves the quantity at 0.
                    if (str_items[i].Split('#')[1].IndexOf('$') > 0)
                    {
                        countedQty = BaseUtil.VarToFloat(str_items[i].Split('#')[1].Split('$')[1]); //传入的数量
                    }
                    str_items[i] = str_items[i].Split('#')[0];
                }
                // Also handles "item$qty" without '#'; after the '#' branch the string is already
                // cut back to the item code, so a quantity is never read twice.
                if (str_items[i].IndexOf('$') > 0)
                {
                    countedQty = BaseUtil.VarToFloat(str_items[i].Split('$')[1]); //传入的数量
                    str_items[i] = str_items[i].Split('$')[0];
                }
                if (BaseUtil.VarToStr(str_items[i]) != "")
                {
                    string rest;
                    // ItemBiz looks the code up for sheet type "BP" and the branch; a non-empty
                    // rest message means the item was rejected, and that message is collected
                    // instead of adding a row.
                    ItemProc itemProc = ItemBiz.Proxy.ItemByProc("BP", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, null, str_items[i], null, 0, out rest);
                    if (!string.IsNullOrEmpty(rest) && rest != "")
                    {
                        msg.Append(rest);
                    }
                    else
                    {
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = itemProc.Id;
                        dr["Barcode"] = itemProc.Barcode;
                        dr["ItemName"] = itemProc.Name;
                        //商品形态
                        dr["UnitId"] = itemProc.UnitId;
                        dr["UnitName"] = itemProc.UnitName;
                        dr["Size"] = itemProc.Size;
                        // Quick stocktaking always counts in base units, so UnitFactor is 1 and
                        // system quantity starts at 0.
                        dr["UnitFactor"] = 1;
                        dr["ActualQty"] = 0;
                        dr["StocktakingQty"] = countedQty;
                        //成本价
                        dr["CostPrice"] = itemProc.CostPrice;
                        //系统数量
                        dr["SystemQty"] = 0;
                        //盈亏数量
                        dr["BalanceQty"] = 0;
                        //盈亏金额
                        dr["BalanceAmount"] = Convert.ToDecimal(dr["BalanceQty"]) * Convert.ToDecimal(dr["CostPrice"]);
                        dr["BatchId"] = "";
                        dr["Memo"] = "";
                        dr["CRetailPrice"] = itemProc.RetailPrice;
                        dr["CRetailSubAmt"] = Convert.ToDecimal(dr["StocktakingQty"]) * Convert.ToDecimal(dr["CRetailPrice"]);
                        dt.Rows.Add(dr);

                        // After each added row, every non-deleted row is recomputed. Example:
                        // StocktakingQty 5, UnitFactor 1, SystemQty 0, CostPrice 2.5 gives
                        // ActualQty 5, BalanceQty 5, BalanceAmount 12.5 and CostAmt 12.5.
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            DataRow row = dt.Rows[j];
                            if (row.RowState != DataRowState.Deleted)
                            {
                                row["ActualQty"] = BaseUtil.VarToFloat(row["StocktakingQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]);
                                row["BalanceQty"] = BaseUtil.VarToFloat(row["ActualQty"]) - BaseUtil.VarToFloat(row["SystemQty"]);
                                row["BalanceAmount"] = Convert.ToDecimal(row["BalanceQty"]) * Convert.ToDecimal(row["CostPrice"]);
                                row["CRetailSubAmt"] = BaseUtil.VarToFloat(row["StocktakingQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]) * BaseUtil.VarToFloat(row["CRetailPrice"]);
                                row["CostAmt"] = BaseUtil.VarToFloat(row["StocktakingQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]) * BaseUtil.VarToFloat(row["CostPrice"]);
                            }
                        }
                    }
                }
            }
            // Messages from rejected items are concatenated and returned together with the rows
            // that were accepted.
            return new ObjResult { Msg = msg.ToString(), Data = dt };
        }

        /// <summary>
        /// 新整单超市盘点信息源
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            string branchId = obj.Param.BranchId;
            SelectItemParams param = StrUtil.DecodeParams(
            @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>",
            typeof(SelectItemParams)) as SelectItemParams;
            EntityParams pms = new EntityParams();
            pms.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };

            pms.SqlFilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            param.SheetType = "BP";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;

            param.BranchId = BaseUtil.DecodeKeyAsStr(branchId);
            string queryId = obj.QueryParam.FieldValue;

            DataTable itemTable = ItemBiz.Proxy.GetItemIdBarcode(queryId, false, "","");
            // When the typed value resolves to exactly one item, the search is narrowed to that
            // item's barcode; otherwise the raw value is turned into SQL by Share.GetValueToSql.
            if (itemTable.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", EscapeSql(Convert.ToString(itemTable.Rows[0]["Barcode"])));
            }
            else
            {
                param.SQL = Share.GetValueToSql(queryId,"cb");
            }
            return ItemBiz.Proxy.ListItemByProc(pms.PagerInfo, param);
        }

        /// <summary>
        /// Column layout of the detail rows built by GetItemBySheetType; all columns are untyped,
        /// which is why values are converted with VarToFloat or Convert.ToDecimal before
        /// arithmetic.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[] { 
                 new DataColumn("FlowId"),new DataColumn("ItemId"),new DataColumn("Barcode"),new DataColumn("ItemName"),
                     new DataColumn("UnitId"),new DataColumn("UnitName"),new DataColumn("Size"),new DataColumn("StocktakingQty"),
                     new DataColumn("UnitFactor"),new DataColumn("ActualQty"),new DataColumn("SystemQty"),new DataColumn("CostPrice"),
                     new DataColumn("CostAmt"),new DataColumn("BalanceQty"),      
                     new DataColumn("BalanceAmount"),new DataColumn("CRetailPrice"),new DataColumn("CRetailSubAmt"), 
                 new DataColumn("BatchId"), new DataColumn("Memo")
                 ,new DataColumn("SellWay"), new DataColumn("BatchMGTFlag") });
            return dt;
        }

        [HttpPost]
        public object ItemBatchNext(dynamic obj)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string branchId = obj.branchId;
            string batchId = BaseUtil.VarToStr(obj.batchId);
            string itemId = BaseUtil.VarToStr(obj.itemId);
            if (String.IsNullOrEmpty(branchId))
            {
                result.Msg = "没有盘点仓库";
            }
            else
            {
                EntityParams param = new EntityParams();
                param.SqlFilter = " a.BatchId = '" + EscapeSql(batchId) + "' and a.ItemId = '" + EscapeSql(itemId) + "' and BranchId ='" + EscapeSql(branchId) + "' ";
                var currentStock = BatchManagementStockBiz.Proxy.SearchByParams(param);
                var systemQuantityPrecision = Sess.User.SystemQuantityPrecision;
                //小数位数
                if (currentStock != null)
                {
                    // The "f" format takes the precision as its digit count, e.g. precision 2
                    // turns 12.5 into "12.50".
                    var obQty = currentStock.StockQty.ToString("f" + systemQuantityPrecision.ToString());
                    result.Status = 1;
                    result.Data = new
                    {
                        outQty = obQty
                    };
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so a value placed inside a quoted SQL literal cannot end the
        /// literal early; null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
