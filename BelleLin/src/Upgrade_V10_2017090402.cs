/*
 * Adds a TransFlag column defaulting to 1 to the sales database's SysLog table when it is missing.
 */
using System;
using System.Data.SQLite;
using MiraRen;
using System.Linq;
namespace BelleLin
{
    public class Upgrade_V10_2017090402: UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {

            //库表问题处理
            string sql = "pragma table_info('SysLog');";
            var ds = SQLiteHelper.ExecuteDataSet_Sale(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isExist = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "TransFlag") > 0;
                if (!isExist)
                {
                    // Rows already in SysLog read TransFlag as 1 through the default.
                    sql = "alter table SysLog add column TransFlag  varchar(1) DEFAULT 1;";
                    SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
                }                
            }
        }
    }
}
