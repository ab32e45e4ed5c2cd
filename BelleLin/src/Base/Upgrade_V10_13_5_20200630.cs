/*
 * Adds a nullable LimitedTimes varchar(20) column to the Base Promotion table when the table
 * exists and lacks that column, comparing names in lower case, and then runs base.UpgradePos in
 * every case.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 在活动档案中增加 限次起始时间
    /// </summary>
    public class Upgrade_V10_13_5_20200630 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty;

            //检查 表Promotion 是否有字段 LimitedTimes限次起始时间
            sqlStr = "pragma table_info('Promotion');";
            // SQLite returns no rows for table_info on a missing table, so the check below skips
            // the ALTER instead of failing.
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                //是否具有列
                bool name_LimitedTimes = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() ==
                "LimitedTimes".ToLower()) > 0;
                if (!name_LimitedTimes)
                {
                    // 添加 LimitedTimes
                    sqlStr = "  alter  table Promotion add LimitedTimes varchar(20) null ; ";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
