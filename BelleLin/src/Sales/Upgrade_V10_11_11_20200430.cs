/*
 * Adds YSshippingType to the sales database's Retail table when it is missing, then runs the base
 * upgrade.
 */
using System;
using System.Data.SQLite;
using MiraRen;
using System.Linq;
namespace BelleLin.Sales
{
    public class Upgrade_V10_11_11_20200430 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            #region Retail
            //处理表 Retail
            string chkSql = "pragma table_info('Retail');";
            var ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The column name must match exactly, including case.
                bool isExist = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "YSshippingType") > 0;
                if (!isExist)
                {
                    chkSql = "alter table Retail add column YSshippingType varchar(100);";
                    SQLiteHelper.ExecuteNonQuery_Sale(chkSql, null);
                }
            }
            #endregion
            base.UpgradePos(version);
        }
    }
}
