/*
 * Answers the reporting framework's questions about the signed-in user by reading the session
 * user, Sess.User, and a few business proxies. Most getters return one session field unchanged.
 * GetUserNewQueryGrant and GetSysSetting query the operator and settings proxies, and
 * GetUserNewQueryGrant stores what it loads back on the session user for later calls. Price hiding
 * has two parts: QueryPage_GetMappedPriceType maps a report column to a price type, while
 * GetPropVisible and GetUserPricePower turn a property name or a price type into a yes or no from
 * the user's hide flags. SetPickParam turns a dialog name into a picker name and its parameters,
 * and any case this class does not handle goes to SoftGlobalAdapter through a base call.
 */
using System;
using System.Web;
using ZalvoRa.Core;
using GalvaVio.Web;
using ElleRio;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model.SysManagement;
using BelneFen;
using PelmeRa.Web.Auth;
using PelmeRa.Model.Print;
using NPOI.HSSF.UserModel;

namespace PelmeRa.Web.Classes
{
    /// <summary>
    /// Reporting-framework adapter that answers every call from the current session user: identity,
    /// grants, settings, logging, column visibility and selection dialog parameters.
    /// </summary>
    public class PelmeRaGlobalNewAdapter : SoftGlobalAdapter
    {

        /// <summary>
        /// The class has no fields, so nothing is kept in the adapter itself. Each call reads the
        /// id from the session user as it is at that moment, so the answer always follows whoever
        /// is signed in for the current request.
        /// </summary>
        public override string GetUserID()
        {
            return Sess.User.ID;
        }


        /// <summary>
        /// Returns the display name stored on the session user. It is not looked up again, so a
        /// name changed in the operator record shows only after the session user is built again.
        /// </summary>
        public override string GetUserName()
        {
            return Sess.User.Name;
        }

        /// <summary>
        /// 修改权限后，在线用户需要重新登录
        /// </summary>
        /// <returns></returns>
        public override bool GetUserNewQueryGrant()
        {
            // RoleId is fetched from the operator record only while it is null. It is then kept on
            // the session user, and later calls in the same session reuse it.
            if (Sess.User.RoleId == null)
            {
                // This load runs whenever RoleId is null on entry, so it repeats on every call
                // until a non-null value has been stored. The loaded RoleId is converted to a
                // string before it is stored, so the admin test below is a plain string
                // comparison.
                Sess.User.RoleId = BaseUtil.VarToStr(EntityBiz<OperatorBiz, Operator>.Proxy.Load(Sess.User.ID).RoleId);
            }
            // The admin role is granted before the grant flag is read, so admins never trigger
            // that lookup.
            if (Sess.User.RoleId == "admin")
            {
                // Returning here leaves NewQueryGrant unread and unchanged on the session, so for
                // an admin it may never be loaded at all.
                return true;
            }
            // The grant is fetched again whenever the cached value reads as empty. A user with no
            // stored grant therefore causes a lookup on every call.
            if (BaseUtil.VarToStr(Sess.User.NewQueryGrant) == "")
            {
                // The fetched grant is written back to the session user. Once a non-empty value
                // such as "1" is stored, later calls in this session reuse it and do not see a
                // grant changed in the database afterwards.
                Sess.User.NewQueryGrant = EntityBiz<OperatorBiz, Operator>.Proxy.GetUserNewQueryGrant(Sess.User.ID);
            }
            // Only the exact value "1" grants access. Anything else denies it, including an empty
            // lookup result.
            if (Sess.User.NewQueryGrant != "1")
            {
                // For example, a stored "0" returns false here, and so does "true" or " 1",
                // because only the exact text "1" passes this test.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the branch the operator belongs to, read straight from the session user.
        /// SetPickParam passes this same value as BranchId to the salesman picker.
        /// </summary>
        public override string GetUserBranchId()
        {
            return Sess.User.OperBranchId;
        }

        /// <summary>
        /// The flag is passed on as the raw string stored on the session user. This adapter gives
        /// it no meaning of its own and never converts or checks it.
        /// </summary>
        public override string GetUserSuperGrantFlag()
        {
            return Sess.User.SuperGrantFlag;
        }

        /// <summary>
        /// Settings are looked up by the signed-in user's organization, so the same name can give
        /// different values in different organizations. The method returns null when no setting
        /// exists, and callers can tell that apart from a stored empty value.
        /// </summary>
        public override string GetSysSetting(string settingName)
        {
            // The setting name and the user's OrganNo together form the lookup key. The name is
            // passed exactly as given, with no trimming or case change here, so the caller must
            // use the stored spelling.
            SysSetting sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey(settingName, Sess.User.OrganNo);
            if (sysSetting != null)
            {
                // The stored Value is returned as it is, so a found setting may still give an
                // empty string, unlike the null returned below.
                return sysSetting.Value;
            }
            return null;
        }


        /// <summary>
        /// ExecLog and Log both hand the caption and the description unchanged to Share. How and
        /// where each kind of entry is stored is decided there; the two stay separate calls because
        /// Share has one method for each.
        /// </summary>
        public override void ExecLog(string cap, string desc)
        {
            Share.ExecLog(cap, desc);
        }

        public override void Log(string cap, string desc)
        {
            Share.Log(cap, desc);
        }


        /// <summary>
        /// The filter text is built by the session user's own UserFilter method on each call. This
        /// adapter neither caches nor alters it before the framework uses it.
        /// </summary>
        public override string GetUserFilter()
        {
            return Sess.User.UserFilter();
        }

        /// <summary>
        /// The dictionary proxy comes back typed as object, so a caller must cast it back to the
        /// proxy's own type before it can use any of its members.
        /// </summary>
        public override object GetDictBiz()
        {
            return DataBiz<DictBiz>.Proxy;
        }

        /// <summary>
        /// The registry result is used without a null check, so the name passed in must be one that
        /// LanteTec's entity registry already knows.
        /// </summary>
        public override Type GetEntityType(string entityType)
        {
            return LanteTec.Model.EntityGlobal.Instance.FindEntityInfo(entityType).EntityType;
        }

        /// <summary>
        /// Decides whether a property column is shown to the session user; true means visible.
        /// Names are compared exactly. Any name not listed here is visible, so a new cost column
        /// stays visible until it is added to one of these checks.
        /// </summary>
        public override bool GetPropVisible(string propName, ActualPriceMappedPriceType actualPriceType)
        {
            // These cost figures all follow HideCostPriceFlag, whatever report they appear in.
            // ActualPrice and SubAmt below work differently.
            if (propName == "OrginalPrice") return !Sess.User.HideCostPriceFlag;
            // CostPrice, StockAmt and CostAmt are separate checks with the same result. Each hides
            // its column only when HideCostPriceFlag is true, whatever actualPriceType the caller
            // passes.
            if (propName == "CostPrice") return !Sess.User.HideCostPriceFlag;
            if (propName == "StockAmt") return !Sess.User.HideCostPriceFlag;
            if (propName == "CostAmt") return !Sess.User.HideCostPriceFlag;
            // Balance, adjustment, POS, sale return, wholesale, sales cost, transfer-out and
            // untaxed cost figures are grouped in one test. A name added to this list is hidden by
            // HideCostPriceFlag like the rest.
            if (propName == "BalanceAmt"
                || propName == "CostAdjustAmt"
                || propName == "POSCost"
                || propName == "SaleReturnCost"
                || propName == "WholesaleCost"
                || propName == "BalancePrice"
                || propName == "SalesCostAmt"
                || propName == "TransferOutCost"
                || propName == "UnTaxCostAmt") return !Sess.User.HideCostPriceFlag;
            // The four purchase price names are also governed by HideCostPriceFlag, not by
            // HideActualPriceFlag, even though a mapped ActualPrice of type 进价 uses the second
            // flag.
            if (propName == "PurchasePrice") return !Sess.User.HideCostPriceFlag;
            if (propName == "PurchasePrice2") return !Sess.User.HideCostPriceFlag;
            if (propName == "OldPurchasePrice") return !Sess.User.HideCostPriceFlag;
            if (propName == "NewPurchasePrice") return !Sess.User.HideCostPriceFlag;
            // ActualPrice and SubAmt have no fixed meaning. Their visibility follows the price
            // type the column was mapped to. 进价 uses HideActualPriceFlag rather than the cost
            // flag.
            if (propName == "ActualPrice" || propName == "SubAmt")
            {
                // For example, an ActualPrice column mapped to 零售价 returns the negation of
                // HideSalesPriceFlag, so a user with that flag set to true gets false and the
                // column is hidden.
                switch (actualPriceType)
                {
                    case ActualPriceMappedPriceType.进价:
                        // This is the only place in this class that reads HideActualPriceFlag.
                        return !Sess.User.HideActualPriceFlag;
                    case ActualPriceMappedPriceType.成本价:
                        return !Sess.User.HideCostPriceFlag;
                    case ActualPriceMappedPriceType.零售价:
                        return !Sess.User.HideSalesPriceFlag;
                    case ActualPriceMappedPriceType.配送价:
                        return !Sess.User.HideDeliveryPriceFlag;
                    // Any other type, including 供应商, leaves these two columns visible. Neither
                    // name matches the checks below, so the method ends by returning true.
                    default:
                        break;
                }
            }
            // SalesPrice and DeliveryPrice are tested only after the ActualPrice block and do not
            // depend on actualPriceType, so the same flag governs them in every report.
            if (propName == "SalesPrice") return !Sess.User.HideSalesPriceFlag;
            if (propName == "DeliveryPrice") return !Sess.User.HideDeliveryPriceFlag;
            return true;
        }

        public override string GetUserProperty()
        {
            // The same Property value is compared with "8" and "6" inside several stock report
            // cases of QueryPage_GetMappedPriceType.
            return Sess.User.Property;
        }

        /// <summary>
        /// funcid is not consulted. Every call gets a new PowerItem with its default values.
        /// </summary>
        public override GalvaVio.Web.PowerItem GetUserPower(string funcid)
        {
            // The PowerItem is built fresh on each call and is not cached, so changes a caller
            // makes to it never reach a later call.
            return new GalvaVio.Web.PowerItem();
        }

        /// <summary>
        /// Maps a report column to the price type that controls its visibility. Checks run in a
        /// fixed order and the first hit wins: header text, then column names common to all
        /// reports, then the "Ct_Query_" rule, then the per-report table, then the base adapter.
        /// Because the header check comes first, a column whose header contains "成本" maps to 成本价
        /// even when its name would map elsewhere. For example, a SalesPrice column headed "销售成本"
        /// becomes 成本价, not 零售价. All three arguments are dereferenced directly, so none may be
        /// null.
        /// </summary>
        public override ActualPriceMappedPriceType QueryPage_GetMappedPriceType(string sysReportId, string columnName, string columnHeader)
        {

            #region 根据显示列里的成本
            // This is substring matching, so any header that contains one of these words counts.
            // For example, "毛利率" and "库存金额(含税)" both map to 成本价.
            if (columnHeader.IndexOf("成本") >= 0 || columnHeader.IndexOf("毛利") >= 0 || columnHeader.IndexOf("进价") >= 0 || columnHeader.IndexOf("进货价") >= 0 || columnHeader.IndexOf("合计(库存金额+行费)") >= 0 || columnHeader.IndexOf("库存金额") >= 0)
            {
                // Returning here skips every name rule below, including the 供应商 ones. For example,
                // a SupplierName column whose header contains "进价" maps to 成本价, not 供应商.
                return ActualPriceMappedPriceType.成本价;
            }
            #endregion

            #region 列名
            // These name rules apply to every report. For the same column name they win over the
            // per-report cases further down.
            if (StrUtil.In(columnName, new string[] { "SalesPrice" }))
            {
                // StrUtil.In is used with a one-element array as an exact-name test. SalesPrice
                // maps to 零售价 here before any report-specific case is looked at.
                return ActualPriceMappedPriceType.零售价;
            }
            // Profit and ProfitRate count as cost figures in every report, because profit is sales
            // minus cost and would let a user work the cost out.
            if (StrUtil.In(columnName, new string[] { "CostPrice", "StockAmt", "CostAmt", "Profit", "ProfitRate" }))
            {
                return ActualPriceMappedPriceType.成本价;
            }
            if (StrUtil.In(columnName, new string[] { "DeliveryPrice" }))
            {
                // DeliveryPrice and ItemDeliveryPrice both map to 配送价 for every report, so no
                // per-report case needs to list them.
                return ActualPriceMappedPriceType.配送价;
            }
            if (StrUtil.In(columnName, new string[] { "ItemDeliveryPrice" }))
            {
                return ActualPriceMappedPriceType.配送价;
            }
            if (StrUtil.In(columnName, new string[] { "ItemSalesPrice" }))
            {
                return ActualPriceMappedPriceType.零售价;
            }
            // The Item prefixed names follow the same split as the plain names: item purchase
            // price gives 成本价, item sales price gives 零售价 and item delivery price gives 配送价.
            if (StrUtil.In(columnName, new string[] { "ItemPurchasePrice" }))
            {
                return ActualPriceMappedPriceType.成本价;
            }
            // SupplierId and supplierId are listed as two separate names. Together with
            // SupplierName and MasterSupplierName they map to 供应商 in every report.
            if (StrUtil.In(columnName, new string[] { "SupplierId" }))
            {
                return ActualPriceMappedPriceType.供应商;
            }
            if (StrUtil.In(columnName, new string[] { "SupplierName" }))
            {
                return ActualPriceMappedPriceType.供应商;
            }
            if (StrUtil.In(columnName, new string[] { "supplierId" }))
            {
                return ActualPriceMappedPriceType.供应商;
            }
            if (StrUtil.In(columnName, new string[] { "MasterSupplierName" }))
            {
                return ActualPriceMappedPriceType.供应商;
            }
            #endregion
            #region 组合键
            // This is Contains, not a prefix test, so the report id only has to include
            // "Ct_Query_" somewhere. The column test is also a substring test and is tried in this
            // order. So "NewPurchasePrice" gives 成本价, "OldSalesPrice" gives 零售价, and
            // "ItemDeliveryPrice" was already settled above. A column that matches none of the
            // three falls through to the switch and then to the base adapter.
            if (sysReportId.Contains("Ct_Query_"))
            {
                if (columnName.Contains("PurchasePrice"))
                {
                    return ActualPriceMappedPriceType.成本价;
                }
                else if (columnName.Contains("SalesPrice"))
                {
                    return ActualPriceMappedPriceType.零售价;
                }
                else if (columnName.Contains("DeliveryPrice"))
                {
                    return ActualPriceMappedPriceType.配送价;
                }
            }

            // The same column name means different prices in different reports. ActualPrice is 成本价
            // in purchase and stock reports, 零售价 in sales reports and 配送价 in delivery reports.
            // When a column is not listed, each case breaks out and leaves the decision to the
            // base adapter.
            switch (sysReportId)
            {
                #region 采购从订单里拉
                // In purchase order and receiving reports, prices and amounts are purchase costs,
                // so they follow 成本价.
                case "Pm_Query_PurchaseOrder_ItemDetail":

                    // Report ids are compared exactly, so a report whose id is not written out as
                    // a case skips the whole switch. UnTaxAmt gets 成本价 only in the purchase
                    // reports that list it.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt", "UnTaxAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "Pm_Query_PurchaseOrder_ItemSummary":

                    // The summary reports its total under OrderSubAmt instead of SubAmt.
                    // ActualPrice is not listed for this report, so it goes to the base adapter.
                    if (StrUtil.In(columnName, new string[] { "OrderSubAmt", "UnTaxAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                #endregion
                #region 采购进货从入库里拉
                case "Pm_Query_ReceivingNote_ItemDetail":

                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt", "UnTaxAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "Pm_Query_ReceivingNote_ItemSummary":

                    // Receiving and returning totals are both purchase-side values, so both follow
                    // 成本价 and hiding costs hides both directions.
                    if (StrUtil.In(columnName, new string[] { "ReceivingSubAmt", "ReturningSubAmt", "SubAmt", "UnTaxAmt", "ActualPrice" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                #endregion
                #region 调价单从字典里拉
                case "Bi_Query_PriceAdjust_ItemDetail":
                    // Price adjustment rows carry an old and a new value for each of the three
                    // prices. Each pair follows its own type, so hiding one price hides both its
                    // old and its new column.
                    if (StrUtil.In(columnName, new string[] { "OldPurchasePrice", "NewPurchasePrice" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (StrUtil.In(columnName, new string[] { "OldSalesPrice", "NewSalesPrice" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    if (StrUtil.In(columnName, new string[] { "OldDeliveryPrice", "NewDeliveryPrice" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Bi_Query_Item_Exceptional":
                    // A plain PurchasePrice column has no shared name rule above, so each report
                    // that shows one lists it by itself.
                    if (StrUtil.In(columnName, new string[] { "PurchasePrice" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                #endregion
                #region 营业绩效

                // Both ranking reports share one rule. Profit and commission figures reveal cost,
                // so they follow 成本价.
                case "Rm_Query_BranchRank":
                case "Rm_Query_AssistantRank":
                    // Profit, profit rate and commission rate all follow 成本价 for both ranking
                    // reports, while the sales figures in these reports go to the base adapter.
                    if (StrUtil.In(columnName, new string[] { "SalesProfit", "SalesProfitRate", "SalesCommissionRate" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                #endregion
                #region 零售的
                // In sales reports, ActualPrice and SubAmt are selling values, so they follow 零售价
                // here.
                case "Sm_Query_SalesTicket_ItemDetail":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Sm_Query_SalesTicket_ItemSummary":
                    if (StrUtil.In(columnName, new string[] { "TicketSubAmt", "ReturningSubAmt", "DiffSubAmt", "UnTaxCostAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Sm_Query_SalesTicket_CustomerSummary":
                    if (StrUtil.In(columnName, new string[] { "TicketSubAmt", "ReturningSubAmt", "DiffSubAmt", "UnTaxCostAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Sm_Query_SalesTicket_OperatorSummary":
                    // The operator summary lists the same totals as the other sales summaries
                    // except UnTaxCostAmt, which therefore goes to the base adapter here.
                    if (StrUtil.In(columnName, new string[] { "TicketSubAmt", "ReturningSubAmt", "DiffSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Sm_Query_OperatorCustomerSales_Detail":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Sm_Query_OperatorCustomerSales_Summary":
                    if (StrUtil.In(columnName, new string[] { "TicketSubAmt", "ReturningSubAmt", "DiffSubAmt", "UnTaxCostAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                #endregion
                #region 配送的
                // In delivery reports, prices and amounts are delivery values and follow 配送价.
                case "Dm_Query_Delivery_ItemDetail":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_Delivery_ItemSummary":
                    // Delivery summaries keep the outbound and returned totals in separate
                    // columns, DeliverySubAmt and DeliveryReturningSubAmt, and both follow 配送价
                    // together with SubAmt.
                    if (StrUtil.In(columnName, new string[] { "DeliverySubAmt", "DeliveryReturningSubAmt", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_Delivery_BranchSummary":
                    if (StrUtil.In(columnName, new string[] { "DeliverySubAmt", "DeliveryReturningSubAmt", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                // This case label repeats "Dm_Query" and is compared exactly, so the report id
                // must match it character for character.
                case "Dm_Query_Dm_QueryDeliveryRoad":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_TakeDelivery_ItemDetail":
                    // Untaxed subtotals of taken deliveries follow 配送价 in the same way as the
                    // taxed SubAmt column.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt", "UnTaxSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                // This case label is also compared exactly as written, so a report id spelled any
                // other way goes to the base adapter.
                case "Dm_Query_TakeDelivery_ItemSumary":
                    if (StrUtil.In(columnName, new string[] { "SubAmt", "UnTaxSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                // This report carries both sides of a delivery. Delivery-side amounts follow 配送价
                // and cost-side amounts follow 成本价, so each side can be hidden on its own.
                case "Dm_Query_Delivery_Profit":
                    // For example, DiffAmt gives 配送价 and DiffCostAmt gives 成本价, so the two
                    // difference columns answer to different hide flags.
                    if (StrUtil.In(columnName, new string[] { "DeliveryPrice", "SubAmt", "DiffAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    else if (StrUtil.In(columnName, new string[] { "DeliveryCostPrice", "CostAmt", "DiffCostAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "Dm_Query_DeliveryNote_ItemDetail":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_DeliveryNote_ItemSummary":
                    // Undone and done subtotals and the return order amount all follow 配送价. The
                    // branch summary below adds ReceivalAmt to the same list.
                    if (StrUtil.In(columnName, new string[] { "UndoneSubAmt", "DoneSubAmt", "ReturnOrderAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_DeliveryNote_BranchSummary":
                    if (StrUtil.In(columnName, new string[] { "UndoneSubAmt", "DoneSubAmt", "ReceivalAmt", "ReturnOrderAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_ReturnStock_ItemDetail":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_ReturnStock_ItemSummary":
                    // Return stock summaries keep their total in SumSubAmt, and both the item and
                    // branch summaries map it to 配送价.
                    if (StrUtil.In(columnName, new string[] { "SumSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_ReturnStock_BranchSummary":
                    if (StrUtil.In(columnName, new string[] { "SumSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                    #endregion
                    #region 转仓的
                // Transfers are valued like deliveries, so transfer prices and totals follow 配送价.
                case "Dm_Query_Transfer_ItemDetail":
                    // Transfer detail uses its own price column, TransferActualPrice, in place of
                    // ActualPrice, so ActualPrice itself is not listed for this report.
                    if (StrUtil.In(columnName, new string[] { "TransferActualPrice", "SubAmt", "UnTaxSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_Transfer_ItemSummary":
                    // The summary total is the column named AllCast, used as written, and it
                    // follows 配送价 for both the item and branch summaries.
                    if (StrUtil.In(columnName, new string[] { "AllCast" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Dm_Query_Transfer_BranchSummary":
                    if (StrUtil.In(columnName, new string[] { "AllCast" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                    #endregion
                    #region
                case "St_Query_ItemStock":
                    // Stock value without tax follows 成本价 here, as the other stock cost figures
                    // do.
                    if (StrUtil.In(columnName, new string[] { "UnTaxCostAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    // Property is compared as text, so only the exact strings "8" and "6" pass
                    // this test.
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "St_Query_StockAlert":
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "St_Query_NegativeStock":
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "St_Query_StockounAndUnsalable":
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "St_Query_ItemStockFlow":
                    // Stock flow rows carry the movement price and amount plus the running balance
                    // price and amount, and all of them follow 成本价.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt", "UnTaxCostAmt", "BalancePrice", "BalanceAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "St_Query_ItemStockSummary":
                    if (StrUtil.In(columnName, new string[] { "UnTaxCostAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "Am_Query_ItemMonthsum":
                    // In the daily and monthly item summaries, wholesale and POS cost, amount and
                    // profit, together with the cost adjustment amount, follow 成本价.
                    if (StrUtil.In(columnName, new string[] { "WholesaleCost", "WholesaleAmt", "WholesaleProfit"
                    		, "POSCost", "POSProfit", "CostAdjustAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (StrUtil.In(columnName, new string[] { "DeliveryAmt","TransferOutProfit", "TransferOutAmt", "" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Am_Query_ItemDaysum":
                    if (StrUtil.In(columnName, new string[] { "WholesaleCost", "WholesaleAmt", "WholesaleProfit"
                    		, "POSCost", "POSProfit", "CostAdjustAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (StrUtil.In(columnName, new string[] { "DeliveryAmt", "TransferOutProfit", "TransferOutAmt", "" }))
                    {
                        return ActualPriceMappedPriceType.配送价;
                    }
                    break;
                case "Am_Query_ItemClsMonthSum":
                    // The item class monthly summary has a longer cost list, which adds sale
                    // returns, transfer-out cost, amount and profit, and the adjust-out amount.
                    if (StrUtil.In(columnName, new string[] { "SaleReturnCost", "SaleReturnAmt", "WholesaleCost", "WholesaleAmt", "WholesaleProfit",
                    "POSCost", "POSProfit", "TransferOutCost", "TransferOutAmt", "TransferOutProfit", "AdjustOutAmt", "CostAdjustAmt"
                    }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (StrUtil.In(columnName, new string[] { "WholesaleAmt", "WholesaleProfit"
                    }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Am_Query_Item_Profit":
                    if (StrUtil.In(columnName, new string[] { "WholesaleCost", "WholesaleProfit", "POSCost", "POSProfit", "SalesCostAmt", "SalesProfitAmt", "ProfitAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (StrUtil.In(columnName, new string[] { "WholesaleAmt", "WholesaleProfit", "ProfitAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "Am_Query_Branch_Profit":
                    if (StrUtil.In(columnName, new string[] { "WholesaleCost", "WholesaleProfit", "POSCost", "POSProfit", "SalesCostAmt", "SalesProfitAmt", "ProfitAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (StrUtil.In(columnName, new string[] { "WholesaleAmt", "WholesaleProfit", "ProfitAmt" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                case "St_Query_StockAdjust":
                    // Stock adjustment values are valued at cost, so the adjustment price and
                    // subtotal follow 成本价.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "St_Query_StockOfCommodityLoss":
                    // Commodity loss is also valued at cost, including its untaxed subtotal.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt", "UnTaxSubAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "St_Query_ItemBatchManage":
                    // Batch and valid-date reports value stock at cost, so ActualPrice and SubAmt
                    // follow 成本价 before the Property test.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "St_Query_ItemValidDateManage":
                    if (StrUtil.In(columnName, new string[] { "ActualPrice", "SubAmt" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    if (Sess.User.Property == "8" || Sess.User.Property == "6")
                    {
                        if (StrUtil.In(columnName, new string[] { "SupplierName" }))
                        {
                            return ActualPriceMappedPriceType.供应商;
                        }
                    }
                    break;
                case "Rm_Query_AssistantSummary":
                    if (StrUtil.In(columnName, new string[] { "Profit" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "Bi_Query_BranchItemPrice":
                case "Bi_Query_ItemBarcodeUnit":
                    // The branch item price list and the barcode unit list share one rule for
                    // PurchasePrice.
                    if (StrUtil.In(columnName, new string[] { "PurchasePrice" }))
                    {
                        return ActualPriceMappedPriceType.成本价;
                    }
                    break;
                case "Sm_Query_SalesOrder_ItemDetail":
                    // Sales order detail maps only ActualPrice to 零售价. Its SubAmt goes to the base
                    // adapter.
                    if (StrUtil.In(columnName, new string[] { "ActualPrice" }))
                    {
                        return ActualPriceMappedPriceType.零售价;
                    }
                    break;
                    #endregion

            }


            #endregion

            // Anything not matched above is decided by the base adapter.
            return base.QueryPage_GetMappedPriceType(sysReportId, columnName, columnHeader);
        }
        /// <summary>
        /// Maps a selection dialog name to the picker to open (ParamInfo) and the parameters passed
        /// to it (Param). The first matching name returns. Property names inside Param differ in
        /// case between dialogs (Flag and flag, OrganNo and organno). Keep each as written, since
        /// renaming one changes what the picker receives.
        /// </summary>
        public override ReportCondiItem SetPickParam(string dialogName)
        {

            #region 底层代码
            // Several parameters come from this user, so a returned item belongs to one session
            // and must not be shared between users.
            SessUser user = Sess.User;
            // A new item is built on every call, so a caller may change it without affecting later
            // calls or other users.
            ReportCondiItem item = new ReportCondiItem();
            // An unrecognised dialog name falls through to the end. It returns this item with an
            // empty ParamInfo and with Param left unset.
            item.ParamInfo = "";
            // Dialogs that need no filter set Param to null explicitly, unlike the two dialogs
            // noted below that leave it unset.
            if (dialogName == "ItemCls")
            {
                item.ParamInfo = "ItemClsPick";
                item.Param = null;
                return item;
            }
            // Gives the same parameters as Branch_RT_0.
            if (dialogName == "Branch")
            {
                item.ParamInfo = "BranchPick";
                // The anonymous object's property names and string values are what the picker
                // receives. Every value is a string, even the flow flag.
                item.Param = new { Property = "RT", System_FlowFlag = "0" };
                return item;
            }
            // Gives the same parameters as Branch_YH_0.
            if (dialogName == "Branch_YH")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "YH", System_FlowFlag = "0" };
                return item;
            }
            if (dialogName == "Branch_DS")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "DS", System_FlowFlag = "0" };
                return item;
            }
            if (dialogName == "Branch_9_OperatorGrant")
            {
                item.ParamInfo = "BranchPick";
                // This dialog passes Flag instead of System_FlowFlag, so the branch picker
                // receives no flow flag for it.
                item.Param = new { Property = "9", Flag = "OperatorGrant" };
                return item;
            }
            if (dialogName == "Branch_Base_0")
            {
                item.ParamInfo = "BranchPick";
                // Branch_Base_0 and Branch_Base_1 differ only in System_FlowFlag, which here
                // matches the digit after the last underscore of the dialog name.
                item.Param = new { Property = "Base", System_FlowFlag = "0" };
                return item;
            }
            if (dialogName == "Branch_Base_1")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "Base", System_FlowFlag = "1" };
                return item;
            }
            if (dialogName == "Branch_RT_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "RT", System_FlowFlag = "0" };
                return item;
            }
            if (dialogName == "Branch_PA_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "PA", System_FlowFlag = "0" };
                return item;

            }
            if (dialogName == "Branch_DI_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "DI", System_FlowFlag = "0" };
                return item;

            }
            if (dialogName == "Branch_YH_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "YH", System_FlowFlag = "0" };
                return item;

            }
            if (dialogName == "Branch_Base1_1")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "Base1", System_FlowFlag = "0" };
                return item;

            }
            // These dialogs use the local-or-child branch picker. flag selects which set of
            // branches is offered, and organno carries the user's organization.
            if (dialogName == "Branch_All_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                // For example, Branch_AllChildOrgan_OrganNo sends flag "AllChildOrgan" with the
                // user's OrganNo.
                item.Param = new { flag = "All", organno = user.OrganNo };
                return item;

            }
            if (dialogName == "Branch_Branch_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new { flag = "Branch", organno = user.OrganNo };
                return item;

            }
            if (dialogName == "Branch_AllChildOrgan_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new { flag = "AllChildOrgan", organno = user.OrganNo };
                return item;

            }
            if (dialogName == "Branch_AllowIOStock_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new { flag = "AllowIOStock", organno = user.OrganNo };
                return item;

            }
            if (dialogName == "Branch_AlliedShop_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "AlliedShop", System_FlowFlag = "0", };
                return item;
            }
            if (dialogName == "Branch_AlliedShop_1")
            {
                item.ParamInfo = "BranchPick";
                // Only the _1 variant adds districtBusiness "AS" and PickMode "report" on top of
                // Property and the flow flag.
                item.Param = new { Property = "AlliedShop", districtBusiness = "AS", System_FlowFlag = "1", PickMode = "report" };
                return item;
            }
            if (dialogName == "BranchBase")
            {
                item.ParamInfo = "BranchPick";
                // AddSuppId is sent as an empty string rather than left out, and no Property or
                // flow flag is passed.
                item.Param = new { AddSuppId = "" };
                return item;
            }
            if (dialogName == "Item_PO")
            {
                item.ParamInfo = "ItemPick";
                // The item dialogs differ only in the type string, which is the text after "Item_"
                // in the dialog name.
                item.Param = new { type = "PO" };
                return item;
            }
            // ItemBranch opens the brand picker with no parameters, the same as ItemBrand.
            if (dialogName == "ItemBranch")
            {
                item.ParamInfo = "ItemBrandPick";
                item.Param = null;
                return item;
            }
            // Without a suffix, the item picker uses type "PS", the same as Item_PS.
            if (dialogName == "Item")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "PS" };
                return item;
            }
            if (dialogName == "Item_PS")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "PS" };
                return item;
            }
            if (dialogName == "Item_YH")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "YH" };
                return item;
            }
            if (dialogName == "Item_DI")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "DI" };
                return item;
            }
            if (dialogName == "Item_OO")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "OO" };
                return item;
            }
            if (dialogName == "Item_SO")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "SO" };
                return item;
            }
            if (dialogName == "Item_PA")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "PA" };
                return item;
            }
            if (dialogName == "Item_ALL")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new { type = "ALL" };
                return item;
            }
            if (dialogName == "ItemForCombinePick")
            {
                item.ParamInfo = "ItemForCombinePick";
                // The combine picker is a separate picker. It gets type "ALL" plus PickType "0"
                // and SimpleQuery "1".
                item.Param = new { type = "ALL", PickType = "0", SimpleQuery = "1" };
                return item;
            }
            if (dialogName == "ItemBrand")
            {
                item.ParamInfo = "ItemBrandPick";
                item.Param = null;
                return item;
            }
            // Param is not set here, so it keeps whatever value ReportCondiItem starts with.
            if (dialogName == "Oper")
            {
                item.ParamInfo = "OperatorPick";
                return item;
            }
            if (dialogName == "Supervise")
            {
                item.ParamInfo = "OperatorPick";
                // Supervise and Cashier both open the operator picker and differ only in the Flag
                // value.
                item.Param = new { Flag = "Supervise" };
                return item;
            }
            if (dialogName == "Cashier")
            {
                item.ParamInfo = "OperatorPick";
                item.Param = new { Flag = "Cashier" };
                return item;
            }
            if (dialogName == "BranchRegion")
            {
                item.ParamInfo = "BranchRegionPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "BranchCls")
            {
                item.ParamInfo = "BranchClsPick";
                item.Param = null;
                return item;
            }

            if (dialogName == "BranchCls_9")
            {
                item.ParamInfo = "BranchClsPick";
                item.Param = new { OrganNo = "9" };
                return item;
            }

            if (dialogName == "Assistant")
            {
                item.ParamInfo = "OperatorPick";
                // Assistant sends an empty Flag plus Grant "Salesman" to the operator picker.
                item.Param = new { Flag = "", Grant = "Salesman" };
                return item;
            }
            if (dialogName == "DCBranchName_DS_Dest")
            {
                item.ParamInfo = "BranchPick";
                // DS_Dest is sent with System_FlowFlag "1", unlike the Branch_DS dialog, which
                // sends "0".
                item.Param = new { Property = "DS_Dest", System_FlowFlag = "1" };
                return item;
            }
            if (dialogName == "Supplier_Base_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                // Supplier dialogs send the flag from the dialog name, the user's ID as OperId and
                // the OrganNo as organno. Flag is capitalised here and organno is lower case.
                item.Param = new { Flag = "Base", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "SheetType_iOFlag")
            {
                item.ParamInfo = "SheetTypePick";
                item.Param = new { FlowType = "iOFlag" };
                return item; //单据类型
            }

            // statelist is a ready-made parenthesised list of quoted states that matches the
            // digits in the dialog name. For example, Vip_0_2345 gives "('2','3','4','5')". Keep
            // that shape when adding a state.
            if (dialogName == "Vip_0_2345")
            {
                item.ParamInfo = "VipPick";
                item.Param = new { Flag = "0", statelist = "('2','3','4','5')" };
                return item;
            }

            if (dialogName == "Vip_0_01245")
            {
                item.ParamInfo = "VipPick";
                item.Param = new { Flag = "0", statelist = "('0','1','2','4','5')" };
                return item;
            }

            if (dialogName == "Vip_0_2")
            {
                item.ParamInfo = "VipPick";
                item.Param = new { Flag = "0", statelist = "('2')" };
                return item;
            }


            if (dialogName == "VipCls")
            {
                item.ParamInfo = "VipClsPick";
                item.Param = null;
                return item;
            }

            if (dialogName == "VipCls_Id")
            {
                item.ParamInfo = "VipClsPick";
                // The user's ID goes in Flag here, not in OperId as in the supplier and customer
                // dialogs.
                item.Param = new { Flag = user.ID };
                return item;
            }

            if (dialogName == "RechargeScheme")
            {
                item.ParamInfo = "RechargeSchemePick";
                // Flag is sent as an empty string rather than null, so the picker always receives
                // the property.
                item.Param = new { Flag = "" };
                return item;
            }

            if (dialogName == "Supplier_SY_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "SY", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Supplier_PS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "PS", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Supplier_NS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "NS", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Supplier_CS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "CS", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Supplier_SS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "SS", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Supplier_PI_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "PI", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Supplier_PO_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new { Flag = "PO", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "SupplierRegion")
            {
                item.ParamInfo = "SupplierRegionPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "Customer_CY_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                // Customer dialogs use the same three parameters as the supplier dialogs, with the
                // flag again taken from the dialog name.
                item.Param = new { Flag = "CY", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Customer_CF_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                item.Param = new { Flag = "CF", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Customer_CS_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                item.Param = new { Flag = "CS", OperId = user.ID, organno = user.OrganNo };
                return item;
            }
            if (dialogName == "Customer_SO_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                item.Param = new { Flag = "SO", OperId = user.ID, organno = user.OrganNo };
                return item;
            }

            // Like Oper, this leaves Param at the value ReportCondiItem starts with.
            if (dialogName == "CustomerTrade")
            {
                item.ParamInfo = "CustomerTradePick";
                return item;
            }
            if (dialogName == "CustomerRegion")
            {
                item.ParamInfo = "CustomerRegionPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "DepositItem")
            {
                item.ParamInfo = "DepositItemPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "Salesman_OperBranchId")
            {
                item.ParamInfo = "SalesmanPick";
                // BranchId is the operator's branch, not OrganNo, so salesmen are filtered by
                // branch.
                item.Param = new { BranchId = user.OperBranchId }; //业务员在用户机构过滤
                return item;
            }

            if (dialogName == "Salesman")
            {
                item.ParamInfo = "SalesmanPick";
                // Salesman sends no parameters, while Salesman_YH below sends Flag "YH".
                item.Param = null;
                return item;
            }
            if (dialogName == "Salesman_YH")
            {
                item.ParamInfo = "SalesmanPick";
                item.Param = new { Flag = "YH" };
                return item;
            }
            if (dialogName == "BranchBase_DeliveryBranch_deliverynoteItemDetail")
            {
                item.ParamInfo = "BranchPick";
                // This variant adds districtBusiness to the parameters that
                // BranchBase_DeliveryBranch sends below.
                item.Param = new { Property = "", System_FlowFlag = "", PickMode = "DeliveryBranch", districtBusiness = "deliverynoteItemDetail" }; 
                return item;
            }

            if (dialogName == "BranchBase_DeliveryBranch")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new { Property = "", System_FlowFlag = "", PickMode = "DeliveryBranch" };
                return item;
            }
            if (dialogName == "GiftTicketClsInfo_ID")
            {
                item.ParamInfo = "GiftTicketClsInfoPick";
                // OrganNo is sent as an empty string while Flag carries the user's ID.
                item.Param = new { OrganNo = "", Flag = user.ID }; //礼品券类型
                return item;
            }
            if (dialogName == "GiftTicketActivity")
            {
                item.ParamInfo = "GiftTicketActivityPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "VipGroup")
            {
                item.ParamInfo = "VipGroupPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "VipVisitTheme")
            {
                item.ParamInfo = "VipVisitThemePick";
                item.Param = null;
                return item;
            }
            if (dialogName == "Department")
            {
                item.ParamInfo = "DepartmentPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "VipRegion")
            {
                item.ParamInfo = "VipRegionPick";
                item.Param = null;
                return item;
            }
            if (dialogName == "LetProfitType")
            {
                item.ParamInfo = "LetProfitTypePick";
                item.Param = new { Flag = user.ID, OrganNo = user.OrganNo };//Flag传userid  OrganNo
                return item;
            }
            #endregion
            return item;

        }


        /// <summary>
        /// Returns true when the user may see values of the given type. The session flags record
        /// hiding, so the result is their negation. 进价 and any unlisted type return true.
        /// </summary>
        public override bool GetUserPricePower(ActualPriceMappedPriceType actualPriceMappedPriceType)
        {
            // bResult starts as false, so a type with no case below returns true after the final
            // negation.
            bool bResult = false;
            switch (actualPriceMappedPriceType)
            {
                case ActualPriceMappedPriceType.成本价:
                    // For example, with HideCostPriceFlag true, bResult becomes true and the
                    // method returns false, so cost values are withheld.
                    bResult = Sess.User.HideCostPriceFlag;
                    break;
                case ActualPriceMappedPriceType.零售价:
                    bResult = Sess.User.HideSalesPriceFlag;
                    break;
                case ActualPriceMappedPriceType.配送价:
                    bResult = Sess.User.HideDeliveryPriceFlag;
                    break;
                case ActualPriceMappedPriceType.供应商:
                    // Supplier visibility uses System_HideSupplierFlag, which GetPropVisible never
                    // reads.
                    bResult = Sess.User.System_HideSupplierFlag;
                    break;
                // 进价 lands here, so this method never reads HideActualPriceFlag.
                default: break;
            }
            return !bResult;
        }

        /// <summary>
        /// Takes the customer id from the software authorization. If the id is null or empty, or
        /// reading it throws, the base adapter's value is used instead.
        /// </summary>
        public override string GetCusId()
        {
            try
            {
                // The authorization list is loaded and read on every call, because nothing is
                // cached in this adapter.
                string cusId = AuthUtil.GetAuthListAnalysis(null).GetCustIdInSysSoftWareAuth();
                if (string.IsNullOrEmpty(cusId))
                {
                    return base.GetCusId();
                }
                else
                {
                    return cusId;
                }
            }
            catch (Exception)
            {
                // Any exception from loading or reading the authorization list ends here, so
                // callers never see it.
                return base.GetCusId();
            }

        }

    }
}
