/*
 * Sets up bulk-item composition data: a BulkItemEntry row in ts_t_transtype_info and a
 * BulkItemEntry table linking BulkItemId to ItemId by FlowId. Each step skips itself when already
 * done, and the base upgrade runs last.
 */
using MiraRen;
using System;

namespace BelleLin.Base
{
    public class Upgrade_V10_2019033101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            // INSERT ... SELECT with WHERE NOT EXISTS makes the insert idempotent in a single
            // statement, keyed on funname alone. lastdate and lasttime are set to NULL here.
            string sql = @"INSERT INTO ts_t_transtype_info(name, funname, laststatus, lastcount, lastdate, lasttime, maxFlowId) 
				            select '散装商品成分', 'BulkItemEntry', 0, 0, NULL, NULL, -1
                            where not exists(select * from ts_t_transtype_info where funname='BulkItemEntry');";
            SQLiteHelper.ExecuteNonQuery_Base(sql, null);

            //表名：BulkItemEntry  散装商品成分
            sql = "Select count(1) From sqlite_master where tbl_name='BulkItemEntry' and type ='table'";
            Boolean IsTable = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!IsTable)
            {
                sql = @"
                create table BulkItemEntry(
                    FlowId numeric(16,0) not null,
                    BulkItemId varchar(20) not null,
                    ItemId varchar(20) not null
                );";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }

            base.UpgradePos(version);
        }
    }
}
