/*
 * Adds a VipId varchar(20) column to GiftTicketActivityEntry in the _Base database when that table
 * exists and lacks the column.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017050601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string strSQL = "pragma table_info('GiftTicketActivityEntry');";
            DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(strSQL, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Unlike the lowercased checks elsewhere, this match is case-sensitive, so only a
                // column named exactly VipId counts as present.
                bool isCol = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString() == "VipId") > 0;
                if (isCol == false)
                {
                    strSQL = @"alter table GiftTicketActivityEntry add column VipId varchar(20)";
                    SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                }
            }
        }
    }
}
