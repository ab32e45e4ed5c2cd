/*
 * Creates the RetailSheetNo table in the Sale database, with an integer FlowId primary key and a
 * SheetNo column, when sqlite_master lists no table of that name; base.UpgradePos runs either way.
 */
using System;
using MiraRen;
using System.Data.SQLite;
using System.Windows.Forms;
namespace BelleLin.Sales
{
    public class Upgrade_V10_9_2_20191129 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql_count = @"Select count(1) From sqlite_master where tbl_name='RetailSheetNo'";
            // The count is parsed from its text form, and any count above zero skips creation.
            bool IsCount = Int32.Parse(SQLiteHelper.ExecuteScalar_Sale(sql_count).ToString()) > 0;

            if (!IsCount)
            { //不存在
                //创建表
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                     Create TABLE IF NOT EXISTS RetailSheetNo(
                             [FlowId] integer PRIMARY KEY NOT NULL,
                             [SheetNo] varchar(20)
                    );");
            }
            base.UpgradePos(version);
        }
    }
}
