/*
 * Adds a nullable VipRechargeId varchar(20) column to GiftTicketActivityEntry when the table
 * exists and no column has exactly that name, then runs the base upgrade.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018122001 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('GiftTicketActivityEntry');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The comparison is case-sensitive, unlike the lower-cased checks in other
                // upgrades.
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "VipRechargeId") > 0;
                if (!isNameField)
                {
                    sql = "alter table GiftTicketActivityEntry add column VipRechargeId  varchar(20) null;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            base.UpgradePos(version);
        }        
    }
}
