/*
 * Handles transfer-in sheets of type "TR" by overriding the hooks of a generic sheet page
 * controller: list defaults and SQL filtering, new-entity defaults, validation, save preparation
 * and approval. Validation and saving both drop zero-quantity lines. Validation then checks units,
 * batch ids and, by system settings, quantities against the referenced transfer-out voucher.
 * valiCreditLine is shared by validation and approval and compares a franchise branch's credit
 * line with its unpaid sheets. VoucherIdNext builds a prefilled entity and detail table from a
 * transfer-out sheet, swapping its two branches and repricing lines for destination branches of
 * property 6 or 8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using GalvaVio.Web;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using LanteTec.Model;
using PelmeRa.Web.Controllers.Page;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class TransferInController : SheetPageController<TransferIn>
    {
        /// <summary>
        /// Used as the Type stamped on new sheets and as the prefix argument to GetSheetNo;
        /// VoucherIdNext passes the same "TR" literally to GetDeliveryPrice.
        /// </summary>
        public static string SheetType = "TR";
        protected override string GetFuncId() { return "0712"; }

        //加载列表页面
        protected override object OnLoadListPage()
        {
            // The list page's initial date range comes from the user's query-day settings, not
            // from fixed dates.
            return new
            {
                OperDateFrom = user.SheetQueryDaysBegin,
                OperDateTo = user.SheetQueryDaysEnd
            };
        }

        //查询条件过滤, 生成查询SQL语句.
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with " 1=1 " lets every SqlUtil helper append its own AND clause without
            // treating the first condition specially.
            string sql = " 1=1 ";
            if (obj != null)
            {
                string dateFrom = "";
                string dateTo = "";
                // Each JSON key is handled once: the two date keys are only captured, four known
                // keys use exact or one-or-many matching, and any other key becomes a double-like
                // condition on the column of the same name.
                foreach (KeyValuePair<string,JToken> r in (JObject)obj)
                {
                    if (r.Key == "OperDateFrom")
                    {
                        // Dates are applied after the loop so both bounds go into one
                        // AndQSmallDate call, whichever order the keys arrive in.
                        dateFrom = r.Value.ToString();
                    }
                    else if (r.Key == "OperDateTo")
                    {
                        dateTo = r.Value.ToString();
                    }
                    else if (r.Key == "BranchId")
                    {
                        // The continue statements here and below end the iteration early; the else
                        // branch further down would be skipped anyway.
                        SqlUtil.AndOneOrManySql(ref sql, "a.BranchId", BaseUtil.VarToStr(r.Value));
                        continue;
                    }
                    else if (r.Key == "DestBranchId")
                    {
                        SqlUtil.AndOneOrManySql(ref sql, "a.DestBranchId", BaseUtil.VarToStr(r.Value));
                        continue;
                    }
                    else if (r.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(r.Value));
                        continue;
                    }
                    else if (r.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(r.Value));
                        continue;
                    }
                    else
                    {
                        //字段名只允许字母、数字和下划线.
                        if (!Regex.IsMatch(r.Key ?? "", "^[A-Za-z_][A-Za-z0-9_]*$"))
                        {
                            continue;
                        }
                        //默认以双Like方式拼接查询语句.
                        SqlUtil.AndQDoubleLike(ref sql, "a." + r.Key, BaseUtil.VarToStr(r.Value));
                    }
                }
                // Missing bounds are widened rather than omitted, so a date condition is always
                // added when a filter object exists; with only OperDateFrom given, the upper bound
                // becomes today plus ten years.
                DateTime dFrom = string.IsNullOrEmpty(dateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(dateFrom);
                DateTime dTo = string.IsNullOrEmpty(dateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(dateTo);
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", dFrom.ToString("yyyy-MM-dd"), dTo.ToString("yyyy-MM-dd"));
            }
            // The ordering clause is appended even when no filter object was passed, and depends
            // on the entity type and current user.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return sql;
        }

        //加载单据页面
        protected override object OnLoadPage(TransferIn entity)
        {
            return new { HideDeliveryPriceFlag = Sess.User.HideDeliveryPriceFlag };
        }

        //新建实体
        protected override void OnNewEntity(TransferIn entity)
        {
            // New sheets are stamped with the current time and the logged-in operator's organ, id
            // and name before the page shows them.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.IOFlag = 1;
        }

        //装载实体
        protected override void OnLoadEntity(TransferIn entity)
        {
        }

        //保存时验证数据有效性
        protected override ObjResult OnValidate(TransferIn entity)
        {
            // Both settings are read on every save and default to "0"; only the exact value "1"
            // turns a check on.
            bool bTransferInCheckOrderQty = MiscBiz.Proxy.GetSystemValue("Delivery_TransferIn_CheckOrderQty", "0") == "1" ? true : false;
            bool bAmountOrderQty = MiscBiz.Proxy.GetSystemValue("Delivery_TransferIn_CheckAmountOrderQty", "0") == "1" ? true : false;

            ObjResult r = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                r.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return r;
            }
            // Zero-quantity lines (compared to 4 decimals) are removed from entity.Details itself
            // before the emptiness check, so a sheet whose lines are all zero is rejected as
            // empty.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.TransferInQty, 0, 4)).ToList();
            if (entity.Details.Count <= 0)
            {
                r.Msg = "单据明细不能为空。";
                return r;
            }
            foreach (TransferInEntry tInEntry in entity.Details)
            {
                // Lines are checked in order (unit, batch, quantity) and the first failing line
                // ends validation with its own message.
                if (BaseUtil.IsEmpty(tInEntry.UnitId))
                {
                    r.Msg = "单据明细商品编码为" + tInEntry.ItemId + "的【单位】不能为空！";
                    return r;
                }
                if (BaseUtil.VarToStr(tInEntry.BatchMGTFlag) == "1")
                {
                    // BatchMGTFlag is compared as the string "1", so any other value skips the
                    // batch-id requirement.
                    if (tInEntry.BatchId == null || string.IsNullOrEmpty(tInEntry.BatchId))
                    {
                        r.Msg = "批次号不允许为空。";
                        return r;
                    }
                }
                //根据系统参数验证加盟商调拨入库和调拨出库数量设置
                //1.调拨入库数量必须等于调拨出库数量
                //2.不允许大于调拨出库数量
                if (!string.IsNullOrEmpty(entity.VoucherId))
                {
                    // When both settings are on, CheckAmountOrderQty wins. A nonzero outgoing
                    // quantity must equal this line's ActualQty (not TransferInQty) to 4 decimals,
                    // or with CheckOrderQty only not be exceeded by it; an outgoing quantity of 0
                    // skips the check.
                    if (bAmountOrderQty)
                    {
                        // One getOrderQty call is made per detail line. Example: outgoing 10 and
                        // ActualQty 8 passes under CheckOrderQty alone but is rejected here;
                        // ActualQty 12 is rejected by both settings.
                        double orderQty = TransferInBiz.Proxy.getOrderQty(entity.VoucherId, tInEntry.ItemId);
                        if (BaseUtil.Dequal(orderQty, 0, 4) || BaseUtil.Dequal(orderQty, tInEntry.ActualQty, 4))
                        {
                            continue;
                        }
                        r.Msg = "商品[" + tInEntry.ItemId + "]" + tInEntry.ItemName + ",系统设置：调拨入库数量不允许大于小于调拨出库数量。";
                        return r;
                    }
                    else if (bTransferInCheckOrderQty)
                    {
                        double orderQty = TransferInBiz.Proxy.getOrderQty(entity.VoucherId, tInEntry.ItemId);
                        // The equality test lets an ActualQty that exceeds orderQty only within 4
                        // decimals pass as equal.
                        if (!BaseUtil.Dequal(orderQty, 0, 4) && !BaseUtil.Dequal(orderQty, tInEntry.ActualQty, 4) && tInEntry.ActualQty > orderQty)
                        {
                            r.Msg = "商品[" + tInEntry.ItemId + "]" + tInEntry.ItemName + ",调拨入库数量不允许大于调拨出库数量。";
                            return r;
                        }
                    }
                }
            }

            //信用额度验证
            //获得系统参数信用额度设置，如果为1则需要验证信用额度       
            if (SysSettingBiz.Proxy.LoadByKey("ssLeague_Branch_CreditLine_Manage", Sess.User.OrganNo).Value == "1")
            {
                // The amount checked is the sum of line SubAmt only, whereas OnSaveEntity's Amount
                // also adds IndustryAmt.
                double amount = BaseUtil.VarToFloat(entity.Details.Sum(p => p.SubAmt));
                if (!valiCreditLine(entity, amount))
                {
                    r.Msg = "加盟商可用信用额度不足!";
                    return r;
                }
            }

            // Status becomes 1 only after every line and the credit check have passed; every
            // earlier return leaves it at 0 with a message.
            r.Status = 1;
            return r;
        }

        //保存实体
        protected override void OnSaveEntity(TransferIn entity)
        {
            entity.IsPosCreate = "0";
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.TransferInQty, 0, 4)).ToList(); //过滤掉数量为 0 的单据明细.
            // Totals are taken after the filter. Example: lines with SubAmt 100 and 50 and
            // IndustryAmt 5 and 0 give IndustryAmt 5 and Amount 155.
            entity.IndustryAmt = entity.Details.Sum(i => i.IndustryAmt);
            entity.Amount = entity.Details.Sum(i => i.SubAmt) + entity.IndustryAmt;
            // Voucher checks and numbering run only for new sheets; an edited sheet keeps its id
            // and type.
            if (entity.IsNewEntity)
            {
                if (!string.IsNullOrEmpty(entity.VoucherId))
                {
                    //如果原始单据已经存在,则单据使用.
                    if (SheetBiz.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, false))
                    {
                        throw new Exception("保存失败：引用的原始单据" + entity.VoucherId + "已经被引用。");
                    }
                    //原始单据已经被红冲,则不允许保存.
                    if (SheetBiz.Proxy.Check_VoucherRedStateFlag("TransferOut", entity.VoucherId))
                    {
                        throw new Exception("保存失败：引用的原始单据[" + entity.VoucherId + "]已经被红冲！");
                    }
                }
                //获取单据号并保存实体
                entity.Id = MiscBiz.Proxy.GetSheetNo(SheetType, entity.BranchId);
                entity.Type = SheetType;
            }
        }
        #region 信用额度验证
        /// <summary>
        /// 审核/保存时验证
        /// </summary>
        /// <param name="entity">订单</param>
        /// <param name="amount">金额</param>
        public bool valiCreditLine(TransferIn entity, double amount)
        {
            SysSetting s = SysSettingBiz.Proxy.LoadByKey("ssLeague_Branch_CreditLine_Manage", Sess.User.OrganNo);
            SysSetting s1 = SysSettingBiz.Proxy.LoadByKey("Delivery_TransferInOut_LeagueFlag", Sess.User.OrganNo);
            // A missing DestBranchId returns false before either setting is read, so such a sheet
            // fails approval even when both settings are off.
            string alliedShopId = entity.DestBranchId;
            if (string.IsNullOrEmpty(alliedShopId))
                return false;//如果没有加盟商则返回false
            Branch alliedShop = BranchBiz.Proxy.Load(alliedShopId);
            // Both settings must be "1"; otherwise, and for destination branches whose property is
            // not 6 or 8, the method returns true.
            if (s.Value == "1" && s1.Value == "1")
            {
                //只有加盟店需判断
                if (alliedShop.Property == "6" || alliedShop.Property == "8")
                {
                    Branch currentShop = BranchBiz.Proxy.Load(Sess.User.OrganNo);
                    // The parent is loaded from the allied branch's ParentId and used by the
                    // sibling test and the branch-office fallback below.
                    Branch parentShop = BranchBiz.Proxy.Load(alliedShop.ParentId);
                    //判断加盟商的上级是否是当前总部/分部
                    if (alliedShop.Id == currentShop.ParentId)
                    {
                        return true;
                    }
                    if (alliedShop.ParentId == currentShop.Id)
                    {//判断当前总部/分部是否是加盟商的上级,是的话默认为不校验信用额度
                        return true;
                    }
                    if (alliedShop.ParentId == currentShop.ParentId && parentShop.Property == "6")
                    {//加盟总部为加盟商和分部的上级
                        return true;
                    }
                    // A property-8 branch with no positive line of its own, whose parent has
                    // property 6, is checked against the parent's line and the parent's sheets.
                    if (alliedShop.LeagueCreditLine <= 0 && alliedShop.Property == "8" && parentShop.Property == "6")
                    {//如果是加盟分部
                        alliedShop = parentShop;
                    }

                    double LeagueCreditLine = alliedShop.LeagueCreditLine;//经营额度
                    double CreditLain = 0;//信用额度
                    DataTable orderTable = AlliedShopSheetStatusBiz.Proxy.ListByAlliedShopId(alliedShop.Id, Sess.User.ID, "", "");
                    // The outstanding amount is total SheetAmt minus total PaidAmt over the sheets
                    // listed for that branch and user.
                    CreditLain = DbUtil.SumTable(orderTable, "{0}", "SheetAmt") - DbUtil.SumTable(orderTable, "{0}", "PaidAmt");
                    double sum_amount = amount;

                    if (LeagueCreditLine - CreditLain < sum_amount)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
        //审核单据
        protected override ObjResult OnApprove(string id)
        {
            ObjResult r = new ObjResult { Status = 0 };
            // Approval reloads the stored sheet, so the credit check uses saved details rather
            // than the posted form.
            TransferIn entity = TransferInBiz.Proxy.Load(id);

            double sum_amount = BaseUtil.VarToFloat(entity.Details.Sum(p => p.SubAmt));
            // Unlike OnValidate, no setting is checked first here; valiCreditLine's own setting
            // test decides, apart from its missing-destination case.
            if (!valiCreditLine(entity, sum_amount))
            {
                r.Msg = "加盟商可用信用额度不足，审核失败！";
                return r;
            }

            // Approve runs only after the credit check passes; a failure returns Status 0 without
            // calling it.
            TransferInBiz.Proxy.Approve(id, true, Sess.User.ID);
            r.Status = 1;
            return r;
        }
        protected override Type DoGetEntityType()
        {
            // Simply defers to the base class type.
            return base.DoGetEntityType();
        }
        protected DataTable GetTable()
        {
            // Columns added by name alone are string-typed, so numbers assigned in VoucherIdNext
            // are stored as text; every row key used there must appear in this list or the
            // assignment throws.
            return new DataTable
            {
                Columns = {
                    "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "TransferInQty", "UnitFactor", "ActualQty", "ActualPrice", "SubAmt",
                    "RetailPrice", "RetailSubAmt", "TaxRate", "InTaxRate", "UnTaxActualPrice","UnTaxAmt", "RetailUnTaxAmt", "ShelfLife", "Memo",
                    "StockQty", "BatchId", "BatchMGTFlag","PiecePrice","PieceQty","IndustryAmt","TotalAmt",
                    "SellWay", "UnitBarcodeFlag"
                }
            };
        }
        [System.Web.Http.HttpPost]
        public object VoucherIdNext(TransferIn entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            DataTable table = GetTable();

            //根据出库id加载出库
            TransferOut outObj = TransferOutBiz.Proxy.Load(entity.VoucherId);
            // A transfer-in mirrors its transfer-out: the out sheet's destination becomes this
            // sheet's BranchId and the out sheet's source becomes DestBranchId.
            entity.BranchId = outObj.DestBranchId;//调入反的调出方
            entity.BranchName = outObj.DestBranchName;//调入反的调出方名字
            entity.DestBranchId = outObj.BranchId;//调入反的调入方
            entity.DestBranchName = outObj.BranchName;//调入反的调入方名字
            entity.DocumentSummaryId = outObj.DocumentSummaryId;
            entity.DocumentSummaryName = outObj.DocumentSummaryName;
            //用于判断加载物料是否是总部/分部管理类别
            string branchEntity = BranchBiz.Proxy.Load(entity.BranchId).Property;
            //加载操作员
            Operator operEntity = OperatorBiz.Proxy.Load(Sess.User.ID);

            foreach (TransferOutEntry outEntry in outObj.Details)
            {
                //只有操作员可以订货的物料才能添加进去
                if (ItemBiz.Proxy.IsExistOperid(outEntry.ItemId, Sess.User.ID, operEntity))
                {
                    DataRow row = table.NewRow();
                    row["ItemId"] = outEntry.ItemId;
                    row["Barcode"] = outEntry.Barcode;
                    row["ItemName"] = outEntry.ItemName;
                    row["UnitId"] = outEntry.UnitId;
                    row["UnitName"] = outEntry.UnitName;
                    row["Size"] = outEntry.Size;
                    // Both TransferInQty and ActualQty are copied unchanged from the outgoing
                    // line.
                    row["TransferInQty"] = outEntry.TransferOutQty;//实际调入数量=实际调出的数量
                    row["UnitFactor"] = outEntry.UnitFactor;
                    row["UnitBarcodeFlag"] = outEntry.UnitBarcodeFlag;
                    row["ActualQty"] = outEntry.ActualQty;

                    double actualPrice = outEntry.ActualPrice;
                    #region  /*重新计算加盟商的 实际单价=加盟商价格(省) * 系数*/
                    // Repricing happens only for property 6 or 8 when the accounting setting is
                    // not "1". Example: delivery price 2.5 with UnitBarcodeFlag "1" and UnitFactor
                    // 12 gives 30.
                    if (branchEntity == "6" || branchEntity == "8")
                    {
                        if (MiscBiz.Proxy.GetSystemValue("Delivery_TransferInOut_AccountFlag", "0") != "1")
                        {//无成本调拨
                            actualPrice = ItemBiz.Proxy.GetDeliveryPrice("TR", entity.BranchId, entity.DestBranchId, outEntry.ItemId);
                            if (outEntry.UnitBarcodeFlag == "1")
                            {
                                actualPrice = actualPrice * outEntry.UnitFactor;
                            }
                        }
                    }
                    #endregion
                    row["ActualPrice"] = actualPrice;

                    // With flag "0", ActualQty 24 at 2.5 gives 60; with flag "1", TransferOutQty 2
                    // at 30 also gives 60.
                    row["SubAmt"] = outEntry.UnitBarcodeFlag == "0" ? outEntry.ActualQty * actualPrice : outEntry.TransferOutQty * actualPrice;
                    row["RetailPrice"] = outEntry.RetailPrice;
                    row["RetailSubAmt"] = outEntry.RetailSubAmt;
                    row["TaxRate"] = outEntry.TaxRate;
                    //增加进项税率取值
                    row["InTaxRate"] = outEntry.InTaxRate;
                    row["ShelfLife"] = ItemBiz.Proxy.ShelfLife(outEntry.ItemId);
                    // Each line loads its item to read the batch flag, which decides whether a
                    // batch id is carried over.
                    row["BatchMGTFlag"] = ItemBiz.Proxy.Load(BaseUtil.VarToStr(outEntry.ItemId)).BatchMGTFlag ? "1" : "0";
                    if (BaseUtil.VarToStr(row["BatchMGTFlag"]) == "1")
                    {
                        // A batch id holding several comma-separated batches is replaced by the
                        // fixed text shown, so one line never carries a list.
                        row["BatchId"] = BaseUtil.VarToStr(outEntry.BatchId).Contains(",") ? "自动分配" : outEntry.BatchId;
                    }
                    else
                    {
                        row["BatchId"] = "";
                    }

                    //调拨类型：加盟调拨进 要计算含税价格和未税价格
                    //未税金额=含税金额/(1+税率) 未税单价=单价/(1+税率)
                    row["UnTaxAmt"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(row["SubAmt"]) / (1 + outEntry.TaxRate)); ;//未税金额
                    row["RetailUnTaxAmt"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(row["RetailSubAmt"]) / (1 + outEntry.TaxRate)); ;//零售未税金额
                    row["UnTaxActualPrice"] = BaseUtil.VarToFloat(row["ActualPrice"]) / (1 + outEntry.TaxRate);//未税单价

                    // Stock is totalled for the transfer-in BranchId, which is the out sheet's
                    // destination.
                    row["StockQty"] = ItemBiz.Proxy.GetItemStockQtyTotal(outEntry.ItemId, SqlUtil.GetSQLValue(entity.BranchId));
                    row["Memo"] = outEntry.Memo;
                    //加载件数和件价
                    row["PieceQty"] = outEntry.PieceQty;
                    row["PiecePrice"] = outEntry.PiecePrice;
                    row["IndustryAmt"] = outEntry.IndustryAmt;
                    // The line total adds the industry amount to SubAmt, the same combination
                    // OnSaveEntity uses for the sheet Amount.
                    row["TotalAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) + BaseUtil.VarToFloat(row["IndustryAmt"]);
                    table.Rows.Add(row);
                }
            }
            result.Status = 1;
            // Nothing is saved here; the filled entity and table are returned for the page to edit
            // and save later.
            return new
            {
                Result = result,
                Entity = entity,
                Details = table,
            };
        }

        public object DateToVar(DateTime o)
        {
            // DateTime.MinValue is the only value not greater than itself, so only that value
            // becomes DBNull and every other date is returned as is.
            if (DateTime.Compare(o, DateTime.MinValue) > 0)
            {
                return o;
            }
            else
            {
                return DBNull.Value;
            }
        }
    }
}
