/*
 * Stores and reads order and refund records in the local sale SQLite database, with head rows in
 * YSOrder and YSReturnOrder and line rows in YSOrderEntry and YSReturnOrderEntry. Each insert
 * first asks a *Str helper for the SQL text and a matching parameter list, then runs the head and
 * the lines under one helper transaction, committing on success and rolling back and rethrowing on
 * failure. Line rows carry the head's orderId or refundNo, and the line queries and the refund
 * delete look rows up by that value. Status updates write Sheet_status, and both order updates
 * also set TransFlag to '0'. Queries start from "where 1=1", append optional filters, and map each
 * row onto model objects through SQLiteHelper.GetString and the BaseUtil conversions.
 */
using JalnoVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using VelleVel;
namespace MiraRen
{
    /// <summary>
    /// Data access class for the YS tables; it inherits SQLiteHelper and uses only the _Sale
    /// variants of its helpers, so every call here targets the sale database.
    /// </summary>
    public class EvtatixRetailDao_YS : SQLiteHelper
    {
        public EvtatixRetailDao_YS()
        {
            // Each new instance prepares the sale connection string before any _Sale call runs.
            // Creating the DAO is therefore the only setup a caller needs before calling its
            // methods.
            CreateConnectionString_Sale();
        }
         /// <summary>
        /// 添加YS订单
        /// </summary>
        /// <param name="ysorder"></param>
        public bool InsertYSOrder(YSOrder ysorder)
        {
            // The transaction is opened before any SQL is built, so an exception from the builders
            // also lands in the catch and is rolled back. A null ysorder, for example, throws when
            // InsertYSOrderStr reads its fields, and that throw is rolled back the same way.
            SQLiteTransaction trans = SQLiteHelper.GetTransaction_Sale();
            try
            {
                string commandText_Head = string.Empty;
                // commandText_Head starts empty and InsertYSOrderStr assigns the whole INSERT to
                // it through the ref parameter. The head row is written before the lines, inside
                // the same transaction.
                List<SQLiteParameter> parameters_Head = InsertYSOrderStr(ysorder, ref commandText_Head);
                //执行   --YS订单头
                SQLiteHelper.ExecuteNonQuery_Sale(commandText_Head, trans, parameters_Head.ToArray());
              
                //YS订单单身
                if (ysorder.orderItemVoList != null)
                {
                    string commandText_Entry = string.Empty;
                    // commandText_Entry must start empty because InsertYSOrderEntryStr appends to
                    // it with +=. This block runs only when orderItemVoList is not null. An empty
                    // list still reaches it, with an empty command text and no parameters.
                    List<SQLiteParameter> parameters_Entry = InsertYSOrderEntryStr(ysorder, ref commandText_Entry);
                    //执行   --购买商品
                    SQLiteHelper.ExecuteNonQuery_Sale(commandText_Entry, trans, parameters_Entry.ToArray());
                }
                
                //提交
                SQLiteHelper.CommitTransaction_Sale();
            }
            catch (Exception ex)
            {
                //回滚
                SQLiteHelper.RollbackTransaction_Sale();
                // The exception is rethrown after the rollback, so a failed insert never returns
                // false. The caller sees the exception and no partial order remains from this
                // call.
                throw ex;
            }
            // This line is reached only after the commit, so true is the only value the method
            // returns.
            return true;
        }

        /// <summary>
        /// 修改YS订单状态
        /// </summary>
        /// <param name="ysorder"></param>
        public void UpdateYSOrder(YSOrder ysorder)
        {
            // Only orderRefundStatus and orderStatus change; every other column keeps its value.
            // Both statuses are bound as strings through Convert.ToString. TransFlag is set back
            // to '0' on every call. An orderId with no row makes the UPDATE match nothing.
            string sqlstr = @"UPDATE YSOrder
                                                            SET orderRefundStatus=@orderRefundStatus, orderStatus =@orderStatus, TransFlag='0'      
                                                            WHERE orderId=@orderId ";
            // This runs without a transaction argument, and the count from ExecuteNonQuery_Sale is
            // discarded here, unlike in UpdateYSOrderStatus.
            SQLiteHelper.ExecuteNonQuery_Sale(sqlstr, new SQLiteParameter[] {
                new SQLiteParameter("@orderId", ysorder.orderId),
                new SQLiteParameter("@orderRefundStatus", Convert.ToString(ysorder.orderRefundStatus)),
                new SQLiteParameter("@orderStatus", Convert.ToString(ysorder.orderStatus)) });
        }
        /// <summary>
        /// SqlString
        /// </summary>
        /// <param name="ysorder"></param>
        public List<SQLiteParameter> InsertYSOrderStr(YSOrder ysorder, ref string result)
        {
            // Only builds the head INSERT and its parameters; nothing is executed here. The caller
            // runs the text, inside InsertYSOrder's transaction. The statement names 27 columns,
            // and one parameter is added for each. Sheet_status and TransFlag are not among them,
            // so new rows get whatever the table defines for those columns.
            List<SQLiteParameter> list = new List<SQLiteParameter>();

            // result is overwritten rather than appended, so whatever the caller passed in is
            // discarded.
            result = @"INSERT INTO YSOrder (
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
                        ,@shippingType
                      );";
            // Parameters bind by name, so the order of these Add calls does not have to follow the
            // column list. Each @name in the SQL still needs exactly one entry here. Values go in
            // as the model holds them, with no string conversion as in UpdateYSOrder.
            list.Add(new SQLiteParameter("@caution", ysorder.caution));
            list.Add(new SQLiteParameter("@memberId", ysorder.memberId));
            list.Add(new SQLiteParameter("@orderBusinessStatus", ysorder.orderBusinessStatus));
            list.Add(new SQLiteParameter("@orderBusinessType", ysorder.orderBusinessType));
            list.Add(new SQLiteParameter("@orderFinishTime", ysorder.orderFinishTime));
            list.Add(new SQLiteParameter("@orderId", ysorder.orderId));
            list.Add(new SQLiteParameter("@orderRefundStatus", ysorder.orderRefundStatus));
            list.Add(new SQLiteParameter("@orderSource", ysorder.orderSource));
            list.Add(new SQLiteParameter("@orderStatus", ysorder.orderStatus));
            list.Add(new SQLiteParameter("@orderTime", ysorder.orderTime));
            list.Add(new SQLiteParameter("@orderTotal", ysorder.orderTotal));
            list.Add(new SQLiteParameter("@payType", ysorder.payType));
            list.Add(new SQLiteParameter("@payWay", ysorder.payWay));
            list.Add(new SQLiteParameter("@platformType", ysorder.platformType));
            list.Add(new SQLiteParameter("@poundageFee", ysorder.poundageFee));
            list.Add(new SQLiteParameter("@productCouponMoney", ysorder.productCouponMoney));
            list.Add(new SQLiteParameter("@recipientAddress", ysorder.recipientAddress));
            list.Add(new SQLiteParameter("@recipientName", ysorder.recipientName));
            list.Add(new SQLiteParameter("@recipientPhone", ysorder.recipientPhone));
            list.Add(new SQLiteParameter("@shippingFee", ysorder.shippingFee));
            list.Add(new SQLiteParameter("@specifiedDeliveryTime", ysorder.specifiedDeliveryTime));
            list.Add(new SQLiteParameter("@terminalType", ysorder.terminalType));
            list.Add(new SQLiteParameter("@thirdDaySeq", ysorder.thirdDaySeq));
            list.Add(new SQLiteParameter("@thirdOrderId", ysorder.thirdOrderId));
            list.Add(new SQLiteParameter("@userId", ysorder.userId));
            list.Add(new SQLiteParameter("@userPayMoney", ysorder.userPayMoney));
            list.Add(new SQLiteParameter("@shippingType", ysorder.shippingType));
            return list;
        }

        public List<SQLiteParameter> InsertYSOrderEntryStr(YSOrder ysorder, ref string result)
        {
            List<SQLiteParameter> list = new List<SQLiteParameter>();
            for (int i = 0; i < ysorder.orderItemVoList.Count; i++)
            {
                // The {0} suffix keeps parameter names unique across the statements that share one
                // parameter list. Without it, the second item's @price would collide with the
                // first. The text is appended, so result must start empty.
                result += string.Format(@"INSERT INTO YSOrderEntry (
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
                               @orderId{0}
                               ,@changeOrderTag{0}
                               ,@createTime{0}
                               ,@dataType{0}
                               ,@orderItemId{0}
                               ,@originalPrice{0}
                               ,@price{0}
                               ,@productCode{0}
                               ,@productId{0}
                               ,@productName{0}
                               ,@quantity{0}
                               ,@sellPrice{0}
                               ,@sendQuantity{0}
                               ,@skuId{0}
                               ,@skuName{0}
                               ,@itemAmount{0}
                               ,@thirdProductCode{0}
                               ,@unit{0}
                               ,@upcCode{0}
                           );", i);
                string orderId = ysorder.orderId;
                // Every line row takes the head's orderId, not a value from the item. This is the
                // key GetYSOrderEntryList filters on to find an order's lines.
                list.Add(new SQLiteParameter(string.Format("@orderId{0}", i), ysorder.orderId));
                list.Add(new SQLiteParameter(string.Format("@changeOrderTag{0}", i), ysorder.orderItemVoList[i].changeOrderTag));
                list.Add(new SQLiteParameter(string.Format("@createTime{0}", i), ysorder.orderItemVoList[i].createTime));
                list.Add(new SQLiteParameter(string.Format("@dataType{0}", i), ysorder.orderItemVoList[i].dataType));
                list.Add(new SQLiteParameter(string.Format("@orderItemId{0}", i), ysorder.orderItemVoList[i].orderItemId));
                list.Add(new SQLiteParameter(string.Format("@originalPrice{0}", i), ysorder.orderItemVoList[i].originalPrice));
                list.Add(new SQLiteParameter(string.Format("@price{0}", i), ysorder.orderItemVoList[i].price));
                list.Add(new SQLiteParameter(string.Format("@productCode{0}", i), ysorder.orderItemVoList[i].productCode));
                list.Add(new SQLiteParameter(string.Format("@productId{0}", i), ysorder.orderItemVoList[i].productId));
                list.Add(new SQLiteParameter(string.Format("@productName{0}", i), ysorder.orderItemVoList[i].productName));
                list.Add(new SQLiteParameter(string.Format("@quantity{0}", i), ysorder.orderItemVoList[i].quantity));
                list.Add(new SQLiteParameter(string.Format("@sellPrice{0}", i), ysorder.orderItemVoList[i].sellPrice));
                list.Add(new SQLiteParameter(string.Format("@sendQuantity{0}", i), ysorder.orderItemVoList[i].sendQuantity));
                list.Add(new SQLiteParameter(string.Format("@skuId{0}", i), ysorder.orderItemVoList[i].skuId));
                list.Add(new SQLiteParameter(string.Format("@skuName{0}", i), ysorder.orderItemVoList[i].skuName));
                list.Add(new SQLiteParameter(string.Format("@itemAmount{0}", i), ysorder.orderItemVoList[i].itemAmount));
                list.Add(new SQLiteParameter(string.Format("@thirdProductCode{0}", i), ysorder.orderItemVoList[i].thirdProductCode));
                list.Add(new SQLiteParameter(string.Format("@unit{0}", i), ysorder.orderItemVoList[i].unit));
                list.Add(new SQLiteParameter(string.Format("@upcCode{0}", i), ysorder.orderItemVoList[i].upcCode));
            }
            // The list order matches the statements: 19 parameters for item 0, then 19 for item 1,
            // and so on.
            return list;
        }



        /// <summary>
        /// 删除YS退货信息(删除未同步数据,不会级联删除YS订单表)
        /// </summary>
        public void DeleteYSReturnOrder(string refundNo)
        {

            // The try/catch only rethrows, so it adds no handling of its own. The two deletes run
            // as separate calls with no transaction: the refund head first, then its lines. A
            // refundNo with no rows deletes nothing.
            try
            {
                SQLiteHelper.ExecuteNonQuery_Sale("delete from YSReturnOrder where refundNo=@refundNo", new SQLiteParameter[] { new SQLiteParameter("@refundNo", refundNo) });
                // Lines are found by refundNo, the value InsertYSReturnOrderEntryStr copies from
                // the head into every line row.
                SQLiteHelper.ExecuteNonQuery_Sale("delete from YSReturnOrderEntry where refundNo=@refundNo", new SQLiteParameter[] { new SQLiteParameter("@refundNo", refundNo) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加YS退货订单
        /// </summary>
        /// <param name="ysreturnorder"></param>
        public bool InsertYSReturnOrder(YSReturnOrder ysreturnorder)
        {
            // This follows the same pattern as InsertYSOrder. The transaction opens first, so a
            // null ysreturnorder throws inside the try and is rolled back and rethrown. On success
            // the method returns true.
            SQLiteTransaction trans = SQLiteHelper.GetTransaction_Sale();
            try
            {
                string commandText_Head = string.Empty;
                // The head INSERT is assigned to commandText_Head and runs before the refund
                // lines, within the same transaction.
                List<SQLiteParameter> parameters_Head = InsertYSReturnOrderStr(ysreturnorder, ref commandText_Head);
                //执行   --YS退货订单头
                SQLiteHelper.ExecuteNonQuery_Sale(commandText_Head, trans, parameters_Head.ToArray());
                
                //YS退货订单单身
                if (ysreturnorder.orderRefundItemVoList != null)
                {
                    string commandText_Entry = string.Empty;
                    // This block runs only when orderRefundItemVoList is not null.
                    // commandText_Entry starts empty because the builder appends one statement per
                    // item.
                    List<SQLiteParameter> parameters_Entry = InsertYSReturnOrderEntryStr(ysreturnorder, ref commandText_Entry);
                    //执行   --退货商品
                    SQLiteHelper.ExecuteNonQuery_Sale(commandText_Entry, trans, parameters_Entry.ToArray());
                }

                //提交
                SQLiteHelper.CommitTransaction_Sale();
            }
            catch (Exception ex)
            {
                //回滚
                SQLiteHelper.RollbackTransaction_Sale();
                throw ex;
            }
            return true;
        }
       

        /// <summary>
        /// InsertYSReturnOrderStr
        /// </summary>
        /// <param name="ysreturnorder"></param>
        public List<SQLiteParameter> InsertYSReturnOrderStr(YSReturnOrder ysreturnorder, ref string result)
        {
            List<SQLiteParameter> list = new List<SQLiteParameter>();

            // Only builds the refund head INSERT, with 11 columns and 11 matching parameters;
            // execution is left to InsertYSReturnOrder. result is overwritten, not appended.
            // Sheet_status and TransFlag are not written here.
            result = @"INSERT INTO YSReturnOrder (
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
                      );";
            list.Add(new SQLiteParameter("@createTime", ysreturnorder.createTime));
            list.Add(new SQLiteParameter("@money", ysreturnorder.money));
            list.Add(new SQLiteParameter("@orderId", ysreturnorder.orderId));
            list.Add(new SQLiteParameter("@orderSource", ysreturnorder.orderSource));
            list.Add(new SQLiteParameter("@platformType", ysreturnorder.platformType));
            list.Add(new SQLiteParameter("@reason", ysreturnorder.reason));
            list.Add(new SQLiteParameter("@refundNo", ysreturnorder.refundNo));
            list.Add(new SQLiteParameter("@refundShippingMoney", ysreturnorder.refundShippingMoney));
            list.Add(new SQLiteParameter("@refundStatus", ysreturnorder.refundStatus));
            list.Add(new SQLiteParameter("@type", ysreturnorder.type));
            list.Add(new SQLiteParameter("@userId", ysreturnorder.userId));
            return list;
        }

        /// <param name="ysreturnorder"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public List<SQLiteParameter> InsertYSReturnOrderEntryStr(YSReturnOrder ysreturnorder, ref string result)
        {

            // Same batching scheme as InsertYSOrderEntryStr, with 10 columns per line. One refund
            // item yields @price0…@upcCode0 and 10 parameters; three items yield 30.
            // orderRefundItemVoList must not be null, and an empty list leaves result unchanged.
            List<SQLiteParameter> list = new List<SQLiteParameter>();
            for (int i = 0; i < ysreturnorder.orderRefundItemVoList.Count; i++)
            {
                // The index suffix keeps each statement's parameter names distinct inside the
                // shared batch. result must start empty because this appends.
                result += string.Format(@"INSERT INTO YSReturnOrderEntry (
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
                               @price{0}
                               ,@productCode{0}
                               ,@productId{0}
                               ,@productName{0}
                               ,@quantity{0}
                               ,@refundNo{0}
                               ,@refundPrice{0}
                               ,@sellPrice{0}
                               ,@unit{0}
                               ,@upcCode{0}
                           );", i);

                list.Add(new SQLiteParameter(string.Format("@price{0}", i), ysreturnorder.orderRefundItemVoList[i].price));
                list.Add(new SQLiteParameter(string.Format("@productCode{0}", i), ysreturnorder.orderRefundItemVoList[i].productCode));
                list.Add(new SQLiteParameter(string.Format("@productId{0}", i), ysreturnorder.orderRefundItemVoList[i].productId));
                list.Add(new SQLiteParameter(string.Format("@productName{0}", i), ysreturnorder.orderRefundItemVoList[i].productName));
                list.Add(new SQLiteParameter(string.Format("@quantity{0}", i), ysreturnorder.orderRefundItemVoList[i].quantity));
                // refundNo comes from the refund head, not the item. Every line row is therefore
                // keyed to its head, which GetYSReturnOrderEntryList and DeleteYSReturnOrder rely
                // on.
                list.Add(new SQLiteParameter(string.Format("@refundNo{0}", i), ysreturnorder.refundNo));
                list.Add(new SQLiteParameter(string.Format("@refundPrice{0}", i), ysreturnorder.orderRefundItemVoList[i].refundPrice));
                list.Add(new SQLiteParameter(string.Format("@sellPrice{0}", i), ysreturnorder.orderRefundItemVoList[i].sellPrice));
                list.Add(new SQLiteParameter(string.Format("@unit{0}", i), ysreturnorder.orderRefundItemVoList[i].unit));
                list.Add(new SQLiteParameter(string.Format("@upcCode{0}", i), ysreturnorder.orderRefundItemVoList[i].upcCode));
            }
            return list;
        }


        /// <summary>
        /// 修改YS订单Sheet_status
        /// </summary>
        /// <param name="orderId"></param>
        public int UpdateYSOrderStatus(string orderId, string Status)
        {
            // Sets Sheet_status for one orderId and resets TransFlag to '0'. It returns whatever
            // ExecuteNonQuery_Sale reports, and the initial 0 is always overwritten. Status is
            // bound as a parameter, unlike the Sheet_status filter in the list queries.
            int iret = 0;
            string sqlstr = @"UPDATE YSOrder
                                                            SET Sheet_status=@Status , TransFlag='0'        
                                                            WHERE orderId=@orderId ";
            iret = SQLiteHelper.ExecuteNonQuery_Sale(sqlstr, new SQLiteParameter[] {
                new SQLiteParameter("@orderId", orderId),
                new SQLiteParameter("@Status", Status) });
            return iret;
        }
        /// <summary>
        /// 修改YS退货订单Sheet_status
        /// </summary>
        /// <param name="refundNo"></param>
        public int UpdateYSReturnOrderStatus(string refundNo, string Status)
        {
            int iret = 0;
            // Unlike UpdateYSOrderStatus, this update leaves TransFlag unchanged and writes only
            // Sheet_status. The return value is whatever ExecuteNonQuery_Sale reports for the
            // refundNo match.
            string sqlstr = @"UPDATE YSReturnOrder
                                                            SET Sheet_status=@Status        
                                                            WHERE refundNo=@refundNo ";
            iret = SQLiteHelper.ExecuteNonQuery_Sale(sqlstr, new SQLiteParameter[] {
                new SQLiteParameter("@refundNo", refundNo),
                new SQLiteParameter("@Status", Status) });
            return iret;
        }
      

        #region 查询

        /// <summary>
        /// 查询YS订单
        /// </summary>
        /// <returns></returns>
        public List<YSOrder> GetYSOrderList(string Sheet_status, string orderId = "")
        {
            // Sheet_status is inserted verbatim inside IN (...), not bound, so the caller must
            // pass a ready SQL list. For example, "'1','2'" becomes " and Sheet_status IN
            // ('1','2')". A null or empty Sheet_status drops that filter. With both arguments
            // empty, every order is returned, sorted by orderTime descending.
            List<YSOrder> ysorderlist = new List<YSOrder>();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // @orderId is added only when the SQL below gets its " and orderId =@orderId"
            // fragment. Both depend on the same IsNullOrEmpty test, so they stay in step.
            if (!string.IsNullOrEmpty(orderId))
                parameters.Add(new SQLiteParameter("@orderId", orderId));
             
            // "where 1=1" lets each optional filter be appended as " and …" without tracking
            // whether it is the first condition.
            string sqlstr = @"   SELECT caution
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
                                FROM YSOrder where 1=1 "
                                     + (string.IsNullOrEmpty(Sheet_status) ? "" : " and Sheet_status IN (" + Sheet_status + ")")
                                    + (string.IsNullOrEmpty(orderId) ? "" : " and orderId =@orderId") +
                                     " order by orderTime desc;";
            // The reader is disposed by the using block once all rows are read, even if mapping a
            // row throws.
            using (IDataReader dr = ExecuteReader_Sale(sqlstr, parameters.ToArray()))
            {
                while (dr.Read())
                {
                    YSOrder ysorder = new YSOrder();
                    ysorder.caution = SQLiteHelper.GetString(dr["caution"]);
                    ysorder.memberId = SQLiteHelper.GetString(dr["memberId"]);
                    // Numeric columns are first read as strings through SQLiteHelper.GetString,
                    // then converted by BaseUtil.VarToInt or VarToFloat. TransFlag and
                    // Sheet_status stay strings.
                    ysorder.orderBusinessStatus = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderBusinessStatus"]));
                    ysorder.orderBusinessType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderBusinessType"]));
                    ysorder.orderFinishTime = SQLiteHelper.GetString(dr["orderFinishTime"]);
                    ysorder.orderId = SQLiteHelper.GetString(dr["orderId"]);
                    ysorder.orderRefundStatus = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderRefundStatus"]));
                    ysorder.orderSource = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderSource"]));
                    ysorder.orderStatus = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderStatus"]));
                    ysorder.orderTime = SQLiteHelper.GetString(dr["orderTime"]);
                    ysorder.orderTotal = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["orderTotal"]));
                    ysorder.payType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["payType"]));
                    ysorder.payWay = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["payWay"]));
                    ysorder.platformType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["platformType"]));
                    ysorder.poundageFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["poundageFee"]));
                    ysorder.productCouponMoney = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["productCouponMoney"]));
                    ysorder.recipientAddress = SQLiteHelper.GetString(dr["recipientAddress"]);
                    ysorder.recipientName = SQLiteHelper.GetString(dr["recipientName"]);
                    ysorder.recipientPhone = SQLiteHelper.GetString(dr["recipientPhone"]);
                    ysorder.shippingFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["shippingFee"]));
                    ysorder.specifiedDeliveryTime = SQLiteHelper.GetString(dr["specifiedDeliveryTime"]);
                    ysorder.terminalType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["terminalType"]));
                    ysorder.thirdDaySeq = SQLiteHelper.GetString(dr["thirdDaySeq"]);
                    ysorder.thirdOrderId = SQLiteHelper.GetString(dr["thirdOrderId"]);
                    ysorder.userId = SQLiteHelper.GetString(dr["userId"]);
                    ysorder.userPayMoney = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["userPayMoney"]));
                    ysorder.Sheet_status = SQLiteHelper.GetString(dr["Sheet_status"]);
                    ysorder.TransFlag = SQLiteHelper.GetString(dr["TransFlag"]);
                    ysorder.shippingType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["shippingType"]));
                    ysorderlist.Add(ysorder);
                }
            }
            // An empty list, never null, is returned when no row matches.
            return ysorderlist;
        }

        /// <summary>
        /// 查询YS订单明细
        /// </summary>
        /// <returns></returns>
        public List<YSOrderEntry> GetYSOrderEntryList(string orderId)
        {
            // Returns every line row whose orderId equals the argument. The query has no ORDER BY,
            // so the row order is whatever SQLite yields. No match gives an empty list.
            List<YSOrderEntry> ysorderentrylist = new List<YSOrderEntry>();
            
            string sqlstr = @"   SELECT orderId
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
                                  FROM YSOrderEntry where orderId =@orderId";
            using (IDataReader dr = ExecuteReader_Sale(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@orderId", orderId) }))
            {
                while (dr.Read())
                {
                    YSOrderEntry ysorderentry = new YSOrderEntry();
                    ysorderentry.orderId = SQLiteHelper.GetString(dr["orderId"]);
                    // Here the raw reader value goes straight to BaseUtil.VarToInt and VarToFloat,
                    // without the GetString step the head queries use.
                    ysorderentry.changeOrderTag = BaseUtil.VarToInt(dr["changeOrderTag"]);
                    ysorderentry.createTime = SQLiteHelper.GetString(dr["createTime"]);
                    ysorderentry.dataType = BaseUtil.VarToInt(dr["dataType"]);
                    ysorderentry.orderItemId = SQLiteHelper.GetString(dr["orderItemId"]);
                    ysorderentry.originalPrice = BaseUtil.VarToFloat(dr["originalPrice"]);
                    ysorderentry.price = BaseUtil.VarToFloat(dr["price"]);
                    ysorderentry.productCode = SQLiteHelper.GetString(dr["productCode"]);
                    ysorderentry.productId = SQLiteHelper.GetString(dr["productId"]);
                    ysorderentry.productName = SQLiteHelper.GetString(dr["productName"]);
                    ysorderentry.quantity = BaseUtil.VarToFloat(dr["quantity"]);
                    ysorderentry.sellPrice = BaseUtil.VarToFloat(dr["sellPrice"]);
                    ysorderentry.sendQuantity = BaseUtil.VarToFloat(dr["sendQuantity"]);
                    ysorderentry.skuId = SQLiteHelper.GetString(dr["skuId"]);
                    ysorderentry.skuName = SQLiteHelper.GetString(dr["skuName"]);
                    ysorderentry.itemAmount = BaseUtil.VarToFloat(dr["itemAmount"]);
                    ysorderentry.thirdProductCode = SQLiteHelper.GetString(dr["thirdProductCode"]);
                    ysorderentry.unit = SQLiteHelper.GetString(dr["unit"]);
                    ysorderentry.upcCode = SQLiteHelper.GetString(dr["upcCode"]);
                    ysorderentrylist.Add(ysorderentry);
                }
            }
            return ysorderentrylist;
        }

        /// <summary>
        /// 查询YS订单
        /// </summary>
        /// <returns></returns>
        public YSOrder GetYSOrder(string retailId)
        {
            // A fresh YSOrder is created up front and returned even when nothing matches. Callers
            // therefore get an object with default field values, not null, for an unknown
            // retailId.
            YSOrder ysorder= new YSOrder();
             
           // The order is not found by orderId. The query finds retail rows with id equal to
           // retailId, takes their UniquenessStr values, and matches those against YSOrder.id.
           string sqlstr = @"SELECT caution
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
                                from YSOrder where id in (select UniquenessStr from retail where id=@retailId) ";

           using (IDataReader dr = ExecuteReader_Sale(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@retailId", retailId) }))
           {
               // Only the first matching row is mapped. With no ORDER BY, the query does not
               // define which row that is if several match.
               if (dr.Read())
               {
                   ysorder.caution = SQLiteHelper.GetString(dr["caution"]);
                   ysorder.memberId = SQLiteHelper.GetString(dr["memberId"]);
                   ysorder.orderBusinessStatus = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderBusinessStatus"]));
                   ysorder.orderBusinessType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderBusinessType"]));
                   ysorder.orderFinishTime = SQLiteHelper.GetString(dr["orderFinishTime"]);
                   ysorder.orderId = SQLiteHelper.GetString(dr["orderId"]);
                   ysorder.orderRefundStatus = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderRefundStatus"]));
                   ysorder.orderSource = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderSource"]));
                   ysorder.orderStatus = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderStatus"]));
                   ysorder.orderTime = SQLiteHelper.GetString(dr["orderTime"]);
                   ysorder.orderTotal = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["orderTotal"]));
                   ysorder.payType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["payType"]));
                   ysorder.payWay = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["payWay"]));
                   ysorder.platformType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["platformType"]));
                   ysorder.poundageFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["poundageFee"]));
                   ysorder.productCouponMoney = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["productCouponMoney"]));
                   ysorder.recipientAddress = SQLiteHelper.GetString(dr["recipientAddress"]);
                   ysorder.recipientName = SQLiteHelper.GetString(dr["recipientName"]);
                   ysorder.recipientPhone = SQLiteHelper.GetString(dr["recipientPhone"]);
                   ysorder.shippingFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["shippingFee"]));
                   ysorder.specifiedDeliveryTime = SQLiteHelper.GetString(dr["specifiedDeliveryTime"]);
                   ysorder.terminalType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["terminalType"]));
                   ysorder.thirdDaySeq = SQLiteHelper.GetString(dr["thirdDaySeq"]);
                   ysorder.thirdOrderId = SQLiteHelper.GetString(dr["thirdOrderId"]);
                   ysorder.userId = SQLiteHelper.GetString(dr["userId"]);
                   ysorder.userPayMoney = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["userPayMoney"]));
                   ysorder.Sheet_status = SQLiteHelper.GetString(dr["Sheet_status"]);
                   ysorder.TransFlag = SQLiteHelper.GetString(dr["TransFlag"]);
                   ysorder.shippingType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["shippingType"]));
               }
           }
           // The same object is returned whether or not a row was read into it.
           return ysorder;
        }

       

        /// <summary>
        /// 查询YS退货订单
        /// </summary>
        /// <returns></returns>
        public List<YSReturnOrder> GetYSReturnOrderList(string Sheet_status, string refundNo = "", string orderId = "")
        {
            // Three optional filters, each dropped when its argument is null or empty.
            // Sheet_status is spliced verbatim into IN (...), as in GetYSOrderList, while refundNo
            // and orderId are bound. Each parameter is added under the same test that adds its SQL
            // fragment.
            List<YSReturnOrder> ysreturnorderlist = new List<YSReturnOrder>();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            if (!string.IsNullOrEmpty(refundNo))
                parameters.Add(new SQLiteParameter("@refundNo", refundNo));
            if (!string.IsNullOrEmpty(orderId))
                parameters.Add(new SQLiteParameter("@orderId", orderId));

            // Results sort by Sheet_status ascending first, then newest createTime within each
            // status.
            string sqlstr = @"   SELECT createTime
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
                                FROM YSReturnOrder where 1=1 "
                                     + (string.IsNullOrEmpty(Sheet_status) ? "" : " and Sheet_status IN (" + Sheet_status + ")")
                                    + (string.IsNullOrEmpty(refundNo) ? "" : " and refundNo =@refundNo")
                                    + (string.IsNullOrEmpty(orderId) ? "" : " and orderId =@orderId") + 
                                     " order by Sheet_status asc,createTime desc;";
            using (IDataReader dr = ExecuteReader_Sale(sqlstr, parameters.ToArray()))
            {
                while (dr.Read())
                {
                    YSReturnOrder ysreturnorder = new YSReturnOrder();
			        // orderId is copied onto the model so the refund links to its order.
			        ysreturnorder.orderId =SQLiteHelper.GetString(dr["orderId"]);
			        ysreturnorder.createTime =SQLiteHelper.GetString(dr["createTime"]);
                    // money, refundShippingMoney, refundStatus and the other numeric fields are
                    // read as strings and then converted through BaseUtil.
                    ysreturnorder.money = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["money"]));
                    ysreturnorder.orderSource =  BaseUtil.VarToInt(SQLiteHelper.GetString(dr["orderSource"]));
                    ysreturnorder.platformType = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["platformType"]));
			        ysreturnorder.reason =SQLiteHelper.GetString(dr["reason"]);
			        ysreturnorder.refundNo =SQLiteHelper.GetString(dr["refundNo"]);
                    ysreturnorder.refundShippingMoney = BaseUtil.VarToFloat(SQLiteHelper.GetString(dr["refundShippingMoney"]));
                    ysreturnorder.refundStatus =  BaseUtil.VarToInt(SQLiteHelper.GetString(dr["refundStatus"]));
                    ysreturnorder.type = BaseUtil.VarToInt(SQLiteHelper.GetString(dr["type"]));
			        ysreturnorder.userId =SQLiteHelper.GetString(dr["userId"]);
			        ysreturnorder.Sheet_status =SQLiteHelper.GetString(dr["Sheet_status"]);
			        ysreturnorder.TransFlag =SQLiteHelper.GetString(dr["TransFlag"]);
                    ysreturnorderlist.Add(ysreturnorder);
                }
            }
            return ysreturnorderlist;
        }


        /// <summary>
        /// 查询YS退货订单明细
        /// </summary>
        /// <returns></returns>
        public List<YSReturnOrderEntry> GetYSReturnOrderEntryList(string refundNo)
        {
            // Lists the line rows of one refund by refundNo, the key copied from the head at
            // insert time. No match gives an empty list, and there is no ORDER BY.
            List<YSReturnOrderEntry> ysreturnorderentrylist = new List<YSReturnOrderEntry>();

            string sqlstr = @"   SELECT price
                                              ,productCode
                                              ,productId
                                              ,productName
                                              ,quantity
                                              ,refundNo
                                              ,refundPrice
                                              ,sellPrice
                                              ,unit
                                              ,upcCode
                                  FROM YSReturnOrderEntry where refundNo =@refundNo";
            using (IDataReader dr = ExecuteReader_Sale(sqlstr, new SQLiteParameter[] { new SQLiteParameter("@refundNo", refundNo) }))
            {
                while (dr.Read())
                {
                    YSReturnOrderEntry ysreturnorderentry = new YSReturnOrderEntry();
                    // As in GetYSOrderEntryList, numeric line values pass the raw reader value to
                    // BaseUtil.VarToFloat, with no GetString step.
                    ysreturnorderentry.price = BaseUtil.VarToFloat(dr["price"]);
                    ysreturnorderentry.productCode = SQLiteHelper.GetString(dr["productCode"]);
                    ysreturnorderentry.productId = SQLiteHelper.GetString(dr["productId"]);
                    ysreturnorderentry.productName = SQLiteHelper.GetString(dr["productName"]);
                    ysreturnorderentry.quantity = BaseUtil.VarToFloat(dr["quantity"]);
                    ysreturnorderentry.refundNo = SQLiteHelper.GetString(dr["refundNo"]);
                    ysreturnorderentry.refundPrice = BaseUtil.VarToFloat(dr["refundPrice"]);
                    ysreturnorderentry.sellPrice = BaseUtil.VarToFloat(dr["sellPrice"]);
                    ysreturnorderentry.unit = SQLiteHelper.GetString(dr["unit"]);
                    ysreturnorderentry.upcCode = SQLiteHelper.GetString(dr["upcCode"]);
                    ysreturnorderentrylist.Add(ysreturnorderentry);
                }
            }
            return ysreturnorderentrylist;
        }
        #endregion
    }
}
