/*
 * Adds IntegralRate, NUMERIC(14,2) not null default 0, to RetailPay in the sale database when it
 * is missing; this step does not call the base upgrade step.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    class Upgrade_V10_2018113005 : UpgradeHelperSale
    {

        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {

            //享钱
            string strSql = "pragma table_info('RetailPay');";

            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "IntegralRate") > 0;
                if (!columnExists)
                {
                    // SQLite only lets ALTER TABLE add a NOT NULL column that has a non-null
                    // default, so the default 0 is required and fills existing rows.
                    strSql = "alter table RetailPay add column IntegralRate NUMERIC(14,2) not null default 0;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }
            }

        }
    }
}
