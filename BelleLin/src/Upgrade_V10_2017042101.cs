/*
 * Adds a SalesMan char(8) column to the VipRecharge and VipCashFlow tables of the _Sale database.
 * Each table is checked and altered on its own, so one table already having the column does not
 * stop the other.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    /// <summary>
    /// 增量升级sql语句
    /// </summary>
    public class Upgrade_V10_2017042101 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('VipRecharge');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Column names are lowercased before comparing, so SalesMan, salesman and SALESMAN
                // all count as present.
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "salesman") > 0;
                if (isCol == false)
                {
                    strSQL = @"  alter table VipRecharge add SalesMan char(8) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
            strSQL = "pragma table_info('VipCashFlow');";
            DataSet ds1 = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(strSQL, null);
            if (ds1.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds1.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "salesman") > 0;
                if (isCol == false)
                {
                    strSQL = @"  alter table VipCashFlow add SalesMan char(8) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(strSQL, null);
                }
            }
        }
    }
}
