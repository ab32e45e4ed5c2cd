/*
 * Adds a ClearoutFlag char(1) column to Item if the table exists and lacks it, then calls the base
 * UpgradePos.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018072001 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;

            #region[商品表]
            sql = "pragma table_info('Item');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                // Names are lowered on both sides, so the column in any casing skips the ALTER.
                // Existing rows get NULL, since no default is given.
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "ClearoutFlag".ToLower()) > 0;
                if (!isFind)
                {
                    sql = "  alter table Item add ClearoutFlag char(1) ;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            #endregion
            base.UpgradePos(version);
        }
    }
}
