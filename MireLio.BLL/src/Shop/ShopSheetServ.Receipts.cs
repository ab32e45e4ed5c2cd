/*
 * Handles the database side of retail receipts through the shared static Db helper. It records a
 * picked-up retail order and its payments in one transaction, refunds VIP stored value, and finds
 * the highest existing receipt and recharge sheet numbers. It also reads schema and setting
 * values, collects changed item ids, loads retail, O2O and full receipt data, and saves
 * non-business income rows and coupon sales. Stored-procedure calls depend on the parameters
 * queued on Db just before them with AddStrP, AddIntP and similar calls. Text SQL is built with
 * string.Format, with values passed through EscapeSqlValue and table names through
 * QuoteSqlIdentifier. Write paths wrap their statements in Db.BeginTrans and CommitTrans and call
 * RollBackTrans on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ElleRio.Sheet;
using Quanerel.Core;
using System.Collections;
using ElleRio;

namespace MireLio.BLL.Shop
{
    /// <summary>
    /// 小票列表
    /// </summary>
    public partial class ShopSheetServ : BaseServ
    {
        /// <summary>
        /// Marks a retail order as shipped, records its payment or a VIP spending message, and
        /// approves the pick-up sheet through Rm_Pr_Approve_Indent_sale. It returns "1" when the
        /// transaction commits. On any exception it rolls back and returns that exception's
        /// message.
        /// </summary>
        public static string InsertRetailPayInfoByPick(RetailEntity entity, string ReceiveBranchId, bool isSendMsg = false, string SendMsg = "")
        {
            string res = "0";
            try
            {
                // Every Db call from here to CommitTrans shares one transaction, so a failure in
                // the approval procedure also undoes the state update and the payment rows written
                // through Db.
                Db.BeginTrans();

                //更新零售订单出货状态为已出货
                BaseInfoServ.UpdateIndentState(entity.Id, "1", entity);
                //插入零售小票支付明细
                if (entity.RetailPayDetails != null)
                {
                    // When payment details are present, InsertPayInfo handles them and receives
                    // SendMsg. The VIP message branch below runs only when the entity has no
                    // payment list.
                    InsertPayInfo(entity, SendMsg);
                }
                else
                {
                    // This inner try is separate from the outer one. A failure while writing the
                    // VIP message is only logged asynchronously, so it never rolls back the
                    // pick-up itself.
                    try
                    {
                        // The message is written only when the caller asks for it and the receipt
                        // is tied to a VIP.
                        if (isSendMsg && !string.IsNullOrEmpty(entity.VipId))
                        {
                            double balance = 0;
                            string cardType = string.Empty;
                            string openId = string.Empty;
                            string cmd = string.Empty;
                            string queryStr = "select EncryptBalance,CardFlag,VipClsId,Other3 from Vip where Id=" + SqlUtil.GetSQLValue(entity.VipId);
                            DataTable tab = Db.GetDateSetByText(queryStr).Tables[0];
                            // Exactly one Vip row must match. With zero or several rows, balance
                            // stays 0 and openId stays empty, so the check below skips the insert.
                            if (tab.Rows.Count == 1)
                            {
                                // The balance is stored encrypted, so it is decrypted with
                                // StreamUtil.Decrypt before being converted to a number. cardType
                                // is read from the VipClsId column, and openId from Other3.
                                balance = BaseUtil.VarToFloat(StreamUtil.Decrypt(BaseUtil.VarToStr(tab.Rows[0]["EncryptBalance"]), "12345679"));
                                cardType = BaseUtil.VarToStr(tab.Rows[0]["VipClsId"]);
                                openId = BaseUtil.VarToStr(tab.Rows[0]["Other3"]);
                            }
                            if (!string.IsNullOrEmpty(openId))
                            {
                                // Placeholder {3} is used twice, so both BranchName and BranchNo
                                // receive the branch id. Amount and balance go in unquoted as
                                // numbers. The row is written with type 'Cost' and status 0.
                                cmd =
                                    string.Format(
                                        @" insert into kmmicro_t_vip_message(ID,Type,CardNo,CardType,Amount,BranchName,BranchNo,CreateTime,Status,Memo,OrderId,Balance,OpenId)
                                values (NEWID(),'Cost','{0}','{1}',{2},'{3}','{3}',getdate(),0,'{7}','{4}',{5},'{6}');",
                                        EscapeSqlValue(entity.VipId), EscapeSqlValue(cardType), entity.Amount, EscapeSqlValue(entity.BranchId), EscapeSqlValue(entity.Id), balance, EscapeSqlValue(openId), EscapeSqlValue(SendMsg));
                                Db.Exec(cmd);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        LogConfig.LogHelper.SetErrorLogAsync(e);
                    }
                }

                //更新提货单为已提货状态
                Hashtable ht = new Hashtable();
                ht["SheetId"] = entity.Id;
                ht["VoucherIdByRetail"] = entity.VoucherId;
                ht["ExtractBranchId"] = ReceiveBranchId;
                Db.GetDataSet(ht, "Rm_Pr_Approve_Indent_sale");
                // res is set before CommitTrans, so if the commit throws, the catch block replaces
                // it with the error message.
                res = "1";
                Db.CommitTrans();
            }
            catch (Exception ex)
            {
                Db.RollBackTrans();
                res = ex.Message;
            }
            return res;
        }

        /// <summary>
        /// 根据退货单据类型修改 退货单状态
        /// </summary>
        /// <param name="ReturnAmtIdNum">退货SheetId</param>
        public static void UpdateStateByReturnId(string ReturnAmtIdNum)
        {
            // Delegates to BaseInfoServ and rethrows any exception to the caller.
            try
            {
                BaseInfoServ.UpdateStateByReturnId(ReturnAmtIdNum);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 退会员储值
        /// </summary>
        public static void ReturnSmallChangeByVipId(string vipId, double SmallChange, string OperId, string BranchId)
        {
            // Works out the VIP's remaining stored value after a refund and passes both the plain
            // and the encrypted result to the stored procedure. It does not update the Vip row
            // itself.
            try
            {

                // Reads the encrypted SmallChange, decrypts it, subtracts the refund and rounds
                // through an "f2" string. For example, a stored 100.50 minus 20.123 gives 80.377,
                // which is formatted as "80.38" and parsed back to 80.38.
                double newEncrypt = BaseUtil.VarToFloat((BaseUtil.VarToFloat(StreamUtil.Decrypt(BaseUtil.VarToStr(Db.GetScalar("select SmallChange from Vip where Id=" + SqlUtil.GetSQLValue(vipId))), "12345679")) - SmallChange).ToString("f2"));

                // The new balance is also encrypted, so the procedure receives it in the same
                // encrypted form that the column stores.
                string EncTextVipEncrypt = StreamUtil.Encrypt(newEncrypt.ToString(), "12345679");

                // These parameters are queued on the shared Db object and consumed by the
                // ExecByOracle call below. Their names must match the procedure's parameters.
                Db.AddStrP("vipId", vipId);
                Db.AddFloatP("SmallChange", SmallChange);
                Db.AddFloatP("BalanceSmallChange", newEncrypt);
                Db.AddStrP("BalanceSmallChangeStr", EncTextVipEncrypt);
                Db.AddStrP("OperId", OperId);
                Db.AddStrP("BranchId", BranchId);

                Db.ExecByOracle("WCF_Pr_Vip_ReturnSmallChange");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据门店ID 日期得到零售小票最大ID
        /// </summary>
        public static string GetSheetIdServ(string key)
        {
            // The key must hold at least three ';'-separated parts: branch, date and time code.
            // Fewer parts cause an index exception.
            string[] keys = key.Split(';');
            string branch = keys[0];
            string dates = keys[1];
            string timeStr = keys[2];
            string sheetId = "";

            // Unions two rows: the Id with the latest OperDate, and max(Id). Both are filtered by
            // 'RT' + branch + six free characters + time code + four free characters, and by the
            // six characters from position 6 being no greater than the given date.
            string selectSheetIdSql =
            string.Format(
                @" select * from (select top 1 (Id)
                                            from Retail 
                                             where Id like 'RT{0}______{1}____%' 
                                                   and SUBSTRING(Id,6,6) <='{2}' order by OperDate desc) a
                                            union all 
                                             select max(Id) as Id
                                              from Retail 
                                             where Id like 'RT{0}______{1}____%' 
                                                   and SUBSTRING(Id,6,6) <='{2}' 
                                            ", EscapeSqlValue(branch), EscapeSqlValue(timeStr), EscapeSqlValue(dates));

            // The length filter is appended after the second SELECT's WHERE, so it narrows only
            // the max(Id) row. A one-character time code demands 16-character Ids, and a
            // two-character code demands 17. Other lengths get no filter.
            if (timeStr.Length == 1)
            {
                selectSheetIdSql += " and len(LTRIM(RTRIM( Id ))) =16  ";
            }
            if (timeStr.Length == 2)
            {
                selectSheetIdSql += " and len(LTRIM(RTRIM( Id ))) =17  ";
            }
            DataSet ds = Db.GetDateSetByText(selectSheetIdSql);
            // When nothing matches, the first SELECT returns no row and max() returns NULL. That
            // NULL becomes an empty string at index 0, so the method returns "".
            if (ds.Tables[0].Rows.Count > 0)
            {
                string Max = ds.Tables[0].Rows[0][0].ToString();
                // The max(Id) row is preferred. If it is empty or its last four characters are
                // "9999", the Id with the latest OperDate is used instead. For example, "...0042"
                // is returned as is, while "...9999" falls back to the first row.
                if (ds.Tables[0].Rows.Count > 1)
                {
                    string Max1 = ds.Tables[0].Rows[1][0].ToString();
                    if (Max1.Length == 0 || Max1.Substring(Max1.Length - 4, 4) == "9999")
                    {
                        sheetId = Max;
                    }
                    else
                    {
                        sheetId = Max1;

                    }
                }
                else
                {
                    sheetId = Max;
                }
            }
            return sheetId;
        }

        /// <summary>
        /// 获取 retail 表中 BranchID 字段类型
        /// </summary>
        public static string GetRetailBranchIdType()
        {
            // Reads the SQL data type of Retail.BranchId from information_schema.
            // BaseUtil.VarToStr converts the scalar result.
            string sql =
                string.Format(
                    @"select DATA_TYPE
                                            from information_schema.columns
                                            where table_name = 'Retail' and COLUMN_NAME='BranchId'");
            return BaseUtil.VarToStr(Db.GetScalar(sql));
        }

        /// <summary>
        /// Returns the SysSetting value stored under Id 'System_Version_SQL', converted with
        /// BaseUtil.VarToStr.
        /// </summary>
        public static string GetSqlVersionService()
        {
            string sql =
                string.Format(
                    @"select Value  
                                              from SysSetting 
                                             where Id = 'System_Version_SQL' ");
            return BaseUtil.VarToStr(Db.GetScalar(sql));
        }

        /// <summary>
        /// 判断账套多版本
        /// </summary>
        public static string GetSqlMultiVersionService()
        {
            // Reads the SysSetting row 'System_MultiVersion_Ident' as a string.
            string sql = "SELECT Value FROM SysSetting WHERE Id = 'System_MultiVersion_Ident'";
            return BaseUtil.VarToStr(Db.GetScalar(sql));
        }
        /// <summary>
        /// 根据键值得到会员充值单最大ID
        /// </summary>
        public static string GetVipPrintServ(string key)
        {
            // Looks for the highest VipRecharge Id that starts with 'VR' followed by the key.
            string sheetId =
                    string.Format(
                        @"select max(Id) from VipRecharge 
                                             where Id like 'VR{0}%' ", EscapeSqlValue(key));
            // The key must be at least nine characters long, or Substring throws. The characters
            // after the ninth decide the length filter. For example, a key of nine characters plus
            // "5" leaves "5", so Ids must be 16 characters long. Two trailing characters require
            // 17, and any other count adds no filter.
            string num = key.Substring(9, key.Length - 9);
            if (num.Length == 1)
            {
                sheetId += " and len(LTRIM(RTRIM( Id ))) =16  ";
            }
            if (num.Length == 2)
            {
                sheetId += " and len(LTRIM(RTRIM( Id ))) =17  ";
            }
            return BaseUtil.VarToStr(Db.GetScalar(sheetId));
        }

        /// <summary>
        /// 获取最新变动的商品
        /// </summary>
        /// <param name="maxFlowId">各个流水表最大的流水</param>
        /// <param name="branchId">门店ID</param>
        public static string GetIncrementItemId(Dictionary<string, int> maxFlowId, string branchId)
        {
            // Builds a single scalar SQL expression. For each dictionary entry, it concatenates
            // the quoted ItemIds from the matching "<key>Tracing" table whose Func is 'A' and
            // whose FlowId is above that entry's value.
            string BranchWhere = " ";
            string sql = "";
            int count = 1;
            foreach (KeyValuePair<string, int> item in maxFlowId)
            {
                // Once the "ItemBranch" key is reached, BranchWhere keeps the branch filter for
                // that entry and for every entry enumerated after it.
                if (item.Key == "ItemBranch")
                {
                    BranchWhere = " and BranchId='" + EscapeSqlValue(branchId) + "'";
                }

                // The table name is bracket-quoted, while the FlowId bound is an int and is
                // appended directly.
                string tracingTable = QuoteSqlIdentifier(item.Key + "Tracing");
                if (count == 1)
                {
                    // FOR XML PATH('') joins rows into text such as ",'A1','B2'", STUFF removes
                    // the first comma, and ISNULL turns "no rows" into ''. The first entry starts
                    // the expression, and later entries are added with +.
                    sql = "select ISNULL((select  STUFF((SELECT ',''' + rtrim(ItemId)+'''' FROM " + tracingTable + "  subTitle WHERE Func='A' AND FlowId>" + item.Value + BranchWhere + "  FOR XML PATH('')),1,1,'')),'')";
                }
                else
                {
                    sql = sql + "+ISNULL((select  STUFF((SELECT ',''' + rtrim(ItemId)+'''' FROM " + tracingTable + "  subTitle WHERE Func='A' AND FlowId>" + item.Value + BranchWhere + "  FOR XML PATH('')),1,1,'')),'')";
                }
                count++;
            }

            return Db.GetScalar(sql).ToString();

        }

        /// <summary>
        /// 获取零售订单数据
        /// </summary>
        public static DataSet RetailIndentInfo(string RetailId)
        {
            // Runs two SELECTs in one batch, so the DataSet holds two tables: the RetailIndent
            // header found by VoucherId, then its lines.
            DataSet dt = new DataSet();
            string strSql1 =
                string.Format(
                    @"SELECT Id,
                                                   BranchId,
                                                   VoucherId,
	                                               OperDate,
	                                               OrderAmt,
	                                               ReceivalAmt,
	                                               VipId,
                                                   State
	                                          FROM RetailIndent 
                                             WHERE VoucherId='{0}' ", EscapeSqlValue(RetailId));
            // The Item join is a LEFT join, but the inner join on Unit through C.UnitId still
            // drops lines whose item row is missing.
            string strSql2 =
                string.Format(
                    @"SELECT C.Id AS ItemId,
	                                         C.Name AS ItemName,
	                                         C.Barcode AS Barcode,
	                                         D.Name AS UnitName,
	                                         B.ActualQty AS ActualQty,
	                                         B.OriginalPrice AS OriginalPrice,
	                                         B.ActualPrice AS ActualPrice,
	                                         B.AssistantId AS AssistantId 
	                                    FROM RetailIndentEntry B   
	                               left JOIN Item C on b.ItemId = c.Id
	                              INNER JOIN Unit D on C.UnitId = d.Id
	                              INNER JOIN RetailIndent E ON b.SheetId = E.Id 
	                                   WHERE E.VoucherId='{0}'", EscapeSqlValue(RetailId));
            string strSql = strSql1 + strSql2;
            try
            {
                dt = Db.GetDateSetByText(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /// <summary>
        /// 获取O2O零售订单数据
        /// </summary>
        public static DataSet RetailIndentO2OInfo(string O2OId)
        {
            // The header is found through the Retail row carrying the given O2oOrderno. The lines
            // join the same chain and also return SubAmt and SheetId.
            DataSet dt = new DataSet();
            string strSql1 = string.Format(@"select * from RetailIndent where
                                               VoucherId=(select ID from Retail where O2oOrderno='{0}')  ", EscapeSqlValue(O2OId));
            string strSql2 =
                string.Format(
                    @"select a.SheetId,a.ItemId,b.Name as ItemName,b.Barcode,c.name as UnitName,a.ActualQty,a.OriginalPrice,a.ActualPrice,a.SubAmt,a.AssistantId
                from RetailIndentEntry a
                inner join Item b on  a.ItemId=b.Id
                inner join Unit c on  b.UnitId=c.Id
                inner join RetailIndent d on d.Id=a.SheetId 
                inner join Retail e on d.VoucherId=e.Id              
                where  e.O2oOrderno='{0}' ", EscapeSqlValue(O2OId));
            string strSql = strSql1 + strSql2;
            try
            {
                dt = Db.GetDateSetByText(strSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /// <summary>
        /// 获取O2O网店的配送单数据
        /// </summary>
        /// <param name="branchId">门店ID</param>
        public static DataSet GetOnLineDelivery(string branchId, string O2oOrderno, bool isNew = false)
        {
            // isNew picks between the pending-order procedure and the delivery procedure. Both
            // receive the same two parameters.
            DataSet ds = null;
            try
            {
                Db.AddStrP("BranchId", branchId);
                Db.AddStrP("O2oOrderno", O2oOrderno);

                if (isNew)
                {
                    ds = Db.GetDateSetBySql("WCF_Pr_Get_OnLine_Pending");
                }
                else
                {
                    ds = Db.GetDateSetBySql("WCF_Pr_Get_OnLineDelivery");
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }
        /// <summary>
        /// Returns the result of WCF_Pr_Get_OnLineRetailIndent for one branch and rethrows any
        /// failure.
        /// </summary>
        public static DataSet GetOnLineRetailIndent(string branchId)
        {
            DataSet ds = null;
            try
            {
                Db.AddStrP("BranchId", branchId);
                ds = Db.GetDateSetBySql("WCF_Pr_Get_OnLineRetailIndent");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 获取O2O网店的数据【O2O网店】
        /// </summary>
        /// <param name="branchId">门店ID</param>
        public static DataSet GetOnLineOrder(string branchId)
        {
            // Fetches the branch's O2O online orders through WCF_Pr_Get_OnLineOrder.
            DataSet ds = null;
            try
            {
                Db.AddStrP("BranchId", branchId);
                ds = Db.GetDateSetBySql("WCF_Pr_Get_OnLineOrder");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 获取退货申请的数据
        /// </summary>
        /// <param name="branchId">门店ID</param>
        public static DataSet GetRefundOnLineOrder(string branchId)
        {
            // Fetches the branch's online refund requests through WCF_Pr_Get_OnLineRefundOrder.
            DataSet ds = null;
            try
            {
                Db.AddStrP("BranchId", branchId);
                ds = Db.GetDateSetBySql("WCF_Pr_Get_OnLineRefundOrder");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        /// <summary>
        /// 根据id获取零售小票实体
        /// </summary>
        /// <param name="Id">id</param>
        public static RetailEntity GetRetailEntityById(string Id)
        {
            // The returned entity is never null. When no row matches, its fields keep the defaults
            // RetailEntity gives them.
            RetailEntity retailEntity = new RetailEntity();
            string retailSql = @" select [Id] ,
                                     [Type]  ,
                                     [BranchId]  ,
                                     [SellWay] ,
                                     [VoucherId]  ,
                                     [Amount]  ,
                                     [SheetIntegralAmt] ,
                                     [EarnedReward] ,
                                     [CrmReceiptNo] ,
                                     [TicketChangedFlag] ,
                                     [ShiftId] ,
                                     [BusinessDate]  ,
                                     [VipId]  ,
                                     [OperId]  ,
                                     [OperDate]  ,
                                     [OperBranchId] ,
                                     [Memo] ,
                                     [TransFlag]  ,
                                     [SheetFlag]  ,
                                     [UniquenessStr] ,
                                     O2oOrderno 
                                from retail where Id= '" + EscapeSqlValue(Id) + "' ";

            using (IDataReader reader = Db.GetReader(retailSql))
            {
                // The filter is on Id, and each row read overwrites the fields, so the last row
                // read wins.
                while (reader.Read())
                {
                    retailEntity.Id = BaseUtil.VarToStr(reader["Id"]);
                    retailEntity.Type = BaseUtil.VarToStr(reader["Type"]);
                    retailEntity.BranchId = BaseUtil.VarToStr(reader["BranchId"]);
                    retailEntity.SellWay = BaseUtil.VarToStr(reader["SellWay"]);
                    retailEntity.VoucherId = BaseUtil.VarToStr(reader["VoucherId"]);
                    retailEntity.Amount = BaseUtil.VarToFloat(reader["Amount"]);
                    retailEntity.SheetIntegralAmt = BaseUtil.VarToFloat(reader["SheetIntegralAmt"]);
                    retailEntity.EarnedReward = BaseUtil.VarToFloat(reader["EarnedReward"]);
                    retailEntity.CrmReceiptNo = BaseUtil.VarToStr(reader["CrmReceiptNo"]);
                    retailEntity.TicketChangedFlag = BaseUtil.VarToStr(reader["TicketChangedFlag"]);
                    retailEntity.ShiftId = BaseUtil.VarToStr(reader["ShiftId"]);
                    retailEntity.BusinessDate = BaseUtil.VarToStr(reader["BusinessDate"]);
                    retailEntity.VipId = BaseUtil.VarToStr(reader["VipId"]);
                    retailEntity.OperId = BaseUtil.VarToStr(reader["OperId"]);
                    retailEntity.OperDate = BaseUtil.VarToStr(reader["OperDate"]);
                    retailEntity.OperBranchId = BaseUtil.VarToStr(reader["OperBranchId"]);
                    retailEntity.Memo = BaseUtil.VarToStr(reader["Memo"]);
                    retailEntity.UniquenessStr = BaseUtil.VarToStr(reader["UniquenessStr"]);
                    retailEntity.O2oOrderno = BaseUtil.VarToStr(reader["O2oOrderno"]);
                };
            }
            // Entries and payments are loaded only when the header query set Id. The null check on
            // retailEntity itself always passes here.
            if (retailEntity != null && retailEntity.Id != null)
            {
                string retailEntrySql = @"select FlowId,
                                       SheetId,
                                       Sequence,
                                       ItemId,
                                       ActualQty,
                                       OriginalPrice,
                                       ActualPrice,
                                       SubAmt,
                                       AssistantId,
                                       CommissionAmt,
                                       PromotionFlag,
                                       PromotionSheet,
                                       TaxRate,
                                       Memo,
                                       InvoiceFlag,
                                       CommisionOper,
                                       PickUpType,
                                       AllPromotionSheet,
                                       Deliverybranchid,
                                       Barcode,
                                       UnitFactor
	                            from RetailEntry where SheetId= '" + EscapeSqlValue(retailEntity.Id) + "' ";

                using (IDataReader readerEntry = Db.GetReader(retailEntrySql))
                {
                    List<RetailEntryEntity> RetailEntryDetails = new List<RetailEntryEntity> { };
                    while (readerEntry.Read())
                    {
                        RetailEntryEntity retailEntryEntity = new RetailEntryEntity();
                        // SheetId comes from the header rather than the reader, so every line
                        // points at the loaded receipt.
                        retailEntryEntity.SheetId = retailEntity.Id;
                        retailEntryEntity.Sequence = BaseUtil.VarToInt(readerEntry["Sequence"]);
                        retailEntryEntity.ItemId = BaseUtil.VarToStr(readerEntry["ItemId"]);
                        retailEntryEntity.Barcode = BaseUtil.VarToStr(readerEntry["BarCode"]);
                        retailEntryEntity.ActualQty = BaseUtil.VarToFloat(readerEntry["ActualQty"]);
                        retailEntryEntity.OriginalPrice = BaseUtil.VarToFloat(readerEntry["OriginalPrice"]);
                        retailEntryEntity.ActualPrice = BaseUtil.VarToFloat(readerEntry["ActualPrice"]);
                        retailEntryEntity.SubAmt = BaseUtil.VarToFloat(readerEntry["SubAmt"]);
                        retailEntryEntity.CommissionAmt = BaseUtil.VarToStr(readerEntry["CommissionAmt"]);
                        retailEntryEntity.PromotionFlag = BaseUtil.VarToStr(readerEntry["PromotionFlag"]);
                        retailEntryEntity.PromotionSheet = BaseUtil.VarToStr(readerEntry["PromotionSheet"]);
                        retailEntryEntity.AllPromotionSheet = BaseUtil.VarToStr(readerEntry["AllPromotionSheet"]);
                        // InvoiceFlag is always "0" and Memo is always empty, whatever the
                        // RetailEntry row holds.
                        retailEntryEntity.InvoiceFlag = "0";
                        retailEntryEntity.UnitFactor = BaseUtil.VarToFloat(readerEntry["UnitFactor"]); ;
                        retailEntryEntity.PickUpType = BaseUtil.VarToStr(readerEntry["PickUpType"]);
                        retailEntryEntity.PromotionFlag = BaseUtil.VarToStr(readerEntry["PromotionFlag"]);
                        retailEntryEntity.DeliveryBranchId = BaseUtil.VarToStr(readerEntry["DeliveryBranchId"]);
                        retailEntryEntity.TaxRate = BaseUtil.VarToStr(readerEntry["TaxRate"]);
                        retailEntryEntity.Memo = "";
                        retailEntryEntity.CommisionOper = BaseUtil.VarToStr(readerEntry["CommisionOper"]);

                        RetailEntryDetails.Add(retailEntryEntity);

                    }
                    retailEntity.Details = RetailEntryDetails;
                }
            }
            if (retailEntity != null && retailEntity.Id != null)
            {
                string retailPaySql = @"select  
                                       SheetId,
                                       PayWay,
                                       CardId,
                                       PayAmt
	                            from RetailPay where SheetId= '" + EscapeSqlValue(retailEntity.Id) + "' ";

                using (IDataReader readerEntry = Db.GetReader(retailPaySql))
                {
                    List<RetailPayEntity> RetailPayDetails = new List<RetailPayEntity>();
                    while (readerEntry.Read())
                    {
                        RetailPayEntity retailPayEntity = new RetailPayEntity();
                        retailPayEntity.SheetId = retailEntity.Id;
                        // PayWay is trimmed so fixed-width padding does not affect comparisons.
                        // PayAmt is kept as a string.
                        retailPayEntity.PayWay = BaseUtil.VarToStr(readerEntry["PayWay"]).Trim();
                        retailPayEntity.CardId = BaseUtil.VarToStr(readerEntry["CardId"]);
                        retailPayEntity.PayAmt = BaseUtil.VarToStr(readerEntry["PayAmt"]);

                        RetailPayDetails.Add(retailPayEntity);

                    }
                    retailEntity.RetailPayDetails = RetailPayDetails;
                }
            }
            return retailEntity;
        }

        /// <summary>
        /// 插入附加收入流水
        /// </summary>
        /// <param name="list">附加收入实体</param>
        public static string InsertNonBusinessFlowEntity(List<NonBusinessFlowEntity> list)
        {
            // Inserts each entity in its own transaction. Rows committed before a failing entity
            // stay saved, and the exception propagates to the caller. The method returns "1" after
            // at least one insert and "0" for an empty list.
            string res = "0";
            string insert =
                @"INSERT INTO [dbo].[NonBusinessFlow]
                                        ([BusinessItemId],
                                         [Amount],
                                         [PayWay],
                                         [CoinId],
                                         [IOFlag],
                                         [Memo],
                                         [BranchId],
                                         [OperId],
                                         [OperDate],
                                         [DutyTime]
                                        )
                                 VALUES
                                       (@BusinessItemId
                                       ,@Amount
                                       ,@PayWay
                                       ,@CoinId
                                       ,@IOFlag
                                       ,@Memo
                                       ,@BranchId
                                       ,@OperId
                                       ,@OperDate                                     
                                       ,@DutyTime)";
            foreach (NonBusinessFlowEntity entity in list)
            {
                try
                {
                    Db.BeginTrans();
                    // Parameters are cleared on each pass so values from the previous entity do
                    // not stay queued on the shared Db object.
                    Db.ClearParameters();
                    Db.AddStrP("BusinessItemId", entity.BusinessItemId);
                    Db.AddStrP("Amount", BaseUtil.VarToStr(entity.Amount));
                    Db.AddStrP("PayWay", entity.PayWay);
                    Db.AddStrP("CoinId", entity.CoinId);
                    Db.AddStrP("IOFlag", BaseUtil.VarToStr(entity.IOFlag));
                    Db.AddStrP("Memo", entity.Memo);
                    Db.AddStrP("BranchId", BaseUtil.VarToStr(entity.BranchId));
                    Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                    // OperDate is parsed to a date and reformatted with DateUtil.Format before
                    // being sent as text.
                    Db.AddStrP("OperDate", DateUtil.Format(BaseUtil.VarToDate(BaseUtil.VarToStr(entity.OperDate))));
                    Db.AddStrP("DutyTime", entity.DutyTime);
                    Db.Exec(insert);
                    Db.CommitTrans();
                    res = "1";
                }
                catch (Exception ex)
                {
                    Db.RollBackTrans();
                    throw ex;
                }
            }
            return res;
        }

        /// <summary>
        /// 获取商品组合
        /// </summary>
        /// <param name="flowId">流水ID</param>
        public static DataSet GetItemCombine(int flowId, out int outFlowId, string branchId)
        {
            // Incremental fetch: the procedure returns item combinations changed after flowId and
            // reports the highest FlowId it saw in MaxFlowId, for use on the next call.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddStrP("BranchId", branchId);
                // The output parameter must be registered before execution so GetOutPValue can
                // read it afterwards.
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_ItemCombine");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 获取商品包装
        /// </summary>
        /// <param name="flowId">流水ID</param>
        public static DataSet GetItemTare(int flowId, out int outFlowId)
        {
            // Works like GetItemCombine but has no branch filter and reads item tare data.
            DataSet ds = null;
            try
            {
                Db.AddIntP("FlowId", flowId);
                Db.AddIntPOut("MaxFlowId");
                ds = Db.GetDateSetBySql("WCF_Pr_Get_ItemTare");
                outFlowId = BaseUtil.VarToInt(Db.GetOutPValue("MaxFlowId"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// prvErmaxItem商品查询  给供应商关联商品
        /// </summary>
        public static DataTable GetItemBySupplierId(string SupplierId)
        {
            // Returns items linked to the supplier that have CombineFlag '0', no parent, status
            // '0', '1' or '3', and StockFlag '1'. The final supplier test uses LIKE, so % or _ in
            // the id act as wildcards.
            string strSql =
                string.Format(
                    @"select Item.Id as Id
                                         from  Item 
		                                 inner join (select * from ItemSup) ItemSup on  ItemSup.ItemId in (select iss.ItemId from ItemSup iss where iss.SupplierId = '{0}')  
		                                 and ItemSup.ItemId= Item.Id  
		                                 where Item.CombineFlag = '0' and isnull(Item.ParentId,'')=''  
                                         and Item.ItemStatus in ( '0' , '1', '3')  and ItemSup.SupplierId like '{0}' and Item.StockFlag='1'  ", EscapeSqlValue(SupplierId));

            return Db.GetDateSetByText(strSql).Tables[0];
        }
        /// <summary>
        /// 保存在线卡销售单
        /// </summary>
        public static string InsertCouponRetail(CouponRetailEntity mainEntity, out string CouponInfos)
        {
            // The sheet number is fetched through sys_pr_get_sheetno with type "CT" before
            // BeginTrans, so that call happens outside the transaction below.
            Db.AddStrP("SheetType", "CT");
            Db.AddStrP("OperBranchId", mainEntity.BranchId);
            Db.AddStrPOut("SheetNo");
            Db.ExecByOracle("sys_pr_get_sheetno");
            string sheetId = BaseUtil.VarToStr(Db.GetOutPValue("SheetNo"));
            Db.BeginTrans();
            try
            {
                string sql = string.Format("insert into CouponRetail (Id,SellWay,BranchId,VipId,Amount,PayAmt,BusinessDate,OperId,OperBranchId,OperDate,SalesMan,DutyTime,Memo) values ('{0}','{1}','{2}','{3}',{4},{5},'{6}','{7}','{8}','{9}','{10}','{11}','{12}');"
                    , EscapeSqlValue(sheetId), EscapeSqlValue(mainEntity.SellWay), EscapeSqlValue(mainEntity.BranchId), EscapeSqlValue(mainEntity.VipId), mainEntity.Amount, mainEntity.PayAmt, EscapeSqlValue(mainEntity.BusinessDate), EscapeSqlValue(mainEntity.OperId), EscapeSqlValue(mainEntity.OperBranchId), EscapeSqlValue(mainEntity.OperDate),
                    EscapeSqlValue(mainEntity.SalesMan), EscapeSqlValue(mainEntity.DutyTime), EscapeSqlValue(mainEntity.Memo));

                string entrySql = "";
                int i = 0;
                // Sequence numbers start at 1 for the detail lines, and the pay lines are numbered
                // from 1 separately.
                foreach (CouponRetailEntryEntity item in mainEntity.Details)
                {
                    i++;
                    entrySql +=
                        string.Format(
                            "insert into CouponRetailEntry(SheetId,Sequence,PackageId,PackageQty,RetailPrice,SubAmt) values ('{0}',{1},'{2}',{3},{4},{5});"
                            , EscapeSqlValue(sheetId), i, EscapeSqlValue(item.PackageId), item.PackageQty, item.RetailPrice, item.SubAmt);
                }

                string paySql = "";
                int j = 0;
                foreach (CouponRetailPayEntity item in mainEntity.PayDetails)
                {
                    j++;
                    // Pay rows are appended to the same batch string as the entry rows. Both end
                    // up in the single statement executed below.
                    entrySql +=
                        string.Format(
                            "insert into CouponRetailPay(SheetId,Sequence,SellWay,PayWay,CardId,CoinId,ExchangeRate,PayAmt) values ('{0}',{1},'{2}','{3}','{4}','{5}',{6},{7});"
                            , EscapeSqlValue(sheetId), j, EscapeSqlValue(item.SellWay), EscapeSqlValue(item.PayWay), EscapeSqlValue(item.CardId), EscapeSqlValue(item.CoinId), item.ExchangeRate, item.PayAmt);
                }

                string res = sql + entrySql + paySql;
                // The header, entries and payments are sent as one batch inside the transaction.
                Db.Exec(res);
                // Clearing first keeps earlier queued parameters from reaching the approval
                // procedure, which returns the issued coupon data through its CouponInfos output.
                Db.ClearParameters();
                Db.AddStrP("SheetId", sheetId);
                Db.AddStrPOut("CouponInfos");
                Db.GetDateSetBySql("Rm_Pr_Approve_CouponRetail");
                CouponInfos = BaseUtil.VarToStr(Db.GetOutPValue("CouponInfos"));
                Db.ClearParameters();
                Db.CommitTrans();
            }
            catch (Exception ex)
            {
                Db.RollBackTrans();
                throw ex;
            }
            return sheetId;
        }

        /// <summary>
        /// 充次赠单加载单个赠单的所有赠送数据
        /// </summary>
        public static DataTable GetRechargeSchemeItemRecord(string schemeId, string planId, string branchId)
        {
            DataTable dt = null;
            try
            {
                // Totals GiveQty per item for one scheme, plan and branch.
                string sql =
                    string.Format(
                        @"select t.SchemeId,t.PlanId,t.BranchId,t.ItemId,sum(t.GiveQty) TotalQty from RechargeSchemeItemRecord t where 
             t.SchemeId = '{0}' and t.PlanId = '{1}' and
             t.BranchId = '{2}' group by t.SchemeId,t.PlanId,t.BranchId,t.ItemId ", EscapeSqlValue(schemeId), EscapeSqlValue(planId), EscapeSqlValue(branchId));

                dt = Db.GetTable(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The table is renamed to the name of the SelectRechargeSchemeEntity type before being
            // returned.
            dt.TableName = typeof(SelectRechargeSchemeEntity).Name;
            return dt;
        }

        /// <summary>
        /// 获取会员自定义属性
        /// </summary>
        public static DataTable GetCustomerPropertyEntity(string type)
        {
            DataTable dt = null;
            try
            {
                // Returns the custom property definitions for the given table name, ordered by
                // OrderNum.
                string sql = String.Format(@"SELECT Id,Name,TableName,MaxLength,IsNullAble,DataType,DefaultValue,OrderNum FROM dbo.CustomProperty
                                    WHERE TableName = '{0}' order by OrderNum ", EscapeSqlValue(type));


                dt = Db.GetTable(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Returns every VipProInfo row for the given VIP.
        /// </summary>
        public static DataTable GetVipProInfoData(string VipId)
        {
            DataTable dt = null;
            try
            {
                string sql = String.Format(@"select * from VipProInfo where VipId = '{0}'", EscapeSqlValue(VipId));


                dt = Db.GetTable(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil. A null value becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 将表名括在方括号中作为SQL标识符
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            // Doubles any closing bracket and wraps the name in brackets. For example, Item]X
            // becomes [Item]]X].
            return "[" + Convert.ToString(name).Replace("]", "]]") + "]";
        }
    }
}
