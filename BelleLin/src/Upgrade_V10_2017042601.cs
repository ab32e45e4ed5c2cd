/*
 * Adds a PurchasePrice numeric(12,4) column to Item in the _Base database. Only in the same run
 * that adds it, it sets maxflowid back to -1 on the ItemEntity row of ts_t_transtype_info.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017042601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('Item');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "purchaseprice") > 0;
                if (isCol == false)
                {
                    strSQL = @"alter table Item add column PurchasePrice numeric(12,4)";
                    SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                    // -1 is the same maxFlowId value that new ts_t_transtype_info rows are
                    // inserted with by the other upgrades here.
                    strSQL = "update ts_t_transtype_info set maxflowid=-1 where funname='ItemEntity'";
                    SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                }
            }
        }
    }
}
