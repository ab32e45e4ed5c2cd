/*
 * Adds a nullable SortLevel int column to ItemCls if the table exists and has no column of that
 * name in any casing. Then it calls the base UpgradePos.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2017113001 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
  
            #region[分类表]
            sql = "pragma table_info('ItemCls');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "SortLevel".ToLower()) > 0;
                if (!isFind)
                {
                    sql = "  alter table ItemCls add SortLevel int null ;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            #endregion
            base.UpgradePos(version);
        }
    }
}
