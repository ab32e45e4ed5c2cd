/*
 * Adds a PurchaseUnitFactor decimal(12,2) column to the _Base database's item table, NOT NULL with
 * a default of 1.00. In the same run, it sets maxflowid to -1 on the ts_t_transtype_info row for
 * 商品信息 and ItemEntity.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017081601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('item');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "purchaseunitfactor") > 0;
                if (isCol == false)
                {
                    // The default of 1.00 lets SQLite add a NOT NULL column to a table that
                    // already has rows, and each existing row receives 1.00.
                    strSQL = @"  alter table item add PurchaseUnitFactor decimal(12,2) not null default(1.00) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                    strSQL = @"  update ts_t_transtype_info set maxflowid=-1 where trim(name)='商品信息' and trim(funname) =='ItemEntity' ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                }
            }
        }
    }
}
