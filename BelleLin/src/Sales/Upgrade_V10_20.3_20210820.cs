/*
 * Adds a varchar(10) PosId column to the sales database's Retail table when it is absent, then
 * calls the base upgrade.
 */
using System;
using System.Data.SQLite;
using MiraRen;
using System.Linq;
namespace BelleLin.Sales
{
    public class Upgrade_V10_20_3_20210820 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            #region Retail

            //处理表 Retail
            string chkSql = string.Empty;

            chkSql = "pragma table_info('Retail');";
            var ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Lowercasing both sides means posid or POSID also counts as present, so a rerun
                // never adds the column twice.
                bool isExist = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "PosId".ToLower()) > 0;
                if (!isExist)
                {
                    chkSql = " alter table Retail add column PosId varchar(10); ";
                    SQLiteHelper.ExecuteNonQuery_Sale(chkSql, null);
                }
            }

            #endregion

            base.UpgradePos(version);
        }
    }
}
