/*
 * Adds BulkItemFlag char(1) NOT NULL default '0' to Item when it is missing, so existing items
 * read '0', then runs the base upgrade.
 */
using System.Linq;
using System;
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_2019033102 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Item');";
            var ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var isNameField = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "BulkItemFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table Item add column BulkItemFlag char(1) not null default('0'); ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
