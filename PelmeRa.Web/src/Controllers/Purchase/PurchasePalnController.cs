/*
 * Purchase plan sheet controller that overrides SheetPageController hooks for list filtering, page
 * loading, new-sheet defaults, validation, saving and approval. On save it assigns a sheet number
 * to new sheets, rewrites the sheet's PurchasePalnBranch link rows from the semicolon-separated
 * BranchIds string, and totals the detail SubAmt values into Amount. On load it rebuilds BranchIds
 * and the branch names from those same link rows, so branches round-trip through that table.
 * GetItemBySheetType turns a list of barcode$qty entries into detail rows shaped by GetTable,
 * computing quantities, amounts and untaxed figures. Extra HTTP endpoints convert a sheet to
 * purchase orders, warn about multiple delivery centres and check unit barcodes.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 采购计划单
    /// </summary>
    public class PurchasePalnController : SheetPageController<PurchasePaln>
    {
        #region 基础
        /// <summary>
        /// Returns a fixed function id string to the base class.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0222";
        }
        #endregion

        #region 单据列表页
        /// <summary> 
        /// 过滤条件sql
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            // The " 1=1 " seed lets every later condition be appended with a leading "and"
            // whatever filters are present; a null obj yields only this always-true clause.
            string resultSQL = " 1=1 ";

            if (obj != null)
            {
                var OperDateFrom = (string)obj.OperDateFrom;
                var OperDateTo = (string)obj.OperDateTo;
                var BranchId = (string)obj.BranchId;

                SqlUtil.AndQDoubleLike(ref resultSQL, "a.Id", BaseUtil.VarToStr(obj.Id));

                // The branch filter goes through the PurchasePalnBranch link table because one
                // sheet can have several branches; quotes are doubled before the id is embedded.
                if (!string.IsNullOrEmpty(BranchId)) //所有单据包含仓库过滤
                {
                    resultSQL += string.Format(" and a.Id in (select  SheetId from PurchasePalnBranch where BranchId ='{0}')", BaseUtil.VarToStr(BranchId).Replace("'", "''"));
                }

                SqlUtil.AndQSame(ref resultSQL, "a.OperId", BaseUtil.VarToStr(obj.OperId));
                // The date range applies only when both ends are given, each normalised to
                // yyyy-MM-dd, so a one-sided range is ignored entirely.
                if (!string.IsNullOrEmpty(OperDateFrom) && !string.IsNullOrEmpty(OperDateTo))
                {
                    SqlUtil.AndQSmallDate(ref resultSQL, "a.operDate",
                    BaseUtil.VarToDate(OperDateFrom).ToString("yyyy-MM-dd"),
                    BaseUtil.VarToDate(OperDateTo).ToString("yyyy-MM-dd"));
                }

                SqlUtil.AndQSame(ref resultSQL, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
                SqlUtil.AndQSame(ref resultSQL, "a.ChangeStatus", BaseUtil.VarToStr(obj.ChangeStatus));
            }

            return resultSQL;
        }
        #endregion

        #region 单据页面
        protected override dynamic OnLoadListPage()
        {
            // The default list date range comes from the current user's sheet query settings.
            string fromDate = user.SheetQueryDaysBegin;
            string endDate = user.SheetQueryDaysEnd;
            return new
            {
                fromDate = fromDate,
                endDate = endDate
            };
        }
        
        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override dynamic OnLoadPage(PurchasePaln entity)
        {
            string branchName = "";

            // Saved sheets keep branches only as link rows, so BranchIds and a matching name list
            // are rebuilt here; rows B01/North and B02/South give "B01;B02" and "North;South". New
            // entities skip this and return an empty name.
            if (!entity.IsNewEntity)   //查看单据获取采购发货机构     
            {
                EntityParams param = new EntityParams();
                param.SqlFilter = string.Format(" a.SheetId='{0}'", BaseUtil.VarToStr(entity.Id).Replace("'", "''"));
                List<PurchasePalnBranch> branchAll = PurchasePalnBranchBiz.Proxy.ListByParams(param);
                entity.BranchIds = string.Join(";", (from a in branchAll select a.BranchId));
                branchName = string.Join(";", (from a in branchAll select a.BranchName));
            }

            //取系统配置  采购计划 允许改单位系数
            string adjustUnitFac = SysSettingBiz.Proxy.Load("Purchase_AllowUpdateUnitFactor").Value;

            // The joined branch names are returned under ChooseSupplierName; AdjustUnitFac is true
            // only when the Purchase_AllowUpdateUnitFactor setting is exactly "1".
            return new
            {
                ChooseSupplierName = branchName,
                AdjustUnitFac = adjustUnitFac == "1" ? true : false    //改单位系数状态
            };
        }

        /// <summary>
        /// 新建single单据的默认值
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(PurchasePaln entity)
        {
            //默认当前人、当前机构
            entity.OperDate = DateTime.Now;
            // The operator branch, id and name default from the session user.
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            // New sheets start with ChangeStatus "0".
            entity.ChangeStatus = "0";   //列表复核状态

            entity.SalesMan = "";
            entity.SalesManName = "";
        }



        /// <summary>
        /// 保存前
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(PurchasePaln entity)
        {
            //赋值单号
            if (entity.IsNewEntity)
            {
                // A new sheet gets its number from the "PJ" prefix and the user's organ number
                // before any branch links are written, because the links are keyed by entity.Id.
                entity.Id = MiscBiz.Proxy.GetSheetNo("PJ", Sess.User.OrganNo);
                entity.Type = "PJ";
            }

            #region 采购发货机构
            //先删除后插入
            PurchasePalnBranchBiz.Proxy.DeleteBranch(entity.Id);

            // Existing links are deleted first and then reinserted, so an empty BranchIds leaves
            // the sheet with no links.
            if (!string.IsNullOrEmpty(entity.BranchIds))
            {
                string[] branchIdAll = entity.BranchIds.Split(new char[]{';'});

                foreach (string branchId in branchIdAll)
                {
                    // Empty segments from leading, trailing or doubled semicolons are skipped;
                    // repeated ids are not merged, so "B01;B01" inserts two rows.
                    if (branchId == "")
                        continue;

                    PurchasePalnBranch branch = new PurchasePalnBranch();
                    branch.BranchId = branchId;
                    branch.SheetId = entity.Id;

                    PurchasePalnBranchBiz.Proxy.Insert(branch);
                }
            }
            
            #endregion

            //单据金额
            entity.Amount = entity.Details.Sum(e => e.SubAmt);
        }

        protected override ObjResult OnValidate(PurchasePaln entity)
        {
            // Status starts at 0, so a failed check returns 0 with a message; only passing every
            // check sets 1. At least one branch id is required.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            if (BaseUtil.IsEmpty(entity.BranchIds))
            {
                result.Msg = "采购仓不能为空！";
                return result;
            }
            
            result.Status = 1;
            return result;
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();

            // Approve is called with true and the session user id; Status is set to 1 whenever the
            // call returns, without inspecting its outcome.
            PurchasePalnBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }
        #endregion

        /// <summary>
        /// 取得单条记录
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        /// <param name="param">附加参数</param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The Id here carries the semicolon-separated barcode$qty list that GetItemBySheetType
            // splits into rows.
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            DataTable table = GetTable();

            return GetItemBySheetType(table, sheetType, id, param);
        }
        protected override Type DoGetEntityType()
        {
            // Delegates straight to the base implementation.
            return base.DoGetEntityType();
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string strnotExistsItems = StrUtil.DelBracket("").Trim();
            StringBuilder sb = new StringBuilder();
            string repeatFlag = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value;

            // Each entry is "barcode$qty": "6901234$12" gives barcode "6901234" and quantity 12.
            // With no '$', or '$' only at position 0, the whole trimmed entry is the barcode and
            // quantity is 0; with '$' the barcode part is not trimmed.
            foreach (string entry in str_item.Split(new char[] { ';' }))
            {
                string barCode = entry.LastIndexOf('$') > 0 ? entry.Substring(0, entry.LastIndexOf('$')) : entry.Trim();
                double purchaseQty = BaseUtil.VarToFloat((entry.LastIndexOf('$') > 0 ? entry.Substring(entry.LastIndexOf('$') + 1) : "0"));

                string strnotExistsItem;
                // The item is looked up per barcode for sheet type "PJ" with the session user and
                // branch; a non-empty strnotExistsItem means no item, so its text is appended to
                // the returned Msg and the entry adds no row.
                var itemProc = ItemBiz.Proxy.ItemByProc("PJ", Sess.User.ID, Sess.User.OperBranchId,
                                                       "", null, "", null, barCode, "0", 0, out strnotExistsItem, "", "");
                //存在单品不存在的情况
                if (!string.IsNullOrEmpty(strnotExistsItem) && strnotExistsItem != "")
                {
                    sb.Append(strnotExistsItem);
                    continue;
                }

                //初始化row
                DataRow row = dt.NewRow();
                row["ItemId"] = itemProc.Id;
                row["Barcode"] = itemProc.Barcode;
                row["ItemName"] = itemProc.Name;
                row["UnitId"] = itemProc.UnitId;
                row["UnitName"] = itemProc.UnitName;
                row["ItemClsName"] = itemProc.ItemClsName;
                row["Size"] = itemProc.Size;
                row["PurchaseQty"] = purchaseQty;//数量
                row["ActualPrice"] = itemProc.PurchasePrice;     //图片复制过来的，
                row["UnitFactor"] = itemProc.UnitFactor;
                row["TaxRate"] = itemProc.PurchaseTaxRate;
                row["InTransitInQty"] = itemProc.InTransitInQty;
                row["Memo"] = itemProc.Memo;

                //使用单价计算不含税成本的单价
                row["UnTaxActualPrice"] = BaseUtil.VarToFloat(row["ActualPrice"]) / (1+itemProc.PurchaseTaxRate);

                // New rows start with PurchaseFactor 1 and ReferenceStock 0.
                row["PurchaseFactor"] = 1;
                row["ReferenceStock"] = 0;
                // The supplier comes from the first row of the item's supplier table; both columns
                // stay empty when there is none.
                DataTable suppBase = GetSupplier(row["ItemId"].ToString());
                if (suppBase != null && suppBase.Rows.Count > 0)
                {
                    row["SupplierId"] = suppBase.Rows[0]["SupplierId"].ToString();
                    row["SupplierName"] = suppBase.Rows[0]["SupplierName"].ToString();
                }
                //计算金额=采购数量*换算系数 且换算系数直接从SQL中取，没有用界面上的 换算系数为了方便计算（可能整包采购，计算的时候要把对应的系数计算出来）(存在被除数异常)
                row["ActualQty"] = BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]);

                //SubAmt从数量计算，不用实际数量去损失精度
                if (BaseUtil.VarToStr(itemProc.UnitBarcodeFlag) =="1" )
                {
                    row["SubAmt"] =  BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]);
                }
                else
                {
                    row["SubAmt"] = BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]);
                }


                // UnTaxAmt strips tax from SubAmt the same way as the price: 113 at 0.13 gives
                // 100.
                row["UnTaxAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) / (1+BaseUtil.VarToFloat(row["TaxRate"]));
                // PurchaseUnitSum starts equal to the entered quantity.
                row["PurchaseUnitSum"] = BaseUtil.VarToFloat(row["PurchaseQty"]);
                dt.Rows.Add(row);
            }

            // Data holds the rows for found items; Msg concatenates the not-found texts with no
            // separator added.
            return new ObjResult { Msg = sb.ToString(), Data = dt };
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            StringBuilder strBilder = new StringBuilder();
            // The empty SelectItemParams XML is decoded into a default params object that is then
            // filled in; the pager asks for page 0 with size 1.
            strBilder.Append(@"<?xml version='1.0' encoding='utf-16'?> 
                                                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>");
            EntityParams eparam = new EntityParams();
            eparam.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };
            eparam.SqlFilter = strBilder.ToString();

            var param = StrUtil.DecodeParams(eparam.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;

            param.SheetType = "PJ";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            // The typed text is resolved to candidate items first; exactly one match filters by
            // its barcode, otherwise Share.GetValueToSql builds the filter from the text.
            string q = BaseUtil.VarToStr(obj.QueryParam.FieldValue);
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(q, false, "", "");

            if (dt.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'",
                                          dt.Rows[0]["Barcode"]);
            }
            else
            {
                param.SQL = Share.GetValueToSql(q, "cb");
            }
            // Any candidate flagged "1" overrides both filters, pinning the query to that item's
            // Id and Barcode and clearing SupplierId.
            if (dt.Rows.Count > 0)
            {
                var flagRows = (from x in dt.AsEnumerable()
                                where x["flag"].ToString() == "1"
                                select x).ToList();
                if (flagRows.Count > 0)
                {
                    param.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", flagRows[0]["Id"], flagRows[0]["Barcode"]);
                    param.SupplierId = null;
                }
            }
            return ItemBiz.Proxy.ListItemByProc(eparam.PagerInfo, param);
        }
       
        /// <summary>
        /// 表格表头属性
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // The detail column set; GetItemBySheetType writes cells by these names, so a name it
            // uses that is missing here makes DataRow throw.
            DataTable dt = new DataTable
            {
                Columns = { "FlowId", "ItemId", "Barcode", "ItemName", "UnitId",  "ItemClsName", "Size", "ShelfLife", 
                               "ProductionDate", "ValidDate", "UnitName", "PurchaseQty", "ActualQty", "UnitFactor","ActualPrice", 
                               "CRetailPrice", "OriginalPrice", "ValidityDate", "SubAmt", "TaxRate", "InTransitInQty","UnTaxActualPrice",
                               "UnTaxAmt", "RetailUnTaxAmt", "Memo",  "ItemShelfId", "RetailPriceRate","PurchaseFactor",
                               "PurchaseUnitSum","SupplierId","SupplierName","ReferenceStock"}
            };
            return dt;
        }
        /// <summary>
        /// 获取供应商
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <returns></returns>
        private DataTable GetSupplier(string itemId)
        {
            // Thin wrapper over the item supplier lookup.
            return ItemBiz.Proxy.GetSupplierForId(itemId);
        }

        #region api
        //POST-生成采购订单
        [HttpPost]
        public ObjResult ToPurchaseOrder(dynamic entity)
        {
            ObjResult result = new ObjResult();

            // toType and sheetId are read from the posted body and stringified; Status is 1 when
            // the returned table has rows and 0 otherwise.
            DataTable dt = PurchasePalnBiz.Proxy.ToPurchaseOrder( entity.toType.ToString(),
                            entity.sheetId.ToString());

            if (dt != null && dt.Rows.Count > 0)
            {
                result.Status = 1;
            }
            else
            {
                result.Status = 0;
            }
            return result;
        }

        //GET-机构执行下一手
        [HttpGet]
        public string BranchIdNext(string id)
        {
            string msg = "";
            // Counts the delivery branches behind the sheet's branches; more than one returns a
            // warning that several orders will be generated, otherwise an empty string.
            int branchCount = PurchasePalnBranchBiz.Proxy.GetDeliveryBranch(BaseUtil.VarToStr(id));

            if (branchCount > 1)
            {
                msg = "所选机构属于不同配送中心，生成采购订单时会生成多张单据！";
            }

            return msg;
        }

        /// <summary>
        /// 是否存在单位条码档案
        /// </summary>
        /// <param name="barCode">条码</param>
        /// <returns></returns>
        [HttpGet]
        public bool IsExistsBarCodeUnit(string barCode)
        {
            // Checks the barcode with an empty second argument.
            return ItemBiz.Proxy.IsExistsBarCodeUnit(barCode, "");
        }
        #endregion
    }

}
