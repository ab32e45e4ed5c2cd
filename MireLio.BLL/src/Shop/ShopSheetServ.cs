/*
 * Static data-access helpers for shop sheets, stock queries and head-office downloads. Most
 * methods name a stored procedure or build SQL text, pass it to Db, and return the DataSet,
 * DataTable or number that comes back, rethrowing any exception. Methods with inputs add their
 * parameters to Db before the call. The flow-id methods also read a MaxFlowId output back into
 * outFlowId afterwards. ResetTransFlag sends a comma-separated id list in batches of 200, and
 * SetDelivery writes each delivery inside its own BeginTrans/CommitTrans block. The query methods
 * put caller text into SQL literals after EscapeSqlText doubles its single quotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Quanerel.Core;
using ElleRio.Sheet;

namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ : BaseServ
    {

        /// <summary>
        /// Passes the procedure name WCF_Pr_Get_TransferInternal to Db.GetDateSet and returns its
        /// DataSet. No parameters are added here. The Get methods down to GetStorePay share this
        /// shape and differ only in the procedure name.
        /// </summary>
        public static DataSet GetTransferInternal()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_TransferInternal");
            }
            catch (Exception ex)
            {
                // A failure from Db propagates to the caller, so a failed call never returns the
                // initial null ds.
                throw ex;
            }
            return ds;

        }

        public static DataSet GetCombineSplit()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_CombineSplit");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetDeliveryReceiving()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_DeliveryReceiving");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetDeliveryReturning()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_DeliveryReturning");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetEnquiryRequest()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_EnquiryRequest");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetJMDRetail()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_JMDRetail");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetStockAdjust()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_StockAdjust");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// The procedure name has a Brief prefix here, WCF_Pr_Get_BriefStocktaking, so it does not
        /// follow the Get&lt;Name&gt; to WCF_Pr_Get_&lt;Name&gt; pattern of the other methods.
        /// </summary>
        public static DataSet GetStocktaking()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_BriefStocktaking");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;

        }

        public static DataSet GetTransferIn()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_TransferIn");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetTransferOut()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_TransferOut");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        public static DataSet GetStorePay()
        {
            DataSet ds = null;
            try
            {
                ds = Db.GetDateSet("WCF_Pr_Get_StorePay");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        #region 清除传输标记

        /// <summary>
        /// Calls WCF_Pr_Reset_TransFlag for every id in a comma-separated list. Full batches of 200
        /// ids go first, then one call carries the remainder. Each id in a batch is followed by a
        /// comma, so the procedure receives strings like "A,B,C," with a trailing comma, together
        /// with the unchanged tableName.
        /// </summary>
        public static void ResetTransFlag(string sheetId, string tableName)
        {
            try
            {
                // A null sheetId throws here and is rethrown. An empty string splits into one
                // empty element, which the next check turns into an early return.
                string[] sheetIds = sheetId.Split(',');

                // Returns before any Db call when the first element is empty, which happens for an
                // empty sheetId or one that begins with a comma.
                if (sheetIds.Length == 0 || BaseUtil.VarToStr(sheetIds[0]) == "" || BaseUtil.VarToStr(sheetIds[0]) == ",")
                {
                    return;
                }

                string tmpId = string.Empty;
                //Oracle IN限制1000
                int count = sheetIds.Length / 200;
                // Index where the remainder starts. It stays 0 when there are fewer than 200 ids,
                // so the whole list then goes to the final call alone.
                int newCount = 0;
                // Worked example: 450 ids give count = 2. The batches cover indexes 0-199 and
                // 200-399, newCount ends at 400, and the final call carries the last 50 ids.
                for (int j = 0; j < count; j++)
                {
                    tmpId = string.Empty;
                    for (int i = j * 200; i < (j + 1) * 200; i++)
                    {
                        tmpId = tmpId + sheetIds[i] + ",";
                    }
                    // Parameters are cleared before each batch because the same SheetId and
                    // TableName names are added again for every call.
                    Db.ClearParameters();
                    Db.AddStrP("SheetId", tmpId);
                    Db.AddStrP("TableName", tableName);
                    Db.ExecByOracle("WCF_Pr_Reset_TransFlag");
                    newCount = (j + 1) * 200;
                }
                //不够200的部分
                tmpId = string.Empty;
                // When the id count is an exact multiple of 200, such as 400, this loop adds
                // nothing and tmpId stays empty.
                for (int i = newCount; i < sheetIds.Length; i++)
                {
                    tmpId = tmpId + sheetIds[i] + ",";
                }

                Db.ClearParameters();
                // The empty check comes after ClearParameters, so an exact multiple of 200 ends
                // with cleared parameters and no extra call.
                if (tmpId == string.Empty)
                {
                    return;
                }
                Db.AddStrP("SheetId", tmpId);
                Db.AddStrP("TableName", tableName);
                Db.ExecByOracle("WCF_Pr_Reset_TransFlag");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike ResetTransFlag, this passes sheetId as one parameter with no splitting or
        /// batching. It adds Key as a third parameter and calls WCF_Pr_Reset_TransDate without
        /// calling Db.ClearParameters first.
        /// </summary>
        public static void ResetTransDate(string sheetId, string tableName, string key)
        {
            try
            {
                Db.AddStrP("SheetId", sheetId);
                Db.AddStrP("TableName", tableName);
                Db.AddStrP("Key", key);
                Db.ExecByOracle("WCF_Pr_Reset_TransDate");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion


        #region 下载总部配送单数据到分店

        /// <summary>
        /// Sends each delivery header to Sap_Pr_Trans_Delivery and reads back the P_SheetId output.
        /// For a new sheet id it then writes the lines, sets the approval fields on the Delivery
        /// row and calls Dm_Pr_Approve_Delivery. successList gains only deliveries whose block
        /// reached CommitTrans. An exception rolls back the current delivery and ends the loop,
        /// leaving earlier deliveries committed and later ones untouched.
        /// </summary>
        public static void SetDelivery(List<DeliveryEntity> list, ref List<DeliveryEntity> successList)
        {

            foreach (var delivery in list)
            {
                try
                {
                    Db.BeginTrans();

                    Db.ClearParameters();
                    // Header ids and Amount pass through BaseUtil.VarToStr and VarToFloat, while
                    // OperDate, Memo, ShipType, ExpressOrder and Type are added as they stand.
                    Db.AddStrP("P_SAPDocEntry", BaseUtil.VarToStr(delivery.SAPDocEntry));
                    Db.AddStrP("P_DCBranchId", BaseUtil.VarToStr(delivery.DCBranchId));
                    Db.AddStrP("P_BranchId", BaseUtil.VarToStr(delivery.BranchId));
                    Db.AddStrP("P_VoucherId", BaseUtil.VarToStr(delivery.VoucherId));

                    Db.AddFloatP("P_Amount", BaseUtil.VarToFloat(delivery.Amount));
                    Db.AddDateP("P_OperDate", delivery.OperDate);
                    Db.AddStrP("P_Memo", delivery.Memo);
                    Db.AddStrP("P_ShipType", delivery.ShipType);
                    Db.AddStrP("P_ExpressOrder", delivery.ExpressOrder);
                    // delivery.Type is sent as P_Flag here and again on every line, so the header
                    // and its lines carry the same flag.
                    Db.AddStrP("P_Flag", delivery.Type);
                    // P_SheetId is declared as an output before ExecByOracle, and its value is
                    // read only after that call returns.
                    Db.AddStrPOut("P_SheetId");
                    Db.ExecByOracle("Sap_Pr_Trans_Delivery");
                    // Three outcomes follow from this string. Empty means roll back, the text
                    // "exists" skips lines and approval but still commits, and any other value is
                    // used as the new sheet id.
                    string detailsheetId = BaseUtil.VarToStr(Db.GetOutPValue("P_SheetId"));

                    Db.ClearParameters();
                    // An empty sheet id rolls back and leaves the delivery out of successList
                    // without throwing, so the loop moves on to the next delivery.
                    if (detailsheetId != "")
                    {
                        if (detailsheetId != "exists")
                        {
                            // A null Details list would throw in the foreach below and roll this
                            // delivery back.
                            List<DeliveryEntryEntity> deliveryLines = delivery.Details;

                            // Line sequence starts at 1 and follows the order of delivery.Details;
                            // three lines get 1, 2 and 3.
                            int Sequence = 1;
                            foreach (DeliveryEntryEntity tmpitem in deliveryLines)
                            {
                                // Parameters are cleared per line so only this line's values reach
                                // Sap_Pr_Trans_DeliveryEntry.
                                Db.ClearParameters();
                                Db.AddStrP("P_SheetId", BaseUtil.VarToStr(detailsheetId));
                                Db.AddIntP("P_Sequence", Sequence);
                                Db.AddStrP("P_ItemId", tmpitem.ItemId);
                                Db.AddFloatP("P_ActualQty", tmpitem.ActualQty);
                                Db.AddFloatP("P_ActualPrice", tmpitem.ActualPrice);
                                Db.AddStrP("P_Memo", tmpitem.Memo);
                                Db.AddFloatP("P_UnitFactor", tmpitem.Factor);
                                Db.AddStrP("P_Flag", delivery.Type);
                                Db.ExecByOracle("Sap_Pr_Trans_DeliveryEntry");
                                Sequence++;
                            }


                            Db.ClearParameters();

                            // The approval fields are set with SQL text only after all lines are
                            // written. The id is quoted through SqlUtil.GetSQLValue.
                            string strSql = "update Delivery set ApproveFlag='1',ApproveOper='9001',ApproveDate=getdate() where Id=" + SqlUtil.GetSQLValue(detailsheetId);
                            Db.Exec(strSql, 30);

                            // Dm_Pr_Approve_Delivery is called through Db.GetDataSet with a
                            // Hashtable holding only SheetId, after the Delivery row update. Its
                            // result is not kept.
                            Hashtable htChecksheet = new Hashtable();
                            htChecksheet["SheetId"] = detailsheetId;
                            Db.GetDataSet(htChecksheet, "Dm_Pr_Approve_Delivery");
                        }

                        // Commit runs both for a new sheet and for "exists", so a delivery that
                        // already exists is still added to successList.
                        Db.CommitTrans();
                        successList.Add(delivery);
                    }
                    else
                    {
                        Db.RollBackTrans();
                    }

                }
                catch (Exception ex)
                {
                    // This rollback covers the header, lines and approval of the current delivery.
                    // The rethrow ends the foreach, so the remaining deliveries in list are not
                    // attempted.
                    Db.RollBackTrans();
                    throw ex;
                }

            }

        }

        #endregion

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; O'Neil
        /// becomes O''Neil, and null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 门店库存查询
        /// </summary>
        public static DataTable GetBranchStock(string ItemId, string BranchId)
        {
            // WHERE 1=1 lets each optional filter below be appended with a leading "and". The
            // result has two Id and two Name columns, from Item and from Branch.
            DataTable dt = null;
            try
            {
                string strSql = string.Format(@"SELECT Item.Id
		                                                ,Item.Name
		                                                ,Branch.Id
		                                                ,Branch.Name
		                                                ,Stock.StockQty
		                                                 FROM Stock
		                                                INNER JOIN Branch ON Stock.BranchId = Branch.Id
		                                                INNER JOIN Item ON Stock.ItemId = Item.Id
		                                                     WHERE 1=1 ", ItemId, BranchId);
                // An empty ItemId adds no item filter. A non-empty one matches as a substring of
                // Item.Id or Item.ParentId, so "12" matches 0120 and 3312. A null ItemId throws
                // here.
                if (ItemId.Length > 0)
                {
                    strSql += " and (Item.Id like '%" + EscapeSqlText(ItemId) + "%' or  Item.ParentId like '%" + EscapeSqlText(ItemId) + "%') ";
                }
                // Unlike the item filter, the branch is matched exactly.
                if (BranchId.Length > 0)
                {
                    strSql += " and Branch.Id='" + EscapeSqlText(BranchId) + "' ";
                }

                dt = Db.GetTable(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        #region 库存查询

        /// <summary>
        /// 库存查询
        /// </summary>
        /// <param name="filter">数量过滤符（"=","<>",">","<",">=","<="）</param>
        /// <param name="qty">库存数量</param>
        public static DataSet GetStock(string OperId, string ItemId, string ItemBarcode, string ItemName, string BranchId,string PosBranch, string filter, string qty)
        {
            // Selects stock rows joined to branch, item and unit, excluding items whose ItemStatus
            // is '2'. RetailPrice comes from ItemBranch when a branch row exists and from Item
            // otherwise. ShelfInfo is the first matching shelf entry for that item and branch,
            // formatted as name:sections节layers层.
            DataSet ds = null;
            try
            {
                string strSql = @"SELECT  B.Id as BranchId
                                      ,B.Name as BranchName
                                      ,C.Id as ItemId
                                      ,C.Barcode as ItemBarcode
                                      ,C.Name as ItemName
                                      ,U.Name as UnitName
                                      ,A.StockQty as StockQty
                                      ,case when d.RetailPrice is null then c.RetailPrice else d.RetailPrice end as RetailPrice
                                      ,(select top 1 ItemShelf.Name+':'+convert(varchar(10),ItemShelfEntry.SectionQty)+'节'
                                        +convert(varchar(10),ItemShelfEntry.LayerQty) +'层'
                                        from  ItemShelfEntry left join ItemShelf 
                                        on ItemShelfEntry.ItemShelfId=ItemShelf.Id where itemid=A.ItemId and ItemShelf.BranchId=A.BranchId) as ShelfInfo
                                 FROM Stock A
		                   INNER JOIN Branch B ON A.BranchId=B.Id
		                   INNER JOIN Item C ON A.ItemId=C.Id
                           INNER JOIN Unit U ON C.UnitId = U.Id
                           left JOIN ItemBranch d ON A.BranchId=d.BranchId and A.ItemId=d.ItemId
                           
                                WHERE  C.ItemStatus!='2' ";
                double parsedQty = 0;
                // The quantity filter is added only when filter is one of the six listed operators
                // and qty parses as a double. Filter ">" with qty "5" appends "and A.StockQty >5",
                // while filter "!=" or qty "abc" add nothing.
                if ((new string[] { "=", "<>", ">", "<", ">=", "<=" }).Contains(filter)
                    && !String.IsNullOrEmpty(qty) && double.TryParse(qty, out parsedQty))
                {
                    strSql = strSql + " and A.StockQty " + filter + qty;
                }

                if (ItemId.Length > 0)
                {
                    strSql = strSql + " and (c.Id like '%" + EscapeSqlText(ItemId) + "%' or  c.ParentId like '%" + EscapeSqlText(ItemId) + "%') ";
                }
                if (ItemBarcode.Length > 0)
                {
                    // A barcode matches as a substring of either the item's own Barcode or any row
                    // for that item in ItemBarcode.
                    strSql = strSql + " and (c.Barcode like '%" + EscapeSqlText(ItemBarcode) + "%' or c.id in (select ItemId from ItemBarcode where Barcode like '%" + EscapeSqlText(ItemBarcode) + "%')) ";
                }
                if (ItemName.Length > 0)
                {
                    strSql = strSql + "and c.Name like '%" + EscapeSqlText(ItemName) + "%' ";
                }
                // A given BranchId is passed through BaseUtil.DecodeKeyAsStr and then matched
                // exactly. With no BranchId, the query covers PosBranch plus the branches listed
                // for it in AroundBranchSetting.
                if (BranchId.Length > 0)
                {
                    strSql = strSql + " and b.Id='" + EscapeSqlText(BaseUtil.DecodeKeyAsStr(BranchId)) + "'  ";
                }
                else
                {
                    // Both {0} placeholders take the escaped PosBranch. The AroundBranchSetting
                    // lookup uses the branch's ParentId when its Property is '9', and its own Id
                    // otherwise.
                    strSql += string.Format(@"  and ( B.Id in(           
                                                         select b.AroundBranchId  
			                                        from Branch a
		                                      inner join AroundBranchSetting b on (case a.Property when '9' then ParentId else a.Id end) = b.BranchId
						                                  where a.Id =  '{0}'
				                                  ) or B.Id='{0}' )  ", EscapeSqlText(PosBranch));
                }

                // This SQL text goes to Db.GetDateSetByText, while the procedure-name methods
                // above use Db.GetDateSet.
                ds = Db.GetDateSetByText(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion 

        #region 查询某个商品的库存数量

        /// <summary>
        /// 查询某个商品的库存数量
        /// </summary>
        public static double GetItemStock(string ItemId, string branchId)
        {
            // Returns 0 when no row matches and otherwise the first row's StockQty. The join maps
            // an item to its ParentId when it has one, so item C with ParentId P reads the Stock
            // row of P.
            double qty = 0;
            try
            {
                string strSql = string.Format(
                        @"SELECT StockQty FROM Stock
			                              INNER JOIN Item ON Stock.ItemId = ISNULL(Item.ParentId , Item.Id)
			                              INNER JOIN Branch ON Stock.BranchId = Branch.Id
			                                   WHERE Item.Id = '{0}'  AND Branch.Id='{1}'", EscapeSqlText(ItemId), EscapeSqlText(branchId));

                DataTable dt = Db.GetTable(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    qty = BaseUtil.VarToFloat(dt.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return qty;
        }
        #endregion 

        #region 取得商品成本价
        public static double GetItemBranchCostPrice(string ItemId, string branchId)
        {
            // The SQL first replaces the id with a non-empty ParentId. If that id is an entry of
            // an ItemCombine whose CombineSplitFlag is '2', the combine's ParentItemId replaces it
            // again. It then returns Stock.CostPrice for that id and branch when a stock row
            // exists, else the item's PurchasePrice or 0.
            double qty = 0;
            try
            {
                string strSql = string.Format(
                        @"DECLARE @ItemId VARCHAR(20)
                                    SELECT @ItemId=  (CASE WHEN ISNULL(ParentId,'') <> '' THEN ParentId else id END ) FROM item WHERE id = '{0}'
                                    DECLARE @ParentItemId CHAR(20) = ''
                                    SELECT @ParentItemId = ic.ParentItemId
                                    FROM   ItemCombineEntry ice 
                                         INNER JOIN ItemCombine ic on ic.Id = ice.CombineId  and ice.ItemId =@ItemId  and ic.CombineSplitFlag = '2'  
                                    IF ISNULL(@ParentItemId,'') <> ''
                                    BEGIN  SET @ItemId = @ParentItemId END 					  

                                    IF EXISTS (SELECT 1 FROM dbo.Stock WHERE ItemId = @ItemId  AND BranchId='{1}')	
                                    begin							  
	                                    SELECT  CostPrice FROM Stock WHERE ItemId = @ItemId  AND BranchId='{1}'
                                    END
                                    ELSE BEGIN
	                                    SELECT ISNULL(PurchasePrice,0) FROM item WHERE id = @ItemId
                                    end ", EscapeSqlText(ItemId), EscapeSqlText(branchId));

                DataTable dt = Db.GetTable(strSql);
                // The variable named qty holds a price here. An unknown item id leaves @ItemId
                // null, so the PurchasePrice select returns no row and the method returns 0.
                if (dt != null && dt.Rows.Count > 0)
                {
                    qty = BaseUtil.VarToFloat(dt.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return qty;
        }
        #endregion


        #region 检查单时效性检查

        /// <summary>
        /// 时效性检查
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="operDate">操作日期</param>
        public static DataSet GetSheet(string sheetType, string operDate)
        {
            // operDate is passed as a string parameter to WCF_Pr_Get_CheckSheet along with
            // sheetType.
            DataSet ds = null;
            try
            {
                Db.AddStrP("SheetType", sheetType);
                Db.AddStrP("OperDate", operDate);
                ds = Db.GetDateSet("WCF_Pr_Get_CheckSheet");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion


        #region 推荐组合包

        #region 获取已生效的推荐组合包
        /// <summary>
        /// 获取已生效的推荐组合包
        /// </summary>
        /// <param name="branchId">门店编号</param>
        public static DataSet GetEffectRecommendPackage(string branchId)
        {
            // Uses Db.GetDateSetBySql, the call also used by the flow-id methods below, with
            // BranchId as the only parameter.
            DataSet ds = null;
            try
            {
                Db.AddStrP("BranchId", branchId);
                ds = Db.GetDateSetBySql("WCF_Pr_Get_EffectRecommendPackage");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion

        #region 获取推荐组合变动的推荐组合包
        /// <summary>
        /// 获取推荐组合变动的推荐组合包
        /// </summary>
        /// <param name="branchId">门店编号</param>
        public static DataSet GetRecommendPackage(int flowId, out int outFlowId, string branchId)
        {
            // Sends the caller's flowId and branchId and declares MaxFlowId as an integer output.
            // It reads that output into outFlowId only after GetDateSetBySql returns. If the call
            // throws, the exception propagates before outFlowId is assigned.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddStrP("BranchId", branchId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_RecommendPackage");
                // The same FlowId-in, MaxFlowId-out pattern repeats in GetPromotion,
                // GetEnquiryTemplate, GetRechargeSchemeManage and both branch-scope methods.
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion

        #endregion

        #region 特价商品
        /// <summary>
        /// 获取已生效、未结束的特价商品
        /// </summary>
        /// <returns>特价商品</returns>
        public static DataSet GetPromotion(int flowId, out int outFlowId, string branchId)
        {
            // Same shape as GetRecommendPackage, with the procedure WCF_Pr_Get_Promotion.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddStrP("BranchId", branchId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_Promotion");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion

        #region 询价模版
        /// <summary>
        /// 获取询价模板
        /// </summary>
        public static DataSet GetEnquiryTemplate(int flowId, out int outFlowId)
        {
            // Takes no branch parameter, only FlowId in and MaxFlowId out.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_EnquiryTemplate");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion

        #region 充值方案
        /// <summary>
        /// 获取充值方案
        /// </summary>
        public static DataSet GetRechargeSchemeManage(int flowId, out int outFlowId, string branchId)
        {
            // Same in/out shape as GetPromotion, with BranchId and the procedure
            // WCF_Pr_Get_RechargeSchemeManage.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddStrP("BranchId", branchId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_RechargeSchemeManage");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion

        #region 获取充值方案明细
        /// <summary>
        /// 获取充值方案明细
        /// </summary>
        public static DataTable SelectRechargeSchemeEntity(string SchemeId)
        {
            // Returns every RechargeSchemeEntry column plus the item's Name as ItemName, for
            // entries whose SheetId equals SchemeId.
            DataTable dt = null;
            try
            {
                string strsql = string.Format("select a.*, b.Name ItemName from RechargeSchemeEntry a inner join Item b on a.ItemId = b.Id where SheetId = '{0}'", EscapeSqlText(SchemeId));
                dt = Db.GetTable(strsql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The table is given a fixed name after the try block. If Db.GetTable returned null,
            // this line would throw a NullReferenceException.
            dt.TableName = "SelectRechargeSchemeEntity";
            return dt;
        }
        #endregion

        /// <summary>
        /// 通过充值方案编号获取充值赠送活动送几件商品
        /// </summary>
        public static int GetPresentGiftsById(string Id)
        {
            // Defaults to 1, and any value that BaseUtil.VarToInt turns into 0 or less keeps that
            // default. PresentGifts 3 returns 3, while 0 returns 1.
            int value = 1;
            try
            {
                int present = BaseUtil.VarToInt(Db.GetScalar("select PresentGifts from RechargeScheme where Id=" + SqlUtil.GetSQLValue(Id)));
                if (present > 0)
                {
                    value = present;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return value;
        }

        #region 获取门店管理范围
        /// <summary>
        /// 获取门店管理范围
        /// </summary>
        public static DataSet GetBranchManageScope(int flowId, out int outFlowId)
        {
            // FlowId in, MaxFlowId out, with the procedure WCF_Pr_Get_BranchManageScope and no
            // branch parameter.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_BranchManageScope");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion

        #region 获取获取门店管理范围明细
        /// <summary>
        /// 获取获取门店管理范围明细
        /// </summary>
        public static DataSet GetBranchManageScopeEntry(int flowId, out int outFlowId)
        {
            // Mirrors GetBranchManageScope but calls WCF_Pr_Get_BranchManageScopeEntry, with its
            // own MaxFlowId returned through outFlowId.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_BranchManageScopeEntry");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        #endregion
    }
}
