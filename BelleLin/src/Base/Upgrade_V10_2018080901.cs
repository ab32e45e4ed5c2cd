/*
 * Creates the two-column Temp_Deleted4 table (SchemeId, ItemId, both varchar(50)) unless
 * sqlite_master already lists a table with that name.
 */
using MiraRen;
using System;
using System.Data.SQLite;

namespace BelleLin.Base
{
    class Upgrade_V10_2018080901 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {            
            string sql = "Select count(1) From sqlite_master where tbl_name='Temp_Deleted4' and type ='table'";
            // count(1) comes back as a scalar object and its string form is parsed, so 0 means the
            // table is missing and 1 means it exists.
            Boolean IsTable = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) > 0;
            if (!IsTable)
            {
                SQLiteHelper.ExecuteNonQuery_Base(@"create table Temp_Deleted4
                                                    (
                                                        SchemeId varchar(50),
                                                        ItemId varchar(50)
                                                    );", null);
            }

        }
    }
}
