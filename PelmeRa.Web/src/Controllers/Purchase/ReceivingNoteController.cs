/*
 * Serves the receiving-note sheet pages. The overridden hooks of
 * SheetPageController<ReceivingNote> build the list filter, hand setting flags to the edit page,
 * fill defaults and totals before a save, validate, approve and reverse notes. The HTTP actions
 * turn item keys, voucher ids and weight codes into detail rows. Each row builder starts from
 * GetTable and fills the same derived fields: ActualQty from ReceiveQty times UnitFactor, SubAmt,
 * untaxed amounts and the retail margin. Reversal checks the original note, builds a negated copy
 * with CopyEntity and passes both to Approve.
 */
using VellaVio.Web;
using GalvaVio.Web;
using MireLio.BLL;
using MireLio.Common;
using ZalvoRa.Core;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using log4net;
using Newtonsoft.Json;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 入库单相关操作
    /// </summary>
    public class ReceivingNoteController : SheetPageController<ReceivingNote>
    {
        /// <summary>
        /// 权限id
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0205";
        }

        /// <summary>
        /// 重写查询过滤
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            // The condition starts as " 1=1 " so every helper below, and the supplier grant
            // clause, can append its own " and ..." part without checking whether anything came
            // before. When obj is null, only that grant clause can follow.
            string SqlFilter = " 1=1 ";
            if (obj != null)
            {
                string DateType = obj.DateType;
                // Each SqlUtil helper takes the filter by ref and appends a condition for one
                // field. Id, VoucherId and Memo go through AndQDoubleLike, while warehouse,
                // supplier, operator and approve flag go through AndQSame.
                SqlUtil.AndQDoubleLike(ref SqlFilter, "a.Id", BaseUtil.VarToStr(obj.Id));
                SqlUtil.AndQDoubleLike(ref SqlFilter, "a.VoucherId", BaseUtil.VarToStr(obj.VoucherId));
                SqlUtil.AndQSame(ref SqlFilter, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
                SqlUtil.AndQSame(ref SqlFilter, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));
                SqlUtil.AndQSame(ref SqlFilter, "a.OperId", BaseUtil.VarToStr(obj.OperId));

                string DateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
                string DateTo = BaseUtil.VarToStr(obj.OperDateTo);
                // Missing bounds are replaced so the between clause is always added. An empty
                // start becomes 1991-01-01 and an empty end becomes ten years after today, so with
                // both left blank the range runs from that fixed start to ten years ahead.
                DateTime osDateFrom = string.IsNullOrEmpty(DateFrom) ? BaseUtil.VarToDate("1991-01-01") : BaseUtil.VarToDate(DateFrom);
                DateTime osDateTo = string.IsNullOrEmpty(DateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(DateTo);
                // The lower bound is written through DateUtil.Format and the upper bound with the
                // pattern yyyy-MM-dd HH:mm:ss, so whatever time part was sent with the end date is
                // kept as given.
                SqlFilter += string.Format(" and a.operDate  between  '{0}' and '{1}'", DateUtil.Format(osDateFrom), osDateTo.ToString("yyyy-MM-dd HH:mm:ss"));

                SqlUtil.AndQSame(ref SqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
                SqlUtil.AndQDoubleLike(ref SqlFilter, "a.Memo", BaseUtil.VarToStr(obj.Memo));
            }
            //供应商管理员权限判断
            if (!EntityBiz<OperatorBiz, Operator>.Proxy.Load(Sess.User.ID).GrantSupplierFlag)
            {
                // When the session operator's GrantSupplierFlag is false, the list is narrowed to
                // suppliers listed for that operator in OperatorSupplierGrant. Single quotes in
                // the user id are doubled so the id fits inside the SQL string literal. Operators
                // with the flag set are not narrowed. This clause is added even when obj is null.
                SqlFilter += " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + (Sess.User.ID ?? "").Replace("'", "''") + "' and GrantSupplierFlag<>'1' ) ";
            }
            return SqlFilter;
        }

        /// <summary>
        /// 单据列表页加载初始化数据
        /// </summary>
        /// <returns></returns>
        protected override dynamic OnLoadListPage()
        {
            string dateFrom = user.SheetQueryDaysBegin;
            string dateTo = user.SheetQueryDaysEnd;

            // Both settings pass through Convert.ToDateTime, which yields DateTime.MinValue for a
            // null string and throws for text that is not a date. Only the date part is kept: the
            // start gets 00:00:00 and the end 23:59:59, so notes timed at any moment on the last
            // day still fall inside the default range.
            string dateBegin = Convert.ToDateTime(dateFrom).ToString("yyyy-MM-dd") + " 00:00:00";
            dateTo = Convert.ToDateTime(dateTo).ToString("yyyy-MM-dd") + " 23:59:59";

            return new
            {
                dateFrom = dateBegin,
                dateTo = dateTo,
                SystemReverseAllowed = Sess.User.SystemReverseAllowed,
            };
        }

        /// <summary>
        /// 单据编辑页加载初始化数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override dynamic OnLoadPage(ReceivingNote entity)
        {
            // moreBarCode reads the setting row directly through SysSettingBiz. The flags below go
            // through GetSystemValue with a default of "0", so a missing setting there counts as
            // off. Each flag is true only for the exact value "1".
            bool moreBarCode = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Purchase_MoreBarcode_Display").Value == "1" ? true : false; // 更多条码
            bool CheckMoneyInvariant = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_CheckMoneyInvariant", "0") == "1" ? true : false);//  验收入库单保存时是否检验商品生效进价修改后总额是否相等
            bool AllowUpdateUnitFactor = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1" ? true : false);//  验收入库单是否可以修改商品转换系数1框为等于10件
            bool QueryMemo = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_CheckMemo", "0") == "1" ? true : false); //根据备注带出供应商的设置
            bool hcOrder = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_CheckOrder", "0") == "1" ? true : false); // 进货单号来源判断
            int autopurchaseself = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AutoPurchase_Self", "0") == "1" ? 1 : 0; // 自动进货
            bool supGrant = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1"; // 管理商品供应商授权

            string vouType = "PI";
            // vouType tells the page which voucher type to offer: "PI" normally, and "PE" when
            // Purchase_AutoPurchase_Self is "1".
            if (autopurchaseself == 1)
            {
                vouType = "PE";
            }
            bool queryItemByLastPrice = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_CheckLastPurchasePrice", "0") == "1" ? true : false);//  单据查询是否显示上次进价
            bool queryItemByCurrPrice = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_CheckPurchasePrice", "0") == "1" ? true : false);//  单据查询是否显示进价
            bool calcPriceByAmt = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_CalcPriceByAmt", "0") == "1" ? true : false);//  是否按金额计算进价

            // When either price column is enabled, every loaded detail line gets its last and
            // current purchase price from ItemBiz before the page data is returned. This costs two
            // lookups per line, and a note with no lines passes through unchanged.
            if (queryItemByLastPrice || queryItemByCurrPrice)
            {
                foreach (ReceivingNoteEntry detail in entity.Details)
                {
                    detail.LastPurchasePrice = EntityBiz<ItemBiz, Item>.Proxy.GetLastPurchar(detail.ItemId, detail.Barcode);
                    detail.PurchasePrice = EntityBiz<ItemBiz, Item>.Proxy.GetItemPurchar(detail.ItemId, detail.Barcode);
                }
            }

            bool ForeOrder_Value = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_ForeOrder_Value", "0") == "1" ? true : false);//  零售价计算按零售率还是零售价
            bool adjuctRetailPrice = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_AdjuctRetailPrice", "0") == "1" ? true : false);//  零售价是否可调整
            bool isDirectWarehouse = false; //是否是直配单 用于判断单据编辑页收货仓是否可修改
            // isMutilPattern is true only when the organ's System_MultiVersion_Type value is
            // exactly "E".
            bool isMutilPattern = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_MultiVersion_Type", Sess.User.OrganNo).Value == "E";//是否是标准多版本：true是标准多版本，false非标准多版本；
            // Only a note that is already saved and whose VoucherId begins with "PF" is marked
            // direct, which the page uses to lock its receiving warehouse. New notes are never
            // marked.
            if (!entity.IsNewEntity && !string.IsNullOrEmpty(entity.VoucherId) && entity.VoucherId.Substring(0, 2) == "PF")
            {
                isDirectWarehouse = true;
            }
            string branchId = string.Empty;
            string branchName = string.Empty;
            //如果是新單，默認收貨倉
            if (entity.IsNewEntity)
            {
                // A new note's default receiving warehouse comes from the user's DefaultBranch.
                // Brackets are removed by StrUtil.DelBracket before the branch name is loaded.
                if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    branchId = StrUtil.DelBracket(Sess.User.DefaultBranch);
                    branchName = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Name;
                }
                else
                {
                    // Without a default branch, the operating branch is offered only if its
                    // InOutStockFlag is set and the user holds the super grant or the subordinate
                    // grant, or has that branch in GrantBranch. Otherwise CurrBranchId and
                    // CurrBranchName stay empty.
                    Branch operBranch = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchId);
                    if (operBranch.InOutStockFlag)
                    {
                        if (Sess.User.SuperGrantFlag == "1" || Sess.User.SubordinateGrantFlag == "1" || (Sess.User.GrantBranch != null && Sess.User.GrantBranch.Contains(Sess.User.OperBranchId)))
                        {
                            branchId = operBranch.Id;
                            branchName = operBranch.Name;
                        }
                    }
                }
            }
            // The property names here are what the edit page reads, so renaming one changes what
            // the page receives. For saved notes, CurrBranchId and CurrBranchName are always empty
            // strings.
            return new
            {
                moreBarCode = moreBarCode,
                CheckMoneyInvariant = CheckMoneyInvariant,
                AllowUpdateUnitFactor = AllowUpdateUnitFactor,
                QueryMemo = QueryMemo,
                HideActualPriceFlag = Sess.User.HideActualPriceFlag,
                hcOrder = hcOrder,
                vouType = vouType,
                PurchasePriceRaiseRateFlag = Sess.User.PurchasePriceRaiseRateFlag,
                PurchasePriceRaiseRate = Sess.User.PurchasePriceRaiseRate,
                isDirectWarehouse = isDirectWarehouse,
                ForeOrder_Value = ForeOrder_Value,
                queryItemByLastPrice = queryItemByLastPrice,
                queryItemByCurrPrice = queryItemByCurrPrice,
                calcPriceByAmt = calcPriceByAmt,
                adjuctRetailPrice = adjuctRetailPrice,
                isMutilPattern = isMutilPattern,
                supGrant = supGrant,
                CurrBranchId = branchId,
                CurrBranchName = branchName,
                MultiVersion_Type = Sess.User.MultiVersion_Type,
            };
        }
        /// <summary>
        /// 新建Entity事件.
        /// </summary>
        /// <param name="entity">新增的实体</param>
        protected override void OnNewEntity(ReceivingNote entity)
        {
            // New notes start as sale way "A", dated now, and stamped with the session user and
            // organ as operator. ReconciliationFlag "0" is also the value OnReverse requires
            // before it allows a reversal.
            entity.SaleWay = "A";
            entity.SaleWayName = "[购销]";
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.ReconciliationFlag = "0";
        }
        /// <summary>
        /// 加载前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(ReceivingNote entity)
        {
        }

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(ReceivingNote entity)
        {
            // The header IndustryAmt is summed over every incoming line, before zero-quantity
            // lines are dropped below. It is then added once more into Amount.
            entity.IndustryAmt = entity.Details.Sum(o => o.IndustryAmt);//在商品明细里面
            entity.IsPosCreate = "0";
            if (entity.IsNewEntity)
            {
                // Only a new note draws a fresh "PI" number from GetSheetNo, keyed by its own
                // BranchId, and gets Type "PI" and RedState "0". An edited note keeps its id and
                // red state.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PI", entity.BranchId);
                entity.Type = "PI";
                entity.RedState = "0"; //红冲标志
            }
            #region 过滤明细.上传服务端的校验
            //保存时过滤受订货数量为0的数据
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.ReceiveQty, 0, 4)).ToList();
            #endregion

            #region 修改保存时明细实实收小计时保存的是未税额
            // Amount is the header IndustryAmt plus the sum of SubAmt over the lines left after
            // the filter just above. That filter drops any line whose ReceiveQty equals 0 to four
            // decimals. For lines with SubAmt 36 and 14.5 and an IndustryAmt of 2, Amount is 52.5.
            double amount = 0;
            foreach (ReceivingNoteEntry det in entity.Details)
            {
                amount += det.SubAmt;
            }
            entity.Amount = amount + entity.IndustryAmt;
            #endregion

            // PrepaidAmt is re-read on every save from the supplier's current prepaid balance.
            // GetPrepaidAmt yields 0 unless that balance is positive.
            entity.PrepaidAmt = BaseUtil.VarToFloat(GetPrepaidAmt(entity.SupplierId));
        }

        /// <summary>
        /// 修改前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnCopyBefore(ref ReceivingNote entity)
        {
            // A copied note is re-stamped with the current user, time and organ. Its memo,
            // reconciliation flag, red state and RedSheetId are cleared, so the copy carries no
            // link to an earlier reversal.
            entity.OperId = Sess.User.ID;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.Memo = "";
            entity.ReconciliationFlag = "0";
            entity.RedState = "0";
            entity.RedSheetId = null;
        }

        /// <summary>
        /// 验证单据事件，注意同时检查主表Master和明细表Details数据.
        /// </summary>
        /// <param name="entity">新增或修改的实体</param>
        /// <returns>验证结果</returns>
        protected override ObjResult OnValidate(ReceivingNote entity)
        {
            // Status stays 0 until every check passes. The first failing check sets Msg and
            // returns at once, so one message is reported per attempt. The order is memo length,
            // warehouse, supplier, salesman, lines, deleted items, then the order-number rules.
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 500))
            {
                re.Msg = "备注长度不能超过500位字符（250个汉字）。";
                return re;
            }
            if (BaseUtil.IsEmpty(entity.BranchId))
            {
                re.Msg = "收货仓不能为空。";
                return re;
            }
            if (BaseUtil.IsEmpty(entity.SupplierId))
            {
                re.Msg = "供应商不能为空。";
                return re;
            }
            if (BaseUtil.IsEmpty(entity.SalesMan))
            {
                re.Msg = "业务员不能为空。";
                return re;
            }
            if (entity.Details.Count <= 0)
            {
                re.Msg = "单据没有明细，不能保存。";
                return re;
            }
            // Ids are trimmed and made distinct, so two lines of one item count once. If ItemBiz
            // counts fewer items than there are distinct ids, the message reports a deleted item
            // and the note is rejected.
            List<string> Ids = entity.Details.Select(a => a.ItemId.Trim()).Distinct().ToList();
            if (EntityBiz<ItemBiz, Item>.Proxy.GetItemCount(Ids) != Ids.Count) // "不允许使用已删除的商品"
            {
                re.Msg = "该单据中存在已删除的商品，不能保存。";
                return re;
            }
            bool QueryItemByLastPrice = DataBiz<MiscBiz>.Proxy.GetSystemValue(
                "Purchase_ReceivingNote_CheckLastPurchasePrice", "0") == "1";//单据查询是否显示上次进价
            bool QueryItemByCurrPrice = DataBiz<MiscBiz>.Proxy.GetSystemValue(
                "Purchase_ReceivingNote_CheckPurchasePrice", "0") == "1"; // 单据查询是否显示进价
            int hcOrder = DataBiz<MiscBiz>.Proxy.GetSystemValue(
                "Purchase_ReceivingNote_CheckOrder", "0") == "1" ? 1 : 0;//进货单号来源判断
            bool hcOrderQty = (DataBiz<MiscBiz>.Proxy.GetSystemValue(
                "Purchase_ReceivingNote_CheckOrderQty", "0") == "1" ? true : false);
            bool allowMoreReceiving = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_AllowMoreReceiving", "1") == "0";
            // When Purchase_ReceivingNote_CheckOrder is "1", every note must name a source order
            // in VoucherId.
            if (hcOrder == 1 && string.IsNullOrEmpty(entity.VoucherId))
            {
                re.Msg = "订单编号不能为空！";
                return re;
            }
            // With the order quantity check on and a voucher present, each line is compared
            // against the quantity returned by getOrderQtyByBarcode. That call receives the
            // voucher, the item and barcode, and also the note's own id and warehouse.
            if (hcOrderQty && !string.IsNullOrEmpty(entity.VoucherId))
            {
                foreach (ReceivingNoteEntry var in entity.Details)
                {
                    double orderQty = EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.getOrderQtyByBarcode(
                        entity.VoucherId, var.ItemId, var.Barcode, entity.Id, entity.BranchId);
                    // Only items whose ValuationFlag is "0" are checked. ActualQty is summed over
                    // all lines sharing the item and barcode, so split lines are judged together.
                    // With an order quantity of 20 and lines of 12 and 10, the total 22 exceeds 20
                    // and the note is rejected.
                    if ("0" == EntityBiz<ItemBiz, Item>.Proxy.GetItemValuationFlag(BaseUtil.VarToStr(var.ItemId)))
                    {
                        double SumQty = entity.Details.Where(a => a.ItemId == var.ItemId && a.Barcode == var.Barcode).Sum(a => a.ActualQty);
                        if (orderQty < SumQty)
                        {
                            re.Msg = var.ItemId + "验收入库单实收数量不允许大于订单数量。";
                            return re;
                        }
                    }
                }

            }
            re.Status = 1;
            return re;
        }

        /// <summary>
        /// Returns the pay date that GetPayDate computes for the posted supplier; nothing is saved.
        /// </summary>
        [HttpPost]
        public object SetSettleFlag(Supplier sp)
        {
            string date = GetPayDate(sp);
            return new
            {
                date = date,
            };
        }

        /// <summary>
        /// 根据供应商结算方式计算付款日期
        /// </summary>
        /// <param name="sp">供应商</param>
        /// <returns>付款日期</returns>
        public string GetPayDate(Supplier sp)
        {
            // The pay date is today plus an offset chosen by SettleFlag, formatted yyyy-MM-dd.
            // Flag "0" uses the system day count, "1" the supplier's SettleDays, "2" a day of the
            // month, "3" today and "5" thirty days. Any other flag, including null, returns an
            // empty string.
            string payDate = "";
            string settleFlag = sp.SettleFlag;
            int settleDays = sp.SettleDays;
            int settleDay = sp.SettleDay;
            switch (settleFlag)
            {
                case "0":
                    // GetSystemValue defaults to "0", so a missing setting makes the pay date
                    // today. An empty value also gives today.
                    string payDays = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_ReceivingNote_PayDays", "0");
                    if (!string.IsNullOrEmpty(payDays))
                    {
                        payDate = DateTime.Today.AddDays(BaseUtil.VarToInt(payDays)).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        payDate = DateTime.Today.ToString("yyyy-MM-dd");
                    }
                    break;
                case "1":
                    // With SettleDays 15, the pay date is fifteen days after today.
                    payDate = DateTime.Today.AddDays(settleDays).ToString("yyyy-MM-dd");
                    break;
                case "2":
                    // With a fixed settle day, a day still ahead this month is used this month;
                    // otherwise next month is used. On the 20th, day 25 falls this month and day
                    // 20 falls next month. A day past the month's end falls on its last day.
                    if (settleDay > DateTime.Today.Day)
                    {
                        payDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, Math.Min(settleDay, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month))).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        // AddMonths carries December into January of the next year, so the year is
                        // taken from nextMonth rather than from today.
                        DateTime nextMonth = DateTime.Today.AddMonths(1);
                        payDate = new DateTime(nextMonth.Year, nextMonth.Month, Math.Min(settleDay, DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month))).ToString("yyyy-MM-dd");
                    }
                    break;
                case "3":
                    payDate = DateTime.Today.ToString("yyyy-MM-dd");
                    break;
                case "5":
                    // Flag "5" always adds thirty days, ignoring the supplier's SettleDays and
                    // SettleDay.
                    payDate = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");
                    break;
            }
            return payDate;
        }

        /// <summary>
        /// 单据打印次数累加
        /// </summary>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            // Status is set to 1 before ReceivingNoteBiz.AddPrintCount increments the counter.
            // Nothing here reports a failure of that call through re.
            ObjResult re = new ObjResult();
            re.Status = 1;
            EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.AddPrintCount(Id);
            return re;
        }

        /// <summary>
        /// 单据审核处理
        /// 业务约束：单据已经审核不允许再次审核
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            // Approval delegates to ReceivingNoteBiz.Approve with the session user and null for
            // the two entity arguments. OnReverse calls the same method with a reversal copy and
            // the original.
            ObjResult re = new ObjResult();
            re.Status = 1;
            EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.Approve(id, Sess.User.ID, null, null);
            return re;
        }

        [HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            // The unit list for one item comes straight from ItemBiz.GetItemUnits with fixed
            // option flags. The posted object must carry ItemId.
            string itemId = obj.ItemId;
            return EntityBiz<ItemBiz, Item>.Proxy.GetItemUnits(itemId, false, true, true, false);
        }

        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id may hold several item keys separated by ';'. They are expanded into
            // rows of a fresh GetTable() table, with the sheet type, warehouse and supplier taken
            // from param.
            string Id = queryParam.Id;
            string SheetType = param.SheetType;
            string FieldValue = queryParam.FieldValue;
            return GetItemBySheetType(GetTable(), SheetType, Id, param, FieldValue);
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param, string FieldValue)
        {
            StringBuilder sb = new StringBuilder();
            string BranchId = param.BranchId;
            string SupplierId = param.SupplierId;
            // Each ';'-separated entry is looked up on its own. An empty Id still gives one empty
            // entry.
            string[] entries = str_item.Split(';');
            bool addRowMergeFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";
            for (int j = 0; j < entries.Length; j++)
            {
                // 判断是否传入商品数量 如果有$和数量,否则,传入0
                string itemKey = entries[j].LastIndexOf('$') > 0 ? entries[j].Substring(0, entries[j].LastIndexOf('$')) : entries[j].Trim();
                // The text after the last '$' becomes the row's ReceiveQty. "A001$12" gives item
                // "A001" with quantity 12. Without a '$', or with '$' only at position 0, the
                // quantity is 0 and the whole trimmed text is the item key.
                double receiveQty = BaseUtil.VarToFloat(entries[j].LastIndexOf('$') > 0 ? entries[j].Substring(entries[j].LastIndexOf('$') + 1) : "0");

                // ItemByProc is called with the receiving warehouse and supplier and reports a
                // rejected key through msg. Such an entry adds its message to sb and produces no
                // row. Messages from several entries are joined without a separator.
                string msg;
                ItemProc itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc(sheetType, Sess.User.ID, Sess.User.OperBranchId, BranchId, null, SupplierId, null, itemKey, "0", 0, out msg);
                if (!string.IsNullOrEmpty(msg) && msg != "")
                {
                    sb.Append(msg);
                    continue;
                }
                DataRow r = dt.NewRow();

                // The full Item is loaded as well, because SubName, ValuationFlag, Storage and
                // RegisterNo are taken from it rather than from ItemProc.
                Item entity = EntityBiz<ItemBiz, Item>.Proxy.Load(itemProc.Id);
                r["ItemId"] = itemProc.Id;
                r["Barcode"] = itemProc.Barcode;
                // InputBarcode is the single FieldValue of the request, copied onto every row
                // built in this call.
                r["InputBarcode"] = string.IsNullOrEmpty(FieldValue) ? "" : FieldValue;
                r["ItemName"] = itemProc.Name;
                r["ItemSubName"] = entity.SubName;
                r["UnitId"] = itemProc.UnitId;
                r["ItemClsName"] = itemProc.ItemClsName;
                r["ItemBrandName"] = itemProc.ItemBrandName;
                r["Size"] = itemProc.Size;
                r["ShelfLife"] = itemProc.ShelfLife;
                r["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                // Batch-managed items get today as production date, a valid date ShelfLife days
                // later, and a new batch id from GeBatchId; a shelf life of 30 puts the valid date
                // thirty days ahead. Other items leave both dates null and the batch id empty.
                if (itemProc.BatchMGTFlag == "1")
                {
                    r["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                    r["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(r["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                    r["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Create", "", "");
                }
                else
                {
                    r["ProductionDate"] = System.DBNull.Value;
                    r["ValidDate"] = System.DBNull.Value;
                    r["BatchId"] = "";
                }
                r["UnitName"] = itemProc.UnitName;
                r["ValuationFlag"] = entity.ValuationFlag;
                r["ReceiveQty"] = receiveQty;
                r["TareQty"] = 0;
                r["UnitFactor"] = itemProc.UnitFactor;
                r["DefaultRetailPriceRate"] = itemProc.DefaultRetailPriceRate;
                // ActualPrice and OriginalPrice both start from the item's purchase price, and
                // HidActualPrice keeps a copy of it. ItemDiscount is 0 when that price is zero to
                // four decimals and 1 otherwise.
                r["ActualPrice"] = itemProc.PurchasePrice;
                r["LastPurchasePrice"] = itemProc.LastPurchasePrice;
                r["OriginalPrice"] = itemProc.PurchasePrice;
                r["ItemDiscount"] = BaseUtil.Dequal(BaseUtil.VarToFloat(itemProc.PurchasePrice), 0, 4) ? 0 : 1;
                r["HidActualPrice"] = r["ActualPrice"];
                r["CRetailPrice"] = itemProc.RetailPrice;
                r["ValidityDate"] = DBNull.Value;
                r["TaxRate"] = itemProc.PurchaseTaxRate;
                r["InTaxRate"] = itemProc.PurchaseTaxRate;
                // The untaxed price divides by one plus the rate, so the rate is a fraction: 11.3
                // at a rate of 0.13 gives 10.
                r["UnTaxActualPrice"] = BaseUtil.VarToFloat(r["ActualPrice"]) / (1 + itemProc.PurchaseTaxRate);
                r["StockQty"] = itemProc.StockQty;
                r["Memo"] = itemProc.Memo;
                r["ItemShelfId"] = itemProc.ItemShelfId;
                // RetailPriceRate is the margin as a share of retail, (retail − cost) / retail ×
                // 100, with two decimals. Retail 10 and cost 8 give "20.00". It is 0 when retail
                // is not positive or cost is zero.
                if (itemProc.RetailPrice > 0 && !BaseUtil.Dequal(BaseUtil.VarToFloat(r["ActualPrice"]), 0, 4))
                    r["RetailPriceRate"] = ((itemProc.RetailPrice - BaseUtil.VarToFloat(r["ActualPrice"])) / itemProc.RetailPrice * 100).ToString("f2");
                else
                    r["RetailPriceRate"] = 0;
                r["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;
                r["PromotionFlag"] = itemProc.PromotionFlag;
                r["SellWay"] = itemProc.SellWay;
                r["PieceQty"] = 0;
                r["IndustryAmt"] = 0;
                // ActualQty is the quantity in base units: 2 received at a UnitFactor of 12 gives
                // 24.
                r["ActualQty"] = BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["UnitFactor"]);
                // A standard-barcode line prices each base unit, so SubAmt is price times
                // ActualQty (24 × 1.5 = 36). A multi-pack line prices each package, so SubAmt is
                // price times ReceiveQty (2 × 18 = 36). Retail subtotals follow the same split,
                // and both are rounded to two decimals as text.
                if (r["UnitBarcodeFlag"].ToString() == "0") // 0:标准码1:多包装码
                {
                    r["SubAmt"] = (BaseUtil.VarToFloat(r["ActualPrice"]) * BaseUtil.VarToFloat(r["ActualQty"])).ToString("f2");
                    r["CRetailSubAmt"] = (BaseUtil.VarToFloat(r["ActualQty"]) * BaseUtil.VarToFloat(r["CRetailPrice"])).ToString("f2");
                }
                else
                {
                    r["SubAmt"] = (BaseUtil.VarToFloat(r["ActualPrice"]) * BaseUtil.VarToFloat(r["ReceiveQty"])).ToString("f2");
                    r["CRetailSubAmt"] = (BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["CRetailPrice"])).ToString("f2");
                }
                // The untaxed amounts divide the already rounded subtotals by one plus TaxRate.
                // TotalAmt adds IndustryAmt, which is 0 for rows built here, so it equals SubAmt.
                r["UnTaxAmt"] = BaseUtil.VarToFloat(r["SubAmt"]) / (1 + BaseUtil.VarToFloat(r["TaxRate"]));
                r["RetailUnTaxAmt"] = BaseUtil.VarToFloat(r["CRetailSubAmt"]) / (1 + BaseUtil.VarToFloat(r["TaxRate"]));
                r["TotalAmt"] = BaseUtil.VarToFloat(r["SubAmt"]) + BaseUtil.VarToFloat(r["IndustryAmt"]);
                // PurchasePrice is looked up again by item and barcode, separately from the
                // ItemProc price that fills ActualPrice.
                r["PurchasePrice"] = EntityBiz<ItemBiz, Item>.Proxy.GetItemPurchar(itemProc.Id, itemProc.Barcode);
                string Storage = "";
                // Storage codes "0", "1" and "2" map to the labels for room temperature,
                // refrigerated and frozen. Any other code leaves StorageName empty.
                if (entity.Storage == "0")
                {
                    Storage = "常温";
                }
                else if (entity.Storage == "1")
                {
                    Storage = "冷藏";
                }
                else if (entity.Storage == "2")
                {
                    Storage = "冷冻";
                }
                r["StorageName"] = Storage;
                r["RegisterNo"] = entity.RegisterNo;
                dt.Rows.Add(r);
            }
            // Status is 1 even if every entry was rejected. Callers get the rows in Data and any
            // lookup messages in Msg.
            return new ObjResult { Status = 1, Msg = sb.ToString(), Data = dt };
        }

        /// <summary>
        /// 过滤门店管理区域
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="r"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        private DataTable dtAddRow(DataTable dt, DataRow r, string BranchId)
        {
            // A branch whose Property is "9" is checked under its parent's ManageScope. With no
            // scope the row is added. With a scope, it is added only when the item's scope table
            // has a row whose itemid and id, after trimming, match the item and that scope.
            if (EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId).Property == "9")
            {
                BranchId = EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId).ParentId;
            }
            string ManageScope = EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId).ManageScope;
            if (string.IsNullOrEmpty(ManageScope))
            {
                dt.Rows.Add(r);
            }
            else
            {
                DataTable ItemScopeTable = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(r["ItemId"].ToString());
                if (ItemScopeTable != null && ItemScopeTable.Rows.Count > 0)
                {
                    foreach (DataRow rowtem in ItemScopeTable.Rows)
                    {
                        if (rowtem["itemid"].ToString().Trim() == r["ItemId"].ToString().Trim() && rowtem["id"].ToString().Trim() == ManageScope)
                        {
                            dt.Rows.Add(r);
                        }
                    }
                }
            }
            return dt;

        }

        /// <summary>
        /// 校验保质天数和保质日期
        /// </summary>
        /// <param name="dr"></param>
        protected override void SetCellValue(DataRow dr)
        {
            // The two blocks fill whichever date is missing from the other date and ShelfLife. A
            // production date with a shelf life of 180 gives a valid date 180 days later, and a
            // valid date alone gives a production date 180 days earlier. A row with only a
            // production date is completed by the first block, so the second skips it. Rows with
            // both dates or neither are left unchanged.
            if (!string.IsNullOrEmpty(dr["ProductionDate"].ToString()) && dr["ProductionDate"] != DBNull.Value && string.IsNullOrEmpty(dr["ValidDate"].ToString()))
            {
                DateTime validDate;
                DateTime proDate = DateTime.Parse(BaseUtil.VarToDate(dr["ProductionDate"]).ToString());
                validDate = proDate.AddDays(BaseUtil.VarToInt(dr["ShelfLife"]));
                dr["ValidDate"] = validDate.ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(dr["ValidDate"].ToString()) && dr["ValidDate"] != DBNull.Value && string.IsNullOrEmpty(dr["ProductionDate"].ToString()))
            {
                DateTime proDate;
                DateTime validDate = DateTime.Parse(BaseUtil.VarToDate(dr["ValidDate"]).ToString());
                proDate = validDate.AddDays(-(BaseUtil.VarToInt(dr["ShelfLife"])));
                dr["ProductionDate"] = proDate.ToString("yyyy-MM-dd");
            }
        }

        //接受录单新的表结构
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // SupplierId and BranchId arrive as objects whose Param holds an encoded key, decoded
            // with BaseUtil.DecodeKeyAsStr before use.
            string SupplierId = obj.SupplierId.Param;
            string BranchId = obj.BranchId.Param;

            // The empty SelectItemParams XML is decoded into a parameter object, which is then
            // filled field by field. The query asks for page 0 with a page size of 1.
            string Params = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams ep = new EntityParams();
            ep.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            ep.SqlFilter = Params;
            SelectItemParams param = StrUtil.DecodeParams(ep.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "PI";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            // The supplier restriction is applied only when Purchase_Manage_ItemSup for the organ
            // is "1".
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value == "1")
            {
                param.SupplierId = BaseUtil.DecodeKeyAsStr(SupplierId);
            }
            param.BranchId = BaseUtil.DecodeKeyAsStr(BranchId);
            string Value = obj.QueryParam.FieldValue;
            #region 做cb模糊查询解决
            // GetItemIdBarcode resolves the typed text first. Exactly one match narrows the search
            // to that exact barcode and drops the supplier restriction. Otherwise
            // Share.GetValueToSql builds a condition from the text. Single quotes inside values
            // are doubled to fit the SQL literals.
            DataTable sourceTable = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(Value, false);
            if (sourceTable.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", sourceTable.Rows[0]["Barcode"].ToString().Replace("'", "''"));
                param.SupplierId = null;
            }
            else
            {
                param.SQL = Share.GetValueToSql(Value, "cb");
            }
            // A row flagged "1" takes precedence over everything above. The first such row pins
            // both item id and barcode and again drops the supplier restriction.
            if (sourceTable.Rows.Count > 0)
            {
                List<DataRow> dt = sourceTable.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (dt.Count > 0)
                {
                    param.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", dt[0]["Id"].ToString().Replace("'", "''"), dt[0]["Barcode"].ToString().Replace("'", "''"));
                    param.SupplierId = null;
                }
            }
            #endregion
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(ep.PagerInfo, param);
        }
        /// <summary>
        /// 格式化明细列表
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Columns added by name alone are string columns, so every number written into these
            // rows is stored as text and read back through BaseUtil.VarToFloat. A builder that
            // writes a column name missing from this list fails at the DataRow indexer, so a new
            // field must be added here first.
            return new DataTable
                {
                    Columns = { 
                            "FlowId",
                            "ItemId", 
                            "Barcode", 
                            "InputBarcode", 
                            "ItemName", 
                            "ItemSubName", 
                            "UnitId",
                            "ItemClsName", 
                            "ItemBrandName", 
                            "Size", 
                            "ShelfLife", 
                            "ProductionDate", 
                            "ValidDate", 
                            "UnitName", 
                            "ValuationFlag",
                            "ReceiveQty", 
                            "ActualQty", 
                            "TareQty", 
                            "UnitFactor", 
                            "DefaultRetailPriceRate",
                            "ActualPrice",
                            "CRetailPrice",
                            "OriginalPrice", 
                            "ItemDiscount", 
                            "HidActualPrice", 
                            "ValidityDate",
                            "SubAmt",

                            "TaxRate", 
                            "InTaxRate",
                            "UnTaxActualPrice", 
                            "UnTaxAmt", 
                            "RetailUnTaxAmt", 
                            "Memo", 
                            "ItemShelfId", 
                            "RetailPriceRate", 
                            "UnitBarcodeFlag", 
                            "SellWay", 
                            "PieceQty",
                            "CRetailSubAmt", 
                           
                            "LastPurchasePrice",
                            "IndustryAmt",
                            "SelectPOItem",
                            "StockQty",
                            "BatchMGTFlag" ,"BatchId",
                            "TotalAmt",
                            "PurchasePrice",
                            "PromotionFlag",
                            "NewRetailPrice",
                            "NewRetailAmt",
                            "NewRetailPriceRate",
                            "StorageName",
                            "RegisterNo",
                        }
                };
        }

        #region 采购单带入
        /// <summary>
        /// 原始单号查询下一个
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object PurchaseOrderPickNext(ReceivingNote entity)
        {
            string voucherId = entity.VoucherId;
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            string date = "";
            string sourceVoucherId = entity.VoucherId;
            // An empty voucher returns at once with a message and only obj and entity, without dt,
            // PayDate or voucherItemIds.
            if (string.IsNullOrEmpty(sourceVoucherId))
            {
                re.Msg = "原始单号为空";
                entity.VoucherId = "";
                return new
                {
                    obj = re,
                    entity = entity
                };
            }
            // Vouchers starting with "PZ" need a receiving warehouse first, because their lines
            // are later matched against the note's BranchId.
            if (sourceVoucherId.Substring(0, 2) == "PZ" && string.IsNullOrWhiteSpace(entity.BranchId))
            {
                re.Msg = "您选择的是直配订单，请先选择收货仓。";
                entity.VoucherId = "";
                return new
                {
                    obj = re,
                    entity = entity
                };
            }
            // A "PO" voucher overwrites the header with the order's salesman, warehouse, supplier,
            // memo and document summary. The pay date is computed from that supplier's terms.
            if (sourceVoucherId.Substring(0, 2) == "PO")
            {
                PurchaseOrder po = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.Load(sourceVoucherId);
                entity.SalesMan = po.SalesMan;
                entity.SalesManName = po.SalesManName;
                entity.BranchId = po.BranchId;
                entity.BranchName = po.BranchName;
                entity.SupplierId = po.SupplierId;
                entity.SupplierName = po.SupplierName;
                entity.Memo = po.Memo;
                entity.DocumentSummaryId = po.DocumentSummaryId;
                entity.DocumentSummaryName = po.DocumentSummaryName;
                Supplier sp = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(po.SupplierId);
                date = GetPayDate(sp);
            }
            // A "PZ" voucher copies the same header fields except the warehouse, which stays the
            // one the user chose.
            if (sourceVoucherId.Substring(0, 2) == "PZ")
            {
                SupplierDelivery pzPo = EntityBiz<SupplierDeliveryBiz, SupplierDelivery>.Proxy.Load(sourceVoucherId);
                entity.SalesMan = pzPo.SalesMan;
                entity.SalesManName = pzPo.SalesManName;
                entity.SupplierId = pzPo.SupplierId;
                entity.SupplierName = pzPo.SupplierName;
                entity.Memo = pzPo.Memo;
                entity.DocumentSummaryId = pzPo.DocumentSummaryId;
                entity.DocumentSummaryName = pzPo.DocumentSummaryName;
                Supplier sp = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(pzPo.SupplierId);
                date = GetPayDate(sp);
            }
            // Prepaid amount and detail rows are built for any prefix. Voucher ids that are
            // neither "PO" nor "PZ" get no header copy and are loaded as supplier deliveries by
            // AddDetailFromVoucherId.
            entity.PrepaidAmt = BaseUtil.VarToFloat(GetPrepaidAmt(entity.SupplierId));
            DataTable dt = null;
            List<String> voucherItemIds = new List<String>();//VoucherItemIds
            AddDetailFromVoucherId(entity, ref re, ref dt, ref voucherItemIds);
            // Status is set to 1 after the detail step even when that step left a message and
            // cleared the header, so the page has to read obj.Msg as well.
            re.Status = 1;
            return new
            {
                obj = re,
                PayDate = date,
                entity = entity,
                dt = dt,
                voucherItemIds = voucherItemIds,
            };
        }
        /// <summary>
        /// 通过订单号
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="re"></param>
        /// <param name="dt"></param>
        /// <param name="voucherItemIds"></param>
        private void AddDetailFromVoucherId(ReceivingNote entity, ref ObjResult re, ref DataTable dt, ref List<string> voucherItemIds)
        {
            // The receiving warehouse is trimmed because the delivery branch compares it with each
            // line's BranchId. dt and voucherItemIds are replaced, not appended to. sb collects
            // each item id that passes the authorization check, so an empty result can be
            // detected.
            string BranchId = entity.BranchId.Trim();
            StringBuilder sb = new StringBuilder();
            dt = GetTable();
            StringBuilder lookupMessages = new StringBuilder();
            ItemBarcodeUnit itemPrice = null;
            string msg;
            string VoucherId = entity.VoucherId;
            voucherItemIds = new List<string>(); //回参 VoucherItemIds 存储订单号中存在的商品id
            #region 采购单带出总部的商品售价
            // When Purchase_ReceivingNote_FromVoucherSheet_Value is "1", rows take the voucher
            // line's price. Otherwise they take the item's current purchase price from ItemByProc.
            string PurchaseReceivingNote_FromVoucherSheet_Value = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_ReceivingNote_FromVoucherSheet_Value", "").Value;
            #endregion
            if (VoucherId.Substring(0, 2) == "PO")
            {
                PurchaseOrder po = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.Load(VoucherId);
                foreach (PurchaseOrderEntry det in po.Details)
                {
                    //判断商品的供应商是否授权给收货员
                    if (EntityBiz<ItemBiz, Item>.Proxy.IsExistOperid(det.ItemId, Sess.User.ID))
                    {
                        // Only lines whose item passes IsExistOperid for the session user are
                        // used. The item id joins voucherItemIds before the remaining-quantity
                        // test, so fully received items are still listed but produce no row.
                        sb.Append(det.ItemId + ",");
                        voucherItemIds.Add(det.ItemId);
                        // The key passed to ItemByProc is the item id and barcode joined by '#',
                        // with mode "1", unlike the plain keys used in GetItemBySheetType.
                        string itemKey = BaseUtil.VarToStr(det.ItemId).Trim() + "#" + BaseUtil.VarToStr(det.Barcode).Trim();
                        // Only the unreceived remainder becomes a row: ordered 30 with 6 already
                        // received leaves 24. A line with nothing left is skipped.
                        if (det.ActualQty - det.ReceivedQty > 0)
                        {
                            ItemProc itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc(
                                "PI", Sess.User.ID, Sess.User.OperBranchId, po.BranchId, null, po.SupplierId, null, itemKey,
                                "1", 0, out msg);
                            if (!string.IsNullOrEmpty(msg) && msg != "")
                            {
                                lookupMessages.Append(msg);
                                continue;
                            }
                            // GetItemBarcodeUnitPrice may return null. Whether it did decides the
                            // SubAmt and retail formulas below and the LastPurchasePrice choice.
                            itemPrice = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice(
                                po.Type, det.Barcode, BranchId, po.SupplierId, "");
                            DataRow r = dt.NewRow();
                            r["ItemId"] = det.ItemId;
                            r["Barcode"] = det.Barcode;
                            r["ItemName"] = det.ItemName;
                            r["ItemSubName"] = det.ItemSubName;
                            r["ItemClsName"] = det.ItemClsName;
                            r["ItemBrandName"] = itemProc.ItemBrandName;
                            r["UnitId"] = det.UnitId;
                            r["UnitName"] = det.UnitName;
                            r["ShelfLife"] = itemProc.ShelfLife;
                            r["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                            if (itemProc.BatchMGTFlag == "1")
                            {
                                r["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                                r["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(r["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                                r["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Create", "", "");
                            }
                            else
                            {
                                r["ProductionDate"] = System.DBNull.Value;
                                r["ValidDate"] = System.DBNull.Value;
                                r["BatchId"] = "";
                            }
                            r["Size"] = itemProc.Size;
                            r["UnitFactor"] = det.UnitFactor;
                            r["ActualQty"] = det.ActualQty - det.ReceivedQty;
                            r["TareQty"] = 0;
                            // ReceiveQty turns the remainder back into order units: 24 base units
                            // at a UnitFactor of 12 gives 2.
                            r["ReceiveQty"] = (det.ActualQty - det.ReceivedQty) / det.UnitFactor;
                            r["OriginalPrice"] = det.ActualPrice;
                            // A multi-pack line with a barcode-unit price record takes that
                            // record's last purchase price. Other lines take the item's.
                            r["LastPurchasePrice"] = (det.UnitBarcodeFlag == "1" && itemPrice != null) ? itemPrice.LastPurchasePrice : itemProc.LastPurchasePrice;
                            double ItemPurchar = EntityBiz<ItemBiz, Item>.Proxy.GetItemPurchar(det.ItemId, det.Barcode);
                            if (PurchaseReceivingNote_FromVoucherSheet_Value == "1")
                            {
                                r["ActualPrice"] = det.ActualPrice;
                            }
                            else
                            {
                                r["ActualPrice"] = itemProc.PurchasePrice;
                            }
                            r["ItemDiscount"] = BaseUtil.Dequal(BaseUtil.VarToFloat(det.ActualPrice), 0, 4) ? 0 : 1;
                            r["HidActualPrice"] = r["ActualPrice"];
                            // SubAmt always uses the voucher line's ActualPrice, whichever price
                            // filled ActualPrice. If nothing was received yet, the voucher's own
                            // SubAmt is copied. Otherwise the remainder is priced, counted as
                            // ActualQty without a price record (24 × 1.5 = 36) and as ReceiveQty
                            // with one (2 × 18 = 36).
                            r["SubAmt"] = itemPrice == null ? (det.ReceivedQty > 0 ? (BaseUtil.VarToFloat(r["ActualQty"]) * det.ActualPrice) : det.SubAmt) : (det.ReceivedQty > 0 ? (BaseUtil.VarToFloat(r["ReceiveQty"]) * det.ActualPrice) : det.SubAmt);
                            // Retail price comes from the price record when there is one, else
                            // from the item. The retail subtotal multiplies by ReceiveQty ×
                            // UnitFactor without a record and by ReceiveQty alone with one.
                            r["CRetailPrice"] = itemPrice == null ? (BaseUtil.VarToFloat(itemProc.RetailPrice)) : BaseUtil.VarToFloat(itemPrice.RetailPrice);
                            r["CRetailSubAmt"] = itemPrice == null ? BaseUtil.VarToFloat(BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["UnitFactor"])
                                * BaseUtil.VarToFloat(r["CRetailPrice"])) : BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["CRetailPrice"]);
                            // Untaxed values here use the voucher line's TaxRate and are stored
                            // unrounded through VarToStr.
                            r["UnTaxActualPrice"] = BaseUtil.VarToFloat(r["ActualPrice"]) / (1 + det.TaxRate);
                            r["UnTaxAmt"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(r["SubAmt"]) / (1 + det.TaxRate));
                            r["RetailUnTaxAmt"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(r["CRetailSubAmt"]) / (1 + det.TaxRate));
                            // The margin test checks itemProc.RetailPrice, while the formula
                            // divides by the row's CRetailPrice, which may come from the price
                            // record.
                            if (itemProc.RetailPrice > 0 && !BaseUtil.Dequal(BaseUtil.VarToFloat(r["ActualPrice"]), 0, 4))
                                r["RetailPriceRate"] = ((BaseUtil.VarToFloat(r["CRetailPrice"]) - BaseUtil.VarToFloat(r["ActualPrice"])) / BaseUtil.VarToFloat(r["CRetailPrice"]) * 100).ToString("f2");
                            else
                                r["RetailPriceRate"] = 0;
                            r["TaxRate"] = det.TaxRate;
                            r["InTaxRate"] = det.TaxRate;
                            r["ValidityDate"] = DBNull.Value;
                            r["StockQty"] = itemProc.StockQty;
                            r["Memo"] = det.Memo;
                            r["ItemShelfId"] = itemProc.ItemShelfId;
                            r["UnitBarcodeFlag"] = det.UnitBarcodeFlag;
                            r["PromotionFlag"] = det.PromotionFlag;
                            r["SellWay"] = itemProc.SellWay;
                            r["PieceQty"] = 0;
                            r["IndustryAmt"] = 0;
                            r["TotalAmt"] = BaseUtil.VarToFloat(r["SubAmt"]) + BaseUtil.VarToFloat(r["IndustryAmt"]);
                            // SelectPOItem marks rows taken from a voucher; rows from the item
                            // lookups leave it empty.
                            r["SelectPOItem"] = true;
                            r["PurchasePrice"] = ItemPurchar;
                            r["ValuationFlag"] = itemProc.ValuationFlag;
                            // The item is loaded once more only for its storage code and
                            // RegisterNo.
                            Item loadedItem = EntityBiz<ItemBiz, Item>.Proxy.Load(itemProc.Id);
                            string Storage = "";
                            if (loadedItem.Storage == "0")
                            {
                                Storage = "常温";
                            }
                            else if (loadedItem.Storage == "1")
                            {
                                Storage = "冷藏";
                            }
                            else if (loadedItem.Storage == "2")
                            {
                                Storage = "冷冻";
                            }
                            r["StorageName"] = Storage;
                            r["RegisterNo"] = loadedItem.RegisterNo;
                            dt.Rows.Add(r);
                        }
                    }
                }
            }
            else
            {
                // Any voucher not starting with "PO" is loaded as a supplier delivery, whose lines
                // each name a warehouse.
                SupplierDelivery pz = EntityBiz<SupplierDeliveryBiz, SupplierDelivery>.Proxy.Load(VoucherId);
                foreach (SupplierDeliveryEntry det in pz.Details)
                {
                    //判断商品的供应商是否授权给收货员
                    //输入的BranchId是收货仓，判断订单调出的BranchId
                    if (EntityBiz<ItemBiz, Item>.Proxy.IsExistOperid(det.ItemId, Sess.User.ID) && det.BranchId == BranchId)
                    {
                        // A delivery line is used only when its item passes IsExistOperid for the
                        // user and its BranchId equals the note's warehouse. One delivery can
                        // therefore feed several warehouses, each taking only its own lines.
                        sb.Append(det.ItemId + ",");
                        voucherItemIds.Add(det.ItemId);
                        string itemKey = BaseUtil.VarToStr(det.ItemId).Trim() + "#" + BaseUtil.VarToStr(det.Barcode).Trim();

                        if (det.ActualQty - det.ReceivedQty > 0)
                        {
                            // The lookup uses the delivery line's own warehouse, which equals the
                            // note's warehouse at this point.
                            ItemProc itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc(
                                                "PI", Sess.User.ID, Sess.User.OperBranchId, det.BranchId, null, pz.SupplierId, null, itemKey,
                                                "1", 0, out msg);
                            if (!string.IsNullOrEmpty(msg) && msg != "")
                            {
                                lookupMessages.Append(msg);
                                continue;
                            }
                            itemPrice = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice(
                                pz.Type, det.Barcode, BranchId, pz.SupplierId, "");
                            DataRow r = dt.NewRow();
                            r["ItemId"] = det.ItemId;
                            r["Barcode"] = det.Barcode;
                            r["ItemName"] = det.ItemName;
                            r["ItemSubName"] = det.ItemSubName;
                            r["ItemClsName"] = det.ItemClsName;
                            r["ItemBrandName"] = itemProc.ItemBrandName;
                            r["UnitId"] = det.UnitId;
                            r["UnitName"] = det.UnitName;
                            r["ShelfLife"] = itemProc.ShelfLife;
                            r["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                            if (itemProc.BatchMGTFlag == "1")
                            {
                                r["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                                r["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(r["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                                r["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Create", "", "");
                            }
                            else
                            {
                                r["ProductionDate"] = System.DBNull.Value;
                                r["ValidDate"] = System.DBNull.Value;
                                r["BatchId"] = "";
                            }
                            r["Size"] = itemProc.Size;
                            r["UnitFactor"] = det.UnitFactor;
                            r["ActualQty"] = det.ActualQty - det.ReceivedQty;
                            r["TareQty"] = 0;
                            r["ReceiveQty"] = (det.ActualQty - det.ReceivedQty) / det.UnitFactor;
                            r["OriginalPrice"] = det.ActualPrice;
                            double ItemPurchar = EntityBiz<ItemBiz, Item>.Proxy.GetItemPurchar(det.ItemId, det.Barcode);
                            if (PurchaseReceivingNote_FromVoucherSheet_Value == "1")
                            {
                                r["ActualPrice"] = det.ActualPrice;
                            }
                            else
                            {
                                r["ActualPrice"] = itemProc.PurchasePrice;
                            }

                            r["LastPurchasePrice"] = (det.UnitBarcodeFlag == "1" && itemPrice != null) ? itemPrice.LastPurchasePrice : itemProc.LastPurchasePrice;
                            r["HidActualPrice"] = r["ActualPrice"];
                            // The same SubAmt rule as for purchase orders applies. The delivery's
                            // SubAmt is used when nothing has been received; otherwise the
                            // remainder is priced at the voucher price.
                            r["SubAmt"] = itemPrice == null
                                ? (det.ReceivedQty > 0 ? (BaseUtil.VarToFloat(r["ActualQty"]) * det.ActualPrice) : det.SubAmt)
                                : (det.ReceivedQty > 0 ? (BaseUtil.VarToFloat(r["ReceiveQty"]) * det.ActualPrice) : det.SubAmt);
                            r["CRetailPrice"] = itemPrice == null
                                ? (itemProc.RetailPrice)
                                : BaseUtil.VarToFloat(itemPrice.RetailPrice);
                            r["CRetailSubAmt"] = itemPrice == null
                                ? BaseUtil.VarToFloat(BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["UnitFactor"])
                                    * BaseUtil.VarToFloat(r["CRetailPrice"]))
                                : BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["CRetailPrice"]);
                            r["UnTaxActualPrice"] = BaseUtil.VarToFloat(r["ActualPrice"]) / (1 + det.TaxRate);
                            r["UnTaxAmt"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(r["SubAmt"]) / (1 + det.TaxRate));
                            r["RetailUnTaxAmt"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(r["CRetailSubAmt"]) / (1 + det.TaxRate));
                            if (itemProc.RetailPrice > 0 && !BaseUtil.Dequal(BaseUtil.VarToFloat(r["ActualPrice"]), 0, 4))
                                r["RetailPriceRate"] = ((BaseUtil.VarToFloat(r["CRetailPrice"]) - BaseUtil.VarToFloat(r["ActualPrice"])) / BaseUtil.VarToFloat(r["CRetailPrice"]) * 100).ToString("f2");
                            else
                                r["RetailPriceRate"] = 0;
                            r["TaxRate"] = det.TaxRate;
                            r["InTaxRate"] = det.TaxRate;
                            r["ValidityDate"] = DBNull.Value;
                            r["StockQty"] = itemProc.StockQty;
                            r["Memo"] = det.Memo;
                            r["ItemShelfId"] = itemProc.ItemShelfId;
                            r["UnitBarcodeFlag"] = det.UnitBarcodeFlag;
                            r["SellWay"] = itemProc.SellWay;
                            r["PieceQty"] = 0;
                            r["IndustryAmt"] = 0;
                            r["TotalAmt"] = BaseUtil.VarToFloat(r["SubAmt"]) + BaseUtil.VarToFloat(r["IndustryAmt"]);
                            r["SelectPOItem"] = true;
                            r["ItemDiscount"] = BaseUtil.Dequal(BaseUtil.VarToFloat(det.ActualPrice), 0, 4) ? 0 : 1;
                            r["PurchasePrice"] = ItemPurchar;
                            r["ValuationFlag"] = itemProc.ValuationFlag;
                            Item loadedItem = EntityBiz<ItemBiz, Item>.Proxy.Load(itemProc.Id);
                            string Storage = "";
                            if (loadedItem.Storage == "0")
                            {
                                Storage = "常温";
                            }
                            else if (loadedItem.Storage == "1")
                            {
                                Storage = "冷藏";
                            }
                            else if (loadedItem.Storage == "2")
                            {
                                Storage = "冷冻";
                            }
                            r["StorageName"] = Storage;
                            r["RegisterNo"] = loadedItem.RegisterNo;
                            dt.Rows.Add(r);
                        }
                    }
                }
                // If no line passed the user and warehouse checks, the header fields taken from
                // the voucher are cleared and the operator is reset to the session user. dt is
                // left empty. The "PO" branch has no such step.
                if (sb.Length == 0)
                {
                    re.Msg = "您选择的收货仓不在直配订单中。";
                    entity.VoucherId = string.Empty;
                    entity.SupplierId = string.Empty;
                    entity.SupplierName = string.Empty;
                    entity.BranchId = string.Empty;
                    entity.BranchName = string.Empty;
                    entity.Memo = string.Empty;
                    entity.SalesMan = string.Empty;
                    entity.SalesManName = string.Empty;
                    entity.OperId = Sess.User.ID;
                    entity.OperName = Sess.User.Name;
                    return;
                }
            }
        }
        private string GetPrepaidAmt(string supplierId)
        {
            // The prepaid amount is returned as text: "0.00" unless the first row's PrePaidAmt is
            // positive, in which case that value is returned. Callers convert it back with
            // VarToFloat, so a zero or negative balance reads as 0.
            string PrepaidAmt = "0.00";
            DataTable supplierPrePaid = EntityBiz<SupSheetStatusBiz, SupSheetStatus>.Proxy.GetSupplierPrePaidAmt(supplierId);
            if (supplierPrePaid != null && supplierPrePaid.Rows.Count > 0)
            {
                if (BaseUtil.VarToFloat(supplierPrePaid.Rows[0]["PrePaidAmt"]) > 0)
                {
                    PrepaidAmt = BaseUtil.VarToStr(supplierPrePaid.Rows[0]["PrePaidAmt"]);
                }
            }
            return PrepaidAmt;
        }

        #endregion

        #region 供应商带入
        /// <summary>
        /// 供应商查询下一个
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public dynamic SupplierNext(dynamic obj)
        {

            // An empty supplierId returns Status 0 with only obj. Otherwise the full supplier and
            // its prepaid amount are returned with Status 1.
            string SupId = obj.supplierId;
            if (string.IsNullOrEmpty(SupId))
            {
                return new
                {
                    obj = new ObjResult { Status = 0, Msg = "没有供应商数据" }
                };
            }
            Supplier supplier = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(SupId);
            BaseUtil.EncodeKey(supplier.SalesMan, supplier.SalesManName);
            double prepaidAmt = BaseUtil.VarToFloat(GetPrepaidAmt(supplier.Id));
            return new
            {
                sup = supplier,
                prepaidAmt = prepaidAmt,
                obj = new ObjResult { Status = 1, Msg = "" }
            };
        }
        #endregion

        #region 称重带入
        [HttpPost]
        public dynamic AddItemInfo(ReceivingNote entity)
        {
            // TextItemNo holds a scanned weight code. An empty code returns the bare ObjResult
            // with Status 0, not the { obj } wrapper the other exits use.
            string itemNo = entity.TextItemNo;//隐藏域的值
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(itemNo))
            {
                return re;
            }
            string msg = string.Empty;
            DataTable dt = GetTable();

            string supplierId = entity.SupplierId;//供应商ID
            string branchId = entity.BranchId;//收货仓ID

            // CommonUtil.GetItemInfo splits the code into entries that include ItemBarcode and
            // ItemWeight. An empty barcode part rejects the code as badly formatted and clears the
            // input.
            Dictionary<string, string> mapValue = CommonUtil.GetItemInfo(itemNo);
            if (string.IsNullOrEmpty(mapValue["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;

                String error = string.Format("[{0}]重量码格式不正确，请重新输入。", itemNo);
                re.Msg = error;
                return new
                {
                    obj = re
                };
            }
            // An item found by that barcode whose ValuationFlag is "0" is refused with a message
            // asking for a fresh item.
            Item item = EntityBiz<ItemBiz, Item>.Proxy.LoadByBarcode(mapValue["ItemBarcode"].Trim());
            if (item != null)
            {
                if (item.ValuationFlag == "0")
                {
                    re.Msg = "请录入生鲜商品。";
                    return new
                    {
                        obj = re
                    };
                }
            }
            string Params = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams ep = new EntityParams();
            // The item search asks for up to 50 rows by barcode, restricted to the supplier only
            // when Purchase_Manage_ItemSup is "1". No rows gives the not-found message and clears
            // the input.
            ep.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 50 };
            ep.SqlFilter = Params;
            SelectItemParams param = StrUtil.DecodeParams(ep.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "PI";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value == "1")
            {
                param.SupplierId = supplierId;
            }
            param.BranchId = branchId;
            param.Barcode = mapValue["ItemBarcode"];
            DataTable sourceTable = EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(ep.PagerInfo, param);
            if (sourceTable == null || sourceTable.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                String error = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", itemNo);
                re.Msg = error;
                return new
                {
                    obj = re
                };
            }
            string id = "";
            // With several matches, the first row whose Barcode equals the trimmed barcode
            // supplies the id; if none does, id stays empty. A single match is used directly.
            if (sourceTable.Rows.Count > 1)
            {
                DataRow[] dr = sourceTable.Select(string.Format(" Barcode = '{0}' ", param.Barcode.Trim()));
                if (dr != null && dr.Length > 0)
                {
                    id = dr[0]["Id"].ToString().Trim();
                }
            }
            else
            {
                id = sourceTable.Rows[0]["Id"].ToString().Trim();
            }
            // The chosen id is resolved again by ItemByProc with mode "0". A non-empty msg is
            // reported as an unknown item and clears the input.
            ItemProc itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc(
                                                "PI", Sess.User.ID, Sess.User.OperBranchId, branchId, null, supplierId, null, id,
                                                "0", 0, out msg);
            if (!string.IsNullOrEmpty(msg) && msg.Length > 0)
            {
                entity.TextItemNo = string.Empty;
                String error = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", itemNo);
                re.Msg = error;
                return new
                {
                    obj = re
                };
            }

            DataRow r = dt.NewRow();
            r["ItemId"] = itemProc.Id;
            r["Barcode"] = itemProc.Barcode;
            r["ItemName"] = itemProc.Name;
            r["ItemSubName"] = itemProc.SubName;
            r["UnitId"] = itemProc.UnitId;
            r["ItemClsName"] = itemProc.ItemClsName;
            r["ItemBrandName"] = itemProc.ItemBrandName;
            r["Size"] = itemProc.Size;
            r["ShelfLife"] = itemProc.ShelfLife;
            r["BatchMGTFlag"] = itemProc.BatchMGTFlag;
            if (itemProc.BatchMGTFlag == "1")
            {
                r["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                r["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(r["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                r["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Create", "", "");
            }
            else
            {
                r["ProductionDate"] = System.DBNull.Value;
                r["ValidDate"] = System.DBNull.Value;
                r["BatchId"] = "";
            }
            r["UnitName"] = itemProc.UnitName;
            r["ValuationFlag"] = item.ValuationFlag;//"计价方式：0金额1重量2数量"
            // ReceiveQty depends on ValuationFlag. "1" takes the weight from the code. "2" takes
            // it only when Fresh_QuantityAccurate_Flag is "1" and otherwise counts 1. Every other
            // flag counts 1.
            if (item.ValuationFlag == "1")
            {
                r["ReceiveQty"] = BaseUtil.VarToFloat(mapValue["ItemWeight"]);
            }
            else if (item.ValuationFlag == "2")
            {
                String QuantityAccurateFlag = "0";
                SysSetting sys = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (sys != null && !string.IsNullOrEmpty(sys.Value))
                {
                    QuantityAccurateFlag = sys.Value.Trim();
                }
                if (QuantityAccurateFlag == "1")
                {
                    r["ReceiveQty"] = BaseUtil.VarToFloat(mapValue["ItemWeight"]);
                }
                else
                {
                    r["ReceiveQty"] = 1;
                }
            }
            else
            {
                r["ReceiveQty"] = 1;
            }
            // Quantity and amounts start at zero and are filled only for a positive ReceiveQty. A
            // weight of 1.25 at UnitFactor 1 and price 16 gives ActualQty 1.25 and SubAmt "20.00".
            // UnTaxAmt stays 0 on this path.
            r["ActualQty"] = 0;
            r["UnitFactor"] = itemProc.UnitFactor;
            r["ActualPrice"] = itemProc.PurchasePrice;
            r["CRetailPrice"] = itemProc.RetailPrice;
            r["OriginalPrice"] = itemProc.PurchasePrice;
            r["LastPurchasePrice"] = itemProc.LastPurchasePrice;
            r["ValidityDate"] = DBNull.Value;
            r["SubAmt"] = 0;
            r["TaxRate"] = itemProc.PurchaseTaxRate;
            r["InTaxRate"] = itemProc.PurchaseTaxRate;
            r["UnTaxAmt"] = 0;
            r["ItemDiscount"] = BaseUtil.Dequal(BaseUtil.VarToFloat(itemProc.PurchasePrice), 0, 4) ? 0 : 1;
            r["CRetailSubAmt"] = BaseUtil.VarToFloat(r["ActualQty"]) * BaseUtil.VarToFloat(r["CRetailPrice"]);
            r["Memo"] = itemProc.Memo;
            if (BaseUtil.VarToFloat(r["ReceiveQty"]) > 0)
            {
                r["ActualQty"] = (BaseUtil.VarToFloat(r["ReceiveQty"]) * BaseUtil.VarToFloat(r["UnitFactor"])).ToString();
                r["SubAmt"] = (BaseUtil.VarToFloat(r["ActualQty"]) * BaseUtil.VarToFloat(r["ActualPrice"])).ToString("f2");
                r["CRetailSubAmt"] = (BaseUtil.VarToFloat(r["ActualQty"]) * BaseUtil.VarToFloat(r["CRetailPrice"])).ToString("f2");
            }
            r["PieceQty"] = 0;
            r["IndustryAmt"] = 0;
            string Storage = "";
            if (item.Storage == "0")
            {
                Storage = "常温";
            }
            else if (item.Storage == "1")
            {
                Storage = "冷藏";
            }
            else if (item.Storage == "2")
            {
                Storage = "冷冻";
            }
            r["StorageName"] = Storage;
            r["RegisterNo"] = item.RegisterNo;
            // Here the merge setting counts as on unless it is "0". When it is on, a row already
            // in dt with the same ItemId and ActualPrice absorbs the new quantities and amounts
            // instead of a second row being added.
            bool addRowMergeFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", Sess.User.OrganNo).Value != "0";
            if (addRowMergeFlag == false)
            {
                dt.Rows.Add(r);
            }
            else
            {
                DataRow[] DrTemp = dt.Select(string.Format(" ItemId = '{0}' and ActualPrice = {1} ", BaseUtil.VarToStr(r["ItemId"]), BaseUtil.VarToFloat(r["ActualPrice"])));
                if (DrTemp == null || DrTemp.Count() <= 0)
                {
                    dt.Rows.Add(r);
                }
                else
                {
                    DataRow ItemButch = DrTemp[0];
                    ItemButch["ReceiveQty"] = BaseUtil.VarToFloat(ItemButch["ReceiveQty"]) + BaseUtil.VarToFloat(r["ReceiveQty"]);
                    ItemButch["ActualQty"] = BaseUtil.VarToFloat(ItemButch["ActualQty"]) + BaseUtil.VarToFloat(r["ActualQty"]);
                    ItemButch["SubAmt"] = BaseUtil.VarToFloat(ItemButch["SubAmt"]) + BaseUtil.VarToFloat(r["SubAmt"]);
                    ItemButch["CRetailSubAmt"] = BaseUtil.VarToFloat(ItemButch["CRetailSubAmt"]) + BaseUtil.VarToFloat(r["CRetailSubAmt"]);
                }
            }
            // The scan field is cleared so the page is ready for the next code.
            entity.TextItemNo = string.Empty;
            re.Status = 1;
            return new
            {
                obj = re,
                entity = entity,
                dt = dt
            };
        }
        #endregion

        /// <summary>
        /// 红冲单据
        /// </summary>
        protected override ObjResult OnReverse(string id)
        {
            // Status stays 0 for each refusal below, which returns at once with a message. It is
            // set to 1 at the end, both after a reversal and when the note was already reversed.
            ObjResult re = new ObjResult();
            ReceivingNote old = EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.Load(id);
            // RedState "1" stops the reversal. CopyEntity gives the reversing note RedState "2".
            if (old.RedState != "1")
            {
                // A note is refused if its reconciliation flag is not "0" or its pay status name
                // is not "未结算". It is also refused if IsQuoted returns any row, whose Caption
                // gives the reason, or if its supplier's SellWay is "C" and settlements exist.
                if (old.ReconciliationFlag != "0")
                {
                    re.Msg = "该单据" + old.ReconciliationFlagName + ",不能红冲。";
                    return re;
                }
                if (old.PayStatusName != "未结算")
                {
                    re.Msg = "该单据已被结算,不能红冲。";
                    return re;
                }
                DataTable tb = EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.IsQuoted(old.Id);
                if (tb.Rows.Count > 0)
                {
                    re.Msg = tb.Rows[0]["Caption"].ToString() + "，不能红冲。";
                    return re;
                }
                string supplierId = old.SupplierId;
                if (EntityBiz<SupplierBiz, Supplier>.Proxy.Load(supplierId).SellWay == "C" && EntityBiz<SupSheetStatusBiz, SupSheetStatus>.Proxy.IsExistsSettled(id))
                {
                    re.Msg = "入库单已经存在结算业务，不能红冲，请重新选择!";
                    return re;
                }
                string _BranchId = old.BranchId;
                // Stock is checked once per distinct item that has StockFlag set. When
                // GetStockNegative returns "2" for the item's class and warehouse, all lines of
                // the note, not only this item's, are encoded as an IList of ItemId and ActualQty.
                // That list goes to GetNoStockFlag, and a true result refuses the reversal with
                // its message.
                foreach (var rr in old.Details.ToLookup(r => r.ItemId))
                {
                    Item _item = EntityBiz<ItemBiz, Item>.Proxy.Load(rr.Key);
                    //校验库存管理的库存量
                    if (_item.StockFlag)
                    {
                        string stockNegative = DataBiz<MiscBiz>.Proxy.GetStockNegative(_item.ItemClsId, _BranchId, "");
                        if (stockNegative == "2")
                        {
                            List<ItemIdAndQty> itemIdAndQty = new List<ItemIdAndQty>();
                            foreach (ReceivingNoteEntry detail in old.Details)
                            {
                                ItemIdAndQty itemQty = new ItemIdAndQty();
                                itemQty.ItemId = detail.ItemId;
                                itemQty.ActualQty = detail.ActualQty;
                                itemIdAndQty.Add(itemQty);
                            }
                            string encodedQtys = StrUtil.EncodeParamsAddRoot(itemIdAndQty, "IList");
                            int noStockFlag = 0;
                            string Msg = "";
                            if (DataBiz<MiscBiz>.Proxy.GetNoStockFlag(_BranchId, _item.Id, encodedQtys, ref noStockFlag, ref Msg))
                            {
                                re.Msg = Msg;
                                return re;
                            }
                        }
                    }
                }
                // Every batch-managed line needs a BatchId. A line with a positive quantity and a
                // batch other than "自动分配" must pass CheckBatchStock; a true result there means the
                // batch stock is too low to take back.
                foreach (ReceivingNoteEntry entry in old.Details)
                {
                    if (entry.BatchMGTFlag == "1")
                    {
                        if (string.IsNullOrEmpty(entry.BatchId))
                        {
                            re.Msg = string.Format("商品[{0}]{1}批次不能为空。", entry.ItemId, entry.ItemName);
                            return re;
                        }
                        if (entry.ActualQty > 0 && entry.BatchId != "自动分配")
                        {
                            if (EntityBiz<BatchStocktakingBiz, BatchStocktaking>.Proxy.CheckBatchStock(entry.BatchId, old.BranchId, entry.ItemId, entry.ActualQty))
                            {
                                re.Msg = "商品[" + entry.ItemId + "]" + entry.ItemName + "，此批次" + entry.BatchId + "商品库存量不足，不能红冲。";
                                return re;
                            }
                        }
                    }
                }
                // Only after all checks does CopyEntity build the negated note. Approve receives
                // it together with the original, and the message quotes the new note's id.
                ReceivingNote newEntity = CopyEntity(old, true);
                EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.Approve(id, Sess.User.ID, newEntity, old);
                re.Msg = "红冲成功,产生红冲单据[" + newEntity.Id + "]";
            }
            else
            {
                re.Msg = "该单已被红冲,不能多次红冲！";
            }
            re.Status = 1;
            return re;
        }

        /// <summary>
        /// 验证门店流水是否可以冲负库存
        /// </summary>
        protected override bool CheckBatchStockFlow(string sheetId)
        {
            // This controller always answers false for the store-flow check.
            return false;
        }

        /// <summary>
        /// 复制出一个红冲单据
        /// 供应商的信息带出来，红冲单据明细：ItemId、UnitId、UnitFactor等取原单单据
        /// </summary>
        /// <param name="old">单据的旧实体</param>
        /// <param name="isRedFlag">是否红冲单</param>
        /// <returns></returns>
        private ReceivingNote CopyEntity(ReceivingNote old, bool isRedFlag)
        {
            // isLastRedFlag matters only for a non-reversal copy: a source that is itself a
            // reversal (RedState "2") then gets an empty memo.
            bool isLastRedFlag = old.RedState == "2";//是否进行了红冲的过程
            // The new id comes from the operator's OrganNo, while a normal save numbers by the
            // note's BranchId. Quantities, amounts, TaxAmt and piece quantities are negated when
            // isRedFlag is set; prices and tax rates are not. A line of 24 units at 1.50 with SubAmt
            // 36 becomes -24 units at 1.50 with SubAmt -36. RedState "2" and RedSheetId mark the
            // reversal and link it to the original.
            ReceivingNote newEntity = new ReceivingNote()
            {
                Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PI", Sess.User.OrganNo),
                Type = old.Type,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                SupplierId = old.SupplierId,
                Amount = isRedFlag ? -old.Amount : old.Amount,
                IndustryAmt = isRedFlag ? -old.IndustryAmt : old.IndustryAmt,
                SumReceiveQty = isRedFlag ? -old.SumReceiveQty : old.SumReceiveQty,
                SaleWay = old.SaleWay,
                TaxAmt = isRedFlag ? -old.TaxAmt : old.TaxAmt,
                PayDate = old.PayDate,
                SalesMan = old.SalesMan,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                ReconciliationFlag = "0",
                Memo = isRedFlag ? "红冲单" : (isLastRedFlag ? "" : old.Memo),
                PrintCount = 0,
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
            };
            // A reversal keeps the original PrepaidAmt; any other copy looks up the supplier's
            // current prepaid amount.
            newEntity.PrepaidAmt = isRedFlag ? old.PrepaidAmt : BaseUtil.VarToFloat(GetPrepaidAmt(newEntity.SupplierId));
            foreach (ReceivingNoteEntry olderDtl in old.Details)
            {
                // Each line's LastPurchasePrice is re-read for its item, barcode and the original
                // warehouse instead of being copied. The line keeps its Sequence and points to the
                // new note through SheetId.
                double lastPurchasePrice = EntityBiz<ItemBiz, Item>.Proxy.GetLastPurcharPrice(
                 BaseUtil.VarToStr(olderDtl.ItemId), BaseUtil.VarToStr(olderDtl.Barcode), old.BranchId);
                ReceivingNoteEntry newEntity_Dtl = new ReceivingNoteEntry()
                {
                    SheetId = newEntity.Id,
                    Sequence = olderDtl.Sequence,
                    ItemId = olderDtl.ItemId,
                    UnitId = olderDtl.UnitId,
                    UnitFactor = olderDtl.UnitFactor,
                    ReceiveQty = isRedFlag ? -olderDtl.ReceiveQty : olderDtl.ReceiveQty,
                    ActualQty = isRedFlag ? -olderDtl.ActualQty : olderDtl.ActualQty,
                    OriginalPrice = olderDtl.OriginalPrice,
                    ActualPrice = olderDtl.ActualPrice,
                    SubAmt = isRedFlag ? -olderDtl.SubAmt : olderDtl.SubAmt,
                    TaxRate = olderDtl.TaxRate,
                    InTaxRate = olderDtl.InTaxRate,
                    ValidityDate = olderDtl.ValidityDate,
                    Memo = olderDtl.Memo,
                    ProductionDate = olderDtl.ProductionDate,
                    ValidDate = olderDtl.ValidDate,
                    CRetailSubAmt = isRedFlag ? -olderDtl.CRetailSubAmt : olderDtl.CRetailSubAmt,
                    HidActualPrice = olderDtl.HidActualPrice,
                    ItemShelfId = olderDtl.ItemShelfId,
                    Barcode = olderDtl.Barcode,
                    DefaultRetailPriceRate = olderDtl.DefaultRetailPriceRate,
                    BatchId = olderDtl.BatchId,
                    PieceQty = isRedFlag ? -olderDtl.PieceQty : olderDtl.PieceQty,
                    PiecePrice = olderDtl.PiecePrice,
                    LastPurchasePrice = lastPurchasePrice,
                    IndustryAmt = isRedFlag ? -olderDtl.IndustryAmt : olderDtl.IndustryAmt,
                    PromotionFlag = olderDtl.PromotionFlag,
                    NewRetailPrice = olderDtl.NewRetailPrice,
                };
                newEntity.Details.Add(newEntity_Dtl);
            }
            return newEntity;
        }

        [HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string SupplierId, string ItemId, string UnitId)
        {
            // Operator and operating branch come from the session, and the distribute parameters
            // are passed as empty strings. The query values go to ItemBiz.SelectItemUnit
            // unchanged.
            string OperId = Sess.User.ID;
            string OperBranchId = Sess.User.OperBranchId;
            string sheetType = SheetType;
            String branchId = BranchId;
            String distributeBranchId = "";
            String distributeProjectId = "";
            String distributeSupplierId = "";
            string itemId = ItemId;
            string unitId = UnitId;
            return EntityBiz<ItemBiz, PelmeRa.Model.Item>.Proxy.SelectItemUnit(OperId, OperBranchId, sheetType, branchId, distributeBranchId, distributeProjectId, distributeSupplierId, itemId, unitId);
        }
    }
}
