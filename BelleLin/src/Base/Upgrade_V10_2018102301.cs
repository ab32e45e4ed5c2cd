/*
 * Adds PrintAutoLine char(1) NOT NULL default '1' to PosTemplate when the table exists and lacks
 * the column, then runs the base upgrade.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018102301 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('PosTemplate');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            // Because of this check, repeating the upgrade does nothing: a second run finds the
            // column and skips the alter.
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PrintAutoLine".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table PosTemplate add column PrintAutoLine char(1) not null default('1') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            base.UpgradePos(version);
        }       
    }
}
