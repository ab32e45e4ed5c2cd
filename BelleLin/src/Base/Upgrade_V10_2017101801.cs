/*
 * Adds a StockNegative char(1) column to ItemCls if the table exists and lacks it. base.UpgradePos
 * is not called here.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2017101801 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('ItemCls');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "StockNegative") > 0;
                if (!isFind)
                {
                    sql = "alter table ItemCls add column StockNegative char(1);";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
        }
    }
}
