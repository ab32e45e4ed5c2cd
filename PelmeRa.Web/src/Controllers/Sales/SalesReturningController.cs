/*
 * Backs the sales-return sheet page for "RI" sheets. It builds the list filter, fills defaults on
 * new sheets and checks lines and prices before save. It sums header totals, and approves or
 * reverses sheets through SalesReturningBiz, where a reversal writes a negated copy. The
 * item-entry endpoints all fill rows with the column set from GetTable, so the page grid receives
 * one layout. These are barcode entry, id-list entry, combobox search and loading lines from an
 * "SI" or "SR" voucher. Operator id, branch and permission flags come from Sess.User throughout,
 * and item pricing and messages come from ItemBiz.Proxy.ItemByProc called with sheet type "RI".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Http;
using System.Text;

using ZalvoRa.Core;

using PelmeRa.Web.Models;
using PelmeRa.Model;
using PelmeRa.Bll;

#pragma warning disable 1591

namespace PelmeRa.Web.Controllers.Sales
{
    using Stock = PelmeRa.Model.Stock;
    /// <summary>
    /// Sheet controller for SalesReturning entities, overriding the generic base's list, load,
    /// validate, save, approve, reverse and copy hooks and adding item-entry actions.
    /// </summary>
    public class SalesReturningController : Page.SheetPageController<SalesReturning>
    {
        /// <summary>
        /// Function id this page reports through the GetFuncId override.
        /// </summary>
        protected override string GetFuncId() { return "0508"; }

        /// <summary>
        /// Gives the list page its initial query window from the operator's configured begin and
        /// end day settings.
        /// </summary>
        protected override object OnLoadListPage()
        {
            //新单中查询最近N天的数据
            return new
            {
                Begin = Sess.User.SheetQueryDaysBegin,
                End = Sess.User.SheetQueryDaysEnd
            };
        }

        /// <summary>
        /// Builds the WHERE fragment for the list query from the posted filter object and returns
        /// it as a string.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Each filter value is read from the dynamic object as a string; a missing member
            // would fail at runtime.
            string Id = obj.Id;
            string BranchId = obj.BranchId;
            string CustomerId = obj.CustomerId;
            string OperId = obj.OperId;
            string SalesMan = obj.SalesMan;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            // The posted field is AccountStatus, but it is matched against the PayStatus column.
            string PayStatus = obj.AccountStatus;
            string Memo = obj.Memo;

            // Starts from " 1=1 " so each SqlUtil helper, which takes the string by ref, can
            // append its own AND clause whether or not earlier ones were added.
            string sqlFilter = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", Id);
            SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", BranchId);
            SqlUtil.AndQSame(ref sqlFilter, "a.CustomerId", CustomerId);
            SqlUtil.AndQSame(ref sqlFilter, "a.OperId", OperId);
            SqlUtil.AndQSame(ref sqlFilter, "a.SalesMan", SalesMan);
            // A blank From date falls back to 2000-01-01 and a blank To date to ten years after
            // today, so the date range clause is always appended even when no dates are posted.
            DateTime OperDateFrom_param = String.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime OperDateTo_param = String.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            // Both bounds are passed as yyyy-MM-dd strings, dropping any time part of the posted
            // values.
            SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", OperDateFrom_param.ToString("yyyy-MM-dd"), OperDateTo_param.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
            // Sheets with no settlement row count as PayStatus '0' through ISNULL, so filtering on
            // '0' also returns unsettled sheets without a cs row.
            SqlUtil.AndQSame(ref sqlFilter, "ISNULL(cs.PayStatus,'0')", BaseUtil.VarToStr(PayStatus));
            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Memo", Memo);

            // Limits rows to sheets whose salesman is in the set returned by
            // Sys_Fn_Select_OperatorSaleMan for the current user, or sheets that user entered. The
            // user id goes through SqlText so embedded quotes are doubled.
            sqlFilter += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", SqlText(Sess.User.ID));

            // Appends the multi-stage approval condition for this entity type and user last, after
            // the visibility clause.
            sqlFilter += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);

            return sqlFilter;
        }

        /// <summary>
        /// Returns page settings for an opened sheet: the unit-factor edit setting (read from a
        /// Purchase_ key), whether returns must reference a voucher, the multiversion type of the
        /// operator's organ, and the customer's contact text.
        /// </summary>
        protected override dynamic OnLoadPage(SalesReturning entity)
        {
            //明细修改单位系数控制设置
            string AllowUpdateUnitFactor = SysSettingBiz.Proxy.Load("Purchase_AllowUpdateUnitFactor").Value;
            // Only the value "1" turns the voucher check on; the default "0" or any other value
            // leaves it off.
            bool checkVoucher = MiscBiz.Proxy.GetSystemValue("Sales_SalesReturning_CheckVoucher", "0") == "1" ? true : false;
            //多版本类型
            string Multiversion_Type = SysSettingBiz.Proxy.LoadByKey("System_MultiVersion_Type", Sess.User.OrganNo).Value;

            // Mobile and address are joined with two spaces; the text stays empty when the sheet
            // has no customer.
            string mobileaddr = "";
            if (!String.IsNullOrEmpty(entity.CustomerId))
            {
                Customer customer = CustomerBiz.Proxy.Load(entity.CustomerId);
                mobileaddr = customer.Mobile + "  " + customer.Addr;
            }
            return new
            {
                userset_mobileaddr = mobileaddr,
                userset_checkSalesReturningbyVoucher = checkVoucher,
                Multiversion_Type = Multiversion_Type,
                userset_UpdateUnitFactor = AllowUpdateUnitFactor
            };
        }

        /// <summary>
        /// Fills defaults on a sheet: voucher sheet type "1" and an operator stamp with the current
        /// time, organ, id and name. The branch is only preset for entities that are new.
        /// </summary>
        protected override void OnNewEntity(SalesReturning entity)
        {
            //销售方式
            entity.VoucherSheetType = "1";

            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            if (entity.IsNewEntity)
            {
                if (!String.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    // Both the id and the display name are taken from the single DefaultBranch
                    // session string.
                    entity.BranchId = StrUtil.DelBracket(Sess.User.DefaultBranch);
                    entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
                }
                else
                {
                    // Without a default branch the operator's own branch is used. This happens
                    // only when that branch is flagged for stock in/out and the user has the super
                    // or subordinate grant flag or has that branch in GrantBranch; otherwise
                    // BranchId stays unset.
                    Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                    if (branch.InOutStockFlag)
                    {
                        if (Sess.User.SuperGrantFlag == "1" || Sess.User.SubordinateGrantFlag == "1"
                             || (Sess.User.GrantBranch != null && Sess.User.GrantBranch.Contains(Sess.User.OperBranchId)))  //如果有出入库的权限（这里没有判断是否是存在DataGrant里）
                        {
                            entity.BranchId = branch.Id;
                            entity.BranchName = branch.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks a sheet before save and returns Status 0 with a message on the first failed rule,
        /// or Status 1 when all pass. The rules are checked in order: at least one line with a
        /// quantity, voucher items, retired items, price floor, reversed source ticket, duplicate
        /// batches.
        /// </summary>
        protected override ObjResult OnValidate(SalesReturning entity)
        {
            ObjResult ret = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

            // A line counts as valid when ReturnQty or PresentQty is nonzero under Dequal; null
            // Details or all-zero lines reject the sheet here.
            if (entity.Details == null || !entity.Details.Any(t => !BaseUtil.Dequal(t.ReturnQty, 0) || !BaseUtil.Dequal(t.PresentQty, 0)))
            {
                ret.Msg = "单据明细不能为空！【退货数量、赠送数量同时为0时系统认定此条明细为无效数据】";
                return ret;
            }
            // Zero-quantity lines are dropped from the entity itself, so later checks and any
            // later save see only valid lines. For example, lines (0,0) and (2,0) leave just the
            // second.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.ReturnQty, 0) || !BaseUtil.Dequal(t.PresentQty, 0)).ToList();
            StringBuilder repeatmsg = new StringBuilder();
            // With the voucher setting on, a missing VoucherId throws CustomErrorException instead
            // of returning a message, and every line's item must pass Validate_Save_Item against
            // that voucher.
            if (MiscBiz.Proxy.GetSystemValue("Sales_SalesReturning_CheckVoucher", "0") == "1")
            {
                if (String.IsNullOrEmpty(entity.VoucherId))
                {
                    throw new CustomErrorException("订单编号不能为空！");
                }
                #region 检查退货商品是否和原销售单一致
                foreach (SalesReturningEntry det in entity.Details)
                {
                    if (!MiscBiz.Proxy.Validate_Save_Item(entity.VoucherId, det.ItemId))
                    {
                        ret.Msg = "系统设置必须按销售单和销售预退单退货，没有" + det.ItemId + "商品！";
                        return ret;
                    }
                }
                #endregion
            }

            #region 检查是否存在淘汰商品
            // Any line whose item status is "2" rejects the sheet, naming the item id and name.
            foreach (SalesReturningEntry detail in entity.Details)
            {
                if (ItemBiz.Proxy.GetItemStatus(detail.ItemId) == "2")
                {
                    ret.Msg = String.Format("商品[{0}]{1}是淘汰商品。", detail.ItemId, detail.ItemName);
                    return ret;
                }
            }
            #endregion

            //后台判断权限
            #region <<退单方式>> 2015-1-30
            if (Sess.User.SalesPriceLowerRateFlag)
            {
                // For users with SalesPriceLowerRateFlag, each line's ActualPrice is compared with
                // the sales price from ItemByProc. A rate of 0 forbids any lower price; otherwise
                // the floor is (1 - rate/100) × sales price. With price 10 and rate 20 the floor
                // is 8, so 8.5 passes and 7.9 fails, while prices of 10 or more are never checked.
                foreach (SalesReturningEntry detail in entity.Details)
                {
                    string proc_msg;
                    // Trim is called on BranchId and CustomerId, so both must be non-null when
                    // this check runs.
                    ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RI",
                        Sess.User.ID, Sess.User.OperBranchId, entity.BranchId.Trim(), null, null, entity.CustomerId.Trim(), detail.ItemId, "0", 0, out proc_msg);
                    // Any non-empty message from the procedure stops validation and is returned as
                    // is.
                    if (!string.IsNullOrEmpty(proc_msg) && proc_msg != "")
                    {
                        ret.Msg = proc_msg;
                        return ret;
                    }

                    double salesprice = itemProc.SalesPrice;
                    double rate = Sess.User.SalesPriceLowerRate;
                    if (detail.ActualPrice < salesprice)
                    {
                        if (BaseUtil.Dequal(rate, 0))
                        {
                            ret.Msg = "您没有调低单价的权限，原单价是" + salesprice.ToString() + "，录入单价是" + detail.ActualPrice.ToString() + "。"; ;
                            return ret;
                        }
                        else if (detail.ActualPrice < (1 - rate / 100) * salesprice)
                        {
                            ret.Msg = "您已经低于调价权限范围，原单价是" + salesprice.ToString() + "，录入单价是" + detail.ActualPrice.ToString() + "。"; ;
                            return ret;
                        }
                    }
                }
            }
            #endregion

            #region 判断引用的原始单据是否已经被红冲 2016-03-01
            // Only new sheets whose VoucherId starts with "SI" are checked; if the referenced
            // sales ticket is already reversed, save is refused.
            if(entity.IsNewEntity && !string.IsNullOrEmpty(entity.VoucherId) && entity.VoucherId.Substring(0, 2) == "SI")
            {
                if (SheetBiz.Proxy.Check_VoucherRedStateFlag("SalesTicket", entity.VoucherId))
                {
                    ret.Msg = "保存失败：引用的原始单据[" + entity.VoucherId + "]已经被红冲！";
                    return ret;
                }
            }
            #endregion
            //相同商品只能有一种批次
            var checkRepeats = from a in entity.Details where a.BatchId != "" group a by new { ItemId = a.ItemId, BatchId = a.BatchId } into checkRepeat select new { ItemId = checkRepeat.Key.ItemId, BatchId = checkRepeat.Key.BatchId, rowCount = checkRepeat.Count() };
            // Groups lines with a non-empty BatchId by item and batch; every group with more than
            // one row adds its item id to the message. Item A with batch B1 twice is rejected, A
            // with B1 and B2 is accepted, and lines with BatchId "" are never grouped.
            if (checkRepeats.Any())
            {
                var repeats = from a in checkRepeats where a.rowCount > 1 select a;
                foreach (var repeat in repeats.ToList())
                {
                    repeatmsg.Append("商品编码" + repeat.ItemId + ",");
                }
                if (repeatmsg.ToString() != "")
                {
                    repeatmsg.Append("这些商品的批次号不能重复!");
                    ret.Msg = repeatmsg.ToString();
                    return ret;
                }
            }
            // Reached only when every check above has passed.
            ret.Status = 1;
            return ret;
        }

        /// <summary>
        /// Sets header totals from the lines and restamps the operator on each save. IndustryAmt is
        /// the sum of line IndustryAmt, and Amount is the sum of line SubAmt plus that IndustryAmt.
        /// Lines with SubAmt 30 and 20 and IndustryAmt 1 and 2 give IndustryAmt 3 and Amount 53.
        /// </summary>
        protected override void OnSaveEntity(SalesReturning entity)
        {
            entity.IndustryAmt = entity.Details.Sum(i => i.IndustryAmt);
            entity.Amount = entity.Details.Sum(i => i.SubAmt) + entity.IndustryAmt;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            // Only new sheets get a number from GetSheetNo("RI", BranchId), type "RI" and RedState
            // "0"; existing sheets keep their id.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("RI", entity.BranchId);
                entity.Type = "RI";
                entity.RedState = "0";
            }
        }

        /// <summary>
        /// Approves by id for the current user; Status 1 is set once the Biz call returns, with no
        /// result checked here.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            SalesReturningBiz.Proxy.Approve(id, Sess.User.ID);
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Reverses an approved sheet by writing a negated copy and approving it together with the
        /// original. It refuses when the sheet is already reversed, is quoted by other documents,
        /// has settlement records, or would break a no-negative-stock rule.
        /// </summary>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

            // RedState "1" marks a sheet as already reversed; this method does not set that value
            // itself, while copies it makes carry "2".
            SalesReturning salesret = SalesReturningBiz.Proxy.Load(id);
            if (salesret.RedState != "1")
            {
                // IsQuoted receives the sheet id, branch and approve time to the second. Each
                // returned row's Caption is listed, comma separated, before the refusal text.
                DataTable dt = SalesTicketBiz.Proxy.IsQuoted(salesret.Id, salesret.BranchId, salesret.ApproveDate.ToString("yyyy-MM-dd HH:mm:ss"));
                if (dt.Rows.Count > 0)
                {
                    string Msg = string.Empty;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Msg += dt.Rows[i]["Caption"].ToString() + ",";
                    }

                    result.Msg = Msg + "不能红冲。";
                    return result;
                }

                #region 销售退货单已经存在结算业务
                bool issettle = SupSheetStatusBiz.Proxy.IsExistsSettledSale(id);
                if (issettle)
                {
                    result.Msg = @"销售退货单已经存在结算业务，不能红冲，请重新选择!";
                    return result;
                }
                #endregion

                #region 检查是否规定不允许出现负的库存  2012-12-31
                // Stock is checked at the sheet's own branch, once per distinct item.
                string stockbranchid = salesret.BranchId;
                //按商品分组并检查
                var details = from r in salesret.Details.AsEnumerable() group r by new { r.ItemId } into g select g;
                foreach (var det in details)
                {
                    // Only items whose negative-stock setting is "2" are checked. For each such
                    // item the full list of item ids and ActualQty of every line is sent, not just
                    // that item's lines.
                    string negative = MiscBiz.Proxy.GetStockNegative("", stockbranchid, det.Key.ItemId);
                    if (negative == "2")
                    {
                        List<ItemIdAndQty> idQtyList = new List<ItemIdAndQty>();
                        string itemQtyList;
                        foreach (SalesReturningEntry se in salesret.Details)
                        {
                            ItemIdAndQty itemIdQty = new ItemIdAndQty
                            {
                                ItemId = BaseUtil.VarToStr(se.ItemId),
                                ActualQty = BaseUtil.VarToFloat(se.ActualQty)
                            };
                            idQtyList.Add(itemIdQty);
                        }
                        // The id/quantity list is serialized under an "IList" root before being
                        // passed to GetNoStockFlag.
                        itemQtyList = StrUtil.EncodeParamsAddRoot(idQtyList, "IList");
                        int effectedRecords = 0;
                        string message = "";
                        // A true result returns the message filled through the ref parameter and
                        // stops the reversal.
                        bool isNoStockException = MiscBiz.Proxy.GetNoStockFlag(stockbranchid, det.Key.ItemId, itemQtyList, ref effectedRecords, ref message);
                        if (isNoStockException)
                        {
                            result.Msg = message;
                            return result;
                        }
                    }
                }
                #endregion

                // The red copy has negated quantities and amounts and RedSheetId set to the
                // original id; the Approve overload gets both the copy and the original.
                SalesReturning copyEntity = CopyEntity(salesret, true);
                SalesReturningBiz.Proxy.Approve(id, Sess.User.ID, copyEntity, salesret);

                // The success message carries the new red sheet's id.
                result.Msg = "红冲成功,产生红冲单据[" + copyEntity.Id + "]";
            }
            else
            {
                result.Msg = "该单已被红冲,不能多次红冲！";
                return result;
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Copying a sheet replaces it with a fresh, unapproved, non-negated duplicate under a new
        /// sheet number.
        /// </summary>
        protected override void OnCopyBefore(ref SalesReturning entity)
        {
            entity = CopyEntity(entity, false);
        }

        /// <summary>
        /// Builds a new sheet from an existing one. The number comes from GetSheetNo("RI") for the
        /// operator's organ rather than the sheet branch, and the operator stamp is the current
        /// user. With isRedFlag, header Amount, IndustryAmt and TaxAmt and line quantities, SubAmt,
        /// PieceQty, IndustryAmt and CostAmt are negated while prices, rates and dates are copied.
        /// A line with ReturnQty 5, price 2 and SubAmt 10 becomes -5, 2 and -10.
        /// </summary>
        private SalesReturning CopyEntity(SalesReturning old, bool isRedFlag)
        {
            // A plain copy of a red sheet (RedState "2") clears the memo, so the fixed red-sheet
            // memo text is not carried into a normal sheet.
            bool entityIsRed = old.RedState == "2";
            SalesReturning entity = new SalesReturning
            {
                Id = MiscBiz.Proxy.GetSheetNo("RI", Sess.User.OrganNo),
                Type = old.Type,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                CustomerId = old.CustomerId,
                Amount = (isRedFlag) ? -old.Amount : old.Amount,
                IndustryAmt = (isRedFlag) ? -old.IndustryAmt : old.IndustryAmt,
                TaxAmt = (isRedFlag) ? -old.TaxAmt : old.TaxAmt,
                PayDate = old.PayDate,
                SalesMan = old.SalesMan,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = (isRedFlag) ? "红冲单" : (entityIsRed ? "" : old.Memo),
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null
            };
            // Each copied line points at the new sheet id and keeps its Sequence. Fields not
            // listed in the initializer, such as BatchId, keep their defaults on the new line.
            foreach (var oldEntry in old.Details)
            {
                SalesReturningEntry entry = new SalesReturningEntry
                {
                    SheetId = entity.Id,
                    Sequence = oldEntry.Sequence,
                    ItemId = oldEntry.ItemId,
                    UnitId = oldEntry.UnitId,
                    UnitFactor = oldEntry.UnitFactor,
                    ReturnQty = (isRedFlag) ? -oldEntry.ReturnQty : oldEntry.ReturnQty,
                    PresentQty = (isRedFlag) ? -oldEntry.PresentQty : oldEntry.PresentQty,
                    ActualQty = (isRedFlag) ? -oldEntry.ActualQty : oldEntry.ActualQty,
                    ActualPrice = oldEntry.ActualPrice,
                    SubAmt = (isRedFlag) ? -oldEntry.SubAmt : oldEntry.SubAmt,
                    TaxRate = oldEntry.TaxRate,
                    InTaxRate = oldEntry.InTaxRate,
                    Memo = oldEntry.Memo,
                    ProductionDate = oldEntry.ProductionDate,
                    ValidDate = oldEntry.ValidDate,
                    Barcode = oldEntry.Barcode,
                    RetailPrice = oldEntry.RetailPrice,
                    PieceQty = isRedFlag ? -oldEntry.PieceQty : oldEntry.PieceQty,
                    PiecePrice = oldEntry.PiecePrice,
                    IndustryAmt = isRedFlag ? -oldEntry.IndustryAmt : oldEntry.IndustryAmt,
                    CostPrice = oldEntry.CostPrice,
                    CostAmt = isRedFlag ? -oldEntry.CostAmt : oldEntry.CostAmt
                };
                entity.Details.Add(entry);
            }
            return entity;
        }

        /// <summary>
        /// Converts a value to text and doubles single quotes so it can sit inside a quoted SQL
        /// literal; a null value becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region ContextPath

        /// <summary>
        /// Returns customer defaults for the header: salesman, salesman name and contact text.
        /// SettleDate is today plus SettleDays as yyyy-MM-dd, so 30 days gives the date a month
        /// out, while zero or negative days give "". An empty id returns all four values empty.
        /// </summary>
        [HttpGet]
        public object SelectCustomer(string CustomerId)
        {
            string SalesMan = "";
            string SalesManName = "";
            string MobileAddr = "";
            string SettleDate = "";
            if (!string.IsNullOrEmpty(CustomerId))
            {
                Customer customer = CustomerBiz.Proxy.Load(CustomerId);
                SalesMan = customer.SalesMan;
                SalesManName = customer.SalesManName;
                MobileAddr = customer.Mobile + "  " + customer.Addr;
                int SettleDays = customer.SettleDays;
                if (SettleDays <= 0)
                {
                    SettleDate = "";
                }
                else
                {
                    DateTime x = DateTime.Now;
                    x = x.AddDays(SettleDays);
                    SettleDate = x.ToString("yyyy-MM-dd");
                }
            }
            return new { SalesMan, SalesManName, MobileAddr, SettleDate };
        }

        /// <summary>
        /// Returns the item's unit list from ItemBiz with fixed flag arguments; ItemId is read from
        /// the posted dynamic body.
        /// </summary>
        [HttpPost]
        public DataTable GetItemUnits([FromBody]dynamic obj)
        {
            string itemId = obj.ItemId;
            return ItemBiz.Proxy.GetItemUnits(itemId, true, false, true);
        }

        /// <summary>
        /// Looks up unit-specific item data for the current operator and branch, passing an empty
        /// barcode and option id.
        /// </summary>
        [HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string CustomerId, string ItemId, string UnitId)
        {
            string OperId = Sess.User.ID;
            string OperBranchId = Sess.User.OperBranchId;
            string BarCode = "";
            string OptionId = "";
            return ItemBiz.Proxy.SelectItemUnit(OperId, OperBranchId, SheetType, BranchId, CustomerId, BarCode,
                OptionId, ItemId, UnitId);
        }
        #endregion
        /// <summary>
        /// 条码追加商品
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object AddItemInfo([FromBody] SalesReturning entity)
        {
            // Turns scanned code text into a grid row. CommonUtil.GetItemInfo splits it into
            // ItemBarcode, ItemWeight and ItemPrice parts, the item is found by barcode and priced
            // through ItemByProc, and one row is built. Failures return Status 0 with a message,
            // except the no-match case, which throws.
            string entity_tiemno = entity.TextItemNo;
            ObjResult objResult = new ObjResult
            {
                Status = 0,
                Msg = ""
            };
            // Empty input returns Status 0 with an empty message and no table.
            if (String.IsNullOrEmpty(entity_tiemno))
            {
                return new { objResult };
            }
            string itemMgt = string.Empty;

            #region 组合entity 产生dataTable
            string branchId = entity.BranchId;
            string customerId = entity.CustomerId;
            Dictionary<string, string> weightCodeParts = CommonUtil.GetItemInfo(entity_tiemno);

            // A blank barcode part means the code could not be parsed; TextItemNo is cleared and a
            // format message returned.
            if (string.IsNullOrEmpty(weightCodeParts["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;
                string msg = String.Format("[{0}]重量码格式不正确，请重新输入。", entity_tiemno);
                objResult.Msg = msg;
                return new { objResult };
            }
            Item item = ItemBiz.Proxy.LoadByBarcode(weightCodeParts["ItemBarcode"].Trim());
            // Only items with ValuationFlag "0" are refused here; a barcode with no Item record
            // passes on to the search below.
            if ((item != null) && item.ValuationFlag == "0")
            {
                objResult.Msg = @"请录入生鲜商品。";
                return new { objResult };
            }

            // An empty SelectItemParams XML document is decoded to obtain a blank parameter
            // object, which is then filled for an "RI" search by barcode.
            string filter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams queryParam = new EntityParams()
            {
                PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 50 },
                SqlFilter = filter
            };
            var param = StrUtil.DecodeParams(queryParam.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "RI";  //销售退货
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            param.BranchId = branchId;
            param.Barcode = weightCodeParts["ItemBarcode"];
            // Searches the first page of up to 50 items.
            DataTable itemTable = ItemBiz.Proxy.ListItemByProc(queryParam.PagerInfo, param);

            // No matching item throws CustomErrorException rather than returning Status 0 like the
            // other failure paths.
            if (itemTable == null || itemTable.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                throw new CustomErrorException(string.Format("[{0}]重量码对应的商品不存在，请重新输入。", entity_tiemno));
            }
            // The first search row's Id is used even when several rows match.
            string itemId = itemTable.Rows[0]["Id"].ToString().Trim();

             ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RI",
                    Sess.User.ID, Sess.User.OperBranchId, branchId, null, null,
                    customerId, itemId, "0", 0, out itemMgt);

            // A non-empty message from ItemByProc is reported as the item not existing.
            if (!string.IsNullOrEmpty(itemMgt) && (itemMgt).Length > 0)
            {
                entity.TextItemNo = string.Empty;
                string msg = String.Format("[{0}]重量码对应的商品不存在，请重新输入。", entity_tiemno);
                objResult.Msg = msg;
                return new { objResult };
            }
            DataTable dt = GetTable();
            DataRow dtrow = dt.NewRow();
            dtrow["ItemId"] = itemProc.Id;
            dtrow["Barcode"] = itemProc.Barcode;
            dtrow["ItemName"] = itemProc.Name;
            dtrow["ItemClsName"] = itemProc.ItemClsName;
            dtrow["ItemBrandName"] = itemProc.ItemBrandName;
            dtrow["UnitId"] = itemProc.UnitId;
            dtrow["UnitName"] = itemProc.UnitName;
            dtrow["Size"] = itemProc.Size;
            dtrow["ShelfLife"] = itemProc.ShelfLife;
            dtrow["BatchMGTFlag"] = itemProc.BatchMGTFlag;
            // Batch-managed items get today as production date, today plus ShelfLife days as valid
            // date, and a newly created batch id; ShelfLife 7 gives a valid date a week out.
            if (itemProc.BatchMGTFlag == "1")
            {
                dtrow["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                dtrow["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(dtrow["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                dtrow["BatchId"] = ItemBiz.Proxy.GeBatchId("Create", "", "");
            }
            else
            {
                dtrow["ProductionDate"] = DBNull.Value;
                dtrow["ValidDate"] = DBNull.Value;
                dtrow["BatchId"] = "";
            }
            dtrow["UnitFactor"] = itemProc.UnitFactor;

            // ReturnQty takes the weight part when ValuationFlag is "1". For flag "2" it takes the
            // weight only when Fresh_QuantityAccurate_Flag is "1", else 1. Every other case,
            // including an unknown item, gives 1.
            if (item != null && item.ValuationFlag == "1")
            {
                dtrow["ReturnQty"] = BaseUtil.VarToFloat(weightCodeParts["ItemWeight"]);
            }
            else if (item != null && item.ValuationFlag == "2")
            {
                //判断system参数定义
                string fresh_QuantityAccurate_Flag = "0";
                SysSetting systemSetting = SysSettingBiz.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (systemSetting != null && !string.IsNullOrEmpty(systemSetting.Value))
                {
                    fresh_QuantityAccurate_Flag = systemSetting.Value.Trim();
                }
                if (fresh_QuantityAccurate_Flag == "1")
                {
                    dtrow["ReturnQty"] = BaseUtil.VarToFloat(weightCodeParts["ItemWeight"]);
                }
                else
                {
                    dtrow["ReturnQty"] = 1;
                }
            }
            else
            {
                dtrow["ReturnQty"] = 1;
            }
            dtrow["PresentQty"] = 0;
            // ActualQty is ReturnQty × UnitFactor stored as text with three decimals.
            dtrow["ActualQty"] = (BaseUtil.VarToFloat(dtrow["ReturnQty"]) * itemProc.UnitFactor).ToString("f3");//数量
            //取实时售价
            dtrow["ActualPrice"] = entity_tiemno.Length == 18 ?
            BaseUtil.VarToFloat(weightCodeParts["ItemPrice"]) : itemProc.SalesPrice;
            // ActualPrice above comes from the price part when the text is exactly 18 characters,
            // otherwise from the current sales price. SubAmt stays 0 unless the quantity check
            // below recomputes it.
            dtrow["SubAmt"] = 0;//金额
            dtrow["RetailPrice"] = itemProc.RetailPrice;   //零售价
            dtrow["RetailSubAmt"] = 0;//零售价金额
            dtrow["TaxRate"] = itemProc.SalesTaxRate;  //销项税
            dtrow["InTaxRate"] = itemProc.PurchaseTaxRate;  //进项税
            // For a positive quantity, ActualQty is recomputed from the row's stored UnitFactor
            // and SubAmt becomes ActualQty × ActualPrice with four decimals. Weight 1.25, factor 1
            // and price 12.8 give "1.250" and "16.0000".
            if (BaseUtil.VarToFloat(dtrow["ReturnQty"]) > 0)
            {
                dtrow["ActualQty"] = (BaseUtil.VarToFloat(dtrow["ReturnQty"]) * BaseUtil.VarToFloat(dtrow["UnitFactor"])).ToString("f3");//数量
                dtrow["SubAmt"] = (BaseUtil.VarToFloat(dtrow["ActualQty"]) * BaseUtil.VarToFloat(dtrow["ActualPrice"])).ToString("f4");//金额
            }
            dtrow["PieceQty"] = 0;
            dtrow["IndustryAmt"] = 0;
            //追加相同商品和相同批次
            DataRow[] dtrows = dt.Select(string.Format(" ItemId = '{0}' and ActualPrice = {1} ", BaseUtil.VarToStr(dtrow["ItemId"]), BaseUtil.VarToFloat(dtrow["ActualPrice"])));
            // A row already in dt with the same item id and price receives the new quantities and
            // amount added to it instead of a second row.
            if (dtrows != null && dtrows.Count() > 0)
            {
                DataRow rows = dtrows[0];
                rows["ReturnQty"] = BaseUtil.VarToFloat(rows["ReturnQty"]) + BaseUtil.VarToFloat(dtrow["ReturnQty"]);
                rows["PresentQty"] = BaseUtil.VarToFloat(rows["PresentQty"]) + BaseUtil.VarToFloat(dtrow["PresentQty"]);
                rows["ActualQty"] = BaseUtil.VarToFloat(rows["ActualQty"]) + BaseUtil.VarToFloat(dtrow["ActualQty"]);
                rows["SubAmt"] = BaseUtil.VarToFloat(rows["SubAmt"]) + BaseUtil.VarToFloat(dtrow["SubAmt"]);
            }
            else
            {
                dt.Rows.Add(dtrow);
            }
            #endregion
            // Clears the entered text so the returned entity resets the input box.
            entity.TextItemNo = string.Empty;

            objResult.Status = 1;
            // On success the response carries the result, the updated entity and the one-table
            // data source.
            return new { objResult, entity, DataSource = dt };
        }

        /// <summary>
        /// Builds rows from an item list string passed as queryParam.Id, using branch, customer and
        /// option from param.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string SheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, SheetType, Id, param);
        }

        /// <summary>
        /// Parses str_item as ';'-separated entries of "itemId$qty", splitting at the last '$'.
        /// "A01$3;B02" gives A01 with quantity 3 and B02 with 0. A '$' at position 0 counts as no
        /// quantity. Ids without '$' are trimmed, ids before '$' are not.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item,dynamic param)
        {
            StringBuilder sb = new StringBuilder();
            string branchId = param.BranchId;
            string CustomerId = param.CustomerId;
            string optionId = param.OptionId;
            string[] itemList = str_item.Split(';');
            for (int i = 0; i < itemList.Length; i++)
            {
                string itemId = itemList[i].LastIndexOf('$') > 0 ? itemList[i].Substring(0, itemList[i].LastIndexOf('$')) : itemList[i].Trim();
                double qty = BaseUtil.VarToFloat(itemList[i].LastIndexOf('$') > 0 ? itemList[i].Substring(itemList[i].LastIndexOf('$') + 1) : "0");

                string localMessage;
                 ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RI",
                        Sess.User.ID, Sess.User.OperBranchId, branchId, null, null,
                        CustomerId, itemId, optionId, 0, out localMessage);
                // Items with a procedure message are skipped and their messages appended to Msg
                // with no separator, while the remaining items are still added.
                if (!string.IsNullOrEmpty(localMessage) && (localMessage).Length > 0)
                {
                    sb.Append(localMessage);
                }
                else
                {
                    DataRow dtrow = dt.NewRow();
                    dtrow["ItemId"] = itemProc.Id;
                    dtrow["Barcode"] = itemProc.Barcode;
                    dtrow["ItemName"] = itemProc.Name;
                    dtrow["ItemClsName"] = itemProc.ItemClsName;
                    dtrow["ItemBrandName"] = itemProc.ItemBrandName;
                    dtrow["UnitId"] = itemProc.UnitId;
                    dtrow["UnitName"] = itemProc.UnitName;
                    dtrow["Size"] = itemProc.Size;
                    dtrow["ReturnQty"] = qty;
                    dtrow["PresentQty"] = 0;
                    //销售价为实时售价
                    dtrow["ActualPrice"] = itemProc.SalesPrice;
                    dtrow["UnitFactor"] = itemProc.UnitFactor;
                    dtrow["TaxRate"] = itemProc.SalesTaxRate;  //销项税
                    dtrow["InTaxRate"] = itemProc.PurchaseTaxRate;  //进项税
                    dtrow["PurchasePrice"] = itemProc.PurchasePrice;
                    dtrow["RetailPrice"] = itemProc.RetailPrice;
                    dtrow["ShelfLife"] = itemProc.ShelfLife;
                    dtrow["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                    // CostPrice uses the branch stock cost when stock exists and is nonzero,
                    // multiplied by UnitFactor when UnitBarcodeFlag is "1"; otherwise the purchase
                    // price. A stock cost of 2 with factor 6 and flag "1" gives 12.
                    Stock stock = StockBiz.Proxy.LoadByItemBranch(itemProc.Id, branchId);
                    //单品商品使用含税进价(考虑到计量商品从1变为大于1的情况,那么乘系数后能保证金额不变)
                    dtrow["CostPrice"] = (stock != null && !BaseUtil.Dequal(stock.CostPrice, 0)) ?
                        (stock.CostPrice) * ((BaseUtil.VarToStr(itemProc.UnitBarcodeFlag) == "1") ? BaseUtil.VarToFloat(dtrow["UnitFactor"]) : 1) :  //如果是单品，成本价格*转换系数
                        BaseUtil.VarToFloat(itemProc.PurchasePrice);

                    //显示生产日期及有效期
                    if (itemProc.BatchMGTFlag == "1")
                    {
                        dtrow["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                        dtrow["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(dtrow["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                        dtrow["BatchId"] = ItemBiz.Proxy.GeBatchId("Create", "", "");
                    }
                    else
                    {
                        dtrow["ProductionDate"] = DBNull.Value;
                        dtrow["ValidDate"] = DBNull.Value;
                        dtrow["BatchId"] = "";
                    }
                    dtrow["StockQty"] = itemProc.StockQty;
                    dtrow["Memo"] = itemProc.Memo;
                    dtrow["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;
                    dtrow["PieceQty"] = 0;
                    dtrow["IndustryAmt"] = 0;

                    // ActualQty counts returned plus present quantity in base units: (2 + 0) × 6
                    // gives 12.
                    dtrow["ActualQty"] = (BaseUtil.VarToFloat(dtrow["ReturnQty"]) + BaseUtil.VarToFloat(dtrow["PresentQty"])) * BaseUtil.VarToFloat(dtrow["UnitFactor"]);
                    // With UnitBarcodeFlag "0" the price applies per base unit, so SubAmt is
                    // ReturnQty × UnitFactor × price, and RetailSubAmt also includes present
                    // quantity. Otherwise SubAmt is ReturnQty × price: quantity 2, factor 6 and
                    // price 1.5 give 18 or 3.
                    if (BaseUtil.VarToStr(dtrow["UnitBarcodeFlag"]) == "0")
                    {
                        dtrow["SubAmt"] = BaseUtil.VarToFloat(dtrow["ReturnQty"]) * BaseUtil.VarToFloat(dtrow["UnitFactor"]) * BaseUtil.VarToFloat(dtrow["ActualPrice"]);
                        dtrow["RetailSubAmt"] = (BaseUtil.VarToFloat(dtrow["ReturnQty"]) + BaseUtil.VarToFloat(dtrow["PresentQty"])) * BaseUtil.VarToFloat(dtrow["UnitFactor"]) * BaseUtil.VarToFloat(dtrow["RetailPrice"]);
                    }
                    else
                    {
                        dtrow["SubAmt"] = BaseUtil.VarToFloat(dtrow["ReturnQty"]) * BaseUtil.VarToFloat(dtrow["ActualPrice"]);
                        dtrow["RetailSubAmt"] = BaseUtil.VarToFloat(dtrow["ReturnQty"]) * BaseUtil.VarToFloat(dtrow["RetailPrice"]);
                    }
                    dtrow["JzSalesPrice"] = itemProc.JZPrice;
                    dtrow["OriginPrice"] = dtrow["ActualPrice"];
                    // OriginPrice and OriginSubAmt start equal to the computed price and amount;
                    // ItemDiscount is 0 when the price is zero and 1 otherwise.
                    dtrow["ItemDiscount"] = BaseUtil.Dequal(BaseUtil.VarToFloat(dtrow["OriginPrice"]), 0) ? 0 : 1;
                    dtrow["OriginSubAmt"] = dtrow["SubAmt"];

                    // TaxRate is used as a fraction, so SubAmt 113 at 0.13 gives UnTaxAmt 100.
                    dtrow["UnTaxAmt"] = BaseUtil.VarToFloat(dtrow["SubAmt"]) / (1 + BaseUtil.VarToFloat(dtrow["TaxRate"]));//不含税金额
                    // Both branches give the same cost for the same goods. With quantity 2, factor
                    // 6 and stock cost 2, flag "0" gives 12 × 2 = 24, and flag "1" gives 2 × (2 ×
                    // 6) = 24, since CostPrice already includes the factor there.
                    if (BaseUtil.VarToStr(dtrow["UnitBarcodeFlag"]) == "0")   //如果是独包装，成本金额=数量*价格
                    {
                        dtrow["CostAmt"] = (BaseUtil.VarToFloat(dtrow["ActualQty"]) * BaseUtil.VarToFloat(dtrow["CostPrice"]));
                    }
                    else                                                       //如果是单品，成本金额=数量*价格*转换系数   
                    {
                        dtrow["CostAmt"] = (BaseUtil.VarToFloat(dtrow["ReturnQty"]) + BaseUtil.VarToFloat(dtrow["PresentQty"])) * BaseUtil.VarToFloat(dtrow["CostPrice"]);   //成本金额
                    }
                    // TotalAmt is SubAmt plus IndustryAmt, which is 0 for rows built here.
                    dtrow["TotalAmt"] = (BaseUtil.VarToFloat(dtrow["SubAmt"])) + (BaseUtil.VarToFloat(dtrow["IndustryAmt"]));
                    dt.Rows.Add(dtrow);
                }
            }
            return new ObjResult
            {
                Msg = sb.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// Supplies the item combobox with at most one row for the typed text, searching as sheet
        /// type "RI" with branch and customer keys decoded from the posted parameters.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            #region 判断商品的类型
            string BranchId = obj.Param.BranchId;
            string CustomerId = obj.Param.CustomerId;
            string filter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams queryParam = new EntityParams()
            {
                PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 },
                SqlFilter = filter
            };
            SelectItemParams param = StrUtil.DecodeParams(queryParam.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "RI"; // 销售退货
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            param.BranchId = BaseUtil.DecodeKeyAsStr(BranchId);
            param.CustomerId = BaseUtil.DecodeKeyAsStr(CustomerId);
            string QueryParams = obj.QueryParam.FieldValue;
            DataTable QueryParams_param = ItemBiz.Proxy.GetItemIdBarcode(QueryParams, false, "");
            // Exactly one barcode match narrows the search to that barcode; otherwise
            // Share.GetValueToSql builds the condition from the typed text.
            if (QueryParams_param.Rows.Count == 1)   // 扩展条码
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", SqlText(QueryParams_param.Rows[0]["Barcode"]));
            }
            else
            {
                param.SQL = Share.GetValueToSql(QueryParams, "cb");  //品牌、品牌单品、单品、单商品（20141209）
            }

            #region 如果唯一匹配，赋主键@20140813
            // A lookup row flagged "1" overrides both conditions above with an exact Id and
            // Barcode match and clears SupplierId.
            if (QueryParams_param.Rows.Count > 0)
            {
                var rows = QueryParams_param.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (rows.Count > 0)
                {
                    param.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", SqlText(rows[0]["Id"]), SqlText(rows[0]["Barcode"]));
                    param.SupplierId = null;
                }
            }
            #endregion

            #endregion

            // Returns only the first page, sized 1.
            return ItemBiz.Proxy.ListItemByProc(queryParam.PagerInfo, param);
        }

        /// <summary>
        /// Creates the grid table shared by the item-entry methods. Columns added by name are
        /// string typed, so numbers stored in them become text, and reads go back through
        /// VarToFloat.
        /// </summary>
        protected DataTable GetTable()
        {
            return new DataTable
            {
                Columns = { "ItemId", "Barcode", "ItemName", "ItemClsName", 
                    "ItemBrandName", "UnitId", "UnitName", "Size",
                    "ReturnQty", "PresentQty", "UnitFactor", "ActualQty", 
                    "ActualPrice", "SubAmt", 
                    "TaxRate", "InTaxRate", "UnTaxAmt", 
                    "PurchasePrice", "RetailPrice", "RetailSubAmt",
                    "ShelfLife", "BatchMGTFlag", "CostPrice", "ProductionDate",
                    "ValidDate", "BatchId", "CostAmt", "StockQty",
                    "Memo", "UnitBarcodeFlag", "PieceQty", "PiecePrice",
                    "IndustryAmt", "TotalAmt",
                    "OriginPrice", "JzSalesPrice", "ItemDiscount", "OriginSubAmt"
                }
            };
        }

        /// <summary>
        /// 根据订单号获取数据
        /// </summary>
        /// <param name="entity">销售退回单对象</param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public object OnGetDataByVoucherId([FromBody] SalesReturning entity)
        {
            // Fills the header and lines from a referenced document. Ids starting with "SI" load a
            // sales ticket and "SR" a pre-return sheet. Any other prefix leaves the table empty
            // and returns Status 1. Customer, salesman, branch and summary fields are copied onto
            // the posted entity along with the customer's contact text.
            StringBuilder sb = new StringBuilder();
            ObjResult objResult = new ObjResult
            {
                Status = 0,
                Msg = ""
            };
            DataTable dt = GetTable();
            string mobileaddr = "";
            string VoucherId = entity.VoucherId;
            // VoucherId must hold at least two characters for this prefix test.
            if (VoucherId.Substring(0, 2) == "SI")
            {
                SalesTicket st = SalesTicketBiz.Proxy.Load(VoucherId);
                entity.CustomerId = st.CustomerId;
                entity.CustomerName = st.CustomerName;
                entity.SalesMan = st.SalesMan;
                entity.SalesManName = st.SalesManName;
                entity.BranchId = st.BranchId;
                entity.BranchName = st.BranchName;
                entity.DocumentSummaryId = st.DocumentSummaryId;
                entity.DocumentSummaryName = st.DocumentSummaryName;
                Customer customer = CustomerBiz.Proxy.Load(entity.CustomerId);
                mobileaddr = customer.Mobile + "  " + customer.Addr;
                // Lines are added only for items the current user may operate, per IsExistOperid;
                // other lines are left out silently.
                foreach (SalesTicketEntry ste in st.Details)
                {
                    //没有权限的门店不能销售
                    bool itemOperFlag = ItemBiz.Proxy.IsExistOperid(ste.ItemId, Sess.User.ID);
                    if (itemOperFlag)
                    {
                        string localMessage;
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RI",
                            Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null, null,
                            entity.CustomerId, ste.ItemId, entity.VoucherSheetType, 0, out localMessage);
                        if (!string.IsNullOrEmpty(localMessage) && (localMessage).Length > 0)
                        {
                            sb.Append(localMessage);
                        }
                        else
                        {
                            DataRow dtrow = dt.NewRow();
                            dtrow["ItemId"] = ste.ItemId;
                            dtrow["Barcode"] = ste.Barcode;
                            dtrow["ItemName"] = ste.ItemName;
                            dtrow["ItemClsName"] = itemProc.ItemClsName;
                            dtrow["ItemBrandName"] = itemProc.ItemBrandName;
                            dtrow["UnitId"] = ste.UnitId;
                            dtrow["UnitName"] = ste.UnitName;
                            dtrow["Size"] = ste.Size;
                            // The sold quantity of the ticket line becomes the return quantity,
                            // with prices, amounts and tax taken from the ticket line.
                            dtrow["ReturnQty"] = ste.SalesQty;
                            dtrow["PresentQty"] = ste.PresentQty;
                            dtrow["UnitFactor"] = ste.UnitFactor;
                            dtrow["ActualQty"] = ste.ActualQty;
                            dtrow["ActualPrice"] = ste.ActualPrice;
                            dtrow["SubAmt"] = ste.SubAmt;
                            dtrow["TaxRate"] = ste.TaxRate;
                            // A zero input tax rate on the source line falls back to the item's
                            // current purchase tax rate.
                            dtrow["InTaxRate"] = BaseUtil.Dequal(ste.InTaxRate, 0) ? itemProc.PurchaseTaxRate : ste.InTaxRate;
                            dtrow["UnTaxAmt"] = BaseUtil.VarToFloat(dtrow["SubAmt"]) / (1 + ste.TaxRate);
                            dtrow["PurchasePrice"] = ste.PurchasePrice;
                            //取销售价
                            dtrow["RetailPrice"] = ste.RetailPrice;
                            dtrow["RetailSubAmt"] = (ste.CRetailSubAmt);
                            dtrow["ShelfLife"] = ItemBiz.Proxy.ShelfLife(ste.ItemId);
                            // Batch management is read from the item record and stored as "1" or
                            // "0".
                            dtrow["BatchMGTFlag"] = ItemBiz.Proxy.Load(BaseUtil.VarToStr(ste.ItemId)).BatchMGTFlag ? "1" : "0";
                            //取原批次成本价
                            dtrow["CostPrice"] = ste.CostPrice;
                            //显示生产日期及有效期
                            //如果是批次管理商品，则默认加载上次批次成本价格及数量
                            if (BaseUtil.VarToStr(dtrow["BatchMGTFlag"]) == "1")
                            {
                                dtrow["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                                dtrow["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(dtrow["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(dtrow["ShelfLife"]));
                                // A source batch list containing a comma is shown as the fixed
                                // auto-assign text, a single batch is kept. Batch items cost
                                // (SalesQty + PresentQty) × CostPrice, and others cost ActualQty ×
                                // CostPrice: 3 sold plus 1 given at 2 gives 8.
                                dtrow["BatchId"] = BaseUtil.VarToStr(ste.BatchId).Contains(",") ? "自动分配" : ste.BatchId;
                                dtrow["CostAmt"] = (ste.CostPrice) * ((ste.SalesQty) + (ste.PresentQty));
                            }
                            else
                            {
                                dtrow["ProductionDate"] = DBNull.Value;
                                dtrow["ValidDate"] = DBNull.Value;
                                dtrow["BatchId"] = "";
                                dtrow["CostAmt"] = (ste.CostPrice) * (ste.ActualQty);
                            }
                            dtrow["JzSalesPrice"] = ste.JzSalesPrice;
                            dtrow["OriginPrice"] = ste.OriginPrice;
                            dtrow["ItemDiscount"] = ste.ItemDiscount;
                            dtrow["OriginSubAmt"] = ste.OriginSubAmt;
                            dtrow["StockQty"] = itemProc.StockQty;
                            dtrow["Memo"] = ste.Memo;
                            dtrow["UnitBarcodeFlag"] = ste.UnitBarcodeFlag;
                            dtrow["PieceQty"] = ste.PieceQty;
                            dtrow["PiecePrice"] = ste.PiecePrice;
                            dtrow["IndustryAmt"] = (ste.IndustryAmt);
                            dtrow["TotalAmt"] = (BaseUtil.VarToFloat(dtrow["SubAmt"])) + (BaseUtil.VarToFloat(dtrow["IndustryAmt"]));
                            dt.Rows.Add(dtrow);
                        }
                    }
                }
            }
            else if (VoucherId.Substring(0, 2) == "SR")
            {
                // Pre-return lines are mapped like ticket lines with these differences: cost price
                // comes from the current item data, PieceQty and IndustryAmt are 0, and retail
                // amount is recomputed.
                SalesPreReturning spr = SalesPreReturningBiz.Proxy.Load(VoucherId);
                entity.CustomerId = spr.CustomerId;
                entity.CustomerName = spr.CustomerName;
                entity.SalesMan = spr.SalesMan;
                entity.SalesManName = spr.SalesManName;
                entity.BranchId = spr.BranchId;
                entity.BranchName = spr.BranchName;
                entity.DocumentSummaryId = spr.DocumentSummaryId;
                entity.DocumentSummaryName = spr.DocumentSummaryName;
                Customer customer = CustomerBiz.Proxy.Load(entity.CustomerId);
                mobileaddr = customer.Mobile + "  " + customer.Addr;
                foreach (SalesPreReturningEntry sper in spr.Details)
                {
                    //没有权限的门店不能销售
                    bool itemOperFlag = ItemBiz.Proxy.IsExistOperid(sper.ItemId, Sess.User.ID);
                    if (itemOperFlag)
                    {
                        string localMessage;
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RI",
                            Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null, null,
                            entity.CustomerId, sper.ItemId, entity.VoucherSheetType, 0, out localMessage);

                        if (!string.IsNullOrEmpty(localMessage) && (localMessage).Length > 0)
                        {
                            sb.Append(localMessage);
                        }
                        else
                        {
                            DataRow dtrow = dt.NewRow();
                            dtrow["ItemId"] = sper.ItemId;
                            dtrow["Barcode"] = sper.Barcode;
                            dtrow["ItemName"] = sper.ItemName;
                            dtrow["ItemClsName"] = itemProc.ItemClsName;
                            dtrow["ItemBrandName"] = itemProc.ItemBrandName;
                            dtrow["UnitId"] = sper.UnitId;
                            dtrow["UnitName"] = sper.UnitName;
                            dtrow["Size"] = sper.Size;
                            dtrow["ReturnQty"] = sper.ReturnQty;
                            dtrow["PresentQty"] = sper.PresentQty;
                            dtrow["UnitFactor"] = sper.UnitFactor;
                            dtrow["ActualQty"] = sper.ActualQty;
                            dtrow["ActualPrice"] = sper.ActualPrice;
                            dtrow["SubAmt"] = sper.SubAmt;
                            dtrow["TaxRate"] = sper.TaxRate;
                            dtrow["InTaxRate"] = BaseUtil.Dequal(sper.InTaxRate, 0) ? itemProc.PurchaseTaxRate : sper.InTaxRate;
                            dtrow["UnTaxAmt"] = BaseUtil.VarToFloat(dtrow["SubAmt"]) / (1 + sper.TaxRate);
                            dtrow["PurchasePrice"] = sper.PurchasePrice;
                            //取最近的零售价
                            dtrow["RetailPrice"] = sper.RetailPrice;
                            // RetailSubAmt is retail price × (ReturnQty + PresentQty): 5 × (2 + 1)
                            // gives 15.
                            dtrow["RetailSubAmt"] = (sper.RetailPrice) * ((sper.ReturnQty) + (sper.PresentQty));
                            dtrow["ShelfLife"] = ItemBiz.Proxy.ShelfLife(sper.ItemId);
                            dtrow["ProductionDate"] = DBNull.Value;
                            dtrow["ValidDate"] = DBNull.Value;
                            dtrow["BatchMGTFlag"] = ItemBiz.Proxy.Load(BaseUtil.VarToStr(sper.ItemId)).BatchMGTFlag ? "1" : "0";
                            //取库存价
                            dtrow["CostPrice"] = BaseUtil.VarToFloat(itemProc.CostPrice);
                            //显示生产日期及有效期

                            //如果是批次管理商品，则默认加载上次批次成本价格及数量
                            if (BaseUtil.VarToStr(dtrow["BatchMGTFlag"]) == "1")
                            {
                                dtrow["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                                dtrow["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(dtrow["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(dtrow["ShelfLife"]));
                                // Same batch handling as for ticket lines, with CostAmt from the
                                // current cost price: 2 × (2 + 1) gives 6.
                                dtrow["BatchId"] = BaseUtil.VarToStr(sper.BatchId).Contains(",") ? "自动分配" : sper.BatchId;
                                dtrow["CostAmt"] = (BaseUtil.VarToFloat(dtrow["CostPrice"])) * ((sper.ReturnQty) + (sper.PresentQty));
                            }
                            else
                            {
                                //取现有的成本价格
                                dtrow["BatchId"] = "";
                                dtrow["CostAmt"] = (BaseUtil.VarToFloat(dtrow["CostPrice"])) * (sper.ActualQty);
                            }
                            dtrow["UnitBarcodeFlag"] = sper.UnitBarcodeFlag;
                            dtrow["StockQty"] = itemProc.StockQty;
                            dtrow["PieceQty"] = 0;
                            dtrow["IndustryAmt"] = 0;
                            dtrow["TotalAmt"] = (BaseUtil.VarToFloat(dtrow["SubAmt"])) + (BaseUtil.VarToFloat(dtrow["IndustryAmt"]));
                            dtrow["JzSalesPrice"] = itemProc.JZPrice;
                            dtrow["OriginPrice"] = sper.ActualPrice;
                            // OriginPrice and OriginSubAmt copy the source line; ItemDiscount is 0
                            // only for a zero price.
                            dtrow["ItemDiscount"] = BaseUtil.Dequal(BaseUtil.VarToFloat(sper.ActualPrice), 0) ? 0 : 1;
                            dtrow["OriginSubAmt"] = sper.SubAmt;
                            dt.Rows.Add(dtrow);
                        }
                    }
                }
            }
             // Any collected procedure message returns Status 0, yet the rows that did succeed are
             // still sent in DataSource.
             if (sb.Length > 0)
            {
                objResult.Msg = sb.ToString();
               return new { objResult, entity, DataSource = dt, mobileaddr };
            }

            // Status 1 is set only when no line produced a message.
            objResult.Status = 1;
            return new { objResult, entity, DataSource = dt, mobileaddr };
        }

    }
}
