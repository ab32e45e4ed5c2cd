/*
 * Adds VipIntegralFlag char(1) NOT NULL default '1' to Payment when it is missing, then runs the
 * base upgrade.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018113004 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Payment');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "VipIntegralFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = " alter table Payment add column VipIntegralFlag char(1) not null default('1') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            base.UpgradePos(version);
        }
    }
}
