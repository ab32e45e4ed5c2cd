/*
 * Adds six varchar(20) columns, Property1 to Property6, to the base Item table, each only if a
 * column of that name is not already present in any letter case. The column list is read once, and
 * every check runs against that snapshot. This works because each alter adds a different name.
 * Afterwards the base upgrade runs.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_9_2_20191126 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Item');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Each check is independent, so a database that already has, say, Property1 and
                // Property2 gets only Property3 to Property6 added.
                bool isMax = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Property1".ToLower()).Count() > 0;
                if (!isMax)
                {
                    // The new columns have no default, so existing Item rows read NULL in them.
                    sql = " alter table Item add column Property1 varchar(20) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
                isMax  = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Property2".ToLower()).Count() > 0;
                if (!isMax)
                {
                    sql = " alter table Item add column Property2 varchar(20) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                isMax = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Property3".ToLower()).Count() > 0;
                if (!isMax)
                {
                    sql = " alter table Item add column Property3 varchar(20) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                isMax = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Property4".ToLower()).Count() > 0;
                if (!isMax)
                {
                    sql = " alter table Item add column Property4 varchar(20) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                isMax = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Property5".ToLower()).Count() > 0;
                if (!isMax)
                {
                    sql = " alter table Item add column Property5 varchar(20) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }

                isMax = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "Property6".ToLower()).Count() > 0;
                if (!isMax)
                {
                    sql = " alter table Item add column Property6 varchar(20) ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            // This runs after the column steps, whether or not any column was added.
            base.UpgradePos(version);
        }
    }
}
