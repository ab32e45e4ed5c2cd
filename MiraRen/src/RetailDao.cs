/*
 * Reads and writes the point-of-sale sales database through the inherited SQLiteHelper methods
 * whose names end in _Sale, joining tables under the wxbase schema prefix for operators, items,
 * branches, units, dictionaries and promotions. Writers store a sale sheet together with its
 * entries, payments and member cash-flow rows, keep temporary copies, log payment-gateway and
 * coupon records, and flip transfer or promotion fields. Readers return sheet lists and details,
 * refund and reprint lookups, shift and day-end totals, sales statistics, the latest local sheet
 * numbers and tab-separated price-label rows. InsertRetail first has InsertRetailStr,
 * InsertRetailEntryStr, InsertRetailPayStr and InsertVipCashFlow return SQL text through a ref
 * string plus a parameter list, then runs each batch under the transaction from
 * GetTransaction_Sale and commits or rolls back. The constructor prepares the sales connection
 * string, and each method here runs its queries on top of that setup.
 */
using Quanerel.Core;
using JalnoVo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace MiraRen
{
    /// <summary>
    /// Declares no fields of its own, so every call depends only on its arguments and the inherited
    /// helper state; returned tables, lists and models are built per call from the query results.
    /// </summary>
    public class RetailDao : SQLiteHelper
    {
        /// <summary>
        /// Each new instance prepares the sales connection string before any method can query, so
        /// callers only need to construct the object.
        /// </summary>
        public RetailDao()
        {
            // Must run before the first _Sale call; GetUserClassInfo calls the same static setup
            // again before its own queries.
            CreateConnectionString_Sale();
        }
        /// <summary>
        /// Sets TransFlag to '1' for one sheet, which removes it from the rows counted by
        /// IsHasNoUploadingData (TransFlag '0'); an Id with no sheet updates no row.
        /// </summary>
        public void UpdateTransFlag(string SheetId)
        {
            // The match on Id is exact, so a sheet Id with stray spaces is not updated by a
            // trimmed argument.
            string cSql = "update retail set TransFlag='1' where Id=@SheetId";
            ExecuteNonQuery_Sale(cSql, new SQLiteParameter("@SheetId", SheetId));
            
        }

        #region 零售单查询相关
        /// <summary>
        /// Lists one branch's sale sheets for a search screen, newest OperDate first. SheetId,
        /// OperId, SellWay, BeginDate and EndDate are all trimmed, so none of them may be null;
        /// empty text skips its filter, while the date range is always applied with wide defaults.
        /// </summary>
        public DataTable GetSheetTable(string SheetId, string OperId, string SellWay,
            string BeginDate, string EndDate, string BranchId)
        {
            // The comma joins behave as inner joins: a sheet appears only when its SellWay has a
            // DictTable row of type 'Sellway' and its OperId matches an operator, and the WHERE
            // 1=1 lets every added filter begin with ' and'.
            string cSql = @" select Retail.Id as Id,
                                     Retail.VipId as VipId,
                                     Retail.Amount as Amount,
                                     Retail.SellWay as SellWay,
                                     Sellway.OptionName as SellWayName,
                                     Retail.OperId as OperId,
                                     Operator.Name as OperName,
                                     Retail.OperDate as OperDate,
                                     Retail.Memo as Memo,
                                     Retail.SheetSource
                                from Retail,
                                     (select * from DictTable where DictType='Sellway') as Sellway,
                                     wxbase.Operator  
                               where 1=1 
                                 and Retail.Sellway =Sellway.OptionId 
                                 and Retail.BranchId =@BranchId and Retail.OperId = Operator.Id";
            // Collects parameters in the same order the filters are appended; BranchId is always
            // bound because the base SQL always filters on it.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            cPars.Add(new SQLiteParameter("@BranchId", BranchId));

            // The sheet filter is a substring match, so entering 0012 finds every sheet whose Id
            // contains 0012 anywhere.
            if (!string.IsNullOrEmpty(SheetId.Trim()))
            {
                cSql += " and Retail.Id like '%' || @SheetId || '%' ";
                cPars.Add(new SQLiteParameter("@SheetId", SheetId.Trim()));
            }
            // One search box covers both operator id and operator name, so the same text is bound
            // to two parameters and either match keeps the sheet.
            if (!string.IsNullOrEmpty(OperId.Trim()))
            {
                cSql += " and (Retail.OperId like '%' || @OperId || '%'  or Operator.Name like '%' || @OperName || '%') ";
                cPars.Add(new SQLiteParameter("@OperId", OperId.Trim()));
                cPars.Add(new SQLiteParameter("@OperName", OperId));
            }
            // SellWay is also matched as a substring, so a one-letter code matches any stored
            // SellWay that contains that letter.
            if (!string.IsNullOrEmpty(SellWay.Trim()))
            {
                cSql += " and Retail.SellWay like '%' || @SellWay || '%' ";
                cPars.Add(new SQLiteParameter("@SellWay", SellWay.Trim()));
            }
            //时间段查询零售单
            cSql += " and datetime(Retail.BusinessDate) between @BeginDate and @EndDate  ";
            // An empty BeginDate becomes ' 2000-1-1 ' plus ' 00:00:00'; because it starts with a
            // space, which sorts before every digit, any datetime text compares greater, so there
            // is no lower bound. A given date D becomes 'D 00:00:00', covering D from midnight.
            cPars.Add(new SQLiteParameter("@BeginDate", (BeginDate.Trim() == "" ? " 2000-1-1 " : BeginDate) + " 00:00:00"));
            // An empty EndDate becomes tomorrow's yyyy-MM-dd with ' 23:59:59 ' appended, so sheets
            // dated today and tomorrow still fall inside; a given date D becomes 'D 23:59:59 ',
            // covering all of D.
            cPars.Add(new SQLiteParameter("@EndDate", (EndDate.Trim() == "" ? DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") : EndDate) + " 23:59:59 "));
            // Sorting uses OperDate while the date filter uses BusinessDate, so the order follows
            // entry time rather than the business day.
            cSql += " order by datetime(Retail.OperDate) desc   ";

            // The parameter array is passed in the order built above; the query text names every
            // parameter it uses.
            return ExecuteDataTable_Sale(cSql, cPars.ToArray());
        }

        /// <summary>
        /// 根据单号获取零售单商品信息
        /// </summary>
        public DataTable GetRetailItemTableBySheet(string SheetId)
        {
            // ItemName is chosen in three steps: with no barcode-unit row (BarcodeName null) it is
            // the item name; with a blank BarcodeName it is item name plus the unit in brackets,
            // e.g. item Cola with unit Box gives Cola(Box); otherwise the BarcodeName itself.
            // PosPrintFlag falls back to '0' when the item is missing, since all joins are left
            // joins and every entry row is kept.
            string cSql = @"select  RetailEntry.* ,case when rtrim(ItemBarcodeUnit.BarcodeName) is null
							then Item.name
							else case when rtrim(ItemBarcodeUnit.BarcodeName) = ''
							   then Item.Name || '(' || Unit.Name || ')'
							   else ItemBarcodeUnit.BarcodeName
							  end
						 end as ItemName,ifnull(Item.PosPrintFlag,'0') as PosPrintFlag
                                from RetailEntry 
                                     LEFT JOIN wxbase.Item as Item ON  RetailEntry.ItemId = Item.Id
                                     LEFT JOIN wxbase.ItemBarcodeUnit as ItemBarcodeUnit on RetailEntry.ItemId =  ItemBarcodeUnit.ItemId and RetailEntry.Barcode = ItemBarcodeUnit.Barcode
                                     LEFT JOIN wxbase.Unit as Unit on ItemBarcodeUnit.UnitId = Unit.Id
                                     where   RetailEntry.SheetId=@SheetId ";
            // Rows come back in the database's own order; no ORDER BY is applied, so callers that
            // need Sequence order must sort.
            return ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", SheetId) });

        }

        /// <summary>
        /// 根据小当单号获取小当门店下单零售图零售单商品信息
        /// </summary>
        public DataTable GetEvtatixRetailItemTableByEvtatixId(string EvtatixId)
        {
            // Reads entries of an external delivery order and renames them to the columns used by
            // sheet detail (ItemName, ActualQty, ActualPrice, SubAmt). Quantity and price are cast
            // to text while SubAmt stays numeric, e.g. quantity 3 at price 2.5 gives SubAmt 7.5.
            string cSql = @"select  foodName as ItemName,cast(quantity as text) as ActualQty,cast(price as text) as ActualPrice,quantity*price as SubAmt
                                from EvtatixRetailEntry where  Id=@EvtatixId ";
            // The match is on Id, not on a sheet id, so each call returns all entry rows stored
            // under that external order Id.
            return ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@EvtatixId", EvtatixId) });

        }

        /// <summary>
        /// 根据单号获取零售单信息
        /// </summary>
        public DataTable GetRetailTableBySheet(string SheetId)
        {
            // The left join keeps the sheet even when its operator is unknown; OperName is then
            // null.
            string cSql = @" select Retail.*,Operator.Name as OperName from Retail
                              left join wxbase.Operator as Operator on  Retail.OperId = Operator.Id
                              where Retail.Id=@SheetId ";
            // Returns at most the rows whose Id equals the argument exactly; callers read Rows[0]
            // for the header.
            return ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", SheetId) });

        }
        /// <summary>
        /// 根据单号获取会员充值单信息
        /// </summary>
        public DataTable GetVRTableBySheet(string SheetId)
        {
            // PayAmt is also exposed as Amount so a recharge sheet has the same Amount column a
            // sale sheet has, letting the same printing or display code read either.
            string cSql = @" select VipRecharge.*,Operator.Name as OperName,PayAmt as Amount 
                              from VipRecharge
                              left join wxbase.Operator as Operator on  VipRecharge.OperId = Operator.Id
                              where VipRecharge.Id=@SheetId ";
            return ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", SheetId) });

        }

        /// <summary>
        /// 根据单号获取零售单顾客代购信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RetailCustomer GetRetailCustomerById(string id)
        {
            // Returns null when id is null or empty; otherwise a RetailCustomer is returned even
            // if no row matches, with its properties left at their defaults.
            RetailCustomer model = null;
            if (!string.IsNullOrEmpty(id))
            {
                model = new RetailCustomer();
                string cSql = " select * from RetailCustomer where SheetId=@SheetId";
                using (IDataReader reader = ExecuteReader_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", id) }))
                {
                    // If several rows share the SheetId, each overwrites the model, so the last
                    // row read wins.
                    while (reader.Read())
                    {
                        model.ConAddr = SQLiteHelper.GetString(reader["ConAddr"]);
                        model.ConMemo = SQLiteHelper.GetString(reader["ConMemo"]);
                        model.ConMobile = SQLiteHelper.GetString(reader["ConMobile"]);
                        model.Consignee = SQLiteHelper.GetString(reader["Consignee"]);
                        // Int32.Parse throws when the id column converts to text that is not an
                        // integer, and that exception leaves the method after the reader is
                        // disposed by the using block.
                        model.Id = Int32.Parse(SQLiteHelper.GetString(reader["id"]));
                        model.SendDate = SQLiteHelper.GetString(reader["SendDate"]);
                        model.SheetId = SQLiteHelper.GetString(reader["SheetId"]);
                        model.TakeDate = SQLiteHelper.GetString(reader["TakeDate"]);
                        model.TakeMemo = SQLiteHelper.GetString(reader["TakeMemo"]);
                        model.Taker = SQLiteHelper.GetString(reader["Taker"]);
                        model.TakerMobile = SQLiteHelper.GetString(reader["TakerMobile"]);
                    }
                }
            }
            // The model is handed back as built; no row found and no id given are told apart only
            // by null versus a default-filled object.
            return model;
        }

        /// <summary>
        /// 根据单号获取零售单付款明细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<RetailPay> GetRetailPayListById(string id)
        {
            // An unknown sheet Id yields an empty list, never null.
            List<RetailPay> rpList = new List<RetailPay>();
            string cSql = " select * from RetailPay where  SheetId=@SheetId";
            // The using block disposes the reader even when a conversion below throws.
            using (IDataReader reader = ExecuteReader_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", id) }))
            {
                while (reader.Read())
                {
                    RetailPay model = new RetailPay();
                    model.CardId = SQLiteHelper.GetString(reader["CardId"]);
                    model.CoinId = SQLiteHelper.GetString(reader["CoinId"]);
                    // Numeric columns are read as text and converted with BaseUtil.VarToFloat,
                    // while SellWay, Sequence and SheetId below use ToString directly.
                    model.ExchangeRate = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["ExchangeRate"]));
                    model.FlowId = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["FlowId"]));
                    model.PayAmt = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["PayAmt"]));
                    model.PayWay = SQLiteHelper.GetString(reader["PayWay"]);
                    model.SellWay = reader["SellWay"].ToString();
                    // int.Parse throws for a null or non-integer Sequence, which ends the whole
                    // read.
                    model.Sequence = int.Parse(reader["Sequence"].ToString());
                    model.SheetId = reader["SheetId"].ToString();
                    // IntegralRate is filled here; GetTkRetailPayListById leaves it unset.
                    model.IntegralRate = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["IntegralRate"]));
                    rpList.Add(model);
                }
            }
            // Payments are returned in the order the reader yields them, without sorting by
            // Sequence.
            return rpList;
        }

        /// <summary>
        /// 根据原单号获取退款零售单付款明细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<RetailPay> GetTkRetailPayListById(string id)
        {
            // Collects the payments of every sheet whose VoucherId points at the given original
            // sheet, i.e. the payment lines of all sheets linked back to it, not of the original
            // sheet itself.
            List<RetailPay> rpList = new List<RetailPay>();

            // The IN subquery can match several linked sheets, so the list may mix payments from
            // more than one of them.
            string cSql = @" select RetailPay.*
                              from RetailPay 
                              where SheetId in (select id from retail where VoucherId = @VoucherId)";
            // The argument is bound as @VoucherId; passing a linked sheet's own Id instead of the
            // original's returns the payments of sheets linked to that one.
            using (IDataReader reader = ExecuteReader_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@VoucherId", id) }))
            {
                while (reader.Read())
                {
                    RetailPay model = new RetailPay();
                    model.CardId = SQLiteHelper.GetString(reader["CardId"]);
                    model.CoinId = SQLiteHelper.GetString(reader["CoinId"]);
                    model.ExchangeRate = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["ExchangeRate"]));
                    model.FlowId = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["FlowId"]));
                    model.PayAmt = BaseUtil.VarToFloat(SQLiteHelper.GetString(reader["PayAmt"]));
                    model.PayWay = SQLiteHelper.GetString(reader["PayWay"]);
                    model.SellWay = reader["SellWay"].ToString();
                    model.Sequence = int.Parse(reader["Sequence"].ToString());
                    model.SheetId = reader["SheetId"].ToString();
                    // PayWayName is set to an empty string because no payment-name join is done
                    // here.
                    model.PayWayName = "";

                    rpList.Add(model);
                }
            }
            // An id with no linked sheets yields an empty list.
            return rpList;
        }
        //零售付款明细查询

        public DataTable GetRetailPayList(string where)
        {
            // Lists payment lines with sale-way, payment and currency names. The caller's where
            // text is appended after b.DictType='Sellway', so it must be empty or start with '
            // and'. Because that condition tests the left-joined dicttable, payment lines with no
            // matching sale-way entry are dropped.
            string cSql = @" select a.sequence,a.sellway,a.payway,b.OptionName as SellWayName, c.Name as PayWayName, a.cardid,a.CoinId,d.Name as CoinName, a.exchangerate,a.payamt,a.PayWay from retailpay a " +
                            " left join wxbase.dicttable b on a.sellway=b.OptionId" +
                            " left join wxbase.payment c on a.payway=c.Id" +
                            " left join wxbase.currency d on a.coinid=d.Id"
                            + " where b.DictType='Sellway'  " + where;
            // No parameters are bound; every value in the caller's text must already be written
            // into it.
            return ExecuteDataTable_Sale(cSql);
        }


        /// <summary>
        /// 零售单插入
        /// </summary>
        /// <param name="retail"></param>
        /// <returns></returns>
        public bool InsertRetail(Retail retail, List<VipCashFlow> VipCashFlowList)
        {
            // Stays false only until the end; the method either returns true or throws, since
            // failures are rethrown below.
            bool returnVal = false;
            // Every batch below is run with this transaction, so the header, entries, payments and
            // member cash flows are committed together or rolled back together.
            SQLiteTransaction sqliteTran = GetTransaction_Sale();
            try
            {
                #region 插入零售单Retail
                //插入零售单Retail
                string cSql = string.Empty;
                // The builder writes the INSERT text into cSql through the ref argument and
                // returns the matching parameters, which must be executed as a pair.
                List<SQLiteParameter> cParList = InsertRetailStr(retail, ref cSql);
                ExecuteNonQuery_Sale(cSql, sqliteTran, cParList.ToArray());
                #endregion

                #region 插入零售单明细RetailEntry
                //插入零售单明细RetailEntry
                string cSql1 = string.Empty;
                // RetailEntryList must not be null, because the builder reads its Count; all
                // entries go out as one batch of semicolon-separated statements.
                List<SQLiteParameter> cPars1 = InsertRetailEntryStr(retail, ref cSql1);
                ExecuteNonQuery_Sale(cSql1, sqliteTran, cPars1.ToArray());
                #endregion

                #region 插入零售单付款明细RetailPay
                //插入零售单付款明细RetailPay
                if (retail.RetailPayList != null)
                {
                    // Runs only when RetailPayList is present, so a sheet can be saved with no
                    // payment lines.
                    string cSql2 = string.Empty;
                    // Payment lines may carry their own SheetId, which the builder uses instead of
                    // retail.Id.
                    List<SQLiteParameter> cPars2 = InsertRetailPayStr(retail, ref cSql2);
                    ExecuteNonQuery_Sale(cSql2, sqliteTran, cPars2.ToArray());
                }
                #endregion

                #region 插入会员交易流水表
                //插入会员交易流水表
                if (VipCashFlowList != null)
                {
                    string cSql3 = string.Empty;
                    // Member cash-flow rows are tied to the sale by storing retail.Id in their
                    // RechargeSchemeId column.
                    List<SQLiteParameter> cPars3 = InsertVipCashFlow(VipCashFlowList, retail.Id, ref cSql3);
                    // Executed last, after the sale rows, so a failure here also rolls back the
                    // header, entries and payments.
                    ExecuteNonQuery_Sale(cSql3, sqliteTran, cPars3.ToArray());
                }
                #endregion

                //提交事务
                CommitTransaction_Sale();
            }
            catch (Exception new_ex)
            {
                //回滚事务
                RollbackTransaction_Sale();
                // Rethrows after the rollback, so callers get the exception rather than a false
                // result.
                throw new_ex;
            }
            // Reached only after CommitTransaction_Sale returned without throwing.
            returnVal = true;
            return returnVal;
        }

        /// <summary>
        /// 拼接插入零售头的参数
        /// </summary>
        public List<SQLiteParameter> InsertRetailStr(Retail retail, ref string result)
        {
            // Holds one parameter per placeholder in the INSERT; its names have no index suffix
            // because a sheet has exactly one header row.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();

            // Column list and VALUES list are in the same order; adding a column means adding it
            // in both lists and binding a parameter of the same name below.
            result = @"insert into Retail(Id,Type,BranchId
                                                ,SellWay,VoucherId,Amount
                                                ,SheetIntegralAmt,EarnedReward ,CrmReceiptNo
                                                ,TicketChangedFlag,ShiftId,BusinessDate
                                                ,VipId,OperId,OperDate
                                                ,OperBranchId,Memo,IntegralFlow,SheetFlag,UniquenessStr,DutyTime,SheetSource,UnitDiscountAmt,YSshippingType
                                                ,Memo2,Memo3,Memo4,Memo5,BusinessOrderNo,EvtatixOrderCipher,PosId) values(
                                                @Id,@Type,@BranchId
                                                ,@SellWay,@VoucherId,@Amount
                                                ,@SheetIntegralAmt,@EarnedReward,@CrmReceiptNo
                                                ,@TicketChangedFlag,@ShiftId,@BusinessDate
                                                ,@VipId,@OperId,@OperDate
                                                ,@OperBranchId,@Memo,@IntegralFlow,@SheetFlag,@UniquenessStr,@DutyTime,@SheetSource,@UnitDiscountAmt,@YSshippingType
                                                ,@Memo2,@Memo3,@Memo4,@Memo5,@BusinessOrderNo,@EvtatixOrderCipher,@PosId)";

            // Id is the sheet number that entry, payment and cash-flow rows refer back to.
            cPars.Add(new SQLiteParameter("@Id", retail.Id));
            cPars.Add(new SQLiteParameter("@Type", retail.Type));
            cPars.Add(new SQLiteParameter("@BranchId", retail.BranchId));
            cPars.Add(new SQLiteParameter("@SellWay", retail.SellWay));
            cPars.Add(new SQLiteParameter("@VoucherId", retail.VoucherId));
            cPars.Add(new SQLiteParameter("@Amount", retail.Amount));
            cPars.Add(new SQLiteParameter("@SheetIntegralAmt", retail.SheetIntegralAmt));
            cPars.Add(new SQLiteParameter("@EarnedReward", retail.EarnedReward));
            cPars.Add(new SQLiteParameter("@CrmReceiptNo", retail.CrmReceiptNo));
            cPars.Add(new SQLiteParameter("@TicketChangedFlag", retail.TicketChangedFlag));
            cPars.Add(new SQLiteParameter("@ShiftId", retail.ShiftId));
            cPars.Add(new SQLiteParameter("@BusinessDate", retail.BusinessDate));
            cPars.Add(new SQLiteParameter("@VipId", retail.VipId));
            cPars.Add(new SQLiteParameter("@OperId", retail.OperId));
            cPars.Add(new SQLiteParameter("@OperDate", retail.OperDate));
            cPars.Add(new SQLiteParameter("@OperBranchId", retail.OperBranchId));
            cPars.Add(new SQLiteParameter("@Memo", retail.Memo));
            cPars.Add(new SQLiteParameter("@IntegralFlow", retail.IntegralFlow));
            // Bound from retail.PosId, the same property that also feeds @PosId below.
            cPars.Add(new SQLiteParameter("@SheetFlag", retail.PosId));
            cPars.Add(new SQLiteParameter("@UniquenessStr", retail.UniquenessStr));
            cPars.Add(new SQLiteParameter("@DutyTime", retail.DutyTime));
            // An empty or null SheetSource is stored as '0'; RePrintSheet treats SheetSource '2'
            // as a separate sheet kind and everything else as a normal sale.
            cPars.Add(new SQLiteParameter("@SheetSource", string.IsNullOrEmpty(retail.SheetSource) ? "0" : retail.SheetSource));
            cPars.Add(new SQLiteParameter("@UnitDiscountAmt", retail.UnitDiscountAmt));
            cPars.Add(new SQLiteParameter("@YSshippingType", retail.YSshippingType));
            cPars.Add(new SQLiteParameter("@Memo2", retail.Memo2));
            cPars.Add(new SQLiteParameter("@Memo3", retail.Memo3));
            cPars.Add(new SQLiteParameter("@Memo4", retail.Memo4));
            cPars.Add(new SQLiteParameter("@Memo5", retail.Memo5));
            cPars.Add(new SQLiteParameter("@BusinessOrderNo", retail.BusinessOrderNo));
            cPars.Add(new SQLiteParameter("@EvtatixOrderCipher", retail.EvtatixOrderCipher));
            // Returns all 31 parameters; the caller passes them with the SQL text written into
            // result.
            cPars.Add(new SQLiteParameter("@PosId", retail.PosId));
            return cPars;
        }

        /// <summary>
        /// 拼接插入零售明细的参数
        /// </summary>
        public List<SQLiteParameter> InsertRetailEntryStr(Retail retail, ref string result)
        {
            // Parameters from every entry share this list, kept apart by the index suffix.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            // Throws when RetailEntryList is null; an empty list leaves result unchanged and
            // returns no parameters.
            for (int i = 0; i < retail.RetailEntryList.Count; i++)
            {
                // Appends one INSERT per entry and ends each with a semicolon, so result can hold
                // many statements run in one call. Placeholders get the entry index as suffix: the
                // first entry uses @SheetId0, @Sequence0 and so on, the second @SheetId1.
                result += string.Format(@"insert into RetailEntry(SheetId,Sequence,ItemId,Barcode
                                                                 ,ActualQty,OriginalPrice,ActualPrice
                                                                 ,SubAmt,AssistantId,CommissionAmt
                                                                 ,PromotionFlag,PromotionSheet,TaxRate
                                                                 ,Memo,commisionOper,InvoiceFlag
                                                                 ,PickUpType,ParentId,PromotionFlag,UnitFactor,AllPromotionSheet
                                                                 ,ActualWeight,FreshNeedWeighing,ItemIntegral,UnitDiscountAmt,YsCashGiftNo,YsDiscountAmt,GiftDiscountNo,ComboFlag,ComboItemId,ComboItemSequence) values(
                                                                  @SheetId{0},@Sequence{0},@ItemId{0},@Barcode{0}
                                                                ,@ActualQty{0},@OriginalPrice{0},@ActualPrice{0}
                                                                ,@SubAmt{0},@AssistantId{0},@CommissionAmt{0}
                                                                ,@PromotionFlag{0},@PromotionSheet{0},@TaxRate{0}
                                                                ,@Memo{0},@CommisionOper{0},@InvoiceFlag{0}
                                                                ,@PickUpType{0},@ParentId{0},@PromotionFlag{0},@UnitFactor{0},@AllPromotionSheet{0}
                                                                ,@ActualWeight{0},@FreshNeedWeighing{0},@ItemIntegral{0},@UnitDiscountAmt{0},@YsCashGiftNo{0},@YsDiscountAmt{0},@GiftDiscountNo{0},@ComboFlag{0},@ComboItemId{0},@ComboItemSequence{0});", i);
                // Every entry is stored under the header's Id, whatever SheetId the entry object
                // itself holds.
                cPars.Add(new SQLiteParameter(string.Format("@SheetId{0}", i), retail.Id));
                cPars.Add(new SQLiteParameter(string.Format("@Sequence{0}", i), retail.RetailEntryList[i].Sequence));
                cPars.Add(new SQLiteParameter(string.Format("@ItemId{0}", i), retail.RetailEntryList[i].ItemId));
                cPars.Add(new SQLiteParameter(string.Format("@Barcode{0}", i), retail.RetailEntryList[i].BarCode));
                cPars.Add(new SQLiteParameter(string.Format("@ActualQty{0}", i), retail.RetailEntryList[i].ActualQty));
                // Prices are stored as text with two decimals, e.g. 3.456 becomes "3.46" and 9.5
                // becomes "9.50"; the other numeric fields are bound unformatted.
                cPars.Add(new SQLiteParameter(string.Format("@OriginalPrice{0}", i), retail.RetailEntryList[i].OriginalPrice.ToString("0.00")));
                cPars.Add(new SQLiteParameter(string.Format("@ActualPrice{0}", i), retail.RetailEntryList[i].ActualPrice.ToString("0.00")));
                // SubAmt is taken from the entry as given; it is not recomputed from price and
                // quantity here.
                cPars.Add(new SQLiteParameter(string.Format("@SubAmt{0}", i), retail.RetailEntryList[i].SubAmt));
                cPars.Add(new SQLiteParameter(string.Format("@AssistantId{0}", i), retail.RetailEntryList[i].AssistantId));
                cPars.Add(new SQLiteParameter(string.Format("@CommissionAmt{0}", i), retail.RetailEntryList[i].CommissionAmt));
                cPars.Add(new SQLiteParameter(string.Format("@PromotionFlag{0}", i), retail.RetailEntryList[i].PromotionFlag));
                cPars.Add(new SQLiteParameter(string.Format("@PromotionSheet{0}", i), retail.RetailEntryList[i].PromotionSheet));
                cPars.Add(new SQLiteParameter(string.Format("@TaxRate{0}", i), retail.RetailEntryList[i].TaxRate));
                cPars.Add(new SQLiteParameter(string.Format("@Memo{0}", i), retail.RetailEntryList[i].Memo));
                cPars.Add(new SQLiteParameter(string.Format("@CommisionOper{0}", i), retail.RetailEntryList[i].CommisionOper));
                cPars.Add(new SQLiteParameter(string.Format("@InvoiceFlag{0}", i), retail.RetailEntryList[i].InvoiceFlag));
                cPars.Add(new SQLiteParameter(string.Format("@PickUpType{0}", i), retail.RetailEntryList[i].PickUpType));
                cPars.Add(new SQLiteParameter(string.Format("@ParentId{0}", i), retail.RetailEntryList[i].ParentId));
                cPars.Add(new SQLiteParameter(string.Format("@PromotionFlag{0}", i), retail.RetailEntryList[i].PromotionFlag));
                cPars.Add(new SQLiteParameter(string.Format("@UnitFactor{0}", i), retail.RetailEntryList[i].UnitFactor));
                cPars.Add(new SQLiteParameter(string.Format("@AllPromotionSheet{0}", i), retail.RetailEntryList[i].AllPromotionSheet));
                cPars.Add(new SQLiteParameter(string.Format("@ActualWeight{0}", i), retail.RetailEntryList[i].ActualWeight));
                cPars.Add(new SQLiteParameter(string.Format("@FreshNeedWeighing{0}", i), retail.RetailEntryList[i].FreshNeedWeighing));
                cPars.Add(new SQLiteParameter(string.Format("@ItemIntegral{0}", i), retail.RetailEntryList[i].ItemIntegral));
                cPars.Add(new SQLiteParameter(string.Format("@UnitDiscountAmt{0}", i), retail.RetailEntryList[i].UnitDiscountAmt));
                cPars.Add(new SQLiteParameter(string.Format("@YsCashGiftNo{0}", i), retail.RetailEntryList[i].YsCashGiftNo));
                cPars.Add(new SQLiteParameter(string.Format("@YsDiscountAmt{0}", i), retail.RetailEntryList[i].YsDiscountAmt));
                cPars.Add(new SQLiteParameter(string.Format("@GiftDiscountNo{0}", i), retail.RetailEntryList[i].GiftDiscountNo));
                cPars.Add(new SQLiteParameter(string.Format("@ComboFlag{0}", i), retail.RetailEntryList[i].ComboFlag));
                cPars.Add(new SQLiteParameter(string.Format("@ComboItemId{0}", i), retail.RetailEntryList[i].ComboItemId));
                // After the loop the list holds 31 parameters per entry, matching the placeholders
                // written for that entry's index.
                cPars.Add(new SQLiteParameter(string.Format("@ComboItemSequence{0}", i), retail.RetailEntryList[i].ComboItemSequence));
            }
            return cPars;
        }

        /// <summary>
        /// 拼接插入零售付款的参数
        /// </summary>
        public List<SQLiteParameter> InsertRetailPayStr(Retail retail, ref string result)
        {
            // One list serves every payment line, kept apart by the index suffix.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            // Holds the current line's payment code for the balance rule below.
            string PayWay = "";
            // Throws when RetailPayList is null; InsertRetail calls this builder only when it is
            // not.
            for (int i = 0; i < retail.RetailPayList.Count; i++)
            {
                // Appends one semicolon-terminated INSERT per payment line with index-suffixed
                // placeholders, e.g. @PayWay0, @PayWay1.
                result += string.Format(@"insert into RetailPay (SheetId,Sequence,SellWay
                                                                ,PayWay,CardId,CoinId
                                                                ,ExchangeRate,PayAmt,CardBalance,PayDate,IsOnLineGift,OrderId,VipLimitPayFlowId) 
                                                          values(@SheetId{0},@Sequence{0},@SellWay{0}
                                                                ,@PayWay{0},@CardId{0},@CoinId{0}
                                                                ,@ExchangeRate{0},@PayAmt{0},@CardBalance{0},@PayDate{0},@IsOnLineGift{0},@OrderId{0},@VipLimitPayFlowId{0});", i);

                //付款明细自带单号时使用其单号
                string curretailid = string.IsNullOrEmpty(retail.RetailPayList[i].SheetId) ? retail.Id : retail.RetailPayList[i].SheetId;
                // A payment line with its own SheetId is saved under that sheet; otherwise under
                // the header Id.
                cPars.Add(new SQLiteParameter(string.Format("@SheetId{0}", i), curretailid));
                cPars.Add(new SQLiteParameter(string.Format("@Sequence{0}", i), retail.RetailPayList[i].Sequence));
                cPars.Add(new SQLiteParameter(string.Format("@SellWay{0}", i), retail.RetailPayList[i].SellWay));
                cPars.Add(new SQLiteParameter(string.Format("@PayWay{0}", i), retail.RetailPayList[i].PayWay));
                cPars.Add(new SQLiteParameter(string.Format("@CardId{0}", i), retail.RetailPayList[i].CardId));
                cPars.Add(new SQLiteParameter(string.Format("@CoinId{0}", i), retail.RetailPayList[i].CoinId));
                cPars.Add(new SQLiteParameter(string.Format("@ExchangeRate{0}", i), retail.RetailPayList[i].ExchangeRate));
                cPars.Add(new SQLiteParameter(string.Format("@PayAmt{0}", i), retail.RetailPayList[i].PayAmt));
                // PayDate is stored as the line carries it, with no default when it is empty.
                cPars.Add(new SQLiteParameter(string.Format("@PayDate{0}", i), retail.RetailPayList[i].PayDate));

                // PayWay must not be null, since ToUpper is called on it.
                PayWay = retail.RetailPayList[i].PayWay;
                // The code is compared case-insensitively: exactly X or T, or any code with
                // neither letter, uses the before-minus-paid rule below; a longer code containing
                // X or T, such as X1, stores the line's AfterBalanceAmt directly.
                if (PayWay.ToUpper() != "X" && PayWay.ToUpper() != "T" && (PayWay.ToUpper().Contains("X") || PayWay.ToUpper().Contains("T")))
                {
                    // For these card-type codes the balance after payment is taken as given.
                    cPars.Add(new SQLiteParameter(string.Format("@CardBalance{0}", i), retail.RetailPayList[i].AfterBalanceAmt));
                }
                else
                {
                    // Balance after payment is derived here, e.g. BeforeBalanceAmt 100 and PayAmt
                    // 30 store 70.
                    cPars.Add(new SQLiteParameter(string.Format("@CardBalance{0}", i), (retail.RetailPayList[i].BeforeBalanceAmt - retail.RetailPayList[i].PayAmt)));
                }
                cPars.Add(new SQLiteParameter(string.Format("@IsOnLineGift{0}", i), retail.RetailPayList[i].IsOnlineGiftItem));
                cPars.Add(new SQLiteParameter(string.Format("@OrderId{0}", i), retail.RetailPayList[i].OrderId));
                // Last of the 13 parameters for this line, matching the 13 placeholders in its
                // INSERT.
                cPars.Add(new SQLiteParameter(string.Format("@VipLimitPayFlowId{0}", i), retail.RetailPayList[i].VipLimitPayFlowId));
            }
            // The caller executes these with the concatenated text written into result.
            return cPars;
        }

        /// <summary>
        /// 拼接插入会员交易流水的参数
        /// </summary>
        public List<SQLiteParameter> InsertVipCashFlow(List<VipCashFlow> VipCashFlowList, string retailId, ref string result)
        {
            // Shares one list across all cash-flow rows, kept apart by the index suffix.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            // Throws when the list is null; InsertRetail only calls this builder when it is not.
            for (int i = 0; i < VipCashFlowList.Count; i++)
            {
                // One INSERT per cash-flow row, semicolon-terminated, with index-suffixed
                // placeholders such as @VipId0.
                result += string.Format(@"insert into VipCashFlow(VipId,AcqtualAmt,PayAmt,
                                                                             BalanceAmt,Type,OperId,
                                                                             OperDate,BranchId,Memo,
                                                                             RechargeSchemeId,ItemId,UseCounter)
                                                                      values(@VipId{0},@AcqtualAmt{0},@PayAmt{0},
                                                                             @BalanceAmt{0},@Type{0},@OperId{0},
                                                                             @OperDate{0},@BranchId{0},@Memo{0},
                                                                             @RechargeSchemeId{0},@ItemId{0},@UseCounter{0});", i);
                cPars.Add(new SQLiteParameter(string.Format("@VipId{0}", i), VipCashFlowList[i].VipId));
                cPars.Add(new SQLiteParameter(string.Format("@AcqtualAmt{0}", i), VipCashFlowList[i].AcqtualAmt));
                cPars.Add(new SQLiteParameter(string.Format("@PayAmt{0}", i), VipCashFlowList[i].PayAmt));
                cPars.Add(new SQLiteParameter(string.Format("@BalanceAmt{0}", i), VipCashFlowList[i].BalanceAmt));
                cPars.Add(new SQLiteParameter(string.Format("@Type{0}", i), VipCashFlowList[i].Type));
                cPars.Add(new SQLiteParameter(string.Format("@OperId{0}", i), VipCashFlowList[i].OperId));
                cPars.Add(new SQLiteParameter(string.Format("@OperDate{0}", i), VipCashFlowList[i].OperDate));
                cPars.Add(new SQLiteParameter(string.Format("@BranchId{0}", i), VipCashFlowList[i].BranchId));
                // Every cash-flow row written through this builder gets the same fixed Memo text,
                // whatever the row object holds.
                cPars.Add(new SQLiteParameter(string.Format("@Memo{0}", i), "POS系统支付流水"));
                // The sale's sheet Id is stored in RechargeSchemeId, which is how these rows are
                // tied to the sale.
                cPars.Add(new SQLiteParameter(string.Format("@RechargeSchemeId{0}", i), retailId));
                cPars.Add(new SQLiteParameter(string.Format("@ItemId{0}", i), VipCashFlowList[i].ItemId));
                cPars.Add(new SQLiteParameter(string.Format("@UseCounter{0}", i), VipCashFlowList[i].UseCounter));
            }
            // Twelve parameters per row, matching its placeholders.
            return cPars;
        }
        #endregion

        #region 移动销售
        /// <summary>
        /// 创建移动销售
        /// </summary>
        /// <param name="retail"></param>
        /// <param name="redata"></param>
        /// <param name="rpdata"></param>
        public void CreateDataToTemp(Retail retail, List<RetailEntry> redata, List<RetailPay> rpdata, List<VipCashFlow> VipCashFlowList)
        {
            // Does nothing when retail is null. Otherwise writes a copy of the header, its entries
            // and its payments into the _Temp tables under one transaction; redata and rpdata must
            // not be null because they are enumerated.
            if (retail != null)
            {
                // Only a subset of header columns is copied, fewer than InsertRetailStr writes.
                string cSql = "insert into Retail_Temp(Id,Type,BranchId,SellWay,VoucherId,Amount,SheetIntegralAmt,EarnedReward,CrmReceiptNo,TicketChangedFlag,ShiftId,BusinessDate,VipId,OperId,OperDate,OperBranchId,Memo) values(@Id,@Type,@BranchId,@SellWay,@VoucherId,@Amount,@SheetIntegralAmt,@EarnedReward,@CrmReceiptNo,@TicketChangedFlag,@ShiftId,@BusinessDate,@VipId,@OperId,@OperDate,@OperBranchId,@Memo)";

                string cSql1 = "insert into RetailEntry_Temp(SheetId,Sequence,ItemId,ActualQty,OriginalPrice,ActualPrice,SubAmt,AssistantId,CommissionAmt,PromotionFlag,PromotionSheet,TaxRate,Memo,CommisionOper,InvoiceFlag,AllPromotionSheet) values(@SheetId,@Sequence,@ItemId,@ActualQty,@OriginalPrice,@ActualPrice,@SubAmt,@AssistantId,@CommissionAmt,@PromotionFlag,@PromotionSheet,@TaxRate,@Memo,@CommisionOper,@InvoiceFlag,@AllPromotionSheet)";

                string cSql2 = "insert into RetailPay_Temp(SheetId,Sequence,SellWay,PayWay,CardId,CoinId,ExchangeRate,PayAmt,PayDate) values(@SheetId,@Sequence,@SellWay,@PayWay,@CardId,@CoinId,@ExchangeRate,@PayAmt,@PayDate)";

                // A time stamp to the second is appended to every Id below, so saving the same
                // sheet again in a later second creates new temp rows instead of clashing with the
                // earlier copy.
                string uniqueStr = DateTime.Now.ToString("yyyyMMddHHmmss");

                // All temp inserts share this transaction and are committed together once every
                // insert has returned.
                SQLiteTransaction sqlTran = GetTransaction_Sale();
                try
                {
                    List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                    // Example: sheet Id S with stamp yyyyMMddHHmmss T is stored as S_T.
                    cPars.Add(new SQLiteParameter("@Id", retail.Id + "_" + uniqueStr));
                    cPars.Add(new SQLiteParameter("@Type", retail.Type));
                    cPars.Add(new SQLiteParameter("@BranchId", retail.BranchId));
                    cPars.Add(new SQLiteParameter("@SellWay", retail.SellWay));
                    cPars.Add(new SQLiteParameter("@VoucherId", retail.VoucherId));
                    cPars.Add(new SQLiteParameter("@Amount", retail.Amount));
                    cPars.Add(new SQLiteParameter("@SheetIntegralAmt", retail.SheetIntegralAmt));
                    cPars.Add(new SQLiteParameter("@EarnedReward", retail.EarnedReward));
                    cPars.Add(new SQLiteParameter("@CrmReceiptNo", retail.CrmReceiptNo));
                    cPars.Add(new SQLiteParameter("@TicketChangedFlag", retail.TicketChangedFlag));
                    cPars.Add(new SQLiteParameter("@ShiftId", retail.ShiftId));
                    cPars.Add(new SQLiteParameter("@BusinessDate", retail.BusinessDate));
                    cPars.Add(new SQLiteParameter("@VipId", retail.VipId));
                    cPars.Add(new SQLiteParameter("@OperId", retail.OperId));
                    cPars.Add(new SQLiteParameter("@OperDate", retail.OperDate));
                    cPars.Add(new SQLiteParameter("@OperBranchId", retail.OperBranchId));
                    cPars.Add(new SQLiteParameter("@Memo", retail.Memo));
                    ExecuteNonQuery_Sale(cSql, sqlTran, cPars.ToArray());

                    List<SQLiteParameter> cPars1 = new List<SQLiteParameter>();
                    foreach (RetailEntry re in redata)
                    {
                        // The entry's own SheetId gets the suffix, not retail.Id, so entries keep
                        // whatever sheet they name.
                        cPars1.Add(new SQLiteParameter("@SheetId", re.SheetId + "_" + uniqueStr));
                        cPars1.Add(new SQLiteParameter("@Sequence", re.Sequence));
                        cPars1.Add(new SQLiteParameter("@ItemId", re.ItemId));
                        cPars1.Add(new SQLiteParameter("@ActualQty", re.ActualQty));
                        cPars1.Add(new SQLiteParameter("@OriginalPrice", re.OriginalPrice));
                        cPars1.Add(new SQLiteParameter("@ActualPrice", re.ActualPrice));
                        cPars1.Add(new SQLiteParameter("@SubAmt", re.SubAmt));
                        cPars1.Add(new SQLiteParameter("@AssistantId", re.AssistantId));
                        cPars1.Add(new SQLiteParameter("@CommissionAmt", re.CommissionAmt));
                        cPars1.Add(new SQLiteParameter("@PromotionFlag", re.PromotionFlag));
                        cPars1.Add(new SQLiteParameter("@PromotionSheet", re.PromotionSheet));
                        cPars1.Add(new SQLiteParameter("@TaxRate", re.TaxRate));
                        cPars1.Add(new SQLiteParameter("@Memo", re.Memo));
                        cPars1.Add(new SQLiteParameter("@CommisionOper", re.CommisionOper));
                        cPars1.Add(new SQLiteParameter("@InvoiceFlag", re.InvoiceFlag));
                        cPars1.Add(new SQLiteParameter("@AllPromotionSheet", re.AllPromotionSheet));
                        // Each entry is executed as its own statement with this transaction.
                        ExecuteNonQuery_Sale(cSql1, sqlTran, cPars1.ToArray());
                    }

                    List<SQLiteParameter> cPars2 = new List<SQLiteParameter>();
                    foreach (RetailPay rp in rpdata)
                    {
                        // Payments also keep their own SheetId plus the same suffix.
                        cPars2.Add(new SQLiteParameter("@SheetId", rp.SheetId + "_" + uniqueStr));
                        cPars2.Add(new SQLiteParameter("@Sequence", rp.Sequence));
                        cPars2.Add(new SQLiteParameter("@SellWay", rp.SellWay));
                        cPars2.Add(new SQLiteParameter("@PayWay", rp.PayWay));
                        cPars2.Add(new SQLiteParameter("@CardId", rp.CardId));
                        cPars2.Add(new SQLiteParameter("@CoinId", rp.CoinId));
                        cPars2.Add(new SQLiteParameter("@ExchangeRate", rp.ExchangeRate));
                        cPars2.Add(new SQLiteParameter("@PayAmt", rp.PayAmt));
                        cPars2.Add(new SQLiteParameter("@PayDate", rp.PayDate));
                        ExecuteNonQuery_Sale(cSql2, sqlTran, cPars2.ToArray());
                    }
                }
                catch (Exception)
                {
                    // Any failure rolls back every temp row written in this call and rethrows the
                    // exception.
                    RollbackTransaction_Sale();
                    throw;
                }
                // Commit runs only when no insert threw.
                CommitTransaction_Sale();
            }
        }
        #endregion

        #region 销售统计相关
        /// <summary>
        /// 销售汇总 - 按收银员汇总
        /// </summary>
        public DataTable GetSaleSum(string OperId, string BeginDate, string EndDate, string BranchId, string ColumnName)
        {
            // Sums one branch's sales per cashier; each measure weights a row by its SellWay. A
            // counts as sale, B and F count as return with weight -1, C as present, and A, B, C, F
            // all count into SubQty and SubAmt with weight +1. Values are truncated, not rounded:
            // a quantity sum of 2.3456 becomes 2345.6, cast to int 2345, then 2.345; amounts use
            // 100 for two decimals.
            string cSql = @" select Retail.BranchId as BranchId,
                                     Branch.Name as BranchName,
                                     rtrim(Operator.ID) as CashierID,
                                     rtrim(Operator.Name) as CashierName,
                                     cast(sum((case Retail.SellWay when 'A' then 1.00 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as SalesQty,
                                     cast(  sum((case Retail.SellWay when 'A' then 1.00 else 0 end) * RetailEntry.SubAmt*100) as int)/100.00  as SalesAmt,	
                                     cast(  sum((case Retail.SellWay when 'B' then -1.00 when 'F'  then -1 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as  ReturnQty,
                                     cast(  sum((case Retail.SellWay when 'B' then -1.00 when 'F' then -1 else 0 end) * RetailEntry.SubAmt*100) as int)/100.00 as  ReturnAmt,
                                     cast(   sum((case Retail.SellWay when 'C' then 1.00 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as PresentQty,
                                     cast(   sum((case Retail.SellWay when 'A' then 1.00 when 'B' then 1 when 'C' then 1 when 'F'then 1 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as  SubQty,
                                     cast(  sum((case Retail.SellWay when 'A'  then 1.00 when  'B'  then 1 when 'C'  then 1 when 'F' then 1  else 0 end) * RetailEntry.SubAmt*100) as int)/100.00 as SubAmt
                                from Retail,
                                     RetailEntry,
                                     wxbase.Branch as Branch ,
                                     wxbase.Item as Item,
                                     wxbase.Operator as  Operator
                               where Retail.Id=RetailEntry.SheetId
                                     and Retail.BranchId = Branch.Id
                                     and RetailEntry.ItemId=Item.Id
                                     and Operator.Id=Retail.OperId";
            // Parameters are added only for filters actually used, plus the two dates.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();

            // BranchId must not be null (it is trimmed); when empty, all branches are summed.
            if (!string.IsNullOrEmpty(BranchId.Trim()))
            {
                cSql += " and  ltrim(rtrim(Retail.branchid)) = @BranchId ";
                cPars.Add(new SQLiteParameter("@BranchId", BranchId.Trim()));
            }
            if (!string.IsNullOrEmpty(OperId.Trim()))
            {
                // Same double match on operator id or name as the sheet search.
                cSql += " and (Retail.OperId like '%' || @OperId || '%'  or Operator.Name like '%' || @OperName || '%') ";
                cPars.Add(new SQLiteParameter("@OperId", OperId.Trim()));
                cPars.Add(new SQLiteParameter("@OperName", OperId));
            }
            // ColumnName is written into the SQL as a Retail column name, so it must be one, such
            // as a date column used for the range.
            cSql += string.Format(" and Retail.{0} between @BeginDate and @EndDate", ColumnName);
            // Empty BeginDate falls back to ' 2000-1-1 ', whose leading space sorts before digits
            // and so leaves no lower bound.
            cPars.Add(new SQLiteParameter("@BeginDate", BeginDate.Trim() == "" ? " 2000-1-1 " : BeginDate));
            // Empty EndDate falls back to today's date text.
            cPars.Add(new SQLiteParameter("@EndDate", EndDate.Trim() == "" ? DateTime.Today.ToString("yyyy-MM-dd") : EndDate));
            // Rows are grouped by branch and trimmed operator name, so operators sharing one name
            // in a branch share one row.
            cSql += "      group by Retail.BranchId,Branch.Name,rtrim(Operator.Name)   ";
            return ExecuteDataTable_Sale(cSql, cPars.ToArray());
        }

        /// <summary>
        ///  销售汇总 - 按营业员汇总
        /// </summary>
        public DataTable GetSaleSumByAssistant(string OperId, string BeginDate, string EndDate, string BranchId, string ColumnName)
        {
            // Same measures as GetSaleSum, but per sales assistant: operators are matched to
            // RetailEntry.AssistantId after trimming both sides, so entries without a matching
            // assistant are left out.
            string cSql = @" select Retail.BranchId as BranchId,
                                     Branch.Name as BranchName,
                                     rtrim(Operator.ID) as CashierID,
                                     rtrim(Operator.Name) as AssistantName,
                                     cast(sum((case Retail.SellWay when 'A' then 1.00 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as SalesQty,
                                     cast(sum((case Retail.SellWay when 'A' then 1.00 else 0 end) * RetailEntry.SubAmt*100) as int)/100.00  as SalesAmt,	
                                     cast(sum((case Retail.SellWay when 'B' then -1.00 when 'F'  then -1 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as  ReturnQty,
                                     cast(sum((case Retail.SellWay when 'B' then -1.00 when 'F' then -1 else 0 end) * RetailEntry.SubAmt*100) as int)/100.00 as  ReturnAmt,
                                     cast(sum((case Retail.SellWay when 'C' then 1.00 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as PresentQty,
                                     cast(sum((case Retail.SellWay when 'A' then 1.00 when 'B' then 1 when 'C' then 1 when 'F'then 1 else 0 end) * RetailEntry.ActualQty*1000) as int)/1000.000 as  SubQty,
                                     cast(sum((case Retail.SellWay when 'A'  then 1.00 when  'B'  then 1 when 'C'  then 1 when 'F' then 1  else 0 end) * RetailEntry.SubAmt*100) as int)/100.00 as SubAmt
                                from Retail,
                                     RetailEntry,
                                     wxbase.Branch as Branch ,
                                     wxbase.Item as Item,
                                     wxbase.Operator as  Operator
                               where Retail.Id=RetailEntry.SheetId
                                     and Retail.BranchId = Branch.Id
                                     and RetailEntry.ItemId=Item.Id
                                     and rtrim(Operator.Id)=rtrim(RetailEntry.AssistantId)";
            // No operator filter exists here; the OperId argument is not used in this query.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();

            if (!string.IsNullOrEmpty(BranchId.Trim()))
            {
                // The stored branch id is trimmed on both sides before comparison, so padded
                // branch ids still match.
                cSql += " and  ltrim(rtrim(Retail.branchid)) = @BranchId ";
                cPars.Add(new SQLiteParameter("@BranchId", BranchId.Trim()));
            }
            // ColumnName selects which Retail column the date range applies to and is written into
            // the SQL text.
            cSql += string.Format(" and Retail.{0} between @BeginDate and @EndDate", ColumnName);
            cPars.Add(new SQLiteParameter("@BeginDate", BeginDate.Trim() == "" ? " 2000-1-1 " : BeginDate));
            cPars.Add(new SQLiteParameter("@EndDate", EndDate.Trim() == "" ? DateTime.Today.ToString("yyyy-MM-dd") : EndDate));
            // Grouping by trimmed operator name, as in GetSaleSum.
            cSql += "      group by Retail.BranchId,Branch.Name,rtrim(Operator.Name)   ";
            return ExecuteDataTable_Sale(cSql, cPars.ToArray());

        }
        #endregion

        #region 销售日结相关
        /// <summary>
        /// Builds the day-end figures for one duty day of a branch through six ref tables: payments
        /// per payment type with sheet counts, recharge totals, member cash-flow amounts,
        /// settlement amounts, delivery-platform receipts and coupon sales. PaymentList must have
        /// Id and CurrId columns, whose concatenation forms both compared codes and column names.
        /// </summary>
        public void GetCashierDaysum(string DutyTime, string BranchId, DataTable PaymentList,
            ref DataTable retailDt, ref DataTable vIpRechargeDt, ref DataTable ReturnVipAmtInfoDt, ref DataTable vipSettleDt, ref DataTable xddretailDt, ref DataTable dtCoupon)
        {
            //收款(收款不包括定金)
            string cSql = @"select * from (SELECT  A.BranchId  RBranchId,
	                                
	                                  a.BusinessDate  BusinessDate ";

            // One column is added per payment row, so the shape of retailDt depends on
            // PaymentList.
            foreach (DataRow dr in PaymentList.Rows)
            {
                // Id and CurrId are written into the SQL text as the compared code and in the
                // alias. Example with code ARMB: a payment of 100 adds 100 to RetailARMB; a
                // payment line of 30 with SellWay D matches both sums, adding 30 and subtracting
                // 60, net -30.
                cSql += string.Format(@",cast(sum((case b.PayWay||B.CoinId when '{0}' THEN 1  ELSE 0 END) * b.PayAmt) 
	                                              - sum((case B.SellWay||B.PayWay||B.CoinId when 'D{0}' THEN 1   ELSE 0 END) * 2 * PayAmt) as double) Retail{0} ", dr["Id"].ToString() + dr["CurrId"].ToString());
            }

            // The branch set is the given branch plus its child branches with Property '9'. t1
            // holds payment sums per branch and duty day, and t2, left-joined on branch, adds the
            // sheet count and the count of SellWay B sheets.
            cSql += " FROM retail a \r\n" +
                    @"      inner join retailpay b on a.id=b.sheetid 
                           where a.DutyTime =@DutyTime and
                                 a.branchId in (select id from wxbase.Branch where (Id=@BranchId or (ParentId=@BranchId and Property='9')))         
                        group by a.BranchId , a.DutyTime) t1

                    left join (select count(Id) as RetailRetailCount
                                ,SUM(case when SellWay ='B' then 1 else 0 end) as RetailReturnCount,BranchId	
					             from Retail
	  				             where Retail.DutyTime =@DutyTime
                                  and Retail.BranchId in (select id from wxbase.Branch where (Id=@BranchId or (ParentId=@BranchId and Property='9'))) group by BranchId) t2 on t1.RBranchId=t2.BranchId
                    ";

            // Both parameters are used several times in the text and bound once each.
            retailDt = ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });

            #region 查询折扣商品的商品大额
            // Replaced by the query result below; the empty table is only a starting value.
            DataTable discountAmt = new DataTable();
            // Discount per entry is (OriginalPrice, or ActualPrice when OriginalPrice is null,
            // minus ActualPrice or 0) times quantity, summed over the branch set: OriginalPrice
            // 12, ActualPrice 10, quantity 3 gives 6. A sum over no rows is null.
            string discountSql = @"
                        select SUM((ifnull(RetailEntry.OriginalPrice,RetailEntry.ActualPrice)-ifnull(RetailEntry.ActualPrice,0.00))* RetailEntry.ActualQty) as RetailDiscountAmt from Retail
                        left join RetailEntry on Retail.Id=RetailEntry.SheetId
                        where Retail.DutyTime =@DutyTime and
                                 Retail.branchId in (select id from wxbase.Branch where (Id=@BranchId or (ParentId=@BranchId and Property='9')))      ";
            discountAmt = ExecuteDataTable_Sale(discountSql, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });
            // The discount column is added only when retailDt has a row, and only the first row
            // gets the value.
            if (retailDt != null && retailDt.Rows.Count > 0)
            {
                if (discountAmt != null && discountAmt.Rows.Count > 0)
                {
                    // The column is named after the query's alias, RetailDiscountAmt, and its
                    // value is stored as text.
                    retailDt.Columns.Add(discountAmt.Columns[0].ColumnName);
                    retailDt.Rows[0][discountAmt.Columns[0].ColumnName] = discountAmt.Rows[0][0].ToString();
                }

            }
            #endregion

            //会员卡充值统计
            string cSql1 = @"SELECT  A.BranchId as vBranchId
							                
							                 ,substr(operdate,1,10) OperDate
                                             ,(select ifnull(sum(PresentAmt),'0.00')
                                                 from viprecharge 
                                                where substr(operdate,1,10)=substr(A.operdate,1,10)       
                                                      and               
                                                      branchid=A.branchId ) as zsAmt  
                    ";

            // Recharge columns exist only for payment codes other than E, S, T, V and N (compared
            // upper-case). Each sums PayAmt with A lines counted +1 and D lines -1, e.g. A 200 and
            // D 50 give 150. zsAmt sums PresentAmt over all recharges of the same branch and
            // calendar day.
            foreach (DataRow dr in PaymentList.AsEnumerable().Where(a => a["Id"].ToString().ToUpper() != "E" && a["Id"].ToString().ToUpper() != "S" && a["Id"].ToString().ToUpper() != "T" && a["Id"].ToString().ToUpper() != "V" && a["Id"].ToString().ToUpper() != "N").ToList())
            {
                // Column names take the form Vip plus Id plus CurrId, e.g. VipARMB.
                cSql1 += string.Format(@",SUM((CASE B.SellWay||B.PayWay||B.CoinId WHEN 'A{0}' THEN 1 WHEN  'D{0}'  then -1  ELSE 0 END) * B.PayAmt )  Vip{0}", dr["Id"].ToString() + dr["CurrId"].ToString());
            }


            // Unlike the payment query, recharges are filtered on the given branch only, without
            // child branches, and grouped by branch and the first ten characters of OperDate.
            cSql1 += " FROM  VipRecharge A \r\n" +
                     @"      INNER JOIN VipRechargeEntry B ON A.Id=B.sheetid  
                                where A.DutyTime = @DutyTime and
                                      a.branchId =@BranchId             
                             GROUP BY A.BranchId,substr(operdate,1,10) ";
            // Parameters are bound by name.
            vIpRechargeDt = ExecuteDataTable_Sale(cSql1, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });

            //还押金统计
            string cSql2 = @"SELECT A.BranchId,
                                                                
                                                                substr(operdate,1,10) operdate,
                                                                sum(case A.[type] when 3 then A.PayAmt else 0 end) DepositAmt,
                                                                sum(case A.[type] when 6 then A.PayAmt else 0 end) returnAmt,
                                                                sum(case A.[type] when 4 then A.PayAmt else 0 end) returnCountAmt	 
                                                           FROM VipCashFlow  A
                                                          where  A.DutyTime =@DutyTime  AND
                                                                 a.branchId=@BranchId 
                                                       GROUP BY A.BranchId,substr(operdate,1,10) ";
            // From member cash flows of the duty day: type 3 sums into DepositAmt, 6 into
            // returnAmt and 4 into returnCountAmt, grouped by branch and calendar day.
            ReturnVipAmtInfoDt = ExecuteDataTable_Sale(cSql2, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });

            //格子的结算统计
            string cSql4 = string.Empty;
            // Built below from the delivery-platform query; the initial empty value is replaced.
            string cSql5 = string.Empty;
            // Settlement columns skip payment codes S, G, E, T, N, U, V, W, Y and X (compared
            // upper-case).
            foreach (DataRow dr in PaymentList.AsEnumerable().Where(a => a["Id"].ToString().ToUpper() != "S" && a["Id"].ToString().ToUpper() != "G" && a["Id"].ToString().ToUpper() != "E" && a["Id"].ToString().ToUpper() != "T" && a["Id"].ToString().ToUpper() != "N" && a["Id"].ToString().ToUpper() != "U" && a["Id"].ToString().ToUpper() != "V" && a["Id"].ToString().ToUpper() != "W" && a["Id"].ToString().ToUpper() != "Y" && a["Id"].ToString().ToUpper() != "X").ToList())
            {
                // PayWay is compared with 'RMB' appended, so only codes whose CurrId is RMB can
                // match; GZ columns for other currencies stay at 0.
                cSql4 += string.Format(" ,SUM(case RTRIM(PayWay)||'RMB' when '{0}' then VipSettle.SettleAmt else 0 end ) as 'GZ{0}'   ", dr["Id"].ToString() + dr["CurrId"].ToString());
            }
            // With no GROUP BY this aggregate returns exactly one row even when no settlement
            // exists, carrying an empty OperId and null sums.
            cSql4 = string.Format(@"select  '' as OperId {0}
					                            from VipSettle
	  				                           where VipSettle.DutyTime = @DutyTime and 
							                         VipSettle.BranchId =@BranchId "
                                                  , cSql4);

            // Binds the same duty day and branch as the other queries.
            vipSettleDt = ExecuteDataTable_Sale(cSql4, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });

            //小当销售统计
            cSql5 = @"select 'Retail'||(Case when wmCode in('MEITUAN_PAY','MEITUAN_ERP') then 'MEITUAN_PAY'
                                                when wmCode in('E_PAY','E_AUTH_PAY') then 'E_PAY'
                                                when wmCode in('BAIDU_PAY','BAIDU_AUTH','BAIDU_ERP') then 'BAIDU_PAY'
                                                else wmCode end) as wmCode,SUM(shopReceiptAmount) shopReceiptAmount
                                                from  EvtatixRetail  
                                                left join Retail R1 on EvtatixRetail.id=R1.UniquenessStr
                                                WHERE 1=1 and not exists(select 1 from Retail R2 where R2.VoucherId=R1.Id and R2.SellWay='F' ) and EvtatixRetail.payType = 2
                                                and R1.DutyTime =@DutyTime and R1.BranchId =@BranchId 
                                                group by Case when wmCode in('MEITUAN_PAY', 'MEITUAN_ERP') then 'MEITUAN_PAY'
                                                when wmCode in('E_PAY', 'E_AUTH_PAY') then 'E_PAY'
                                                when wmCode in('BAIDU_PAY', 'BAIDU_AUTH', 'BAIDU_ERP') then 'BAIDU_PAY'
                                                else wmCode end  ";
            // Sums shopReceiptAmount per platform code for delivery orders with payType 2, matched
            // to local sales through Retail.UniquenessStr. Several codes are folded into one, e.g.
            // E_AUTH_PAY counts as E_PAY. Orders whose sale has a SellWay F sheet pointing at it
            // are left out.
            xddretailDt = ExecuteDataTable_Sale(cSql5, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });

            #region 卡券充值统计
            // Coupon sales are matched by the first ten characters of operdate against DutyTime,
            // so this only matches when DutyTime has that same ten-character date form.
            string cSql6 = @"select SUM(PayAmt) as CouponAmt
                               from CouponRetail 
                               where BranchId=@BranchId and substr(operdate,1,10)=@DutyTime";
            // Returns one row; CouponAmt is null when no coupon sale matched.
            dtCoupon = ExecuteDataTable_Sale(cSql6, new SQLiteParameter[] { new SQLiteParameter("@BranchId", BranchId), new SQLiteParameter("@DutyTime", DutyTime) });
            #endregion

        }

        /// <summary>
        /// 取本岗或营业收开始、结束时间  
        /// </summary>
        /// <param name="DutyTime"></param>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="IsDaySum"></param>
        /// <returns></returns>
        public DataTable GetCashierDaysumDate(string BranchId, string DutyTime, string OperId, bool IsDaySum = false)
        {
            // Returns the first and last OperDate of sheets for a duty day: of the whole branch
            // when IsDaySum is true, of one operator otherwise. A call with three arguments binds
            // to the overload without the flag, as C# prefers the candidate that needs no default.
            string cSql = @"select MIN(OperDate) as BeginWorkTime,max(OperDate) as EndWorkTime From Retail where 1=1  ";
            // Replaced by the query result in either branch.
            DataTable dd = new DataTable();
            // Day-end mode ignores OperId.
            if (IsDaySum)
            {
                cSql += @" AND DutyTime=@DutyTime AND BranchId=@BranchId ";
                // Aggregates without GROUP BY, so one row comes back even with no sheets, holding
                // nulls.
                dd = ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@BranchId", BranchId) });
            }
            else
            {
                // Per-operator mode narrows by OperId as well.
                cSql += @" and BranchId=@BranchId AND DutyTime=@DutyTime AND OperId=@OperId ";
                dd = ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@BranchId", BranchId), new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@OperId", OperId) });
            }
            // One row, with nulls when no sheet matched.
            return dd;
        }
        #endregion

        #region 零售流水同期对比
        //获取客户交易明细表
        public DataTable GetRetailList(string strWhere, string BeginDate, string EndDate, string BranchId, string OperId)
        {
            // Lists each sold line of a customer's sheets with item, sale-way and cashier names.
            // Item, branch and dictionary joins are inner, so lines missing any of them are
            // dropped; ItemName follows the same three-way barcode-name rule as the sheet detail.
            string cSql = "select Retail.Id as SheetId,\r\n" +
                                     "     Retail.VipId as VipId,\r\n" +
                                     "     Retail.BranchId as BranchId,\r\n" +
                                     "		 Branch.Name as BranchName,\r\n" +
                                     "		 Retail.OperDate as OperDate,\r\n" +
                                     "     Retail.Memo as Memo,\r\n" +
                                     "		 DictTable.OptionName as SellWayName,\r\n" +
                                     "		 RetailEntry.ItemId as ItemId,\r\n" +
                                     "		 Item.Barcode as Barcode,\r\n" +
                                     "		 case when rtrim(H.BarcodeName) is null then ITEM.Name\r\n" +
                                     "			else case when rtrim(H.BarcodeName) = ''\r\n" +
                                     "				 then ITEM.Name || '(' || I.Name || ')'\r\n" +
                                     "				 else H.BarcodeName\r\n" +
                                     "				 end\r\n" +
                                     "		 end as ItemName,\r\n" +
                                     "		 RetailEntry.ActualQty as ActualQty,\r\n" +
                                     "		 RetailEntry.ActualPrice as ActualPrice,\r\n" +
                                     "		 RetailEntry.SubAmt as SubAmt,\r\n" +
                                     "		 Cashier.Name as CashierName	\r\n" +
                                     "FROM Retail   \r\n" +
                                     "            INNER JOIN RetailEntry  ON Retail.ID=RetailEntry.SHEETID\r\n" +
                                     "            INNER JOIN wxbase.ITEM  ON RetailEntry.ITEMID = ITEM.ID\r\n" +
                                     "            INNER JOIN wxbase.Branch  ON Retail.BRANCHID = Branch.ID\r\n" +
                                     "            INNER JOIN wxbase.dicttable  ON dicttable.OptionId=Retail.SellWay\r\n" +
                                     "            LEFT JOIN wxbase.Vip  ON Retail.VIPID = Vip.ID \r\n" +
                                     "            LEFT JOIN wxbase.Operator as Cashier   ON Retail.OPERID =Cashier.ID \r\n" +
                                     "            LEFT JOIN wxbase.ItemBarcodeUnit AS H on RetailEntry.ItemId = H.ItemId and RetailEntry.Barcode = H.Barcode\r\n" +
                                     "            LEFT JOIN wxbase.Unit AS I on I.Id =H.UnitId  where 1=1 ";
            // BranchId, OperId, strWhere and BeginDate are trimmed below, so none may be null.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            if (!string.IsNullOrEmpty(BranchId.Trim()))
            {
                // Both sides are compared after trimming the stored value.
                cSql += " and  ltrim(rtrim(Retail.BranchId)) = @BranchId ";
                cPars.Add(new SQLiteParameter("@BranchId", BranchId.Trim()));
            }
            if (!string.IsNullOrEmpty(OperId.Trim()))
            {
                cSql += " and  ltrim(rtrim(Retail.OperId)) = @OperId ";
                cPars.Add(new SQLiteParameter("@OperId", OperId.Trim()));
            }
            if (!string.IsNullOrEmpty(strWhere.Trim()))
            {
                // strWhere is taken as a member id and matched exactly, not as SQL text.
                cSql += " and (Retail.VipId = @VipId)";
                cPars.Add(new SQLiteParameter("@VipId", strWhere.Trim()));
            }
            if (!string.IsNullOrEmpty(BeginDate.Trim()))
            {
                // The range is applied only when BeginDate is given, and then EndDate is bound as
                // it is, even if empty.
                cSql += " and Retail.OperDate between @BeginDate and @EndDate";
                // Bounds are compared as text against OperDate.
                cPars.Add(new SQLiteParameter("@BeginDate", BeginDate.Trim()));
                cPars.Add(new SQLiteParameter("@EndDate", EndDate.Trim()));
            }
            // Vip is left-joined but this comparison is not true when Vip.SendDate is null, so
            // sheets without a matching member drop out; kept sheets are those made on or after
            // the member's SendDate.
            cSql += " and Retail.OperDate >= Vip.SendDate order by Retail.OperDate desc ";
            // Results are newest OperDate first.
            return ExecuteDataTable_Sale(cSql, cPars.ToArray());
        }
        #endregion

        #region 零售流水统计_按商品和时间统计
        /// <summary>
        /// 零售流水统计，ColumnName为统计所依据的日期列
        /// </summary>
        public DataTable RetailStatisticRetailFlow(string BranchId, string BeginDate, string EndDate,
            string ItemId, string AssistantId, string OperId, string ItemClsId, string ColumnName, string ComboFlag, int Base_ItemCls_LevelLength = 0, string ClsLevel = "1")
        {
            // Starts at a true condition so every optional filter can start with ' and'.
            string cWhere = " 1=1 ";
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            // Empty or null filters are skipped; none of these arguments is trimmed.
            if (!string.IsNullOrEmpty(AssistantId))
            {
                cWhere += " and  RetailEntry.AssistantId = @AssistantId ";
                cPars.Add(new SQLiteParameter("@AssistantId", AssistantId));
            }
            if (!string.IsNullOrEmpty(OperId))
            {
                cWhere += " and  Retail.OperId = @OperId ";
                cPars.Add(new SQLiteParameter("@OperId", OperId));
            }

            if (!string.IsNullOrEmpty(ItemClsId))
            {
                cWhere += " and  wxbase.Item.ItemClsId = @ItemClsId ";
                cPars.Add(new SQLiteParameter("@ItemClsId", ItemClsId));
            }
            // Keeps entries whose ComboFlag differs from the given value, so passing a flag hides
            // those lines.
            if (!string.IsNullOrEmpty(ComboFlag) && ComboFlag != "")
            {
                cWhere += " and RetailEntry.ComboFlag != @ComboFlag ";
                cPars.Add(new SQLiteParameter("@ComboFlag", ComboFlag));
            }
            // Only placeholders {3} (the optional filters) and {4} (ColumnName) appear in the
            // text; the other format arguments are not used. Each item class is paired with a
            // class of level @ClsLevel whose Id starts its own trimmed Id, via CHARINDEX(...) = 1,
            // giving BigClsId and BigClsName, empty when none matches. DiscountSubAmt is
            // (OriginalPrice - ActualPrice) × ActualQty, e.g. 12 - 10 at quantity 3 gives 6.
            string cSql = string.Format(@"select retail.id sheetId,
                                                   wxbase.Item.Id ItemId,
	                                               wxbase.item.Barcode Barcode,
	                                               wxbase.item.Name ItemName,
	                                               RetailEntry.ActualQty ActualQty,
                                                   retailentry.ActualPrice ActualPrice,
	                                               RetailEntry.SubAmt SubAmt, 
                                                   wxbase.ItemCls.Name  ItemClsName,
                                                   wxbase.ItemCls.Id  ItemClsId,
                                                   (RetailEntry.OriginalPrice-RetailEntry.ActualPrice)*RetailEntry.ActualQty as DiscountSubAmt,
                                                   RetailEntry.ComboFlag ComboFlag,
                                                   ifnull(BigItemCls.BigClsId,'') as BigClsId,
                                                   ifnull(BigItemCls.BigClsName,'') as BigClsName
                                                   from Retail 
		                        inner join RetailEntry on Retail.Id = RetailEntry.SheetId
                                inner join wxbase.Item on RetailEntry.ItemId = wxbase.Item.Id
                                inner join wxbase.ItemCls on wxbase.Item.ItemClsId = wxbase.ItemCls.Id
                                inner join (
                                            select a.Id as Id,a.Name as name,b.Id as BigClsId,b.Name as BigClsName
		                                      from wxbase.ItemCls a
	                                     left join (           
				                                select Id,Name
				                                    from wxbase.ItemCls as ItemCls
				                                    where ItemCls.Level = @ClsLevel
				                                   ) b on CHARINDEX(rtrim(ltrim(b.Id)) ,rtrim(ltrim(a.Id))) = 1 
                                            ) as  BigItemCls on  Item.ItemClsId = BigItemCls.Id 
                                     where Retail.BranchId=@BranchId and
                                           {3} and
                                           Retail.{4} between @BeginDate and @EndDate
		                        order by retail.OperDate  desc", BranchId, BeginDate, EndDate, cWhere, ColumnName, Base_ItemCls_LevelLength, ClsLevel);
            // ClsLevel defaults to "1" and is bound as text.
            cPars.Add(new SQLiteParameter("@ClsLevel", ClsLevel));
            cPars.Add(new SQLiteParameter("@BranchId", BranchId));
            // The dates are bound unchanged; no default applies, so empty text selects nothing.
            cPars.Add(new SQLiteParameter("@BeginDate", BeginDate));
            cPars.Add(new SQLiteParameter("@EndDate", EndDate));
            // ItemId is not part of the SQL; it is applied in memory below.
            DataTable dt2 = ExecuteDataTable_Sale(cSql, cPars.ToArray());

            // Filters after the query through the table's DataView, returning a new table with
            // only that item's rows.
            if (!string.IsNullOrEmpty(ItemId))
            {
                DataView dv = dt2.DefaultView;
                // Single quotes are doubled for the RowFilter expression, so an ItemId O'B is
                // written as 'O''B'.
                dv.RowFilter = " ItemId='" + ItemId.Replace("'", "''") + "'";
                dt2 = dv.ToTable();
            }
            // Without an ItemId the full query result is returned.
            return dt2;
        }
        #endregion

        #region 判断本地是否存在相同的单号
        /// <summary>
        /// 查询指定单号的零售单是否有
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public bool ExistPosSheetId(string sheetId)
        {
            // Any exception, including a failed query, is answered with false.
            try
            {
                // Looks for the trimmed sheet number in both Retail.Id and RetailSheetNo.SheetNo;
                // a match in either counts.
                string cSql = @"select 1 from 
                                            (
                                            select trim(id) as Id from Retail where trim(id)=@SheetId
                                            union all
                                            select trim(SheetNo) as Id from RetailSheetNo where trim(SheetNo)=@SheetId
                                            ) a";
                // With no match there is no scalar, and the conversion is given 0 as its fallback,
                // so the result is false; a match gives 1.
                return BaseUtil.VarToInt(ExecuteScalar_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", sheetId) }), 0) > 0;
            }
            catch (Exception)
            {
                // A failing lookup reports the number as free.
                return false;
            }
        }
        #endregion

        #region 获取最新的单号
        /// <summary>
        /// Finds the latest local sale sheet number for one POS, date and key, read by the caller
        /// from the text returned. The key is 'posId;posDate;queryKey' and must have at least three
        /// parts.
        /// </summary>
        public string GetLocalMaxFlowId(string key)
        {
            string result = string.Empty;
            // Fewer than three parts throw IndexOutOfRangeException on the index reads below.
            string[] temp = key.Split(';');
            string posId = temp[0];
            string posDate = temp[1];
            string queryKey = temp[2];
            // The LIKE pattern is 'RT', the POS id, six single-character wildcards, the query key,
            // four characters and anything after; substr(Id,6,6) compares six characters from
            // position 6 with posDate, which fits a three-character POS id. The first select gives
            // the Id of the most recent sheet by OperDate, the second the highest Id.
            string cSql = @" select * from (select (Id)
                                            from Retail 
                                             where Id like 'RT' || @PosId || '______' || @QueryKey || '____%' 
                                                   and substr(Id,6,6) <=@PosDate order by OperDate desc limit 1) a
                                            union all 
                                             select max(Id) as Id
                                              from Retail 
                                             where Id like 'RT' || @PosId || '______' || @QueryKey || '____%' 
                                                   and substr(Id,6,6) <=@PosDate 
                                            ";
            // The appended length test becomes part of the second select's WHERE only. A
            // one-character key means 16 characters: 2 + 3 + 6 + 1 + 4.
            if (queryKey.Length == 1)
            {
                cSql += " and length(trim(Id))==16  ";
            }
            // A two-character key means 17 characters, one more for the key.
            if (queryKey.Length == 2)
            {
                cSql += " and length(trim(Id))==17 ";
            }
            // The three parts are bound as parameters.
            DataSet ds = ExecuteDataSet_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@PosId", posId), new SQLiteParameter("@QueryKey", queryKey), new SQLiteParameter("@PosDate", posDate) });

            // Rows[0] is the most recent sheet when the first select found one; otherwise it is
            // the max row.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // A null value reads as an empty string through ToString.
                string Id = ds.Tables[0].Rows[0][0].ToString();
                // Two rows mean both selects returned something: the max Id is used unless it is
                // empty or its last four characters are 9999.
                if (ds.Tables[0].Rows.Count > 1)
                {
                    string all = ds.Tables[0].Rows[1][0].ToString();
                    // Example: max Id ending 0412 is returned; max Id ending 9999 hands back the
                    // most recent sheet's Id instead.
                    if (all.Length == 0 || all.Substring(all.Length - 4, 4) == "9999")//如果当天流水已达到9999则从当前时间重新计算，
                    {
                        result = Id;
                    }
                    else
                    {
                        result = all;
                    }
                }
                else
                {
                    // With one row its value is returned as is, which may be empty when the max
                    // found nothing.
                    result = Id;
                }
            }
            // Empty when nothing matched.
            return result;
        }

        /// <summary>
        /// 获取本地存在会员充值单的最大ID
        /// </summary>
        /// <returns></returns>
        public string GetLocalVipMaxFlowId(string key)
        {
            // Stays empty when no recharge sheet matches.
            string result = string.Empty;
            // Matches recharge ids that start with 'VR' followed by the whole key.
            string cSql = "select max(Id) from VipRecharge where Id like 'VR' || @Key || '%' ";
            // Everything after the first nine characters of key is the query key; a key shorter
            // than nine characters throws ArgumentOutOfRangeException.
            string queryKey = key.Substring(9, key.Length - 9);
            // A key of ten characters leaves a one-character query key and requires Id length 16:
            // 'VR' plus ten characters plus four more.
            if (queryKey.Length == 1)
            {
                cSql += " and length(trim(Id))==16  ";
            }
            // A key of eleven characters leaves a two-character query key and requires 17.
            if (queryKey.Length == 2)
            {
                cSql += " and length(trim(Id))==17 ";
            }
            // max() gives one row even without a match, holding null.
            object maxId = ExecuteScalar_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@Key", key) });
            // Both a missing scalar and a null value come back as an empty string.
            if (maxId != null && maxId.ToString() != "")
                result = maxId.ToString();
            return result;
        }
        #endregion

        #region 插入支付宝支付流水信息
        /// <summary>
        /// 插入支付宝支付历史信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="OffLineTradeNo"></param>
        /// <param name="Amt"></param>
        /// <returns></returns>
        public bool insertZFBRetailEntry(string sheetId, string OffLineTradeNo, JalnoVo.ZFBInterFaceReturnInfo.returnPay ZFBReturnInfo, string Amt)
        {
            // Reports whether the insert wrote a row; errors are swallowed and reported as false.
            bool hand = false;
            // All three insertZFBRetailEntry overloads write the same ten columns and differ only
            // in where the values come from.
            string cSql = "insert into ZFBRetailEntry(SheetId,OfflineTradeNo,OnlineTradeNo,TradeNo,BuyerLogonID,PayTime,FundBills,PayType,PayAmt,PayCompletedType)" +
                "  values(@SheetId,@OfflineTradeNo,@OnlineTradeNo,@TradeNo,@BuyerLogonID,@PayTime,@FundBills,@PayType,@PayAmt,@PayCompletedType)";

            try
            {
                List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                cPars.Add(new SQLiteParameter("@SheetId", sheetId));
                cPars.Add(new SQLiteParameter("@OffLineTradeNo", OffLineTradeNo));
                // With a gateway reply, its trade data is stored and PayType is '1'; without one,
                // blanks are stored with PayType '2'.
                if (ZFBReturnInfo != null)
                {
                    cPars.Add(new SQLiteParameter("@OnlineTradeNo", ZFBReturnInfo.OnlineTradeNo));
                    cPars.Add(new SQLiteParameter("@TradeNo", ZFBReturnInfo.TradeNo));
                    cPars.Add(new SQLiteParameter("@BuyerLogonID", ZFBReturnInfo.BuyerLogonID));
                    cPars.Add(new SQLiteParameter("@PayTime", ZFBReturnInfo.PayTime));
                    cPars.Add(new SQLiteParameter("@FundBills", ZFBReturnInfo.FundBills));
                    cPars.Add(new SQLiteParameter("@PayType", "1"));
                }
                else
                {
                    cPars.Add(new SQLiteParameter("@OnlineTradeNo", ""));
                    cPars.Add(new SQLiteParameter("@TradeNo", ""));
                    cPars.Add(new SQLiteParameter("@BuyerLogonID", ""));
                    cPars.Add(new SQLiteParameter("@PayTime", ""));
                    cPars.Add(new SQLiteParameter("@FundBills", ""));
                    cPars.Add(new SQLiteParameter("@PayType", "2"));//2   表示查不到
                }
                // The amount is stored as text given by the caller.
                cPars.Add(new SQLiteParameter("@PayAmt", Amt));
                // PayCompletedType is '1' in both cases here.
                cPars.Add(new SQLiteParameter("@PayCompletedType", "1"));
                // True when at least one row was inserted.
                hand = ExecuteNonQuery_Sale(cSql, cPars.ToArray()) > 0 ? true : false;
            }
            catch (Exception)
            {
                hand = false;
            }
            return hand;
        }

        /// <summary>
        /// Writes one coupon row per non-empty code in couponAllCode and returns true, or false on
        /// any error. Codes are split on commas: A,,B gives two rows, A and B. Rows inserted before
        /// a failure stay, since no transaction wraps the loop.
        /// </summary>
        public bool insertEVTATIXTgq(string sheetId, JalnoVo.EvtatixTgqReault tgqModel)
        {
            string cSql = @" INSERT INTO  evtatix_t_pay_ticket_list 
           ( cBill_C , couponCode , dbusiness , couponDesc , couponPrice 
           , couponDiscountPrice , disamount  , couponState , couponName , expireDate 
           , buyingDate  , usingDate , couponType , operid , other2 , couponNum , couponAllCode )
            VALUES
           ( @cBill_C, @couponCode, @dbusiness, @couponDesc, @couponPrice
           , @couponDiscountPrice, @disamount, @couponState , @couponName, @expireDate
           , @buyingDate, @usingDate, @couponType, @operid, @other2, @couponNum, @couponAllCode)";

            try
            {
                // couponAllCode must not be null, since Split is called on it.
                string[] couponAllCodes = tgqModel.couponAllCode.Split(',');
                foreach (string code in couponAllCodes)
                {
                    if (!string.IsNullOrEmpty(code))
                    {
                        List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                        cPars.Add(new SQLiteParameter("@cBill_C", tgqModel.cBill_C));
                        cPars.Add(new SQLiteParameter("@couponCode", code));
                        // Business time is stored with seconds; expiry, buying and using dates
                        // below are stored at midnight.
                        cPars.Add(new SQLiteParameter("@dbusiness", tgqModel.dbusiness.ToString("yyyy-MM-dd HH:mm:ss")));
                        cPars.Add(new SQLiteParameter("@couponDesc", tgqModel.couponDesc));
                        cPars.Add(new SQLiteParameter("@couponPrice", tgqModel.couponPrice));
                        cPars.Add(new SQLiteParameter("@couponDiscountPrice", tgqModel.couponDiscountPrice));
                        // disamount is couponDiscountPrice minus couponPrice, e.g. 30 and 25 give
                        // 5.
                        cPars.Add(new SQLiteParameter("@disamount", tgqModel.couponDiscountPrice - tgqModel.couponPrice));
                        cPars.Add(new SQLiteParameter("@couponState", tgqModel.couponState));
                        cPars.Add(new SQLiteParameter("@couponName", tgqModel.couponName));
                        cPars.Add(new SQLiteParameter("@expireDate", tgqModel.expireDate1.ToString("yyyy-MM-dd 00:00:00")));
                        cPars.Add(new SQLiteParameter("@buyingDate", tgqModel.buyingDate1.ToString("yyyy-MM-dd 00:00:00")));
                        cPars.Add(new SQLiteParameter("@usingDate", tgqModel.usingDate1.ToString("yyyy-MM-dd 00:00:00")));
                        cPars.Add(new SQLiteParameter("@couponType", tgqModel.couponType));
                        cPars.Add(new SQLiteParameter("@operid", tgqModel.operid));
                        cPars.Add(new SQLiteParameter("@other2", tgqModel.other2));
                        // Each row stands for one code, so couponNum is 1, while couponAllCode
                        // keeps the full list on every row.
                        cPars.Add(new SQLiteParameter("@couponNum", 1));
                        cPars.Add(new SQLiteParameter("@couponAllCode", tgqModel.couponAllCode));

                        ExecuteNonQuery_Sale(cSql, cPars.ToArray());
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception stops the loop and returns false.
                return false;
            }
        }

        /// <summary>
        /// 查询支付宝支付历史表中信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public bool ExistZFBRetailEntry(string sheetId)
        {
            // Both stored and given sheet ids are trimmed before comparing.
            string cSql = @"select count(1)  from ZFBRetailEntry where trim(SheetId)=@SheetId";
            // count(1) returns one row, so the scalar is present; sheetId must not be null because
            // it is trimmed.
            int count = int.Parse(ExecuteScalar_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", sheetId.Trim()) }).ToString());
            //防止弱类。
            int intCount = BaseUtil.VarToInt(count, 0);
            // True for one or more matching rows.
            if (!string.IsNullOrEmpty(count.ToString()) && count > 0) return true; else return false;
        }

        /// <summary>
        /// 插入支付宝支付历史信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="OffLineTradeNo"></param>
        /// <param name="Amt"></param>
        /// <returns></returns>
        public bool insertZFBRetailEntry(string sheetId, string OffLineTradeNo, string Amt, string PayCompletedType, string PayType, string OnlineTradeNo, string EvtatixType)
        {
            // Same table as the other overloads, with values supplied by the caller; errors return
            // false.
            bool hand = false;
            string cSql = "insert into ZFBRetailEntry(SheetId,OfflineTradeNo,OnlineTradeNo,TradeNo,BuyerLogonID,PayTime,FundBills,PayType,PayAmt,PayCompletedType)" +
                         "  values(@SheetId,@OfflineTradeNo,@OnlineTradeNo,@TradeNo,@BuyerLogonID,@PayTime,@FundBills,@PayType,@PayAmt,@PayCompletedType)";
            try
            {
                List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                cPars.Add(new SQLiteParameter("@SheetId", sheetId));
                cPars.Add(new SQLiteParameter("@OffLineTradeNo", OffLineTradeNo));
                cPars.Add(new SQLiteParameter("@OnlineTradeNo", OnlineTradeNo));
                cPars.Add(new SQLiteParameter("@TradeNo", ""));
                cPars.Add(new SQLiteParameter("@BuyerLogonID", ""));
                // PayTime is the local time at insert as yyyyMMddHHmmss, not a time from the
                // payment reply.
                cPars.Add(new SQLiteParameter("@PayTime", System.DateTime.Now.ToString("yyyyMMddHHmmss")));
                // The FundBills column is filled from EvtatixType here.
                cPars.Add(new SQLiteParameter("@FundBills", EvtatixType));
                cPars.Add(new SQLiteParameter("@PayType", PayType));
                cPars.Add(new SQLiteParameter("@PayAmt", Amt));
                cPars.Add(new SQLiteParameter("@PayCompletedType", PayCompletedType));
                // True when a row was inserted.
                hand = ExecuteNonQuery_Sale(cSql, cPars.ToArray()) > 0 ? true : false;
            }
            catch (Exception)
            {
                hand = false;
            }
            return hand;
        }
        /// <summary>
        /// 插入退款疑问记录
        /// </summary>
        /// <param name="offLineTradeNo"></param>
        /// <param name="payAmt"></param>
        /// <param name="payName"></param>
        /// <returns></returns>
        public bool InsertEvtatixRefundQuestion(string offLineTradeNo, string payAmt, string payName)
        {
            // Writes a refund query record with TransFlag 0 and returns whether a row was
            // inserted; errors return false.
            bool hand = false;
            // The given trade number goes into the OnlineTradeNo column.
            string cSql = "insert into EvtatixRefundQuestion(OnlineTradeNo,PayTime,FundBills,PayAmt,TransFlag)" +
                         "  values(@OnlineTradeNo,@PayTime,@FundBills,@PayAmt,0)";
            try
            {
                List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                cPars.Add(new SQLiteParameter("@OnlineTradeNo", offLineTradeNo));
                cPars.Add(new SQLiteParameter("@PayTime", System.DateTime.Now.ToString("yyyyMMddHHmmss")));
                cPars.Add(new SQLiteParameter("@FundBills", payName));
                cPars.Add(new SQLiteParameter("@PayAmt", payAmt));
                hand = ExecuteNonQuery_Sale(cSql, cPars.ToArray()) > 0 ? true : false;
            }
            catch (Exception)
            {
                hand = false;
            }
            return hand;
        }
        /// <summary>
        /// 插入支付宝支付历史信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="OffLineTradeNo"></param>
        /// <param name="ZFBReturnInfo"></param>
        /// <param name="Amt"></param>
        /// <returns></returns>
        public bool insertZFBRetailEntry(string sheetId, string OffLineTradeNo, JalnoVo.ZFBInterFaceReturnInfo.returnPreCreate ZFBReturnInfo, string Amt, JalnoVo.ZFBInterFaceReturnInfo.returnQuery Query)
        {
            // ZFBReturnInfo must not be null, as its OnlineTradeNo is read before any check; Query
            // decides whether a completed or a pending payment is recorded.
            bool hand = false;
            string cSql = "insert into ZFBRetailEntry(SheetId,OfflineTradeNo,OnlineTradeNo,TradeNo,BuyerLogonID,PayTime,FundBills,PayType,PayAmt,PayCompletedType)" +
                "  values(@SheetId,@OfflineTradeNo,@OnlineTradeNo,@TradeNo,@BuyerLogonID,@PayTime,@FundBills,@PayType,@PayAmt,@PayCompletedType)";

            try
            {
                List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                cPars.Add(new SQLiteParameter("@SheetId", sheetId));
                cPars.Add(new SQLiteParameter("@OffLineTradeNo", OffLineTradeNo));
                cPars.Add(new SQLiteParameter("@OnlineTradeNo", ZFBReturnInfo.OnlineTradeNo));
                // A query reply means the payment is done: its trade data is stored with
                // PayCompletedType '1'.
                if (Query != null)
                {
                    cPars.Add(new SQLiteParameter("@TradeNo", Query.TradeNo));
                    cPars.Add(new SQLiteParameter("@BuyerLogonID", Query.BuyerLogonID));
                    cPars.Add(new SQLiteParameter("@PayTime", Query.PayTime));
                    cPars.Add(new SQLiteParameter("@FundBills", Query.FundBills));
                    cPars.Add(new SQLiteParameter("@PayCompletedType", "1"));
                }
                else
                {
                    // Without a query reply the QR code from the pre-create reply is stored in
                    // TradeNo and the row is marked pending with PayCompletedType '2'.
                    cPars.Add(new SQLiteParameter("@TradeNo", ZFBReturnInfo.QRCode));
                    cPars.Add(new SQLiteParameter("@BuyerLogonID", ""));
                    cPars.Add(new SQLiteParameter("@PayTime", ""));
                    cPars.Add(new SQLiteParameter("@FundBills", "支付宝待支付"));
                    cPars.Add(new SQLiteParameter("@PayCompletedType", "2"));
                }
                // PayType is '1' on both paths.
                cPars.Add(new SQLiteParameter("@PayType", "1"));
                cPars.Add(new SQLiteParameter("@PayAmt", Amt));
                // True when a row was inserted.
                hand = ExecuteNonQuery_Sale(cSql, cPars.ToArray()) > 0 ? true : false;
            }
            catch (Exception)
            {
                hand = false;
            }
            return hand;
        }
        /// <summary>
        /// 更新支付宝流水的支付状态
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="PayCompletedType"></param>
        /// <returns></returns>
        public bool UpdateZFBRetailEntry(string SheetId, string PayCompletedType, string PayType)
        {
            // Updates every row of the sheet with that PayType, so several gateway rows for one
            // sheet change together.
            string Sql = " update ZFBRetailEntry set PayCompletedType = @PayCompletedType where sheetId=@SheetId and PayType = @PayType ";
            ExecuteNonQuery_Sale(Sql, new SQLiteParameter("@PayCompletedType", PayCompletedType), new SQLiteParameter("@SheetId", SheetId), new SQLiteParameter("@PayType", PayType));
            // Returns true whether or not any row matched.
            return true;
        }
        /// <summary>
        /// 获取支付宝流水
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="PayType"></param>
        /// <returns></returns>
        public List<ZFBRetailEntry> GetZFBRetailEntry(string SheetId, string PayType)
        {
            // Empty list when nothing matches.
            List<ZFBRetailEntry> pay = new List<ZFBRetailEntry>();
            // Matches sheetId exactly, without trimming, unlike ExistZFBRetailEntry.
            string cSql = " select * from ZFBRetailEntry where sheetId=@SheetId and PayType = @PayType ";
            using (IDataReader reader = ExecuteReader_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", SheetId), new SQLiteParameter("@PayType", PayType) }))
            {
                while (reader.Read())
                {
                    ZFBRetailEntry Retail = new ZFBRetailEntry();
                    Retail.SheetId = SQLiteHelper.GetString(reader["SheetId"]);
                    Retail.BuyerLogonID = SQLiteHelper.GetString(reader["BuyerLogonID"]);
                    Retail.FundBills = SQLiteHelper.GetString(reader["FundBills"]);
                    Retail.OfflineTradeNo = reader["OfflineTradeNo"].ToString();
                    Retail.OnlineTradeNo = reader["OnlineTradeNo"].ToString();
                    Retail.PayTime = reader["PayTime"].ToString();
                    Retail.TradeNo = reader["TradeNo"].ToString();
                    Retail.PayType = reader["PayType"].ToString();
                    // PayAmt is read as text and converted with BaseUtil.VarToFloat.
                    Retail.PayAmt = BaseUtil.VarToFloat(reader["PayAmt"].ToString());
                    Retail.PayCompletedType = reader["PayCompletedType"].ToString();
                    pay.Add(Retail);
                }
            }
            // Rows are in reader order.
            return pay;
        }
        #endregion

        #region 重打小票信息
        /// <summary>
        /// 重打单号查询功能实现
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="OperId"></param>
        /// <param name="sheetType"></param>
        /// <param name="startTiime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public DataTable RePrintSheet(string sheetId, string OperId, string sheetType, string startTiime, string endTime, bool IsHasReturnRetail)
        {
            // Lists reprintable sheets: sales as Type 0, member recharges as Type 1 and sales with
            // SheetSource '2' as Type 3, newest first, with operator name attached.
            DataTable dtSheet = null;
            string cSql = string.Empty;
            string k = string.Empty;

            // Without return sheets requested, SellWay B sheets are left out of both sale parts.
            if (!IsHasReturnRetail)
            {
                // The same text is placed in both sale parts through {0}.
                k = " and sellway!='B' ";
            }
            // UNION removes duplicate rows across the parts; the inner join to operator drops
            // sheets whose OperId has no operator. Amounts are cast to text, and OnlineOrder is 0
            // for every part.
            cSql = string.Format(@"select T1.*,T2.name OperName,OnlineOrder from (
                                                    select Id
                                                        ,0 AS Type 
                                                        ,VipId
                                                        ,(cast(Amount as text)  ) as  Amount 
                                                        ,OperId,OperDate 
                                                        ,0 as OnlineOrder
                                                    from retail where 1=1 and SheetSource!='2' {0}
                                                    UNION
                                                    select Id
                                                        ,1 as Type
                                                        ,VipId
                                                        ,(cast(PayAmt as text)  ) as  Amount 
                                                        ,OperId
                                                        ,OperDate 
                                                        ,0 as OnlineOrder
                                                    from VipRecharge
                                                    UNION
                                                    select Id
                                                        ,3 AS Type 
                                                        ,VipId
                                                        ,(cast(Amount as text)  ) as  Amount 
                                                        ,OperId,OperDate 
                                                        ,0 as OnlineOrder
                                                    from retail where 1=1 and SheetSource='2' {0}
                                                ) AS T1                                                                               
                                                INNER JOIN wxbase.operator T2 ON T1.OperId = T2.Id
                                          where 1=1  ", k);
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();

            // Each optional filter is skipped when null or empty.
            if (!string.IsNullOrEmpty(sheetId))
            {
                cSql += " and T1.Id = @SheetId ";
                cPars.Add(new SQLiteParameter("@SheetId", sheetId));
            }
            if (!string.IsNullOrEmpty(OperId))
            {
                cSql += " and T1.OperId = @OperId ";
                cPars.Add(new SQLiteParameter("@OperId", OperId));
            }
            if (!string.IsNullOrEmpty(sheetType))
            {
                cSql += " and T1.Type = @Type ";
                // The sheet type text is converted to an integer so it compares with the numeric
                // Type values 0, 1 and 3.
                cPars.Add(new SQLiteParameter("@Type", BaseUtil.VarToInt(sheetType)));
            }
            if (!string.IsNullOrEmpty(startTiime))
            {
                // Time bounds are compared as text against OperDate and are inclusive.
                cSql += " and T1.OperDate >= @StartTime ";
                cPars.Add(new SQLiteParameter("@StartTime", startTiime));
            }
            if (!string.IsNullOrEmpty(endTime))
            {
                cSql += " and T1.OperDate <= @EndTime ";
                cPars.Add(new SQLiteParameter("@EndTime", endTime));
            }
            cSql += " order by t1.OperDate desc ";
            // Returns the table from the helper as is.
            dtSheet = ExecuteDataTable_Sale(cSql, cPars.ToArray());

            return dtSheet;
        }

        //获取最后一笔零售单单据名称
        public DataTable GetLastPintXmlName()
        {
            // Stays null until the query result is assigned.
            DataTable dtLastSheetId = null;
            string startTiime = string.Empty;
            string endTime = string.Empty;
            string cSql = string.Empty;

            // The window is the last 24 hours up to now, as 'yyyy-MM-dd HH:mm:ss' text.
            startTiime = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
            endTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Takes the newest sale and newest recharge inside the window, then keeps the newer of
            // the two, so at most one row returns; Type is 0 for a sale and 1 for a recharge. The
            // bounds are written into the SQL as text literals.
            cSql = string.Format(@" select * from (select  * from (select  Id
                                                        ,0 AS Type 
                                                        ,VipId
                                                        ,OperId,OperDate 
                                                    from retail where OperDate between '{0}' and '{1}'
                                                   order by OperDate desc limit 1) a
                                                   UNION
                                              select * from (select Id
                                                        ,1 as Type
                                                        ,VipId
                                                        ,OperId
                                                        ,OperDate 
                                               from VipRecharge where OperDate between '{0}' and '{1}'
                                               order by OperDate desc limit 1 ) b ) c order by c.OperDate desc limit 1", startTiime, endTime);
            // No parameters; the bounds are already in the text.
            dtLastSheetId = ExecuteDataTable_Sale(cSql);

            return dtLastSheetId;
        }
        #endregion

        #region 退单和退货
        /// <summary>
        /// 根据单号查询零售单明细是否退过
        /// </summary>
        public DataTable searchReturnRetail(string RetailId)
        {
            // Replaced by the query result.
            DataTable retailDt = new DataTable();
            // Returns one row per entry of the sheet, with how much of it has already gone back.
            // ReturnActualQty and ReturnSubAmt sum SellWay B sheets whose VoucherId is this sheet,
            // for the same item and barcode, and are null when none exist. isHasVip counts payment
            // lines with PayWay E. IsReturnAmt is 1 when a SellWay F sheet points here. A sheet
            // with any PayWay S payment returns no rows.
            string strSql = @"SELECT A.Sellway
                                                  ,A.vipid 
                                                  ,A.Amount
                                                  ,A.IntegralFlow
                                                  ,B.FlowId 
                                                  ,B.UnitFactor
                                                  ,case when E.FlowId is null then '0'  else '1' end as IsItemBarcodeUnit
                                                  ,C.Id ItemId
	                                              ,case when E.Barcode is null then C.Name else case when E.BarcodeName ='' then C.Name||'(' || F.Name || ')' else E.BarcodeName end end as ItemName 
	                                              ,case when B.Barcode is null then C.Barcode else B.Barcode end as Barcode
                                                  ,case when E.Barcode is null then D.Name else F.Name end as UnitName
							                      ,B.FreshNeedWeighing
							                      ,B.ActualWeight
                                                  ,B.ActualQty
                                                  ,(select sum(ActualQty) from retailentry,Retail 
                                                                         where Retail.Id=RetailEntry.SheetId 
                                                                           and VoucherId=@RetailId 
                                                                           and RetailEntry.ItemId=C.Id
                                                                           and RetailEntry.Barcode=B.Barcode
                                                                           and Retail.SellWay='B') ReturnActualQty
	                                              ,(select count(*) from retailpay 
                                                                   where sheetid=A.Id and payway='E') isHasVip
                                                  ,B.OriginalPrice
	                                              ,B.ActualPrice
                                                  ,G.Id AssistantId
                                                  ,G.Name AssistantName
                                                  ,B.PickUpType
                                                  ,C.POSSwapFlag
                                                  ,C.POSDiscountFlag 
                                                  ,C.POSBargainingFlag
                                                  ,b.promotionsheet 
                                                  ,b.AllPromotionSheet 
                                                  ,b.ComboFlag
                                                  ,b.ComboItemSequence
                                                  ,b.ComboItemId
                                                  ,(select 1 from Retail where SellWay='F' and VoucherId=@RetailId ) as IsReturnAmt
                                                  ,'' as IndentState
                                                  ,B.PromotionFlag
                                                  , A.SheetSource
                                                  ,B.SubAmt
                                                  ,B.ItemIntegral
                                                  ,(select sum(SubAmt) from retailentry,Retail 
                                                                         where Retail.Id=RetailEntry.SheetId 
                                                                           and VoucherId=@RetailId 
                                                                           and RetailEntry.ItemId=C.Id
                                                                           and RetailEntry.Barcode=B.Barcode
                                                                           and Retail.SellWay='B') ReturnSubAmt
                                              FROM Retail A
		                                INNER JOIN RetailEntry B ON A.Id= B.SheetId
		                                INNER JOIN wxbase.Item C ON B.ItemId= C.Id
		                                INNER JOIN wxbase.Unit D ON C.UnitId = D.Id
                                        left JOIN wxbase.ItemBarcodeUnit E ON B.ItemId= E.ItemId and B.Barcode =E.Barcode
                                        left JOIN wxbase.Unit F ON E.UnitId =F.Id 
		                                LEFT JOIN wxbase.Operator G ON B.AssistantId = G.Id
		                                    WHERE A.Id=@RetailId  and  A.Id not in (select SheetId from RetailPay where PayWay='S') ";
            // The same parameter serves every use of @RetailId in the text.
            retailDt = ExecuteDataTable_Sale(strSql, new SQLiteParameter[] { new SQLiteParameter("@RetailId", RetailId) });
            return retailDt;
        }

        #endregion

        #region 上传相关
        /// <summary>
        /// Reports whether any sale sheet still has TransFlag '0'.
        /// </summary>
        public bool IsHasNoUploadingData()
        {
            string cSql = @"select count(1) 
                                from retail 
                               where transflag='0' ";
            // count(1) gives one row, so the conversion always has a value.
            int retailRowCount = Convert.ToInt32(ExecuteScalar_Sale(cSql));
            return retailRowCount > 0;
        }
        #endregion

        #region 检查销售记录方法

        /// <summary>
        /// 检查指定天数内销售量最高的商品
        /// </summary>
        /// <param name="DayNum">天数</param>
        /// <param name="TopNum">销售量最大的前几个(限制的结果集)</param>
        /// <returns></returns>
        public DataTable CheckRetailItem(int DayNum, int TopNum)
        {
            // Returns the ids of top-level items (empty or null parentid) with the largest summed
            // quantity since the start date, at most TopNum rows.
            string cSql = @"select b.[ItemId] from retail a
                                          inner join retailEntry b on a.id = b.sheetId   
                                          inner join wxbase.item c on b.itemid = c.id 
                                               where a.operdate >= @Operdate and ifnull(c.parentid,'')=''
                                            Group by b.[ItemId]     
                                            order by sum(ActualQty) desc
                                               limit @TopNum  ";
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            // Math.Abs makes the day count direction-free: both 7 and -7 give the date seven days
            // back, as yyyy-MM-dd text compared with operdate.
            cPars.Add(new SQLiteParameter("@Operdate", DateTime.Now.AddDays(Math.Abs(DayNum) * -1).ToString("yyyy-MM-dd")));
            // TopNum is bound as the LIMIT value.
            cPars.Add(new SQLiteParameter("@TopNum", TopNum));
            return ExecuteDataTable_Sale(cSql, cPars.ToArray());
        }
        #endregion
        #region 获取每个收银员的信息
        /// <summary>
        /// 获取收银员本岗的收款、充值、会员流水、结算汇总信息
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="StorageId"></param>
        /// <param name="DutyTime"></param>
        /// <param name="OperId"></param>
        /// <returns></returns>
        public DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId)
        {
            // Holds five tables in this order: payments with extra columns, recharges, member cash
            // flows, settlements and card payments.
            DataSet ds = new DataSet();
            // Payment types come from PaymentDao; each row's Id plus CurrId becomes a code used in
            // the SQL and in column names.
            PaymentDao pdao = new PaymentDao();
            DataTable dtPayment = pdao.loadPayMent();
            // Repeats the connection setup the constructor already did before these queries run.
            SQLiteHelper.CreateConnectionString_Sale();
            #region
            StringBuilder sbCashFlow = new StringBuilder();
            StringBuilder sbVipFlow = new StringBuilder();
            StringBuilder sbSettle = new StringBuilder();
            // Three fragment builders collect one column per payment code, each skipping its own
            // excluded codes.
            foreach (DataRow dr in dtPayment.Rows)
            {
                // Example: Id A and CurrId RMB give code ARMB.
                string payId = dr["Id"].ToString() + dr["CurrId"].ToString();
                // Same net rule as day-end: a payment of 100 adds 100; a SellWay D line of 30 adds
                // 30 and subtracts 60, net -30.
                sbCashFlow.Append(string.Format(@",SUM(case RTRIM(PayWay)||CoinId when '{0}' then PayAmt else 0 end )
                                           - 2 * SUM(case RetailPay.SellWay||RTRIM(PayWay)||CoinId when 'D{0}' then PayAmt else 0 end )
                                       as 'Retail{0}' ", payId));

                // The code is wrapped in quotes before the search, so only a whole code matches:
                // ERMB matches 'ERMB' and is excluded, while a code such as MB would not match
                // inside 'ERMB'.
                if (!"'ERMB','SRMB','TRMB','VRMB','NRMB','URMB','WRMB','YRMB','XRMB'".Contains("'" + payId + "'"))
                {
                    sbVipFlow.Append(string.Format(@",SUM(case RTRIM(PayWay)||CoinId when '{0}' then VipRechargeEntry.PayAmt else 0 end )
                          - 2 * SUM(case VipRechargeEntry.SellWay||RTRIM(PayWay)||CoinId when 'D{0}' then VipRechargeEntry.PayAmt else 0 end )
                                       as 'Vip{0}' ", payId));
                }
                //需要排除掉牌价金额 为了显示上缴现金
                if (!"'SRMB','GRMB','GHKD','GUSD','ERMB','TRMB','NRMB','URMB','VRMB','WRMB','YRMB','XRMB'".Contains("'" + payId + "'"))
                {
                    // Settlement columns compare PayWay with 'RMB' appended, so codes with other
                    // currencies sum to 0.
                    sbSettle.Append(string.Format(@" ,SUM(case RTRIM(PayWay)||'RMB' when '{0}' then VipSettle.SettleAmt else 0 end ) as 'GZ{0}'  ", payId));
                }
            }

            #endregion
            // t1 holds one operator's payment sums for the duty day over the branch and its
            // Property '9' children; t2 adds the sheet and return counts, and tcp the coupon
            // total, both joined on 1=1. Being aggregates without GROUP BY, each part yields one
            // row, so the result has exactly one row.
            string cSql = string.Format(@"select * from(select MAX(OperId) as OperId {0}
                                              from Retail
                                        inner join RetailPay on Retail.Id = RetailPay.SheetId
                                             where Retail.DutyTime =@DutyTime  and
                                                   Retail.BranchId in (select id from wxbase.Branch where (Id=@posBranchId or (ParentId=@posBranchId and Property='9'))) and 
                                                   OperId=@OperId )t1 
                                        left join (select count(Id) as RetailRetailCount
                                                          ,SUM(case when SellWay ='B' then 1 else 0 end) as RetailReturnCount
					                                 from Retail
	  				                                where Retail.DutyTime =@DutyTime and
					                                      Retail.BranchId in (select id from wxbase.Branch where (Id=@posBranchId or (ParentId=@posBranchId and Property='9'))) and
						                                  OperId=@OperId )t2 on 1=1 
                                        left join (
                                                    select sum(PayAmt) as CouponAmt from CouponRetail where DutyTime =@DutyTime 
                                                    and BranchId =@posBranchId and OperId =@OperId
                                                   ) tcp on 1=1", sbCashFlow.ToString());
            // The same three parameters are rebuilt before each query below.
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@posBranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            // Rows[0] of this table is the one row the later code writes into.
            DataTable dtRetail = ExecuteDataTable_Sale(cSql, cPars.ToArray());

            //小当
            string cSqlxdd = @"select 'Retail'||wmCode wmCode,SUM(shopReceiptAmount) shopReceiptAmount
                                                from  EvtatixRetail  
                                                left join Retail R1 on EvtatixRetail.id=R1.UniquenessStr
                                                WHERE 1=1 and not exists(select 1 from Retail R2 where R2.VoucherId=R1.Id and R2.SellWay='F' ) and EvtatixRetail.payType = 2
                                                and R1.DutyTime =@DutyTime and R1.BranchId =@posBranchId and R1.OperId =@OperId group by wmCode  ";
            // Delivery-platform receipts come without code folding here, unlike GetCashierDaysum.
            cPars.Clear();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@posBranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            // Each platform code row becomes an extra column on the payment table.
            DataTable dtxddRetail = ExecuteDataTable_Sale(cSqlxdd, cPars.ToArray());
            if (dtxddRetail != null)
            {
                if (dtxddRetail.Rows.Count > 0)
                {
                    // Example: codes E_PAY and MEITUAN_PAY add columns RetailE_PAY and
                    // RetailMEITUAN_PAY at positions 0 and 1.
                    for (int i = 0; i < dtxddRetail.Rows.Count; i++)
                    {
                        DataRow xddretailRow = dtxddRetail.Rows[i];
                        string columnname = BaseUtil.VarToStr(xddretailRow["wmCode"]);
                        if (!string.IsNullOrEmpty(columnname))
                        {
                            // A code that already exists as a column would make Columns.Add throw.
                            dtRetail.Columns.Add(new DataColumn() { ColumnName = columnname });
                            // SetOrdinal(i) moves the new column to position i, so the platform
                            // columns end up first in read order.
                            dtRetail.Columns[columnname].SetOrdinal(i);
                            // The amount is stored as text.
                            dtRetail.Rows[0][columnname] = BaseUtil.VarToStr(xddretailRow["shopReceiptAmount"]);
                        }
                    }
                }
            }
            //非营业收
            string cSql1 = @" SELECT SUM(case IOFlag when 1 then Amount else -1*Amount end ) as NonBusinessAmt
					                    FROM NonBusinessFlow WHERE OperId=@OperId AND DutyTime = @DutyTime AND BranchId = @posBranchId ";
            cPars.Clear();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@posBranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            // Non-business income minus outgoing amounts for the operator: IOFlag 1 counts plus,
            // any other value minus, e.g. 100 in and 30 out give 70.
            DataTable dtNonBusinessAmt = ExecuteDataTable_Sale(cSql1, cPars.ToArray());
            if (dtNonBusinessAmt != null)
            {
                if (dtNonBusinessAmt.Rows.Count > 0)
                {
                    DataRow dr = dtNonBusinessAmt.Rows[0];
                    // The variable holds the amount converted to text, not a column name; the
                    // column is added only when that text is non-empty.
                    string columnname = BaseUtil.VarToStr(dr["NonBusinessAmt"]);
                    if (!string.IsNullOrEmpty(columnname))
                    {
                        // Placed at position 0, ahead of the platform columns.
                        dtRetail.Columns.Add(new DataColumn() { ColumnName = "NonBusinessAmt" });
                        dtRetail.Columns["NonBusinessAmt"].SetOrdinal(0);
                        dtRetail.Rows[0]["NonBusinessAmt"] = BaseUtil.VarToStr(dtNonBusinessAmt.Rows[0]["NonBusinessAmt"]);
                    }
                }
            }
            // Payment table is added first, so callers read it as Tables[0].
            ds.Tables.Add(dtRetail);

            #region 会员卡充值部分
            // Recharge totals per payment code for the operator on the given branch only;
            // Tables[1].
            string cSql2 = string.Format(@"select MAX(OperId) as OperId {0}
                                              from VipRecharge
                                       INNER JOIN VipRechargeEntry ON VipRecharge.Id = VipRechargeEntry.SheetId 
                                        where VipRecharge.DutyTime =@DutyTime and
                                                  VipRecharge.BranchId =@BranchId and 
                                                  OperId=@OperId  ", sbVipFlow.ToString());
            cPars.Clear();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@BranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            ds.Tables.Add(ExecuteDataTable_Sale(cSql2, cPars.ToArray()));
            #endregion

            #region 会员流水表部分
            // Member cash-flow sums for the operator: type 0 gives ZAmt as AcqtualAmt minus
            // PayAmt, type 3 with negative PayAmt gives YAmt, and 6, 9, 4, 7, 10 give TAmt, HAmt,
            // CAmt, TWAmt and PaidVipSum. Tables[2].
            string cSql3 = @"select sum(case Type when '0' then IfNULL(AcqtualAmt - PayAmt,0) else 0 end ) as ZAmt  
			                         , SUM(CASE  WHEN Type = '3' AND PayAmt < 0 THEN IFNULL(PayAmt, 0) ELSE 0  END) AS YAmt   --只汇总退卡的押金，因为全部是RMB，而发卡的押金从付款明细表里面取，那个是按付款方式汇总

					            ,sum(case Type when '6' then IfNULL(PayAmt,0) else 0 end ) as TAmt
                                     , sum(case Type when '9' then IfNULL(PayAmt,0) else 0 end ) as HAmt  
                                     , sum(case Type when '4' then IfNULL(PayAmt,0) else 0 end ) as CAmt
                                     , sum(case Type when '7' then IfNULL(PayAmt,0) else 0 end ) as TWAmt
                                     , sum(case Type when '10' then IfNULL(PayAmt,0) else 0 end ) as PaidVipSum --会费
					            from VipCashFlow
					           where VipCashFlow.DutyTime =@DutyTime  and
						             BranchId =@BranchId and
					              (Type ='0' or Type ='3' or Type ='6' or Type='9' or Type='4' or Type='7' or Type='10') and 
                                     OperId =@OperId	";
            cPars.Clear();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@BranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            ds.Tables.Add(ExecuteDataTable_Sale(cSql3, cPars.ToArray()));

            #endregion

            #region 格子结算部分
            // Settlement sums per code for the operator on the branch; Tables[3].
            string cSql4 = string.Format(@"select  MAX(OperId) as OperId {0}
					                            from VipSettle
	  				                           where VipSettle.DutyTime =@DutyTime and
							                         VipSettle.BranchId =@BranchId and
						                             OperId=@OperId  ", sbSettle.ToString());
            cPars.Clear();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@BranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            ds.Tables.Add(ExecuteDataTable_Sale(cSql4, cPars.ToArray()));

            #endregion

            #region LKJC
            // Reuses the recharge fragments with the table name changed to the alias a. The rows
            // are filtered by duty day and operator only; @BranchId is bound but not referenced.
            // Tables[4].
            string cSql5 = string.Format(@"select  MAX(OperId) as OperId {0}
					                            from VipCardPay as a
	  				                           where a.DutyTime =@DutyTime  and
						                             OperId=@OperId  ", sbVipFlow.ToString().Replace("VipRechargeEntry", "a"));
            cPars.Clear();
            cPars.Add(new SQLiteParameter("@DutyTime", DutyTime));
            cPars.Add(new SQLiteParameter("@BranchId", BranchId));
            cPars.Add(new SQLiteParameter("@OperId", OperId));
            ds.Tables.Add(ExecuteDataTable_Sale(cSql5, cPars.ToArray()));
            #endregion

            // Callers depend on the table order given above.
            return ds;
        }

        public List<RetailPay> searchRetailPay(string retailId)
        {
            // Empty list when the sheet has no payments.
            List<RetailPay> retailPayList = new List<RetailPay>();

            // The inner join keeps only payment lines whose sheet exists in Retail.
            string cSql = @"select b.[sheetId],
                                     b.[SellWay],
                                     b.payway,
                                     b.cardid,
                                     b.coinid,
                                     b.exchangerate,
                                     b.payamt 
                                from retail a
                          inner join retailpay b on a.id = b.sheetid       
                               where Id=@RetailId   ";
            List<SQLiteParameter> cPars = new List<SQLiteParameter>();
            cPars.Add(new SQLiteParameter("@RetailId", retailId));
            DataTable dtRetailPay = ExecuteDataTable_Sale(cSql, cPars.ToArray());

            // Null or empty results both leave the list empty.
            if (dtRetailPay != null && dtRetailPay.Rows.Count > 0)
            {
                foreach (DataRow dr in dtRetailPay.Rows)
                {
                    RetailPay rpModel = new RetailPay();
                    rpModel.SheetId = BaseUtil.VarToStr(dr["sheetId"]);
                    rpModel.SellWay = BaseUtil.VarToStr(dr["SellWay"]);
                    rpModel.PayWay = BaseUtil.VarToStr(dr["payway"]);
                    rpModel.CardId = BaseUtil.VarToStr(dr["CardId"]);
                    rpModel.CoinId = BaseUtil.VarToStr(dr["CoinId"]);
                    // ExchangeRate and PayAmt go through BaseUtil.VarToFloat; Sequence, PayDate
                    // and the balances stay at their defaults.
                    rpModel.ExchangeRate = BaseUtil.VarToFloat(dr["ExchangeRate"]);
                    rpModel.PayAmt = BaseUtil.VarToFloat(dr["PayAmt"]);
                    retailPayList.Add(rpModel);
                }
            }
            // Lines are in query order.
            return retailPayList;
        }
        #endregion

        /// <summary>
        /// 获取指定零售编号的零售表头信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Retail GetRetail(string id)
        {
            // A Retail is returned even when no sheet matches, with its properties at defaults;
            // callers must check Id to tell.
            Retail model = new Retail();
            // TransFlag and SheetFlag are selected but not copied into the model below.
            string cSql = @" select [Id] ,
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
                                     [IntegralFlow]  ,
                                     [UniquenessStr]  
                                from retail where Id= @Id ";
            using (IDataReader reader = ExecuteReader_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@Id", id) }))
            {
                // With several rows the last one read wins.
                while (reader.Read())
                {
                    model.Id = BaseUtil.VarToStr(reader["Id"]);
                    model.Type = BaseUtil.VarToStr(reader["Type"]);
                    model.BranchId = BaseUtil.VarToStr(reader["BranchId"]);
                    model.SellWay = BaseUtil.VarToStr(reader["SellWay"]);
                    model.VoucherId = BaseUtil.VarToStr(reader["VoucherId"]);
                    model.Amount = BaseUtil.VarToFloat(reader["Amount"]);
                    model.SheetIntegralAmt = BaseUtil.VarToFloat(reader["SheetIntegralAmt"]);
                    model.EarnedReward = BaseUtil.VarToFloat(reader["EarnedReward"]);
                    model.CrmReceiptNo = BaseUtil.VarToStr(reader["CrmReceiptNo"]);
                    model.TicketChangedFlag = BaseUtil.VarToStr(reader["TicketChangedFlag"]);
                    model.ShiftId = BaseUtil.VarToStr(reader["ShiftId"]);
                    model.BusinessDate = BaseUtil.VarToStr(reader["BusinessDate"]);
                    model.VipId = BaseUtil.VarToStr(reader["VipId"]);
                    model.OperId = BaseUtil.VarToStr(reader["OperId"]);
                    model.OperDate = BaseUtil.VarToStr(reader["OperDate"]);
                    model.OperBranchId = BaseUtil.VarToStr(reader["OperBranchId"]);
                    model.Memo = BaseUtil.VarToStr(reader["Memo"]);
                    model.IntegralFlow = BaseUtil.VarToFloat(reader["IntegralFlow"]);
                    model.UniquenessStr = BaseUtil.VarToStr(reader["UniquenessStr"]);
                }
            }
            // Entries and payments are not loaded here.
            return model;
        }

        /// <summary>
        /// 获取最后一单DutyTime
        /// </summary>
        /// <returns></returns>
        public string GetLastDutyTime()
        {
            // Picks the DutyTime of the sheet with the latest operdate; LIMIT 0,1 gives at most
            // one row.
            string cSql = " SELECT DutyTime FROM Retail   ORDER BY operdate DESC limit 0,1; ";
            // Convert.ToString returns an empty string when there are no sheets or the value is
            // null.
            return Convert.ToString(ExecuteScalar_Sale(cSql));
        }

        /// <summary>
        /// 零售单下载标打印
        /// </summary>
        /// <param name="itemIdList"></param>
        /// <returns></returns>
        public string GetBarcodePrintData(string itemIdList, string branchId, string sheetId)
        {
            // The full sheet Id is kept for the WHERE clause; sheetId is then shortened for the
            // label.
            string tempSheetId = sheetId;
            StringBuilder sb = new StringBuilder();
            // Ids longer than four characters are cut to their last four, e.g. an Id ending 0412
            // gives 0412, which is printed as item_other3.
            if (sheetId.Length > 4)
                sheetId = sheetId.Substring(sheetId.Length - 4, 4);
            // Builds one label row per item of the sheet. A price is chosen as branch barcode
            // price, barcode price, branch item price, item price, the first nonzero; a promotion
            // price from the latest effective promotion replaces it for spec_price. When the unit
            // is 千克, 公斤 or kg and setting PriceTag_ChangeJin is '1', prices are halved and the
            // unit becomes 斤: 20 per kg prints 10. branchId and the sheet Id are quoted by
            // SqlUtil.GetSQLValue; itemIdList goes into IN (...) verbatim, so it must be a ready
            // SQL list.
            string cSql = string.Format(@"select '1' as prt_flag,rtrim(Item.Id) as item_no ,
                                            rtrim(Actualqty) as item_num ,
                                            b.Barcode as item_subno ,
                                            substr(
                                               case when rtrim(ibu.BarcodeName) is null
				                               then Item.Name
				                               else 
						                            case when rtrim(ibu.BarcodeName) = ''
							                             then Item.Name  || U.Name 
							                             else ibu.BarcodeName
					                                end
			                                     end   
                                              , 1, 20) as item_name ,
                                            ifnull(case when ( (case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end  like '千克'
                                                            or  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end  like '公斤'
                                                            or  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end  like 'kg'
                                                        )
                                                        and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                        ) then '斤'
                                                    else case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end
                                            end,'') as unit_no,
                                            ifnull(case when ( (     case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then  
                                                    case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                    then (case when ifnull(ibub.RetailPrice, 0) <> 0
				                                          then ibub.RetailPrice
				                                          else 
					                                         case when ifnull(ibu.RetailPrice, 0)<>0
					                                          then ibu.RetailPrice
					                                          else
					                                         CASE WHEN ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
					                                         end 	
			                                             end 
                                                         )
                                                    else PromotionRetailPriceTable.RetailSpecPrice
                                                    end/2
                                                else
                                                    case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                        then (
                                                             case when ifnull(ibub.RetailPrice, 0) <> 0
				                                              then ibub.RetailPrice
				                                              else 
					                                             case when ifnull(ibu.RetailPrice, 0)<>0
					                                              then ibu.RetailPrice
					                                              else
					                                             CASE WHEN ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
					                                             end 	
			                                                 end 
                                                             )
                                                        else PromotionRetailPriceTable.RetailSpecPrice
                                                    end 
                                            end,0) as spec_price,
                                            ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                      case when ifnull(ibub.RetailPrice, 0) <> 0
				                                      then ibub.RetailPrice
				                                      else 
					                                     case when ifnull(ibu.RetailPrice, 0)<>0
					                                      then ibu.RetailPrice
					                                      else
					                                         case when ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
					                                      end 	
			                                          end /2
                                                else
                                                     case when ifnull(ibub.RetailPrice, 0) <> 0
				                                      then ibub.RetailPrice
				                                      else 
					                                  case when ifnull(ibu.RetailPrice, 0)<>0
					                                      then ibu.RetailPrice
					                                      else
					                                         case when ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
					                                      end 	
			                                          end 
                                            end,0) as sale_price,
                               ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                   (CASE  WHEN (case when ifnull(ibub.RetailPrice, 0) <> 0   then ibub.RetailPrice else  
                                          case when ifnull(ibu.RetailPrice, 0)<>0
	                                         then ibu.RetailPrice else
	                                         case when ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end  end   end /2) = 0 THEN '0%' 
                                              ELSE  CAST(ROUND((100*(case when PromotionRetailPriceTable.RetailSpecPrice is null
                                              then (case when ifnull(ibub.RetailPrice, 0) <> 0 then ibub.RetailPrice
	                                         else   case when ifnull(ibu.RetailPrice, 0)<>0 then ibu.RetailPrice
	                                         else CASE WHEN ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
	                                           end 	end   ) else PromotionRetailPriceTable.RetailSpecPrice end/2 )/(case when ifnull(ibub.RetailPrice, 0) <> 0   then ibub.RetailPrice else  
                                          case when ifnull(ibu.RetailPrice, 0)<>0
	                                         then ibu.RetailPrice else
	                                         case when ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end  end   end /2)),2) AS VARCHAR ) || '%'  END )
                                                else
                                                    (CASE  WHEN (case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                      then (case when ifnull(ibub.RetailPrice, 0) <> 0 then ibub.RetailPrice
	                                                 else   case when ifnull(ibu.RetailPrice, 0)<>0 then ibu.RetailPrice
	                                                 else CASE WHEN ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
	                                                   end 	end   ) else PromotionRetailPriceTable.RetailSpecPrice end/2) = 0 THEN '0%' 
                                                      ELSE  CAST(ROUND((100*(case when PromotionRetailPriceTable.RetailSpecPrice is null then (
                                                         case when ifnull(ibub.RetailPrice, 0) <> 0 then ibub.RetailPrice
				                                                        else  case when ifnull(ibu.RetailPrice, 0)<>0 then ibu.RetailPrice
								                                                                else CASE WHEN ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
				                                                    end 	end  )
                                                                                                        else PromotionRetailPriceTable.RetailSpecPrice
                                                 end  )/(case when PromotionRetailPriceTable.RetailSpecPrice is null
                                                      then (case when ifnull(ibub.RetailPrice, 0) <> 0 then ibub.RetailPrice
	                                                 else   case when ifnull(ibu.RetailPrice, 0)<>0 then ibu.RetailPrice
	                                                 else CASE WHEN ifnull(ItemBranch.RetailPrice,0)<>0 THEN ItemBranch.RetailPrice ELSE Item.RetailPrice  end
	                                                   end 	end   ) else PromotionRetailPriceTable.RetailSpecPrice end)),2) AS VARCHAR ) || '%'  END )
                                            end,
                                            0)   as goods_attrib1,
                                            ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when PromotionVipPriceTable.VipSpecPrice is null
                                                        then Item.VipPrice
                                                        else PromotionVipPriceTable.VipSpecPrice
                                                    end/2
                                                else
                                                    case when PromotionVipPriceTable.VipSpecPrice is null
                                                        then Item.VipPrice
                                                        else PromotionVipPriceTable.VipSpecPrice
                                                    end
                                            end,0) as vipspec_price,
                                            ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
			                                      case when ifnull(ibub.VipPrice, 0) <> 0
				                                  then ibub.VipPrice
				                                  else 
					                                 case when ifnull(ibu.VipPrice, 0)<>0
					                                  then ibu.VipPrice
					                                  else
					                                 case when ibu.Barcode is null then
					                                      case when ifnull(ItemBranch.VipPrice,0)<>0 THEN ItemBranch.VipPrice ELSE 
					                                       Item.VipPrice end
					                                      else 0 end 
					                                  end
					                               end /2
                                                else
                                                  case when ifnull(ibub.VipPrice, 0) <> 0
				                                  then ibub.VipPrice
				                                  else 
					                                 case when ifnull(ibu.VipPrice, 0)<>0
					                                  then ibu.VipPrice
					                                  else
					                                 case when ibu.Barcode is null then
					                                      case when ifnull(ItemBranch.VipPrice,0)<>0 THEN ItemBranch.VipPrice ELSE 
					                                       Item.VipPrice end
					                                      else 0 end 
					                                  end
					                               end 
                                            end,0) as vip_price,
                                            ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ifnull(ibub.VipPrice2, 0) <> 0
				                                    then ibub.VipPrice2
				                                    else 
					                                     case when ifnull(ibu.VipPrice2, 0)<>0
					                                      then ibu.VipPrice2
					                                      else
					                                     case when ibu.Barcode is null then
					                                      case when ifnull(ItemBranch.VipPrice2,0)<>0 THEN ItemBranch.VipPrice2 else
					                                         Item.VipPrice2 end else 0 end
					                                      end
					                                end /2
                                                else
                                                    case when ifnull(ibub.VipPrice2, 0) <> 0
				                                    then ibub.VipPrice2
				                                    else 
					                                     case when ifnull(ibu.VipPrice2, 0)<>0
					                                      then ibu.VipPrice2
					                                      else
					                                     case when ibu.Barcode is null then
					                                      case when ifnull(ItemBranch.VipPrice2,0)<>0 THEN ItemBranch.VipPrice2 else
					                                         Item.VipPrice2 end else 0 end
					                                      end
					                                end
                                            end,0) as vip_price1,
                                            ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ifnull(ibub.VipPrice3, 0) <> 0
				                                    then ibub.VipPrice3
				                                    else 
					                                   case when ifnull(ibu.VipPrice3, 0)<>0
					                                      then ibu.VipPrice3
					                                      else
					                                      case when ibu.Barcode is null then
					                                           case when ifnull(ItemBranch.VipPrice3,0)<>0 THEN ItemBranch.VipPrice3 else 
					                                         Item.VipPrice3 end else 0 end
					                                      end
					                                 end /2
                                                else
                                                    case when ifnull(ibub.VipPrice3, 0) <> 0
				                                    then ibub.VipPrice3
				                                    else 
					                                   case when ifnull(ibu.VipPrice3, 0)<>0
					                                      then ibu.VipPrice3
					                                      else
					                                      case when ibu.Barcode is null then
					                                           case when ifnull(ItemBranch.VipPrice3,0)<>0 THEN ItemBranch.VipPrice3 else 
					                                         Item.VipPrice3 end else 0 end
					                                      end
					                                 end
                                            end,0) as vip_price2,
                                            ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ifnull(ibub.VipPrice4, 0) <> 0
				                                    then ibub.VipPrice4
				                                    else 
					                                   case when ifnull(ibu.VipPrice4, 0)<>0
					                                      then ibu.VipPrice4
					                                      else
					                                      case when ibu.Barcode is null then
					                                           case when ifnull(ItemBranch.VipPrice4,0)<>0 THEN ItemBranch.VipPrice4 else 
					                                         Item.VipPrice4 end else 0 end
					                                      end
					                                 end /2
                                                else
                                                    case when ifnull(ibub.VipPrice4, 0) <> 0
				                                    then ibub.VipPrice4
				                                    else 
					                                   case when ifnull(ibu.VipPrice4, 0)<>0
					                                      then ibu.VipPrice4
					                                      else
					                                      case when ibu.Barcode is null then
					                                           case when ifnull(ItemBranch.VipPrice4,0)<>0 THEN ItemBranch.VipPrice4 else 
					                                         Item.VipPrice4 end else 0 end
					                                      end
					                                 end
                                            end,0) as vip_price3,
                             ifnull(case when ( (  case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '千克'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like '公斤'
                                                                  or case when ifnull(U.Name,'')='' then Unit.Name else  U.Name end like 'kg'
                                                                )
                                                                and (select Value from SysSetting where Id = 'PriceTag_ChangeJin') = '1'
                                                              )
                                                then 
                                                    case when ifnull(ibub.VipPrice5, 0) <> 0
				                                    then ibub.VipPrice5
				                                    else 
					                                   case when ifnull(ibu.VipPrice5, 0)<>0
					                                      then ibu.VipPrice5
					                                      else
					                                      case when ibu.Barcode is null then
					                                           case when ifnull(ItemBranch.VipPrice3,0)<>0 THEN ItemBranch.VipPrice5 else 
					                                         Item.VipPrice5 end else 0 end
					                                      end
					                                 end /2
                                                else
                                                    case when ifnull(ibub.VipPrice5, 0) <> 0
				                                    then ibub.VipPrice5
				                                    else 
					                                   case when ifnull(ibu.VipPrice5, 0)<>0
					                                      then ibu.VipPrice5
					                                      else
					                                      case when ibu.Barcode is null then
					                                           case when ifnull(ItemBranch.VipPrice5,0)<>0 THEN ItemBranch.VipPrice5 else 
					                                         Item.VipPrice5 end else 0 end
					                                      end
					                                 end
                                            end,0) as vip_price4,
                                            ifnull(rtrim(Item.ItemClsId),'') as item_clsno ,
                                            ifnull(Item.SIZE, '') as item_size ,
                                            '' as Price_Oper ,
                                            strftime('%Y-%m-%dT%H:%M:%f','now','localtime') as print_date ,
                                            '' as sup_no, --rtrim(Item.SupplierId) as sup_no ,
                                            '' as item_other1 ,
                                            '' as item_other2 ,
                                            @SheetNo as item_other3 ,
                                            ifnull(Item.SubName, '') as item_subname ,
                                            '' as base_qty ,
                                            '' as base_Price ,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.BeginDate,'localtime'),'') as start_date ,    
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.EndDate,'localtime'),'') as end_date ,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.BeginDate,'localtime'),'') as VipPriceBeginDate,
                                            ifnull(strftime('%Y-%m-%d',PromotionRetailPriceTable.EndDate,'localtime'),'') as VipPriceEndDate ,
                                            ifnull(strftime('%Y-%m-%d',PromotionVipPriceTable.BeginDate,'localtime'),'') as vipstart_date ,
                                            ifnull(strftime('%Y-%m-%d',PromotionVipPriceTable.EndDate,'localtime'),'') as vipend_date ,
                                            item.ShelfLife as valid_days ,
                                            rtrim(Item.ItemBrandId) as item_brand ,
                                            '' as item_grade ,
                                            '' as product_area ,
                                            ifnull(ItemBrand.Name, '') as item_brname ,
                                            '' as sup_name , 
                                            ifnull(ItemCls.Name,'') as item_clsname,
                                            ifnull(item.Property1, '') as Property1 ,
                                            ifnull(item.Property2, '') as Property2 ,
                                            ifnull(item.Property3, '') as Property3 ,
                                            ifnull(item.Property4, '') as Property4 ,
                                            ifnull(item.Property5, '') as Property5 ,
                                            ifnull(item.Property6, '') as Property6, '' as size_no,'' as size_name,
                                            '' as color_no,'' as color_name,'' as add_date1
                                            from  retail a
                                            left join retailentry b on a.id = b.sheetId
                                            left join wxbase.Item on b.ItemId = Item.Id
                                            left join wxbase.ItemBranch on Item.Id = ItemBranch.ItemId and ItemBranch.BranchId =a.BranchId
                                            inner join wxbase.ItemCls on ItemCls.Id = Item.ItemClsId  
                                            left join wxbase.Unit on Item.UnitId = Unit.Id
                                            left join wxbase.ItemBrand on Item.ItemBrandId = ItemBrand.Id

                                            left join wxbase.ItemBarcodeUnit ibu on b.ItemId =ibu.ItemId and  ibu.Barcode =b.Barcode
			                                left join wxbase.itemBarcodeUnitBranch ibub  on ibu.Barcode = ibub.Barcode and ibub.BranchId =a.BranchId
                                            left join wxbase.Unit U ON  U.Id = ibu.UnitId

                                            left join
                                            (
                                                    select pe.ItemId ,   
                                                    pe.PromotionPrice as RetailSpecPrice,
                                                    p.BeginDate,
                                                    p.EndDate,
                                                    p.BeginTime,
                                                    p.EndTime
                                                    from      wxbase.Promotion as p
                                                            left join wxbase.PromotionEntry pe on p.Id = pe.SheetId
                                                    where     PromotionFun = '6'
                                                            and ( p.PromotionFlag = '2'
                                                                    or p.PromotionFlag = '0'
                                                                )
                                                            and p.EffectFlag = '1'
                                                            and p.BeginDate <=  (strftime('%Y-%m-%d','now','localtime')|| ' 00:00:00')
                                                            and p.EndDate >=  (strftime('%Y-%m-%d','now','localtime')|| ' 00:00:00')
                                                            and strftime('%H%M','now','localtime') >= p.BeginTime
                                                            and strftime('%H%M','now','localtime') <= p.EndTime
			                                                and (
					                                                p.BranchFlag = '0' 
					                                                or ( 
							                                                p.BranchFlag = '1'
							                                                and (p.BranchId like('%,' || rtrim(ltrim({0})) || ',%') 
							                                                OR p.BranchId like (rtrim(ltrim({0})) || ',%'))
						                                                )
					                                                )
	                                                order by p.OperDate desc
                                                    limit 1
                                            ) as PromotionRetailPriceTable on PromotionRetailPriceTable.ItemId = Item.Id
                                            left join
                                            (
                                                    select  pe.ItemId ,
                                                        pe.PromotionPrice as VipSpecPrice,
                                                        p.BeginDate,
                                                        p.EndDate
                                                    from    wxbase.Promotion as p
                                                            left join wxbase.PromotionEntry pe on p.Id = pe.SheetId
                                                    where     PromotionFun = '6'
                                                            and ( p.PromotionFlag = '1'
                                                                    or p.PromotionFlag = '0'
                                                                )
                                                            and p.EffectFlag = '1'
                                                            and p.BeginDate <= (strftime('%Y-%m-%d','now','localtime')|| ' 00:00:00')
                                                            and p.EndDate >= (strftime('%Y-%m-%d','now','localtime')|| ' 00:00:00')
                                                            and strftime('%H%M','now','localtime') >= p.BeginTime
                                                            and strftime('%H%M','now','localtime') <= p.EndTime
		                                                    and (
			                                                        p.BranchFlag = '0' 
			                                                        or ( 
					                                                    p.BranchFlag = '1'
                                                                            and (p.BranchId like ('%,' || rtrim(ltrim({0})) || ',%') 
                                                                            OR p.BranchId like (rtrim(ltrim({0})) || ',%'))
					                                                    )
			                                                        ) 
		                                                    order by p.OperDate desc
                                                            limit 1
                                            ) as PromotionVipPriceTable on PromotionVipPriceTable.ItemId = Item.Id  
                                            where Item.ItemStatus in ('0','3')
                                            and  a.BranchId ={0} and a.id = {1} and  Item.Id in ({2})",
                                           SqlUtil.GetSQLValue(branchId), SqlUtil.GetSQLValue(tempSheetId), itemIdList);
            // The DataTable is disposed after the rows are formatted.
            using (DataTable Dt = ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@SheetNo", sheetId) }))
            {
                if (Dt != null && Dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in Dt.Rows)
                    {
                        // Percentage of promotion price to sale price, 0 when the sale price is
                        // zero.
                        double bili = 0.0;

                        // Compared after VarToFloat with 2 decimals, so a sale price that is zero
                        // at two decimals gives no division.
                        if (BaseUtil.VarToFloat(dr["sale_price"], 2) != 0.0)
                        {
                            // Example: spec_price 8 and sale_price 10 give 80.
                            bili = BaseUtil.VarToFloat(dr["spec_price"], 2) / BaseUtil.VarToFloat(dr["sale_price"], 2) * 100;
                        }

                        // Writes one tab-separated line per row, in a fixed field order that the
                        // label consumer reads by position; valid_days is written twice. A
                        // vip_price of 0 is replaced by sale_price.
                        sb.AppendLine(
                            BaseUtil.VarToStr(dr["prt_flag"])
                      + "\t" + BaseUtil.VarToStr(dr["item_num"])
                      + "\t" + BaseUtil.VarToStr(dr["item_no"])
                      + "\t" + BaseUtil.VarToStr(dr["item_subno"])
                      + "\t" + BaseUtil.VarToStr(dr["item_name"])
                      + "\t" + BaseUtil.VarToStr(dr["unit_no"])
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["spec_price"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["sale_price"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(bili, 2)) + "%"
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vipspec_price"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.Dequal(BaseUtil.VarToFloat(dr["vip_price"], 2), 0) ?
                                                 BaseUtil.VarToFloat(dr["sale_price"], 2) : BaseUtil.VarToFloat(dr["vip_price"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price1"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price2"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price3"], 2))
                      + "\t" + BaseUtil.VarToStr(BaseUtil.VarToFloat(dr["vip_price4"], 2))
                      + "\t" + BaseUtil.VarToStr(dr["item_clsno"])
                      + "\t" + BaseUtil.VarToStr(dr["item_size"])
                      + "\t" + BaseUtil.VarToStr(dr["Price_Oper"])
                      + "\t" + BaseUtil.VarToStr(dr["print_date"])
                      + "\t" + BaseUtil.VarToStr(dr["sup_no"])
                      + "\t" + BaseUtil.VarToStr(dr["item_other1"])
                      + "\t" + BaseUtil.VarToStr(dr["valid_days"])
                      + "\t" + BaseUtil.VarToStr(dr["item_other3"])
                      + "\t" + BaseUtil.VarToStr(dr["item_subname"])
                      + "\t" + BaseUtil.VarToStr(dr["base_qty"])
                      + "\t" + BaseUtil.VarToStr(dr["base_Price"])
                      + "\t" + BaseUtil.VarToStr(dr["start_date"])
                      + "\t" + BaseUtil.VarToStr(dr["end_date"])
                      + "\t" + BaseUtil.VarToStr(dr["VipPriceBeginDate"])
                      + "\t" + BaseUtil.VarToStr(dr["VipPriceEndDate"])
                      + "\t" + BaseUtil.VarToStr(dr["vipstart_date"])
                      + "\t" + BaseUtil.VarToStr(dr["vipend_date"])
                      + "\t" + BaseUtil.VarToStr(dr["valid_days"])
                      + "\t" + BaseUtil.VarToStr(dr["item_brand"])
                      + "\t" + BaseUtil.VarToStr(dr["item_grade"])
                      + "\t" + BaseUtil.VarToStr(dr["product_area"])
                      + "\t" + BaseUtil.VarToStr(dr["item_brname"])
                      + "\t" + BaseUtil.VarToStr(dr["sup_name"])
                      + "\t" + BaseUtil.VarToStr(dr["item_clsname"])
                      + "\t" + BaseUtil.VarToStr(dr["Property1"])
                      + "\t" + BaseUtil.VarToStr(dr["Property2"])
                      + "\t" + BaseUtil.VarToStr(dr["Property3"])
                      + "\t" + BaseUtil.VarToStr(dr["Property4"])
                      + "\t" + BaseUtil.VarToStr(dr["Property5"])
                      + "\t" + BaseUtil.VarToStr(dr["Property6"])
                      + "\t" + BaseUtil.VarToStr(dr["size_no"])
                      + "\t" + BaseUtil.VarToStr(dr["size_name"])
                      + "\t" + BaseUtil.VarToStr(dr["color_no"])
                      + "\t" + BaseUtil.VarToStr(dr["color_name"])
                      + "\t" + BaseUtil.VarToStr(dr["add_date1"])
                              );
                    }
                }
            }
            // Empty text when the sheet has no matching items.
            return sb.ToString();
        }

        //小当商品重退
        public Retail GetRetailByxddid(string xddid)
        {
            // Returned even when no sheet has this UniquenessStr, with default properties.
            Retail model = new Retail();
            // Finds the local sale whose UniquenessStr holds the external order id.
            string cSql = @" select [Id] ,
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
                                     [IntegralFlow]  ,
                                     [UniquenessStr]  
                                from retail where UniquenessStr= @EvtatixId ";
            using (IDataReader reader = ExecuteReader_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@EvtatixId", xddid) }))
            {
                // With several matches the last row read wins.
                while (reader.Read())
                {
                    model.Id = BaseUtil.VarToStr(reader["Id"]);
                    model.Type = BaseUtil.VarToStr(reader["Type"]);
                    model.BranchId = BaseUtil.VarToStr(reader["BranchId"]);
                    model.SellWay = BaseUtil.VarToStr(reader["SellWay"]);
                    model.VoucherId = BaseUtil.VarToStr(reader["VoucherId"]);
                    model.Amount = BaseUtil.VarToFloat(reader["Amount"]);
                    model.SheetIntegralAmt = BaseUtil.VarToFloat(reader["SheetIntegralAmt"]);
                    model.EarnedReward = BaseUtil.VarToFloat(reader["EarnedReward"]);
                    model.CrmReceiptNo = BaseUtil.VarToStr(reader["CrmReceiptNo"]);
                    model.TicketChangedFlag = BaseUtil.VarToStr(reader["TicketChangedFlag"]);
                    model.ShiftId = BaseUtil.VarToStr(reader["ShiftId"]);
                    model.BusinessDate = BaseUtil.VarToStr(reader["BusinessDate"]);
                    model.VipId = BaseUtil.VarToStr(reader["VipId"]);
                    model.OperId = BaseUtil.VarToStr(reader["OperId"]);
                    model.OperDate = BaseUtil.VarToStr(reader["OperDate"]);
                    model.OperBranchId = BaseUtil.VarToStr(reader["OperBranchId"]);
                    model.Memo = BaseUtil.VarToStr(reader["Memo"]);
                    model.TransFlag = BaseUtil.VarToStr(reader["TransFlag"]);
                    model.IntegralFlow = BaseUtil.VarToFloat(reader["IntegralFlow"]);
                    model.UniquenessStr = BaseUtil.VarToStr(reader["UniquenessStr"]);
                }

            }
            // Entries are loaded only when Id was set by a read; model itself is never null here.
            if (model != null && model.Id != null)
            {
                string cSql1 = @"select FlowId,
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
                                       ParentId,
                                       Deliverybranchid,
                                       Barcode,
                                       UnitFactor,
                                       AllPromotionSheet
	                            from RetailEntry where SheetId= @SheetId ";
                // Loads the sheet's entries with InvoiceFlag forced to '0' and Memo cleared.
                using (IDataReader reader = ExecuteReader_Sale(cSql1, new SQLiteParameter[] { new SQLiteParameter("@SheetId", model.Id) }))
                {
                    List<RetailEntry> itemlist = new List<RetailEntry>();
                    while (reader.Read())
                    {
                        RetailEntry Model = new RetailEntry();
                        Model.SheetId = model.Id;
                        Model.Sequence = BaseUtil.VarToInt(reader["Sequence"]);
                        Model.ItemId = BaseUtil.VarToStr(reader["ItemId"]);
                        Model.BarCode = BaseUtil.VarToStr(reader["BarCode"]);
                        // ActualQty is read through BaseUtil.VarToInt.
                        Model.ActualQty = BaseUtil.VarToInt(reader["ActualQty"]);
                        Model.OriginalPrice = BaseUtil.VarToFloat(reader["OriginalPrice"]);
                        Model.ActualPrice = BaseUtil.VarToFloat(reader["ActualPrice"]);
                        Model.SubAmt = BaseUtil.VarToFloat(reader["SubAmt"]);
                        Model.PromotionFlag = BaseUtil.VarToStr(reader["PromotionFlag"]);
                        Model.PromotionSheet = BaseUtil.VarToStr(reader["PromotionSheet"]);
                        Model.InvoiceFlag = "0";
                        Model.UnitFactor = BaseUtil.VarToFloat(reader["UnitFactor"]);
                        Model.PickUpType = BaseUtil.VarToStr(reader["PickUpType"]);
                        Model.ParentId = BaseUtil.VarToStr(reader["ParentId"]);
                        Model.PromotionFlag = BaseUtil.VarToStr(reader["PromotionFlag"]);
                        Model.DeliveryBranchId = BaseUtil.VarToStr(reader["DeliveryBranchId"]);
                        Model.Memo = "";
                        Model.CommisionOper = BaseUtil.VarToStr(reader["CommisionOper"]);
                        Model.AllPromotionSheet = BaseUtil.VarToStr(reader["AllPromotionSheet"]);
                        itemlist.Add(Model);
                    }
                    // Set even when the sheet has no entries, giving an empty list.
                    model.RetailEntryList = itemlist;

                }
            }
            // Payments are not loaded here.
            return model;

        }

        /// <summary>
        /// Sets TransFlag to '1' for one sheet, the same effect as UpdateTransFlag.
        /// </summary>
        public void ResetUploadTransFlag(string sheetId)
        {
            string cSql = " update Retail set TransFlag = '1' where Id=@SheetId ";
            ExecuteNonQuery_Sale(cSql, new SQLiteParameter("@SheetId", sheetId));


        }

        /// <summary>
        /// 取本岗开始、结束时间  
        /// </summary>
        /// <param name="DutyTime"></param>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <returns></returns>
        public DataTable GetCashierDaysumDate(string BranchId, string DutyTime, string OperId)
        {
            // Same as the per-operator mode of the other overload; a three-argument call binds
            // here.
            string cSql = @"select MIN(OperDate) as BeginWorkTime,MAX(OperDate) as EndWorkTime From Retail where   BranchId=@BranchId AND DutyTime=@DutyTime AND OperId=@OperId ";
           
            // One row, with nulls when no sheet matched.
            return ExecuteDataTable_Sale(cSql, new SQLiteParameter[] { new SQLiteParameter("@BranchId", BranchId), new SQLiteParameter("@DutyTime", DutyTime), new SQLiteParameter("@OperId", OperId) });
        }


        /// <summary>
        /// 取本地门店编号，没有则返回空以区分首次或不是首次下载主数据
        /// </summary>
        /// <returns></returns>
        public string GetRetailBranchId()
        {
            // Empty when the Retail table has no sheets.
            string branchId = "";
            // min() returns one row even with no sheets, holding null.
            string cSql = string.Format(@" select min(BranchId) as BranchId from Retail ");
            DataTable dt = ExecuteDataTable_Sale(cSql);

            if (dt != null && dt.Rows.Count > 0)
            {
                // A null value reads as an empty string through DBNull.ToString, so an empty table
                // gives "".
                branchId = dt.Rows[0]["BranchId"].ToString();
            }
            return branchId;
        }

        /// <summary>
        /// 每天统计门店的当天的销售次数
        /// </summary>
        /// <returns></returns>
        public int GetSalesCount()
        {

            // Today's date as text, used for both bounds.
            string currendate = System.DateTime.Now.ToString("yyyy-MM-dd");
            string start = currendate + " 00:00:00";
            string end = currendate + " 23:59:59";
            // Counts sheets from midnight up to, but not including, 23:59:59 of today, compared as
            // text.
            string cSql = @" SELECT count(1) FROM Retail where operDate >='" + start + "' and OperDate < '" + end + "' ";
            // count(1) always yields a scalar, so ToString has a value.
            return BaseUtil.VarToInt(ExecuteScalar_Sale(cSql).ToString());
        }


        /// <summary>
        /// 实时更新本地数据库零售单明细的促销单号，用于退货时的促销参与处理
        /// </summary>
        /// <param name="retailEntry"></param>
        public void UpdateRetailEntryPromotion(List<RetailEntry> retailEntry)
        {
            // A null or empty list does nothing and opens no transaction.
            if (retailEntry != null && retailEntry.Count > 0)
            {
                // Rewrites an entry's promotion fields only when the stored AllPromotionSheet
                // differs, matched by sheet, sequence, item and barcode.
                string cSql = @"update RetailEntry set PromotionFlag = @PromotionFlag,PromotionSheet = @PromotionSheet,AllPromotionSheet = @AllPromotionSheet 
where SheetId = @SheetId and Sequence = @Sequence and ItemId = @ItemId and Barcode = @Barcode and AllPromotionSheet<>@AllPromotionSheet";
                // All updates of this call share one transaction.
                SQLiteTransaction sqlTran = GetTransaction_Sale();
                try
                {
                    List<SQLiteParameter> cPars = new List<SQLiteParameter>();
                    foreach (RetailEntry re in retailEntry)
                    {
                        cPars.Add(new SQLiteParameter("@SheetId", re.SheetId));
                        cPars.Add(new SQLiteParameter("@PromotionFlag", re.PromotionFlag));
                        cPars.Add(new SQLiteParameter("@PromotionSheet", re.PromotionSheet));
                        cPars.Add(new SQLiteParameter("@AllPromotionSheet", re.AllPromotionSheet));
                        cPars.Add(new SQLiteParameter("@Sequence", re.Sequence));
                        cPars.Add(new SQLiteParameter("@ItemId", re.ItemId));
                        cPars.Add(new SQLiteParameter("@Barcode", re.BarCode));
                        ExecuteNonQuery_Sale(cSql, sqlTran, cPars.ToArray());
                    }
                }
                catch (Exception)
                {
                    // Any failure rolls back every update of this call and rethrows.
                    RollbackTransaction_Sale();
                    throw;
                }
                // Commit runs only after every update returned without throwing.
                CommitTransaction_Sale();
            }

        }
    }
}
