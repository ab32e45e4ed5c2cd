/*
 * Adds a Deliverybranchid varchar(20) column to retailentry in the sale database, only when the
 * table lists columns and lacks that field.
 */
using System;
using System.Linq;
using MiraRen;
using System.Data.SQLite;
using System.Data;

namespace BelleLin
{
    /// <summary>
    /// 添加配送门店
    /// </summary>
    public class Upgrade_V10_2016070601 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('retailentry');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Both sides are lower-cased, so a column stored as DeliveryBranchId also counts
                // as present and is not added twice.
                bool DeliveryExists = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "Deliverybranchid".ToLower()) > 0;
                if (!DeliveryExists)
                {
                    sql = @"  alter table retailentry add Deliverybranchid varchar(20);  ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
        }
    }
}
