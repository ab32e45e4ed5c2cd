/*
 * Adds HandInFlag char(1) NOT NULL default '1' to the payment table if it is missing, then runs
 * the base upgrade.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018103102 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            // SQLite table names are case-insensitive, so 'payment' here addresses the same table
            // as 'Payment' in other upgrades.
            sql = "pragma table_info('payment');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "HandInFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table payment add column HandInFlag char(1) not null default('1') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            base.UpgradePos(version);
        }
    }
}
