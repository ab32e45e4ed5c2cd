/*
 * Adds a PayAmt numeric(14,2) column to ZFBRetailEntry in the sale database when the table lists
 * columns and PayAmt is not among them.
 */
using System;
using System.Data;
using System.Linq;

namespace BelleLin
{
    /// <summary>
    /// 支付宝零售单明细表
    /// </summary>
    public class Upgrade_V10_2016032901 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('ZFBRetailEntry');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Both sides are compared in lower case, so any casing of PayAmt counts as
                // present.
                bool payAmtExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "payamt") > 0;
                if (!payAmtExists)
                {
                    sql = @"  alter table ZFBRetailEntry add PayAmt numeric(14,2) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
        }
    }
}
