/*
 * Serves the delivery-center return request sheet (sheet type "DQ") through the hooks of
 * SheetPageController. It builds the list-query SQL filter, fills defaults for a new sheet from
 * the session user and the branch's delivery center, derives a status label on load, drops
 * zero-quantity lines and totals the amount on save, and validates before storing. Item lines
 * reach the page by copying a receiving voucher, by parsing an "itemId$qty" list, or through a
 * combobox item lookup; the first two fill the DataTable schema from GetTable. Approve and stop
 * pass straight through to DeliveryReturnRequestBiz under the current user's ID.
 */
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// 配送中心配退申请单控制器
    /// </summary>
    public class DeliveryReturnRequestController : SheetPageController<DeliveryReturnRequest>
    {
        /// <summary>
        /// 按照功能编码取得本页对应使用的功能编码
        /// </summary>
        protected override string GetFuncId()
        {
            return "0704";
        }

        /// <summary>
        /// Builds the list WHERE clause from the always-true "1 = 1", so each SqlUtil helper
        /// appends its condition to a valid base. The Id field is matched with a double-sided like,
        /// and the other fields are matched exactly.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string id = obj.Id;
            string branchName = obj.BranchName;
            string dcBranchName = obj.DCBranchName;
            string operId = obj.OperId;
            string where = "1 = 1";
            SqlUtil.AndQDoubleLike(ref where, "a.Id", ZalvoRa.Core.BaseUtil.VarToStr(id));
            // Branch, delivery center and operator arrive as encoded key/value strings; only the
            // decoded key part is compared against the Id columns.
            SqlUtil.AndQSame(ref where, "a.BranchId", BaseUtil.DecodeKeyAsStr(branchName));
            SqlUtil.AndQSame(ref where, "a.DCBranchId", BaseUtil.DecodeKeyAsStr(dcBranchName));
            SqlUtil.AndQSame(ref where, "a.OperId", BaseUtil.DecodeKeyAsStr(operId));
            // A missing start date falls back to the fixed early date in the code and a missing
            // end date to ten years after today, so leaving both blank in effect removes the date
            // restriction.
            DateTime operDateFrom = String.IsNullOrEmpty(obj.OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(obj.OperDateFrom);
            DateTime operDateTo = String.IsNullOrEmpty(obj.OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(obj.OperDateTo);

            // Both bounds are passed as yyyy-MM-dd strings, so any time of day in the input is
            // dropped before filtering.
            SqlUtil.AndQSmallDate(ref where, "a.operDate", operDateFrom.ToString("yyyy-MM-dd"), operDateTo.ToString("yyyy-MM-dd"));

            string approveFlag = obj.ApproveFlag;
            SqlUtil.AndQSame(ref where, "a.ApproveFlag", BaseUtil.VarToStr(approveFlag));
            where += EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            // The returned text also carries the multi-stage approval SQL that EntityBiz produced
            // for this entity type and the current user.
            return where;
        }

        protected override object OnLoadListPage()
        {
            // The list page opens with the default query range stored on the user
            // (SheetQueryDaysBegin/End), not with the open range used when the dates are empty.
            string operDateFrom = user.SheetQueryDaysBegin;
            string operDateTo = user.SheetQueryDaysEnd;
            return new
            {
                OperDateFrom = operDateFrom,
                OperDateTo = operDateTo
            };
        }

        protected override object OnLoadPage(DeliveryReturnRequest entity)
        {
            bool hideActualPriceFlag = user.HideActualPriceFlag;
            bool actualPriceSubAmt = user.Delivery_Change_ActualPriceSubAmt;
            // Field dictionary for "DeliveryReturn" with an always-true filter, so every
            // dictionary row for this sheet is returned.
            DataTable dictList = EntityBiz<DictTableBiz, DictTable>.Proxy.GetDict("DeliveryReturn", "1=1");
            // Only the exact system value "1" enables editing the unit factor; a missing setting
            // defaults to "0" and anything else gives false.
            bool updateUnitFactorFlag = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1" ? true : false;
            return new
            {
                HideActualPriceFlag = hideActualPriceFlag, //隐藏进价(true为不隐藏，false为隐藏)
                ActualPriceSubAmt = actualPriceSubAmt, //进价不等成本是否控制金额(true为不控制，false为控制)
                DictList = dictList,//查看修改栏位字典
                UpdateUnitFactorFlag = updateUnitFactorFlag //可修改单位换算率
            };
        }

        protected override void OnNewEntity(DeliveryReturnRequest entity)
        {
            // A new sheet starts under the session user as operator and operating branch, and is
            // marked not yet effective.
            entity.OperDate = System.DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            entity.EffectFlag = false;
            entity.EffectFlagName = "未生效";

            // When the user has a default branch, it is stored as an encoded key/value pair: the
            // key becomes BranchId and the value becomes BranchName.
            if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                string val = Sess.User.DefaultBranch;
                entity.BranchId = ZalvoRa.Core.BaseUtil.DecodeKeyAsStr(val);
                entity.BranchName = ZalvoRa.Core.BaseUtil.DecodeValueAsStr(val);
                // The branch is loaded to find its delivery center, and DCBranchName is shown as
                // "[id]name" built from the branch's delivery fields.
                Branch branchM = EntityBiz<BranchBiz, Branch>.Proxy.Load(ZalvoRa.Core.BaseUtil.DecodeKeyAsStr(entity.BranchId));
                entity.DCBranchId = branchM.DeliveryBranchId;
                entity.DCBranchName = "[" + branchM.DeliveryBranchId + "]" + branchM.DeliveryBranchName;
            }

            // If the valid-days setting is absent or empty, ValidityDate is left unset. For
            // example, "7" makes it seven days after now, including the current time of day.
            string days = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_ReturnRequest_ValidDays", null);
            if (!string.IsNullOrEmpty(days))
            {
                entity.ValidityDate = System.DateTime.Now.AddDays(ZalvoRa.Core.BaseUtil.VarToInt(days));
            }
        }

        protected override void OnLoadEntity(DeliveryReturnRequest entity)
        {

            // The label is set in order of increasing precedence, with each later check
            // overwriting the earlier one. The base label comes from ApproveFlag, an expired
            // ValidityDate overrides it, and a terminated sheet overrides both. For example, an
            // approved sheet whose validity ended yesterday shows as expired.
            if (!entity.ApproveFlag)
            {
                entity.EffectFlagName = "未生效";
            }
            else
            {
                entity.EffectFlagName = "已生效";
            }

            if (entity.ValidityDate < DateTime.Today)
            {
                entity.EffectFlagName = "已过期";
            }
            // Termination is recognised by a recorded CancelOper together with EffectFlag being
            // false.
            if (!string.IsNullOrEmpty(entity.CancelOper) && entity.EffectFlag == false)
            {
                entity.EffectFlagName = "已终止";
            }

        }



        protected override void OnSaveEntity(DeliveryReturnRequest entity)
        {
            // Lines for which BaseUtil.Dequal(ReturnQty, 0, 4) holds are removed before totalling,
            // so zero-quantity rows never reach storage or the amount.
            entity.Details = (from r in entity.Details

                              where !BaseUtil.Dequal(r.ReturnQty, 0, 4)
                              select r).ToList();
            entity.IsPosCreate = "0";
            // Amount is the plain sum of the remaining lines' SubAmt as sent by the page; it is
            // not recalculated from quantity and price here.
            double amount = 0;
            foreach (DeliveryReturnRequestEntry entry in entity.Details)
            {
                amount += entry.SubAmt;
            }
            entity.Amount = amount;
            // Only new sheets get a number, taken from GetSheetNo with prefix "DQ" for the sheet's
            // branch, so existing sheets keep their Id on re-save.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("DQ", entity.BranchId);
                entity.Type = "DQ";
            }
        }

        protected override ObjResult OnValidate(DeliveryReturnRequest entity)
        {
            // Status stays 0 on every failure path, and Msg carries the reason. Status is set to 1
            // only after all checks pass.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            // Uses the same zero test as OnSaveEntity, so a sheet is rejected when every line
            // would be dropped on save.
            if ((from r in entity.Details

                 where !BaseUtil.Dequal(r.ReturnQty, 0, 4)
                 select r).ToList().Count == 0)
            {
                result.Msg = "配退数量不能都为0。";
                return result;
            }
            if (!GalvaVio.Web.WebUI.LenValidate(entity.Memo, 200))
            {
                result.Msg = "备注长度不能超过200位字符（100个汉字）。";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override ObjResult OnApprove(string id)
        {
            // Always reports Status 1; only an exception from the Biz Approve call stops this
            // result from being returned.
            ObjResult result = new ObjResult();
            result.Status = 1;
            EntityBiz<DeliveryReturnRequestBiz, DeliveryReturnRequest>.Proxy.Approve(id, true, Sess.User.ID);
            return result;
        }

        /// <param name="obj">{"BranchId":"真实门店"}</param>
        [System.Web.Http.HttpPost]
        public object SelectBranch(dynamic obj)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            string branchId = obj.BranchId;
            // Loads the branch by the raw BranchId from the request, without decoding a key/value
            // pair.
            Branch branchM = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId);
            // A non-partner branch returns only the result with Status 0. Otherwise the caller
            // also receives the loaded Branch entity.
            if (branchM.DeliveryBranchFlag == "0")//如果等于'0',表示该门店不属于配送中心合作门店
            {
                result.Status = 0;
                return new
                {
                    result = result
                };
            }

            result.Status = 1;
            return new
            {
                result = result,
                Branch = branchM
            };
        }

        /// <param name="entity">
        /// {"VoucherId":"XSCKT0011612260001"}
        /// </param>
        [System.Web.Http.HttpPost]
        public object SelectOrderVoucherPickNext(DeliveryReturnRequest entity)
        {

            // Copies a delivery receiving voucher into a return request. The header branch fields
            // go onto the entity, and each detail line is checked through ItemByProc for sheet
            // type "DQ" before it becomes a row.
            StringBuilder msg = new StringBuilder();

            string VoucherId = entity.VoucherId;
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            // An empty VoucherId returns the bare result with Status 0 rather than the anonymous
            // Result/Entity/Dt object.
            if (String.IsNullOrEmpty(VoucherId))
            {
                return result;
            }
            DataTable dt = GetTable();
            string branchId = "";
            string dcBranchId = "";
            DeliveryReceiving selectPurchaseReceiving = EntityBiz<DeliveryReceivingBiz, DeliveryReceiving>.Proxy.Load(VoucherId);
            entity.VoucherId = selectPurchaseReceiving.Id;
            branchId = selectPurchaseReceiving.BranchId;
            entity.BranchId = selectPurchaseReceiving.BranchId;
            entity.BranchName = selectPurchaseReceiving.BranchName;
            dcBranchId = selectPurchaseReceiving.DCBranchId;
            entity.DCBranchId = selectPurchaseReceiving.DCBranchId;
            entity.DCBranchName = selectPurchaseReceiving.DCBranchName;
            foreach (DeliveryReceivingEntry r in selectPurchaseReceiving.Details)
            {
                string procMessage = "";
                ItemProc itemProcM = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DQ", Sess.User.ID, Sess.User.OperBranchId, dcBranchId, branchId, null, null, r.ItemId, "0", 0, out procMessage);
                // Items rejected by ItemByProc are skipped and their message is collected; when
                // the procedure gave no text, a "not found [id]name" message is built instead.
                if (itemProcM == null)
                {
                    string tmp = string.IsNullOrEmpty(procMessage) ? "未找到商品[" + r.ItemId + "]" + r.ItemName + "。" : procMessage;
                    msg.Append(tmp);
                }
                else
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = r.ItemId;
                    row["Barcode"] = r.Barcode;
                    row["ItemName"] = r.ItemName;
                    row["UnitId"] = r.UnitId;
                    row["UnitName"] = r.UnitName;
                    row["Size"] = r.Size;
                    // The received quantity becomes the proposed return quantity, so the whole
                    // received amount is offered for return by default.
                    row["ReturnQty"] = r.ReceiveQty;
                    row["UnitFactor"] = r.UnitFactor;
                    row["ActualQty"] = r.ActualQty;
                    row["ActualPrice"] = r.ActualPrice;
                    row["SubAmt"] = r.SubAmt;
                    row["TaxRate"] = r.TaxRate;
                    row["RetailPrice"] = r.RetailPrice;
                    // Stock on hand comes from the item procedure for this branch pair, not from
                    // the voucher line.
                    row["StockQty"] = itemProcM.EnquiryStockQty;
                    DataTable dtSupplierM = EntityBiz<ItemBiz, Item>.Proxy.GetSupplierForId(itemProcM.Id);
                    // The supplier is taken from the first row's first two columns of
                    // GetSupplierForId.
                    row["SupplierId"] = dtSupplierM.Rows[0][0];
                    row["SupplierName"] = dtSupplierM.Rows[0][1];
                    row["Memo"] = r.Memo;
                    row["UnitBarcodeFlag"] = r.UnitBarcodeFlag;
                    dt.Rows.Add(row);
                }
            }

            // Status is 1 even when some lines were skipped; Msg then lists the skipped items.
            result.Status = 1;
            result.Msg = msg.ToString();

            return new
            {
                Result = result,
                Entity = entity,
                Dt = dt
            };
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id holds the item list text that GetItemBySheetType parses; param
            // supplies the sheet type and the branch pair.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return this.GetItemBySheetType(dt, sheetType, id, param);
        }

        protected override System.Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {

            StringBuilder msg = new StringBuilder();
            string branchId = param.BranchId;
            string dcBranchId = param.DCBranchId;
            // Entries are separated by ';', and each entry has the form "itemId$qty".
            string[] strs = id.Split(';');

            for (int i = 0; i < strs.Length; i++)
            {
                // The text after the last '$' is the quantity. For example, "1001$3" gives item
                // "1001" with quantity 3, while "1001" with no '$' gives quantity 0. A '$' at
                // position 0 is not treated as a separator.
                string itemId = strs[i].LastIndexOf('$') > 0 ? strs[i].Substring(0, strs[i].LastIndexOf('$')) : strs[i].Trim();
                double qty = ZalvoRa.Core.BaseUtil.VarToFloat(strs[i].LastIndexOf('$') > 0 ? strs[i].Substring(strs[i].LastIndexOf('$') + 1) : "0");
                string procMessage = "";
                ItemProc itemProcM = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DQ", Sess.User.ID, Sess.User.OperBranchId, dcBranchId, branchId, null, null, itemId, "0", 0, out procMessage);
                // Any message from the procedure skips the item, even when an ItemProc object was
                // also returned.
                if (!string.IsNullOrEmpty(procMessage) && procMessage != "")
                {
                    msg.Append(procMessage);
                }
                else
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = itemProcM.Id;
                    row["Barcode"] = itemProcM.Barcode;
                    row["ItemName"] = itemProcM.Name;
                    row["UnitId"] = itemProcM.UnitId;
                    row["UnitName"] = itemProcM.UnitName;
                    row["Size"] = itemProcM.Size;
                    row["ReturnQty"] = qty;
                    row["UnitFactor"] = itemProcM.UnitFactor;

                    //填入后台重新组装行
                    row["ActualPrice"] = itemProcM.ActualPrice;//所选商品的进价
                    row["RetailPrice"] = itemProcM.RetailPrice;//所选商品的零售价
                    row["StockQty"] = itemProcM.EnquiryStockQty;

                    row["UnitBarcodeFlag"] = itemProcM.UnitBarcodeFlag;//所选商品的小单位条码
                    //所选商品的供应商
                    DataTable dtSupplierM = EntityBiz<ItemBiz, Item>.Proxy.GetSupplierForId(itemProcM.Id);
                    row["SupplierId"] = dtSupplierM.Rows[0][0];
                    row["SupplierName"] = dtSupplierM.Rows[0][1];



                    bool isUnitBarcode = ZalvoRa.Core.BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "1";//大单位条码标志
                    //商品编号条码带出后的
                    //退货数量配货单位
                    row["ActualQty"] = ZalvoRa.Core.BaseUtil.VarToFloat(row["ReturnQty"]) * ZalvoRa.Core.BaseUtil.VarToFloat(row["UnitFactor"]);
                    // With the unit barcode flag set, the amount is ReturnQty times price;
                    // otherwise it is ActualQty times price. For example, price 2.5, factor 12 and
                    // quantity 3 give 7.5 with the flag set and 90 without it.
                    row["SubAmt"] = isUnitBarcode ? (ZalvoRa.Core.BaseUtil.VarToFloat(row["ReturnQty"]) * ZalvoRa.Core.BaseUtil.VarToFloat(row["ActualPrice"])) : ZalvoRa.Core.BaseUtil.VarToFloat(row["ActualQty"]) * ZalvoRa.Core.BaseUtil.VarToFloat(row["ActualPrice"]);  //加载商品页面金额

                    dt.Rows.Add(row);

                }
            }
            // Status is left at its default, and Msg concatenates every skipped-item message.
            return new ObjResult()
            {
                Msg = msg.ToString(),
                Data = dt
            };
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // Builds the combobox item query. An empty SelectItemParams document is decoded into
            // the model, which is then filled with the sheet type, the user and the decoded branch
            // keys. Paging asks for the first page with a page size of 1.
            string dcBranchId = obj.Param.DCBranchId;
            string branchId = (obj.Param).BranchId;
            string entityStr = "<?xml version='1.0' encoding='utf-16'?> " +
                                                                            "<SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' " +
                                                                            "xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams();
            entityParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            entityParams.SqlFilter = entityStr;
            SelectItemParams selectItemParamsModel = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectItemParamsModel.SheetType = "DQ";
            selectItemParamsModel.OperId = Sess.User.ID;
            selectItemParamsModel.OperBranchId = Sess.User.OperBranchId;//操作人登录的机构编号
            selectItemParamsModel.BranchId = BaseUtil.DecodeKeyAsStr(branchId);
            // The decoded delivery-center key is stored in the DCBranchName property of the model.
            selectItemParamsModel.DCBranchName = BaseUtil.DecodeKeyAsStr(dcBranchId);

            string fieldValue = ZalvoRa.Core.BaseUtil.VarToStr(obj.QueryParam.FieldValue);

            DataTable dtItemIdBarcode = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(fieldValue, false, "", "");
            // Exactly one Id/barcode match narrows the query to that barcode, with single quotes
            // doubled. Otherwise Share.GetValueToSql builds the filter from the typed text.
            if (dtItemIdBarcode.Rows.Count == 1)
            {
                selectItemParamsModel.SQL = string.Format(" and Item.Barcode = '{0}'", Convert.ToString(dtItemIdBarcode.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                selectItemParamsModel.SQL = Share.GetValueToSql(fieldValue, "cb");
            }
            if (dtItemIdBarcode.Rows.Count > 0)
            {
                // A matched row flagged "1" overrides the earlier filter: the query then uses both
                // Id and Barcode from the first such row, and the supplier filter is cleared.
                List<DataRow> dr1List = dtItemIdBarcode.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (dr1List.Count > 0)
                {
                    selectItemParamsModel.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", Convert.ToString(dr1List[0]["Id"]).Replace("'", "''"), Convert.ToString(dr1List[0]["Barcode"]).Replace("'", "''"));
                    selectItemParamsModel.SupplierId = null;
                }

            }

            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, selectItemParamsModel);
        }

        protected DataTable GetTable()
        {
            // Columns are added by name only, so every column is typed string and numbers stored
            // in rows are read back through VarToFloat. FlowId is never filled by the shown code.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("ReturnQty");
            dt.Columns.Add("ActualQty");
            dt.Columns.Add("UnitFactor");
            dt.Columns.Add("ActualPrice");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("SubAmt");
            dt.Columns.Add("StockQty");
            dt.Columns.Add("UnitBarcodeFlag");
            dt.Columns.Add("SupplierId");
            dt.Columns.Add("SupplierName");
            dt.Columns.Add("TaxRate");
            dt.Columns.Add("Memo");
            return dt;
        }

        protected override ObjResult OnStop(string id, string cancelReason)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string message;
            // Any non-empty message from OrderStop is treated as failure and returned with Status
            // 0; only a silent call reports Status 1.
            EntityBiz<DeliveryReturnRequestBiz, DeliveryReturnRequest>.Proxy.OrderStop(id, Sess.User.ID, cancelReason, out message);
            if (!string.IsNullOrEmpty(message))
            {
                result.Msg = message;
                return result;
            }
            result.Status = 1;
            return result;
        }
    }

}
