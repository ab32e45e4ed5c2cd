/*
 * Records the payment lines of a retail sheet and applies their effects to member accounts. Each
 * payment line goes through the same steps. For member-card lines (way E, and only when the sheet
 * has no O2O order number), it recomputes the card balance and the present balance, writes them
 * back to Vip, may queue a refund message, and logs a VipCashFlow row. It then inserts the line's
 * RetailPay row, and for ways W and V it adjusts the encrypted SmallChange and logs a type 8 flow.
 * After the loop it queues a consumption message for the sheet's member, catching and logging any
 * failure, and inserts the cash-flow rows the caller placed on the entity.
 */
using Quanerel.Core;
using ElleRio.Sheet;
using LogConfig;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;

namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ : BaseServ
    {
        //会员余额加密密钥
        private const string BalanceEncryptKey = "12345679";

        /// <summary>
        /// 插入付款流水
        /// </summary>
        /// <returns></returns>
        public static void InsertPayInfo(RetailEntity entity,string SendMsg="")
        {
            // Inserts one row per payment line. PresentAmt is the present amount worked out for an
            // E line and stays zero for every other way.
            var sql = @" insert into RetailPay(
                                SheetId,Sequence,SellWay,PayWay,CardId,CoinId,ExchangeRate,PayAmt,CardBalance,Memo,PayDate,PresentAmt,IntegralRate,DutyTime)
                                values(@SheetId,@Sequence,@SellWay,@PayWay,@CardId,@CoinId,@ExchangeRate,@PayAmt,@CardBalance,@Memo,@PayDate,@PresentAmt,@IntegralRate,@DutyTime) ";
            // A single insert text is shared by E lines (Type 1), W/V lines (Type 8) and the
            // caller-supplied VipCashFlowDetails. Each use clears and refills the shared Db
            // parameters first.
            var vipCashFlowSql = @"insert VipCashFlow(VipId,AcqtualAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,SheetId,ItemId,UseCounter,DutyTime,PresentAmt,RemainCounter,PayFlag)
               values(@VipId,@AcqtualAmt,@PayAmt,@BalanceAmt,@Type,@OperId,@OperDate,@BranchId,@Memo,@SheetId,@ItemId,@UseCounter,@DutyTime,@PresentAmt,@RemainCounter,@PayFlag); ";

            string payMode;
            //计算最大赠送余额
            double dMaxPresentAmount = GetMaxPresentAmt(entity.Amount,entity.VipId,out payMode);
            // The amount of an X line is assigned, not summed. With several X lines, the last one
            // is what gets subtracted from the sheet amount in the consumption message.
            double payonlineAmt = 0;//实付金额
            foreach (var item in entity.RetailPayDetails)
            {
                // The Db parameter set is shared across statements, so it is cleared at the start
                // of each line. Otherwise values from the previous line's inserts would still be
                // bound.
                Db.ClearParameters();
                var presentAmt = 0d;
                if (string.IsNullOrEmpty(item.PayDate) || item.PayDate.Length==0)
                {
                    // A line without its own date takes the sheet's OperDate. That value then
                    // feeds the date comparison below, the cash-flow OperDate and
                    // RetailPay.PayDate.
                    item.PayDate = entity.OperDate;
                }
                if ("X".Equals(item.PayWay)) 
                {
                   payonlineAmt = BaseUtil.VarToFloat(item.PayAmt, 2);
                }
                // O2O orders skip all card-balance handling, but their E lines still get a
                // RetailPay row below.
                if (string.IsNullOrEmpty(entity.O2oOrderno) &&item.PayWay == "E")
                { 
                    double iBalanceAmt = 0;
                    string strEBalance = "";
                    string strVipDate = "";
                    string strCardFlag = "";
                    double dNewPresentBalance = 0;//赠送余额（更新）
                    double dOldPresentBalance = 0;//赠送余额（原始）
                    string strpayon = string.Empty;
                    //活动类型
                    string strVipType = "";
                    //开发者ID
                    string openId = "";

                    // Reads the card's encrypted balance, present balance, card flag, class and
                    // Other3 (used as the message OpenId). If the row count is not exactly one,
                    // these keep their empty or zero defaults.
                    string sqlbala = @"select EncryptBalance,PresentBalance,CardFlag,VipClsId,Other3 from Vip where Id=" + SqlUtil.GetSQLValue(item.CardId);
                    DataTable dtbala = Db.GetDateSetByText(sqlbala).Tables[0];
                    if (dtbala.Rows.Count == 1)
                    {

                        strEBalance = BaseUtil.VarToStr(dtbala.Rows[0]["EncryptBalance"]);
                        strCardFlag = BaseUtil.VarToStr(dtbala.Rows[0]["CardFlag"]);
                        strVipType = BaseUtil.VarToStr(dtbala.Rows[0]["VipClsId"]);
                        openId = BaseUtil.VarToStr(dtbala.Rows[0]["Other3"]);
                        dOldPresentBalance = BaseUtil.VarToFloat(dtbala.Rows[0]["PresentBalance"]);
                    }
                    // The newest cash-flow date for the card serves only as the gate further down
                    // for flag-2 cards whose balance comes from the line.
                    strVipDate = BaseUtil.VarToStr(Db.GetScalar("select top 1  Operdate from VipCashFlow where vipId=" + SqlUtil.GetSQLValue(item.CardId) + "Order by OperDate desc"));
                    // Branches with Property 9 are booked under their ParentId, and others under
                    // their own Id. The result is the branch recorded on the cash flow.
                    strpayon = BaseUtil.VarToStr(Db.GetScalar(@"select (case Property when 9 then ParentId else Id end) as BranchId from Branch where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(entity.BranchId)) + " "));

                    string strICBalance = "";
                    string strsqlbala = string.Format(@"select Value  
                                              from SysSetting 
                                             where Id = 'Vip_ICBalance_Flag' ");
                    strICBalance = BaseUtil.VarToStr(Db.GetScalar(strsqlbala));



                    // The balance is computed here when the card flag is not 2, or when it is 2
                    // and the Vip_ICBalance_Flag setting is 1: decrypted stored balance minus
                    // PayAmt, rounded by f2. Example: stored 100.00 and PayAmt 25.50 give 74.50; a
                    // refund PayAmt of -10 raises the balance to 110.00. Otherwise the balance is
                    // taken from the line's own CardBalance.
                    if (strCardFlag != "2" || (strICBalance == "1" && strCardFlag == "2"))
                    {
                        strEBalance = Quanerel.Core.StreamUtil.Decrypt(strEBalance, BalanceEncryptKey);
                        //计算余额
                        iBalanceAmt = BaseUtil.VarToFloat((BaseUtil.VarToFloat(strEBalance) - BaseUtil.VarToFloat(item.PayAmt)).ToString("f2"));
                    }
                    else
                    {
                        iBalanceAmt = BaseUtil.VarToFloat(item.CardBalance);
                    }
                    // The same card test, widened. A flag-2 card whose balance came from
                    // CardBalance is written back only when the newest cash-flow date is not after
                    // this PayDate, so an older payment cannot overwrite a newer balance. The
                    // cash-flow row below is inserted in either case.
                    if (strCardFlag != "2" || (strICBalance == "1" && strCardFlag == "2")||BaseUtil.VarToDate(strVipDate) <= BaseUtil.VarToDate(item.PayDate))
                    {
                        //把余额进行加密
                        string strEncryptVal = Quanerel.Core.StreamUtil.Encrypt(iBalanceAmt.ToString(), BalanceEncryptKey);
                        // The present balance starts unchanged with presentAmt at zero. A refund
                        // with no voucher, or whose original sheet had no present amount, ends in
                        // this state.
                        dNewPresentBalance = dOldPresentBalance;
                        //退款赠送为负数 退未使用赠送金额
                        if (item.SellWay == "B")
                        {
                            if (!string.IsNullOrEmpty(entity.VoucherId))
                            {
                                double voucherPresentAmt = 0;
                                //如果原单有赠送，则以原单为基础,退款时退赠送
                                voucherPresentAmt = Math.Abs(BaseUtil.VarToFloat(Db.GetScalar("select PresentAmt from RetailPay where SheetId=" + SqlUtil.GetSQLValue(entity.VoucherId)
                                    + " and CardId=" + SqlUtil.GetSQLValue(item.CardId) + " and PayWay ='E'")));
                                // On a refund, at most what the original sheet's E line used from
                                // the present balance is returned to it. Example: original 20 and
                                // refund PayAmt -30 give presentAmt 20; refund -5 gives 5. The
                                // present balance then rises by that amount.
                                if (voucherPresentAmt > 0)
                                {
                                    presentAmt = Math.Abs(BaseUtil.VarToFloat(item.PayAmt)) < voucherPresentAmt ? Math.Abs(BaseUtil.VarToFloat(item.PayAmt)) : voucherPresentAmt;
                                    dNewPresentBalance = dOldPresentBalance + presentAmt;
                                }
                            }
                        }
                        else if (payMode == "1" || payMode == "2")
                        {
                            double payAmt = BaseUtil.VarToFloat(item.PayAmt);
                            // In the capped modes the line consumes present balance up to the cap.
                            // Example: cap 50 and PayAmt 40 give presentAmt 40.
                            if (dMaxPresentAmount > payAmt)
                            {
                                presentAmt = payAmt;
                            }
                            else
                            {
                                presentAmt = dMaxPresentAmount;
                            }
                            dNewPresentBalance = dOldPresentBalance - presentAmt;
                            // The result cannot go below zero. Example: old present 30 and
                            // presentAmt 40 leave the present balance at 0 and presentAmt 30, the
                            // amount actually available.
                            if (dNewPresentBalance < 0)
                            {
                                dNewPresentBalance = 0;
                                presentAmt = dOldPresentBalance;
                            }
                        }
                        else
                        {
                            // In other modes the present balance is cut down to the new card
                            // balance and becomes 0 if the balance is negative. presentAmt is the
                            // drop. Example: old present 80 and new balance 75 give present 75 and
                            // presentAmt 5; a balance of 120 leaves the present balance at 80 and
                            // presentAmt 0.
                            if (iBalanceAmt < dOldPresentBalance)
                            {
                                dNewPresentBalance = iBalanceAmt;
                            }

                            if (iBalanceAmt < 0)
                            {
                                dNewPresentBalance = 0;
                            }
                            presentAmt = dOldPresentBalance - dNewPresentBalance;
                        }

                        // The shortage check comes after the present-amount arithmetic but before
                        // the Vip update, so the card row is not changed for this line. Statements
                        // already executed for earlier lines have run.
                        if ( iBalanceAmt < 0)
                        {
                            throw new System.Exception("会员卡余额不足");
                        }

                        // Writes the plain balance, its encrypted copy and the new present balance
                        // together, so all three agree after the update.
                        Db.Exec(@" update Vip set Balance=" + SqlUtil.GetSQLValue(iBalanceAmt) + ",EncryptBalance =" + SqlUtil.GetSQLValue(strEncryptVal) + ",PresentBalance=" + SqlUtil.GetSQLValue(dNewPresentBalance) + " where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(item.CardId)), 30);
                        LogHelper.SetDebugLogAsync("修改会员卡余额" + item.CardId + ":" + iBalanceAmt.ToString());

                        // Clears the shared parameter set before binding the refund message.
                        Db.ClearParameters();
                        //向KMMicro表插入数据
                        //开发者openID不为空，且为退款会员卡产生时，向表发送
                        if (!string.IsNullOrEmpty(openId) && BaseUtil.VarToFloat(item.PayAmt) < 0)
                        {
                            // Queued only for cards with an OpenId and a negative PayAmt.
                            // BranchName and BranchNo are both bound to the @BranchNo value.
                            string sqlVipMes = @" insert into kmmicro_t_vip_message(ID,Type,CardNo,CardType,Amount,BranchName,BranchNo,CreateTime,Status,Memo,OrderId,Balance,OpenId)
                                values (NEWID(),'Refund',@CardNo,@CardType,@Amount,@BranchNo,@BranchNo,getdate(),0,@Memo,@OrderId,@Balance,@OpenId);";
                            Db.AddStrP("CardNo", BaseUtil.VarToStr(entity.VipId));
                            Db.AddStrP("CardType", strVipType);
                            Db.AddFloatP("Amount", BaseUtil.VarToFloat(item.PayAmt));
                            Db.AddStrP("BranchNo", BaseUtil.VarToStr(entity.BranchId));
                            Db.AddStrP("Memo", "");
                            Db.AddStrP("OrderId", BaseUtil.VarToStr(entity.Id));
                            Db.AddFloatP("Balance", iBalanceAmt);
                            Db.AddStrP("OpenId", openId);
                            Db.Exec(sqlVipMes, 30);
                        }


                    }
                    // Drops any refund-message parameters before the cash-flow insert binds its
                    // own.
                    Db.ClearParameters();
                    
                    // BalanceAmt is the balance computed above, even when the Vip row was not
                    // updated.
                    Db.AddStrP("AcqtualAmt", item.PayAmt);
                    Db.AddFloatP("BalanceAmt", iBalanceAmt);
                    // BranchId is added twice, first with the mapped branch and then with
                    // entity.BranchId. Which value the insert receives depends on how Db handles a
                    // repeated name.
                    Db.AddStrP("BranchId", strpayon);
                    Db.AddStrP("PayAmt", BaseUtil.VarToStr(item.PayAmt));
                    Db.AddStrP("PresentAmt", BaseUtil.VarToStr(presentAmt));
                    Db.AddStrP("OperDate", BaseUtil.VarToStr(item.PayDate));
                    Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                    Db.AddStrP("Type", "1");
                    Db.AddStrP("VipId", BaseUtil.VarToStr(item.CardId));
                    Db.AddStrP("Memo", "门店POS产生");
                    Db.AddStrP("SheetId", BaseUtil.VarToStr(entity.Id));
                    Db.AddStrP("ItemId", "");
                    Db.AddStrP("UseCounter", "");
                    Db.AddStrP("DutyTime", entity.DutyTime.ToString("yyyy-MM-dd"));
                    Db.AddStrP("BranchId", BaseUtil.VarToStr(entity.BranchId));
                    Db.AddStrP("VipClsId", strVipType);
                    Db.AddStrP("OpenId", openId);
                    Db.AddStrP("RemainCounter", "");
                    Db.AddStrP("PayFlag", "0");
                    Db.AddStrP("SendVipMessageMemo","");
                    Db.Exec(vipCashFlowSql, 30);
                    LogHelper.SetDebugLogAsync("添加会员卡付款流水" + item.CardId + ":" + iBalanceAmt.ToString());

                }

                Db.ClearParameters();
                // Runs for every payment way after any E handling. A balance-shortage exception
                // thrown above therefore leaves this line without a RetailPay row.
                Db.AddStrP("SheetId", BaseUtil.VarToStr(item.SheetId));
                Db.AddStrP("Sequence", BaseUtil.VarToStr(item.Sequence));
                Db.AddStrP("SellWay", BaseUtil.VarToStr(item.SellWay));
                Db.AddStrP("PayWay", BaseUtil.VarToStr(item.PayWay));
                Db.AddStrP("CardId", BaseUtil.VarToStr(item.CardId));
                Db.AddStrP("CoinId", BaseUtil.VarToStr(item.CoinId));
                Db.AddStrP("ExchangeRate", BaseUtil.VarToStr(item.ExchangeRate));
                Db.AddStrP("PayAmt", BaseUtil.VarToStr(item.PayAmt));
                Db.AddFloatP("CardBalance", BaseUtil.VarToFloat(item.CardBalance));
                Db.AddStrP("PayDate", BaseUtil.VarToDate(item.PayDate).ToString("yyyy-MM-dd HH:mm:ss"));
                Db.AddStrP("Memo", BaseUtil.VarToStr(item.Memo));
                Db.AddStrP("PresentAmt", BaseUtil.VarToStr(presentAmt));
                Db.AddFloatP("IntegralRate", BaseUtil.VarToFloat(item.IntegralRate));
                // A missing DutyTime, or one that parses to the default date, is replaced by the
                // sheet's DutyTime. If that too is the default, the line's PayDate day is used.
                // The item itself is updated, not just the parameter.
                if (string.IsNullOrEmpty(item.DutyTime) || BaseUtil.VarToDate(item.DutyTime).ToString("yyyy-MM-dd") == "0001-01-01")
                {
                    item.DutyTime = entity.DutyTime.ToString("yyyy-MM-dd");
                    if (entity.DutyTime.ToString("yyyy-MM-dd") == "0001-01-01")
                    {
                        item.DutyTime = BaseUtil.VarToDate(item.PayDate).ToString("yyyy-MM-dd");
                    }

                }
                Db.AddStrP("DutyTime", BaseUtil.VarToDate(item.DutyTime).ToString("yyyy-MM-dd"));
                Db.Exec(sql, 30);
                //电子零钱 
                if (item.PayWay == "W" || item.PayWay == "V")
                {
                    string strStoreId = string.Empty;
                    string vipch = string.Empty;
                    double iAmt = 0d;
                    double dPayAmount = 0d;
                    // Uses the same Property 9 branch mapping as the card-payment path.
                    strStoreId = BaseUtil.VarToStr(Db.GetScalar(@"select (case Property when 9 then ParentId else Id end) as BranchId from Branch where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(entity.BranchId)) + " "));
                    // The stored SmallChange is decrypted with the same key used to write it back
                    // below.
                    vipch = Quanerel.Core.StreamUtil.Decrypt(BaseUtil.VarToStr(Db.GetScalar("select SmallChange from Vip where Id=" + SqlUtil.GetSQLValue(item.CardId))), BalanceEncryptKey);
                    if (item.PayWay == "W")
                    {
                        // W adds PayAmt to the small change. Example: 10.00 plus 5.00 gives 15.00
                        // and AcqtualAmt 5.
                        iAmt = BaseUtil.VarToFloat((BaseUtil.VarToFloat(vipch) + BaseUtil.VarToFloat(item.PayAmt)).ToString("f2"));
                        dPayAmount = BaseUtil.VarToFloat(item.PayAmt);
                    }
                    if (item.PayWay == "V")
                    {
                        // V subtracts PayAmt and always logs AcqtualAmt as negative. Example:
                        // 10.00 with PayAmt 3 gives 7.00 and AcqtualAmt -3, and PayAmt -3 gives
                        // 13.00 with the same AcqtualAmt.
                        iAmt = BaseUtil.VarToFloat((BaseUtil.VarToFloat(vipch) - BaseUtil.VarToFloat(item.PayAmt)).ToString("f2"));
                        dPayAmount = Math.Abs(BaseUtil.VarToFloat(item.PayAmt)) * -1;

                    }


                    Db.ClearParameters();
                    Db.AddStrP("AcqtualAmt", BaseUtil.VarToStr(dPayAmount));
                    Db.AddFloatP("BalanceAmt", iAmt);
                    Db.AddStrP("PayAmt", BaseUtil.VarToStr(item.PayAmt));
                    Db.AddStrP("BranchId", strStoreId);
                    // Unlike the card flow, OperDate here is the sheet's OperDate rather than the
                    // line's PayDate.
                    Db.AddStrP("OperDate", BaseUtil.VarToStr(entity.OperDate));
                    Db.AddStrP("OperId", BaseUtil.VarToStr(entity.OperId));
                    Db.AddStrP("Type", "8");
                    Db.AddStrP("VipId", BaseUtil.VarToStr(item.CardId));
                    Db.AddStrP("Memo", "门店POS产生");
                    Db.AddStrP("SheetId", BaseUtil.VarToStr(entity.Id));
                    Db.AddStrP("ItemId", "");
                    Db.AddStrP("UseCounter", "");
                    Db.AddStrP("DutyTime", entity.DutyTime.ToString("yyyy-MM-dd"));
                    Db.AddStrP("PresentAmt", "0");
                    Db.AddStrP("RemainCounter", "");
                    Db.AddStrP("PayFlag", "0");
                    Db.Exec(vipCashFlowSql, 30);
                    Db.ClearParameters();
                    // The new small-change amount is re-encrypted and stored after its flow row is
                    // written.
                    string strEncrypt = Quanerel.Core.StreamUtil.Encrypt(iAmt.ToString(), BalanceEncryptKey);
                    Db.Exec(@" update Vip set SmallChange=" + SqlUtil.GetSQLValue(strEncrypt) + " where Id=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(item.CardId)), 30);
                    LogHelper.SetDebugLogAsync("电子零钱");
                }

            }
            // Ensures the closing loop can run when the caller supplied no extra cash-flow rows.
            if (entity.VipCashFlowDetails == null)
            {
                entity.VipCashFlowDetails = new List<ElleRio.Sheet.VipCashFlowEntity>();
            }
            // Message failures are logged and swallowed, so the caller's cash-flow rows below are
            // still inserted.
            try
            {
                //发送消费短信
                if (!string.IsNullOrEmpty(entity.VipId))
                {
                    string strMessageSql = string.Empty;
                    double dVipBalance = 0;
                    string strVipCardId = string.Empty;
                    string strOpenId = string.Empty;
                    string strVipDate = string.Empty;
                    // This read comes after the loop's updates, so the message carries the balance
                    // after this sheet's card payments.
                    string strBalanceSql = @"select EncryptBalance,CardFlag,VipClsId,Other3 from Vip where Id=" + SqlUtil.GetSQLValue(entity.VipId);
                    DataTable dtBalance = Db.GetDateSetByText(strBalanceSql).Tables[0];
                    if (dtBalance.Rows.Count == 1)
                    {
                        dVipBalance = BaseUtil.VarToFloat(Quanerel.Core.StreamUtil.Decrypt(BaseUtil.VarToStr(dtBalance.Rows[0]["EncryptBalance"]), BalanceEncryptKey));
                        strVipCardId =BaseUtil.VarToStr(dtBalance.Rows[0]["VipClsId"]);
                        strOpenId = BaseUtil.VarToStr(dtBalance.Rows[0]["Other3"]);

                    }
                    if (!string.IsNullOrEmpty(strOpenId))
                    {
                        // The message amount is the sheet amount minus the X line amount. Example:
                        // sheet 100 with X 30 reports 70.
                        double RealPayAmt = BaseUtil.VarToFloat(entity.Amount - payonlineAmt, 2);
                        strMessageSql = @" insert into kmmicro_t_vip_message(ID,Type,CardNo,CardType,Amount,BranchName,BranchNo,CreateTime,Status,Memo,OrderId,Balance,OpenId)
                            values (NEWID(),'Cost',@CardNo,@CardType,@Amount,@BranchNo,@BranchNo,getdate(),0,@Memo,@OrderId,@Balance,@OpenId);";
                        Db.ClearParameters();
                        Db.AddStrP("CardNo", BaseUtil.VarToStr(entity.VipId));
                        Db.AddStrP("CardType", strVipCardId);
                        Db.AddFloatP("Amount", RealPayAmt);
                        Db.AddStrP("BranchNo", BaseUtil.VarToStr(entity.BranchId));
                        Db.AddStrP("Memo", BaseUtil.VarToStr(SendMsg));
                        Db.AddStrP("OrderId", BaseUtil.VarToStr(entity.Id));
                        Db.AddFloatP("Balance", dVipBalance);
                        Db.AddStrP("OpenId", strOpenId);
                        Db.Exec(strMessageSql, 30);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
            }
            // Caller-supplied rows are inserted as given, except DutyTime, which comes from the
            // entity, and PresentAmt, which is always 0.
            foreach (var item in entity.VipCashFlowDetails)
            {
                Db.ClearParameters();
                Db.AddStrP("VipId", BaseUtil.VarToStr(item.VipId));
                Db.AddStrP("AcqtualAmt", BaseUtil.VarToStr(item.AcqtualAmt));
                Db.AddStrP("PayAmt", BaseUtil.VarToStr(item.PayAmt));
                Db.AddStrP("BalanceAmt", BaseUtil.VarToStr(item.BalanceAmt));
                Db.AddStrP("Type", BaseUtil.VarToStr(item.Type));
                Db.AddStrP("OperId", BaseUtil.VarToStr(item.OperId));
                Db.AddStrP("OperDate", BaseUtil.VarToStr(item.OperDate));
                Db.AddStrP("BranchId", BaseUtil.VarToStr(item.BranchId));
                Db.AddStrP("Memo", BaseUtil.VarToStr(item.Memo));
                Db.AddStrP("SheetId", BaseUtil.VarToStr(item.SheetId));
                Db.AddStrP("ItemId", BaseUtil.VarToStr(item.ItemId));
                Db.AddStrP("UseCounter", BaseUtil.VarToStr(item.UseCounter));
                Db.AddStrP("DutyTime", entity.DutyTime.ToString("yyyy-MM-dd"));
                Db.AddStrP("PresentAmt", "0");
                Db.AddStrP("RemainCounter", BaseUtil.VarToStr(item.RemainCounter));
                Db.AddStrP("PayFlag", BaseUtil.VarToStr(item.PayFlag));
                Db.Exec(vipCashFlowSql, 30);
            }
        }
    }
}
