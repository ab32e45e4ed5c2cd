using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_32_3_20220606 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {

            //Update【RechargeSchemeManage】表添加字段【PlanId】积分充值计划编码
            string sqlStr = "pragma table_info('RechargeSchemeManage');";
            // An empty table_info result means RechargeSchemeManage does not exist, and then
            // nothing is run.
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "PlanId".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table RechargeSchemeManage add column PlanId char(16) null ;";
                }
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }
            // The common upgrade step runs after the column step.
            base.UpgradePos(version);
        }

    }
}
