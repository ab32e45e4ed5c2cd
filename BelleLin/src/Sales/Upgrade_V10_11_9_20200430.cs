/*
 * Adds shippingType, an INT defaulting to 0, to YSOrder in the sale database when it is absent,
 * then always hands on to the base upgrade step.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_11_9_20200430 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string strPragma = "pragma table_info('YSOrder');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                // Existing YSOrder rows read 0 for the new column because of its default, and
                // running the step again adds nothing.
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "shippingType") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table YSOrder add shippingType INT DEFAULT 0;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
