/*
 * Adds a mobile varchar(18) column to Operator if the table exists and lacks it, then calls the
 * base UpgradePos.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018011901 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('Operator');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // The match is case-sensitive, so only a column named exactly mobile counts as
                // present.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "mobile") > 0;
                if (!isFind)
                {
                    sql = "alter table Operator add column mobile varchar(18);";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
