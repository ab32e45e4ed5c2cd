/*
 * Adds a TransFlag column, defaulting to 0, to the EvtatixRetail table in the sale database when
 * that table exists and does not already have the column.
 */
using System;
using System.Linq;
using MiraRen;

using System.Windows.Forms;

using System.Data;

namespace BelleLin
{
    public class Upgrade_V10_2017121101 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string exec_str = string.Empty;
            exec_str = @"pragma table_info('EvtatixRetail');";
            DataSet dataSet = SQLiteHelper.ExecuteDataSet_Sale(exec_str);
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // The name is compared with exact case here, unlike the lower-cased checks in the
                // other upgrades.
                bool hasChec = (from DataRow t in dataSet.Tables[0].Rows 
                                where t["name"].ToString() == "TransFlag" select t).Count() > 0;
                if (!hasChec)
                {
                    // Existing rows read the default 0 for the new column.
                    exec_str = @"alter table EvtatixRetail add column TransFlag  varchar(1) DEFAULT 0;";
                    SQLiteHelper.ExecuteNonQuery_Sale(exec_str);
                }
            }
        }
    }
}
