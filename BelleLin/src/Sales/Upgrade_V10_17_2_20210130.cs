/*
 * Adds LimitPresentAmt, a nullable numeric(14,2), to VipRecharge in the sale database when it is
 * missing, then runs the base upgrade step.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;


namespace BelleLin.Sales
{
    public class Upgrade_V10_17_2_20210130 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            //字段事件
            string strPragma = "pragma table_info('VipRecharge');";
            DataSet dsPragma = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strPragma, null);
            if (dsPragma.Tables[0].Rows.Count > 0)
            {
                // The column is declared null with no default, so rows that exist before the alter
                // hold NULL, and readers must allow for it.
                bool columnExists = dsPragma.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "LimitPresentAmt") > 0;
                if (!columnExists)
                {
                    strPragma = " alter table VipRecharge add LimitPresentAmt numeric(14,2) null ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strPragma, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
