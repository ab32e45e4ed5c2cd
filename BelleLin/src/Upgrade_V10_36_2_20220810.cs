/*
 * Creates in the sale database the EVTATIXOrderRefundVo refund table, an index on its id column,
 * and the EVTATIXOrderItemRefundVo refund line table. Each is created only when sqlite_master
 * shows it missing, and the base upgrade runs afterwards. The index check is separate from the
 * table check, so a database that already had the table still gets the index.
 */
using System.Linq;


using MiraRen;

using System.Windows.Forms;


namespace BelleLin {
    public class Upgrade_V10_36_2_20220810 : UpgradeHelperSale {
        public override void UpgradePos(string version) {
            // The count is parsed from the string form of the scalar result. Any object whose
            // tbl_name is this table counts as present.
            string sql = "Select count(1) From sqlite_master where tbl_name='EVTATIXOrderRefundVo'";

            bool isHas = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0);
            if(!isHas) {
                //退单

                SQLiteHelper.ExecuteNonQuery_Sale(@"
                CREATE TABLE MAIN.[EVTATIXOrderRefundVo] (
                    id						VARCHAR (50),
                    createTime				VARCHAR (50),
                    effective				INT,
                    foodDetail				VARCHAR (4000),
                    modifyTime				VARCHAR (50),
                    [money]					NUMERIC (14, 4),
                    orderId					VARCHAR (50),
                    reason					VARCHAR (500),
                    shopAdminId				VARCHAR (50),
                    shopReason				VARCHAR (500),
                    shopReceiptAmount		NUMERIC (14, 4),
                    storeId					VARCHAR (50),
                    thirdOrderId            VARCHAR (100),
                    total					NUMERIC (14, 4),	
                    totalMoney				NUMERIC (14, 4),
                    type					VARCHAR (50),
                    wmTypeId				VARCHAR (50)
                );");

            }

            // The index is looked up by its name and type, because CREATE INDEX without IF NOT
            // EXISTS fails when the name is already taken. isHusIdx is true when no such index
            // exists.
            sql = "select count(1) from sqlite_master where name='Idx_EVTATIXOrderRefundVo_Id' and type ='index'";
            bool isHusIdx = int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) == 0;
            if(isHusIdx) {
                // The index is not UNIQUE, so rows with duplicate id values are still accepted.
                sql = "CREATE INDEX Idx_EVTATIXOrderRefundVo_Id ON EVTATIXOrderRefundVo (id); ";
                SQLiteHelper.ExecuteNonQuery_Sale(sql);
            }

            string exec_str = "Select count(1) From sqlite_master where tbl_name='EVTATIXOrderItemRefundVo'";

            // The isHas_RetailEntry flag here refers to EVTATIXOrderItemRefundVo.
            bool isHas_RetailEntry = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(exec_str).ToString()) > 0);
            if(!isHas_RetailEntry) {

                // Line rows hold both orderId and refundId, and no key or index is declared on
                // this table.
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                CREATE TABLE MAIN.[EVTATIXOrderItemRefundVo] (
	                id				VARCHAR (50),
                    appSkuId		VARCHAR (50),
                    appFoodCode		VARCHAR (50),
                    boxNum			NUMERIC (14, 4),
                    boxPrice		NUMERIC (14, 4),
                    count			INT,
                    foodName		VARCHAR (100),
                    foodProperty	VARCHAR (50),
                    foodPrice		NUMERIC (14, 4),
                    orderId			VARCHAR (50),
                    originFoodPrice NUMERIC (14, 4),
                    refundId        VARCHAR (50),
                    refundPrice		NUMERIC (14, 4),
                    skuId			VARCHAR (50),
                    spec			VARCHAR (50)
                );");
            }

            base.UpgradePos(version);
        }
    }
}
