/*
 * Saves sheets the POS uploads, namely retail sheets, delivery-platform orders and their refunds,
 * and reads or sets an order's refund flag and the delivery notes' status. Every method works
 * through the shared static Db object: it clears the parameter set, binds named parameters and
 * then runs one statement, so two statements never interleave their parameters. Each save first
 * checks whether the id is already stored, which makes a resend harmless or ends the call with
 * null, and then writes a head row and its child rows inside one transaction. The transaction is
 * rolled back and the exception rethrown on any failure. For retail sheets, the member rebate runs
 * only after the commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Quanerel.Core;
using ElleRio.Sheet;

namespace MireLio.BLL.Shop
{
    /// <summary>
    /// The members of ShopSheetServ that its callers (ShopWCFService, the POS API) use and none of
    /// the ShopSheetServ pieces holds.
    /// </summary>
    public partial class ShopSheetServ
    {
        /// <summary>
        /// 上传零售单 (ShopWCFService.InsertRetailEntity): each sheet with its lines and payments in
        /// one transaction (the payments, the member's balance and cash flow through InsertPayInfo, as
        /// the pick-up path saves them), then the paid-member rebate (VipCostReturnCash), whose
        /// amounts are handed back. A sheet id already saved with another UniquenessStr is a repeated
        /// serial number: null, which the service reports. The same sheet sent again is not saved
        /// twice.
        /// </summary>
        public static List<RetailEntity> InsertRetailEntity(bool Retail_OpenYs, List<RetailEntity> list, out double RebateAmt, out double RebateIntegral, out double FinalAmt, out double FinalIntegral, bool isPos = true)
        {
            // The four totals are zeroed once, before the loop, and then passed by ref to the
            // VipCostReturnCash call of each sheet. Their final values therefore come from every
            // sheet in the list that was saved.
            RebateAmt = 0; RebateIntegral = 0; FinalAmt = 0; FinalIntegral = 0;
            // Each sheet is checked, saved and committed on its own. A later sheet that fails does
            // not undo sheets that earlier turns of this loop have already committed.
            foreach (RetailEntity entity in list)
            {
                Db.ClearParameters();
                Db.AddStrP("Id", entity.Id);
                // GetRow gives null when no Retail row has this Id, which means the sheet is new
                // and goes on to the insert.
                DataRow saved = Db.GetRow("select UniquenessStr from Retail where Id=@Id");
                if (saved != null)
                {
                    // A resend is recognized only when the incoming UniquenessStr is non-empty and
                    // equals the saved one. For example, saved "A" with sent "A" is skipped. Saved
                    // "A" with sent "B", or with an empty string, is treated as a repeated serial
                    // number.
                    if (!string.IsNullOrEmpty(entity.UniquenessStr) && BaseUtil.VarToStr(saved["UniquenessStr"]) == entity.UniquenessStr)
                    {
                        // A skipped sheet gets neither an insert nor a rebate, so sending it again
                        // adds nothing to the out totals.
                        continue;
                    }
                    // This null leaves in place any sheets earlier in the list that were already
                    // committed, together with the amounts their rebates added to the out totals.
                    return null;
                }
                try
                {
                    // Head, lines and payments share one transaction, so a failure in any of them
                    // leaves no part of this sheet in Retail or RetailEntry.
                    Db.BeginTrans();
                    InsertRetailHead(entity);
                    // When Details is null, the sheet is saved with its head only and no
                    // RetailEntry rows.
                    if (entity.Details != null)
                    {
                        foreach (RetailEntryEntity line in entity.Details)
                        {
                            // Every line is stored under the sheet's Id and not under any id the
                            // line itself carries.
                            InsertRetailLine(entity.Id, line);
                        }
                    }
                    if (entity.RetailPayDetails != null)
                    {
                        // a payment line without its own sheet id belongs to this sheet (as the POS saves it)
                        entity.RetailPayDetails.ForEach(p => p.SheetId = string.IsNullOrEmpty(p.SheetId) ? entity.Id : p.SheetId);
                        // InsertPayInfo runs after the SheetId fill above, so each payment line it
                        // receives already names a sheet.
                        InsertPayInfo(entity);
                    }
                    Db.CommitTrans();
                }
                catch (Exception)
                {
                    // The rollback undoes only this sheet. The rethrow lets the caller see the
                    // failure, and sheets committed before it stay saved.
                    Db.RollBackTrans();
                    throw;
                }
                // The rebate runs after the commit and outside the transaction. If it throws, this
                // sheet stays saved and the rest of the list is not processed.
                VipCostReturnCash(entity, ref RebateAmt, ref RebateIntegral, ref FinalAmt, ref FinalIntegral, isPos);
            }
            // The same list object that came in is returned, which the caller takes as success.
            return list;
        }

        /// <summary>
        /// Writes one Retail head row from the entity's fields. It binds one parameter for every
        /// column in the insert, and each name matches its placeholder.
        /// </summary>
        private static void InsertRetailHead(RetailEntity e)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", e.Id);
            Db.AddStrP("Type", e.Type);
            Db.AddStrP("BranchId", e.BranchId);
            Db.AddStrP("SellWay", e.SellWay);
            Db.AddStrP("VoucherId", e.VoucherId);
            Db.AddFloatP("Amount", e.Amount);
            Db.AddFloatP("SheetIntegralAmt", e.SheetIntegralAmt);
            Db.AddFloatP("EarnedReward", e.EarnedReward);
            Db.AddStrP("CrmReceiptNo", e.CrmReceiptNo);
            Db.AddStrP("TicketChangedFlag", e.TicketChangedFlag);
            Db.AddStrP("ShiftId", e.ShiftId);
            Db.AddStrP("BusinessDate", e.BusinessDate);
            Db.AddStrP("VipId", e.VipId);
            Db.AddStrP("OperId", e.OperId);
            Db.AddStrP("OperDate", e.OperDate);
            Db.AddStrP("OperBranchId", e.OperBranchId);
            Db.AddStrP("Memo", e.Memo);
            Db.AddStrP("IntegralFlow", e.IntegralFlow);
            Db.AddStrP("UniquenessStr", e.UniquenessStr);
            Db.AddStrP("O2oOrderno", e.O2oOrderno);
            // Only the day part of DutyTime is stored. Its time of day is dropped by the
            // yyyy-MM-dd format.
            Db.AddStrP("DutyTime", e.DutyTime.ToString("yyyy-MM-dd"));
            // A null or empty SheetSource is stored as "0", so the column always gets a value.
            Db.AddStrP("SheetSource", string.IsNullOrEmpty(e.SheetSource) ? "0" : e.SheetSource);
            Db.AddFloatP("UnitDiscountAmt", e.UnitDiscountAmt);
            Db.AddStrP("YSshippingType", e.YSshippingType);
            Db.AddStrP("PosId", e.PosId);
            Db.AddStrP("Memo2", e.Memo2);
            Db.AddStrP("Memo3", e.Memo3);
            Db.AddStrP("Memo4", e.Memo4);
            Db.AddStrP("Memo5", e.Memo5);
            Db.AddStrP("BusinessOrderNo", e.BusinessOrderNo);
            Db.AddStrP("EvtatixOrderCipher", e.EvtatixOrderCipher);
            Db.Exec(@"insert into Retail(Id,Type,BranchId,SellWay,VoucherId,Amount,SheetIntegralAmt,EarnedReward,CrmReceiptNo
                ,TicketChangedFlag,ShiftId,BusinessDate,VipId,OperId,OperDate,OperBranchId,Memo,IntegralFlow,UniquenessStr,O2oOrderno
                ,DutyTime,SheetSource,UnitDiscountAmt,YSshippingType,PosId,Memo2,Memo3,Memo4,Memo5,BusinessOrderNo,EvtatixOrderCipher)
                values(@Id,@Type,@BranchId,@SellWay,@VoucherId,@Amount,@SheetIntegralAmt,@EarnedReward,@CrmReceiptNo
                ,@TicketChangedFlag,@ShiftId,@BusinessDate,@VipId,@OperId,@OperDate,@OperBranchId,@Memo,@IntegralFlow,@UniquenessStr,@O2oOrderno
                ,@DutyTime,@SheetSource,@UnitDiscountAmt,@YSshippingType,@PosId,@Memo2,@Memo3,@Memo4,@Memo5,@BusinessOrderNo,@EvtatixOrderCipher)", 30);
        }

        /// <summary>
        /// Writes one RetailEntry row for a line of the sheet whose id is passed in. The caller
        /// passes entity.Id so that the line joins its head.
        /// </summary>
        private static void InsertRetailLine(string sheetId, RetailEntryEntity d)
        {
            Db.ClearParameters();
            Db.AddStrP("SheetId", sheetId);
            Db.AddIntP("Sequence", d.Sequence);
            Db.AddStrP("ItemId", d.ItemId);
            Db.AddStrP("Barcode", d.Barcode);
            Db.AddFloatP("ActualQty", d.ActualQty);
            Db.AddFloatP("OriginalPrice", d.OriginalPrice);
            Db.AddFloatP("ActualPrice", d.ActualPrice);
            Db.AddFloatP("SubAmt", d.SubAmt);
            Db.AddStrP("AssistantId", d.AssistantId);
            // CommissionAmt and TaxRate go through VarToFloat before they are bound as floats,
            // unlike the other numeric fields, which are bound as they are.
            Db.AddFloatP("CommissionAmt", BaseUtil.VarToFloat(d.CommissionAmt));
            Db.AddStrP("PromotionFlag", d.PromotionFlag);
            Db.AddStrP("PromotionSheet", d.PromotionSheet);
            Db.AddFloatP("TaxRate", BaseUtil.VarToFloat(d.TaxRate));
            Db.AddStrP("Memo", d.Memo);
            Db.AddStrP("CommisionOper", d.CommisionOper);
            Db.AddStrP("InvoiceFlag", d.InvoiceFlag);
            Db.AddStrP("PickUpType", d.PickUpType);
            Db.AddFloatP("UnitFactor", d.UnitFactor);
            Db.AddStrP("AllPromotionSheet", d.AllPromotionSheet);
            // The bool is stored as the text "1" or "0", not as a bit.
            Db.AddStrP("FreshNeedWeighing", d.FreshNeedWeighing ? "1" : "0");
            Db.AddFloatP("ItemIntegral", d.ItemIntegral);
            Db.AddFloatP("UnitDiscountAmt", d.UnitDiscountAmt);
            Db.AddStrP("YsCashGiftNo", d.YsCashGiftNo);
            Db.AddFloatP("YsDiscountAmt", d.YsDiscountAmt);
            Db.AddStrP("GiftDiscountNo", d.GiftDiscountNo);
            Db.AddStrP("ComboFlag", d.ComboFlag);
            Db.AddStrP("ComboItemId", d.ComboItemId);
            Db.AddIntP("ComboItemSequence", d.ComboItemSequence);
            Db.Exec(@"insert into RetailEntry(SheetId,Sequence,ItemId,Barcode,ActualQty,OriginalPrice,ActualPrice,SubAmt,AssistantId,CommissionAmt
                ,PromotionFlag,PromotionSheet,TaxRate,Memo,CommisionOper,InvoiceFlag,PickUpType,UnitFactor,AllPromotionSheet,FreshNeedWeighing
                ,ItemIntegral,UnitDiscountAmt,YsCashGiftNo,YsDiscountAmt,GiftDiscountNo,ComboFlag,ComboItemId,ComboItemSequence)
                values(@SheetId,@Sequence,@ItemId,@Barcode,@ActualQty,@OriginalPrice,@ActualPrice,@SubAmt,@AssistantId,@CommissionAmt
                ,@PromotionFlag,@PromotionSheet,@TaxRate,@Memo,@CommisionOper,@InvoiceFlag,@PickUpType,@UnitFactor,@AllPromotionSheet,@FreshNeedWeighing
                ,@ItemIntegral,@UnitDiscountAmt,@YsCashGiftNo,@YsDiscountAmt,@GiftDiscountNo,@ComboFlag,@ComboItemId,@ComboItemSequence)", 30);
        }

        /// <summary>
        /// 新增外卖单 (ShopWCFService.InsertEvtatixRetailEntity): the orders with their lines in one
        /// transaction, in the columns EvtatixRetailDao.InsertEvtatixRetail keeps them on the POS. An
        /// order id already saved is a repeated order: null, which the service reports, and none is
        /// saved.
        /// </summary>
        public static List<EvtatixRetailEntity> InsertEvtatixRetailEntity(List<EvtatixRetailEntity> list)
        {
            // Every order id is checked before the transaction begins. One id that is already
            // saved returns null before anything is written, so the list is saved either whole or
            // not at all.
            foreach (EvtatixRetailEntity e in list)
            {
                Db.ClearParameters();
                // The order id is stored as text, so it is converted with ToString both for this
                // check and for the inserts below.
                Db.AddStrP("id", e.id.ToString());
                if (BaseUtil.VarToInt(Db.GetScalar("select count(1) from EvtatixRetail where id=@id")) > 0)
                {
                    // The parameter set is cleared before the early return, so the id parameter
                    // does not stay bound on the shared Db.
                    Db.ClearParameters();
                    return null;
                }
            }
            try
            {
                // All orders of the list and all their lines go into one transaction. A failure on
                // any order undoes every order in the call.
                Db.BeginTrans();
                foreach (EvtatixRetailEntity e in list)
                {
                    Db.ClearParameters();
                    Db.AddFloatP("actPlatformFee", e.actPlatformFee);
                    Db.AddFloatP("actShopFee", e.actShopFee);
                    Db.AddStrP("caution", e.caution);
                    Db.AddStrP("createDate", e.createDate);
                    Db.AddStrP("distance", e.distance);
                    Db.AddStrP("id", e.id.ToString());
                    Db.AddIntP("isThirdShipping", e.isThirdShipping);
                    Db.AddFloatP("originalPrice", e.originalPrice);
                    Db.AddFloatP("packingFee", e.packingFee);
                    Db.AddIntP("packingNum", e.packingNum);
                    Db.AddIntP("payType", e.payType);
                    Db.AddFloatP("platformServiceFee", e.platformServiceFee);
                    Db.AddStrP("recipientAddress", e.recipientAddress);
                    Db.AddStrP("recipientName", e.recipientName);
                    Db.AddStrP("recipientPhone", e.recipientPhone);
                    Db.AddIntP("serialNumber", e.serialNumber);
                    Db.AddFloatP("shippingFee", e.shippingFee);
                    Db.AddFloatP("shopReceiptAmount", e.shopReceiptAmount);
                    Db.AddStrP("specifiedDeliveryTime", e.specifiedDeliveryTime);
                    Db.AddIntP("status", e.status);
                    Db.AddStrP("taxerId", e.taxerId);
                    Db.AddStrP("thirdDaySeq", e.thirdDaySeq);
                    Db.AddStrP("thirdOrderId", e.thirdOrderId);
                    Db.AddFloatP("Total", e.Total);
                    Db.AddStrP("wmCode", e.wmCode);
                    Db.AddStrP("Sheet_status", e.Sheet_status);
                    Db.AddStrP("wmName", e.wmName);
                    Db.AddStrP("type", e.type);
                    Db.AddFloatP("platformBearTotal", e.platformBearTotal);
                    Db.AddFloatP("platformMarkupTotal", e.platformMarkupTotal);
                    Db.AddStrP("OfflineMemo", e.OfflineMemo);
                    Db.Exec(@"insert into EvtatixRetail(actPlatformFee,actShopFee,caution,createDate,distance,id,isThirdShipping,originalPrice,packingFee,packingNum
                        ,payType,platformServiceFee,recipientAddress,recipientName,recipientPhone,serialNumber,shippingFee,shopReceiptAmount,specifiedDeliveryTime
                        ,status,taxerId,thirdDaySeq,thirdOrderId,Total,wmCode,Sheet_status,wmName,[type],platformBearTotal,platformMarkupTotal,OfflineMemo)
                        values(@actPlatformFee,@actShopFee,@caution,@createDate,@distance,@id,@isThirdShipping,@originalPrice,@packingFee,@packingNum
                        ,@payType,@platformServiceFee,@recipientAddress,@recipientName,@recipientPhone,@serialNumber,@shippingFee,@shopReceiptAmount,@specifiedDeliveryTime
                        ,@status,@taxerId,@thirdDaySeq,@thirdOrderId,@Total,@wmCode,@Sheet_status,@wmName,@type,@platformBearTotal,@platformMarkupTotal,@OfflineMemo)");
                    // An order whose orderItems is null is saved without EvtatixRetailEntry rows,
                    // because the loop then runs over an empty list.
                    foreach (EvtatixRetailEntryEntity item in e.orderItems ?? new List<EvtatixRetailEntryEntity>())
                    {
                        Db.ClearParameters();
                        // Lines are keyed by the order's id in the Id column, which links them to
                        // the EvtatixRetail row inserted just above.
                        Db.AddStrP("Id", e.id.ToString());
                        Db.AddStrP("appFoodCode", item.appFoodCode);
                        Db.AddIntP("boxNum", item.boxNum);
                        Db.AddFloatP("boxPrice", item.boxPrice);
                        Db.AddIntP("cartId", item.cartId);
                        Db.AddStrP("foodName", item.foodName);
                        Db.AddStrP("foodProperty", item.foodProperty);
                        Db.AddFloatP("price", item.price);
                        Db.AddIntP("Quantity", item.quantity);
                        Db.AddStrP("Spec", item.spec);
                        Db.AddStrP("unit", item.unit);
                        Db.Exec(@"insert into EvtatixRetailEntry(Id,appFoodCode,boxNum,boxPrice,cartId,foodName,foodProperty,price,Quantity,Spec,unit)
                            values(@Id,@appFoodCode,@boxNum,@boxPrice,@cartId,@foodName,@foodProperty,@price,@Quantity,@Spec,@unit)");
                    }
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                // The rollback removes every order of this call. The rethrow hands the error to
                // the caller instead of returning the list.
                Db.RollBackTrans();
                throw;
            }
            // The parameters of the last line insert are cleared so they do not stay bound on the
            // shared Db.
            Db.ClearParameters();
            return list;
        }

        /// <summary>
        /// 上传外卖退单 (PosApi EvtatixController.InsertEvtatixOrderRefundVoEntity): the refund with its
        /// lines in one transaction, as EvtatixReturnRetailDao.InsertEvtatixReturnRetail keeps them on the
        /// POS. 1 when saved or already there (the same refund is not saved twice), 0 for a refund
        /// without id.
        /// </summary>
        public static int InsertEvtatixOrderRefundVoEntity(EvtatixOrderRefundVoEntity request)
        {
            // A null request or an empty id writes nothing and returns 0.
            if (request == null || string.IsNullOrEmpty(request.id))
            {
                return 0;
            }
            Db.ClearParameters();
            // The lookup compares the id with its surrounding spaces trimmed off.
            Db.AddStrP("id", request.id.Trim());
            if (BaseUtil.VarToInt(Db.GetScalar("select count(1) from EVTATIXOrderRefundVo where id=@id")) > 0)
            {
                // An existing refund returns 1, the same as a new save, so callers cannot tell the
                // two apart.
                Db.ClearParameters();
                return 1;
            }
            try
            {
                // The refund head and its item rows share one transaction, so a failure leaves
                // neither of them behind.
                Db.BeginTrans();
                Db.ClearParameters();
                Db.AddStrP("id", request.id);
                Db.AddStrP("createTime", request.createTime);
                Db.AddIntP("effective", request.effective);
                Db.AddStrP("foodDetail", request.foodDetail);
                Db.AddStrP("modifyTime", request.modifyTime);
                Db.AddFloatP("money", request.money);
                Db.AddStrP("orderId", request.orderId);
                Db.AddStrP("reason", request.reason);
                Db.AddStrP("shopAdminId", request.shopAdminId);
                Db.AddStrP("shopReason", request.shopReason);
                Db.AddFloatP("shopReceiptAmount", request.shopReceiptAmount);
                Db.AddStrP("storeId", request.storeId);
                Db.AddStrP("thirdOrderId", request.thirdOrderId);
                Db.AddFloatP("total", request.total);
                Db.AddFloatP("totalMoney", request.totalMoney);
                Db.AddStrP("type", request.type);
                Db.AddStrP("wmTypeId", request.wmTypeId);
                Db.Exec(@"insert into EVTATIXOrderRefundVo(id,createTime,effective,foodDetail,modifyTime,[money],orderId,reason,shopAdminId,shopReason
                    ,shopReceiptAmount,storeId,thirdOrderId,total,totalMoney,[type],wmTypeId)
                    values(@id,@createTime,@effective,@foodDetail,@modifyTime,@money,@orderId,@reason,@shopAdminId,@shopReason
                    ,@shopReceiptAmount,@storeId,@thirdOrderId,@total,@totalMoney,@type,@wmTypeId)");
                // A refund whose orderItemRefundVoList is null is saved as its head row only.
                if (request.orderItemRefundVoList != null)
                {
                    foreach (EvtatixOrderItemRefundVoEntity item in request.orderItemRefundVoList)
                    {
                        Db.ClearParameters();
                        // Each item row stores the item's own id, orderId and refundId as the item
                        // sends them. None of them is copied from the request.
                        Db.AddStrP("id", item.id);
                        Db.AddStrP("appSkuId", item.appSkuId);
                        Db.AddStrP("appFoodCode", item.appFoodCode);
                        Db.AddFloatP("boxNum", item.boxNum);
                        Db.AddFloatP("boxPrice", item.boxPrice);
                        Db.AddIntP("count", item.count);
                        Db.AddStrP("foodName", item.foodName);
                        Db.AddStrP("foodProperty", item.foodProperty);
                        Db.AddFloatP("foodPrice", item.foodPrice);
                        Db.AddStrP("orderId", item.orderId);
                        Db.AddFloatP("originFoodPrice", item.originFoodPrice);
                        Db.AddStrP("refundId", item.refundId);
                        Db.AddFloatP("refundPrice", item.refundPrice);
                        Db.AddStrP("skuId", item.skuId);
                        Db.AddStrP("spec", item.spec);
                        Db.Exec(@"insert into EVTATIXOrderItemRefundVo(id,appSkuId,appFoodCode,boxNum,boxPrice,[count],foodName,foodProperty,foodPrice
                            ,orderId,originFoodPrice,refundId,refundPrice,skuId,spec)
                            values(@id,@appSkuId,@appFoodCode,@boxNum,@boxPrice,@count,@foodName,@foodProperty,@foodPrice
                            ,@orderId,@originFoodPrice,@refundId,@refundPrice,@skuId,@spec)");
                    }
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                // The rollback removes the head row and any item rows inserted so far, and the
                // rethrow passes the error to the caller instead of returning 1.
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return 1;
        }

        /// <summary>
        /// 外卖单的退款标志 (EvtatixRetail.EvtatixReturnFlag of the order), "" when the order is not there.
        /// </summary>
        public static string GetEvtatixReturnFlag(string xddid)
        {
            // Reads the flag column of the order whose id matches. VarToStr turns the null that
            // GetScalar gives for a missing row into "".
            Db.ClearParameters();
            Db.AddStrP("Id", xddid);
            // When several rows were to share the id, GetScalar would give only one of their
            // flags.
            string flag = BaseUtil.VarToStr(Db.GetScalar("select EvtatixReturnFlag from EvtatixRetail where id=@Id"));
            Db.ClearParameters();
            return flag;
        }

        /// <summary>
        /// 记外卖单的退款标志和退款金额 (EvtatixRetail.EvtatixReturnFlag, EvtatixReturnAmt, which the cash
        /// reports take off the order's receipt): true when the order is there.
        /// </summary>
        public static bool UpdateEvtatixReturnFlag(string xddid, string EvtatixReturnFlag, double EvtatixReturnAmt)
        {
            // The flag and the amount are set together in one update, so an order never gets one
            // without the other.
            Db.ClearParameters();
            Db.AddStrP("EvtatixReturnFlag", EvtatixReturnFlag);
            Db.AddFloatP("EvtatixReturnAmt", EvtatixReturnAmt);
            Db.AddStrP("Id", xddid);
            // Exec gives the number of rows changed, and zero means no EvtatixRetail row has this
            // id.
            int rows = Db.Exec("update EvtatixRetail set EvtatixReturnFlag=@EvtatixReturnFlag,EvtatixReturnAmt=@EvtatixReturnAmt where id=@Id");
            Db.ClearParameters();
            // The result is true for any positive count, so it also holds when more than one row
            // matched the id.
            return rows > 0;
        }

        /// <summary>
        /// 更新送货单状态 by the retail sheet (PosApi EvtatixController.UpdateDeliveryNoteStatus)
        /// </summary>
        /// <remarks>
        /// The retail sheet's delivery notes (DeliveryNote.VoucherId) are marked delivered (Status '3');
        /// one delivered already is left as it is, as DeliveryNoteDao.UpdateFlag does. "1" when a note
        /// was marked, else "0".
        /// </remarks>
        public static string UpdateDeliveryNoteStatus(string RTSheetId)
        {
            // Every DeliveryNote row whose VoucherId is this retail sheet id is a candidate, and
            // one sheet can match several notes.
            Db.ClearParameters();
            Db.AddStrP("VoucherId", RTSheetId);
            // isnull maps a null Status to '0', so null notes are marked too, and notes already at
            // '3' are not counted. For example, notes with Status '1', null and '3' change two
            // rows.
            int rows = Db.Exec("update DeliveryNote set Status='3' where VoucherId=@VoucherId and isnull(Status,'0')<>'3'");
            Db.ClearParameters();
            // The text "1" is returned when at least one note changed, and "0" when none matched
            // or all were already '3'.
            return rows > 0 ? "1" : "0";
        }
    }
}
