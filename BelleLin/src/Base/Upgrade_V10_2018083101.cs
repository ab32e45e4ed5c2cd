/*
 * Creates the PromotionOutsideItem table keyed by FlowId, holding SheetId, Sequence, ItemId and
 * Barcode per row, unless sqlite_master already has an entry whose tbl_name matches.
 */
using MiraRen;
using System;
using System.Data.SQLite;

namespace BelleLin.Base
{
    class Upgrade_V10_2018083101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {            
            string sql = "Select count(1) From sqlite_master where tbl_name='PromotionOutsideItem'";
            // True means no match was found, so the create below runs. A second run finds the
            // table and skips it.
            Boolean IsTable = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) == 0;
            if (IsTable)
            {
                sql = @"
                  CREATE TABLE PromotionOutsideItem (
                            [FlowId] numeric(16,0) PRIMARY KEY NOT NULL,
                            [SheetId] [CHAR](16) NOT NULL,
                            [Sequence] [SMALLINT] NOT NULL,
	                        [ItemId] [CHAR](20) NOT NULL,
                            [Barcode] [varchar](20) not NULL
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }            
        }
    }
}
