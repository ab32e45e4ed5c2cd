/*
 * Adds an EInvoiceUrl varchar(200) column to Branch if the table exists and has no column of that
 * name.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_1_9_20190425 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('Branch');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // Lowering both names makes the lookup ignore case. This step returns without
                // calling base.UpgradePos.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "EInvoiceUrl".ToLower()) > 0;
                if (!isFind)
                {
                    sql = @"alter table Branch add column EInvoiceUrl varchar(200);";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
        }
    }
}
