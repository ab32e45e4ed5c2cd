/*
 * Adds ActualWeight and FreshNeedWeighing to RetailEntry in the sale database, each only if
 * absent, and does not call the base upgrade step.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    /// <summary>
    /// 生鲜商品增加实际重量，生鲜商品是否需要称重
    /// </summary>
    class Upgrade_V10_2018121101 : UpgradeHelperSale
    {

        public override void UpgradePos(string version)
        {

            //生鲜商品增加实际重量
            string strSql = "pragma table_info('RetailEntry');";

            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "ActualWeight") > 0;
                if (!columnExists)
                {
                    strSql = "alter table RetailEntry add column ActualWeight NUMERIC(12,3) not null default 0;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }

                //生鲜商品是否需要称重  
                columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "FreshNeedWeighing") > 0;
                if (!columnExists)
                {
                    // Existing rows get the default 0, which the NOT NULL constraint needs when
                    // the column is added.
                    strSql = "alter table RetailEntry add column FreshNeedWeighing char(1) not null default 0;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                }
            }


        }
    }
}
