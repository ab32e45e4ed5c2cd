/*
 * Adds a nullable int PresentChooseNum column to Promotion when the table exists and lacks it,
 * matching the name case-insensitively. The alter is sent through ExecuteDataSet_Base, and no base
 * upgrade call follows.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018090601:UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('Promotion');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PresentChooseNum".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = "alter table Promotion add column PresentChooseNum int;";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
            }         
        }
    }
}
