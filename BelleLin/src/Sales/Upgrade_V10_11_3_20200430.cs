/*
 * Adds an OrderId column to the sales database's RetailPay table if it lacks one, then runs the
 * base upgrade.
 */
using System;
using System.Data.SQLite;
using MiraRen;
using System.Linq;
namespace BelleLin.Sales
{
    public class Upgrade_V10_11_3_20200430 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            #region RetailPay 加OrderId
            //处理表 Retail
            string chkSql = "pragma table_info('RetailPay');";
            var ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isExist = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "OrderId") > 0;
                if (!isExist)
                {
                    // SQLite accepts add without the column keyword.
                    chkSql = "alter table RetailPay add OrderId varchar(100) ;  ";
                    SQLiteHelper.ExecuteNonQuery_Sale(chkSql, null);
                }
            }
            #endregion


            base.UpgradePos(version);
        }
    }
}
