/*
 * Serves the list, edit, approve and reverse actions for sheets of type "GI" by overriding the
 * hooks of SheetPageController<PresentEntry>, with each step tied to the signed-in user in
 * Sess.User. List queries pass through OnSqlFilter, which builds a WHERE fragment from the posted
 * fields and can narrow it to the suppliers granted to the user. When a sheet is saved it is
 * numbered, stamped and stripped of zero-quantity lines. Reversal writes a negated copy built by
 * CopyEntity and hands both sheets to PresentEntryBiz.Approve. Item codes picked on the page
 * become detail rows through GetTable and GetItemBySheetType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Mvc;
using GalvaVio.Web;
using ZalvoRa.Core;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using MireLio.BLL;
using System.Web;
using Microsoft.AspNet.SignalR;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 商品赠送入库
    /// </summary>
    public class PresentEntryController : SheetPageController<PresentEntry>
    {
        /// <summary>
        /// 获取页面功能编号
        /// </summary>
        protected override string GetFuncId()
        {
            return "0206";
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // Starts with an always-true condition so every later clause can be appended with a
            // leading "and" whatever the input.
            string sqlFilter = " 1=1 ";

            if (obj != null)
            {
                string dateFrom = "";
                string dateTo = "";

                // OperDateFrom and OperDateTo are only collected here and become a single
                // date-range clause after the loop; every other key becomes its own clause.
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        dateFrom = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        dateTo = item.Value.ToString();
                    }
                    else
                    {
                        // Id is matched as a substring; any other key is used as a column name
                        // after "a.", and only when it consists solely of word characters, so a
                        // key with spaces or quotes adds no clause.
                        if (item.Key == "Id")
                        {
                            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", item.Value.VarToStr());
                        }
                        else if (System.Text.RegularExpressions.Regex.IsMatch(item.Key, @"^\w+$"))
                            SqlUtil.AndQSame(ref sqlFilter, "a." + item.Key, item.Value.VarToStr());
                    }
                }
                // A missing bound widens the range to open-ended defaults: from 2000-01-01, and up
                // to ten years after today.
                DateTime dtS = string.IsNullOrEmpty(dateFrom) ? "2000-01-01".VarToDate() : dateFrom.VarToDate();
                DateTime dtE = string.IsNullOrEmpty(dateTo) ? DateTime.Today.AddYears(10) : dateTo.VarToDate();

                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", dtS.ToString("yyyy-MM-dd"), dtE.ToString("yyyy-MM-dd"));
            }

            // This restriction is applied even when no query object is posted.
            var model = EntityBiz<OperatorBiz, Operator>.Proxy.Load(Sess.User.ID);
            if (!model.GrantSupplierFlag)
            {
                // Without the supplier grant flag the user only sees sheets whose supplier appears
                // in OperatorSupplierGrant for this operator; single quotes in the user id are
                // doubled before it is placed in the SQL text.
                sqlFilter = $"{sqlFilter} and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='{Sess.User.ID.VarToStr().Replace("'", "''")}' and GrantSupplierFlag<>'1' ) ";
            }

            return sqlFilter;
        }

        /// <summary>
        /// 查询页初始化
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // Gives the list page its initial date range and whether the reverse action is
            // allowed, all taken from the current user's settings.
            string operDateFrom = Sess.User.SheetQueryDaysBegin;
            string operDateTo = Sess.User.SheetQueryDaysEnd;

            return new
            {
                operDateFrom = operDateFrom,
                operDateTo = operDateTo,
                AllowReverse = Sess.User.SystemReverseAllowed
            };
        }

        /// <summary>
        /// 加载单据编辑页
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(PresentEntry entity)
        {
            // Both system settings default to "0", so they stay off unless set to "1" explicitly.
            int UpdateUnitFactor = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1" ? 1 : 0;                      //是否允许修改商品转换系数
            bool ItemMGT = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1";                                            //是否启用商品经营范围  门店使用 true 启用
            // NewEntity tells the page whether it is creating a sheet or editing a saved one.
            bool NewEntity = true;

            if (!entity.IsNewEntity)
            {
                NewEntity = false;         //判断是新增还是修改
            }

            return new
            {
                AllowUpdateUnitFactor = UpdateUnitFactor == 1,
                NewEntity = NewEntity,
                ItemMGT = ItemMGT
            };
        }

        /// <summary>
        /// 创建后台实体
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(PresentEntry entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            // New sheets default to sale way "A", shown as "[购销]".
            entity.SaleWay = "A";
            entity.SaleWayName = "[购销]";
            entity.OperBranchId = Sess.User.OrganNo;
        }

        protected override ObjResult OnValidate(PresentEntry entity)
        {
            // Status begins at 0 and becomes 1 only after every check has passed.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            //备注 长度50个汉字。（100位字符）
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }

            result.Status = 1;     //验证成功
            
            return result;
        }

        protected override void OnSaveEntity(PresentEntry entity)
        {
            // The total is summed before zero-quantity rows are removed below, so any SubAmt held
            // by those rows is still included in Amount.
            entity.Amount = entity.Details.Sum(o => o.SubAmt);
            if (entity.IsNewEntity)
            {
                // Only new sheets get a number; GetSheetNo is called with prefix "GI" and the
                // user's organisation, and RedState "0" marks an ordinary sheet.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("GI", Sess.User.OrganNo);
                entity.Type = "GI";
                entity.RedState = "0";
            }

            // Rows whose ReceiveQty compares equal to 0 (the 4 is passed to Dequal) are dropped so
            // empty lines are never stored.
            entity.Details.RemoveAll(o => o.ReceiveQty.Dequal(0, 4));
        }

        protected override ObjResult OnAddPrintCount(string Id)
        {
            // Reports success without recording anything.
            return new ObjResult() { Status = 1 };
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            result.Msg = "";
            // Passes null for both reversal arguments; OnReverse calls the same Approve with the
            // reversal sheet and the original instead.
            EntityBiz<PresentEntryBiz, PresentEntry>.Proxy.Approve(id, Sess.User.ID, null, null);

            return result;
        }

        /// <summary>
        /// 复制单据
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnCopyBefore(ref PresentEntry entity)
        {
            // The source sheet is reloaded to read its RedState and Memo; copying a reversal sheet
            // (RedState "2") yields an empty memo, and the copy always starts as an ordinary sheet
            // with no RedSheetId.
            PresentEntry old = EntityBiz<PresentEntryBiz, PresentEntry>.Proxy.Load(entity.Id);
            bool isRedFlag = old.RedState == "2";
            entity.OperId = Sess.User.ID;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.Memo = (isRedFlag ? "" : old.Memo);
            entity.RedState = "0";
            entity.RedSheetId = null;
        }

        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult();
            PresentEntry entity = EntityBiz<PresentEntryBiz, PresentEntry>.Proxy.Load(id);
            // RedState "1" is treated as already reversed; any other state, including a reversal
            // sheet with "2", may be reversed.
            if (entity.RedState != "1")
            {
                //检查是否允许负库存
                string branchId = entity.BranchId.Trim();

                // Loops once per distinct ItemId; for a stock-tracked item whose class and branch
                // give GetStockNegative "2", all detail lines are sent to GetNoStockFlag, and a
                // true result stops the reversal with its message.
                foreach (var d in entity.Details.AsEnumerable().ToLookup(r => r.ItemId))
                {
                    //货品
                    Item ie = EntityBiz<ItemBiz, Item>.Proxy.Load(d.Key);
                    //分店是否允许负库存
                    if (ie.StockFlag && DataBiz<MiscBiz>.Proxy.GetStockNegative(ie.ItemClsId, branchId, "") == "2")
                    {
                        List<ItemIdAndQty> itemQtys = new List<ItemIdAndQty>();
                        foreach (var e in entity.Details)
                        {
                            ItemIdAndQty itemQty = new ItemIdAndQty();
                            itemQty.ItemId = e.ItemId;
                            itemQty.ActualQty = e.ActualQty;
                            itemQtys.Add(itemQty);
                        }
                        string received = StrUtil.EncodeParamsAddRoot(itemQtys, "IList");
                        int number = 0;
                        string msg = "";
                        if (DataBiz<MiscBiz>.Proxy.GetNoStockFlag(branchId, ie.Id, received, ref number, ref msg))
                        {
                            result.Msg = msg;
                            // Returns before Status is set to 1 and before any reversal sheet is
                            // created.
                            return result;
                        }
                    }
                }

                // The copy is negated and linked to the original through RedSheetId, and Approve
                // receives both sheets together.
                PresentEntry entityRed = CopyEntity(entity, true);
                EntityBiz<PresentEntryBiz, PresentEntry>.Proxy.Approve(id, Sess.User.ID, entityRed, entity);
                result.Msg = "红冲成功,产生红冲单据[" + entityRed.Id + "]";
            }
            else
            {
                result.Msg = "此单已被红冲,不能多次红冲！";
            }
            // Status is 1 both after a reversal and when the sheet had already been reversed; only
            // Msg tells the two apart.
            result.Status = 1;

            return result;
        }

        /// <summary>
        /// 新增时获取单据
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // Id carries a ';'-separated list of item codes, each optionally followed by
            // "$quantity"; SupplierId and BranchId are read from param inside GetItemBySheetType.
            string id = queryParam.Id;
            string sheettype = param.SheetType;

            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheettype, id, param);
        }

        /// <summary>
        /// 增加行商品加入列表
        /// </summary>
        /// <param name="dt">datatable</param>
        /// <param name="r">new row</param>
        /// <param name="BranchId">门店编号</param>
        /// <returns></returns>
        private DataTable dtAddRow(DataTable dt, DataRow r, string BranchId)
        {
            // A branch whose Property is "9" takes its parent's management scope.
            var branchmodel = EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId);
            if (branchmodel.Property == "9")
            {
                BranchId = branchmodel.ParentId;
            }

            string branch_manage = EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId).ManageScope;      //门店的经营范围不为空，只添加该范围内的商品，引入该门店暂存用
            // With no scope set the row is always added; otherwise it is added only when the scope
            // table returned for the item has a row for the same item whose id equals the branch's
            // scope.
            if (string.IsNullOrEmpty(branch_manage))     //没该门店的经营范围就全部添加
            {
                dt.Rows.Add(r);
            }
            else
            {
                DataTable tbl = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(r["ItemId"].ToString());
                if (tbl != null && tbl.Rows.Count > 0)
                {
                    foreach (DataRow row in tbl.Rows)
                    {
                        if (row["itemid"].ToString().Trim() == r["ItemId"].ToString().Trim() && row["id"].ToString().Trim() == branch_manage)
                        {
                            dt.Rows.Add(r);
                        }
                    }
                }
            }
            return dt;
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        /// <summary>
        /// Example: "A1$3;B2" gives item A1 with quantity 3 and item B2 with quantity 0; a '$' at
        /// position 0 is not treated as a separator.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string strItem, dynamic param)
        {
            StringBuilder strMsg = new StringBuilder();
            string SupplierId = param.SupplierId;          //供应商代码
            string BranchId = param.BranchId;          //门店代码

            string[] items = strItem.Split(';');
            bool autoMerge = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";
            for (int i = 0; i < items.Length; i++)
            {
                string itemId = items[i].LastIndexOf('$') > 0 ? items[i].Substring(0, items[i].LastIndexOf('$')) : items[i].Trim();
                double qty = items[i].LastIndexOf('$') > 0 ? items[i].Substring(items[i].LastIndexOf('$') + 1).VarToFloat() : 0;
                string msg;
                // ItemByProc reports a problem through msg; when it is non-empty the message is
                // appended and that code adds no row, so the result can hold both rows and
                // messages.
                ItemProc ie = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("GI", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, SupplierId, null, itemId, "0", 0, out msg);
                if ((!string.IsNullOrEmpty(msg)) && msg != "")
                {
                    strMsg.Append(msg);
                    continue;
                }
                DataRow r = dt.NewRow();
                r["ItemId"] = ie.Id;
                r["Barcode"] = ie.Barcode;
                r["ItemName"] = ie.Name;
                r["UnitId"] = ie.UnitId;
                r["UnitName"] = ie.UnitName;
                r["Size"] = ie.Size;
                r["ShelfLife"] = ie.ShelfLife;
                r["BatchMGTFlag"] = ie.BatchMGTFlag;
                // For batch-managed items production date is today, the valid date is today plus
                // ShelfLife days (30 days from today for ShelfLife 30), and a new batch id is
                // requested.
                if (ie.BatchMGTFlag == "1")
                {
                    r["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                    r["ValidDate"] = DateTime.Parse(r["ProductionDate"].VarToDate().ToString()).AddDays(ie.ShelfLife.VarToInt());
                    r["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Create");
                }
                else
                {
                    r["ProductionDate"] = DBNull.Value;
                    r["ValidDate"] = DBNull.Value;
                    r["BatchId"] = "";
                }
                r["ReceiveQty"] = qty;
                r["UnitFactor"] = ie.UnitFactor;
                // Price starts at 0, so SubAmt below is 0 for every row built here.
                r["ActualPrice"] = 0;
                r["RetailPrice"] = ie.RetailPrice;
                r["OriginalPrice"] = ie.PurchasePrice;
                r["TaxRate"] = ie.PurchaseTaxRate;
                r["InTaxRate"] = ie.PurchaseTaxRate;
                r["StockQty"] = ie.StockQty;
                r["Memo"] = ie.Memo;
                r["UnitBarcodeFlag"] = ie.UnitBarcodeFlag;
                // ActualQty is in base units: ReceiveQty 2 with UnitFactor 12 gives 24.
                r["ActualQty"] = r["ReceiveQty"].VarToFloat() * r["UnitFactor"].VarToFloat();
                //按大单位录入售价。按多单位录入的售价计算
                if (r["UnitBarcodeFlag"].VarToStr() == "0")            //多单位售价
                {
                    r["SubAmt"] = r["ActualQty"].VarToFloat() * r["ActualPrice"].VarToFloat();
                    r["RetailAmt"] = r["ActualQty"].VarToFloat() * r["RetailPrice"].VarToFloat();
                }
                else
                {
                    r["SubAmt"] = r["ReceiveQty"].VarToFloat() * r["ActualPrice"].VarToFloat();
                    r["RetailAmt"] = r["ReceiveQty"].VarToFloat() * r["RetailPrice"].VarToFloat();
                }
                dt.Rows.Add(r);
            }

            return new ObjResult() { Msg = strMsg.ToString(), Data = dt };
        }

        /// <summary>
        /// 页面弹出单据时使用,不弹出不调用
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Columns are created without a type, so each holds strings; the names must match
            // those written in GetItemBySheetType, and FlowId is not set there.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("ShelfLife");
            dt.Columns.Add("ProductionDate");
            dt.Columns.Add("ValidDate");
            dt.Columns.Add("ReceiveQty");
            dt.Columns.Add("ActualQty");
            dt.Columns.Add("UnitFactor");
            dt.Columns.Add("ActualPrice");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("RetailAmt");
            dt.Columns.Add("OriginalPrice");
            dt.Columns.Add("SubAmt");
            dt.Columns.Add("TaxRate");
            dt.Columns.Add("InTaxRate");
            dt.Columns.Add("Memo");
            dt.Columns.Add("StockQty");
            dt.Columns.Add("UnitBarcodeFlag");
            dt.Columns.Add("BatchMGTFlag");
            dt.Columns.Add("BatchId");

            return dt;
        }

        /// <summary>
        /// 复制实体
        /// </summary>
        /// <param name="old"></param>
        /// <param name="isRedFlag"></param>
        /// <returns></returns>
        private PresentEntry CopyEntity(PresentEntry old, bool isRedFlag)
        {
            // With isRedFlag the copy negates the header Amount and TaxAmt and each line's
            // quantities, SubAmt and RetailAmt (150 becomes -150), gets RedState "2" and points
            // RedSheetId at the original.
            bool oldIsReversal = old.RedState == "2";
            PresentEntry entity = new PresentEntry()
            {
                Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("GI", Sess.User.OrganNo),
                Type = old.Type,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                SupplierId = old.SupplierId,
                Amount = isRedFlag ? -old.Amount : old.Amount,
                SaleWay = old.SaleWay,
                TaxAmt = isRedFlag ? -old.TaxAmt : old.TaxAmt,
                PayDate = old.PayDate,
                SalesMan = old.SalesMan,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = (isRedFlag ? "红冲单" : (oldIsReversal ? "" : old.Memo)),
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null
            };

            // Each line keeps its Sequence and references the new sheet's Id.
            foreach (var d in old.Details)
            {
                PresentEntryEntry e = new PresentEntryEntry()
                {
                    SheetId = entity.Id,
                    Sequence = d.Sequence,
                    ItemId = d.ItemId,
                    UnitId = d.UnitId,
                    UnitFactor = d.UnitFactor,
                    ReceiveQty = isRedFlag ? -d.ReceiveQty : d.ReceiveQty,
                    ActualQty = isRedFlag ? -d.ActualQty : d.ActualQty,
                    OriginalPrice = d.OriginalPrice,
                    ActualPrice = d.ActualPrice,
                    SubAmt = isRedFlag ? -d.SubAmt : d.SubAmt,
                    TaxRate = d.TaxRate,
                    InTaxRate = d.InTaxRate,
                    ValidityDate = d.ValidityDate,
                    Memo = d.Memo,
                    ProductionDate = d.ProductionDate,
                    ValidDate = d.ValidDate,
                    Barcode = d.Barcode,
                    RetailPrice = d.RetailPrice,
                    RetailAmt = isRedFlag ? -d.RetailAmt : d.RetailAmt,
                    BatchId = d.BatchId
                };
                entity.Details.Add(e);
            }

            return entity;
        }

        /// <summary>
        /// 供应商检验下项
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object SupplierNext(dynamic obj)
        {
            string supplierId = obj.supplierId;
            // An empty supplier id returns only a "data" object with Status 0, while success
            // returns the supplier under "data" and the status under "Result", so callers must
            // handle both shapes.
            if (string.IsNullOrEmpty(supplierId))
            {
                return new
                {
                    data = new ObjResult()
                    {
                        Status = 0,
                        Msg = "没有供应商数据"
                    }
                };
            }
            var supplierModel = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(supplierId);

            supplierModel.SalesMan.EncodeKey(supplierModel.SalesManName);

            return new
            {
                data = supplierModel,
                Result = new ObjResult()
                {
                    Status = 1,
                    Msg = ""
                }
            };
        }
    }
}
