/*
 * Adds a DutyTime column to userlog in the sale database if it is missing, then runs the base
 * upgrade.
 */
using System;
using System.Linq;

using System.Data;
using MiraRen;

using System.Windows.Forms;


namespace BelleLin {
    public class Upgrade_V10_2017092701 : UpgradeHelperSale {
        public override void UpgradePos(string version) {
            string exec_str = string.Empty;

            exec_str = @"pragma table_info('userlog');";
            DataSet dataSet = SQLiteHelper.ExecuteDataSet_Sale(exec_str);
            if(dataSet.Tables[0].Rows.Count > 0) {
                // Both sides are lower-cased because SQLite column names are case-insensitive: an
                // existing 'dutytime' or 'DUTYTIME' column would make the ALTER fail as a
                // duplicate.
                bool hasChec = (from DataRow t in dataSet.Tables[0].Rows
                                where t["name"].ToString().ToLower() == "dutytime".ToLower()
                                select t).Count() > 0;
                if(!hasChec) {
                    exec_str = @"  alter table userlog add DutyTime varchar(10) ;";
                    SQLiteHelper.ExecuteNonQuery_Sale(exec_str);
                }
            }
            base.UpgradePos(version);

        }
    }
}
