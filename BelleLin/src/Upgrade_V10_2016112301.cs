/*
 * Adds a ReturnDeposit column to the sales database's VipRecharge table when the table exists and
 * lacks that column.
 */
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2016112301 : UpgradeHelperSale
    {
        /// <summary>
        /// 加储值卡退回标记
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string tableinfo_sql = "pragma table_info('VipRecharge');";
            System.Data.DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Sale(tableinfo_sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Each stored name is lowercased before comparing, so a column already present
                // under any casing is found and not added a second time.
                bool columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "returndeposit") > 0;
                if (!columnExists)
                {
                    tableinfo_sql = "  alter table VipRecharge add ReturnDeposit varchar(1) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(tableinfo_sql);
                }
            }
        }
    }
}
