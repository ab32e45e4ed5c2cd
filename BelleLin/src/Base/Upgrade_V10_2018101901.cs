/*
 * Adds FreshNotPrintPriceAndNum to PosTemplate as char(1) NOT NULL with default '1' when it is
 * missing, then runs the base upgrade.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018101901 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('PosTemplate');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "FreshNotPrintPriceAndNum".ToLower()) > 0;
                if (!isNameField)
                {
                    // SQLite only accepts adding a NOT NULL column when it has a non-null default,
                    // so default('1') is required, and existing templates get '1'.
                    sql = " alter table PosTemplate add column FreshNotPrintPriceAndNum char(1) not null default('1') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            base.UpgradePos(version);
        }
    }
}
