/*
 * Creates the EvtatixRetail order header table and the EvtatixRetailEntry line table in the sale
 * database, each only when sqlite_master has no object with that tbl_name. The two checks are
 * independent, so a database that already holds one table gets only the other.
 */
using MiraRen;

using System.Windows.Forms;

namespace BelleLin {
    public class Upgrade_V10_2017101401 : UpgradeHelperSale {
        public override void UpgradePos(string version) {
            string ExecStr = "Select count(1) From sqlite_master where tbl_name='EvtatixRetail'";

            bool isHas = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(ExecStr).ToString()) > 0);
            if(!isHas) {
                // Sheet_status has no default, so rows inserted without it hold NULL; TransFlag is
                // added to this table by Upgrade_V10_2017121101. DATETIME and BIGINT columns get
                // numeric affinity in SQLite, so a date string that does not look like a number
                // stays text.
                ExecStr = @"
                CREATE TABLE MAIN.[EvtatixRetail] (
    actPlatformFee        NUMERIC (14, 4),
    actShopFee            NUMERIC (14, 4),
    caution               VARCHAR (100),
    createDate            DATETIME,
    distance              VARCHAR (20),
    id                    BIGINT,
    isThirdShipping       INT,
    originalPrice         NUMERIC (14, 4),
    packingFee            NUMERIC (14, 4),
    packingNum            INT,
    payType               INT,
    platformServiceFee    NUMERIC (14, 4),
    recipientAddress      VARCHAR (100),
    recipientName         VARCHAR (40),
    recipientPhone        VARCHAR (20),
    serialNumber          INT,
    shippingFee           NUMERIC (14, 4),
    shopReceiptAmount     NUMERIC (14, 4),
    specifiedDeliveryTime DATETIME,
    status                INT,
    taxerId               VARCHAR (100),
    thirdDaySeq           INT,
    thirdOrderId          BIGINT,
    Total                 NUMERIC (14, 4),
    wmCode                VARCHAR (20),
    Sheet_status          CHAR (1) 
);";
                SQLiteHelper.ExecuteNonQuery_Sale(ExecStr);

            }

            // EvtatixRetailEntry has no order id column; only Id joins it to a header row.
            string sql = "Select count(1) From sqlite_master where tbl_name='EvtatixRetailEntry'";

            bool isHas_RetailEntry = (int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0);
            if(!isHas_RetailEntry) {

                // No primary key or index is declared, so duplicate line rows are accepted.
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                CREATE TABLE MAIN.[EvtatixRetailEntry] (
    Id           BIGINT,
    appFoodCode  VARCHAR (50),
    boxNum       INT,
    boxPrice     NUMERIC (14, 4),
    cartId       INT,
    foodName     VARCHAR (40),
    foodProperty VARCHAR (50),
    price        NUMERIC (14, 4),
    quantity     INT,
    spec         VARCHAR (20),
    unit         VARCHAR (20) 
);
");
            }
        }
    }


}
