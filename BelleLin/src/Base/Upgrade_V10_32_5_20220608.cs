using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_32_5_20220608 : UpgradeHelperBase
    {

        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty; ;
            //Update【Branch】表添加字段【RequestBeginTime】配送开始时间和【RequestEndTime】配送结束时间
            sqlStr = "pragma table_info('Branch');";
            // Both columns are checked against one table_info result, so each is added
            // independently and the step can be rerun.
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "RequestBeginTime".ToLower()) > 0;
                if (!hasColumn)
                {
                    // varchar(4) fits a four-character time such as "0830"; the column is
                    // nullable, so existing rows get NULL.
                    sqlStr = " alter table Branch add column RequestBeginTime varchar(4); ";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

                bool hasColumn2 = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "RequestEndTime".ToLower()) > 0;
                if (!hasColumn2)
                {
                    sqlStr = " alter table Branch add column RequestEndTime varchar(4); ";
                    SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }

            }
            // The common upgrade step runs after both columns are in place.
            base.UpgradePos(version);
        }

    }
}
