/*
 * Saves member recharge sheets to the database, one entity and one transaction at a time, in two
 * variants. InsertVipRechargeEntitys builds every statement for an entity into one SQL batch.
 * AddBatchParam collects that batch's values as numbered string parameters, and the batch runs
 * once. InsertVipRechargeEntity runs each statement on its own with named parameters inside a
 * single transaction. Both write the VipRecharge header and its VipRechargeEntry rows, mark
 * gift-certificate payments, and deduct card-balance payments with a VipCashFlow row. Both then
 * call WCF_Pr_VipCardDeposit_Vip with the new encrypted member balance and call
 * Sms_Pr_AutoSendMessage. Both work through the shared Db object, so parameters are cleared
 * between statements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElleRio.Sheet;
using ElleRio;
using LogConfig;
using System.Data;
using System.Data.SqlClient;
using Quanerel.Core;
using MireLio.BLL;
using System.Linq;
using MireLio.BLL.Shop;

namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ : BaseServ
    {
        /// <summary>
        /// Handles each entity in turn and assembles its whole SQL text in sb and its values in
        /// batchParams. Only then does it open a transaction, bind the parameters and execute the
        /// batch. The lookups made while building run before Db.BeginTrans, outside the try: the
        /// Vip row, the branch, gift ticket existence and the current member balance. Exceptions
        /// raised while building, such as the balance check or a date parse, therefore leave the
        /// method and skip the remaining entities. Execution failures are logged and handed to
        /// ThrowVipRechargeException together with result.
        /// </summary>
        public static List<ElleRio.Sheet.VipRechargeEntity> InsertVipRechargeEntitys(List<VipRechargeEntity> list, ref List<string> duplicateVipRechargeIDs)
        {
            LogHelper.SetDebugLogAsync("InsertVipRechargeEntitys开始" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            List<VipRechargeEntity> result = new List<VipRechargeEntity>();
            StringBuilder sb = new StringBuilder();
            // Holds the name/value pairs p0, p1, … in the order AddBatchParam is called. They
            // become real parameters only just before execution.
            List<KeyValuePair<string, string>> batchParams = new List<KeyValuePair<string, string>>();
            foreach (VipRechargeEntity entity in list)
            {

                // Resets the SQL text and the collected values for each entity so nothing from the
                // previous recharge leaks into this batch. Because batchParams is emptied,
                // numbering restarts at p0.
                Db.ClearParameters();
                sb.Clear();
                batchParams.Clear();
                // The caller's OperDate is overwritten with the current time to milliseconds. This
                // value then feeds BusinessDate, OperDate and the DutyTime fallback below.
                entity.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                {
                    // Amount, PresentAmt, PayAmt, OnlinePresentIntegral and LimitPresentAmt are
                    // formatted straight into the text; every other value becomes an @pN
                    // placeholder. Arguments are evaluated left to right, so Id is @p0, Type @p1,
                    // BranchId @p2, VipId @p3 and BusinessDate @p4. OperBranchId gets a second
                    // copy of BranchId. DutyTime still at default(DateTime) formats as 0001-01-01
                    // and is replaced by OperDate's date.
                    string sql = string.Format(@"INSERT INTO [dbo].[VipRecharge]([Id],[Type],[BranchId],[VipId],[Amount],[PresentAmt],[BusinessDate],[OperId],[OperDate],[OperBranchId],
                                                        [Memo],[PayAmt],[RechargeSchemeId],[OnlineRechargeSchemeId],[OnlinePresentIntegral],[ReturnDeposit],[SalesMan],[DutyTime],[LimitPresentAmt])
                                                 VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},
                                                         {10},{11},{12},{13},{14},{15},{16},{17},{18});",
                                                                                   AddBatchParam(batchParams, entity.Id),
                                                                                   AddBatchParam(batchParams, entity.Type),
                                                                                   AddBatchParam(batchParams, entity.BranchId),
                                                                                   AddBatchParam(batchParams, entity.VipId),
                                                                                   BaseUtil.VarToFloat(entity.Amount),
                                                                                   BaseUtil.VarToFloat(entity.PresentAmt),
                                                                                   AddBatchParam(batchParams, entity.OperDate),
                                                                                   AddBatchParam(batchParams, entity.OperId),
                                                                                   AddBatchParam(batchParams, entity.OperDate),
                                                                                   AddBatchParam(batchParams, entity.BranchId),
                                                                                   AddBatchParam(batchParams, entity.Memo),
                                                                                   entity.PayAmt,
                                                                                   AddBatchParam(batchParams, entity.RechargeSchemeId),
                                                                                   AddBatchParam(batchParams, entity.OnlineRechargeSchemeId),
                                                                                   entity.OnlinePresentIntegral,
                                                                                   AddBatchParam(batchParams, entity.ReturnDeposit),
                                                                                   AddBatchParam(batchParams, entity.SalesMan),
                                                                                   AddBatchParam(batchParams, (entity.DutyTime.ToString("yyyy-MM-dd") == "0001-01-01" ? BaseUtil.VarToDate(entity.OperDate).ToString("yyyy-MM-dd") : BaseUtil.VarToDate(entity.DutyTime).ToString("yyyy-MM-dd"))),
                                                                                   BaseUtil.VarToFloat(entity.LimitPresentAmt));
                    sb.Append(sql);
                }
                // Entries whose PayWay is U are skipped entirely: no entry row and no side
                // effects. Details must not be null, or the foreach throws before the try.
                foreach (VipRechargeEntryEntity detail in entity.Details)
                {
                    if (detail.PayWay != "U")
                    {
                        // The entry's own SheetId is inserted as given; it is not replaced with
                        // entity.Id.
                        string sqlDetail = string.Format("INSERT INTO [dbo].[VipRechargeEntry]([SheetId],[Sequence],[SellWay],[PayWay],[CardId],[CoinId],[ExchangeRate],[PayAmt],[Memo],EvtatixPayMemo)\r\n                                                                    VALUES ({0} ,{1} ,{2} ,{3} ,{4} ,{5} ,{6} ,{7} ,{8},{9});",
                                                         AddBatchParam(batchParams, detail.SheetId),
                                                         AddBatchParam(batchParams, detail.Sequence),
                                                         AddBatchParam(batchParams, detail.SellWay),
                                                         AddBatchParam(batchParams, detail.PayWay),
                                                         AddBatchParam(batchParams, detail.CardId),
                                                         AddBatchParam(batchParams, detail.CoinId),
                                                         AddBatchParam(batchParams, detail.ExchangeRate),
                                                         AddBatchParam(batchParams, detail.PayAmt),
                                                         AddBatchParam(batchParams, detail.Memo),
                                                         AddBatchParam(batchParams, detail.EvtatixPayMemo));
                        sb.Append(sqlDetail);

                        //处理礼品券支付
                        if (detail.PayWay == "N")
                        {
                            // PayWay N sets Status '2' on the GiftCertificate whose Id is the
                            // entry's CardId. CardId gets a new parameter here even though the
                            // entry insert already bound it.
                            string sqlCouponUpdate = " update GiftCertificate  set Status='2'  where Id= " + AddBatchParam(batchParams, detail.CardId) + " ;";
                            sb.Append(sqlCouponUpdate);
                        }
                        //余额支付修改会员卡余额
                        if (detail.PayWay == "E")
                        {
                            double oldAmt = 0;
                            double amt = 0;
                            string amt1 = "";
                            string cardClsId = "";
                            string phone = "";
                            double pamt = 0;
                            double oldPamt = 0;
                            string branchId = string.Empty;
                            // Reads the paying card now, outside the transaction. If the Id
                            // matches zero or several rows, the fields keep their initial empty or
                            // zero values.
                            string sqlVip = "select EncryptBalance,PresentBalance,CardFlag,VipClsId,Other3 from Vip where Id=" + SqlUtil.GetSQLValue(detail.CardId);
                            DataTable dtVip = Db.GetDateSetByText(sqlVip).Tables[0];
                            if (dtVip.Rows.Count == 1)
                            {
                                amt1 = BaseUtil.VarToStr(dtVip.Rows[0]["EncryptBalance"]);
                                cardClsId = BaseUtil.VarToStr(dtVip.Rows[0]["VipClsId"]);
                                phone = BaseUtil.VarToStr(dtVip.Rows[0]["Other3"]);
                                oldPamt = BaseUtil.VarToFloat(dtVip.Rows[0]["PresentBalance"]);
                            }
                            object lastFlowDate = Db.GetScalar("select top 1  Operdate from VipCashFlow where vipId=" + SqlUtil.GetSQLValue(detail.CardId) + "Order by OperDate desc");
                            string lastdate = BaseUtil.VarToStr(lastFlowDate);
                            // Picks the branch written on the cash-flow row: a Branch whose
                            // Property is 9 is replaced by its ParentId, and any other keeps its
                            // own Id.
                            object o1 = Db.GetScalar("select (case Property when 9 then ParentId else Id end) as BranchId from Branch where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(entity.BranchId)) + " ");
                            branchId = BaseUtil.VarToStr(o1);
                            // The stored balance is decrypted, the payment subtracted and the
                            // result rounded through an f2 string. For example, 100.00 minus
                            // 30.456 gives 69.544, which becomes "69.54" and then 69.54 before
                            // re-encryption.
                            amt1 = StreamUtil.Decrypt(amt1, "12345679");
                            amt = BaseUtil.VarToFloat((BaseUtil.VarToFloat(amt1) - BaseUtil.VarToFloat(detail.PayAmt)).ToString("f2"));
                            string newBalance = StreamUtil.Encrypt(amt.ToString(), "12345679");

                            // Present balance may not exceed the new total, so it is capped at amt
                            // and forced to 0 when amt is negative. oldAmt is the present balance
                            // this payment used up. For example, balance 100, payment 30 and
                            // present 80 give amt 70, pamt 70 and oldAmt 10. With present 50, pamt
                            // stays 50 and oldAmt is 0.
                            pamt = oldPamt;
                            if (amt < oldPamt)
                            {
                                pamt = amt;
                            }
                            if (amt < 0)
                            {
                                pamt = 0;
                            }
                            oldAmt = oldPamt - pamt;

                            // Throws while the batch is still being built, so no statement of this
                            // entity has run and the exception leaves the method.
                            if (amt < 0)
                            {
                                throw new Exception("会员卡余额不足");
                            }
                            // Balance, EncryptBalance and PresentBalance are written in one
                            // statement so the three columns are updated together.
                            string sqlModVipCardAmt = " update Vip set Balance=" + SqlUtil.GetSQLValue(amt) + ",EncryptBalance =" + SqlUtil.GetSQLValue(newBalance) + ",PresentBalance=" + SqlUtil.GetSQLValue(pamt) + " where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(detail.CardId)) + ";";
                            sb.Append(sqlModVipCardAmt);
                            LogHelper.SetDebugLogAsync("修改会员卡余额 " + detail.CardId + "原来金额:" + amt1.ToString() + "，付款金额：" + detail.PayAmt.ToString("f2") + "，修改为：" + amt.ToString());
                            // A Refund message is queued only when the card's Other3 is non-empty
                            // and the payment is negative. Placeholder {3} is used twice, so the
                            // BranchId parameter fills both BranchName and BranchNo. OpenId
                            // receives the Other3 value.
                            if (!string.IsNullOrEmpty(phone) && BaseUtil.VarToFloat(detail.PayAmt) < 0)
                            {
                                string phoneTemp = string.Format(" insert into kmmicro_t_vip_message(ID,Type,CardNo,CardType,Amount,BranchName,BranchNo,CreateTime,Status,Memo,OrderId,Balance,OpenId)\r\n                                values (NEWID(),'Refund',{0},{1},{2},{3},{3},getdate(),0,'{7}',{4},{5},{6});",
                                                              AddBatchParam(batchParams, entity.VipId),
                                                              AddBatchParam(batchParams, cardClsId),
                                                              BaseUtil.VarToFloat(detail.PayAmt),
                                                              AddBatchParam(batchParams, entity.BranchId),
                                                              AddBatchParam(batchParams, entity.Id),
                                                              amt,
                                                              AddBatchParam(batchParams, phone),
                                                              String.Empty
                                                              );
                                sb.Append(phoneTemp);
                            }
                            // Writes the fallback onto the entity itself, so the cash-flow row
                            // below gets OperDate's value instead of the default.
                            if (entity.DutyTime.ToString("yyyy-MM-dd") == "0001-01-01")
                            {
                                entity.DutyTime = BaseUtil.VarToDate(entity.OperDate);
                            }

                            // Logs the deduction with Type '1' and PayFlag '0'. AcqtualAmt is
                            // PayAmt to two decimals, BalanceAmt is the new balance and PresentAmt
                            // is oldAmt. DutyTime is formatted into quotes with the DateTime's
                            // default string form.
                            string sqlCashFlow = string.Format("insert VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,ItemId,UseCounter,DutyTime,PresentAmt,RemainCounter,PayFlag)\r\n                                           values({0},{1},{2},{3},'1',{4},{5},{6},'门店POS充值项目用余额付款',{7},'','','{8}',{9},'','0'); ",
                                                             AddBatchParam(batchParams, detail.CardId),
                                                             detail.PayAmt.ToString("f2"),
                                                             BaseUtil.VarToStr(detail.PayAmt),
                                                             amt.ToString(),
                                                             AddBatchParam(batchParams, entity.OperId),
                                                             AddBatchParam(batchParams, entity.OperDate),
                                                             AddBatchParam(batchParams, branchId),
                                                             AddBatchParam(batchParams, entity.Id),
                                                             entity.DutyTime,
                                                             BaseUtil.VarToStr(oldAmt));
                            sb.Append(sqlCashFlow);
                        }
                    }
                }
                // Each id in a gift's GiftIdList becomes one GiftTicketActivityEntry row with
                // Status '1', unless a row with that GiftTicketId already exists. The check
                // queries the table now, before the batch runs, so an id repeated within the same
                // list passes both times.
                if (entity.Gifts != null && entity.Gifts.Count > 0)
                {
                    foreach (PromotionGiftEntity gift in entity.Gifts)
                    {
                        for (int i = 0; i < gift.GiftIdList.Count(); i++)
                        {
                            string sqlexist = " select COUNT(*) from GiftTicketActivityEntry where GiftTicketId=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(gift.GiftIdList[i])) + " ";
                            int count = BaseUtil.VarToInt(Db.GetScalar(sqlexist));
                            if (count <= 0)
                            {
                                // SendDate, GiftBeginDate and GiftEndDate are parsed with
                                // DateTime.Parse and reduced to yyyy-MM-dd. A string that cannot
                                // be parsed throws before the try.
                                string sqlInsertGift = string.Format("Insert into GiftTicketActivityEntry\r\n                                                               (SheetId,GiftTicketId,GiftTicketClsId,Status,SendDate,GiftBeginDate,GiftEndDate,VipId,SendWXFlag,SendTicketToWXFlag,VipRechargeId,SendBranchId) \r\n                                                               values\r\n                                                               ({0},{1},{2},'1','{3}','{4}','{5}',{6},'1','0',{7},{8});",
                                                                     AddBatchParam(batchParams, gift.SheetId),
                                                                     AddBatchParam(batchParams, gift.GiftIdList[i]),
                                                                     AddBatchParam(batchParams, gift.GiftTicketClsId),
                                                                     DateTime.Parse(gift.SendDate).ToString("yyyy-MM-dd"),
                                                                     DateTime.Parse(gift.GiftBeginDate).ToString("yyyy-MM-dd"),
                                                                     DateTime.Parse(gift.GiftEndDate).ToString("yyyy-MM-dd"),
                                                                     AddBatchParam(batchParams, gift.VipId),
                                                                     AddBatchParam(batchParams, gift.VipRechargeId),
                                                                     AddBatchParam(batchParams, entity.BranchId));
                                sb.Append(sqlInsertGift);
                            }
                        }
                    }
                }

                if (entity.ItemRecords != null && entity.ItemRecords.Any())
                {
                    foreach (RechargeSchemeItemRecordAddEntity rechargeSchemeItemRecord in entity.ItemRecords)
                    {
                        // Item records are inserted with no existence check; GiveQty is a literal
                        // and OperDate is formatted to whole seconds.
                        string sqlInsertSL = string.Format("Insert into RechargeSchemeItemRecord\r\n                                                               (SchemeId,PlanId,BranchId,ItemId,GiveQty,OperId,OperDate) \r\n                                                               values\r\n                                                               ({0},{1},{2},{3},{4},{5},'{6}');",
                                                           AddBatchParam(batchParams, rechargeSchemeItemRecord.SchemeId),
                                                           AddBatchParam(batchParams, rechargeSchemeItemRecord.PlanId),
                                                           AddBatchParam(batchParams, rechargeSchemeItemRecord.BranchId),
                                                           AddBatchParam(batchParams, rechargeSchemeItemRecord.ItemId),
                                                           rechargeSchemeItemRecord.GiveQty,
                                                           AddBatchParam(batchParams, rechargeSchemeItemRecord.OperId),
                                                           rechargeSchemeItemRecord.OperDate.ToString("yyyy-MM-dd HH:mm:ss"));
                        sb.Append(sqlInsertSL);
                    }
                }

                #region  修改会员余额
                // The new member balance is the balance read now through
                // BaseInfoServ.GetVipBalance, decrypted, plus entity.Amount and rounded via f2.
                // For example, 50.10 plus 20 stores 70.10. The read happens before any statement
                // of this batch executes.
                double balanceBefore = BaseUtil.VarToFloat(StreamUtil.Decrypt(BaseInfoServ.GetVipBalance(entity.VipId), "12345679"));
                double balanceAfter = BaseUtil.VarToFloat((balanceBefore + entity.Amount).ToString("f2"));
                string encryptBalance = StreamUtil.Encrypt(balanceAfter.ToString(), "12345679");
                LogHelper.SetDebugLogAsync("充值会员余额 充值前余额：" + balanceBefore.ToString() + ",充值后余额：" + balanceAfter.ToString());
                
                //充值会员卡
                {
                    // Only the recharge Id and the precomputed encrypted balance are passed. The
                    // call sits after the inserts in the same batch, so it runs after them.
                    string proCardDeposit = "EXEC  WCF_Pr_VipCardDeposit_Vip @RechargeId=" + AddBatchParam(batchParams, entity.Id) + ",@EncryptBalance=" + AddBatchParam(batchParams, encryptBalance) + " ;";
                    sb.Append(proCardDeposit);
                }
                //插入会员消息
                {
                    // The message procedure runs only when SysSetting has a Sms_AllowSend_Flag row
                    // whose Value is not '0'. ClsType '4' is passed as a literal.
                    string proAutoSendMessage = "IF  EXISTS (SELECT 1 FROM dbo.SysSetting WHERE id = 'Sms_AllowSend_Flag' AND Value <> '0') begin EXEC  Sms_Pr_AutoSendMessage @SheetId=" + AddBatchParam(batchParams, entity.Id) + ",@ClsType='4'; end  ";
                    sb.Append(proAutoSendMessage);

                }
                #endregion

                // The logged text shows @pN placeholders, not the bound values.
                LogHelper.SetDebugLogAsync("会员充值单上传完整sql" + sb.ToString());
                LogHelper.SetDebugLogAsync("会员充值单事务开始" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                try
                {
                    Db.BeginTrans();
                    // Clears any parameters left from the lookups above before binding the
                    // collected pairs. Each pair is bound as a string, and the whole batch runs as
                    // one command inside the transaction.
                    Db.ClearParameters();
                    foreach (KeyValuePair<string, string> batchParam in batchParams)
                    {
                        Db.AddStrP(batchParam.Key, batchParam.Value);
                    }
                    Db.Exec(sb.ToString(), 30);
                    Db.CommitTrans();
                }
                catch (Exception ex)
                {
                    // The error is logged first, then the entity, the exception and result are
                    // passed to ThrowVipRechargeException.
                    LogHelper.SetErrorLogAsync(ex, 0d);
                    ThrowVipRechargeException(result, entity, ex);
                }

                LogHelper.SetDebugLogAsync("会员充值单事务结束" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            }

            return result;
        }

        /// <summary>
        /// Does the same save with a separate parameterised Exec per statement inside one
        /// transaction per entity, without gift or item records. duplicateVipRechargeIDs is
        /// replaced by a new empty list on every call. A SqlException carrying SQL Server's Chinese
        /// duplicate-key message for dbo.VipRecharge leads to a comparison with the stored row,
        /// which may end in a plain rollback.
        /// </summary>
        public static List<ElleRio.Sheet.VipRechargeEntity> InsertVipRechargeEntity(List<VipRechargeEntity> list, ref List<string> duplicateVipRechargeIDs)
        {
            List<VipRechargeEntity> result = new List<VipRechargeEntity>();
            duplicateVipRechargeIDs = new List<string>();
            // These templates are built once and reused for every entity. Unlike the batch
            // version, the header has no LimitPresentAmt column.
            string sqlTemp = "INSERT INTO [dbo].[VipRecharge]([Id],[Type],[BranchId],[VipId],[Amount],[PresentAmt],[BusinessDate],[OperId],[OperDate],[OperBranchId],\r\n                                                        [Memo],[PayAmt],[RechargeSchemeId],[OnlineRechargeSchemeId],[OnlinePresentIntegral],[ReturnDeposit],[SalesMan],[DutyTime])\r\n                                                 VALUES (@Id,@Type,@BranchId,@VipId,@Amount,@PresentAmt,@BusinessDate,@OperId,@OperDate,@OperBranchId ,\r\n                                                         @Memo,@PayAmt,@RechargeSchemeId,@OnlineRechargeSchemeId,@OnlinePresentIntegral,@ReturnDeposit,@SalesMan,@DutyTime)";
            string sqlDetailTemp = "INSERT INTO [dbo].[VipRechargeEntry]([SheetId],[Sequence],[SellWay],[PayWay],[CardId],[CoinId],[ExchangeRate],[PayAmt],[Memo],EvtatixPayMemo)\r\n                                                      VALUES (@SheetId ,@Sequence ,@SellWay ,@PayWay ,@CardId ,@CoinId ,@ExchangeRate ,@PayAmt ,@Memo,@EvtatixPayMemo)";
            string sqlCashFlowTemp = "insert VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,ItemId,UseCounter,DutyTime,PresentAmt,RemainCounter,PayFlag)\r\n               values(@VipId,@AcqtualAmt,@PayAmt,@BalanceAmt,@Type,@OperId,@OperDate,@BranchId,@Memo,@SheetId,@ItemId,@UseCounter,@DutyTime,@PresentAmt,@RemainCounter,@PayFlag); ";

            foreach (VipRechargeEntity entity in list)
            {
                try
                {
                    // BeginTrans sits inside the try, so any failure from here on reaches the
                    // catch blocks below with the transaction open.
                    entity.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    Db.BeginTrans();
                    Db.ClearParameters();
                    Db.AddStrP("Id", BaseUtil.VarToStr(entity.Id));
                    Db.AddStrP("Type", BaseUtil.VarToStr(entity.Type));
                    Db.AddStrP("BranchId", BaseUtil.VarToStr(entity.BranchId));
                    Db.AddStrP("VipId", BaseUtil.VarToStr(entity.VipId));
                    Db.AddFloatP("Amount", BaseUtil.VarToFloat(entity.Amount));
                    Db.AddFloatP("PresentAmt", BaseUtil.VarToFloat(entity.PresentAmt));
                    Db.AddStrP("BusinessDate", entity.OperDate);
                    Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                    Db.AddStrP("OperDate", entity.OperDate);
                    Db.AddStrP("OperBranchId", BaseUtil.VarToStr(entity.BranchId));
                    Db.AddStrP("Memo", entity.Memo);
                    Db.AddFloatP("PayAmt", entity.PayAmt);
                    Db.AddStrP("RechargeSchemeId", entity.RechargeSchemeId);
                    Db.AddStrP("OnlineRechargeSchemeId", entity.OnlineRechargeSchemeId);
                    Db.AddFloatP("OnlinePresentIntegral", entity.OnlinePresentIntegral);
                    Db.AddStrP("SalesMan", entity.SalesMan);
                    if (entity.DutyTime.ToString("yyyy-MM-dd") == "0001-01-01")
                    {
                        Db.AddStrP("DutyTime", BaseUtil.VarToDate(entity.OperDate).ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        Db.AddStrP("DutyTime", BaseUtil.VarToDate(entity.DutyTime).ToString("yyyy-MM-dd"));
                    }
                    Db.AddStrP("ReturnDeposit", entity.ReturnDeposit);
                    Db.Exec(sqlTemp, 30);
                    foreach (VipRechargeEntryEntity detail in entity.Details)
                    {
                        // Clears parameters at the start of each entry so the header's names are
                        // gone. An entry with PayWay U still clears them but inserts nothing.
                        Db.ClearParameters();

                        if (detail.PayWay != "U")
                        {
                            Db.AddStrP("SheetId", BaseUtil.VarToStr(detail.SheetId));
                            Db.AddStrP("Sequence", BaseUtil.VarToStr(detail.Sequence));
                            Db.AddStrP("SellWay", BaseUtil.VarToStr(detail.SellWay));
                            Db.AddStrP("PayWay", BaseUtil.VarToStr(detail.PayWay));
                            Db.AddStrP("CardId", BaseUtil.VarToStr(detail.CardId));
                            Db.AddStrP("CoinId", BaseUtil.VarToStr(detail.CoinId));
                            Db.AddStrP("ExchangeRate", BaseUtil.VarToStr(detail.ExchangeRate));
                            Db.AddStrP("PayAmt", BaseUtil.VarToStr(detail.PayAmt));
                            Db.AddStrP("Memo", detail.Memo);
                            Db.AddStrP("EvtatixPayMemo", detail.EvtatixPayMemo);

                            Db.Exec(sqlDetailTemp, 30);


                            //处理礼品券支付
                            if (detail.PayWay == "N")
                            {
                                string sql = " update GiftCertificate  set Status='2'  where Id= @CardId";
                                Db.AddStrP("CardId", detail.CardId);
                                Db.Exec(sql, 30);
                            }
                            //余额支付修改会员卡余额
                            if (detail.PayWay == "E")
                            {
                                double oldAmt = 0;
                                double amt = 0;
                                string amt1 = "";
                                string cardClsId = "";
                                string phone = "";
                                double pamt = 0;
                                double oldPamt = 0;
                                string branchId = string.Empty;
                                // Uses the same balance deduction and present-balance capping as
                                // the batch version, but each statement executes immediately
                                // instead of being appended.
                                string sql1 = "select EncryptBalance,PresentBalance,CardFlag,VipClsId,Other3 from Vip where Id=" + SqlUtil.GetSQLValue(detail.CardId);
                                DataTable dt1 = Db.GetDateSetByText(sql1).Tables[0];
                                if (dt1.Rows.Count == 1)
                                {
                                    amt1 = BaseUtil.VarToStr(dt1.Rows[0]["EncryptBalance"]);
                                    cardClsId = BaseUtil.VarToStr(dt1.Rows[0]["VipClsId"]);
                                    phone = BaseUtil.VarToStr(dt1.Rows[0]["Other3"]);
                                    oldPamt = BaseUtil.VarToFloat(dt1.Rows[0]["PresentBalance"]);
                                }
                                object lastFlowDate = Db.GetScalar("select top 1  Operdate from VipCashFlow where vipId=" + SqlUtil.GetSQLValue(detail.CardId) + "Order by OperDate desc");
                                string lastdate = BaseUtil.VarToStr(lastFlowDate);
                                object o1 = Db.GetScalar("select (case Property when 9 then ParentId else Id end) as BranchId from Branch where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(entity.BranchId)) + " ");
                                branchId = BaseUtil.VarToStr(o1);
                                amt1 = StreamUtil.Decrypt(amt1, "12345679");
                                amt = BaseUtil.VarToFloat((BaseUtil.VarToFloat(amt1) - BaseUtil.VarToFloat(detail.PayAmt)).ToString("f2"));
                                string newBalance = StreamUtil.Encrypt(amt.ToString(), "12345679");


                                pamt = oldPamt;
                                if (amt < oldPamt)
                                {
                                    pamt = amt;
                                }
                                if (amt < 0)
                                {
                                    pamt = 0;
                                }
                                oldAmt = oldPamt - pamt;

                                // This exception reaches the generic catch after the entry insert
                                // has already run in the open transaction.
                                if (amt < 0)
                                {
                                    throw new Exception("会员卡余额不足");
                                }
                                string sqlModVipCardAmt = " update Vip set Balance=" + SqlUtil.GetSQLValue(amt) + ",EncryptBalance =" + SqlUtil.GetSQLValue(newBalance) + ",PresentBalance=" + SqlUtil.GetSQLValue(pamt) + " where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(detail.CardId));
                                Db.Exec(sqlModVipCardAmt, 30);
                                LogHelper.SetDebugLogAsync("修改会员卡余额 " + detail.CardId + ":" + amt);



                                // Drops the entry-insert parameters so the Refund message
                                // statement binds only its own names.
                                Db.ClearParameters();

                                if (!string.IsNullOrEmpty(phone) && BaseUtil.VarToFloat(detail.PayAmt) < 0)
                                {
                                    // Amount and Balance are formatted into the text. @BranchNo
                                    // fills both BranchName and BranchNo, and the phone value is
                                    // bound as @OpenId.
                                    string sqlPhone = string.Format(@" insert into kmmicro_t_vip_message(ID,Type,CardNo,CardType,Amount,BranchName,BranchNo,CreateTime,Status,Memo,OrderId,Balance,OpenId)
                                values (NEWID(),'Refund',@CardNo,@CardType,{0},@BranchNo,@BranchNo,getdate(),0,'{3}',@OrderId,{1},@OpenId);",
                                                                  BaseUtil.VarToFloat(detail.PayAmt),
                                                                  amt,
                                                                  phone,
                                                                  String.Empty
                                                                  );
                                    Db.AddStrP("CardNo", BaseUtil.VarToStr(entity.VipId));
                                    Db.AddStrP("CardType", cardClsId);
                                    Db.AddStrP("BranchNo", BaseUtil.VarToStr(entity.BranchId));
                                    Db.AddStrP("OrderId", BaseUtil.VarToStr(entity.Id));
                                    Db.AddStrP("OpenId", phone);
                                    Db.Exec(sqlPhone, 30);
                                }
                                Db.ClearParameters();
                                // Binds the cash-flow values. BalanceAmt is a float here, while
                                // PresentAmt carries oldAmt converted to a string.
                                Db.AddStrP("AcqtualAmt", detail.PayAmt.ToString("f2"));
                                Db.AddFloatP("BalanceAmt", amt);
                                Db.AddStrP("BranchId", branchId);
                                Db.AddStrP("PayAmt", BaseUtil.VarToStr(detail.PayAmt));
                                Db.AddStrP("PresentAmt", BaseUtil.VarToStr(oldAmt));
                                Db.AddStrP("OperDate", BaseUtil.VarToStr(entity.OperDate));
                                Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                                Db.AddStrP("Type", "1");
                                Db.AddStrP("VipId", BaseUtil.VarToStr(detail.CardId));
                                Db.AddStrP("Memo", "门店POS充值项目用余额付款");
                                Db.AddStrP("SheetId", BaseUtil.VarToStr(entity.Id));
                                Db.AddStrP("ItemId", "");
                                Db.AddStrP("UseCounter", "");
                                if (entity.DutyTime.ToString("yyyy-MM-dd") == "0001-01-01")
                                {
                                    entity.DutyTime = BaseUtil.VarToDate(entity.OperDate);
                                }
                                Db.AddStrP("DutyTime", entity.DutyTime.ToString("yyyy-MM-dd"));

                                Db.AddStrP("VipClsId", cardClsId);
                                Db.AddStrP("OpenId", phone);
                                Db.AddStrP("RemainCounter", "");
                                Db.AddStrP("PayFlag", "0");//收款
                                Db.AddStrP("SendVipMessageMemo", "");
                                Db.Exec(sqlCashFlowTemp, 30);
                                LogHelper.SetDebugLogAsync("添加会员卡付款流水 " + detail.CardId + ":" + amt);
                            }
                        }
                    }

                    #region  修改会员余额
                    //充值会员卡
                    Db.AddStrP("RechargeId", entity.Id);
                    // Computes the balance the same way as the batch version. RechargeId and
                    // EncryptBalance are the parameters in place when Db.ExecByOracle receives the
                    // procedure name.
                    double balanceBefore = BaseUtil.VarToFloat(StreamUtil.Decrypt(BaseInfoServ.GetVipBalance(entity.VipId), "12345679"));
                    double balanceAfter = BaseUtil.VarToFloat((balanceBefore + entity.Amount).ToString("f2"));
                    string encryptBalance = StreamUtil.Encrypt(balanceAfter.ToString(), "12345679");
                    Db.AddStrP("EncryptBalance", encryptBalance);
                    Db.ExecByOracle("WCF_Pr_VipCardDeposit_Vip");


                    //插入会员消息
                    Db.ClearParameters();
                    // These names carry an @ prefix. There is no Sms_AllowSend_Flag check here, so
                    // Sms_Pr_AutoSendMessage is called for every entity that reaches this point.
                    Db.AddStrP("@SheetId", entity.Id);
                    Db.AddStrP("@ClsType", "4");
                    Db.ExecByOracle("Sms_Pr_AutoSendMessage");
                    #endregion


                    Db.CommitTrans();
                }

                catch (SqlException ex)
                {
                    // Only SQL Server's Chinese duplicate-key message for dbo.VipRecharge leads to
                    // a comparison with the stored row. Any other SqlException goes straight to
                    // ThrowVipRechargeException.
                    if (ex.Message.Contains("不能在对象 'dbo.VipRecharge' 中插入重复键"))
                    {
                        string sqlSearch = "select * from VipRecharge where id={0};";
                        string id = SqlUtil.GetSQLValue(entity.Id);
                        sqlSearch = string.Format(sqlSearch, id);
                        DataTable dtVipRecharge = Db.GetDateSetByText(sqlSearch).Tables[0];
                        if (dtVipRecharge.Rows.Count == 1)
                        {
                            // The RetailEntity serves only to hold the stored Id, Amount,
                            // BusinessDate, OperDate and BranchId for the comparison below.
                            RetailEntity rentity = new RetailEntity();
                            DataRow r = dtVipRecharge.Rows[0];
                            rentity.Id = BaseUtil.VarToStr(r["Id"]);

                            rentity.Amount = BaseUtil.VarToFloat(r["Amount"]);
                            rentity.BusinessDate = BaseUtil.VarToStr(r["BusinessDate"]);

                            rentity.OperDate = BaseUtil.VarToStr(r["OperDate"]);
                            rentity.BranchId = BaseUtil.VarToStr(r["BranchId"]);
                            // The stored row counts as the same recharge when Amount matches to
                            // three decimals, its OperDate is within 60 minutes of the OperDate
                            // just stamped on the entity, and BranchId is equal. For example, a
                            // stored 100.000 at 10:05 on branch B1 and an incoming 100.000 at
                            // 10:50 on B1 are 45 minutes apart, so the transaction is only rolled
                            // back. At 11:10 the gap is 65 minutes, and the entity goes to
                            // ThrowVipRechargeException.
                            if (!(rentity.Amount.ToString("0.000") == entity.Amount.ToString("0.000") && Math.Abs((BaseUtil.VarToDate(rentity.OperDate) - BaseUtil.VarToDate(entity.OperDate)).TotalMinutes) < 60 && rentity.BranchId == entity.BranchId))
                            {
                                ThrowVipRechargeException(result, entity, ex);
                            }
                            Db.RollBackTrans();

                        }
                        else
                        {
                            ThrowVipRechargeException(result, entity, ex);
                        }

                    }
                    else
                    {
                        ThrowVipRechargeException(result, entity, ex);
                    }

                }
                catch (Exception ex)
                {
                    // Any other failure, including the insufficient-balance exception, is passed
                    // on with the entity and result.
                    ThrowVipRechargeException(result, entity, ex);
                }
            }
            return result;
        }

        private static string AddBatchParam(List<KeyValuePair<string, string>> batchParams, object value)
        {
            string name = "p" + batchParams.Count;
            batchParams.Add(new KeyValuePair<string, string>(name, BaseUtil.VarToStr(value)));
            return "@" + name;
        }
    }
}
