/*
 * Adds a PayDate text column to RetailPay in the sale database when the table exists and has no
 * column of that name in any letter case.
 */
using System;
using System.Linq;
using MiraRen;

using System.Windows.Forms;

using System.Data;

namespace BelleLin
{
    /// <summary>
    /// RetailPay 新增字段PayDate
    /// </summary>
    public class Upgrade_V10_2018072801 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string exec_str = string.Empty;
            exec_str = @"pragma table_info('RetailPay');";
            DataSet dataSet = SQLiteHelper.ExecuteDataSet_Sale(exec_str);
            // The row count is zero when RetailPay is missing, so the upgrade then does nothing.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                bool hasChec = (from DataRow t in dataSet.Tables[0].Rows
                                where t["name"].ToString().ToLower() == "PayDate".ToLower()
                                select t).Count() > 0;
                if (!hasChec)
                {
                    exec_str = @"  alter table RetailPay add PayDate varchar(30) ;  ";
                                  
                    // Existing payment rows get NULL for PayDate, since no default is given.
                    SQLiteHelper.ExecuteNonQuery_Sale(exec_str);
                }
            }
        }
    }
}
