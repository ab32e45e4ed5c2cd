/*
 * Adds BusinessOrderNo, a varchar(200) defaulting to an empty string, to Retail in the sale
 * database when it is missing, then runs the base upgrade step.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_19_2_20210430 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //团购消费码
            string strPragma = "pragma table_info('Retail');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "BusinessOrderNo") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table Retail add column [BusinessOrderNo] varchar(200) default '' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }

            }

            base.UpgradePos(version);
        }
    }
}
