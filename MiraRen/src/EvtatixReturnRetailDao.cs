/*
 * Saves a refund order and its item lines into the sales SQLite database, and skips refunds whose
 * id is already stored. InsertEvtatixReturnRetail first checks for a duplicate with
 * ExistEvtatixReturnRetail. It then opens a transaction and runs the header INSERT built by
 * InsertEVTATIXOrderRefundVoStr, followed by one batched script of item INSERTs from
 * InsertEVTATIXOrderItemRefundVoStr, and commits only after both have run. Each builder hands back
 * its SQL through a ref string and its values as a parameter list, so the placeholders in the SQL
 * and the parameter names must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 小兜兜退单DAO
    /// </summary>
    public class EvtatixReturnRetailDao : SQLiteHelper
    {
        /// <summary>
        /// CreateConnectionString_Sale runs once per instance, before any of the _Sale query
        /// helpers used below.
        /// </summary>
        public EvtatixReturnRetailDao()
        {
            CreateConnectionString_Sale();
        }
        /// <summary>
        /// 小兜兜门店退单保存
        /// </summary>
        /// <param name="xddreturnretail"></param>
        /// <returns></returns>
        public bool InsertEvtatixReturnRetail(EVTATIXRetail xddreturnretail)
        {
            // Returns false and writes nothing when the refund, its orderRefundVo or its id is
            // null or empty.
            if (xddreturnretail != null && xddreturnretail.orderRefundVo != null && !string.IsNullOrEmpty(xddreturnretail.orderRefundVo.id))
            {
                // A refund already stored under this id counts as success, so saving the same
                // refund again inserts nothing and still returns true.
                if (ExistEvtatixReturnRetail(xddreturnretail.orderRefundVo.id))
                {
                    return true;
                }
                //开启事务
                SQLiteTransaction t = GetTransaction_Sale();
                try
                {
                    // Starts empty because the builder fills it through ref.
                    string result = string.Empty;
                    List<SQLiteParameter> paraList = InsertEVTATIXOrderRefundVoStr(xddreturnretail, ref result);
                    // The header row is written first, inside transaction t.
                    ExecuteNonQuery_Sale(result, t, paraList.ToArray());

                    // Item rows are optional; with a null list only the header row is saved.
                    if (xddreturnretail.orderRefundVo.orderItemRefundVoList != null)
                    {
                        // Must start empty because the item builder appends each row's INSERT to
                        // this string instead of replacing it.
                        string sqlstr = string.Empty;
                        List<SQLiteParameter> para = InsertEVTATIXOrderItemRefundVoStr(xddreturnretail, ref sqlstr);
                        ExecuteNonQuery_Sale(sqlstr, t, para.ToArray());
                    }
                    // The commit comes only after the header and the items have both executed, so
                    // either all rows of this refund are kept or none are.
                    CommitTransaction_Sale();
                }
                catch (Exception er)
                {
                    // A failure in either INSERT undoes the whole refund before the exception goes
                    // back to the caller.
                    RollbackTransaction_Sale();
                    throw er;
                }

            }
            else
            {
                return false;
            }

            // Reached only on the path that committed.
            return true;
        }

        /// <summary>
        /// Builds the single-row INSERT for the refund header. All 17 column values are taken as
        /// they are from orderRefundVo, with no conversion or defaults.
        /// </summary>
        public List<SQLiteParameter> InsertEVTATIXOrderRefundVoStr(EVTATIXRetail xddreturnretail, ref string result)
        {
            EVTATIXOrderRefundVo evtatixOrderRefundVo = xddreturnretail.orderRefundVo;
            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            // money is written in square brackets, which SQLite reads as a quoted identifier; the
            // other column names are used bare.
            result = @"INSERT INTO EVTATIXOrderRefundVo (
                        id						,
                        createTime				,
                        effective				,
                        foodDetail				,
                        modifyTime				,
                        [money]					,
                        orderId					,
                        reason					,
                        shopAdminId				,
                        shopReason				,
                        shopReceiptAmount		,
                        storeId					,
                        thirdOrderId            ,
                        total					,
                        totalMoney				,
                        type					,
                        wmTypeId				
                      )
                      VALUES (
                        @id						,
                        @createTime				,
                        @effective				,
                        @foodDetail				,
                        @modifyTime				,
                        @money				    ,
                        @orderId				,
                        @reason					,
                        @shopAdminId			,
                        @shopReason				,
                        @shopReceiptAmount		,
                        @storeId				,
                        @thirdOrderId           ,
                        @total					,
                        @totalMoney				,
                        @type					,
                        @wmTypeId				
                      );";

            // Each @name in the SQL above needs exactly one matching parameter here; a name that
            // differs would leave that placeholder unbound.
            paraList.Add(new SQLiteParameter("@id", evtatixOrderRefundVo.id));
            paraList.Add(new SQLiteParameter("@createTime", evtatixOrderRefundVo.createTime));
            paraList.Add(new SQLiteParameter("@effective", evtatixOrderRefundVo.effective));
            paraList.Add(new SQLiteParameter("@foodDetail", evtatixOrderRefundVo.foodDetail));
            paraList.Add(new SQLiteParameter("@modifyTime", evtatixOrderRefundVo.modifyTime));
            paraList.Add(new SQLiteParameter("@money", evtatixOrderRefundVo.money));
            paraList.Add(new SQLiteParameter("@orderId", evtatixOrderRefundVo.orderId));
            paraList.Add(new SQLiteParameter("@reason", evtatixOrderRefundVo.reason));
            paraList.Add(new SQLiteParameter("@shopAdminId", evtatixOrderRefundVo.shopAdminId));
            paraList.Add(new SQLiteParameter("@shopReason", evtatixOrderRefundVo.shopReason));
            paraList.Add(new SQLiteParameter("@shopReceiptAmount", evtatixOrderRefundVo.shopReceiptAmount));
            paraList.Add(new SQLiteParameter("@storeId", evtatixOrderRefundVo.storeId));
            paraList.Add(new SQLiteParameter("@thirdOrderId", evtatixOrderRefundVo.thirdOrderId));
            paraList.Add(new SQLiteParameter("@total", evtatixOrderRefundVo.total));
            paraList.Add(new SQLiteParameter("@totalMoney", evtatixOrderRefundVo.totalMoney));
            paraList.Add(new SQLiteParameter("@type", evtatixOrderRefundVo.type));
            paraList.Add(new SQLiteParameter("@wmTypeId", evtatixOrderRefundVo.wmTypeId));
            
            return paraList;
        }

        public List<SQLiteParameter> InsertEVTATIXOrderItemRefundVoStr(EVTATIXRetail xddreturnretail, ref string result)
        {
            EVTATIXOrderRefundVo evtatixOrderRefundVo = xddreturnretail.orderRefundVo;
            List<SQLiteParameter> paraList = new List<SQLiteParameter>();

            for (int i = 0; i < evtatixOrderRefundVo.orderItemRefundVoList.Count; i++)
            {
                // Appending rather than assigning is what joins the rows; {0} becomes the index i
                // in every placeholder of this row.
                result = result + string.Format(
                           @"INSERT INTO EVTATIXOrderItemRefundVo (
                                id				,
                                appSkuId		,
                                appFoodCode		,
                                boxNum			,
                                boxPrice		,
                                count			,
                                foodName		,
                                foodProperty	,
                                foodPrice		,
                                orderId			,
                                originFoodPrice ,
                                refundId        ,
                                refundPrice		,
                                skuId			,
                                spec			
                           )
                           VALUES (
                                @id{0},
                                @appSkuId{0},
                                @appFoodCode{0},
                                @boxNum{0},
                                @boxPrice{0},
                                @count{0},
                                @foodName{0},
                                @foodProperty{0},
                                @foodPrice{0},
                                @orderId{0},
                                @originFoodPrice{0},
                                @refundId{0},
                                @refundPrice{0},
                                @skuId{0},
                                @spec{0}
                           );", i);

                // These names must use the same index suffix as the placeholders formatted above
                // for row i.
                paraList.Add(new SQLiteParameter(string.Format("@id{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].id));
                paraList.Add(new SQLiteParameter(string.Format("@appSkuId{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].appSkuId));
                paraList.Add(new SQLiteParameter(string.Format("@appFoodCode{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].appFoodCode));
                paraList.Add(new SQLiteParameter(string.Format("@boxNum{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].boxNum));
                paraList.Add(new SQLiteParameter(string.Format("@boxPrice{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].boxPrice));
                paraList.Add(new SQLiteParameter(string.Format("@count{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].count));
                paraList.Add(new SQLiteParameter(string.Format("@foodName{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].foodName));
                paraList.Add(new SQLiteParameter(string.Format("@foodProperty{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].foodProperty));
                paraList.Add(new SQLiteParameter(string.Format("@foodPrice{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].foodPrice));
                paraList.Add(new SQLiteParameter(string.Format("@orderId{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].orderId));
                paraList.Add(new SQLiteParameter(string.Format("@originFoodPrice{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].originFoodPrice));
                paraList.Add(new SQLiteParameter(string.Format("@refundId{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].refundId));
                paraList.Add(new SQLiteParameter(string.Format("@refundPrice{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].refundPrice));
                paraList.Add(new SQLiteParameter(string.Format("@skuId{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].skuId));
                paraList.Add(new SQLiteParameter(string.Format("@spec{0}", i), evtatixOrderRefundVo.orderItemRefundVoList[i].spec));
            }

            return paraList;
        }

        /// <summary>
        /// Counts header rows with this id, and any count above zero means the refund is already
        /// stored. The value is trimmed before the lookup, and the query runs outside any
        /// transaction.
        /// </summary>
        public bool ExistEvtatixReturnRetail(string id)
        {
            string sql = "select count(1)  from EVTATIXOrderRefundVo where id=@id";
            // The scalar count is parsed from its string form into an int.
            int cou = int.Parse(ExecuteScalar_Sale(sql, new SQLiteParameter[] { new SQLiteParameter("@id", id.Trim()) }).ToString());
            if (!string.IsNullOrEmpty(cou.ToString()) && cou > 0)
                return true;
            else
                return false;
        }
    }
}
