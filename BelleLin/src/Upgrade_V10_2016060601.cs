/*
 * Creates the UserLog table in the sale database when sqlite_master has no entry with that table
 * name. FlowId is an integer primary key, so SQLite assigns it when an insert leaves it out.
 */
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// 添加操作员日志流水表
    /// </summary>
    public class Upgrade_V10_2016060601 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = @"Select count(1) From sqlite_master where tbl_name='UserLog'";
            // The scalar count is parsed from its string form. Any count above zero skips
            // creation.
            bool exists = int.Parse(SQLiteHelper.ExecuteScalar_Sale(sql).ToString()) > 0;
            if (!exists)
            {
                // MAIN names the main schema of the sale connection, so the table is created there
                // and not in an attached database.
                SQLiteHelper.ExecuteNonQuery_Sale(@"
                     Create  TABLE MAIN.[UserLog](
                             [FlowId] integer PRIMARY KEY NOT NULL
                            ,[FunId] varchar(15)
                            ,[operId] varchar(20)
                            ,[operDate] datetime
                            ,[LogInfo] varchar(200)
                            ,[Sum] decimal
                            ,[flag] varchar(1)
                            ,[Sole] varchar(50)
                    );");
            }
        }
    }
}
