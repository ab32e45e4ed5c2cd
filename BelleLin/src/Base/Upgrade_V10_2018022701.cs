/*
 * Adds a DisplayObsoleteFlag column, defaulting to '1', to the base Item table. In the same step
 * it sets maxflowid to -1 on one ts_t_transtype_info row.
 */
using MiraRen;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018022701:UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('Item');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool On = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString() == "DisplayObsoleteFlag").Count() > 0;
                if (!On)
                {
                    sql = "alter table Item add column DisplayObsoleteFlag char(1) not null default('1');";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);

                    // This runs only on the pass that adds the column, so later runs, which find
                    // the column, leave maxflowid untouched.
                    sql = @"  update ts_t_transtype_info set maxflowid=-1 where trim(name)='商品信息' and trim(funname) =='ItemEntity' ;  ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql);
                }
            }
        }
    }
}
