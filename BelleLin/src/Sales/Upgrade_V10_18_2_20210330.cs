/*
 * Adds four memo columns, Memo2 through Memo5, each varchar(200) defaulting to an empty string, to
 * Retail in the sale database, then runs the base upgrade step. Each column is checked and added
 * on its own, so a database missing only some of them gets just those.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_18_2_20210330 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //小票备注2
            string strPragma = "pragma table_info('Retail');";
            // The column list is read once, and every later check uses this snapshot; it stays
            // valid because each alter adds a different column.
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "Memo2") > 0;
                if (!columnExists)
                {
                    // The default '' means existing Retail rows read an empty string rather than
                    // NULL in the new column.
                    strPragma = "alter table Retail add column [Memo2] varchar(200) default '' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }

                // columnExists is reused for the next column; the same check-then-alter pattern
                // repeats for Memo4 and Memo5.
                columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "Memo3") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table Retail add column [Memo3] varchar(200) default '' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }

                columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "Memo4") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table Retail add column [Memo4] varchar(200) default '' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }

                columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "Memo5") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table Retail add column [Memo5] varchar(200) default '' ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }



            }

            base.UpgradePos(version);
        }
    }
}
