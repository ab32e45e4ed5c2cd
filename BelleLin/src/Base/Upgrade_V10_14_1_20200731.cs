/*
 * Adds a VipStageQty numeric(12,3) column to PromotionEntry if the table exists and does not have
 * it yet, then hands on to the base UpgradePos.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_14_1_20200731 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = "pragma table_info('PromotionEntry');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // Both names are lowered, so an existing column in any casing counts as found and
                // no duplicate ALTER is tried.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "VipStageQty".ToLower()) > 0;
                if (!isFind)
                {
                    sql = "alter table PromotionEntry add column VipStageQty numeric(12,3);";
                    SQLiteHelper.ExecuteDataSet_Base(sql, null);
                }
            }
            base.UpgradePos(version);
        }
    }
}
