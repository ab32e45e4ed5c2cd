using System;
using System.Linq;
using MiraRen;
using System.Data;
using System.Data.SQLite;
namespace BelleLin
{
    internal class Upgrade_V10_2016062901 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('Retail');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool UniquenessStrExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "UniquenessStr".ToLower()) > 0;
                if (!UniquenessStrExists)
                {
                    // Runs only when the column is missing, so a second run does not try to add it
                    // again.
                    sql = @"  alter table Retail add UniquenessStr varchar(40) ;  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
        }
    }
}
