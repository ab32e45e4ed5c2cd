/*
 * Creates index ProSheetIdIndex on PromotionEntry(SheetId) unless sqlite_master already lists an
 * index with that name, then runs the base upgrade.
 */
using MiraRen;
using System;
using System.Data.SQLite;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018112101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "Select count(1) From sqlite_master where name='ProSheetIdIndex' and type ='index'";
            Boolean IsTable = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!IsTable)
            {
                // Creating the index a second time would raise an already-exists error, so the
                // check above is needed.
                SQLiteHelper.ExecuteNonQuery_Base(@"CREATE INDEX ProSheetIdIndex ON PromotionEntry (SheetId); ", null);
            }
            base.UpgradePos(version);
        }
    }
}
