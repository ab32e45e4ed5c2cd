/*
 * Serves the purchase return sheet pages on top of SheetPageController: it builds the SQL filter
 * for list queries, fills defaults for new sheets, validates and normalizes sheets before saving,
 * and passes approve and stop to PreReturningBiz. Detail rows reach the page by three routes:
 * copying a referenced ReceivingNote in ReceivingNotePickNext, looking up a typed list of items in
 * GetItemBySheetType through OnGetDataById, and a bulk list in GetItemBySheetTypeImport. Each
 * route fills a table made by GetTable, so the column names they write must stay in step with that
 * column list. The first two routes check each item through ItemBiz.ItemByProc with sheet type
 * "PY" and gather its error text instead of adding a row.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Http;

using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.DictTable;
using ZalvoRa.Core;
using System;
using System.Linq;
using PelmeRa.Web.Controllers.Page;
using System.Xml.Serialization;
using System.Web;
using GalvaVio.Web;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Models;
using System.Text;
using System.Data;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 采购退货单管理
    /// </summary>
    public class PreReturningController : SheetPageController<PreReturning>
    {
        #region 查询条件
        /// <summary>
        /// Returns the fixed function code this page reports to the base controller.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0207";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting from " 1=1 " lets each later condition be appended as an extra clause,
            // whether or not any earlier one was added.
            string sql = " 1=1 ";

            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndQSame(ref sql, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
            SqlUtil.AndQSame(ref sql, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(obj.OperId));

            string operDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
            string operDateTo = BaseUtil.VarToStr(obj.OperDateTo);
            // A blank OperDateFrom falls back to the fixed early date in the code, and a blank
            // OperDateTo falls back to ten years after today, so leaving the dates empty still
            // yields a bounded range that covers nearly every sheet.
            DateTime from = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
            DateTime toDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", from.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));

            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
            SqlUtil.AndQSame(ref sql, "a.ReturnState", BaseUtil.VarToStr(obj.ReturnState));

            // EffectFlag picks one of three states. "0" means not cancelled and either past
            // ValidDate or EffectFlag like '0'. "2" means cancelled, with both CancelOper and
            // CancelDate set. "1" means EffectFlag equals 1 and ValidDate is today or later. Any
            // other value, including empty, adds no condition.
            object EffectFlag = obj.EffectFlag;
            if (EffectFlag.VarToStr() == "0")
            {
                sql += string.Format(" and a.CancelOper is null and(a.ValidDate<'{0}' or a.EffectFlag like '{1}')",
                    DateTime.Now.Date, EffectFlag.VarToStr());
            }
            if (EffectFlag.VarToStr() == "2")
            {
                sql += " and a.CancelOper is not null and a.CancelDate is not null ";
            }
            if (EffectFlag.VarToStr() == "1")
            {
                SqlUtil.AndQSame(ref sql, "a.EffectFlag", EffectFlag.VarToStr());
                sql += string.Format(" and a.ValidDate>='{0}'", DateTime.Now.Date);
            }

            // An operator without GrantSupplierFlag only sees sheets whose supplier is granted to
            // their own id in OperatorSupplierGrant. Single quotes in the id are doubled before it
            // is placed in the SQL text.
            PelmeRa.Model.Operator loginUser = OperatorBiz.Proxy.Load(Sess.User.ID);
            if (!loginUser.GrantSupplierFlag)
            {
                sql += " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + Sess.User.ID.VarToStr().Replace("'", "''") + "' and GrantSupplierFlag<>'1' ) ";
            }
            return sql;
        }

        protected override object OnLoadListPage()
        {
            // Gives the list page the user's default query day range, whether reverse approval is
            // allowed, and the ReturnState dictionary used to display status values.
            string queryDaysBegin = Sess.User.SheetQueryDaysBegin;
            string queryDaysEnd = Sess.User.SheetQueryDaysEnd;
            System.Data.DataTable dict = DictTableBiz.Proxy.GetDict("ReturnState", "1=1");
            return new { QueryDaysBegin = queryDaysBegin, QueryDaysEnd = queryDaysEnd, CanCancelApprove = Sess.User.SystemReverseAllowed, Dict = dict };
        }
        #endregion

        #region 编辑页面

        protected override object OnLoadPage(PreReturning entity)
        {
            System.Data.DataTable dict = DictTableBiz.Proxy.GetDict("PurchaseReturn", "1=1");
            //采购入库订单商品进价是否可修改单位
            bool AllowUpdateUnitFactor = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1";
            bool ManageItemSup = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1";
            bool LoadItemFlag = true;
            // LoadItemFlag stays true only for a new sheet, which tells the page whether items may
            // be loaded into it.
            if (!entity.IsNewEntity)
            {
                LoadItemFlag = false;
            }
            if (entity.Details.Count > 0)
            {
                // The FlowId of every loaded detail is reset to 0 before the entity is sent to the
                // page.
                foreach (var item in entity.Details)
                {
                    item.FlowId = 0;
                }
            }
            return new { dict = dict, AllowUpdateUnitFactor = AllowUpdateUnitFactor, LoadItemFlag = LoadItemFlag, ManageItemSup = ManageItemSup };
        }

        protected override void OnNewEntity(PreReturning entity)
        {
            // A new sheet defaults to sale way "A", takes the operator and branch from the
            // session, and gets ReturnState "0".
            entity.SaleWay = "A";
            entity.SaleWayName = "[购销]";
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.ReturnState = "0";
            // ValidDate is one month ahead with the time part dropped. AddMonths clamps to the
            // last day of a shorter month, for example from the 31st into a 30-day month.
            DateTime validUntil = DateTime.Now.AddMonths(1);
            entity.ValidDate = new DateTime(validUntil.Year, validUntil.Month, validUntil.Day);
        }
        #endregion

        #region 验证和保存
        protected override ObjResult OnValidate(PreReturning entity)
        {
            // Stops at the first failed rule and returns Status 0 with its message. Status becomes
            // 1 only after every rule passes.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            // Memo length is measured by WebUI.LenValidate against 100; the message reads this as
            // 100 characters or 50 Chinese characters.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }
            // ValidDate is compared with today's date, so a date of today passes and yesterday
            // fails.
            if (Convert.ToDateTime(entity.ValidDate) < DateTime.Now.Date)
            {
                result.Msg = "有效日期小于当前日期";
                return result;
            }
            // The total of ReturnQty over all lines must not equal zero to 4 decimals, so a sheet
            // whose quantities are all zero is rejected.
            if (entity.Details.Sum(o=>o.ReturnQty).Dequal(0, 4))
            {
                result.Msg = "请至少填写一笔退货数量。";
                return result;
            }
            // The voucher checks run only for new sheets that reference a voucher, so an edited
            // sheet keeps its voucher without being checked again. The red-reversal check looks
            // the voucher up as a ReceivingNote.
            if (entity.IsNewEntity && !string.IsNullOrEmpty(entity.VoucherId))
            {
                if (PelmeRa.Bll.DataBiz<SheetBiz>.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, false))
                {
                    result.Msg = "保存失败：引用的原始单据" + entity.VoucherId + "已经被引用！";
                    return result;
                }
                if (PelmeRa.Bll.DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag("ReceivingNote", entity.VoucherId))
                {
                    result.Msg = "保存失败：引用的原始单据[" + entity.VoucherId + "]已经被红冲！";
                    return result;
                }
            }
            
            result.Status = 1;
            return result;
        }
        protected override void OnSaveEntity(PreReturning entity)
        {
            // Lines whose ReturnQty is zero to 4 decimals are dropped before Amount is summed from
            // SubAmt, so Amount covers only the lines that are kept.
            entity.Details.RemoveAll(o => o.ReturnQty.Dequal(0, 4));
            entity.Amount = entity.Details.Sum(o => o.SubAmt);
            if (entity.IsNewEntity)
            {
                // Only a new sheet gets a number, from GetSheetNo with prefix "PY" for its branch.
                // A null or empty ReasonId is stored as an empty string.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PY", entity.BranchId);
                entity.Type = "PY";

                if (string.IsNullOrEmpty(entity.ReasonId))
                {
                    entity.ReasonId = string.Empty;
                }
            }
        }
        #endregion

        #region 提交订单和终止订单
        protected override ObjResult OnApprove(string id)
        {
            // Status is set to 1 before PreReturningBiz.Approve runs and is never changed
            // afterwards, so this method itself never reports Status 0.
            ObjResult result = new ObjResult();
            result.Status = 1;
            PreReturningBiz.Proxy.Approve(id, true, Sess.User.ID);
            return result;
        }

        /// <summary>
        /// 终止订单
        /// </summary>
        /// <param name="id">订单单号</param>
        /// <returns>返回执行结果</returns>
        protected override ObjResult OnStop(string id, string cancelReason)
        {
            // Status starts at 1 and drops to 0 only when OrderStop writes a non-empty message
            // into StrResult; that message becomes Msg.
            ObjResult result = new ObjResult() { Status = 1 };
            string StrResult = "";
            PreReturningBiz.Proxy.OrderStop(id, Sess.User.ID, cancelReason, out StrResult);
            if (!string.IsNullOrEmpty(StrResult))
            {
                result.Status = 0;
                result.Msg = StrResult;
            }
            return result;
        }
        #endregion

        #region 采购退货责任人签核/复核/( 下一笔)//首笔
        /// <summary>
        /// 采购退货单签核/复核/根据引用单号调入采购退货数据
        /// </summary>
        /// <param name="entity">采购退货单主体</param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object ReceivingNotePickNext(PreReturning entity)
        {
            // Returns a bare ObjResult with Status 0 when VoucherId is empty, when the voucher is
            // already referenced, or when item checks produce errors. On success it returns an
            // object holding Result, the updated Entity and the detail table Data, so callers must
            // handle both shapes.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };


            string id = entity.VoucherId;
            if (string.IsNullOrEmpty(id))
            {
                return result;
            }

            // A voucher already referenced by another purchase return sheet is rejected. VoucherId
            // is cleared on the passed entity, and the message names the sheet that references it.
            PreReturning ck = PreReturningBiz.Proxy.SearchByParams(new EntityParams() { SqlFilter = string.Format("a.VoucherId='{0}'", id.Replace("'", "''")) });
            if (ck != null)
            {
                entity.VoucherId = "";
                result.Msg = id + "已经被" + ck.Id + "引用";
                return result;
            }

            //如果单号不是退货订单,就判断是否是采购退货单
            PelmeRa.Model.Returning returningSheet = ReturningBiz.Proxy.SearchByParams(new EntityParams() { SqlFilter = string.Format("a.VoucherId='{0}'", id.Replace("'", "''")) });
            if (returningSheet != null)
            {
                entity.VoucherId = "";
                result.Msg = id + "已经被" + returningSheet.Id + "引用";
                return result;
            }



            ReceivingNote receivingNote = ReceivingNoteBiz.Proxy.Load(id);
            // Salesman, branch, supplier and document summary are copied from the receiving note
            // into the header; branch and supplier then scope the item checks below.
            entity.VoucherId = id;
            entity.SalesMan = receivingNote.SalesMan;
            entity.SalesManName = receivingNote.SalesManName;
            entity.BranchId = receivingNote.BranchId;
            entity.BranchName = receivingNote.BranchName;
            entity.SupplierId = receivingNote.SupplierId;
            entity.SupplierName = receivingNote.SupplierName;
            entity.DocumentSummaryId = receivingNote.DocumentSummaryId;
            entity.DocumentSummaryName = receivingNote.DocumentSummaryName;
            DataTable dt = GetTable();
            StringBuilder valid = new StringBuilder();
            //供应商
            string supplierid = entity.SupplierId;
            string branchid = entity.BranchId;
            string Ptype = entity.VoucherId;


            // The receiving note is loaded a second time for its details. A line is considered
            // only when IsExistOperid holds for the item and the current user; other lines are
            // skipped without any message.
            foreach (var item in ReceivingNoteBiz.Proxy.Load(Ptype).Details)
            {
                if (ItemBiz.Proxy.IsExistOperid(item.ItemId, Sess.User.ID))
                {
                    string strResult;
                   // ItemByProc checks the item for sheet type "PY" against branch and supplier.
                   // Any text it returns is collected as an error and no row is built for that
                   // line.
                   ItemProc itemProc = ItemBiz.Proxy.ItemByProc("PY", Sess.User.ID, Sess.User.OperBranchId, branchid, null, supplierid, null, item.ItemId, "0", 0, out strResult, "", "");
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        if (strResult != "")
                        {
                            valid.Append(strResult);
                        }
                    }
                    else
                    {
                        DataRow newRow = dt.NewRow();
                        newRow["ItemId"] = item.ItemId;
                        newRow["Barcode"] = item.Barcode;
                        newRow["ItemName"] = item.ItemName;
                        newRow["UnitId"] = item.UnitId;
                        newRow["UnitName"] = item.UnitName;
                        newRow["Size"] = item.Size;
                        // ReturnQty defaults to the full received quantity. Prices, amounts and
                        // rates are copied from the receiving line, while StockQty comes from
                        // ItemByProc.
                        newRow["ReturnQty"] = item.ReceiveQty;
                        //因为单位系数要变化
                        newRow["UnitFactor"] = item.UnitFactor;

                        newRow["ActualQty"] = item.ActualQty;
                        newRow["ActualPrice"] = item.ActualPrice;
                        newRow["HidActualPrice"] = newRow["ActualPrice"];
                        newRow["SubAmt"] = item.SubAmt;
                        newRow["CRetailPrice"] = item.CRetailPrice;
                        newRow["CRetailSubAmt"] = item.CRetailSubAmt;

                        newRow["TaxRate"] = item.TaxRate;
                        newRow["InTaxRate"] = item.InTaxRate;
                        newRow["Memo"] = item.Memo;
                        newRow["StockQty"] = itemProc.StockQty;
                        // Untaxed values divide by (1 + TaxRate), so TaxRate is a fraction. For
                        // example, ActualPrice 11.3 with TaxRate 0.13 gives 10.
                        newRow["UnTaxActualPrice"] = newRow["ActualPrice"].VarToFloat() / (1 + item.TaxRate);
                        newRow["UnTaxAmt"] = newRow["SubAmt"].VarToFloat() / (1 + item.TaxRate);
                        newRow["UnitBarcodeFlag"] = item.UnitBarcodeFlag;
                        // A BatchId containing a comma means several batches, and it is replaced
                        // by the text "自动分配"; a single batch is copied as it is.
                        newRow["BatchId"] = item.BatchId.VarToStr().Contains(",") ? "自动分配" : item.BatchId;

                        dt.Rows.Add(newRow);
                    }
                }

            }
            // Any collected error throws away all built rows and returns only the messages, joined
            // with no separator.
            if (valid.Length > 0)
            {
                result.Msg = valid.ToString();
                return result;
            }
            result.Status = 1;
            return new { Result = result, Entity = entity, Data = dt };
        }
        #endregion

        #region 加载采购退货单数据


        /// <summary>
        /// 商品添加的模板
        /// </summary>
        /// <param name="queryParam">查询条件</param>
        /// <param name="param">采购退货单主体</param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id carries the item list string, and param supplies branch and supplier.
            // The result is an ObjResult whose Msg holds the errors and whose Data holds the rows.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, id, param);
        }
        protected override Type DoGetEntityType()
        {
            // Only calls the base implementation.
            return base.DoGetEntityType();
        }
        /// <summary>
        /// 批发退货,零售退货，采购退货  ,主表引用的单据 
        /// </summary>
        /// <param name="dt">空的dataTable</param>
        /// <param name="sheetType">采购退货=PY</param>
        /// <param name="str_item">商品名称，形如罗浮宫;千金酸枣..形式；条码.商品名称用;隔开</param>
        /// <param name="param">参数</param>
        /// <returns></returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            // Unlike ReceivingNotePickNext, errors here do not discard rows: the result carries
            // both the messages and every row that was built.
            StringBuilder valid = new StringBuilder();
            string branchid = param.BranchId;
            string supplierid = param.SupplierId;
            // Entries are split on ';'. In each entry the text before the last '$' is the lookup
            // key and the text after it is the quantity. For example, "ABC$3" gives key "ABC" and
            // quantity 3. An entry with no '$', or with '$' only at position 0, is trimmed and
            // gets quantity 0. A key found before a '$' is not trimmed.
            string[] goods = str_item.Split(';');
            //为true时，单据商品自动合并
            bool itemAutoMergeFlag = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";
            //循环得到数据
            for (int i = 0; i < goods.Length; i++)
            {
                string barcode = goods[i].LastIndexOf('$') > 0 ? goods[i].Substring(0, goods[i].LastIndexOf('$')) : goods[i].Trim();
                double quantity = (goods[i].LastIndexOf('$') > 0 ? goods[i].Substring(goods[i].LastIndexOf('$') + 1) : "0").VarToFloat();
                string strResult;
                ItemProc itemProc = ItemBiz.Proxy.ItemByProc("PY", Sess.User.ID, Sess.User.OperBranchId, branchid, null, supplierid, null, barcode, "0", 0, out strResult, "", "");
                if (!string.IsNullOrEmpty(strResult))
                {
                    if (!"".Equals(strResult))
                    {
                        valid.Append(strResult);
                    }
                }
                else
                {
                    DataRow newRow = dt.NewRow();
                    newRow["ItemId"] = itemProc.Id;
                    newRow["Barcode"] = itemProc.Barcode;
                    newRow["ItemName"] = itemProc.Name;
                    newRow["UnitId"] = itemProc.UnitId;
                    newRow["UnitName"] = itemProc.UnitName;
                    newRow["Size"] = itemProc.Size;
                    newRow["ReturnQty"] = quantity;
                    //商品参考进价变为表体的进价
                    newRow["UnitFactor"] = itemProc.UnitFactor;
                    // The item's reference purchase price and purchase tax rate become the line's
                    // price, TaxRate and InTaxRate, so both tax rate columns start out equal.
                    newRow["ActualPrice"] = itemProc.PurchasePrice;
                    newRow["HidActualPrice"] = newRow["ActualPrice"];
                    newRow["CRetailPrice"] = itemProc.RetailPrice;
                    newRow["TaxRate"] = itemProc.PurchaseTaxRate;
                    //商品参考进项税率变为表体的进项税率 
                    newRow["InTaxRate"] = itemProc.PurchaseTaxRate;
                    newRow["UnTaxActualPrice"] = newRow["ActualPrice"].VarToFloat() / (1 + itemProc.PurchaseTaxRate);
                    newRow["StockQty"] = itemProc.StockQty;
                    newRow["Memo"] = itemProc.Memo;
                    //增加了进退数量字段信息 
                    newRow["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;
                    //实退数量
                    newRow["ActualQty"] = quantity.VarToFloat() * newRow["UnitFactor"].VarToFloat();
                    //小计金额
                    if (newRow["UnitBarcodeFlag"].VarToStr() == "0")
                    {
                        newRow["SubAmt"] = newRow["ActualQty"].VarToFloat() * newRow["ActualPrice"].VarToFloat();
                        newRow["CRetailSubAmt"] = newRow["ActualQty"].VarToFloat() * newRow["CRetailPrice"].VarToFloat();
                    }
                    else
                    {
                        newRow["SubAmt"] = newRow["ReturnQty"].VarToFloat() * newRow["ActualPrice"].VarToFloat();
                        newRow["CRetailSubAmt"] = newRow["ReturnQty"].VarToFloat() * newRow["CRetailPrice"].VarToFloat();
                    }
                    // UnTaxAmt removes the row's TaxRate from SubAmt, using the same division as
                    // the untaxed price.
                    newRow["UnTaxAmt"] = newRow["SubAmt"].VarToFloat() / (1 + newRow["TaxRate"].VarToFloat());
                    //取得商品价格跟踪方式
                    newRow["ValuationFlag"] = itemProc.ValuationFlag;
                    dt.Rows.Add(newRow);
                }
            }
            return new ObjResult() { Msg = valid.ToString(), Data = dt };
        }
        /// <summary>
        /// 商品导入
        /// </summary>
        /// <param name="dt">空DataTable</param>
        /// <param name="sheetType">采购退货=PY</param>
        /// <param name="str_item">档期所有显示的商品ID+拼音简称；商品ID+拼音简称..形式 格式为'|数量',</param>
        /// <param name="param">参数</param>
        /// <returns></returns>
        protected DataTable GetItemBySheetTypeImport(DataTable dt, string sheetType, string str_item, dynamic param)
        {

            // One call to GetImportItemList resolves the whole str_item string. Each returned row
            // becomes a detail line using the purchase unit, its factor and price, with CopyQty as
            // the return quantity. No error messages are gathered on this path.
            string supplierid = param.SupplierId;
            string branchid = param.BranchId;
            //为true时，单据商品自动合并
            bool itemAutoMergeFlag = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";
            DataTable table = ItemBiz.Proxy.GetImportItemList("PY", Sess.User.ID, Sess.User.OperBranchId, branchid, null, supplierid, null, "0", 0, str_item, "");
            //循环得到数据
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow newRow = dt.NewRow();
                newRow["ItemId"] = table.Rows[i]["Id"].VarToStr();
                newRow["Barcode"] = table.Rows[i]["Barcode"].VarToStr();
                newRow["ItemName"] = table.Rows[i]["Name"].VarToStr();
                newRow["UnitId"] = table.Rows[i]["PurchaseUnit"].VarToStr();
                newRow["UnitName"] = table.Rows[i]["PurchaseUnitName"].VarToStr();
                newRow["Size"] = table.Rows[i]["Size"].VarToStr();
                newRow["ReturnQty"] = table.Rows[i]["CopyQty"].VarToFloat();
                //商品参考进价变为表体的进价
                newRow["UnitFactor"] = table.Rows[i]["PurchaseUnitFactor"].VarToFloat();
                newRow["ActualPrice"] = table.Rows[i]["PurchasePrice"].VarToFloat();
                newRow["HidActualPrice"] = newRow["ActualPrice"];
                newRow["CRetailPrice"] = table.Rows[i]["RetailPrice"].VarToFloat();
                newRow["TaxRate"] = table.Rows[i]["PurchaseTaxRate"].VarToFloat();
                //商品参考进项税率变为表体的进项税率                                      
                newRow["InTaxRate"] = table.Rows[i]["PurchaseTaxRate"].VarToFloat();
                newRow["UnTaxActualPrice"] = newRow["ActualPrice"].VarToFloat() / (1 + table.Rows[i]["PurchaseTaxRate"].VarToFloat());
                newRow["StockQty"] = table.Rows[i]["StockQty"].VarToFloat();
                newRow["Memo"] = table.Rows[i]["Memo"].VarToStr();

                //增加了进退数量字段信息 
                newRow["UnitBarcodeFlag"] = table.Rows[i]["UnitBarcodeFlag"].VarToStr();
                //取得商品价格跟踪方式
                newRow["ValuationFlag"] = table.Rows[i]["ValuationFlag"].VarToStr();
                //实退数量
                newRow["ActualQty"] = newRow["ReturnQty"].VarToFloat() * newRow["UnitFactor"].VarToFloat();
                //小计金额
                if (newRow["UnitBarcodeFlag"].VarToStr() == "0")
                {
                    newRow["SubAmt"] = newRow["ActualQty"].VarToFloat() * newRow["ActualPrice"].VarToFloat();
                    newRow["CRetailSubAmt"] = newRow["ActualQty"].VarToFloat() * newRow["CRetailPrice"].VarToFloat();
                }
                else
                {
                    newRow["SubAmt"] = newRow["ReturnQty"].VarToFloat() * newRow["ActualPrice"].VarToFloat();
                    newRow["CRetailSubAmt"] = newRow["ReturnQty"].VarToFloat() * newRow["CRetailPrice"].VarToFloat();
                }

                newRow["UnTaxAmt"] = newRow["SubAmt"].VarToFloat() / (1 + newRow["TaxRate"].VarToFloat());

                int flowid = table.Rows[i]["FlowId"].VarToInt();
                dt.Rows.Add(newRow);

            }
            return dt;

        }

        private DataTable dtAddRow(DataTable dt, DataRow r, string BranchId)
        {
            //【商品经营范围设置】
            if (BranchBiz.Proxy.Load(BranchId).Property == "9")
            {
                BranchId = BranchBiz.Proxy.Load(BranchId).ParentId;
            }

            // With no ManageScope the row is always added. Otherwise it is added only when a scope
            // row for the item has the same itemid and an id equal to ManageScope, so an item with
            // no scope rows is left out.
            string ManageScope = BranchBiz.Proxy.Load(BranchId).ManageScope;
            if (String.IsNullOrEmpty(ManageScope))
            {
                dt.Rows.Add(r);
            }
            else
            {
                DataTable itemScopes = BranchManageScopeBiz.Proxy.GetScopeByItem(r["ItemId"].ToString());
                if (itemScopes != null && itemScopes.Rows.Count > 0)
                {
                    foreach (DataRow row in itemScopes.Rows)
                    {
                        if (row["itemid"].ToString().Trim() == r["ItemId"].ToString().Trim() && row["id"].ToString().Trim() == ManageScope)
                        {
                            dt.Rows.Add(r);
                        }
                    }
                }
            }
            return dt;

        }
        #endregion

        #region 查询选择通用商品
        /// <summary>
        /// 查询通用商品商品模板
        /// </summary>
        /// <param name="obj">主表数据</param>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // Builds SelectItemParams for the item picker by decoding an empty SelectItemParams
            // XML document, then sets sheet type "PY" and the current operator and branch.
            string supplierid = obj.Param.SupplierId;
            string str_operId = obj.Param.BranchId;
            string empty = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams p = new EntityParams();
            p.PagerInfo = new ZalvoRa.Core.PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            p.SqlFilter = empty;

            SelectItemParams oParam = StrUtil.DecodeParams(p.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            oParam.SheetType = "PY";
            oParam.OperId = Sess.User.ID;
            oParam.OperBranchId = Sess.User.OperBranchId;
            // The supplier restriction is set only when Purchase_Manage_ItemSup is "1" for the
            // user's organ; the branch is always set. Both keys pass through DecodeKeyAsStr.
            if (SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value == "1")
            {
                oParam.SupplierId = BaseUtil.DecodeKeyAsStr(supplierid);
            }
            oParam.BranchId = BaseUtil.DecodeKeyAsStr(str_operId);

            string value2Sql = obj.QueryParam.FieldValue;
            //返回匹配的个数，记录数
            DataTable oTable = ItemBiz.Proxy.GetItemIdBarcode(value2Sql, false, "", "");
            if (oTable.Rows.Count == 1)
            {
                oParam.SQL = string.Format(" and Item.Barcode = '{0}'", oTable.Rows[0]["Barcode"]);
                oParam.SupplierId = null;
            }
            else
            {
                oParam.SQL = Share.GetValueToSql(value2Sql, "cb");
            }
            //查询跟踪方式近时，结果仅有一个
            if (oTable.Rows.Count > 0)
            {
                // When a matched row has flag "1", the first such row replaces both earlier
                // filters with an exact Id and Barcode match and again drops the supplier
                // restriction.
                List<DataRow> flaggedRows = oTable.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList<DataRow>();
                //当查询跟踪方式时
                if (flaggedRows.Count > 0)
                {
                    oParam.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", flaggedRows[0]["Id"], flaggedRows[0]["Barcode"]);
                    oParam.SupplierId = null;
                }
            }

            return ItemBiz.Proxy.ListItemByProc(p.PagerInfo, oParam);
        }

        /// <summary>
        /// 单据模板用
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {


            // Each column is added by name only, and DataColumnCollection.Add with a name creates
            // string columns. Numbers written into rows are therefore stored as text, which is why
            // readers convert with VarToFloat. Writing a column name that is not in this list
            // throws.
            DataTable dtSupply = new DataTable()
            {
                Columns ={"FlowId"
                     ,"ItemId"
                    ,"Barcode"
                    ,"ItemName"
                    ,"UnitId"
                    ,"UnitName"
                    ,"Size"
                    ,"ReturnQty"
                    ,"ActualQty"
                    ,"UnitFactor"
                    ,"ActualPrice"
                    ,"HidActualPrice"
                    ,"SubAmt"
                    ,"CRetailPrice"
                    ,"CRetailSubAmt"
                    ,"TaxRate"
                    ,"InTaxRate"
                    ,"StockQty"
                    ,"UnTaxActualPrice"
                    ,"UnTaxAmt"
                    ,"Memo"
                    ,"BatchId"
                    ,"UnitBarcodeFlag"
                    ,"ValuationFlag"}
            };
            return dtSupply;
        }
        #endregion 

        #region 采购退货单供应商（首笔 ，上一笔，下一笔，末笔）跳转定位
        /// <summary>
        /// 采购退货单据供应商（首笔 ，上一笔，下一笔，末笔）跳转定位
        /// </summary>
        /// <param name="obj">采购退货单主体</param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object SupplierNext(dynamic obj)
        {
            // An empty supplierId returns Status 0 with a message. Otherwise the loaded supplier
            // is returned with Status 1.
            string supplierId = obj.supplierId;
            if (string.IsNullOrEmpty(supplierId))
            {
                return new { Result = new ObjResult() { Status = 0, Msg = "没有供应商数据" } };
            }
            else
            {
                Supplier supplier = SupplierBiz.Proxy.Load(supplierId);
                BaseUtil.EncodeKey(supplier.SalesMan, supplier.SalesManName);
                return new { Supplier = supplier, Result = new ObjResult() { Status = 1, Msg = "" } };
            }
        }
    }
    #endregion
}
