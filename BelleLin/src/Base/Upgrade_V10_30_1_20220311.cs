using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_30_1_20220311 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {

            //Update【RechargeSchemeManage】表添加字段【LimitTimes】限购次数
            string sqlStr = "pragma table_info('RechargeSchemeManage');";
            // An empty table_info result means the table does not exist, and then nothing is run.
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "LimitTimes".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table RechargeSchemeManage add column LimitTimes  int null ;";
                }
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }
            // The common upgrade step runs after the column step.
            base.UpgradePos(version);
        }

    }
}
