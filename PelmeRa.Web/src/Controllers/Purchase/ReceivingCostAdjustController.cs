/*
 * Serves the web page for receiving cost adjustment sheets (sheet type "KJ") by overriding steps
 * of the generic SheetPageController. A list query's fields become an SQL WHERE fragment, and
 * before a save every detail's stock amount is checked against its DifferenceAmt. Saving sets the
 * sheet number, the total and the sell way, and approval goes to the business proxy. Item rows
 * come from two paths: OnGetDataById builds them through GetItemBySheetType in a table shaped by
 * GetTable, and cb_InitializeDataSource runs a narrowed item query. The Supplier, Branch and
 * receiving-note "Next" endpoints load a record and return it with an ObjResult status.
 */
using PelmeRa.Web;
using System;
using System.Collections.Generic;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using System.Data;
using System.Text;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using GalvaVio.Web;
using PelmeRa.Web.Models;
using System.Xml.Serialization;
using System.Linq;
using System.Web;
namespace PelmeRa.Web.Controllers.Purchase
{
    using Stock = PelmeRa.Model.Stock;
    /// <summary>
    /// The generic argument binds the sheet entity to ReceivingCostAdjust, and each override below
    /// supplies the KJ behaviour for one step of the base page flow.
    /// </summary>
    public class ReceivingCostAdjustController : PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.ReceivingCostAdjust>
    {
        #region IList

        protected override string GetFuncId()
        {
            return "0262";
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' literal in the hand-built
        /// SQL below, e.g. O'Neil becomes O''Neil; null comes back as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        protected override string OnSqlFilter(object obj)
        {
            // Starting with " 1=1 " lets every later clause be appended as " and ..." whether or
            // not any earlier clause was added.
            string newSqlFilter = " 1=1 ";

            string sql = "";

            //条码查询
            string Barcode = BaseUtil.VarToStr(((dynamic)obj).Barcode);
            string name = BaseUtil.VarToStr(((dynamic)obj).CPName);

            // Only one of the three branches can run; when both fields are empty no item subquery
            // is added, and when both are given the name and barcode must match on the same Item
            // row.
            if (Barcode != "" && name == "")
            {
                sql = string.Format("select a.SheetId from ReceivingCostAdjustEntry a ,Item i  where  a.ItemId=i.Id and i.Barcode like '%{0}%'", EscapeSql(Barcode));
                newSqlFilter += string.Format(" and a.Id in({0})", sql);
            }
            if (name != "" && Barcode == "")
            {
                sql = string.Format("select a.SheetId from ReceivingCostAdjustEntry a ,Item i  where  a.ItemId=i.Id and i.Name like '%{0}%'", EscapeSql(name));
                newSqlFilter += string.Format(" and a.Id in({0})", sql);
            }
            if (Barcode != "" && name != "")
            {
                sql = string.Format("select a.SheetId from ReceivingCostAdjustEntry a ,Item i  where  a.ItemId=i.Id and i.Name like '%{0}%'  and i.Barcode like '%{1}%' ", EscapeSql(name), EscapeSql(Barcode));
                newSqlFilter += string.Format(" and a.Id in({0})", sql);
            }
        

            SqlUtil.AndQDoubleLike(ref newSqlFilter, "a.Id", BaseUtil.VarToStr(((dynamic)obj).Id));

            //运营机构
            SqlUtil.AndQSame(ref newSqlFilter, "a.BranchId", BaseUtil.VarToStr(((dynamic)obj).BranchId));
            //操作员
            SqlUtil.AndQSame(ref newSqlFilter, "a.OperId", BaseUtil.VarToStr(((dynamic)obj).OperId));
            //操作日期
            string OperDateFrom = BaseUtil.VarToStr(((dynamic)obj).OperDateFrom);
            string OperDateTo = BaseUtil.VarToStr(((dynamic)obj).OperDateTo);

            // A missing bound defaults to 2000-01-01 or to ten years after today, so both dates
            // always reach AndQSmallDate; e.g. only OperDateFrom = 2023-05-01 gives a range from
            // 2023-05-01 to today plus ten years.
            DateTime DateBegin = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime DateEnd = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref newSqlFilter, "a.operDate", DateBegin.ToString("yyyy-MM-dd"), DateEnd.ToString("yyyy-MM-dd"));
            //审核状态
            SqlUtil.AndQSame(ref newSqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(((dynamic)obj).ApproveFlag));
            // The multi-stage approval fragment for this entity type and user is appended exactly
            // as returned, with no separator added here.
            newSqlFilter += PelmeRa.Bll.MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);

            // Limits the list to branches returned by Sys_Fn_Select_OperatorBranch for the current
            // user, whose id is quote-escaped before going into the literal.
            newSqlFilter = newSqlFilter + " and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('"+EscapeSql(Sess.User.ID)+"')) ";

            return newSqlFilter;
        }

        #endregion

        #region 载入单据
        protected override object OnLoadListPage()
        {
            // The user's stored query-day bounds become the list page's initial date range.
            string DateFrom = user.SheetQueryDaysBegin;
            string DateTo = user.SheetQueryDaysEnd;
            return new
            {
                DateFrom = DateFrom,
                DateTo = DateTo
            };
        }

        protected override object OnLoadPage(PelmeRa.Model.ReceivingCostAdjust entity)
        {
            // The sheet type is forced to "KJ" whatever the entity held, and HideCostPriceFlag is
            // passed so the page can hide cost prices for this user.
            entity.SheetType = "KJ";
            return new
            {
                SheetType = entity.SheetType,
                HideCostPriceFlag = Sess.User.HideCostPriceFlag
            };
        }

        #endregion

        #region 审核之后

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult() {  };
            // The two trailing arguments are passed as null; Status is set to 1 only if Approve
            // returns, so an exception from it propagates without a result.
            PelmeRa.Bll.ReceivingCostAdjustBiz.Proxy.Approve(id, Sess.User.ID, null, null);
            result.Status= 1;
            return result;
        }

        #endregion

        #region 保存验证(后台)

        protected override ObjResult OnValidate(PelmeRa.Model.ReceivingCostAdjust entity)
        {
            #region 保存之前的验证
            // Status stays 0 on every failure path and becomes 1 only after all checks pass.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            // A memo failure returns at once, before any stock lookup runs.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过1000位字符（500个汉字）！";
                return result;
            }

            #region 负库存判断
            // Messages are accumulated for every detail, so one failed save reports all offending
            // items instead of stopping at the first.
            string errMsg = string.Empty;
            string branchid = entity.BranchId;
            Branch curBranch = BranchBiz.Proxy.Load(branchid);
            foreach (ReceivingCostAdjustEntry item in entity.Details)
            {
                double stockAmtRaw = 0;
                // Bulk items in a branch whose Property is "7" or "8" get an extra check on the
                // first row of GetStockBulkItem; e.g. StockAmt 50 with DifferenceAmt -80 gives -30
                // and is rejected.
                if (PelmeRa.Bll.BulkItemBiz.Proxy.IsBulkItem(item.ItemId, 2))
                {
                    if (curBranch.Property == "7" || curBranch.Property == "8")
                    {
                        //查询出当前大仓
                        DataTable dtRaw = PelmeRa.Bll.StockBiz.Proxy.GetStockBulkItem(item.ItemId, curBranch.Id);
                        if (dtRaw != null && dtRaw.Rows.Count > 0)
                        {
                            double stockQtyRaw = BaseUtil.VarToFloat(dtRaw.Rows[0]["StockQty"].ToString());
                            stockAmtRaw = BaseUtil.VarToFloat(dtRaw.Rows[0]["StockAmt"].ToString());
                            if (stockQtyRaw < 0)
                            {
                                errMsg += string.Format("商品{0}的库存金额为负,不允许调整。", item.ItemId);
                            }
                            if (stockAmtRaw + item.DifferenceAmt < 0)
                            {
                                errMsg += string.Format("商品{0}调整后的库存金额为负,不允许调整。", item.ItemId);
                            }
                        }
                    }
                }
                // The branch stock check runs for every item, bulk or not, so a bulk item in a
                // "7"/"8" branch can add messages from both checks; the new Stock() is replaced by
                // the loaded value.
                Stock branchStock = new Stock();
                branchStock = StockBiz.Proxy.LoadByItemBranch( item.ItemId,  branchid);
                if (branchStock != null)
                {
                    double stockQty = branchStock.StockQty;
                    double stockAmt = branchStock.StockAmt;
                    if (stockAmt < 0)
                    {
                        errMsg += string.Format("商品{0}的库存金额为负,不允许调整。", item.ItemId);
                    }
                    if (stockAmt + item.DifferenceAmt < 0)
                    {
                        errMsg += string.Format("商品{0}调整后的库存金额为负,不允许调整。", item.ItemId);
                    }
                }
                else
                {
                    // With no stock row, a non-bulk item is treated as having zero stock amount,
                    // so any negative DifferenceAmt fails; a bulk item with no branch stock row
                    // adds nothing here.
                    if (!PelmeRa.Bll.BulkItemBiz.Proxy.IsBulkItem(item.ItemId, 2))
                    {
                        if (item.DifferenceAmt < 0)
                        {
                            errMsg += string.Format("商品{0}调整后的库存金额为负,不允许调整。", item.ItemId);
                        }
                    }
                }
            }
            // Any accumulated message returns the result with Status 0 and the combined text.
            if (!string.IsNullOrEmpty(errMsg))
            {
                result.Msg = errMsg;
                return result;
            }
            #endregion
            #endregion
            result.Status = 1;
            return result;
        }
        #endregion

        #region 保存

        protected override void OnSaveEntity(PelmeRa.Model.ReceivingCostAdjust entity)
        {

            //新单则生成单号
            if (entity.IsNewEntity)
            {
                // Only new sheets get a number, from GetSheetNo for "KJ" and the sheet's branch;
                // an existing sheet keeps its Id.
                entity.Id = PelmeRa.Bll.MiscBiz.Proxy.GetSheetNo("KJ", entity.BranchId);
            }

            //计算金额
            entity.SheetAmt = entity.Details.Sum(e => e.DifferenceAmt);
            entity.SheetType = "KJ";
            //过滤明细当中的进货数量为0的商品
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.AjustReceiveQty, 0, 4)).ToList();

           

            //供销类型
            Supplier sup = new Supplier();
            // The supplier id is trimmed before the lookup, and the supplier's SellWay is copied
            // onto the sheet at every save.
            sup = SupplierBiz.Proxy.Load(entity.SupplierId.Trim());
            entity.SellWay = sup.SellWay;


        }


        /// <summary>
        /// Stopping is not offered: this returns null, and GetLoadPower clears CanStop.
        /// </summary>
        protected override ObjResult OnStop(string id, string cancelReason)
        {
            return null;
        }
        #endregion

        #region 新增单据

        protected override void OnNewEntity(PelmeRa.Model.ReceivingCostAdjust entity)
        {
            // A new sheet is stamped with the current time and the session user's organ number, id
            // and name.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        #endregion
        

        #region 调价单供应商选择器下一步
        [HttpPost]
        public object SupplierNext(object obj)
        {
            string supplierId = ((dynamic)obj).supplierId;
            
            #region 供应商为空

            // An empty supplier id returns Status 0 with no Datasource.
            if (string.IsNullOrEmpty(supplierId))
            {
                return new
                {
                    Result = new ObjResult() { Status = 0, Msg = "没有供应商数据" }
                };
            }

            #endregion

            #region 供应商信息

            Supplier supplier = SupplierBiz.Proxy.Load(supplierId);

            #endregion

            // If the encoded salesman key is blank after trimming, both salesman fields are filled
            // from operator "9001" before the supplier is returned.
            if (BaseUtil.EncodeKey(supplier.SalesMan, supplier.SalesManName).Trim() == "") {
                Operator op = OperatorBiz.Proxy.Load("9001");
                supplier.SalesMan = op.Id;
                supplier.SalesManName = op.Name;
            }

            #region 设置供应商
            return new
            {
                Datasource = supplier,
                Result = new ObjResult() { Status = 1, Msg = "" }
            };
            #endregion
        }
        #endregion

        #region 调价单门店选择器下一步
        [HttpPost]
        public object BranchNext(object obj)
        {

            string branchId = ((dynamic)obj).branchId;

            #region 门店为空

            // An empty branch id returns Status 0 with no Datasource, the same shape as
            // SupplierNext.
            if (string.IsNullOrEmpty(branchId))
            {
                return new
                {
                    Result = new ObjResult() { Status = 0, Msg = "没有供应商数据" }
                };
            }  
            #endregion

            #region 门店信息
            Branch branch = BranchBiz.Proxy.Load(branchId);
            #endregion

            #region 设置门店
            return new
            {
                Datasource = branch,
                Result = new ObjResult() { Status = 1, Msg = "" }
            };
            #endregion
        }
        #endregion

        #region 导入商品

        /// <summary>
        /// 互往单据里边添加单据条码
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override object OnGetDataById(object queryParam, object param)
        {
            // The Id field of queryParam carries the item codes, separated by ';', that
            // GetItemBySheetType splits; the sheet type comes from param.
            string changeFlag = ((dynamic)queryParam).Id;
            string SheetType = ((dynamic)param).SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, SheetType, changeFlag, param);
        }

        protected override PowerItem GetLoadPower()
        {
            // Keeps the base permissions but turns off stopping, in line with OnStop returning
            // null.
            PowerItem pi = base.GetLoadPower();
            pi.CanStop = false;
            return pi;
        }
        #endregion

        #region DoGetEntityType
        protected override Type DoGetEntityType()
        {
            // Adds nothing; the entity type comes entirely from the base.
            return base.DoGetEntityType();
        }
        #endregion

        #region GetItemBySheetType 根据单号将商品导入到datatable
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, object param)
        {
            // Collects messages for codes that fail to resolve; those codes add no row.
            StringBuilder strMessage = new StringBuilder();
            string BranchId = ((dynamic)param).BranchId;
            string SupplierId = ((dynamic)param).SupplierId;
            string VoucherId = ((dynamic)param).VoucherId;

            // Every piece is tried, including empty ones: "A;;B" gives three lookups, the middle
            // one with an empty code.
            string[] items = str_item.Split(';');

            // Only a stored value of exactly "1" turns on merging of repeated items; any other
            // value leaves it off.
            bool bMergeFlag = ((PelmeRa.Bll.SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value) == "1") ? true : false;

            for (int i = 0; i < items.Length; i++)
            {
                string message = null;
                // Each trimmed code is resolved for sheet type "KJ" with the session user, the
                // sheet's branch, supplier and voucher; a non-empty message out of the call marks
                // that code as failed.
                ItemProc item = PelmeRa.Bll.ItemBiz.Proxy.ItemByProc("KJ", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, SupplierId, null, items[i].Trim(), VoucherId, 0, out message, VoucherId, "");
                if (!string.IsNullOrEmpty(message) && message != "")
                {
                    strMessage.Append(message);
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = item.Id;
                    dr["Barcode"] = item.Barcode;
                    dr["ItemName"] = item.Name;
                    dr["UnitId"] = item.UnitId;
                    dr["Size"] = item.Size;
                    dr["UnitName"] = item.UnitName;
                    dr["InReceiveQty"] = item.InReceiveQty;
                    // New rows start with zero actual and adjusted quantities and a zero
                    // DifferenceAmt, and OldPrice and NewPrice both take the item's purchase
                    // price.
                    dr["ActualQty"] = 0;
                    dr["AjustReceiveQty"] = 0;
                    dr["UnitFactor"] = item.UnitFactor;
                    dr["OldPrice"] = item.PurchasePrice;
                    dr["NewPrice"] = item.PurchasePrice;
                    dr["UnitBarcodeFlag"] = item.UnitBarcodeFlag;
                    dr["DifferenceAmt"] = 0;
                    dr["Memo"] = item.Memo;
                    // The row goes in through MergeRowsByMergeFlag, keyed on ItemId, Barcode and
                    // UnitId with AjustReceiveQty as the merge column, not through dt.Rows.Add.
                    DbUtil.MergeRowsByMergeFlag(dt, dr, "ItemId,Barcode,UnitId", "AjustReceiveQty", bMergeFlag);
                } 

            }
            // Status is left unset; callers get the joined messages in Msg and every resolved row
            // in Data.
            return new ObjResult() { Msg = strMessage.ToString(), Data = dt };
        }
        #endregion

        #region 选择商品（明细单据）

        protected override System.Data.DataTable cb_InitializeDataSource(object obj)
        {
            string voucherId = ((dynamic)obj).Param.VoucherId;
            string branchId = ((dynamic)obj).Param.BranchId;
            
            // This fixed template only seeds SelectItemParams; SheetType, OperId, OperBranchId,
            // BranchId and Mode are overwritten below with the real values.
            string SelectItemParam = "<?xml version='1.0' encoding='utf-16'?><SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                   xmlns:xsd='http://www.w3.org/2001/XMLSchema'><SheetType>CA</SheetType><OperId>9001</OperId><OperBranchId>0000</OperBranchId><BranchId>0001</BranchId><CurrentPage>0</CurrentPage><PageSize>0</PageSize><TotalSize>0</TotalSize></SelectItemParams>";
            string queryParam = ((dynamic)obj).QueryParam.FieldValue;

            EntityParams param = new EntityParams();
            // Paging starts at index 0 with a page size of 1.
            param.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            param.SqlFilter = SelectItemParam;
            param.FieldValue = queryParam;

            SelectItemParams selectParams = StrUtil.DecodeParams(param.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectParams.SheetType = "KJ";
            selectParams.OperId = Sess.User.ID;
            selectParams.OperBranchId = Sess.User.OperBranchId;
            selectParams.BranchId = BaseUtil.DecodeKeyAsStr(branchId);
            selectParams.Mode = BaseUtil.VarToStr(voucherId);

            DataTable dtTemp = PelmeRa.Bll.ItemBiz.Proxy.GetItemIdBarcode(queryParam, false, "", "");
            // A single hit from GetItemIdBarcode narrows the query to that exact barcode;
            // otherwise the filter comes from Share.GetValueToSql.
            if (dtTemp.Rows.Count == 1)
            {
                selectParams.SQL = string.Format(" and Item.Barcode = '{0}'", EscapeSql(dtTemp.Rows[0]["Barcode"].ToString()));

            }
            else
            {
                selectParams.SQL = Share.GetValueToSql(queryParam, "cb");
            }
            // Any row flagged "1" then wins: the first such row overrides the filter with its Id
            // and Barcode and clears the supplier limit; e.g. two hits where the second is flagged
            // give that row's Id and Barcode.
            if (dtTemp.Rows.Count > 0)
            {
                List<DataRow> dtRes = dtTemp.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (dtRes.Count > 0)
                {
                    selectParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", EscapeSql(dtRes[0]["Id"].ToString()), EscapeSql(dtRes[0]["Barcode"].ToString()));
                    selectParams.SupplierId = null;
                }
            }

            return PelmeRa.Bll.ItemBiz.Proxy.ListItemByProc(param.PagerInfo, selectParams);
        }

        protected DataTable GetTable()
        {
            // The columns match the fields GetItemBySheetType fills; FlowId is part of the table
            // but is not set there.
            return new DataTable()
            {
                Columns = { "FlowId", "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "InReceiveQty", "ActualQty", "AjustReceiveQty", "UnitFactor", "OldPrice", "NewPrice", "UnitBarcodeFlag", "DifferenceAmt", "Memo" }
            };
        }
        #endregion
     
        #region 选择单据
        [HttpPost]
        public object ReceivingNoteCostAdjustPickNext(ReceivingNote entity)
        {
            string SheetId = entity.VoucherId;
         
            ObjResult Result = new ObjResult() { Status = 0, Msg = "" };

            // The picked receiving note is loaded by the posted VoucherId, and its branch's Id and
            // Name are copied onto the posted entity, which is returned with Status 1.
            ReceivingNote receivingnote = ReceivingNoteBiz.Proxy.Load(SheetId);
            Branch branch = BranchBiz.Proxy.Load(receivingnote.BranchId);

            entity.BranchId = branch.Id;
            entity.BranchName = branch.Name;

            Result.Status = 1;

            return new
            {
                Result = Result,
                entity = entity
            };
        }
        #endregion
    }
}
