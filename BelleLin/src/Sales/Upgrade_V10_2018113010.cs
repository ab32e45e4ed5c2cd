/*
 * Adds OnlinePresentIntegral, NUMERIC(14,2) not null default 0, to VipRecharge in the sale
 * database when it is missing; this step does not call the base upgrade step.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    class Upgrade_V10_2018113010 : UpgradeHelperSale
    {

        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {

            //赠送积分
            string strSql = "pragma table_info('VipRecharge');";

            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "OnlinePresentIntegral") > 0;
                if (!columnExists)
                {
                    // The non-null default is what lets SQLite add a NOT NULL column to a table
                    // that already has rows, and those rows read 0.
                    strSql = "alter table VipRecharge add column OnlinePresentIntegral NUMERIC(14,2) not null default 0;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }
            }

        }
    }
}
