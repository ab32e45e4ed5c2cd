/*
 * Adds ItemIntegral, NUMERIC(12,2) not null default 0, to RetailEntry in the sale database when it
 * is missing, then runs the base upgrade step.
 */
using MiraRen;
using System;
using System.Linq;
using System.Data;

namespace BelleLin.Sales
{
    /// <summary>
    /// 添加商品积分
    /// </summary>
    class Upgrade_V10_2019010801 : UpgradeHelperSale
    {


        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {

            string strSql = "pragma table_info('RetailEntry');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "ItemIntegral") > 0;
                if (!columnExists)
                {
                    // The non-null default lets SQLite add this NOT NULL column to an existing
                    // table, and earlier rows read 0.
                    strSql = "alter table RetailEntry add column ItemIntegral NUMERIC(12,2) not null default 0;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }
            }


            base.UpgradePos(version);

        }
    }
}
