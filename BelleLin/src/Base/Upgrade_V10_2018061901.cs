/*
 * Adds an IsPosOpenCard char(1) column to VipCls if the table exists and lacks it in any casing,
 * then calls the base UpgradePos.
 */
using MiraRen;
using System;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_2018061901 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = string.Empty;
            #region[会员分类表VipCls]
            sql = "pragma table_info('VipCls');";
            System.Data.DataSet dsLongStageTableInfo = SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (dsLongStageTableInfo.Tables[0].Rows.Count > 0)
            {
                bool isFind = dsLongStageTableInfo.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString().ToLower() == "IsPosOpenCard".ToLower()) > 0;
                if (!isFind)
                {
                    // Adding a NOT NULL column by ALTER TABLE needs a default, so every existing
                    // VipCls row gets '1'.
                    sql = "  alter table VipCls add IsPosOpenCard char(1) not null default('1') ;";
                    SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }
            #endregion
            base.UpgradePos(version);
        }
    }
}
