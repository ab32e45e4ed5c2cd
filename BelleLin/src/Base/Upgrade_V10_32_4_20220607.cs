using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_32_4_20220607 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {

            //Update【RechargeSchemeEntry】表添加字段【LimitQuantity】积分充值分项限购数量
            string sqlStr = "pragma table_info('RechargeSchemeEntry');";
            // An empty table_info result means RechargeSchemeEntry does not exist, and then
            // nothing is run.
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "LimitQuantity".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table RechargeSchemeEntry add column LimitQuantity int null ;";
                }
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }
            // The common upgrade step runs after the column step.
            base.UpgradePos(version);
        }

    }
}
