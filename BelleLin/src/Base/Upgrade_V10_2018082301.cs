/*
 * Adds nullable varchar(100) columns to the sale database: OnlineRechargeSchemeId to VipRecharge
 * and OnlineSheetId to VipCashFlow. Each table's columns are checked first, so a repeat run adds
 * nothing.
 */
using MiraRen;
using System;
using System.Linq;
using System.Data;

namespace BelleLin.Base
{
    class Upgrade_V10_2018082301 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
           string sql = "pragma table_info('VipRecharge');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Matching here is exact and case-sensitive, unlike the lower-cased checks in the
                // other steps.
                bool bln = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString() == "OnlineRechargeSchemeId").Count() > 0;
                if (!bln)
                {
                    sql = "alter table VipRecharge add column OnlineRechargeSchemeId varchar(100)  null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
            sql = "pragma table_info('VipCashFlow');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool bln = ds.Tables[0].Rows.Cast<DataRow>().Where(t => t["name"].ToString() == "OnlineSheetId").Count() > 0;
                if (!bln)
                {
                    sql = "alter table VipCashFlow add column OnlineSheetId varchar(100)  null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(sql);
                }
            }
        }
    }
}
