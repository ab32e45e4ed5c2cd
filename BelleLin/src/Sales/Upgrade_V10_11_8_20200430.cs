/*
 * Adds itemAmount, NUMERIC(14,4), to YSOrderEntry in the sale database if it is not there yet,
 * then runs the base upgrade step.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_11_8_20200430 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string strPragma = "pragma table_info('YSOrderEntry');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "itemAmount") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table YSOrderEntry add itemAmount NUMERIC (14, 4) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
