/*
 * Adds a varchar(6) GiftTicketClsId column to GiftTicketActivityEntry when that table exists and
 * lacks the column, matching the name with exact case. No base upgrade call follows.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018082401 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('GiftTicketActivityEntry');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "GiftTicketClsId") > 0;
                if (!isNameField)
                {
                    sql = "alter table GiftTicketActivityEntry add column GiftTicketClsId  varchar(6);";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
        }
    }
}
