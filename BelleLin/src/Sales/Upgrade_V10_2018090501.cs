/*
 * Adds SheetSource, a nullable char(1) defaulting to '0', to Retail in the sale database when it
 * is missing; this step does not call the base upgrade step.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Sales
{
    //添加小票来源
    class Upgrade_V10_2018090501 : UpgradeHelperSale
    {

        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {

            string strSql = "pragma table_info('Retail');";

            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The default applies during the alter, so rows already in Retail read '0' rather
                // than NULL.
                bool columnExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "SheetSource") > 0;
                if (!columnExists)
                {
                    strSql = "alter table Retail add column SheetSource char(1)  null default('0');";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSql, null);
                 
                }
            }


        }
    }
}
