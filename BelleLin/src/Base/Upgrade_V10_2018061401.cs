/*
 * Adds a nullable EvtatixReturnPwd varchar(100) column to Operator if the table exists and has no
 * column with exactly that name.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018061401 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            // Adds EvtatixReturnPwd to Operator if missing; base.UpgradePos is not called in this
            // step.
            string sql = "pragma table_info('Operator');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "EvtatixReturnPwd") > 0;
                if (!isFind)
                {
                    sql = "  alter table Operator add EvtatixReturnPwd varchar(100) null;  ";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
        }
    }
}
