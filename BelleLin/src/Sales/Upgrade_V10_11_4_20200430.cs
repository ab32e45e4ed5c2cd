/*
 * Reads RetailEntry's column list once through table_info, adds each listed column that is absent,
 * and chains to the base upgrade step only when the table was found.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    /// <summary>
    /// Adds the YsCashGiftNo and YsDiscountAmt columns to RetailEntry when they are missing, so
    /// running this step again on an upgraded database changes nothing.
    /// </summary>
    public class Upgrade_V10_11_4_20200430 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //现金礼券
            string strPragma = "pragma table_info('RetailEntry');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            // table_info returns one row per column and none for a missing table, so a missing
            // RetailEntry skips both alters and also the base step.
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "YsCashGiftNo") > 0;
                if (!columnExists)
                {
                    strPragma = "alter table RetailEntry add YsCashGiftNo varchar(100) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }

                //优惠金额
                columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "YsDiscountAmt") > 0;
                // The column list read before the first alter is reused here; it is still valid
                // because YsCashGiftNo, the column just added, is not the one checked.
                if (!columnExists)
                {
                    strPragma = "alter table RetailEntry add YsDiscountAmt numeric(14,2) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }
                base.UpgradePos(version);
            }
        }
    }
}
