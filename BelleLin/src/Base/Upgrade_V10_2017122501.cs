/*
 * Adds a PosKitchenPrint char(1) column to ItemCls if the table exists and lacks it, then calls
 * the base UpgradePos. Unlike most steps here, the class is internal.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2017122501 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;

            #region[分类表]
            sql = "pragma table_info('ItemCls');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // Lowering both names lets an existing column in any casing count as found, so a
                // rerun skips the ALTER.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "PosKitchenPrint".ToLower()) > 0;
                if (!isFind)
                {
                    sql = "  alter table ItemCls add PosKitchenPrint char(1) ;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            #endregion
            base.UpgradePos(version);
        }
    }
}
