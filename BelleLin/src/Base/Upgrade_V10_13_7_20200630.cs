/*
 * Adds an IsCanUpLoad char(1) column to the Base syssetting table when the table exists and has no
 * column of that name in any letter case, then runs base.UpgradePos.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 系统参数配置，增加参数
    /// </summary>
    public class Upgrade_V10_13_7_20200630 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = "pragma table_info('syssetting');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                bool name_IsCanUpLoad = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "IsCanUpLoad".ToLower()) > 0;
                if (!name_IsCanUpLoad)
                {
                    // 在系统参数配置增加上传POS是否可见参数
                    sqlStr = "alter table syssetting add column IsCanUpLoad char(1);";
                    // The column is added without a default, so rows already in syssetting read
                    // NULL in it.
                    MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
