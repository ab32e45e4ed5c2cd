/*
 * Brings the base database up to a schema with RechargeSchemeManage.ItemFlag and a
 * RechargeSchemeEntry table. It checks before each change, so running it again changes nothing.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_12_1_20200530:UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('RechargeSchemeManage');";
            var ds = SQLiteHelper.ExecuteDataSet_Base(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Column names are compared in lower case because SQLite treats them
                // case-insensitively, so an existing itemflag also counts as present.
                bool On = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "ItemFlag".ToLower()).Count() > 0;
                if (!On)
                {
                     sql = "alter table RechargeSchemeManage add column ItemFlag varchar(1);";
                     SQLiteHelper.ExecuteDataSet_Base(sql);
                }
            }


            string sql2 = "Select count(1) From sqlite_master where tbl_name='RechargeSchemeEntry'";
            // sqlite_master also holds a table's indexes under the same tbl_name, so only a count
            // of zero means the table is absent.
            bool Hw1 = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql2).ToString()) == 0;
            if (Hw1)
            {
                sql2 = @" 
                    CREATE TABLE [RechargeSchemeEntry](
	                    [FlowId] [numeric] NOT NULL,
	                    [SheetId] [char](16) NOT NULL,
	                    [Sequence] [smallint] NOT NULL,
	                    [ItemId] [char](20) NOT NULL,
	                    [UseCounter] [smallint] NULL 
                    );";
                SQLiteHelper.ExecuteDataSet_Base(sql2);
            }
        }
    }
}
