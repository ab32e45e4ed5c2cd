/*
 * Collects assorted data-access helpers that build and run SQL through the inherited Context. The
 * central piece is GetTableNameBySheetId, which maps the first two letters of a sheet number to a
 * table name. GetBranchAndStage, SetSheetStageId and GetTableBranchFileName use that mapping to
 * read or update branch, stage and operator columns. AnySheetInApproveOfSheeType resolves its
 * table through SysSheetTemplate instead. The GetNoStockFlag methods query Stock, with
 * ItemCombineEntry for combined items, and return true when stock would run short after a
 * deduction. Other members read and write system values by stored procedure, generate zero-padded
 * keys, validate sheet entries and run caller-built SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using LanteTec.Dal;
using ZalvoRa.Core;


namespace PelmeRa.Dal
{
    public class MiscDao : BaseDao
    {
        /// <summary>
        /// Fills the PGetSystemValue procedure object with the id and fallback, runs it, then
        /// returns the Value it holds afterwards; how the fallback is applied is up to that
        /// procedure.
        /// </summary>
        public string GetSystemValue(string Id, string DefaultValue)
        {
            PGetSystemValue prc = new PGetSystemValue();
            prc.Id = Id;
            prc.DefaultValue = DefaultValue;
            base.Context.ExecProc(prc);
            return prc.Value;
        }

        /// <summary>
        /// Writes a system variable through the PSetSystemValue procedure object; nothing is read
        /// back.
        /// </summary>
        public void SetSystemValue(string sVarID, string sVarValue)
        {
            PSetSystemValue prc = new PSetSystemValue();
            prc.sys_var_id = sVarID;
            prc.sys_var_value = sVarValue;
            base.Context.ExecProc(prc);
        }

        public string GetKeyNo(string key, string tableName, int len)
        {
            // The key is cast to numeric(18,0) so the maximum is numeric rather than textual,
            // where '9' would rank above '10'; rows whose key is 'admin' are excluded.
            string SqlStr = "select max(convert(numeric(18, 0)," + key + ")) from " + tableName + " where " + key + "<>'admin'";
            // One is added to the maximum and the text is padded on the left with zeros to len
            // characters, e.g. if the sum converts to "42" and len is 6 the result is "000042";
            // PadLeft never shortens a longer number.
            return BaseUtil.VarToStr(BaseUtil.VarToFloat(base.Context.GetScalar(SqlStr)) + 1).PadLeft(len, '0');
        }
        public bool Validate_Save_Item(string PSheet_TableName, string PSheetId, string ItemId)
        {
            // The parent sheet's entry table is named by appending Entry to PSheet_TableName, and
            // only a row with this item on that parent sheet counts.
            string sqlstr = " select 1 " +
            "  from " + PSheet_TableName + "Entry " +
            " where ItemId = @ItemId " +
            "   and SheetId=@SheetId";

            // GetArray is used only for its length: an empty result means the item is not on the
            // parent sheet, so false.
            if (base.Context.GetArray(sqlstr, new SqlParameter[] {
                    new SqlParameter("@ItemId", ItemId ?? ""),
                    new SqlParameter("@SheetId", PSheetId ?? "")
                }).Length == 0)
            {
                return false;
            }
            return true;
        }
        public object[] Validate_Approve(string TableName, string SheetId, string PSheet_TableName, string PSheetId)
        {
            // Lists items on the sheet's Entry rows that are not on the parent sheet's Entry rows,
            // so an empty array means every item is covered; the detail column in the where makes
            // the left join behave like an inner join, and a sheet without entries yields nothing.
            string sqlstr = "select detail.ItemId " +
                    "  from " + TableName + " master " +
                    "  left join " + TableName + "Entry detail on master.Id = detail.SheetId " +
                    " where master.Id = @SheetId " +
                    "   and detail.ItemId not in (select ItemId " +
                    "                               from " + PSheet_TableName + "Entry " +
                    "                              where SheetId = @PSheetId) ";
            return base.Context.GetArray(sqlstr, new SqlParameter[] {
                new SqlParameter("@SheetId", SheetId ?? ""),
                new SqlParameter("@PSheetId", PSheetId ?? "")
            });
        }
        public bool IsExistReportInit(string reportId)
        {
            // Counts the report's setup rows that are not calculated (iscalc = 0) and whose
            // primaryKeyID is null or empty; the report id is inlined by SqlUtil.GetSQLValue.
            string sqlstr = "select count(1) from SysReportSetup where SysReportId=" +
                            SqlUtil.GetSQLValue(reportId) +
                            " and iscalc = 0" +
                            " and (primaryKeyID is  null or primaryKeyID ='')";

            return BaseUtil.VarToInt(base.Context.GetScalar(sqlstr)) > 0;
        }
        public virtual bool AnySheetInApproveOfSheeType(string sheetType)
        {
            // Sheet types shorter than two characters give false before any query runs.
            if (BaseUtil.VarToStr(sheetType).Length < 2)
                return false;
            // The upper-cased type is resolved through SysSheetTemplate, not through the prefix
            // switch in GetTableNameBySheetId.
            string TableName = GetSheetTableNameBySheetId(BaseUtil.VarToStr(sheetType).ToUpper());
            // Counts unapproved sheets (ApproveFlag '0') that have entered a stage; a null StageId
            // counts as '0' and is left out.
            string sqlstr = string.Format("select count(1) from {0} where ApproveFlag='0' and isnull(StageId,'0')<>'0'", TableName);
            // Only a count above zero gives true; the -1 handed to VarToInt is not above zero.
            return BaseUtil.VarToInt(base.Context.GetScalar(sqlstr), -1) > 0;
        }
        public string GetSheetTableNameBySheetId(string sheetId)
        {
            string tablename = string.Empty;
            #region 动态模板获取主表名
            string sqlstr = @"SELECT MasterTableName FROM dbo.SysSheetTemplate WHERE SheetType=@SheetType";
            object ob = base.Context.GetScalar(sqlstr, new SqlParameter[] { new SqlParameter("@SheetType", sheetId ?? "") });
            // A null or empty scalar leaves the name empty, so a sheet type without a template
            // gives "".
            if (ob != null && !string.IsNullOrEmpty(ob.ToString()))
            {
                tablename = ob.ToString();
            }
            #endregion
            return tablename;
        }
        public string GetTableNameBySheetId(string sheetId)
        {
            // Numbers whose VarToStr form is shorter than two characters map to an empty name
            // before the switch.
            if (BaseUtil.VarToStr(sheetId).Length < 2)
                return "";
            string TableName = "";

            // Only the first two letters, upper-cased, choose the table, so "po1" and "PO1" both
            // give PurchaseOrder. Some prefixes share a table (PC, PG, PL and PS; PF and PJ; PZ
            // and PX; PU and PV), and any unlisted prefix falls to the empty default.
            switch (sheetId.Substring(0, 2).ToUpper())
            {
                case "PO":
                    TableName = "PurchaseOrder";
                    break;//采购订单
                case "PI":
                    TableName = "ReceivingNote";
                    break;//收货单
                case "PY":
                    TableName = "PreReturning";
                    break;//采购退货
                case "SO":
                    TableName = "SalesOrder";
                    break;//销售订单
                case "SI":
                    TableName = "SalesTicket";
                    break;//销售单
                case "SR":
                    TableName = "SalesPreReturning";
                    break;//销售退货
                case "PA":
                    TableName = "PriceAdjust";
                    break;//商品调价
                case "AY":
                    TableName = "AlliedShopAdvReceipt";
                    break;//联营商品预收货款
                case "AF":
                    TableName = "AlliedShopExpenseOrder";
                    break;//联营商品费用单
                case "AS":
                    TableName = "AlliedShopSettle";
                    break;//联营商品结算单
                case "CY":
                    TableName = "CustAdvReceipt";
                    break;//客户预收
                case "CF":
                    TableName = "CustExpenseOrder";
                    break;//客户费用单
                case "CS":
                    TableName = "CustSettle";
                    break;//客户结算
                case "SK":
                    TableName = "PoolAccount";
                    break;//资金池
                case "SY":
                    TableName = "SupAdvPayment";
                    break;//供应商预付单
                case "SF":
                    TableName = "SupExpenseOrder";
                    break;//供应商费用单
                case "OE":
                    TableName = "OtherExpense";
                    break;//经营费用单
                case "SS":
                    TableName = "SupSettle";
                    break;//供应商结算
                case "NS":
                    TableName = "ConsignSupSettle";
                    break;//联营供应商结算单
                case "DS":
                    TableName = "Delivery";
                    break;//配货销售单
                case "DI":
                    TableName = "DeliveryReceiving";
                    break;//配货收货单
                case "DF":
                    TableName = "DeliveryDiff";
                    break;//配货差异单
                case "DR":
                    TableName = "DeliveryReturning";
                    break;//配货退货单
                case "DP":
                    TableName = "DeliveryReturnReceiving";
                    break;//配货退货通知单
                case "DB":
                    TableName = "DeliveryReturnStock";
                    break;//配货退货确认单
                case "DQ":
                    TableName = "DeliveryReturnRequest";
                    break;//配货退货申请单
                case "SD":
                    TableName = "SupStatement";
                    break;//供应商对账单
                case "YH":
                    TableName = "EnquiryRequest";
                    break;//会员积分返利
                case "TR":
                    TableName = "TransferIn";
                    break;//调拨入库
                case "TF":
                    TableName = "TransferDiff";
                    break;//调拨差异单
                case "TB":
                    TableName = "TransferOut";
                    break;//调拨出货
                case "TA":
                    TableName = "TransferRequest";
                    break;//调货申请
                case "PP":
                    TableName = "PromotionCancel";
                    break;//促销费用单
                case "PB":
                    TableName = "PromotionPurchasePrice";
                    break;//会员消费奖励积分
                case "PC":
                case "PG":
                case "PL":
                case "PS":
                    TableName = "AlliedSupSettle";
                    break;//联营供应商结算
                case "PF":
                case "PJ":
                    TableName = "PurchasePaln";
                    break;//请购单\采购计划
                case "PW":
                    TableName = "BeginStocktaking";
                    break;//开仓盘点
                case "PZ":
                    TableName = "Promotion";
                    break;//商品折扣
                case "PX":
                    TableName = "Promotion";
                    break;//商品促销
                case "XJ":
                    TableName = "InquiryForm";
                    break;//详价单
                case "GI":
                    TableName = "PresentEntry";
                    break;//商品赠送
                case "RO":
                    TableName = "Returning";
                    break;//退货单
                case "BJ":
                    TableName = "QuotationForm";
                    break;//报价单
                case "RI":
                    TableName = "SalesReturning";
                    break;//销售退货单
                case "PQ":
                    TableName = "BriefStocktaking";
                    break;//速拣盘点
                case "SC":
                    TableName = "CombineSplit";
                    break;//商品组装拆分/ 配置组装拆分
                case "CA":
                    TableName = "CostPriceAdjust";
                    break;//成本调整单
                case "OO":
                    TableName = "StockAdjust";
                    break;//商品调整
                case "PH":
                    TableName = "StocktakingBatch";
                    break;//抽盘盘点锁定
                case "PD":
                    TableName = "Stocktaking";
                    break;//盘点单
                case "IO":
                    TableName = "TransferInternal";
                    break;//内部调拨单
                case "GO":
                    TableName = "GiftStockAdjust";
                    break;//赠品调整单
                case "SP":
                    TableName = "StorePay";
                    break;//门店开单
                case "RC":
                    TableName = "BranchComSetting";
                    break;//返点结算流程
                case "LI":
                    TableName = "LeagueBranchAdjustPrice";
                    break;//联营商品调价
                case "CL":
                    TableName = "CustomerGradeAdjustPrice";
                    break;//在运营商品客户等级调价
                case "CP":
                    TableName = "CustomerItemAdjustPrice";
                    break;//商品客户等级调价
                case "LG":
                    TableName = "LeagueGradeAdjustPrice";
                    break;//联营商品调价（按等级）
                case "ST":
                    TableName = "StockLimit";
                    break;//库存上下限
                case "VD":
                    TableName = "IntegralExChange";
                    break;//积分兑换单
                case "FP":
                    TableName = "InvoiceApplication";
                    break;//发票申请
                case "DH":
                    TableName = "LoadingSingle";
                    break;//联营装卸车单
                case "PU":
                    TableName = "PurchasePriceAdjust";
                    break;//采购价调价
                case "PV":
                    TableName = "PurchasePriceAdjust";
                    break;//采购价调价审核专用
                case "PR":
                    TableName = "RechargeSchemePlan";
                    break;//充值方案计划
                case "PN":
                    TableName = "RechargeSchemeCancel";
                    break;//充值方案取消
                case "VA":
                    TableName = "IntegralResetPlan";
                    break;//积分清零计划
                case "PM":
                    TableName = "PromotionMargin";
                    break;//定金预存计划
                case "TT":
                    TableName = "ItemEliminate";
                    break;//商品淘汰单
                case "CQ":
                    TableName = "ClearOutStocktaking";
                    break;//清货盘点单
                case "SA":
                    TableName = "SalesPriceAdjust";
                    break;//售价调整
                case "BP":
                    TableName = "BatchStocktaking";
                    break;//抽盘盘点
                case "JG":
                    TableName = "Processing";
                    break;//加工领料单
                case "DD":
                    TableName = "Distribution";
                    break;//定额领料单
                case "SZ":
                    TableName = "BulkItemStocktaking";
                    break;//散装商品盘点
                case "IU":
                    TableName = "AutoPriceAdjust";
                    break;//自动调价单
                case "YA":
                    TableName = "EnquiryPromotion";
                    break;//活动类型=一口价活动时，揭示价格用掉的次数统计
                case "KJ":
                    TableName = "ReceivingCostAdjust";
                    break;//采购价调整
                case "VP":
                    TableName = "GiftExChangePlan";
                    break;//积分商品换购计划
                case "VC":
                    TableName = "VipClsChange";
                    break;//会员类别变更
                case "SE":
                    TableName = "SupplyAdjust";
                    break;//供应商返利调整单
                // An empty name is what GetBranchAndStage treats as an unknown sheet.
                default:
                    TableName = "";
                    break;
            }
            return TableName;
        }

        #region IF BugId 35292 THEN GreenChannel
        /// <summary>
        /// 根据单据编号获取相关信息--单据归属分部标识查询
        /// </summary>
        /// <param name="SheetId">单据号</param>
        public void GetBranchAndStage(string SheetId, ref string BranchId, ref int StageId, ref string operId)
        {
            // Most sheet tables hold the branch in BranchId; the two checks below switch to
            // OperBranchId or DCBranchId for particular tables.
            string ColumnName = "BranchId";
            string tableName = GetTableNameBySheetId(SheetId);
            // Tables in this list are read through OperBranchId, e.g. an "SS" number maps to
            // SupSettle and reads its OperBranchId.
            if ((tableName == "AlliedShopSettle")
                || (tableName == "CustSettle")
                || (tableName == "SupSettle")
                || (tableName == "InquiryForm")
                || (tableName == "PriceAdjust")
                || (tableName == "CollectNote")
                || (tableName == "PurchasePriceAdjust")
                || (tableName == "Promotion")
                || (tableName == "PromotionCancel")
                || (tableName == "BOMNote")
                || (tableName == "MaterialReplace")
                || (tableName == "LeagueBranchAdjustPrice")
                || (tableName == "CustomerGradeAdjustPrice")
                || (tableName == "CustomerItemAdjustPrice")
                || (tableName == "LeagueGradeAdjustPrice")
                || (tableName == "LoadingSingle")
                || (tableName == "SupplierPriceForm")
                || (tableName == "SupplierChangeForm")
                || (tableName == "MaterialReplace")
                || (tableName == "RechargeSchemePlan")
                || (tableName == "RechargeSchemeCancel")
                || (tableName == "AlliedSupSettle")
                || (tableName == "ConsignSupSettle")
                || (tableName == "PromotionPurchasePrice")
                || (tableName == "PromotionMargin")
                || (tableName == "ItemEliminate")
                || (tableName == "PurchasePaln")
                || (tableName == "SalesPriceAdjust")
                || (tableName == "AutoPriceAdjust")
                || (tableName == "EnquiryPromotion")
                || (tableName == "GiftExChangePlan")
                || (tableName == "VipClsChange")
                || (tableName == "SupplyAdjust")
                )
            {
                ColumnName = "OperBranchId";
            }
            // Delivery (DS) and Distribution (DD) are read through DCBranchId.
            if ((tableName == "Delivery")
                || (tableName == "Distribution"))
            {
                ColumnName = "DCBranchId";
            }
            // An unknown prefix sets BranchId to "" and StageId to -1 and returns at once; operId
            // keeps whatever the caller passed in.
            if (string.IsNullOrEmpty(tableName))
            {
                BranchId = "";
                StageId = -1;
                return;
            }
            string sqlstr = " select " + ColumnName + " from " + tableName + " where Id=" + SqlUtil.GetSQLValue(SheetId);
            BranchId = BaseUtil.VarToStr(base.Context.GetScalar(sqlstr));

            sqlstr = "select Property from Branch where Id=" + SqlUtil.GetSQLValue(BranchId);
            // When the branch's Property is "9", the reported branch becomes that branch's
            // ParentId; any other value keeps the sheet's own branch.
            if (BaseUtil.VarToStr(base.Context.GetScalar(sqlstr)) == "9")
            {
                sqlstr = "select ParentId from Branch where Id=" + SqlUtil.GetSQLValue(BranchId);
                BranchId = BaseUtil.VarToStr(base.Context.GetScalar(sqlstr));
            }
            sqlstr = " select StageId from " + tableName + " where Id=" + SqlUtil.GetSQLValue(SheetId);
            // StageId is read from the same sheet row; VarToInt decides what a null stage becomes.
            StageId = BaseUtil.VarToInt(base.Context.GetScalar(sqlstr));
            #region 处理发起单据操作员

            // Looks in syscolumns for a column named OPERID in any letter case, so a table without
            // that column is never queried for it; such tables give an empty operId.
            sqlstr = string.Format(@"(select count(1) RowsCount from syscolumns s where id=object_id({0}) and upper(s.name)='OPERID')"
                                            , SqlUtil.GetSQLValue(tableName));
            if (BaseUtil.VarToInt(base.Context.GetScalar(sqlstr)) > 0)
            {
                sqlstr = " select OperId from " + tableName + " where Id=" + SqlUtil.GetSQLValue(SheetId);
                operId = BaseUtil.VarToStr(base.Context.GetScalar(sqlstr));
            }
            else
            {
                operId = "";
            }
            #endregion
        }
        /// <summary>
        /// Overload that also returns the sheet amount: it runs the four-output version first, then
        /// looks up a SumSql template for the sheet's two-letter prefix.
        /// </summary>
        public void GetBranchAndStage(string SheetId, ref string BranchId, ref int StageId, ref string operId, ref string SheetAmt)
        {
            GetBranchAndStage(SheetId, ref BranchId, ref StageId, ref operId);
            // Substring throws on a null number or one shorter than two characters, unlike the
            // four-output overload, which returns early for those.
            string BillType = SheetId.Substring(0, 2).ToUpper();
            string SumSql = BaseUtil.VarToStr(base.Context.GetScalar(string.Format("select SumSql from SysSheetTemplate where SheetType={0}", SqlUtil.GetSQLValue(BillType))));
            // An empty template or the literal text "null" skips the amount, and SheetAmt keeps
            // its incoming value.
            if (SumSql != "" && SumSql != "null")
            {
                // The stored SumSql is a format string whose {0} receives SqlUtil.GetSQLValue of
                // the sheet number, e.g. "... where Id={0}" ends with that value in place of {0}.
                SumSql = string.Format(SumSql, SqlUtil.GetSQLValue(SheetId));
                SheetAmt = BaseUtil.VarToStr(base.Context.GetScalar(SumSql));
            }
        }
        #endregion
        /// <summary>
        /// 设置单据的审批阶段。
        /// </summary>
        /// <param name="SheetId">单据号。</param>
        /// <param name="StageId">审批阶段。</param>
        public void SetSheetStageId(string SheetId, int StageId)
        {
            string tableName = GetTableNameBySheetId(SheetId);
            // The stage is written as an integer literal into the table mapped from the prefix.
            string sqlstr = " update " + tableName + " set StageId=" + StageId.ToString() + " where Id=" + SqlUtil.GetSQLValue(SheetId);
            base.Context.Execute(sqlstr);
        }

        /// <summary>
        /// 获取业主自定义码
        /// </summary>
        public string GetOther(string Id)
        {
            // Reads the Other2 column of the branch row with this id.
            string sqlstr = "select Other2 from branch where id=@Id";
            return BaseUtil.VarToStr(base.Context.GetScalar(sqlstr, new SqlParameter[] { new SqlParameter("@Id", Id ?? "") }));
        }
        /// <summary>
        /// Returns true when the item would be short after deducting DetractNum. If
        /// ItemCombineEntry lists it as a CombineId, each component is checked first, and itemlist,
        /// when given, maps component ids to extra quantities taken from each component's remaining
        /// stock.
        /// </summary>
        public bool GetNoStockFlagParentId(string WareHouseId, string ItemId, double DetractNum, Dictionary<string, double> itemlist = null)
        {
            StringBuilder SqlStrBld = new StringBuilder();
            // flag is the item's own stock minus the deduction, or null when the warehouse has no
            // Stock row for it; DetractNum is formatted into the SQL text.
            SqlStrBld.Append(String.Format(" select StockQty - {0} from Stock where BranchId = @BranchId and ItemId = @ItemId", DetractNum));
            object flag = base.Context.GetScalar(SqlStrBld.ToString(), new SqlParameter[] {
                new SqlParameter("@BranchId", WareHouseId ?? ""),
                new SqlParameter("@ItemId", ItemId ?? "")
            });

            string strSql = @"select DISTINCT ItemId  from ItemCombineEntry where CombineId = @ItemId;";
            // Components of the item when it is a combination; no rows means a plain item, and
            // flag alone decides.
            DataTable da = DbUtil.ConvertTable(base.Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? "") }));
            strSql = "";
            bool stockflag = false;
            //如果是组合商品那么循环组合商品所有的子码
            if (da != null && da.Rows.Count > 0)
            {
                foreach (DataRow dr in da.Rows)
                {
                    // A component's stock minus its per-unit quantity times DetractNum, e.g. stock
                    // 10, ItemQty 2 and DetractNum 3 give 4.
                    strSql = string.Format(" SELECT a.StockQty- b.ItemQty*{0} FROM dbo.Stock a LEFT JOIN dbo.ItemCombineEntry b ON a.ItemId = b.ItemId AND b.CombineId = @CombineId WHERE a.ItemId = @ItemId AND a.BranchId = @BranchId", DetractNum);
                    object OBQty = base.Context.GetScalar(strSql, new SqlParameter[] {
                        new SqlParameter("@ItemId", dr["ItemId"].ToString()),
                        new SqlParameter("@BranchId", WareHouseId ?? ""),
                        new SqlParameter("@CombineId", ItemId ?? "")
                    });
                    // The component has enough stock; if itemlist names it, its extra quantity is
                    // also checked against that remainder.
                    if (OBQty != null && Convert.ToDecimal(OBQty) >= 0)
                    {
                        if (itemlist != null && itemlist.ContainsKey(dr["ItemId"].ToString().Trim()))
                        {
                            double item = itemlist[dr["ItemId"].ToString().Trim()];
                            SqlStrBld.Clear();
                            // The query only subtracts two inlined numbers, e.g. remainder 4 and
                            // extra 5 give -1; the Stock row only decides whether a value comes
                            // back.
                            SqlStrBld.Append(String.Format(" select {1} - {0} from Stock where BranchId = @BranchId and ItemId = @ItemId", item, Convert.ToDecimal(OBQty)));
                            object flag1 = base.Context.GetScalar(SqlStrBld.ToString(), new SqlParameter[] {
                                new SqlParameter("@BranchId", WareHouseId ?? ""),
                                new SqlParameter("@ItemId", dr["ItemId"].ToString())
                            });
                            // No Stock row with a positive extra quantity, or a negative
                            // difference, stops the loop as short. A null with an extra of zero or
                            // less converts to 0 and counts as covered.
                            if (flag1 == null && item > 0)
                            {
                                stockflag = false;
                                break;
                            }
                            else if (Convert.ToDecimal(flag1) >= 0)
                            {
                                stockflag = true;
                                continue;
                            }
                            else
                            {
                                stockflag = false;
                                break;
                            }
                        }
                        // A component not named in itemlist is covered as soon as its own
                        // remainder is not negative.
                        stockflag = true;
                    }
                    else if (OBQty != null && Convert.ToDecimal(OBQty) < 0)
                    {
                        // Negative remainder: the same query runs again, so currentstock equals
                        // OBQty in the test below.
                        strSql = string.Format(" SELECT a.StockQty- b.ItemQty*{0} FROM dbo.Stock a LEFT JOIN dbo.ItemCombineEntry b ON a.ItemId = b.ItemId AND b.CombineId = @CombineId WHERE a.ItemId = @ItemId AND a.BranchId = @BranchId", DetractNum);
                        double currentstock = BaseUtil.VarToFloat(base.Context.GetScalar(strSql, new SqlParameter[] {
                            new SqlParameter("@ItemId", dr["ItemId"].ToString()),
                            new SqlParameter("@BranchId", WareHouseId ?? ""),
                            new SqlParameter("@CombineId", ItemId ?? "")
                        }));
                        // With currentstock equal to OBQty this is flag + DetractNum - 1, e.g.
                        // flag 0, OBQty -2 and DetractNum 3 give 0 + (2 + -6) / -2 = 2, above
                        // zero, so covered.
                        if (BaseUtil.VarToFloat(flag) + (BaseUtil.VarToFloat(OBQty) * -1 + currentstock * DetractNum) / currentstock > 0)
                        {
                            stockflag = true;
                            continue;
                        }
                        else
                        {
                            stockflag = false;
                            break;
                        }
                    }
                    else
                    {
                        // A component with no Stock row (null OBQty) stops the loop as short.
                        stockflag = false;
                        break;
                    }
                }
            }

            // Every break sets stockflag to false first, so it is true only when every component
            // was covered, and then the item is not short. Otherwise flag decides: no row or a
            // negative remainder is short.
            if (stockflag)
            {
                return false;
            }
            if (flag == null)
                return true;
            else if (Convert.ToDecimal(flag) >= 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Mirror of GetNoStockFlagParentId for a component: it checks each combination that
        /// contains ItemId, adding the combination's stock to this item's remainder divided by the
        /// quantity one combination uses.
        /// </summary>
        public bool GetNoStockFlagChildId(string WareHouseId, string ItemId, double DetractNum, Dictionary<string, double> itemlist = null)
        {
            StringBuilder SqlStrBld = new StringBuilder();
            SqlStrBld.Append(String.Format(" select StockQty - {0} from Stock where BranchId = @BranchId and ItemId = @ItemId", DetractNum));
            object flag = base.Context.GetScalar(SqlStrBld.ToString(), new SqlParameter[] {
                new SqlParameter("@BranchId", WareHouseId ?? ""),
                new SqlParameter("@ItemId", ItemId ?? "")
            });
            string strSql = @"select DISTINCT CombineId  from ItemCombineEntry where ItemId = @ItemId;";
            DataTable da = DbUtil.ConvertTable(base.Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? "") }));
            strSql = "";
            bool stockflag = false;
            if (da != null && da.Rows.Count > 0)
            {
                foreach (DataRow dr in da.Rows)
                {
                    // Stock of the combination itself, with a null column read as 0; the scalar is
                    // null only when no Stock row exists.
                    strSql = " SELECT Isnull(StockQty,0) FROM stock WHERE itemId = @ItemId AND BranchId = @BranchId";
                    object OBQty = base.Context.GetScalar(strSql, new SqlParameter[] {
                        new SqlParameter("@ItemId", dr["CombineId"].ToString()),
                        new SqlParameter("@BranchId", WareHouseId ?? "")
                    });
                    double CombineCount = 0;
                    // ItemQty is how many of this item one combination uses; row 0 of the result
                    // becomes CombineCount.
                    string BomSql = @"select  ItemQty  from ItemCombineEntry where ItemId = @ItemId and CombineId = @CombineId;";
                    DataTable ItemBom = DbUtil.ConvertTable(base.Context.GetRecordReader(BomSql, new SqlParameter[] {
                        new SqlParameter("@ItemId", ItemId ?? ""),
                        new SqlParameter("@CombineId", dr["CombineId"].ToString().Trim())
                    }));
                    if (ItemBom == null)
                    {
                        stockflag = false;
                    }
                    else
                    {
                        CombineCount = BaseUtil.VarToFloat(ItemBom.Rows[0]["ItemQty"]);
                    }
                    // A combination with no Stock row, or with negative stock, stops the loop as
                    // short.
                    if (OBQty != null && Convert.ToDecimal(OBQty) >= 0)
                    {
                        if (itemlist != null && itemlist.ContainsKey(dr["CombineId"].ToString().Trim()))
                        {
                            double item = itemlist[dr["CombineId"].ToString().Trim()];
                            SqlStrBld.Clear();
                            SqlStrBld.Append(String.Format(" select {1} - {0} from Stock where BranchId = @BranchId and ItemId = @ItemId", item, OBQty));
                            object flag1 = base.Context.GetScalar(SqlStrBld.ToString(), new SqlParameter[] {
                                new SqlParameter("@BranchId", WareHouseId ?? ""),
                                new SqlParameter("@ItemId", dr["CombineId"].ToString())
                            });
                            if (flag1 == null && item > 0)
                            {
                                stockflag = false;
                                break;
                            }
                            else if ((BaseUtil.VarToFloat(Convert.ToDecimal(flag1)) + BaseUtil.VarToFloat(Convert.ToDecimal(flag)) / CombineCount) >= 0)
                            {
                                stockflag = true;
                                continue;
                            }
                            else
                            {
                                stockflag = false;
                                break;
                            }

                        }
                        else if ((BaseUtil.VarToFloat(Convert.ToDecimal(OBQty)) + BaseUtil.VarToFloat(Convert.ToDecimal(flag)) / CombineCount) >= 0)
                        {
                            stockflag = true;
                            continue;
                        }
                        else
                        {
                            stockflag = false;
                            break;
                        }

                    }
                    else
                    {
                        stockflag = false;
                        break;
                    }
                }
            }

            // Same rule as the parent check: only a loop that covered every combination overrides
            // flag.
            if (stockflag == true)
            {
                return false;
            }
            if (flag == null)
                return true;
            else if (Convert.ToDecimal(flag) >= 0)
                return false;
            else
                return true;

        }
        /// <summary>
        /// Simpler shortage check: a missing warehouse or item counts as short, a graded child item
        /// is checked through its parent, and a single Stock query decides the result.
        /// </summary>
        public bool GetNoStockFlagD(string WareHouseId, string ItemId, double DetractNum)
        {
            //ItemId 可能存在两种情况：
            //1.子码ID
            //2.母码ID
            //WareHouseId 是供应链系统中的BranchId是供应链系统中 库房Id
            if (string.IsNullOrEmpty(WareHouseId) || string.IsNullOrEmpty(ItemId))
                return true;
            //判断是否预留子码商品
            string strSql = " select ParentId from Item where Id=@ItemId and len(Item.ParentId)>1 and Item.GradeItemFlag='1' ";
            // par is the ParentId only for items whose ParentId is longer than one character and
            // whose GradeItemFlag is '1'; other items get "" and keep their own id.
            string par = base.Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId) }) == null ? "" : base.Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId) }).ToString();
            //如果这个商品是子码，取母码计算库存
            if (!string.IsNullOrEmpty(par)) ItemId = par;
            StringBuilder SqlStrBld = new StringBuilder();
            // Matches the item's own Stock row, or rows of the ParentItemId of combinations with
            // CombineSplitFlag 2 that contain the item.
            SqlStrBld.Append(String.Format(@" select StockQty - {0} from Stock where BranchId = @BranchId and (ItemId = @ItemId 
                                             or ItemId in (select a.ParentItemId  from  ItemCombineEntry b left join
                                             ItemCombine a on a.Id=b.CombineId where a.CombineSplitFlag=2 and b.ItemId= @ItemId))", DetractNum));

            object flag = base.Context.GetScalar(SqlStrBld.ToString(), new SqlParameter[] {
                new SqlParameter("@BranchId", WareHouseId),
                new SqlParameter("@ItemId", ItemId)
            });
            // No row means short; a remainder of zero or more does not, e.g. stock 5 and
            // DetractNum 5 give 0 and return false.
            if (flag == null)
                return true;
            else if (Convert.ToDecimal(flag) >= 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Returns name, type name, length and nullability of each column of a dbo table, or null
        /// for an empty name; the name is bound as a parameter and prefixed with 'dbo.' inside the
        /// SQL.
        /// </summary>
        public IDataReader GetTableInfoByName(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                return null;
            }

            string strSql = @"select a.name as ColumnName, b.name as TypeName,
                  a.length as MaxLength,a.isnullable as AllowNull from dbo.syscolumns a, systypes b
                   where a.xtype = b.xtype and id=object_id('dbo.' + @TabName)";

            return base.Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@TabName", tabName) });
        }
        /// <summary>
        /// 执行拼装好的SQL语句
        /// </summary>
        /// <param name="SqlStr">SQL语句</param>
        public void ExecuteSQL(StringBuilder SqlStr)
        {
            // Caller-built SQL runs unchanged.
            base.Context.Execute(SqlStr.ToString());
        }
        /// <summary>
        /// 执行拼装好的SQL语句
        /// </summary>
        /// <param name="SqlStr">SQL语句</param>
        public IDataReader ExecuteSQLForTable(StringBuilder SqlStr)
        {
            // The caller owns the returned reader.
            return base.Context.GetRecordReader(SqlStr.ToString());
        }
        public void ExcuteSql(string sql)
        {
            base.Context.Execute(sql);
        }

        public bool IsExistId(string sourceTable, string key, string id)
        {
            bool OperResult = false;
            // Table and column names are formatted into the text and only the value is a
            // parameter; a null scalar leaves the result false, and any count above zero gives
            // true.
            string strSql = string.Format(@"select count(*) FROM {0} WHERE {1}=@Id", sourceTable, key);
            object _obj = base.Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") });
            if (_obj != null)
            {
                OperResult = Convert.ToInt32(_obj) == 0 ? false : true;
            }
            return OperResult;
        }
        #region 按分部过滤数据
        /// <summary>
        /// 按分部过滤数据
        /// </summary>
        /// <param name="sheetId"></param>
        public string GetTableBranchFileName(string sheetId)
        {
            // Picks the branch column used to filter a sheet's table by branch. The lists differ
            // from GetBranchAndStage: StockLimit (ST) uses OperBranchId and
            // DeliveryReturnReceiving (DP) uses DCBranchId here, while Distribution stays on
            // BranchId.
            string ColumnName = "BranchId";
            string tableName = GetTableNameBySheetId(sheetId);
            if ((tableName == "AlliedShopSettle")
                || (tableName == "CustSettle")
                || (tableName == "SupSettle")
                || (tableName == "InquiryForm")
                || (tableName == "PriceAdjust")
                || (tableName == "PurchasePriceAdjust")
                || (tableName == "Promotion")
                || (tableName == "PromotionCancel")
                || (tableName == "LeagueBranchAdjustPrice")
                || (tableName == "LeagueGradeAdjustPrice")
                || (tableName == "StockLimit")
                || (tableName == "LoadingSingle")
                )
            {
                ColumnName = "OperBranchId";
            }
            if ((tableName == "Delivery")
                || (tableName == "DeliveryReturnReceiving")
                || (tableName == "DeliveryReturnStock")
                )
            {
                ColumnName = "DCBranchId";
            }
            return ColumnName;
        }
        #endregion

        /// <summary>
        /// 判断数据库类型
        /// </summary>
        public bool IsSaaS()
        {
            // In LIKE the underscore matches any one character, so this counts databases named
            // pelmera, then any single character, then exactly eleven digits; one match makes the
            // result true.
            string sql = "select count(1) RowsCount from sys.databases where name like 'pelmera_[0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9]' ";
            if (BaseUtil.VarToInt(base.Context.GetScalar(sql)) <= 0)
                return false;
            return true;
        }

        #region 查询报表权限以及报表选用和提示方面的用途
        public IDataReader GetDictTable(string dictType, string filter)
        {
            // filter is appended as raw SQL after an and, so any column in it must use the alias
            // a.
            string sql = " select a.OptionId,a.OptionName from DictTable a where a.DictType=@DictType";
            if (!string.IsNullOrEmpty(filter))
                sql += " and " + filter;
            return base.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@DictType", dictType ?? "") });
        }
        #endregion

        #region 支持不同类型报表需求 2018-07-30
        /// <summary>
        /// 表页-获取关联报表名字集合
        /// </summary>
        /// <param name="sysReportId">报表ID</param>
        public string QueryPage_GetRelatedReports(string sysReportId)
        {
            // Gathers reports related to this one in either direction and joins them as Id=Name
            // pairs separated by ';', with STUFF removing the leading ';', e.g. two reports give
            // "R1=Sales;R2=Stock". The second union branch returns AReportId under the first
            // branch's column name BReportId, so the join always reaches the other report.
            string sqlstr = @"
select STUFF((
select ';'+b.Id+'='+b.Name from
(
select a.Id,a.BReportId from SysReportRelated a where a.AReportId=@SysReportId union 
select a.Id,a.AReportId from SysReportRelated a where a.BReportId=@SysReportId
) a
left join SysReport b on a.BReportId=b.Id order by a.Id
for xml path('')),1,1,'')";
            return BaseUtil.VarToStr(base.Context.GetScalar(sqlstr, new SqlParameter[] { new SqlParameter("@SysReportId", sysReportId ?? "") }));
        }
        #endregion
    }
}
