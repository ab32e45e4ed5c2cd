/*
 * Adds Barcode and UnitFactor columns to RetailEntry in the sale database when Barcode is not yet
 * one of its columns.
 */
using System;
using System.Linq;
using System.Data;
using MiraRen;

using System.Windows.Forms;

namespace BelleLin {
    public class Upgrade_V10_2017082402 : UpgradeHelperSale {
        public override void UpgradePos(string version) {

            string exec_str = string.Empty;
            exec_str = @"pragma table_info('RetailEntry');";
            DataSet dataSet = SQLiteHelper.ExecuteDataSet_Sale(exec_str);
            if(dataSet.Tables[0].Rows.Count > 0) {
                bool hasChec = (from DataRow t in dataSet.Tables[0].Rows
                                where t["name"].ToString() == "Barcode"
                                select t).Count() > 0;
                if(!hasChec) {
                    // Only Barcode is looked for, and both columns are added in one batch. SQLite
                    // allows adding a NOT NULL column only with a non-null default, so existing
                    // rows read UnitFactor as 1.
                    exec_str = @"alter table RetailEntry add Barcode varchar(16) ;  
                                  alter table RetailEntry add UnitFactor numeric(9,3) default(1) not null;";
                    SQLiteHelper.ExecuteNonQuery_Sale(exec_str);
                }
            }

        }
    }
}
