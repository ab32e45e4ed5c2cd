/*
 * Adds RemainCounter (nullable int) and PayFlag (char(1), not null, default '0') to the sale
 * VipCashFlow table if they are absent, then hands on to the base upgrade.
 */
using MiraRen;
using System;
using System.Linq;
using System.Data;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018090401:UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('VipCashFlow');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool On = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() ==  "RemainCounter".ToLower()).Count() > 0;
                if (!On)
                {
                    sql = "  alter table VipCashFlow add RemainCounter int null ;";
                    SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }

            // The table info is fetched again after the first alter, so this check sees the schema
            // including any RemainCounter just added.
            sql = "pragma table_info('VipCashFlow');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool On = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString().ToLower() == "PayFlag".ToLower()).Count() > 0;
                if (!On)
                {
                    // The default is required because SQLite refuses to add a NOT NULL column to a
                    // table unless the column has a non-null default.
                    sql = "  alter table VipCashFlow add PayFlag char(1) not null default('0') ;";
                    SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
            base.UpgradePos(version);
        }
    }
}
