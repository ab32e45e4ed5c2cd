/*
 * Creates, in the sale database, the four tables used for synced delivery orders and refunds: an
 * order header, its line items, a refund header and its refund lines. Each table is created only
 * when a sqlite_master lookup by tbl_name finds no object of that name, so running the upgrade
 * again leaves existing tables and their rows untouched. The four checks are independent, so a
 * partly upgraded database gets only the tables it lacks. The base class upgrade runs after all
 * four checks.
 */
using System.Data.SQLite;

using MiraRen;

namespace BelleLin {
    /// <summary>
    /// 同步外卖订单接口
    /// </summary>
    public class Upgrade_V10_11_1_20190430 : UpgradeHelperSale {
        public override void UpgradePos(string version) {
            string sql = "Select count(1) From sqlite_master where tbl_name='YSOrder'";

            // count(1) comes back as an object whose string form is parsed, so a result of 0 means
            // the table is absent. The '=' comparison is case-sensitive, so the name must match
            // the spelling used in CREATE TABLE.
            bool isHas = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0);
            if (!isHas) {
                //订单

                sql = @"
                CREATE TABLE MAIN.[YSOrder] (
                    caution VARCHAR (500),
                    memberId VARCHAR (100),
                    orderBusinessStatus INT,
                    orderBusinessType INT,
                    orderFinishTime VARCHAR (100),
                    orderId VARCHAR (100),
                    orderRefundStatus INT,
                    orderSource INT,
                    orderStatus INT,
                    orderTime VARCHAR (100),
                    orderTotal NUMERIC (14, 4),
                    payType INT,
                    payWay INT,
                    platformType INT,
                    poundageFee NUMERIC (14, 4),
                    productCouponMoney NUMERIC (14, 4),
                    recipientAddress VARCHAR (1000),
                    recipientName VARCHAR (100),
                    recipientPhone VARCHAR (100),
                    shippingFee NUMERIC (14, 4),
                    specifiedDeliveryTime VARCHAR (100),
                    terminalType INT,
                    YSOrder VARCHAR (100),
                    thirdDaySeq VARCHAR (100),
                    thirdOrderId VARCHAR (100),
                    userId VARCHAR (100),
                    userPayMoney NUMERIC (14, 4),
                    Sheet_status  varchar (1) DEFAULT 0,
                    TransFlag  varchar(1) DEFAULT 0
                );";
                SQLiteHelper.ExecuteNonQuery_Sale(sql);
            }

            sql = "Select count(1) From sqlite_master where tbl_name='YSOrderEntry'";

            bool isHas_RetailEntry = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0);
            if(!isHas_RetailEntry) {

                // Line items carry orderId, the same column name as in YSOrder, and have no status
                // flags of their own.
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                CREATE TABLE MAIN.[YSOrderEntry] (
	                orderId VARCHAR (100),
                    changeOrderTag INT,
                    createTime VARCHAR (100),
                    dataType INT,
                    orderItemId VARCHAR (100),
                    originalPrice NUMERIC (14, 4),
                    price NUMERIC (14, 4),
                    productCode VARCHAR (100),
                    productId VARCHAR (100),
                    productName VARCHAR (100),
                    quantity NUMERIC (14, 4),
                    sellPrice NUMERIC (14, 4),
                    sendQuantity NUMERIC (14, 4),
                    skuId VARCHAR (100),
                    skuName VARCHAR (100),
                    thirdProductCode VARCHAR (100),
                    unit VARCHAR (100),
                    upcCode VARCHAR (100)
                );");
            }

            sql = "Select count(1) From sqlite_master where tbl_name='YSReturnOrder'";
            // isHas is reused here and now refers to YSReturnOrder.
            isHas = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0);
            if(!isHas) {
                //退单

                SQLiteHelper.ExecuteNonQuery_Sale(@"
                CREATE TABLE MAIN.[YSReturnOrder] (
                    createTime VARCHAR (100),
                    money NUMERIC (14, 4),
                    orderId VARCHAR (100),
                    orderSource INT,
                    platformType INT,
                    reason VARCHAR (500),
                    refundNo VARCHAR (100),
                    refundShippingMoney NUMERIC (14, 4),
                    refundStatus INT,
                    type INT,
                    userId VARCHAR (100),
                    Sheet_status  varchar (1) DEFAULT 0,
                    TransFlag  varchar(1) DEFAULT 0
                );");
            }

            sql = "Select count(1) From sqlite_master where tbl_name='YSReturnOrderEntry'";
            bool isHas_YSReturnOrderEntry = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0);
            if(!isHas_YSReturnOrderEntry) {

                // Refund lines carry refundNo, the same column name as in YSReturnOrder.
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                CREATE TABLE MAIN.[YSReturnOrderEntry] (
                    price NUMERIC (14, 4),
                    productCode VARCHAR (100),
                    productId VARCHAR (100),
                    productName VARCHAR (100),
                    quantity NUMERIC (14, 4),
                    refundNo VARCHAR (100),
                    refundPrice NUMERIC (14, 4),
                    sellPrice NUMERIC (14, 4),
                    unit VARCHAR (100),
                    upcCode VARCHAR (100)
                );");
            }

            // Runs last, so the base upgrade sees all four tables in place.
            base.UpgradePos(version);
        }
    }
}
