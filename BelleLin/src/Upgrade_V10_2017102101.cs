/*
 * Adds a GiftBeginValidDays numeric(16,0) column to RechargeSchemeManage when the table exists and
 * lacks it, then calls the base UpgradePos.
 */
using MiraRen;
using System;
using System.Data;
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2017102101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 储值规则赠送开卡日期
            string sql = string.Empty;
            sql = "pragma table_info('RechargeSchemeManage');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                var isHaveGiftBeginDate = (from DataRow dr in ds.Tables[0].Rows
                                           where dr["name"].ToString().ToLower() == "GiftBeginValidDays".ToLower()
                                           select dr).Count() > 0;
                if (!isHaveGiftBeginDate)
                {
                    // Existing rows get NULL in the new column.
                    sql = "  alter table RechargeSchemeManage add GiftBeginValidDays numeric(16,0) ;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            #endregion
            base.UpgradePos(version);
        }
    }
}
