/*
 * Stores orders and refund orders that arrive as entity lists into the YSOrder/YSOrderEntry and
 * YSReturnOrder/YSReturnOrderEntry tables, and works out a gift amount from the rules of a
 * member's class. Both insert methods walk their list one entity at a time, each in its own
 * transaction on the shared Db object. An exception therefore stops the loop, while entities
 * already committed stay written. Every column is bound as a string through Db.AddStrP. Orders
 * already stored under their orderId only get their status columns updated, while a refund whose
 * insert raises a SqlException is settled by comparing its creation time with the stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Quanerel.Core;
using ElleRio.Sheet;

namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ : BaseServ
    {
        /// <summary>
        /// 插入有数订单
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<YSOrderEntity> InsertYSOrderEntity(List<YSOrderEntity> list)
        {
            // Header insert text; its parameters are bound only in the insert branch below, one
            // AddStrP per placeholder.
            string strSqlHeader = @"INSERT INTO YSOrder (
                          caution
                        ,memberId
                        ,orderBusinessStatus
                        ,orderBusinessType
                        ,orderFinishTime
                        ,orderId
                        ,orderRefundStatus
                        ,orderSource
                        ,orderStatus
                        ,orderTime
                        ,orderTotal
                        ,payType
                        ,payWay
                        ,platformType
                        ,poundageFee
                        ,productCouponMoney
                        ,recipientAddress
                        ,recipientName
                        ,recipientPhone
                        ,shippingFee
                        ,specifiedDeliveryTime
                        ,terminalType
                        ,thirdDaySeq
                        ,thirdOrderId
                        ,userId
                        ,userPayMoney
                        ,Sheet_status
                        ,TransFlag
                        ,shippingType
                      )
                      VALUES (
                          @caution
                        ,@memberId
                        ,@orderBusinessStatus
                        ,@orderBusinessType
                        ,@orderFinishTime
                        ,@orderId
                        ,@orderRefundStatus
                        ,@orderSource
                        ,@orderStatus
                        ,@orderTime
                        ,@orderTotal
                        ,@payType
                        ,@payWay
                        ,@platformType
                        ,@poundageFee
                        ,@productCouponMoney
                        ,@recipientAddress
                        ,@recipientName
                        ,@recipientPhone
                        ,@shippingFee
                        ,@specifiedDeliveryTime
                        ,@terminalType
                        ,@thirdDaySeq
                        ,@thirdOrderId
                        ,@userId
                        ,@userPayMoney
                        ,@Sheet_status
                        ,@TransFlag
                        ,@shippingType
                      )";

            // Line insert, run once per element of orderItemVoList; its orderId comes from each
            // line entity, not from the header entity.
            string strSqlEntry = @" INSERT INTO YSOrderEntry (
                               orderId
                            ,changeOrderTag
                            ,createTime
                            ,dataType
                            ,orderItemId
                            ,originalPrice
                            ,price
                            ,productCode
                            ,productId
                            ,productName
                            ,quantity
                            ,sellPrice
                            ,sendQuantity
                            ,skuId
                            ,skuName
                            ,itemAmount
                            ,thirdProductCode
                            ,unit
                            ,upcCode
                           )
                           VALUES (
                               @orderId
                               ,@changeOrderTag
                               ,@createTime
                               ,@dataType
                               ,@orderItemId
                               ,@originalPrice
                               ,@price
                               ,@productCode
                               ,@productId
                               ,@productName
                               ,@quantity
                               ,@sellPrice
                               ,@sendQuantity
                               ,@skuId
                               ,@skuName
                               ,@itemAmount
                               ,@thirdProductCode
                               ,@unit
                               ,@upcCode
                           ) ";

            // Each order gets its own transaction. If the third order fails, only that order rolls
            // back, the first two stay committed, and the exception ends the loop so later orders
            // are not tried. A null list throws before any transaction starts, because the foreach
            // sits outside the try.
            foreach (YSOrderEntity model in list)
            {
                try
                {
                    // Begun before the existence check, so the select and the write that follows
                    // run in the same transaction.
                    Db.BeginTrans();
                    Db.ClearParameters();

                    // Built as literal SQL; single quotes are doubled, so an id written O'1
                    // becomes O''1 inside the literal.
                    string strSql = string.Format(@"select * from YSOrder where orderId='{0}';", BaseUtil.VarToStr(model.orderId).Replace("'", "''"));

                    var ds = Db.GetDateSetByText(strSql);
                    // Any stored row with this orderId chooses the update path. The header insert
                    // and all line inserts are skipped, so the lines of an order already seen are
                    // never added or changed.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        //退款单有修改
                        Db.ClearParameters();
                        Db.AddStrP("orderId", BaseUtil.VarToStr(model.orderId));
                        Db.AddStrP("orderRefundStatus", BaseUtil.VarToStr(model.orderRefundStatus));
                        Db.AddStrP("orderStatus", BaseUtil.VarToStr(model.orderStatus));
                        Db.AddStrP("Sheet_status", BaseUtil.VarToStr(model.Sheet_status));
                        // Only refund status, order status and Sheet_status come from the incoming
                        // entity. TransFlag is set to '1' whatever model.TransFlag holds, and
                        // every other column keeps its stored value.
                        Db.Exec(@"UPDATE YSOrder
                                                            SET orderRefundStatus=@orderRefundStatus, orderStatus =@orderStatus, Sheet_status =@Sheet_status, TransFlag='1'      
                                                            WHERE orderId=@orderId ", 30);
                    }
                    else
                    {
                        // Each value passes through VarToStr and is bound as a string, so numeric
                        // and date columns depend on the database converting the text.
                        Db.AddStrP("caution", BaseUtil.VarToStr(model.caution));
                        Db.AddStrP("memberId", BaseUtil.VarToStr(model.memberId));
                        Db.AddStrP("orderBusinessStatus", BaseUtil.VarToStr(model.orderBusinessStatus));
                        Db.AddStrP("orderBusinessType", BaseUtil.VarToStr(model.orderBusinessType));
                        Db.AddStrP("orderFinishTime", BaseUtil.VarToStr(model.orderFinishTime));
                        Db.AddStrP("orderId", BaseUtil.VarToStr(model.orderId));
                        Db.AddStrP("orderRefundStatus", BaseUtil.VarToStr(model.orderRefundStatus));
                        Db.AddStrP("orderSource", BaseUtil.VarToStr(model.orderSource));
                        Db.AddStrP("orderStatus", BaseUtil.VarToStr(model.orderStatus));
                        Db.AddStrP("orderTime", BaseUtil.VarToStr(model.orderTime));
                        Db.AddStrP("orderTotal", BaseUtil.VarToStr(model.orderTotal));
                        Db.AddStrP("payType", BaseUtil.VarToStr(model.payType));
                        Db.AddStrP("payWay", BaseUtil.VarToStr(model.payWay));
                        Db.AddStrP("platformType", BaseUtil.VarToStr(model.platformType));
                        Db.AddStrP("poundageFee", BaseUtil.VarToStr(model.poundageFee));
                        Db.AddStrP("productCouponMoney", BaseUtil.VarToStr(model.productCouponMoney));
                        Db.AddStrP("recipientAddress", BaseUtil.VarToStr(model.recipientAddress));
                        Db.AddStrP("recipientName", BaseUtil.VarToStr(model.recipientName));
                        Db.AddStrP("recipientPhone", BaseUtil.VarToStr(model.recipientPhone));
                        Db.AddStrP("shippingFee", BaseUtil.VarToStr(model.shippingFee));
                        Db.AddStrP("specifiedDeliveryTime", BaseUtil.VarToStr(model.specifiedDeliveryTime));
                        Db.AddStrP("terminalType", BaseUtil.VarToStr(model.terminalType));
                        Db.AddStrP("thirdDaySeq", BaseUtil.VarToStr(model.thirdDaySeq));
                        Db.AddStrP("thirdOrderId", BaseUtil.VarToStr(model.thirdOrderId));
                        Db.AddStrP("userId", BaseUtil.VarToStr(model.userId));
                        Db.AddStrP("userPayMoney", BaseUtil.VarToStr(model.userPayMoney));
                        Db.AddStrP("Sheet_status", BaseUtil.VarToStr(model.Sheet_status));
                        Db.AddStrP("TransFlag", BaseUtil.VarToStr(model.TransFlag));
                        Db.AddStrP("shippingType", BaseUtil.VarToStr(model.shippingType));

                        // The header goes in before the lines, all under the transaction begun
                        // above, so a failing line insert rolls the header back too.
                        Db.Exec(strSqlHeader, 30);

                        // A null orderItemVoList throws a NullReferenceException here, which the
                        // last handler rolls back and rethrows.
                        foreach (YSOrderEntryEntity entryModel in model.orderItemVoList)
                        {
                            // Cleared for each line because the header's values, or the previous
                            // line's, are still bound; after clearing, the statement sees only its
                            // own nineteen values.
                            Db.ClearParameters();

                            Db.AddStrP("orderId", BaseUtil.VarToStr(entryModel.orderId));
                            Db.AddStrP("changeOrderTag", BaseUtil.VarToStr(entryModel.changeOrderTag));
                            Db.AddStrP("createTime", BaseUtil.VarToStr(entryModel.createTime));
                            Db.AddStrP("dataType", BaseUtil.VarToStr(entryModel.dataType));
                            Db.AddStrP("orderItemId", BaseUtil.VarToStr(entryModel.orderItemId));
                            Db.AddStrP("originalPrice", BaseUtil.VarToStr(entryModel.originalPrice));
                            Db.AddStrP("price", BaseUtil.VarToStr(entryModel.price));
                            Db.AddStrP("productCode", BaseUtil.VarToStr(entryModel.productCode));
                            Db.AddStrP("productId", BaseUtil.VarToStr(entryModel.productId));
                            Db.AddStrP("productName", BaseUtil.VarToStr(entryModel.productName));
                            Db.AddStrP("quantity", BaseUtil.VarToStr(entryModel.quantity));
                            Db.AddStrP("sellPrice", BaseUtil.VarToStr(entryModel.sellPrice));
                            Db.AddStrP("sendQuantity", BaseUtil.VarToStr(entryModel.sendQuantity));
                            Db.AddStrP("skuId", BaseUtil.VarToStr(entryModel.skuId));
                            Db.AddStrP("skuName", BaseUtil.VarToStr(entryModel.skuName));
                            Db.AddStrP("itemAmount", BaseUtil.VarToStr(entryModel.itemAmount));
                            Db.AddStrP("thirdProductCode", BaseUtil.VarToStr(entryModel.thirdProductCode));
                            Db.AddStrP("unit", BaseUtil.VarToStr(entryModel.unit));
                            Db.AddStrP("upcCode", BaseUtil.VarToStr(entryModel.upcCode));

                            Db.Exec(strSqlEntry, 30);

                        }
                    }
                    // Reached only after the update, or the header and every line, succeeded.
                    Db.CommitTrans();
                }
                catch (SqlException err)
                {
                    // The wrapping message carries list.First().orderId and the full SqlException
                    // text. Because it is thrown from a catch clause, the sibling catch
                    // (Exception) below does not handle it again.
                    Db.RollBackTrans();
                    throw new Exception("有数单据上传异常，" + list.First().orderId + " 原因：" + err.ToString());
                }
                catch (Exception)
                {
                    // Other exceptions are rolled back and rethrown with their original type and
                    // stack trace.
                    Db.RollBackTrans();
                    throw;
                }
            }
            // Returns the same list instance that was passed in; nothing here changes the
            // entities.
            return list;
        }


        /// <summary>
        /// 插入有数退款单
        /// </summary>
        /// <param name="li"></param>
        /// <returns></returns>
        public static List<YSReturnOrderEntity> InsertYSReturnOrderEntity(List<YSReturnOrderEntity> li)
        {
            // Refund header insert. The refund lines have no orderId column and are tied to it
            // only through refundNo.
            string strSqlHeader = @"INSERT INTO YSReturnOrder (
                          createTime
                        ,money
                        ,orderId
                        ,orderSource
                        ,platformType
                        ,reason
                        ,refundNo
                        ,refundShippingMoney
                        ,refundStatus
                        ,type
                        ,userId
                        ,Sheet_status
                        ,TransFlag
                      )
                      VALUES (
                          @createTime
                        ,@money
                        ,@orderId
                        ,@orderSource
                        ,@platformType
                        ,@reason
                        ,@refundNo
                        ,@refundShippingMoney
                        ,@refundStatus
                        ,@type
                        ,@userId
                        ,@Sheet_status
                        ,@TransFlag
                      )";


            string strSqlEntry = @" INSERT INTO YSReturnOrderEntry (
                                price
                                ,productCode
                                ,productId
                                ,productName
                                ,quantity
                                ,refundNo
                                ,refundPrice
                                ,sellPrice
                                ,unit
                                ,upcCode
                           )
                           VALUES (
                               @price
                               ,@productCode
                               ,@productId
                               ,@productName
                               ,@quantity
                               ,@refundNo
                               ,@refundPrice
                               ,@sellPrice
                               ,@unit
                               ,@upcCode
                           ) ";

            // Copies the references into a new list. A null or empty li gives an empty list, so
            // the loop does nothing and an empty list, not null, is returned.
            List<YSReturnOrderEntity> result = new List<YSReturnOrderEntity>();
            if (li != null && li.Any())
            {
                result.AddRange(li);//克隆一个集合
            }
            // The foreach enumerator is bound to the list object when the loop starts, so
            // assigning null to result inside the loop does not stop iteration over the remaining
            // refunds.
            foreach (YSReturnOrderEntity model in result)
            {
                try
                {
                    // Unlike the order path, nothing is looked up before inserting; a clash shows
                    // up only as a SqlException from the database.
                    Db.BeginTrans();
                    Db.ClearParameters();

                    Db.AddStrP("createTime", BaseUtil.VarToStr(model.createTime));
                    Db.AddStrP("money", BaseUtil.VarToStr(model.money));
                    Db.AddStrP("orderId", BaseUtil.VarToStr(model.orderId));
                    Db.AddStrP("orderSource", BaseUtil.VarToStr(model.orderSource));
                    Db.AddStrP("platformType", BaseUtil.VarToStr(model.platformType));
                    Db.AddStrP("reason", BaseUtil.VarToStr(model.reason));
                    Db.AddStrP("refundNo", BaseUtil.VarToStr(model.refundNo));
                    Db.AddStrP("refundShippingMoney", BaseUtil.VarToStr(model.refundShippingMoney));
                    Db.AddStrP("refundStatus", BaseUtil.VarToStr(model.refundStatus));
                    Db.AddStrP("type", BaseUtil.VarToStr(model.type));
                    Db.AddStrP("userId", BaseUtil.VarToStr(model.userId));
                    Db.AddStrP("Sheet_status", BaseUtil.VarToStr(model.Sheet_status));
                    Db.AddStrP("TransFlag", BaseUtil.VarToStr(model.TransFlag));

                    // The header and then its lines run under one transaction, so a failing line
                    // also removes the header.
                    Db.Exec(strSqlHeader, 30);

                    // A null orderRefundItemVoList throws outside the SqlException handler; the
                    // last handler rolls the transaction back and rethrows.
                    foreach (YSReturnOrderEntryEntity entryModel in model.orderRefundItemVoList)
                    {
                        Db.ClearParameters();

                        Db.AddStrP("price", BaseUtil.VarToStr(entryModel.price));
                        Db.AddStrP("productCode", BaseUtil.VarToStr(entryModel.productCode));
                        Db.AddStrP("productId", BaseUtil.VarToStr(entryModel.productId));
                        Db.AddStrP("productName", BaseUtil.VarToStr(entryModel.productName));
                        Db.AddStrP("quantity", BaseUtil.VarToStr(entryModel.quantity));
                        Db.AddStrP("refundNo", BaseUtil.VarToStr(entryModel.refundNo));
                        Db.AddStrP("refundPrice", BaseUtil.VarToStr(entryModel.refundPrice));
                        Db.AddStrP("sellPrice", BaseUtil.VarToStr(entryModel.sellPrice));
                        Db.AddStrP("unit", BaseUtil.VarToStr(entryModel.unit));
                        Db.AddStrP("upcCode", BaseUtil.VarToStr(entryModel.upcCode));

                        Db.Exec(strSqlEntry, 30);
                    }

                    // Reached only when the header and every refund line were inserted.
                    Db.CommitTrans();
                }
                catch (SqlException err)
                {
                    // Rolled back before the lookup, so the query below finds only rows committed
                    // earlier, not this refund's partial insert.
                    Db.RollBackTrans();

                    // Same quote doubling as the order lookup, here keyed on refundNo.
                    string strSql = string.Format(@"select * from YSReturnOrder where refundNo='{0}';", BaseUtil.VarToStr(model.refundNo).Replace("'", "''"));

                    var ds = Db.GetDateSetByText(strSql);
                    // A stored row with the same refundNo turns the error into a time comparison.
                    // With no such row, the SqlException had some other cause and is rethrown,
                    // wrapped.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        //如果退款单冲突，相差多少分钟，小于60分钟舍弃
                        var dr = ds.Tables[0].Rows[0];
                        // Of the rebuilt entity only createTime is read; the other fields are
                        // converted but unused. The absolute difference ignores which time is
                        // later. With stored 10:00 and incoming 10:40, the gap is 40 minutes,
                        // under 60, so nothing changes and the loop moves on. With stored 10:00
                        // and incoming 11:30, the gap is 90 minutes and result becomes null. In
                        // both cases this refund and its lines stay rolled back.
                        if (!(Math.Abs((BaseUtil.VarToDate(new YSReturnOrderEntity
                        {
                            createTime = dr["createTime"].ToString(),
                            money = BaseUtil.VarToFloat(dr["money"].ToString()),
                            orderId = dr["orderId"].ToString(),
                            orderSource = BaseUtil.VarToInt(dr["orderSource"].ToString()),
                            platformType = BaseUtil.VarToInt(dr["platformType"].ToString()),
                            reason = dr["reason"].ToString(),
                            refundNo = dr["refundNo"].ToString(),
                            refundShippingMoney = BaseUtil.VarToFloat(dr["refundShippingMoney"].ToString()),
                            refundStatus = BaseUtil.VarToInt(dr["refundStatus"].ToString()),
                            type = BaseUtil.VarToInt(dr["type"].ToString()),
                            userId = dr["userId"].ToString(),
                            Sheet_status = dr["Sheet_status"].ToString(),
                            TransFlag = dr["TransFlag"].ToString(),
                        }.createTime) - BaseUtil.VarToDate(model.createTime)).TotalMinutes) < 60))
                        {
                            // From here on the method returns null instead of a list, which
                            // callers must expect. Later refunds in the loop are still tried.
                            result = null;//进来前已经克隆了一个集合，重复数据之间可修改
                        }
                    }
                    else
                    {
                        // Thrown from inside a catch clause, so it passes the catch (Exception)
                        // below. The rollback has already run above, and the message names the
                        // first refund's refundNo.
                        throw new Exception("有数退款单据上传异常，" + result.First().refundNo + " 原因：" + err.ToString());
                    }
                }
                catch (Exception)
                {
                    // Handles only exceptions raised in the try block itself; anything thrown from
                    // the SqlException handler above goes past this clause.
                    Db.RollBackTrans();
                    throw;
                }
            }
            // Returns the copied list when every refund was inserted or clashed within 60 minutes
            // of the stored one, and null when any clash was 60 minutes or more apart.
            return result;
        }

        /// <summary>
        /// 根据金额区间计算赠送金额
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public static double GetMaxPresentAmt(double amount, string vipId, out string strGiftAmtRuleType)
        {
            // The default is the amount itself. When the member has no row, or the rule type is
            // neither "1" nor "2", the full amount comes back and strGiftAmtRuleType holds the
            // stored type or "".
            double result = amount;
            strGiftAmtRuleType = "";

            string strGiftAmtRuleFull = "";
            string strGiftAmtRuleGive = "";
            string strGiftAmtRulePct = "";

            // Joins the member to its class by VipClsId; only the first returned row is read.
            string strSql = string.Format(@"SELECT  GiftAmtRuleType ,
                                                    GiftAmtRuleFull ,
                                                    GiftAmtRuleGive ,
                                                    GiftAmtRulePct
                                            FROM    dbo.VipCls a
                                                    INNER JOIN dbo.Vip b ON a.Id = b.VipClsId
                                            WHERE   b.Id = '{0}'", BaseUtil.VarToStr(vipId).Replace("'", "''"));
            var dt = Db.GetTable(strSql);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Columns are read by position, matching the order of the SELECT list.
                strGiftAmtRuleType = BaseUtil.VarToStr(dt.Rows[0][0]);
                strGiftAmtRuleFull = BaseUtil.VarToStr(dt.Rows[0][1]);
                strGiftAmtRuleGive = BaseUtil.VarToStr(dt.Rows[0][2]);
                strGiftAmtRulePct = BaseUtil.VarToStr(dt.Rows[0][3]);
            }

            if (strGiftAmtRuleType == "1")
            {
                // The tiered rule starts from 0, so a missing Full or Give string, or an amount
                // below every threshold, gives no gift.
                result = 0;
                if (!string.IsNullOrEmpty(strGiftAmtRuleFull) && !string.IsNullOrEmpty(strGiftAmtRuleGive))
                {
                    // Thresholds and gifts are parallel '/'-separated lists paired by index; extra
                    // entries in the longer list are ignored.
                    string[] full = strGiftAmtRuleFull.Split('/');
                    string[] give = strGiftAmtRuleGive.Split('/');

                    Dictionary<double, double> dict = new Dictionary<double, double>();
                    int dictCount = full.Length < give.Length ? full.Length : give.Length;

                    for (int idx = 0; idx < dictCount; idx++)
                    {
                        // A threshold that appears twice in the full list makes Dictionary.Add
                        // throw ArgumentException.
                        dict.Add(BaseUtil.VarToFloat(full[idx]), BaseUtil.VarToFloat(give[idx]));
                    }

                    // Walks the thresholds in ascending order and keeps the gift of the last one
                    // not above the amount. With full "100/200/500", give "10/30/100" and amount
                    // 250: 100 gives 10, 200 gives 30, and 500 is above 250 so the walk stops,
                    // giving 30. An amount equal to a threshold qualifies for that threshold.
                    foreach (var kv in dict.OrderBy(c => c.Key))
                    {
                        if (kv.Key > amount)
                        {
                            break;
                        }
                        result = kv.Value;
                    }
                }
            }
            else if (strGiftAmtRuleType == "2")
            {
                // Percentage rule: the stored value is a percent of the amount, so "5" on 200
                // gives 10. An empty percentage gives 0, not the amount.
                result = 0;
                if (!string.IsNullOrEmpty(strGiftAmtRulePct))
                {
                    result = BaseUtil.VarToFloat(strGiftAmtRulePct) * amount / 100;
                }
            }
            return result;
        }

    }
}
