/*
 * Makes sure the sale database has the VipSettlePay payment table. One count query against
 * sqlite_master decides whether the CREATE statement is sent.
 */
using MiraRen;
using System.Data.SQLite;

namespace BelleLin
{
    public class Upgrade_V10_2017073001 : UpgradeHelperSale
    {
        /// <summary>
        /// Creates VipSettlePay in the sale database's main schema when no object with that name
        /// exists.
        /// </summary>
        public override void UpgradePos(string version)
        {
            // tbl_name is matched without a type filter, so an index or trigger recorded under
            // this table name would also make the count non-zero.
            string strSQL = "Select count(1) From sqlite_master where tbl_name='VipSettlePay'";
            if (int.Parse(SQLiteHelper.ExecuteScalar_Sale(strSQL, null).ToString()) == 0)
            {
                // The MAIN. prefix puts the table in the connection's main database, not in any
                // attached one.
                strSQL = @"
                    Create  TABLE MAIN.[VipSettlePay](
                    [FlowId] integer PRIMARY KEY NOT NULL
                    ,[UniquenessStr] VARCHAR(40) NOT NULL
                    ,[Sequence] smallint
                    ,[SellWay] char(1)
                    ,[PayWay] char(2)
                    ,[CardId] varchar(20)
                    ,[CoinId] char(3)
                    ,[ExchangeRate] numeric(6,4)
                    ,[PayAmt] numeric(14,2)
                    ,[CardBalance] numeric(12,4) 
                    ); ";
                SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
            }
        }
    }
}
