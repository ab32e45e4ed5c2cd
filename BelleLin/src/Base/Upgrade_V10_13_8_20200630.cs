/*
 * Adds a BatchMGTFlag char(1) column with default '0' to the Base Item table when missing, then
 * runs base.UpgradePos.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 商品档案增加 批次管理标志
    /// </summary>
    public class Upgrade_V10_13_8_20200630 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlStr = "pragma table_info('Item');";
            DataSet resPragmaDS = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (resPragmaDS.Tables[0].Rows.Count > 0)
            {
                // The variable keeps the name name_IsCanUpLoad but tests for BatchMGTFlag,
                // lowercased on both sides.
                bool name_IsCanUpLoad = resPragmaDS.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "BatchMGTFlag".ToLower()) > 0;
                if (!name_IsCanUpLoad)
                {
                    // 批次管理标志
                    sqlStr = "alter table Item add column BatchMGTFlag char(1) null default '0';";
                    MiraRen.SQLiteHelper.ExecuteDataSet_Base(sqlStr);
                }
            }
            base.UpgradePos(version);
        }
    }
}
