/*
 * Adds CardPaymentFlag char(1) to Item with default '1' when the column is missing, then runs the
 * base upgrade. The name check lowers both sides, so a column spelled with different case counts
 * as present.
 */
using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018101601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            sql = "pragma table_info('Item');";           
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "CardPaymentFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    // Existing Item rows read the default '1' once the column is added.
                    sql = " alter table Item add CardPaymentFlag char(1) default('1') ; ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }


            base.UpgradePos(version);           
        }                
    }
}
